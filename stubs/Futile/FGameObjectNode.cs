// Replacement for Futile's FGameObjectNode (a node that carries a Unity GameObject, keeping its
// transform in step with the node's place in the tree), written from the game's callers.
using UnityEngine;

public class FGameObjectNode : FNode
{
	protected GameObject _carried;
	protected bool _followRotation, _followScale;
	public bool shouldDestroyOnRemoveFromStage = true;

	public FGameObjectNode() { }

	protected void Init(GameObject gameObject, bool followPosition, bool followRotation, bool followScale)
	{
		_carried = gameObject;
		_followRotation = followRotation;
		_followScale = followScale;
		SyncGameObject();
	}

	// The GameObject follows the node's global rotation and scale at once, so sizes measured on it
	// (renderer bounds) are current. Nothing reads its position, so that is not kept.
	protected void SyncGameObject()
	{
		if (_carried == null) return;
		FMatrix m = ComputeGlobalMatrix();
		Transform t = _carried.transform;
		if (_followScale) t.localScale = new Vector3(m.XAxisLength(), m.YAxisLength(), 1);
		if (_followRotation)
		{
			float half = -m.AngleDegrees() * Mathf.Deg2Rad * 0.5f;
			t.rotation = new Quaternion(0, 0, Mathf.Sin(half), Mathf.Cos(half));
		}
	}

	protected override void MarkTransformDirty()
	{
		base.MarkTransformDirty();
		SyncGameObject();
	}

	public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		if (_isMatrixDirty || shouldForceDirty) SyncGameObject();
		base.Redraw(shouldForceDirty, shouldUpdateDepth);
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		if (shouldDestroyOnRemoveFromStage && _carried != null)
		{
			Object.Destroy(_carried);
			_carried = null;
		}
	}

	public GameObject gameObject { get { return _carried; } }
}
