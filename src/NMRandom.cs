using System;

/// <summary>
/// Random numbers for gameplay and effects, all from one shared generator.
/// </summary>
public static class NMRandom
{
	private static Random _random = new Random();

	/// <summary>A float from min up to max.</summary>
	public static float Range(float min, float max)
	{
		return min + (float)_random.NextDouble() * (max - min);
	}

	/// <summary>An int from min up to, not including, max (min when the range is empty).</summary>
	public static int Range(int min, int max)
	{
		return max <= min ? min : _random.Next(min, max);
	}

	/// <summary>An int from 0 up to, not including, max.</summary>
	public static int Int(int max)
	{
		return _random.Next(max);
	}

	/// <summary>A float from 0 up to max.</summary>
	public static float Float(float max)
	{
		return (float)_random.NextDouble() * max;
	}

	/// <summary>A float from -1 to 1.</summary>
	public static float Neg()
	{
		return Range(-1f, 1f);
	}

	/// <summary>1 or -1, even odds.</summary>
	public static float PlusMin()
	{
		return _random.Next(2) == 0 ? 1f : -1f;
	}
}
