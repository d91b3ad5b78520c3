// Replacement for Futile's FGameObjectNode (a node that carries a Unity GameObject, keeping its
// transform in step with the node's place in the tree), written from the game's callers.
using UnityEngine;

public class FGameObjectNode : FNode
{
	protected GameObject _gameObject;
	protected bool _shouldLinkRotation, _shouldLinkScale;
	public bool shouldDestroyOnRemoveFromStage = true;

	public FGameObjectNode() { }

	protected void Init(GameObject gameObject, bool shouldLinkPosition, bool shouldLinkRotation, bool shouldLinkScale)
	{
		_gameObject = gameObject;
		_shouldLinkRotation = shouldLinkRotation;
		_shouldLinkScale = shouldLinkScale;
		UpdateGameObject();
	}

	// The GameObject follows the node's global rotation and scale at once, so sizes measured on it
	// (renderer bounds) are current. Nothing reads its position, so that is not kept.
	protected void UpdateGameObject()
	{
		if (_gameObject == null) return;
		FMatrix m = GetGlobalMatrix();
		Transform t = _gameObject.transform;
		if (_shouldLinkScale) t.localScale = new Vector3(m.GetScaleX(), m.GetScaleY(), 1);
		if (_shouldLinkRotation)
		{
			float half = -m.GetRotation() * Mathf.Deg2Rad * 0.5f;
			t.rotation = new Quaternion(0, 0, Mathf.Sin(half), Mathf.Cos(half));
		}
	}

	protected override void HandleTransformChanged()
	{
		base.HandleTransformChanged();
		UpdateGameObject();
	}

	public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		if (_isMatrixDirty || shouldForceDirty) UpdateGameObject();
		base.Redraw(shouldForceDirty, shouldUpdateDepth);
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		if (shouldDestroyOnRemoveFromStage && _gameObject != null)
		{
			Object.Destroy(_gameObject);
			_gameObject = null;
		}
	}

	public GameObject gameObject { get { return _gameObject; } }
}
