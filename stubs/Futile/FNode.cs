// Replacement for Futile's FNode and FMatrix (the 2D scene-graph node and its affine matrix),
// written from the game's callers. Rotation is in degrees, clockwise; y points up.
using System;
using UnityEngine;

public class FMatrix
{
	// A point (x, y) maps to (x*a + y*c + tx, x*b + y*d + ty).
	public float a = 1, b = 0, c = 0, d = 1, tx = 0, ty = 0;

	public void SetFromPlacement(float scaleX, float scaleY, float rotationDegrees, float x, float y)
	{
		float r = -rotationDegrees * Mathf.Deg2Rad;
		float cos = Mathf.Cos(r), sin = Mathf.Sin(r);
		a = scaleX * cos; b = scaleX * sin; c = -scaleY * sin; d = scaleY * cos; tx = x; ty = y;
	}

	// this = parent * local (local applied first)
	public void SetProduct(FMatrix parent, FMatrix local)
	{
		float na = parent.a * local.a + parent.c * local.b, nb = parent.b * local.a + parent.d * local.b;
		float nc = parent.a * local.c + parent.c * local.d, nd = parent.b * local.c + parent.d * local.d;
		float ntx = parent.a * local.tx + parent.c * local.ty + parent.tx, nty = parent.b * local.tx + parent.d * local.ty + parent.ty;
		a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
	}

	public void CopyFrom(FMatrix m) { a = m.a; b = m.b; c = m.c; d = m.d; tx = m.tx; ty = m.ty; }

	public void MakeInverse()
	{
		float det = a * d - b * c;
		if (det == 0) det = 1e-12f;
		float na = d / det, nb = -b / det, nc = -c / det, nd = a / det;
		float ntx = (c * ty - d * tx) / det, nty = (b * tx - a * ty) / det;
		a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
	}

	public Vector2 MapPoint(Vector2 v) { return new Vector2(v.x * a + v.y * c + tx, v.x * b + v.y * d + ty); }

	public void ApplyVector3FromLocalVector2(ref Vector3 dest, Vector2 localPoint, float z)
	{
		dest.x = localPoint.x * a + localPoint.y * c + tx;
		dest.y = localPoint.x * b + localPoint.y * d + ty;
		dest.z = z;
	}

	public float XAxisLength() { return Mathf.Sqrt(a * a + b * b); }
	public float YAxisLength() { return Mathf.Sqrt(c * c + d * d); }
	public float AngleDegrees() { return -Mathf.Atan2(b, a) * Mathf.Rad2Deg; }
}

public class FNode
{
	protected float _posX, _posY, _xScale = 1, _yScale = 1, _angle, _ownAlpha = 1;
	protected bool _shown = true;
	protected FContainer _container;
	protected FStage _stage;
	protected bool _isOnStage;

	protected FMatrix _localMatrix = new FMatrix();
	protected FMatrix _concatenatedMatrix = new FMatrix();
	protected float _concatenatedAlpha = 1;
	protected bool _isMatrixDirty = true;
	protected bool _isAlphaDirty = true;

	public object data;

	Action _onUpdate, _onPreUpdate;

	public FNode() { }

	// --- update signals: a listener only runs while the node is on a stage ---

	public void ListenForUpdate(Action handler) { _onUpdate = handler; if (_isOnStage) Futile.RegisterListener(this, handler, false); }
	public void ListenForPreUpdate(Action handler) { _onPreUpdate = handler; if (_isOnStage) Futile.RegisterListener(this, handler, true); }
	public void RemoveListenForUpdate() { _onUpdate = null; Futile.UnregisterListener(this, false); }

	public virtual void HandleAddedToStage()
	{
		_isOnStage = true;
		if (_onUpdate != null) Futile.RegisterListener(this, _onUpdate, false);
		if (_onPreUpdate != null) Futile.RegisterListener(this, _onPreUpdate, true);
		if (_stage != null) _stage.HandleFacetsChanged();
	}

	public virtual void HandleRemovedFromStage()
	{
		_isOnStage = false;
		Futile.UnregisterListener(this, false);
		Futile.UnregisterListener(this, true);
		if (_stage != null) _stage.HandleFacetsChanged();
	}

