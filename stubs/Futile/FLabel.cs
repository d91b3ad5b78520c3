// Replacement for Futile's FLabel (a line or lines of bitmap-font text), written from the game's
// callers. Text is measured with fixed metrics: every character is half the font's line height
// wide, lines are split at '\n'. Nothing is drawn.
using UnityEngine;

public class FLabel : FNode
{
	protected FFont _font;
	protected string _text;
	protected Color _color = Futile.white;
	protected float _pivotX = 0.5f, _pivotY = 0.5f;
	protected Rect _textBox;

	public FLabel(string fontName, string text)
	{
		_font = Futile.atlasManager.FontNamed(fontName);
		this.text = text;
	}

	void MeasureText()
	{
		string[] lines = (_text ?? string.Empty).Split('\n');
		int longest = 0;
		foreach (string line in lines) if (line.Length > longest) longest = line.Length;
		float w = longest * _font.lineHeight * 0.5f, h = lines.Length * _font.lineHeight;
		_textBox = new Rect(-_pivotX * w, -_pivotY * h, w, h);
	}

	public string text { get { return _text; } set { _text = value; MeasureText(); } }
	public virtual Color color { get { return _color; } set { _color = value; _isAlphaDirty = true; } }
	public float anchorX { get { return _pivotX; } }
	public float anchorY { get { return _pivotY; } set { _pivotY = value; MeasureText(); } }

	// The text's box around the anchor, in local space (scale not applied).
	public Rect textRect { get { return _textBox; } }
}
