// Replacement for Futile's FLabel (a line or lines of bitmap-font text), written from the game's
// callers. Text is measured with fixed metrics: every character is half the font's line height
// wide, lines are split at '\n'. Nothing is drawn.
using UnityEngine;

public class FLabel : FNode
{
	protected FFont _font;
	protected string _text;
	protected Color _color = Futile.white;
	protected float _anchorX = 0.5f, _anchorY = 0.5f;
	protected Rect _textRect;

	public FLabel(string fontName, string text)
	{
		_font = Futile.atlasManager.GetFontWithName(fontName);
		this.text = text;
	}

	void UpdateTextRect()
	{
		string[] lines = (_text ?? string.Empty).Split('\n');
		int longest = 0;
		foreach (string line in lines) if (line.Length > longest) longest = line.Length;
		float w = longest * _font.lineHeight * 0.5f, h = lines.Length * _font.lineHeight;
		_textRect = new Rect(-_anchorX * w, -_anchorY * h, w, h);
	}

	public string text { get { return _text; } set { _text = value; UpdateTextRect(); } }
	public virtual Color color { get { return _color; } set { _color = value; _isAlphaDirty = true; } }
	public float anchorX { get { return _anchorX; } }
	public float anchorY { get { return _anchorY; } set { _anchorY = value; UpdateTextRect(); } }

	// The text's box around the anchor, in local space (scale not applied).
	public Rect textRect { get { return _textRect; } }
}
