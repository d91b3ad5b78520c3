/*
 * Draws an atlas element as a vertical stack of quads whose edges sway sideways along a cosine
 * wave while the bottom edge stays put. The constructor reserves one facet per section. Update
 * advances the wave phase and marks the mesh dirty, and PopulateRenderLayer rebuilds every
 * section's vertices, colours and UVs from the sprite's local quad. Neighbouring sections use the
 * same offset on their shared edge, so the stack stays joined.
 */
using UnityEngine;

namespace JalneRen
{
    public class FSpriteWavy : FSprite
    {

        private int _nrOfSections;
        private int _nrOfVertices;
        private float _amplitude = 1.5f;
        private float _progress;
        private float _speed = 5f;
        public float speed;
        private Vector2[] _vertices;

        public FSpriteWavy(string elementName, int nrOfSections = 5) : base(elementName)
        {
            _nrOfSections = nrOfSections;
            // Four vertices per section, one quad each.
            _nrOfVertices = _nrOfSections * 4;
            _vertices = new Vector2[_nrOfVertices];

            // Initialised again with _nrOfSections facets so the render layer reserves that many
            // quads for this sprite.
            Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), _nrOfSections);
        }

        public void Refresh()
        {
            _isMeshDirty = true;
        }

        public override void PopulateRenderLayer()
        {
            if (_isOnStage && _firstFacetIndex != -1) {
                _isMeshDirty = false;
                
                // Each facet owns four consecutive slots in the render layer's arrays.
                int vertexIndex = _firstFacetIndex * 4;

                UpdateLocalVertices();

                // Local vertex 0 is the top-left corner and 3 the bottom-left, so this is the
                // quad's height.
                float totalHeight = _localVertices[0].y - _localVertices[3].y;

                float heightStep = totalHeight / _nrOfSections;

                for (int i = 0; i < _nrOfSections; i++)
                {
                    // Section i's lower edge uses phase i and its upper edge phase i + 1, e.g. at
                    // _progress 0 with _speed 5 and _amplitude 1.5, section 0's top shifts by
                    // cos(5) * 1.5, about 0.43.
                    float offs = Mathf.Cos((_progress + i) * _speed) * _amplitude;
                    float nextOffs = Mathf.Cos((_progress + i + 1) * _speed) * _amplitude;

                    // Section 0 is the bottom one, so zeroing its lower offset pins the base in
                    // place.
                    if(i == 0)
                    {
                        offs = 0f;
                    }

                    // Per-section vertex order matches the base quad: top-left, top-right,
                    // bottom-right, bottom-left.
                    _vertices[i * 4].Set(_localVertices[0].x + nextOffs, _localVertices[3].y + (i + 1) * heightStep);
                    _vertices[i * 4 + 1].Set(_localVertices[1].x + nextOffs, _localVertices[3].y + (i + 1) * heightStep);
                    _vertices[i * 4 + 2].Set(_localVertices[2].x + offs, _localVertices[3].y + i * heightStep);
                    _vertices[i * 4 + 3].Set(_localVertices[3].x + offs, _localVertices[3].y + i * heightStep);
                }

                Color[] colors = _renderLayer.colors;
                Vector3[] vertices = _renderLayer.vertices;
                Vector2[] uvs = _renderLayer.uvs;

                float uvTotalHeight = _element.uvTopLeft.y - _element.uvBottomLeft.y;

                float uvHeightStep = uvTotalHeight / _nrOfSections;

                // SET COLORS
                _color.a = alpha;

                for (int i = 0; i < _nrOfSections; i ++)
                {
                    int v0 = vertexIndex + i * 4;
                    int v1 = vertexIndex + i * 4 + 1;
                    int v2 = vertexIndex + i * 4 + 2;
                    int v3 = vertexIndex + i * 4 + 3;
                    
                    colors[v0] = color;
                    colors[v1] = color;
                    colors[v2] = color;
                    colors[v3] = color;

                    // SET VERTICES
                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v0], _vertices[v0 - vertexIndex], 0f);
                    // _vertices is local to this sprite, so subtracting vertexIndex maps the
                    // render-layer slot back to it.
                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v1], _vertices[v1 - vertexIndex], 0f);
                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v2], _vertices[v2 - vertexIndex], 0f);
                    _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v3], _vertices[v3 - vertexIndex], 0f);

                    // SET UV
                    
                    float UvBottom = _element.uvBottomLeft.y + i * uvHeightStep;
                    // Section i samples the UV band from i to i + 1 steps above the element's
                    // bottom UV, so each quad shows its own slice.
                    float UvTop = _element.uvBottomLeft.y + (i + 1) * uvHeightStep;

                    uvs[v0].x = element.uvTopLeft.x;
					uvs[v0].y = UvTop;
					uvs[v1].x = element.uvTopRight.x;
					uvs[v1].y = UvTop;
					uvs[v2].x = element.uvBottomRight.x;
					uvs[v2].y = UvBottom;
					uvs[v3].x = element.uvBottomLeft.x;
					uvs[v3].y = UvBottom;
                }
               
                // Tells the render layer its vertex data changed.
                _renderLayer.HandleVertsChange();
            }
        }

        public void Update (float time)
        {
            _progress += time * 1f;

            // A single section has no inner edges to sway, so no redraw is requested.
            if(_nrOfSections > 1 && isVisible)
            {
                Refresh();
            }
        }
    }
}
