using UnityEngine;

public static class ColorExtensions  {

	/// <summary>
	/// Works in HSL so hue and saturation are kept; the resulting lightness is capped at 1.
	/// </summary>
	public static Color Darken(this Color color, float amount)
	{
		RXColorHSL hsl = RXColor.HSLFromColor(color);
		hsl.l += amount;
		
		hsl.l = Mathf.Min(hsl.l,1);
		
		return RXColor.ColorFromHSL(hsl);
	}
}
