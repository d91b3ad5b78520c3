// Replacement for Futile's atlases and fonts (FAtlas, FAtlasElement, FAtlasManager, FFont),
// written from the game's callers. There is no art: every element name answers with a blank
// element from one shared atlas, 64 x 64 unless Resources/Data/ElementSizes (optional JSON object,
// name -> [width, height]) names its size. Every font name answers with a font whose line height
// comes from digits ending its name, else 40.
using System.Collections.Generic;
using UnityEngine;

public class FAtlas
{
	public Vector2 textureSize;

	public FAtlas(Vector2 textureSize) { this.textureSize = textureSize; }
}

public class FAtlasElement
{
	public string name;
	public FAtlas atlas;
	public Rect uvRect;
	public Vector2 uvTopLeft, uvTopRight, uvBottomRight, uvBottomLeft;
	public Rect sourceRect;          // the packed part of the source, in points
	public Vector2 sourceSize;       // untrimmed size in points
	public Vector2 sourcePixelSize;  // untrimmed size in texture pixels

	public FAtlasElement Clone() { return (FAtlasElement)MemberwiseClone(); }
}

public class FFont
{
	public float lineHeight;
	FAtlasElement _blankGlyph;

	public FFont(float lineHeight, FAtlasElement glyph) { this.lineHeight = lineHeight; _blankGlyph = glyph; }

	// Every printable character has a (blank) glyph.
	public FAtlasElement GetElementForChar(char c) { return char.IsControl(c) ? null : _blankGlyph; }
}

public class FAtlasManager
{
	const float DefaultElementSize = 64f, DefaultLineHeight = 40f;

	FAtlas _atlas = new FAtlas(new Vector2(2048, 2048));
	Dictionary<string, FAtlasElement> _madeElements = new Dictionary<string, FAtlasElement>();
	Dictionary<string, FFont> _madeFonts = new Dictionary<string, FFont>();
	Dictionary<string, float[]> _sizes;

	public FAtlasElement GetElementWithName(string elementName)
	{
		FAtlasElement element;
		if (_madeElements.TryGetValue(elementName, out element)) return element;
		if (_sizes == null)
		{
			TextAsset asset = (TextAsset)Resources.Load("Data/ElementSizes", typeof(TextAsset));
			_sizes = asset != null ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, float[]>>(asset.text) : new Dictionary<string, float[]>();
		}
		float[] size;
		float w = DefaultElementSize, h = DefaultElementSize;
		if (_sizes.TryGetValue(elementName, out size)) { w = size[0]; h = size[1]; }

		element = new FAtlasElement { name = elementName, atlas = _atlas };
		Vector2 t = _atlas.textureSize;
		element.uvRect = new Rect(0, 0, w * Futile.resourceScale / t.x, h * Futile.resourceScale / t.y);
		element.uvTopLeft.Set(element.uvRect.xMin, element.uvRect.yMax);
		element.uvTopRight.Set(element.uvRect.xMax, element.uvRect.yMax);
		element.uvBottomRight.Set(element.uvRect.xMax, element.uvRect.yMin);
		element.uvBottomLeft.Set(element.uvRect.xMin, element.uvRect.yMin);
		element.sourceRect = new Rect(0, 0, w, h);
		element.sourceSize = new Vector2(w, h);
		element.sourcePixelSize = new Vector2(w * Futile.resourceScale, h * Futile.resourceScale);
		_madeElements[elementName] = element;
		return element;
	}

	public FFont FontNamed(string fontName)
	{
		FFont font;
		if (_madeFonts.TryGetValue(fontName, out font)) return font;
		int i = fontName.Length;
		while (i > 0 && char.IsDigit(fontName[i - 1])) i--;
		float lineHeight = i < fontName.Length ? float.Parse(fontName.Substring(i)) : DefaultLineHeight;
		font = new FFont(lineHeight, GetElementWithName(fontName));
		_madeFonts[fontName] = font;
		return font;
	}
}