	public void SetContainer(FContainer container)
	{
		if (_container != container)
		{
			if (_container != null) _container.DetachChild(this);
			_container = container;
		}
		_isMatrixDirty = _isAlphaDirty = true;
	}

	public void ClearContainer() { _container = null; }

	// the stage is set before HandleAddedToStage and cleared after HandleRemovedFromStage
	public FStage stage { get { return _stage; } }
	internal void AssignStage(FStage stage) { _stage = stage; }

	public void RemoveFromContainer() { if (_container != null) _container.DetachChild(this); }
	public void MoveToFront() { if (_container != null) _container.AddChild(this); }
	public void MoveToBack() { if (_container != null) _container.InsertChild(this, 0); }

	// --- drawing pass (the renderer draws nothing; matrices and alpha are kept for facet nodes) ---

	public virtual void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
	}

	/// <summary>
	/// The shouldUpdateDepth argument is ignored in this stub, while Futile's FNode uses it to give
	/// the node the stage's next depth. This stub keeps no depth at all.
	/// </summary>
	protected void UpdateDepthMatrixAlpha(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		if (_isMatrixDirty || shouldForceDirty)
		{
			_isMatrixDirty = false;
			_localMatrix.SetFromPlacement(_xScale, _yScale, _angle, _posX, _posY);
			if (_container != null) _concatenatedMatrix.SetProduct(_container._concatenatedMatrix, _localMatrix);
			else _concatenatedMatrix.CopyFrom(_localMatrix);
		}
		if (_isAlphaDirty || shouldForceDirty)
		{
			_isAlphaDirty = false;
			_concatenatedAlpha = (_container != null ? _container._concatenatedAlpha : 1f) * _ownAlpha;
		}
	}

	protected virtual void MarkTransformDirty() { _isMatrixDirty = true; }

	// --- coordinate conversions (computed fresh from the current tree, no frame delay) ---

	// This node's space to global (stage-list) space, including the stage's own transform.
	public FMatrix ComputeGlobalMatrix()
	{
		FMatrix result = new FMatrix();
		FMatrix local = new FMatrix();
		for (FNode n = this; n != null; n = n._container)
		{
			local.SetFromPlacement(n._xScale, n._yScale, n._angle, n._posX, n._posY);
			result.SetProduct(local, result);
		}
		return result;
	}

	public Vector2 LocalToGlobal(Vector2 localPoint) { return ComputeGlobalMatrix().MapPoint(localPoint); }

	public Vector2 GlobalToLocal(Vector2 globalPoint)
	{
		FMatrix m = ComputeGlobalMatrix();
		m.MakeInverse();
		return m.MapPoint(globalPoint);
	}

	// Stage space is the stage's own local space.
	public Vector2 StageToLocal(Vector2 stagePoint) { return GlobalToLocal(_stage != null ? _stage.LocalToGlobal(stagePoint) : stagePoint); }

	public Vector2 LocalToOther(Vector2 localPoint, FNode other) { return other.GlobalToLocal(LocalToGlobal(localPoint)); }
	public Vector2 OtherToLocal(FNode other, Vector2 otherPoint) { return GlobalToLocal(other.LocalToGlobal(otherPoint)); }

	public Vector2 GetPosition() { return new Vector2(_posX, _posY); }
	public void SetPosition(Vector2 p) { x = p.x; y = p.y; }

	// --- properties ---

	public float x { get { return _posX; } set { _posX = value; MarkTransformDirty(); } }
	public float y { get { return _posY; } set { _posY = value; MarkTransformDirty(); } }
	public float scaleX { get { return _xScale; } set { _xScale = value; MarkTransformDirty(); } }
	public float scaleY { get { return _yScale; } set { _yScale = value; MarkTransformDirty(); } }
	public virtual float scale { get { return _xScale; } set { _xScale = _yScale = value; MarkTransformDirty(); } }
	public float rotation { get { return _angle; } set { _angle = value; MarkTransformDirty(); } }
	public virtual float alpha { get { return _ownAlpha; } set { float a = Math.Max(0f, Math.Min(1f, value)); if (_ownAlpha != a) { _ownAlpha = a; _isAlphaDirty = true; } } }
	public bool isVisible { get { return _shown; } set { if (_shown != value) { _shown = value; _isAlphaDirty = true; } } }
	public FContainer container { get { return _container; } }
	public bool isOnStage { get { return _isOnStage; } }
}
