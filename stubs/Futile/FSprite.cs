// Replacement for Futile's sprites (FSprite, FSliceSprite, FWipeSprite), written from the game's
// callers. A sprite is one quad facet sized by its atlas element; width/height are element size
// times scale. Vertex order is top-left, top-right, bottom-right, bottom-left.
using UnityEngine;

public class FSprite : FFacetNode
{
	protected FAtlasElement _element;
	protected Color _color = Futile.white;
	protected Color _alphaColor = Futile.white;
	protected Vector2[] _localVertices;
	protected float _pivotX = 0.5f, _pivotY = 0.5f;
	protected Rect _fullRect, _trimmedRect;
	protected bool _isMeshDirty;

	// For subclasses that pick their element themselves (they must create _localVertices first).
	protected FSprite() { }

	public FSprite(string elementName) : this(Futile.atlasManager.GetElementWithName(elementName)) { }

	public FSprite(FAtlasElement element)
	{
		_localVertices = new Vector2[4];
		Init(FFacetType.Quad, element, 1);
		_isAlphaDirty = true;
	}

	protected void Init(FFacetType kind, FAtlasElement element, int facetTotal)
	{
		_element = element;
		Init(kind, element.atlas, facetTotal);
		UpdateLocalVertices();
	}

	public virtual void UpdateLocalVertices()
	{
		float w = _element.sourceSize.x, h = _element.sourceSize.y;
		_fullRect = new Rect(-_pivotX * w, -_pivotY * h, w, h);
		// sourceRect is the packed (trimmed) part of the source, its y measured from the top
		float left = _fullRect.x + _element.sourceRect.x;
		float bottom = _fullRect.y + h - _element.sourceRect.y - _element.sourceRect.height;
		_trimmedRect = new Rect(left, bottom, _element.sourceRect.width, _element.sourceRect.height);
		PlaceQuad(_trimmedRect);
	}

	protected void PlaceQuad(Rect r)
	{
		_localVertices[0].Set(r.xMin, r.yMax);
		_localVertices[1].Set(r.xMax, r.yMax);
		_localVertices[2].Set(r.xMax, r.yMin);
		_localVertices[3].Set(r.xMin, r.yMin);
		_isMeshDirty = true;
	}

	public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		bool wasMatrixDirty = _isMatrixDirty;
		bool wasAlphaDirty = _isAlphaDirty;
		UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
		if (shouldUpdateDepth) UpdateFacets();
		if (wasMatrixDirty || shouldForceDirty || shouldUpdateDepth) _isMeshDirty = true;
		if (wasAlphaDirty || shouldForceDirty)
		{
			_isMeshDirty = true;
			_color.ApplyMultipliedAlpha(ref _alphaColor, _concatenatedAlpha);
		}
		if (_isMeshDirty) PopulateRenderLayer();
	}

	public override void PopulateRenderLayer()
	{
		if (!_isOnStage || _firstFacetIndex == -1) return;
		_isMeshDirty = false;
		int v = _firstFacetIndex * 4;
		Vector3[] vertices = _renderLayer.vertices;
		Vector2[] uvs = _renderLayer.uvs;
		Color[] colors = _renderLayer.colors;
		for (int i = 0; i < 4; i++)
		{
			_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v + i], _localVertices[i], _meshZ);
			colors[v + i] = _alphaColor;
		}
		uvs[v] = _element.uvTopLeft;
		uvs[v + 1] = _element.uvTopRight;
		uvs[v + 2] = _element.uvBottomRight;
		uvs[v + 3] = _element.uvBottomLeft;
		_renderLayer.HandleVertsChange();
	}

	public void SetElementByName(string elementName) { element = Futile.atlasManager.GetElementWithName(elementName); }

	public FAtlasElement element
	{
		get { return _element; }
		set { if (_element != value) { _element = value; _atlas = value.atlas; UpdateLocalVertices(); } }
	}

	public virtual Color color { get { return _color; } set { if (_color != value) { _color = value; _isAlphaDirty = true; } } }

	public virtual float width { get { return _xScale * _fullRect.width; } set { scaleX = value / _fullRect.width; } }
	public virtual float height { get { return _yScale * _fullRect.height; } set { scaleY = value / _fullRect.height; } }

	public float anchorX { get { return _pivotX; } set { if (_pivotX != value) { _pivotX = value; UpdateLocalVertices(); } } }
	public float anchorY { get { return _pivotY; } set { if (_pivotY != value) { _pivotY = value; UpdateLocalVertices(); } } }

	// The element's full size around the anchor, in local space (scale not applied).
	public Rect textureRect { get { return _fullRect; } }
}

// Stretches to a set size. It fills one quad over the whole area, so the insets (top, right,
// bottom, left: the border that would keep its size) are not kept.
public class FSliceSprite : FSprite
{
	protected float _width, _height;

	public FSliceSprite(string elementName, float width, float height, float edgeTop, float edgeRight, float edgeBottom, float edgeLeft)
		: this(Futile.atlasManager.GetElementWithName(elementName), width, height, edgeTop, edgeRight, edgeBottom, edgeLeft) { }

	public FSliceSprite(FAtlasElement element, float width, float height, float edgeTop, float edgeRight, float edgeBottom, float edgeLeft)
	{
		_width = width;
		_height = height;
		_localVertices = new Vector2[4];
		Init(FFacetType.Quad, element, 1);
		_isAlphaDirty = true;
	}

	public override void UpdateLocalVertices()
	{
		_fullRect = new Rect(-_pivotX * _width, -_pivotY * _height, _width, _height);
		_trimmedRect = _fullRect;
		PlaceQuad(_trimmedRect);
	}

	public override float width { get { return _xScale * _width; } set { _width = value; UpdateLocalVertices(); } }
	public override float height { get { return _yScale * _height; } set { _height = value; UpdateLocalVertices(); } }
}

// Shows only part of the sprite: wipeTopAmount is the shown fraction measured down from the top
// edge, wipeLeftAmount the shown fraction measured from the left edge (1 = all shown).
public class FWipeSprite : FSprite
{
	float _shownFromTop = 1f, _shownFromLeft = 1f;

	public FWipeSprite(string elementName) : base(elementName) { }

	public override void UpdateLocalVertices()
	{
		base.UpdateLocalVertices();
		Rect r = _trimmedRect;
		r.xMax = r.xMin + r.width * _shownFromLeft;
		r.yMin = r.yMax - r.height * _shownFromTop;
		PlaceQuad(r);
	}

	public float wipeTopAmount { get { return _shownFromTop; } set { _shownFromTop = Mathf.Clamp01(value); UpdateLocalVertices(); } }
	public float wipeLeftAmount { get { return _shownFromLeft; } set { _shownFromLeft = Mathf.Clamp01(value); UpdateLocalVertices(); } }
}
