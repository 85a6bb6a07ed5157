using System.Collections;
using UnityEngine;

/// <summary>
/// A WWW request run as a coroutine that gives up after a timeout (seconds of real time). Reset drops the request.
/// </summary>
public class WWWRequest : IEnumerator
{
	readonly WWW www;
	readonly float timeout;
	float startTime = -1f;

	public WWWRequest(WWW www, float timeout)
	{
		this.www = www;
		this.timeout = timeout;
	}

	/// <summary>The answer came before the timeout.</summary>
	public bool IsCompleted { get; private set; }
	/// <summary>The answer came and carries no error.</summary>
	public bool IsSuccess { get { return IsCompleted && string.IsNullOrEmpty(www.error); } }

	public object Current { get { return null; } }

	public bool MoveNext()
	{
		if (startTime < 0f)
		{
			startTime = Time.realtimeSinceStartup;
		}
		IsCompleted = www.isDone;
		return !IsCompleted && Time.realtimeSinceStartup - startTime < timeout;
	}

	public void Reset()
	{
		www.Dispose();
	}
}
