// Stand-in for UnityEngine.Mathf (the host engine's float math helpers), computed for real.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
		public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		// goes 0 -> length -> 0 as t grows
		public static float PingPong(float t, float length)
		{
			float cycle = length * 2f, p = t % cycle;
			if (p < 0f) p += cycle;
			return p <= length ? p : cycle - p;
		}

		// A critically damped spring (its rate set by settleTime) moves current toward target over
		// deltaTime; the spring pulls over at most speedLimit * settleTime, and it stops at the target
		// rather than pass it.
		public static float SmoothDamp(float current, float target, ref float velocity, float settleTime, float speedLimit, float deltaTime)
		{
			settleTime = Max(0.0001f, settleTime);
			float rate = 2f / settleTime, reach = speedLimit * settleTime;
			float offset = Clamp(current - target, -reach, reach), push = (velocity + rate * offset) * deltaTime;
			float fade = (float)Math.Exp(-rate * deltaTime);
			float next = current - offset + (offset + push) * fade;
			velocity = (velocity - rate * push) * fade;
			if (target > current ? next >= target : next <= target)
			{
				velocity = 0f;
				return target;
			}
			return next;
		}
	}
}
