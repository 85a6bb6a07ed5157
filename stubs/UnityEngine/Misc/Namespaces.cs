// Stand-in for small pieces of Unity: UnityException, and the namespaces the game only imports.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}

namespace UnityEngine.Serialization
{
	/// <summary>Keeps a field's old serialized name (no effect here).</summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}

namespace UnityEngine.Analytics
{
	/// <summary>Unity Analytics: the game imports the namespace and calls nothing in it.</summary>
	public static class Analytics { }
}
