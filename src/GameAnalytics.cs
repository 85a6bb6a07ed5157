/*
 * Keeps one shared analytics object, created on first Instance access, that stores the current
 * game level and takes session and event calls tagged with an analytics type.
 */
using UnityEngine;
using System.Collections;

public class GameAnalytics {

	/// <summary>
	/// Values run 1 to 7 and are not bit flags: SK_ANALYTICS | FLURRY_ANALYTICS equals KOCHAVA, so
	/// ALL_ANALYTICS is its own value and callers compare with ==.
	/// </summary>
	public enum ANALYTICS_TYPE
	{
		SK_ANALYTICS = 1,
		FLURRY_ANALYTICS = 2,
		KOCHAVA = 3,
		COMSCORE = 4,
		UPSIGHT = 5,
		GOOGLE_ANALYTICS = 6,
		ALL_ANALYTICS = 7,
	};  

	// creating instance of the class
	private static GameAnalytics _instance;
	private int gameLevel;
	public static GameAnalytics Instance
	{
		get 
		{
			// A plain object rather than a MonoBehaviour, so the first caller creates it with new
			// and later calls return that same object.
			if (_instance == null)
			{
				_instance = new GameAnalytics();
			}
			return _instance;
		}
	}
	
	public int GameLevel
	{
		get
		{
			return gameLevel;
		}
		set
		{
			gameLevel = value;
		}
	}

	public void onSessionStart(GameAnalytics.ANALYTICS_TYPE analyticsType)
	{
		if(analyticsType ==ANALYTICS_TYPE.ALL_ANALYTICS)
		{
		}
		else if(analyticsType ==ANALYTICS_TYPE.SK_ANALYTICS)
		{
		}
		else if(analyticsType ==ANALYTICS_TYPE.FLURRY_ANALYTICS)
		{
		}
		else if(analyticsType ==ANALYTICS_TYPE.GOOGLE_ANALYTICS)
		{
		}
	}

	public void onSessionEnd(GameAnalytics.ANALYTICS_TYPE analyticsType)
	{
		if(analyticsType ==ANALYTICS_TYPE.ALL_ANALYTICS)
		{
		}
		else if(analyticsType ==ANALYTICS_TYPE.SK_ANALYTICS)
		{
		}
		else if(analyticsType ==ANALYTICS_TYPE.FLURRY_ANALYTICS)
		{
		}
		else if(analyticsType ==ANALYTICS_TYPE.GOOGLE_ANALYTICS)
		{
		}
	}

	public void onLogEvent(GameAnalytics.ANALYTICS_TYPE analyticsType, string eventName, Hashtable parameters)
	{
		if(analyticsType ==ANALYTICS_TYPE.ALL_ANALYTICS)
		{
		}
		else if(analyticsType ==ANALYTICS_TYPE.SK_ANALYTICS)
		{
		}
		else if(analyticsType ==ANALYTICS_TYPE.FLURRY_ANALYTICS)
		{
		}
		else if(analyticsType ==ANALYTICS_TYPE.GOOGLE_ANALYTICS)
		{
		}
	}
}
