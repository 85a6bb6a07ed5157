// Stand-in for Unity's Animator and animation assets: parameters are kept and read back, nothing is drawn. A
// controller holds only the transitions that the start's tables give (a trigger, or Play by state name, moves to a
// state playing a clip) and its default state's clip (played when the Animator comes alive); the clip's animation
// events are sent to the Animator's GameObject at their times. Any other clip ends at once. AnimationCurve evaluates
// its keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		readonly Dictionary<int, AnimationClip> clipsByTrigger = new Dictionary<int, AnimationClip>();

		public AnimationClip[] animationClips { get { return clipsByTrigger.Values.Distinct().ToArray(); } }

		/// <summary>The state machine, as the start's tables give it: the trigger moves from any state to one that plays the clip.</summary>
		public RuntimeAnimatorController OnTrigger(string trigger, AnimationClip clip)
		{
			clipsByTrigger[Animator.StringToHash(trigger)] = clip;
			return this;
		}

		/// <summary>A state that Animator.Play enters by name, playing the clip.</summary>
		public RuntimeAnimatorController OnPlay(string state, AnimationClip clip) { return OnTrigger(state, clip); }

		internal AnimationClip ClipFor(int trigger) { return clipsByTrigger.TryGetValue(trigger, out AnimationClip clip) ? clip : null; }

		/// <summary>The default state's clip, played each time the Animator comes alive on an active object.</summary>
		public RuntimeAnimatorController OnEnter(AnimationClip clip)
		{
			EntryClip = clip;
			return this;
		}

		internal AnimationClip EntryClip { get; private set; }
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
		public float length { get; set; }
		public AnimationEvent[] events
		{
			get { return eventList.ToArray(); }
			set { eventList.Clear(); foreach (AnimationEvent e in value) AddEvent(e); }
		}
		public void AddEvent(AnimationEvent evt)
		{
			eventList.Add(evt);
			eventList.Sort((a, b) => a.time.CompareTo(b.time));
			length = Mathf.Max(length, evt.time);
		}
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; }
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		/// <summary>True for the state last played, by its name or its "Base Layer." path.</summary>
		public bool IsName(string stateName) { return name != null && (stateName == name || stateName == "Base Layer." + name); }
	}

	public class Animator : Behaviour
	{
		// Triggers are bools that stay set until reset, as no transition consumes them here.
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		string state;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		/// <summary>The CRC-32 of the name, as Unity hashes parameter and state names.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		/// <summary>Sets the trigger; when the controller has a transition on it, the trigger is used up and the clip starts.</summary>
		public void SetTrigger(int id)
		{
			AnimationClip clip = runtimeAnimatorController != null ? runtimeAnimatorController.ClipFor(id) : null;
			bools[id] = clip == null;
			if (clip != null) Start(clip);
		}

		/// <summary>Plays the controller's default state clip, if it has one (the object has just become active).</summary>
		internal void Enter()
		{
			if (runtimeAnimatorController != null && runtimeAnimatorController.EntryClip != null) Start(runtimeAnimatorController.EntryClip);
		}

		void Start(AnimationClip clip)
		{
			clipTime = 0f;
			plays++;
			clipEvents = clip.events;
			nextEvent = 0;
			if (!playing.Contains(this)) playing.Add(this);
		}
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { bools[id] = false; }
		public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(StringToHash(name), out bool v) && v; }
		public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(StringToHash(name), out float v) ? v : 0f; }

		public void Play(string stateName) { Play(stateName, -1); }
		/// <summary>Enters the state; the clip the controller gives it starts.</summary>
		public void Play(string stateName, int layer)
		{
			state = stateName;
			AnimationClip clip = runtimeAnimatorController != null ? runtimeAnimatorController.ClipFor(StringToHash(stateName)) : null;
			if (clip != null) Start(clip);
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { name = state }; }
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

		static readonly List<Animator> playing = new List<Animator>();
		AnimationEvent[] clipEvents;
		float clipTime;
		int nextEvent, plays;

		/// <summary>Each frame: plays the clips on the scaled clock and sends the events that are due (an event handler that
		/// starts another clip ends the one before). An Animator that is off or on an inactive object holds its clip.</summary>
		internal static void Advance()
		{
			foreach (Animator a in playing.ToArray())
			{
				if (a.IsDead() || a.clipEvents == null) { playing.Remove(a); continue; }
				if (!a.isActiveAndEnabled) continue;
				a.clipTime += Time.deltaTime;
				AnimationEvent[] events = a.clipEvents;
				int play = a.plays;
				while (a.plays == play && a.nextEvent < events.Length && events[a.nextEvent].time <= a.clipTime + 1e-4f && !a.IsDead())
				{
					AnimationEvent e = events[a.nextEvent++];
					a.gameObject.SendMessage(e.functionName, e);
				}
				if (a.plays == play && a.nextEvent >= events.Length) { a.clipEvents = null; playing.Remove(a); }
			}
		}

		internal static void ResetAll() { playing.Clear(); }
	}

	/// <summary>The event an animation clip sends; here the start's animation-event table makes them.</summary>
	public class AnimationEvent
	{
		public string functionName { get; set; } = "";
		public float time { get; set; }
		public float floatParameter { get; set; }
		public string stringParameter { get; set; } = "";
		public int intParameter { get; set; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	/// <summary>Evaluates linearly between its keys and holds the end values outside them.</summary>
	[Serializable]
	public class AnimationCurve
	{
		readonly Keyframe[] keys;
		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
				}
			return keys[keys.Length - 1].value;
		}
	}
}
