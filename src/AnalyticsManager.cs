using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Game events: written to the log, and buffered for the analytics server by SKAnalytics once the game and the
/// player's session are up.
/// </summary>
public static class AnalyticsManager
{
	public static void FireAnalyticsEvent(string eventName, Dictionary<string, object> parameters = null)
	{
		Debug.Log("Analytics " + eventName + (parameters == null ? string.Empty : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
		if (GameManager.Instance != null && SessionDb.DB != null)
		{
			SKAnalytics.Instance.onLogEvent(eventName, parameters == null ? null : new Hashtable(parameters));
		}
	}

	/// <summary>
	/// A step of the launch (OBB check and loading), sent like any event.
	/// </summary>
	public static void FireLaunchTestEvent(string eventName)
	{
		FireAnalyticsEvent(eventName);
	}
}
