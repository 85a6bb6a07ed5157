using System;
using UnityEngine;

/// <summary>
/// Text forms of game objects for log lines.
/// </summary>
public static class Logging
{
	/// <summary>
	/// The components' object names in brackets, comma separated ("null" for a missing or destroyed one), e.g. [Finn, Jake].
	/// </summary>
	public static string ComponentArrToString<T>(T[] components) where T : Component
	{
		if (components == null)
			return "null";
		return "[" + string.Join(", ", Array.ConvertAll(components, c => c != null ? c.name : "null")) + "]";
	}
}
