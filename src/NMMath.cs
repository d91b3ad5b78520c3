using System;
using UnityEngine;

/// <summary>
/// Small math helpers: interpolation, easing curves, angles and distances.
/// </summary>
public static class NMMath
{
	private const float HalfPI = (float)(Math.PI * 0.5);

	public static float Lerp(float from, float to, float t)
	{
		return from + (to - from) * t;
	}

	public static float Lerp_ease(float from, float to, float t, EaseMethods method)
	{
		return Lerp(from, to, Ease(t, method));
	}

	public static float Lerp_clamp_ease(float from, float to, float t, EaseMethods method)
	{
		return Lerp_ease(from, to, Mathf.Clamp01(t), method);
	}

	/// <summary>
	/// Moves current toward dest by the given share of the distance (at most all of it); called
	/// each frame with speed * time it gives a smooth approach.
	/// </summary>
	public static float Merge(float current, float dest, float amount)
	{
		return current + (dest - current) * Mathf.Clamp01(amount);
	}

	/// <summary>Rises from 0 to 1 at t = 0.5 and falls back to 0 at t = 1.</summary>
	public static float C_curve(float t)
	{
		return (float)Math.Sin(t * Math.PI);
	}

	/// <summary>An S-shaped curve from 0 to 1: slow start, fast middle, slow end.</summary>
	public static float Sig_curve(float t)
	{
		t = Mathf.Clamp01(t);
		return (float)(1 - Math.Cos(t * Math.PI)) * 0.5f;
	}

	public static float EaseInQuad(float t) { return t * t; }
	public static float EaseInSine(float t) { return 1 - (float)Math.Cos(t * HalfPI); }
	public static float EaseOutSine(float t) { return (float)Math.Sin(t * HalfPI); }

	public static float EaseInOutCubic(float t)
	{
		return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) * 0.5f;
	}

	/// <summary>Overshoots the end a little before settling on it.</summary>
	public static float EaseOutBack(float t)
	{
		const float s = 1.70158f;
		t -= 1;
		return t * t * ((s + 1) * t + s) + 1;
	}

	/// <summary>Springs past the end and swings around it with shrinking amplitude.</summary>
	public static float EaseOutElastic(float t)
	{
		if (t <= 0) return 0;
		if (t >= 1) return 1;
		return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1);
	}

	private static float EaseOutBounce(float t)
	{
		// Three bounces of falling height after the first drop.
		if (t < 1 / 2.75f) return 7.5625f * t * t;
		if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	private static float Ease(float t, EaseMethods method)
	{
		switch (method)
		{
			case EaseMethods.easeMethodFixed: return 0;
			case EaseMethods.easeMethodInSine: return EaseInSine(t);
			case EaseMethods.easeMethodOutSine: return EaseOutSine(t);
			case EaseMethods.easeMethodInCubic: return t * t * t;
			case EaseMethods.easeMethodOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
			case EaseMethods.easeMethodInQuint: return t * t * t * t * t;
			case EaseMethods.easeMethodOutQuint: return 1 - (float)Math.Pow(1 - t, 5);
			case EaseMethods.easeMethodInCirc: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
			case EaseMethods.easeMethodOutBack: return EaseOutBack(t);
			case EaseMethods.easeMethodOutBounce: return EaseOutBounce(t);
			default: return t;
		}
	}

	public static float DegreesToRadians(float degrees) { return degrees * (float)(Math.PI / 180); }
	public static float RadiansToDegrees(float radians) { return radians * (float)(180 / Math.PI); }

	public static float calcSquaredDistance(float x1, float y1, float x2, float y2)
	{
		return (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1);
	}

	public static bool PointIsInsideCircle(Vector2 point, float x, float y, float radius)
	{
		return calcSquaredDistance(point.x, point.y, x, y) <= radius * radius;
	}

	/// <summary>A fixed pseudo-random value from 0 up to 1 for each whole number.</summary>
	public static float noise(int i)
	{
		uint h = (uint)i * 2654435761u;
		h ^= h >> 15;
		h *= 2246822519u;
		h ^= h >> 13;
		return (h & 0xFFFFFF) / (float)0x1000000;
	}

	/// <summary>The colour as six hex digits RRGGBB after the prefix, e.g. "#FF8000".</summary>
	public static string ColorToHex(Color color, string prefix)
	{
		int r = (int)Math.Round(Mathf.Clamp01(color.r) * 255);
		int g = (int)Math.Round(Mathf.Clamp01(color.g) * 255);
		int b = (int)Math.Round(Mathf.Clamp01(color.b) * 255);
		return prefix + r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
	}
}
