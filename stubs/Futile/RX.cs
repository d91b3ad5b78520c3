// Replacement for Futile's RX helpers (RXColor, RXColorHSL, RXMath, RXUtils), written from the
// game's callers. Hue, saturation and lightness run 0..1; angles are degrees, clockwise (as
// Futile's rotation).
using UnityEngine;

public class RXColorHSL
{
	public float h, s, l, a = 1f;

	public RXColorHSL(float h, float s, float l) { this.h = h; this.s = s; this.l = l; }
}

public static class RXColor
{
	// 0xRRGGBB, opaque
	public static Color GetColorFromHex(uint hex)
	{
		return new Color(((hex >> 16) & 0xFF) / 255f, ((hex >> 8) & 0xFF) / 255f, (hex & 0xFF) / 255f, 1f);
	}

	public static RXColorHSL HSLFromColor(Color color)
	{
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b)), min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float l = (max + min) * 0.5f, h = 0, s = 0, d = max - min;
		if (d > 0)
		{
			s = l > 0.5f ? d / (2f - max - min) : d / (max + min);
			if (max == color.r) h = (color.g - color.b) / d + (color.g < color.b ? 6f : 0f);
			else if (max == color.g) h = (color.b - color.r) / d + 2f;
			else h = (color.r - color.g) / d + 4f;
			h /= 6f;
		}
		RXColorHSL hsl = new RXColorHSL(h, s, l);
		hsl.a = color.a;
		return hsl;
	}

	public static Color ColorFromHSL(RXColorHSL hsl)
	{
		Color color = ColorFromHSL(hsl.h, hsl.s, hsl.l);
		color.a = hsl.a;
		return color;
	}

	public static Color ColorFromHSL(float h, float s, float l)
	{
		if (s == 0) return new Color(l, l, l, 1f);
		float q = l < 0.5f ? l * (1f + s) : l + s - l * s, p = 2f * l - q;
		return new Color(HueToChannel(p, q, h + 1f / 3f), HueToChannel(p, q, h), HueToChannel(p, q, h - 1f / 3f), 1f);
	}

	static float HueToChannel(float p, float q, float t)
	{
		t = RXMath.Mod(t, 1f);
		if (t < 1f / 6f) return p + (q - p) * 6f * t;
		if (t < 0.5f) return q;
		if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
		return p;
	}

	// targetColor = this colour with its alpha multiplied by alpha
	public static void ApplyMultipliedAlpha(this Color color, ref Color targetColor, float alpha)
	{
		targetColor.r = color.r; targetColor.g = color.g; targetColor.b = color.b;
		targetColor.a = color.a * alpha;
	}
}

public static class RXMath
{
	// Modulo that is never negative for a positive divisor: Mod(-0.25, 1) = 0.75.
	public static float Mod(float dividend, float divisor)
	{
		float result = dividend % divisor;
		return result < 0 ? result + divisor : result;
	}
}

public static class RXUtils
{
	// Angle of the vector in degrees, clockwise from +x (so rotating by it points +x along it).
	public static float GetAngle(Vector2 vector) { return Mathf.Atan2(-vector.y, vector.x) * Mathf.Rad2Deg; }
}
