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
	public FutileParams(bool landscapeLeft, bool landscapeRight, bool portrait, bool portraitUpsideDown) { }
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

	static List<FStage> _stageList = new List<FStage>();
	static List<FNode>[] _listenerNodes = { new List<FNode>(), new List<FNode>() };
	static Dictionary<FNode, Action>[] _listenerActions = { new Dictionary<FNode, Action>(), new Dictionary<FNode, Action>() };

	class PendingCall { public Action action; public float timeRemaining; }
	List<PendingCall> _pendingCalls = new List<PendingCall>();

	// Stages in draw order: later ones are in front.
	public static List<FStage> stages { get { return _stageList; } }

	public void Init(FutileParams fparams)
	{
		instance = this;
		displayScale = resourceScale = resourceScaleInverse = 1f;
		screen = new FScreen();
		atlasManager = new FAtlasManager();
		touchManager = new FTouchManager();
		_stageList.Clear();
		for (int i = 0; i < 2; i++) { _listenerNodes[i].Clear(); _listenerActions[i].Clear(); }
		_pendingCalls.Clear();
		stage = new FStage("Futile.stage");
		AddStage(stage);
	}

	// Adds the stage in front of the others (an already added stage moves to the front).
	public static void AddStage(FStage newStage)
	{
		if (_stageList.Remove(newStage)) { _stageList.Add(newStage); return; }
		_stageList.Add(newStage);
		newStage.HandleAddedToStage();
	}

	public void StartDelayedCallback(Action action, float delaySeconds)
	{
		_pendingCalls.Add(new PendingCall { action = action, timeRemaining = delaySeconds });
	}

	internal static void RegisterListener(FNode node, Action handler, bool isPreUpdate)
	{
		int i = isPreUpdate ? 0 : 1;
		if (!_listenerActions[i].ContainsKey(node)) _listenerNodes[i].Add(node);
		_listenerActions[i][node] = handler;
	}

	internal static void UnregisterListener(FNode node, bool isPreUpdate)
	{
		int i = isPreUpdate ? 0 : 1;
		if (_listenerActions[i].Remove(node)) _listenerNodes[i].Remove(node);
	}

	public void Update()
	{
		if (screen == null) return;
		touchManager.Update();
		for (int i = 0; i < 2; i++)
		{
			FNode[] nodes = _listenerNodes[i].ToArray();
			foreach (FNode node in nodes)
			{
				Action handler;
				if (_listenerActions[i].TryGetValue(node, out handler)) handler();
			}
		}
		float dt = Time.deltaTime;
		foreach (PendingCall callback in _pendingCalls.ToArray())
		{
			callback.timeRemaining -= dt;
			if (callback.timeRemaining > 0) continue;
			_pendingCalls.Remove(callback);
			callback.action();
		}
		foreach (FStage s in _stageList.ToArray()) s.Redraw();
	}
}
