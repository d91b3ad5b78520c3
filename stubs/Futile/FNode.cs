// Replacement for Futile's FNode and FMatrix (the 2D scene-graph node and its affine matrix),
// written from the game's callers. Rotation is in degrees, clockwise; y points up.
using System;
using UnityEngine;

public class FMatrix
{
	// A point (x, y) maps to (x*a + y*c + tx, x*b + y*d + ty).
	public float a = 1, b = 0, c = 0, d = 1, tx = 0, ty = 0;

	public void SetScaleRotateTranslate(float scaleX, float scaleY, float rotationDegrees, float x, float y)
	{
		float r = -rotationDegrees * Mathf.Deg2Rad;
		float cos = Mathf.Cos(r), sin = Mathf.Sin(r);
		a = scaleX * cos; b = scaleX * sin; c = -scaleY * sin; d = scaleY * cos; tx = x; ty = y;
	}

	// this = parent * local (local applied first)
	public void SetConcat(FMatrix parent, FMatrix local)
	{
		float na = parent.a * local.a + parent.c * local.b, nb = parent.b * local.a + parent.d * local.b;
		float nc = parent.a * local.c + parent.c * local.d, nd = parent.b * local.c + parent.d * local.d;
		float ntx = parent.a * local.tx + parent.c * local.ty + parent.tx, nty = parent.b * local.tx + parent.d * local.ty + parent.ty;
		a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
	}

	public void CopyValues(FMatrix m) { a = m.a; b = m.b; c = m.c; d = m.d; tx = m.tx; ty = m.ty; }

	public void Invert()
	{
		float det = a * d - b * c;
		if (det == 0) det = 1e-12f;
		float na = d / det, nb = -b / det, nc = -c / det, nd = a / det;
		float ntx = (c * ty - d * tx) / det, nty = (b * tx - a * ty) / det;
		a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
	}

	public Vector2 GetNewTransformedVector(Vector2 v) { return new Vector2(v.x * a + v.y * c + tx, v.x * b + v.y * d + ty); }

	public void ApplyVector3FromLocalVector2(ref Vector3 outVector, Vector2 localVector, float z)
	{
		outVector.x = localVector.x * a + localVector.y * c + tx;
		outVector.y = localVector.x * b + localVector.y * d + ty;
		outVector.z = z;
	}

	public float GetScaleX() { return Mathf.Sqrt(a * a + b * b); }
	public float GetScaleY() { return Mathf.Sqrt(c * c + d * d); }
	public float GetRotation() { return -Mathf.Atan2(b, a) * Mathf.Rad2Deg; }
}

public class FNode
{
	protected float _x, _y, _scaleX = 1, _scaleY = 1, _rotation, _alpha = 1;
	protected bool _isVisible = true;
	protected FContainer _container;
	protected FStage _stage;
	protected bool _isOnStage;

	protected FMatrix _matrix = new FMatrix();
	protected FMatrix _concatenatedMatrix = new FMatrix();
	protected float _concatenatedAlpha = 1;
	protected bool _isMatrixDirty = true;
	protected bool _isAlphaDirty = true;

	public object data;

	Action _updateHandler, _preUpdateHandler;

	public FNode() { }

	// --- update signals: a listener only runs while the node is on a stage ---

	public void ListenForUpdate(Action handler) { _updateHandler = handler; if (_isOnStage) Futile.EnableUpdate(this, handler, false); }
	public void ListenForPreUpdate(Action handler) { _preUpdateHandler = handler; if (_isOnStage) Futile.EnableUpdate(this, handler, true); }
	public void RemoveListenForUpdate() { _updateHandler = null; Futile.DisableUpdate(this, false); }

	public virtual void HandleAddedToStage()
	{
		_isOnStage = true;
		if (_updateHandler != null) Futile.EnableUpdate(this, _updateHandler, false);
		if (_preUpdateHandler != null) Futile.EnableUpdate(this, _preUpdateHandler, true);
		if (_stage != null) _stage.HandleFacetsChanged();
	}

	public virtual void HandleRemovedFromStage()
	{
		_isOnStage = false;
		Futile.DisableUpdate(this, false);
		Futile.DisableUpdate(this, true);
		if (_stage != null) _stage.HandleFacetsChanged();
	}

