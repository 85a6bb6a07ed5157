// Stand-in for the Unity player's frame loop. The start (player/) and the tests drive it: each Step is one frame of
// 1/30 s (scaled by Time.timeScale): scene loads, Start, FixedUpdate at each fixed step the frame passes, trigger
// contacts, Update, Invoke, coroutines, LateUpdate,
// end of frame, destroys, then web requests that have finished are marked done for the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class FrameLoop
	{
		public const float FrameTime = 1f / 30f;

		internal sealed class Invocation
		{
			public string method;
			public double due;
			public float repeat;
		}

		struct PendingDestroy { public Object target; public double due; }
		static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
		/// <summary>Work polled at the end of each frame until it returns true (web requests finishing).</summary>
		public static readonly List<Func<bool>> pumps = new List<Func<bool>>();
		static int assetDepth;

		/// <summary>Called each frame after the Update pass (tweens and other plug-in clocks hook in here).</summary>
		public static event Action OnFrame;
		/// <summary>Called when the world is reset (plug-ins drop their running state).</summary>
		public static event Action OnReset;
		/// <summary>Errors and exceptions logged since the world was last reset.</summary>
		public static readonly List<string> Errors = new List<string>();
		/// <summary>True while a prefab or other asset is being built: its objects are not live.</summary>
		public static bool BuildingAsset { get { return assetDepth > 0; } }

		/// <summary>Builds an asset (a prefab): objects made inside are not live and get no messages.</summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			assetDepth++;
			try { return build(); }
			finally { assetDepth--; }
		}

		/// <summary>Destroys every live object and sets the clock back to zero.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.Live.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			GameObject.Live.Clear();
			destroys.Clear();
			pumps.Clear();
			Errors.Clear();
			Time.Reset();
			// Unity seeds the random numbers anew at each start: here from the clock, unless GAME_RANDOM_SEED gives the seed.
			Random.InitState(int.TryParse(Environment.GetEnvironmentVariable("GAME_RANDOM_SEED"), out int seed) ? seed : Environment.TickCount);
			Application.QuitRequested = false;
			Application.NetworkOff = false;
			Application.OpenedUrls.Clear();
			SceneManagement.SceneManager.Reset();
			Animator.ResetAll();
			OnReset?.Invoke();
		}

		public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Step(); }
		public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / FrameTime - 0.001f)); }
		/// <summary>Runs frames until the condition holds or the (game) seconds run out; says whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			int frames = Mathf.CeilToInt(maxSeconds / FrameTime);
			for (int i = 0; i < frames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		public static void Step()
		{
			Time.Advance(FrameTime);
			SceneManagement.SceneManager.ProcessPending();
			RunStarts();
			FixedSteps();
			Physics2D.Step();
			MonoBehaviour[] all = Behaviours();
			foreach (MonoBehaviour mb in all) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Message(mb, "Update");
			OnFrame?.Invoke();
			Animator.Advance();
			RunInvokes(Behaviours(true));
			foreach (MonoBehaviour mb in all) RunCoroutines(mb, false);
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Message(mb, "LateUpdate");
			foreach (MonoBehaviour mb in Behaviours()) RunCoroutines(mb, true);
			RunDestroys();
			foreach (Func<bool> pump in pumps.ToArray()) if (pump()) pumps.Remove(pump);
		}

		/// <summary>FixedUpdate for each fixed step (Time.fixedDeltaTime of the scaled clock) that the frame has passed;
		/// in it, deltaTime is the fixed step, as in Unity.</summary>
		static void FixedSteps()
		{
			float frameDelta = Time.deltaTime;
			MonoBehaviour[] all = null;
			while (Time.fixedTimeAsDouble + Time.fixedDeltaTime <= Time.timeAsDouble + 1e-6)
			{
				Time.fixedTimeAsDouble += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (MonoBehaviour mb in all ?? (all = Behaviours())) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Message(mb, "FixedUpdate");
			}
			Time.deltaTime = frameDelta;
		}

		/// <summary>Start of each live behaviour that has not had it, as Unity runs it before the next frame's updates (and so
		/// before a touch reaches what was made since the last frame).</summary>
		public static void RunStarts()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started || !mb.onEnableCalled || !mb.isActiveAndEnabled) continue;
				mb.started = true;
				Lifecycle.Message(mb, "Start");
			}
		}

		/// <summary>The live behaviours on active objects; with inactive, also those on inactive objects (Invoke calls
		/// them there too).</summary>
		static MonoBehaviour[] Behaviours(bool inactive = false)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.Live.ToArray())
				if (!go.IsDead() && (inactive || go.activeInHierarchy))
					foreach (Component c in go.components) if (c is MonoBehaviour mb && !mb.IsDead()) list.Add(mb);
			return list.ToArray();
		}

		static void RunCoroutines(MonoBehaviour mb, bool endOfFrame)
		{
			foreach (Coroutine c in mb.coroutines.ToArray())
				if (!mb.IsDead() && c.Ready(endOfFrame)) c.Advance();
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			mb.invokes.Add(new Invocation { method = method, due = Time.timeAsDouble + time, repeat = repeat });
		}

		static void RunInvokes(MonoBehaviour[] all)
		{
			foreach (MonoBehaviour mb in all)
				foreach (Invocation inv in mb.invokes.ToArray())
				{
					if (mb.IsDead() || Time.timeAsDouble + 1e-4 < inv.due || !mb.invokes.Contains(inv)) continue;
					if (inv.repeat > 0) inv.due += inv.repeat;
					else mb.invokes.Remove(inv);
					if (!Lifecycle.Methods(mb.GetType(), inv.method).Any(m => m.GetParameters().Length == 0))
					{
						Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.method + " couldn't be called.");
						continue;
					}
					Lifecycle.CallByName(mb, inv.method, null, false);
				}
		}

		internal static void ScheduleDestroy(Object target, float t)
		{
			destroys.Add(new PendingDestroy { target = target, due = Time.timeAsDouble + t });
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy d in destroys.ToArray())
			{
				if (d.due > Time.timeAsDouble + 1e-4) continue;
				destroys.Remove(d);
				DestroyNow(d.target);
			}
		}

		internal static void DestroyNow(Object target)
		{
			if (target.IsDead()) return;
			if (target is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				go.transform.destroyed = true;
				GameObject.Live.Remove(go);
			}
			else if (target is Transform t) DestroyNow(t.gameObject);
			else if (target is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else target.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (!mb.gameObject.isAsset)
				{
					Lifecycle.Disable(mb);
					if (mb.awoken) Lifecycle.Message(mb, "OnDestroy");
				}
				mb.coroutines.Clear();
				mb.invokes.Clear();
			}
			c.destroyed = true;
		}

		/// <summary>Sends a message to every live behaviour (OnApplicationPause, OnApplicationQuit, ...).</summary>
		public static void Broadcast(string message, object value = null)
		{
			foreach (MonoBehaviour mb in Behaviours()) Lifecycle.Message(mb, message, value);
		}
	}
}
