// Stand-in for DOTween's tweens and sequences: values eased over the frame loop, callbacks called as DOTween calls them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);

	public enum LoopType { Restart, Yoyo }

	/// <summary>Unset is the default ease (OutQuad for tweeners). From InSine on, each family is In, Out, InOut.</summary>
	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart,
		InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic,
		InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
	}

	/// <summary>A tween: a position in seconds (delay excluded) over its loops, rendered as a value or as nested tweens.</summary>
	public abstract class Tween
	{
		internal object target;
		internal float duration, delay, delayDone, position;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease;
		internal bool unscaled, playing = true, started, completed, killed;
		internal TweenCallback onStart, onUpdate, onComplete, onKill;

		internal Tween() { TweenManager.active.Add(this); }

		internal float FullDuration { get { return loops < 0 ? (duration > 0 ? float.PositiveInfinity : 0) : duration * loops; } }
		int LoopOf(float p) { return duration <= 0 ? 0 : Math.Min((int)(p / duration), loops < 0 ? int.MaxValue : loops - 1); }
		bool Mirrored(int loop) { return loopType == LoopType.Yoyo && loop % 2 == 1; }
		internal float Local(float p) { int l = LoopOf(p); float t = p >= FullDuration ? duration : Math.Min(p - l * duration, duration); return Mirrored(l) ? duration - t : t; }

		/// <summary>Goes forward (or back) to a position and calls the callbacks met; false when a target was destroyed.</summary>
		internal bool MoveTo(float to)
		{
			if (killed) return true;
			if (target is UnityEngine.Object o && o == null) return false;
			to = Math.Max(0, Math.Min(to, FullDuration));
			bool forward = (to >= position) != Mirrored(LoopOf(to));
			if (!started)
			{
				started = true;
				Startup();
				TweenManager.Call(onStart);
				if (killed) return true;
			}
			for (int l = LoopOf(position); l < LoopOf(to); l++)
			{
				if (!Render(Mirrored(l) ? 0 : duration, !Mirrored(l))) return false;
				if (loopType == LoopType.Restart) Rewind();
			}
			position = to;
			if (!Render(Local(to), forward)) return false;
			if (killed) return true;
			TweenManager.Call(onUpdate);
			if (killed || to < FullDuration || completed) return true;
			completed = true;
			TweenManager.Call(onComplete);
			return true;
		}

		internal virtual void Startup() { }
		internal abstract bool Render(float local, bool forward);
		/// <summary>Back to the loop's start for a restarting loop.</summary>
		internal virtual void Rewind() { }

		internal virtual void DoKill()
		{
			if (killed) return;
			killed = true;
			TweenManager.active.Remove(this);
			TweenManager.Call(onKill);
		}
	}

	/// <summary>A tween of one value between its start (read when it starts) and its end.</summary>
	public class Tweener : Tween
	{
		Action startup;
		Action<float> apply;

		internal Tweener(object target, float duration, Action startup, Action<float> apply) { this.target = target; this.duration = duration; this.startup = startup; this.apply = apply; }

		/// <summary>A tween that reads its start through the getter and writes through the setter.</summary>
		internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
		{
			T start = default(T);
			return new Tweener(target, duration, () => start = get(), e => set(lerp(start, end, e)));
		}

		internal override void Startup() { startup?.Invoke(); }
		internal override bool Render(float local, bool forward)
		{
			try { apply(EaseCurve.Evaluate(ease, duration > 0 ? local / duration : 1f)); }
			catch (Exception e) { Debug.LogException(e); return false; }
			return true;
		}
	}

	/// <summary>Nested tweens and callbacks at positions on a timeline; the sequence's ease applies to its whole timeline.</summary>
	public sealed class Sequence : Tween
	{
		sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }
		readonly List<Item> items = new List<Item>();
		float lastInsert;

		internal Sequence() { ease = Ease.Linear; }

		Sequence Add(float at, Tween t, TweenCallback callback)
		{
			lastInsert = at;
			if (t != null)
			{
				if (t.killed) return this;
				TweenManager.active.Remove(t);
				if (t.loops < 0) t.loops = 1;
				at += t.delay;
				duration = Math.Max(duration, at + t.FullDuration);
			}
			int i = items.FindIndex(x => x.at > at);
			items.Insert(i < 0 ? items.Count : i, new Item { at = at, tween = t, callback = callback });
			return this;
		}

		public Sequence Append(Tween t) { return Add(duration, t, null); }
		public Sequence Join(Tween t) { return Add(lastInsert, t, null); }
		public Sequence AppendCallback(TweenCallback callback) { return Add(duration, null, callback); }
		public Sequence AppendInterval(float interval) { lastInsert = duration; duration += interval; return this; }

		internal override bool Render(float local, bool forward)
		{
			float s = duration > 0 && local < duration ? EaseCurve.Evaluate(ease, local / duration) * duration : local;
			for (int k = 0; k < items.Count; k++)
			{
				Item item = items[forward ? k : items.Count - 1 - k];
				if (item.callback != null)
				{
					if (forward && !item.fired && s >= item.at) { item.fired = true; TweenManager.Call(item.callback); }
				}
				else
				{
					Tween t = item.tween;
					float p = Math.Max(0, Math.Min(s - item.at, t.FullDuration));
					if ((t.started ? p != t.position : s >= item.at) && !t.MoveTo(p)) return false;
				}
				if (killed) return true;
			}
			return true;
		}

		internal override void Rewind()
		{
			for (int k = items.Count - 1; k >= 0; k--)
			{
				Item item = items[k];
				item.fired = false;
				if (item.tween == null || !item.tween.started) continue;
				item.tween.Rewind();
				item.tween.Render(item.tween.Local(0), false);
				item.tween.position = 0;
				item.tween.completed = false;
			}
		}

		internal override void DoKill()
		{
			if (killed) return;
			base.DoKill();
			foreach (Item item in items) item.tween?.DoKill();
		}
	}

	/// <summary>Runs the playing tweens once a frame (after Update) and drops them all when the world is reset.</summary>
	internal static class TweenManager
	{
		internal static readonly List<Tween> active = new List<Tween>();

		static TweenManager()
		{
			FrameLoop.OnFrame += Update;
			FrameLoop.OnReset += () => { foreach (Tween t in active) t.killed = true; active.Clear(); };
		}

		static void Update()
		{
			foreach (Tween t in active.ToArray())
			{
				if (t.killed || !t.playing) continue;
				float dt = t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
				if (t.delayDone < t.delay)
				{
					t.delayDone += dt;
					if (t.delayDone < t.delay) continue;
					dt = t.delayDone - t.delay;
				}
				if (!t.MoveTo(t.position + dt) || t.completed) t.DoKill();
			}
		}

		/// <summary>Calls a callback; an exception in it is logged and the tween goes on.</summary>
		internal static void Call(TweenCallback callback)
		{
			if (callback == null) return;
			try { callback(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	/// <summary>The ease curves: each family's In curve; Out and InOut are made from it.</summary>
	internal static class EaseCurve
	{
		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
			if (ease == Ease.Unset) ease = Ease.OutQuad;
			if (ease == Ease.Linear) return t;
			int family = (ease - Ease.InSine) / 3, kind = (ease - Ease.InSine) % 3;
			if (kind == 0) return In(family, t);
			if (kind == 1) return 1f - In(family, 1f - t);
			return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
		}

		/// <summary>The In curve of a family (Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back, Bounce) for 0 &lt; t &lt; 1.</summary>
		static float In(int family, float t)
		{
			switch (family)
			{
				case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case 1: case 2: case 3: case 4: return (float)Math.Pow(t, family + 1);
				case 5: return (float)Math.Pow(2, 10 * t - 10);
				case 6: return 1f - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
				case 7: return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * 2 * Math.PI / 3));
				case 8: return 2.70158f * t * t * t - 1.70158f * t * t;
				default: return 1f - OutBounce(1f - t);
			}
		}

		static float OutBounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1 / d) return n * t * t;
			if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5 / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
