// Replacement for GoKit (outside tween library): Go.to tweens named float properties or fields of
// any object over time, with a delay and an easing curve, and can take a node out of its
// container when done. A hidden runner on a GameObject steps every tween each frame by
// Time.deltaTime.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum EaseType
{
	Linear,
	SineOut,
	CubicOut,
	BackIn,
	BackOut,
	Punch
}

public class TweenConfig
{
	internal List<TweenedMember> tweened = new List<TweenedMember>();
	internal float delay = 0;
	internal EaseType ease = EaseType.Linear;
	internal bool removeWhenDone = false;

	/// <summary>Tweens the named float to value, or by value when byAmount.</summary>
	public TweenConfig floatProp(string memberName, float value, bool byAmount = false)
	{
		tweened.Add(new TweenedMember { name = memberName, value = value, byAmount = byAmount });
		return this;
	}

	public TweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public TweenConfig setEaseType(EaseType type)
	{
		ease = type;
		return this;
	}

	/// <summary>At the end the target, if it is a node, is removed from its container.</summary>
	public TweenConfig removeWhenComplete()
	{
		removeWhenDone = true;
		return this;
	}
}

internal class TweenedMember
{
	public string name;
	public float value;
	public bool byAmount;
	public float start;
	public float end;
	public PropertyInfo property;
	public FieldInfo field;

	public float Get(object target)
	{
		return property != null ? (float)property.GetValue(target, null) : (float)field.GetValue(target);
	}

	public void Set(object target, float v)
	{
		if (property != null) property.SetValue(target, v, null);
		else field.SetValue(target, v);
	}

	/// <summary>Finds the member on the most derived type first, so hiding members do not clash.</summary>
	public void Bind(Type type)
	{
		const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && property == null && field == null; t = t.BaseType)
		{
			property = t.GetProperty(name, flags);
			if (property == null) field = t.GetField(name, flags);
		}
		if (property == null && field == null)
		{
			throw new ArgumentException("GoKit: " + type.Name + " has no float property " + name);
		}
	}
}

public class RunningTween
{
	private object _target;
	private float _duration;
	private TweenConfig _config;
	private float _elapsed = 0;
	private bool _started = false;

	internal RunningTween(object target, float duration, TweenConfig config)
	{
		_target = target;
		_duration = duration;
		_config = config;
		foreach (TweenedMember p in config.tweened)
		{
			p.Bind(target.GetType());
		}
	}

	/// <summary>Advances the tween; true once it has finished.</summary>
	internal bool Step(float deltaTime)
	{
		_elapsed += deltaTime;
		if (_elapsed < _config.delay)
		{
			return false;
		}
		if (!_started)
		{
			// Start values are read when the delay is over.
			_started = true;
			foreach (TweenedMember p in _config.tweened)
			{
				p.start = p.Get(_target);
				p.end = p.byAmount ? p.start + p.value : p.value;
			}
		}
		float t = _duration > 0 ? Math.Min(1f, (_elapsed - _config.delay) / _duration) : 1f;
		float eased = Ease(_config.ease, t);
		foreach (TweenedMember p in _config.tweened)
		{
			p.Set(_target, p.start + (p.end - p.start) * eased);
		}
		if (t < 1f)
		{
			return false;
		}
		FNode node = _target as FNode;
		if (_config.removeWhenDone && node != null)
		{
			node.RemoveFromContainer();
		}
		return true;
	}

	private static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case EaseType.SineOut: return (float)Math.Sin(t * Math.PI * 0.5);
			case EaseType.CubicOut: return 1 - (1 - t) * (1 - t) * (1 - t);
			case EaseType.BackIn: return t * t * ((s + 1) * t - s);
			case EaseType.BackOut: t -= 1; return t * t * ((s + 1) * t + s) + 1;
			// A quick shake toward the end value that dies down and settles back at the start.
			case EaseType.Punch: return (float)(Math.Sin(t * Math.PI * 3) * (1 - t));
			default: return t;
		}
	}
}

public static class Go
{
	private static List<RunningTween> _tweens = new List<RunningTween>();
	private static GameObject _runner;

	public static RunningTween to(object target, float duration, TweenConfig config)
	{
		if (_runner == null)
		{
			_runner = new GameObject("GoKitRunner");
			_runner.AddComponent<GoKitRunner>();
		}
		RunningTween tween = new RunningTween(target, duration, config);
		_tweens.Add(tween);
		return tween;
	}

	internal static void Update(float deltaTime)
	{
		// A copy, since a finishing tween's removal may start new tweens.
		foreach (RunningTween tween in _tweens.ToArray())
		{
			if (tween.Step(deltaTime))
			{
				_tweens.Remove(tween);
			}
		}
	}
}

/// <summary>Steps all tweens once a frame.</summary>
internal class GoKitRunner : MonoBehaviour
{
	void Update()
	{
		Go.Update(Time.deltaTime);
	}
}
