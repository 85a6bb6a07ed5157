// Stand-in for Unity's coroutines and yield instructions, run by FrameLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly double until;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartupAsDouble + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartupAsDouble + 1e-4 < until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		public float progress { get; internal set; }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed;
		internal void Finish()
		{
			done = true;
			progress = 1f;
			completed?.Invoke(this);
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		int yieldFrame;
		double resumeTime;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			root = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			stack.Clear();
			owner.coroutines.Remove(this);
		}

		/// <summary>Whether what the routine waits on has come, in the coroutine pass or at the end of the frame.</summary>
		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			if (waitingOn is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= yieldFrame) return false;
			switch (waitingOn)
			{
				case null: return true;
				case WaitForSeconds _: return Time.timeAsDouble + 1e-4 >= resumeTime;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction y: return !y.keepWaiting;
				// WaitForFixedUpdate, like any unknown yield value, resumes at the first coroutine
				// pass of a later frame; Unity resumes a WaitForFixedUpdate after the next physics
				// step instead.
				default: return true;
			}
		}

		internal void Advance()
		{
			while (!done)
			{
				if (owner.IsDead()) { Stop(); return; }
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
				waitingOn = y;
				yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) resumeTime = Time.timeAsDouble + w.seconds;
				return;
			}
		}
	}
}
