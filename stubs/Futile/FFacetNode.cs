// Replacement for Futile's facet rendering parts (FFacetNode, FFacetType, FShader, FRenderLayer),
// written from the game's callers. A render layer only holds the vertex arrays its node fills:
// nothing is drawn. Each facet node gets a layer of its own, so its facets start at index 0.
using UnityEngine;

public class FFacetType
{
	public static readonly FFacetType Quad = new FFacetType(4);
	public static readonly FFacetType Triangle = new FFacetType(3);

	public int verticesPerFacet;

	public FFacetType(int verticesPerFacet) { this.verticesPerFacet = verticesPerFacet; }
}

public class FShader
{
	public static readonly FShader Basic = new FShader();
	public static readonly FShader Additive = new FShader();
	public static readonly FShader SolidColored = new FShader();
}

public class FRenderLayer
{
	public FFacetType kind;
	public int capacity;
	public Vector3[] vertices;
	public Vector2[] uvs;
	public Color[] colors;

	public FRenderLayer(FFacetType kind, int capacity)
	{
		this.kind = kind;
		this.capacity = capacity;
		int total = capacity * kind.verticesPerFacet;
		vertices = new Vector3[total];
		uvs = new Vector2[total];
		colors = new Color[total];
	}

	// Called after a node has written its vertices; there is no mesh to upload them to.
	public void HandleVertsChange() { }
}

public class FFacetNode : FNode
{
	protected FAtlas _atlas;
	protected FFacetType _facetKind;
	protected int _facetTotal;
	protected FRenderLayer _renderLayer;
	protected int _firstFacetIndex = -1;
	protected FShader _drawShader = FShader.Basic;
	protected float _meshZ;

	public FFacetNode() { }

	protected void Init(FFacetType kind, FAtlas atlas, int facetTotal)
	{
		_facetKind = kind;
		_atlas = atlas;
		_facetTotal = facetTotal;
		if (_stage != null) _stage.HandleFacetsChanged();
	}

	// Hands out the facets: a layer sized for this node's facets.
	protected void UpdateFacets()
	{
		if (_facetKind == null || _facetTotal <= 0) { _firstFacetIndex = -1; return; }
		if (_renderLayer == null || _renderLayer.kind != _facetKind || _renderLayer.capacity != _facetTotal)
			_renderLayer = new FRenderLayer(_facetKind, _facetTotal);
		_firstFacetIndex = 0;
	}

	public virtual void PopulateRenderLayer() { }

	public FShader shader { get { return _drawShader; } set { _drawShader = value; } }
}
