// Stand-in for the iTween plug-in: position, scale and rotation tweens on a GameObject's transform over the frame
// loop, with the "oncomplete"/"onupdate" callbacks sent by name to the tweened object, as iTween does.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	public enum EaseType { linear, easeOutSine }

	enum Kind { Move, Scale, Rotate }

	static readonly List<iTween> running = new List<iTween>();
	static bool hooked;

	readonly GameObject target;
	readonly Kind kind;
	readonly bool local;
	readonly float duration;
	readonly EaseType ease;
	readonly string onComplete, onUpdate;
	readonly Vector3 start;
	Vector3 end;
	float elapsed;
	bool done;

	iTween(GameObject target, Kind kind, Hashtable args)
	{
		this.target = target;
		this.kind = kind;
		local = args.ContainsKey("islocal") && (bool)args["islocal"];
		// Only the keys read here take effect; others that iTween honours, such as delay, speed or
		// looptype, are ignored in this stub.
		duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		// The default ease is easeOutSine in this stub, where iTween defaults to easeOutExpo.
		ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutSine;
		onComplete = args["oncomplete"] as string;
		onUpdate = args["onupdate"] as string;
		start = Value;
		end = start;
		if (args.ContainsKey("position")) end = (Vector3)args["position"];
		if (args.ContainsKey("x")) end.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) end.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) end.z = Convert.ToSingle(args["z"]);
	}

	Vector3 Value
	{
		get
		{
			Transform t = target.transform;
			switch (kind)
			{
				case Kind.Move: return local ? t.localPosition : t.position;
				case Kind.Scale: return t.localScale;
				default: return local ? t.localEulerAngles : t.eulerAngles;
			}
		}
		set
		{
			Transform t = target.transform;
			switch (kind)
			{
				case Kind.Move: if (local) t.localPosition = value; else t.position = value; break;
				case Kind.Scale: t.localScale = value; break;
				default: if (local) t.localEulerAngles = value; else t.eulerAngles = value; break;
			}
		}
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }

	public static void MoveTo(GameObject target, Vector3 position, float time) { Launch(target, Kind.Move, Hash("position", position, "time", time)); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }

	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }

	/// <summary>Stops every tween running on the object, leaving it where it is.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween t in running) if (t.target == target) t.done = true;
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (!hooked)
		{
			hooked = true;
			FrameLoop.OnFrame += () =>
			{
				foreach (iTween t in running.ToArray()) if (!t.done) t.Step(Time.deltaTime);
				running.RemoveAll(t => t.done);
			};
			FrameLoop.OnReset += running.Clear;
		}
		// A new tween of the same kind on an object replaces the one running there.
		foreach (iTween t in running) if (t.target == target && t.kind == kind) t.done = true;
		running.Add(new iTween(target, kind, args));
	}

	void Step(float dt)
	{
		if (target == null) { done = true; return; }
		elapsed += dt;
		float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		float eased = ease == EaseType.linear ? t : Mathf.Sin(t * Mathf.PI / 2f);
		// Euler angles are interpolated straight, so a rotation from 350 to 10 degrees passes 180
		// halfway, where iTween's RotateTo takes the shorter way through 0.
		Value = Vector3.LerpUnclamped(start, end, eased);
		if (onUpdate != null) target.SendMessage(onUpdate, SendMessageOptions.DontRequireReceiver);
		if (t < 1f) return;
		done = true;
		if (onComplete != null) target.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}
}
