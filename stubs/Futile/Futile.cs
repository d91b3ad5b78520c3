// Replacement for Futile's engine component (Futile, FutileParams, FScreen, FutileException),
// written from the game's callers. The engine calls Update once a frame: queued touches are
// dispatched, then pre-update and update listeners run, then delayed callbacks, then every stage
// redraws (which only refreshes matrices and vertex arrays: nothing is drawn).
//
// Start pattern:  Futile.instance = gameObject.AddComponent<Futile>();
//                 Futile.instance.Init(new FutileParams(false, false, true, false));
//                 Futile.AddStage(new FStage("name"));
using System;
using System.Collections.Generic;
using UnityEngine;

public class FutileException : Exception
{
	public FutileException(string message) : base(message) { }
}

// There is no art to pick a resolution for, so points are pixels (displayScale and resourceScale
// stay 1); the orientations have no meaning without a device.
public class FutileParams
{
	public FutileParams(bool supportsLandscapeLeft, bool supportsLandscapeRight, bool supportsPortrait, bool supportsPortraitUpsideDown) { }
}

// Screen size in points (from UnityEngine.Screen). Stage coordinates have (0,0) at the screen
// centre and y up.
public class FScreen
{
	public float width, height, halfWidth, halfHeight;

	public FScreen()
	{
		width = Screen.width / Futile.displayScale;
		height = Screen.height / Futile.displayScale;
		halfWidth = width * 0.5f;
		halfHeight = height * 0.5f;
	}
}

public class Futile : MonoBehaviour
{
	public static Futile instance;
	public static FScreen screen;
	public static FAtlasManager atlasManager;
	public static FTouchManager touchManager;
	public static FStage stage;
	public static float displayScale = 1f, resourceScale = 1f, resourceScaleInverse = 1f;
	public static Color white = Color.white;

	static List<FStage> _stages = new List<FStage>();
	static List<FNode>[] _listenerOrder = { new List<FNode>(), new List<FNode>() };
	static Dictionary<FNode, Action>[] _listeners = { new Dictionary<FNode, Action>(), new Dictionary<FNode, Action>() };

	class DelayedCallback { public Action func; public float timeRemaining; }
	List<DelayedCallback> _delayedCallbacks = new List<DelayedCallback>();

	// Stages in draw order: later ones are in front.
	public static List<FStage> stages { get { return _stages; } }

	public void Init(FutileParams fparams)
	{
		instance = this;
		displayScale = resourceScale = resourceScaleInverse = 1f;
		screen = new FScreen();
		atlasManager = new FAtlasManager();
		touchManager = new FTouchManager();
		_stages.Clear();
		for (int i = 0; i < 2; i++) { _listenerOrder[i].Clear(); _listeners[i].Clear(); }
		_delayedCallbacks.Clear();
		stage = new FStage("Futile.stage");
		AddStage(stage);
	}

	// Adds the stage in front of the others (an already added stage moves to the front).
	public static void AddStage(FStage stageToAdd)
	{
		if (_stages.Remove(stageToAdd)) { _stages.Add(stageToAdd); return; }
		_stages.Add(stageToAdd);
		stageToAdd.HandleAddedToStage();
	}

	public void StartDelayedCallback(Action func, float delayTime)
	{
		_delayedCallbacks.Add(new DelayedCallback { func = func, timeRemaining = delayTime });
	}

	internal static void EnableUpdate(FNode node, Action handler, bool isPreUpdate)
	{
		int i = isPreUpdate ? 0 : 1;
		if (!_listeners[i].ContainsKey(node)) _listenerOrder[i].Add(node);
		_listeners[i][node] = handler;
	}

	internal static void DisableUpdate(FNode node, bool isPreUpdate)
	{
		int i = isPreUpdate ? 0 : 1;
		if (_listeners[i].Remove(node)) _listenerOrder[i].Remove(node);
	}

	public void Update()
	{
		if (screen == null) return;
		touchManager.Update();
		for (int i = 0; i < 2; i++)
		{
			FNode[] nodes = _listenerOrder[i].ToArray();
			foreach (FNode node in nodes)
			{
				Action handler;
				if (_listeners[i].TryGetValue(node, out handler)) handler();
			}
		}
		float dt = Time.deltaTime;
		foreach (DelayedCallback callback in _delayedCallbacks.ToArray())
		{
			callback.timeRemaining -= dt;
			if (callback.timeRemaining > 0) continue;
			_delayedCallbacks.Remove(callback);
			callback.func();
		}
		foreach (FStage s in _stages.ToArray()) s.Redraw();
	}
}
