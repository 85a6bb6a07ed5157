// Stand-in for DOTween's entry points and its chained settings and controls (DOTween, DOVirtual, the extensions).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
	public static class DOTween
	{
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Tweener.Make(null, () => getter(), x => setter(x), endValue, duration, Mathf.LerpUnclamped);
		}
		public static Sequence Sequence() { return new Sequence(); }
	}

	public static class DOVirtual
	{
		/// <summary>Tweens a number from one value to another and hands each value to the callback.</summary>
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			return Tweener.Make(null, () => from, x => onVirtualUpdate(x), to, duration, Mathf.LerpUnclamped);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		/// <summary>A wait before the start; no effect once started, and none on a tween already nested in a sequence.</summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
		/// <summary>Loops (-1: forever); no effect once started.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			if (!t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
			return t;
		}
		/// <summary>True: runs on unscaled time (Time.timeScale does not slow it).</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
		public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
		/// <summary>Kills the tween (OnKill is called); with complete, it first goes to its end and calls OnComplete.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.killed) return;
			if (complete && !float.IsInfinity(t.FullDuration)) t.MoveTo(t.FullDuration);
			t.DoKill();
		}
		public static bool IsActive(this Tween t) { return t != null && !t.killed; }
		/// <summary>How far the tween is through all its loops (through the current loop when it loops forever), 0 to 1.</summary>
		public static float ElapsedPercentage(this Tween t)
		{
			float full = t.FullDuration;
			if (float.IsInfinity(full)) return t.duration > 0 ? (t.position % t.duration) / t.duration : 1f;
			return full > 0 ? t.position / full : 1f;
		}
	}
}
