/*
 * Ring drawn as a Futile facet node, with each of _nrOfSections sections made of two triangles.
 * The radius, thickness and color setters mark the node dirty. Redraw decides when to rebuild, and
 * PopulateRenderLayer writes six vertices per section around the circle.
 */
using UnityEngine;

namespace JalneRen
{
	public class Circle : FFacetNode
	{
		protected Color _color = Futile.white;
		protected Color _alphaColor = Futile.white;

		private FAtlasElement _element;
		private float _radius;
		private float _thickness;
		private int _nrOfSections;

		private bool _isMeshDirty;

		public Circle(string elementName, float radius, float thickness, int nrOfSections) {
			_element = Futile.atlasManager.GetElementWithName(elementName);

			_radius = radius;
			_thickness = thickness;
			_nrOfSections = nrOfSections;

			// Two triangle facets per section, so 50 sections give 100 triangles; the mesh starts
			// dirty so the first Redraw fills it.
			Init (FFacetType.Triangle, _element.atlas, nrOfSections*2);
			_isMeshDirty = true;
		}

		public override void Redraw (bool shouldForceDirty, bool shouldUpdateDepth) {
			// The dirty flags are read before UpdateDepthMatrixAlpha, so their values from before
			// that update decide the rebuild.
			var isMatrixDirty = _isMatrixDirty;
			var isAlphaDirty = _isAlphaDirty;
			UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);

			if(shouldUpdateDepth) {
				UpdateFacets();
			}

			if(isMatrixDirty || shouldForceDirty || shouldUpdateDepth) {
				_isMeshDirty = true;
			}

			// _alphaColor is _color multiplied by the node's concatenated alpha, and it is what
			// every vertex receives.
			if(isAlphaDirty || shouldForceDirty) {
				_isMeshDirty = true;
				_color.ApplyMultipliedAlpha(ref _alphaColor, _concatenatedAlpha);
			}

			if(_isMeshDirty) {
				PopulateRenderLayer();
			}
		}

		public override void PopulateRenderLayer() {
			if(_isOnStage && _firstFacetIndex != -1) {
				_isMeshDirty = false;

				//position
				Vector3[] vertices = _renderLayer.vertices;
				//texture
				Vector2[] uvs = _renderLayer.uvs;
				//color
				Color[] colors = _renderLayer.colors;

				// Section i spans angles from i·step to (i+1)·step; with 4 sections the steps are
				// 90°, so the outline is a diamond with corners on the axes.
				float radiansPerSection = (Mathf.PI * 2.0f)/_nrOfSections;
				// Three vertices per triangle facet, so each section advances the indices by six.
				int vertexIndex = _firstFacetIndex*3;

				int v0 = vertexIndex + 0;
				int v1 = vertexIndex + 1;
				int v2 = vertexIndex + 2;
				int v3 = vertexIndex + 3;
				int v4 = vertexIndex + 4;
				int v5 = vertexIndex + 5;

				for(int i = 0; i < _nrOfSections; i++) {
					float s0 = (radiansPerSection * (i + 0));
					float s1 = (radiansPerSection * (i + 1));

					// Inner points use radius minus thickness; when thickness reaches or passes
					// radius, the inner points meet at or cross the centre.
					float innerX0 = Mathf.Cos(s0) * (_radius-_thickness);
					float innerY0 = Mathf.Sin(s0) * (_radius-_thickness);
					float outerX0 = Mathf.Cos(s0) * _radius;
					float outerY0 = Mathf.Sin(s0) * _radius;
					float outerX1 = Mathf.Cos(s1) * _radius;
					float outerY1 = Mathf.Sin(s1) * _radius;
					float innerX1 = Mathf.Cos(s1) * (_radius-_thickness);
					float innerY1 = Mathf.Sin(s1) * (_radius-_thickness);

					// Triangles (inner0, outer0, outer1) and (inner0, outer1, inner1) together
					// fill the section's quad.
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v0], new Vector2(innerX0, innerY0), _meshZ);
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v1], new Vector2(outerX0, outerY0), _meshZ);
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v2], new Vector2(outerX1, outerY1), _meshZ);
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v3], new Vector2(innerX0, innerY0), _meshZ);
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v4], new Vector2(outerX1, outerY1), _meshZ);
					_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v5], new Vector2(innerX1, innerY1), _meshZ);

					uvs[v0] = _element.uvBottomLeft;
					uvs[v1] = _element.uvTopLeft;
					uvs[v2] = _element.uvTopRight;
					uvs[v3] = _element.uvBottomLeft;
					uvs[v4] = _element.uvTopRight;
					uvs[v5] = _element.uvBottomRight;

					colors[v0] = _alphaColor;
					colors[v1] = _alphaColor;
					colors[v2] = _alphaColor;
					colors[v3] = _alphaColor;
					colors[v4] = _alphaColor;
					colors[v5] = _alphaColor;

					v0 += 6; v1 += 6; v2 += 6; v3 += 6; v4 += 6; v5 += 6;
				}

				_renderLayer.HandleVertsChange();
			}
		}

		/// <summary>
		/// A radius change needs a vertex rebuild, while a color change only needs the alpha color
		/// recomputed.
		/// </summary>
		public virtual float radius
		{
			get { return _radius; }
			set { if(_radius != value) {_radius = value; _isMeshDirty = true;} }
		}

		public virtual Color color
		{
			get { return _color; }
			set { if(_color != value) {_color = value; _isAlphaDirty = true;} }
		}
		/// <summary>
		/// Write-only, and it marks the mesh dirty even when the value is unchanged.
		/// </summary>
		public virtual float thickness
		{
			set { _thickness = value; _isMeshDirty = true; }
		}
	}
}
