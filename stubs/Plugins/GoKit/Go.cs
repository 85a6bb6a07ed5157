// Stand-in for the GoKit tween library: float and Vector3 properties tweened by name over the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public sealed class GoTweenConfig
{
	internal readonly List<GoTweenProperty> props = new List<GoTweenProperty>();
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { props.Add(new GoTweenProperty(propertyName, endValue, isRelative)); return this; }
	/// <summary>Tweens localScale to a uniform scale of endValue.</summary>
	public GoTweenConfig scale(float endValue, bool isRelative = false) { props.Add(new GoTweenProperty("localScale", new Vector3(endValue, endValue, endValue), isRelative)); return this; }
	/// <summary>Tweens position to endValue.</summary>
	public GoTweenConfig position(Vector3 endValue) { props.Add(new GoTweenProperty("position", endValue, false)); return this; }
}

/// <summary>One tweened property: its name, its end value (float or Vector3) and whether the end is relative to the start.</summary>
internal sealed class GoTweenProperty
{
	internal readonly string name;
	internal readonly object end;
	internal readonly bool relative;
	internal GoTweenProperty(string name, object end, bool relative) { this.name = name; this.end = end; this.relative = relative; }
}

public sealed class GoTween
{
	readonly object target;
	readonly float duration;
	readonly List<GoTweenProperty> props;
	readonly List<object> starts = new List<object>();
	readonly List<object> ends = new List<object>();
	Action<GoTween> onComplete;
	float elapsed;
	internal bool done;

	internal GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		props = config.props;
		foreach (GoTweenProperty p in props)
		{
			object start = Property(p.name).GetValue(target);
			starts.Add(start);
			if (!p.relative) ends.Add(p.end);
			else if (start is Vector3) ends.Add((Vector3)start + (Vector3)p.end);
			else ends.Add((float)start + (float)p.end);
		}
	}

	PropertyInfo Property(string name) { return target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }

	internal void Step(float dt)
	{
		elapsed += dt;
		float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		for (int i = 0; i < props.Count; i++)
		{
			object value = starts[i] is Vector3 ? (object)Vector3.Lerp((Vector3)starts[i], (Vector3)ends[i], t) : Mathf.Lerp((float)starts[i], (float)ends[i], t);
			Property(props[i].name).SetValue(target, value);
		}
		if (t >= 1f)
		{
			done = true;
			if (onComplete != null) onComplete(this);
		}
	}

	/// <summary>Called once when the tween reaches its end (not when it is destroyed).</summary>
	public void setOnCompleteHandler(Action<GoTween> onComplete) { this.onComplete = onComplete; }

	public void destroy() { done = true; }
}

public static class Go
{
	static readonly List<GoTween> running = new List<GoTween>();
	static bool hooked;

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (!hooked)
		{
			hooked = true;
			FrameLoop.OnFrame += () =>
			{
				foreach (GoTween t in running.ToArray()) if (!t.done) t.Step(Time.deltaTime);
				running.RemoveAll(t => t.done);
			};
			FrameLoop.OnReset += running.Clear;
		}
		GoTween tween = new GoTween(target, duration, config);
		running.Add(tween);
		return tween;
	}
}
