// Stand-in for Unity's UnityEvents: they keep their listeners (those the inspector set too) and invoke them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> listeners = new List<Delegate>();
		// The calls set in the inspector (the start's tables give them): a public method of an object by name, with the
		// arguments given there. They run before the listeners added in code, and Instantiate points them at the copies.
		readonly List<KeyValuePair<Object, object[]>> calls = new List<KeyValuePair<Object, object[]>>();
		public int GetPersistentEventCount() { return calls.Count; }
		public int ListenerCount { get { return listeners.Count + calls.Count; } }
		public void RemoveAllListeners() { listeners.Clear(); }

		/// <summary>A call set in the inspector: the method of the target by name, with its arguments.</summary>
		public void AddPersistentListener(Object target, string methodName, params object[] arguments)
		{
			calls.Add(new KeyValuePair<Object, object[]>(target, new object[] { methodName }.Concat(arguments).ToArray()));
		}

		protected void InvokePersistent()
		{
			foreach (KeyValuePair<Object, object[]> call in calls.ToArray())
				if (call.Key != null)
					call.Key.GetType().GetMethods().First(m => m.Name == (string)call.Value[0] && m.GetParameters().Length == call.Value.Length - 1)
						.Invoke(call.Key, call.Value.Skip(1).ToArray());
		}

		/// <summary>A new event of the same kind with the inspector's calls, their targets and object arguments mapped
		/// (Instantiate's copy).</summary>
		internal UnityEventBase CopyCalls(Func<Object, Object> map)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (KeyValuePair<Object, object[]> call in calls)
				copy.calls.Add(new KeyValuePair<Object, object[]>(map(call.Key), call.Value.Select(a => a is Object o ? map(o) : a).ToArray()));
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void Invoke() { InvokePersistent(); foreach (Delegate d in listeners.ToArray()) ((UnityAction)d)(); }
	}
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void Invoke(T0 arg0) { InvokePersistent(); foreach (Delegate d in listeners.ToArray()) ((UnityAction<T0>)d)(arg0); }
	}
	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(); foreach (Delegate d in listeners.ToArray()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}
	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { listeners.Remove(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(); foreach (Delegate d in listeners.ToArray()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
	}
}
