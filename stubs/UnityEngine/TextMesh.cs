// Stand-in for the host engine's text drawing: TextMesh, Renderer/MeshRenderer, Material, Font, Bounds,
// TextAnchor, TextAlignment and Rendering.ShadowCastingMode. Nothing is drawn; the renderer's bounds
// measure the text's size with fixed per-character metrics.
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextAnchor { MiddleCenter }

	public enum TextAlignment { Left, Center }

	public struct Bounds
	{
		public Vector3 size;
	}

	public class Material : Object
	{
		public Color color = Color.white;

		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; }
	}

	public class Font : Object
	{
		public Font(string name) { this.name = name; material = new Material(); material.name = name; }

		public Material material { get; set; }
		public int lineHeight { get { return 0; } }
	}

	public class TextMesh : Component
	{
		// fixed metrics: a line is a tenth of a world unit per font-size unit (at characterSize 1),
		// a character this share of the line high
		public const float CharacterWidth = 0.6f;
		public const float UnitsPerFontSize = 0.1f;

		public string text = string.Empty;
		public Font font;
		public int fontSize;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public TextAnchor anchor;
		public TextAlignment alignment = TextAlignment.Left;
		public bool richText = true;
		public Color color = Color.white;

		// unscaled size of the text block
		internal Vector2 Measure()
		{
			if (string.IsNullOrEmpty(text)) return Vector2.zero;
			string[] lines = (richText ? Regex.Replace(text, "<[^>]*>", string.Empty) : text).Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
			float size = fontSize * characterSize * UnitsPerFontSize;
			return new Vector2(longest * size * CharacterWidth, lines.Length * size * lineSpacing);
		}
	}

	public class Renderer : Component
	{
		Material _material;

		public Material sharedMaterial { get; set; }
		public bool receiveShadows { get; set; }
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; }

		// the first read gives this renderer its own copy of the shared material
		public Material material
		{
			get
			{
				if (_material == null) _material = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
				sharedMaterial = _material;
				return _material;
			}
		}

		// world-space, axis-aligned size of the text's box, with the transform's scale and rotation
		public Bounds bounds
		{
			get
			{
				TextMesh mesh = GetComponent<TextMesh>();
				if (mesh == null) return new Bounds();
				Vector2 size = mesh.Measure();
				Vector3 s = transform.lossyScale;
				Quaternion r = transform.rotation;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0), max = new Vector3(float.MinValue, float.MinValue, 0);
				for (int i = 0; i < 4; i++)
				{
					Vector3 p = r * new Vector3((i % 2 - 0.5f) * size.x * s.x, (i / 2 - 0.5f) * size.y * s.y, 0);
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), 0);
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), 0);
				}
				return new Bounds { size = max - min };
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off }
}
