// Replacement for Futile's facet rendering parts (FFacetNode, FFacetType, FShader, FRenderLayer),
// written from the game's callers. A render layer only holds the vertex arrays its node fills:
// nothing is drawn. Each facet node gets a layer of its own, so its facets start at index 0.
using UnityEngine;

public class FFacetType
{
	public static readonly FFacetType Quad = new FFacetType(4);
	public static readonly FFacetType Triangle = new FFacetType(3);

	public int vertexCount;

	public FFacetType(int vertexCount) { this.vertexCount = vertexCount; }
}

public class FShader
{
	public static readonly FShader Basic = new FShader();
	public static readonly FShader Additive = new FShader();
	public static readonly FShader SolidColored = new FShader();
}

public class FRenderLayer
{
	public FFacetType facetType;
	public int facetCount;
	public Vector3[] vertices;
	public Vector2[] uvs;
	public Color[] colors;

	public FRenderLayer(FFacetType facetType, int facetCount)
	{
		this.facetType = facetType;
		this.facetCount = facetCount;
		int vertexCount = facetCount * facetType.vertexCount;
		vertices = new Vector3[vertexCount];
		uvs = new Vector2[vertexCount];
		colors = new Color[vertexCount];
	}

	// Called after a node has written its vertices; there is no mesh to upload them to.
	public void HandleVertsChange() { }
}

public class FFacetNode : FNode
{
	protected FAtlas _atlas;
	protected FFacetType _facetType;
	protected int _numberOfFacetsNeeded;
	protected FRenderLayer _renderLayer;
	protected int _firstFacetIndex = -1;
	protected FShader _shader = FShader.Basic;
	protected float _meshZ;

	public FFacetNode() { }

	protected void Init(FFacetType facetType, FAtlas atlas, int numberOfFacetsNeeded)
	{
		_facetType = facetType;
		_atlas = atlas;
		_numberOfFacetsNeeded = numberOfFacetsNeeded;
		if (_stage != null) _stage.HandleFacetsChanged();
	}

	// Hands out the facets: a layer sized for this node's facets.
	protected void UpdateFacets()
	{
		if (_facetType == null || _numberOfFacetsNeeded <= 0) { _firstFacetIndex = -1; return; }
		if (_renderLayer == null || _renderLayer.facetType != _facetType || _renderLayer.facetCount != _numberOfFacetsNeeded)
			_renderLayer = new FRenderLayer(_facetType, _numberOfFacetsNeeded);
		_firstFacetIndex = 0;
	}

	public virtual void PopulateRenderLayer() { }

	public FShader shader { get { return _shader; } set { _shader = value; } }
}
