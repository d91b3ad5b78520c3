// Replacement for Futile's touch handling (FTouch, FTouchManager and the touchable interfaces),
// written from the game's callers. One finger. The host queues touches with
// Futile.touchManager.QueueTouch(phase, position) (position in stage points: origin at the screen
// centre, y up); the next Futile.Update dispatches them. A beginning touch goes to the single-touch
// targets front-most first (later stage, then later in draw order), skipping targets that are not
// on a stage or are hidden; the first that answers true captures it and gets its moves and end.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum FTouchPhase { Began, Moved, Ended }

public struct FTouch
{
	public FTouchPhase phase;
	public Vector2 position;
}

public interface FSingleTouchableInterface
{
	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
}

// A single-touch target that keeps the touch it took until the touch ends (as all targets here do).
public interface FCapturedTouchableInterface : FSingleTouchableInterface { }

public class FTouchManager
{
	List<FSingleTouchableInterface> _targets = new List<FSingleTouchableInterface>();
	List<FTouch> _waitingTouches = new List<FTouch>();
	FSingleTouchableInterface _touchOwner;

	public void AddSingleTouchTarget(FSingleTouchableInterface target) { if (!_targets.Contains(target)) _targets.Add(target); }

	public void RemoveSingleTouchTarget(FSingleTouchableInterface target)
	{
		_targets.Remove(target);
		if (_touchOwner == target) _touchOwner = null;
	}

	public void QueueTouch(FTouchPhase phase, Vector2 position) { _waitingTouches.Add(new FTouch { phase = phase, position = position }); }

	public void Update()
	{
		FTouch[] touches = _waitingTouches.ToArray();
		_waitingTouches.Clear();
		foreach (FTouch touch in touches) Deliver(touch);
	}

	void Deliver(FTouch touch)
	{
		FSingleTouchableInterface target = _touchOwner;
		if (touch.phase == FTouchPhase.Began)
		{
			_touchOwner = null;
			if (target != null) target.HandleSingleTouchCanceled(touch);
			foreach (FSingleTouchableInterface candidate in GetTargetsFrontFirst())
			{
				if (candidate.HandleSingleTouchBegan(touch)) { _touchOwner = candidate; break; }
			}
		}
		else if (target != null)
		{
			if (touch.phase == FTouchPhase.Moved) { target.HandleSingleTouchMoved(touch); return; }
			_touchOwner = null;
			target.HandleSingleTouchEnded(touch);
		}
	}

	List<FSingleTouchableInterface> GetTargetsFrontFirst()
	{
		Dictionary<FNode, int> drawOrder = new Dictionary<FNode, int>();
		foreach (FStage stage in Futile.stages) NumberVisibleNodes(stage, drawOrder);
		return _targets
			.Where(t => !(t is FNode) || drawOrder.ContainsKey((FNode)t))
			.OrderByDescending(t => t is FNode ? drawOrder[(FNode)t] : -1)
			.ToList();
	}

	static void NumberVisibleNodes(FNode node, Dictionary<FNode, int> drawOrder)
	{
		if (!node.isVisible) return;
		drawOrder[node] = drawOrder.Count;
		FContainer container = node as FContainer;
		if (container == null) return;
		for (int i = 0; i < container.GetChildCount(); i++) NumberVisibleNodes(container.GetChildAt(i), drawOrder);
	}
}