	public void HandleAddedToContainer(FContainer container)
	{
		if (_container != container)
		{
			if (_container != null) _container.RemoveChild(this);
			_container = container;
		}
		_isMatrixDirty = _isAlphaDirty = true;
	}

	public void HandleRemovedFromContainer() { _container = null; }

	// the stage is set before HandleAddedToStage and cleared after HandleRemovedFromStage
	public FStage stage { get { return _stage; } }
	internal void SetStage(FStage stage) { _stage = stage; }

	public void RemoveFromContainer() { if (_container != null) _container.RemoveChild(this); }
	public void MoveToFront() { if (_container != null) _container.AddChild(this); }
	public void MoveToBack() { if (_container != null) _container.AddChildAtIndex(this, 0); }

	// --- drawing pass (the renderer draws nothing; matrices and alpha are kept for facet nodes) ---

	public virtual void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
	}

	protected void UpdateDepthMatrixAlpha(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		if (_isMatrixDirty || shouldForceDirty)
		{
			_isMatrixDirty = false;
			_matrix.SetScaleRotateTranslate(_scaleX, _scaleY, _rotation, _x, _y);
			if (_container != null) _concatenatedMatrix.SetConcat(_container._concatenatedMatrix, _matrix);
			else _concatenatedMatrix.CopyValues(_matrix);
		}
		if (_isAlphaDirty || shouldForceDirty)
		{
			_isAlphaDirty = false;
			_concatenatedAlpha = (_container != null ? _container._concatenatedAlpha : 1f) * _alpha;
		}
	}

	protected virtual void HandleTransformChanged() { _isMatrixDirty = true; }

	// --- coordinate conversions (computed fresh from the current tree, no frame delay) ---

	// This node's space to global (stage-list) space, including the stage's own transform.
	public FMatrix GetGlobalMatrix()
	{
		FMatrix result = new FMatrix();
		FMatrix local = new FMatrix();
		for (FNode n = this; n != null; n = n._container)
		{
			local.SetScaleRotateTranslate(n._scaleX, n._scaleY, n._rotation, n._x, n._y);
			result.SetConcat(local, result);
		}
		return result;
	}

	public Vector2 LocalToGlobal(Vector2 localVector) { return GetGlobalMatrix().GetNewTransformedVector(localVector); }

	public Vector2 GlobalToLocal(Vector2 globalVector)
	{
		FMatrix m = GetGlobalMatrix();
		m.Invert();
		return m.GetNewTransformedVector(globalVector);
	}

	// Stage space is the stage's own local space.
	public Vector2 StageToLocal(Vector2 stageVector) { return GlobalToLocal(_stage != null ? _stage.LocalToGlobal(stageVector) : stageVector); }

	public Vector2 LocalToOther(Vector2 localVector, FNode otherNode) { return otherNode.GlobalToLocal(LocalToGlobal(localVector)); }
	public Vector2 OtherToLocal(FNode otherNode, Vector2 otherVector) { return GlobalToLocal(otherNode.LocalToGlobal(otherVector)); }

	public Vector2 GetPosition() { return new Vector2(_x, _y); }
	public void SetPosition(Vector2 p) { x = p.x; y = p.y; }

	// --- properties ---

	public float x { get { return _x; } set { _x = value; HandleTransformChanged(); } }
	public float y { get { return _y; } set { _y = value; HandleTransformChanged(); } }
	public float scaleX { get { return _scaleX; } set { _scaleX = value; HandleTransformChanged(); } }
	public float scaleY { get { return _scaleY; } set { _scaleY = value; HandleTransformChanged(); } }
	public virtual float scale { get { return _scaleX; } set { _scaleX = _scaleY = value; HandleTransformChanged(); } }
	public float rotation { get { return _rotation; } set { _rotation = value; HandleTransformChanged(); } }
	public virtual float alpha { get { return _alpha; } set { float a = Math.Max(0f, Math.Min(1f, value)); if (_alpha != a) { _alpha = a; _isAlphaDirty = true; } } }
	public bool isVisible { get { return _isVisible; } set { if (_isVisible != value) { _isVisible = value; _isAlphaDirty = true; } } }
	public FContainer container { get { return _container; } }
	public bool isOnStage { get { return _isOnStage; } }
}
