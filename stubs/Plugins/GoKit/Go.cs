// Stand-in for the GoKit tween library: float properties tweened by name over the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public sealed class GoTweenConfig
{
	internal readonly List<KeyValuePair<string, float>> floats = new List<KeyValuePair<string, float>>();
	public GoTweenConfig floatProp(string propertyName, float endValue) { floats.Add(new KeyValuePair<string, float>(propertyName, endValue)); return this; }
}

public sealed class GoTween
{
	readonly object target;
	readonly float duration;
	readonly List<KeyValuePair<string, float>> ends;
	readonly List<float> starts = new List<float>();
	float elapsed;
	internal bool done;

	internal GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		ends = config.floats;
		foreach (KeyValuePair<string, float> e in ends) starts.Add((float)Property(e.Key).GetValue(target));
	}

	PropertyInfo Property(string name) { return target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }

	internal void Step(float dt)
	{
		elapsed += dt;
		float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		for (int i = 0; i < ends.Count; i++) Property(ends[i].Key).SetValue(target, Mathf.Lerp(starts[i], ends[i].Value, t));
		if (t >= 1f) done = true;
	}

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
