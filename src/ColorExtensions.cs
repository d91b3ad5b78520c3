using UnityEngine;

public static class ColorExtensions  {

	/// <summary>
	/// Works in HSL so hue and saturation are kept; the resulting lightness is floored at 0.
	/// </summary>
	public static Color Darken(this Color color, float amount)
	{
		RXColorHSL hsl = RXColor.HSLFromColor(color);
		hsl.l -= amount;
		
		hsl.l = Mathf.Max(hsl.l,0);
		
		return RXColor.ColorFromHSL(hsl);
	}
}
