/*
 * Builds a server clock from a startup time in seconds plus Unity frame time counted after
 * ServerStartupTime is set. TimeStamp uses the local clock while that time is zero, and Update
 * fires OnCurrentTime about once per whole second.
 */
using UnityEngine;
using System;

public class ServerTimer : MonoBehaviour {
	private static ServerTimer instance;
	private int mServerStartupTime = 0;
	private float mSecondsCounter = 0.0f;
	private bool timerTrigger = false;
	public Action<int> OnCurrentTime;

	public static ServerTimer Instance {
		get {
			if(instance==null)
			{
				GameObject root = GameObject.Find("GameManager");
				instance=root.transform.GetComponent<ServerTimer>();
				if(instance==null)
				{
					instance=root.AddComponent<ServerTimer>();
				}
			}
			
			return instance;
		}
	}
	float prevCounter;
	// Update is called once per frame
	void Update () {
		if (timerTrigger) {
			prevCounter = mSecondsCounter;
			mSecondsCounter += Time.deltaTime;
			// Fires only when the whole-second part changes, e.g. 0.98 + 0.05 = 1.03 moves 0 to 1;
			// a frame longer than one second still fires once.
			if ((int)mSecondsCounter != (int)prevCounter && OnCurrentTime != null){
				OnCurrentTime.Invoke (TimeStamp);
			}
		}
	}

	public int ServerStartupTime {
		get {
			return mServerStartupTime;
		}
		// Setting restarts the counter and starts ticking.
		set {
			mServerStartupTime = value;
			mSecondsCounter = 0.0f;
			timerTrigger = true;
		}
	}

	public int TimeStamp {
		get {
			if (mServerStartupTime == 0) {
				return LocalTimeStamp;
			} else {
				return (mServerStartupTime + (int)mSecondsCounter);
			}
		}
	}

	public int ServerTimeStamp {
		get {
			if (mServerStartupTime == 0) {
				return 0;
			} else {
				return (mServerStartupTime + (int)mSecondsCounter);
			}
		}
	}

	public int LocalTimeStamp {
		get	{
			DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
			DateTime now = DateTime.Now.ToLocalTime();
			TimeSpan ts = now-start;
			return (int)ts.TotalSeconds;
		}
	}

	public int CurrentDay(){
		int currentDay = 1;
		// Counts whole 86400-second days since game start, starting at day 1: 90000 elapsed
		// seconds gives day 2.
		int timeStamp = ServerTimeStamp - SessionDb.DB.gameStartTime;
		currentDay += timeStamp / 86400;
		return (currentDay);
	}
}
