// Stand-in for Unity's Android bridge: there is no Java VM here; each call is recorded (for tests to read) and
// returns the default value of its type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Every call made through the bridge, as "class.method(args)".</summary>
		public static readonly List<string> Calls = new List<string>();
		static AndroidJavaObject() { FrameLoop.OnReset += Calls.Clear; }
		protected readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; Record("<init>", args); }

		protected void Record(string member, object[] args) { Calls.Add(className + "." + member + "(" + string.Join(", ", args ?? new object[0]) + ")"); }
		public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }
		public T GetStatic<T>(string fieldName) { Record(fieldName, null); return default(T); }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
