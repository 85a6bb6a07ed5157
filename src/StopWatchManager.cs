/*
 * Keeps stopwatches in a SortedList keyed by ID and advances every stored watch once per frame in
 * Update. StopAndGetTime returns a watch's elapsed seconds and removes it. The list is created in
 * Start, so CreateStopWatch needs Start to have run, and StopAndGetTime returns 0 until then.
 */
using UnityEngine;
using System.Collections;

public class StopWatchManager : MonoBehaviour {

	SortedList stopWatchList;

	private static StopWatchManager instance;

     #region PUBLIC_PROPERTIES

     public static StopWatchManager Instance
     {
          get
          {
               // The first access looks the manager up in the scene and caches it.
               if (instance == null)
               {
                    instance = FindObjectOfType<StopWatchManager>();
               }
               return instance;
          }
          
     }
     #endregion
	
	void Start () {
		stopWatchList = new SortedList();
	}
	
	public StopWatch CreateStopWatch(string ID)
	{
		StopWatch w = new StopWatch(ID);
		// Reusing an ID replaces the old watch, so that watch is no longer advanced or reachable.
		if(stopWatchList.ContainsKey(ID))
		{
			stopWatchList.Remove(ID);
		}
		stopWatchList.Add(ID,w);
		w.StartTime();
		return w;
	}
	
	StopWatch tempWatch;
	void Update () {
		if(stopWatchList!=null && stopWatchList.Count>0)
		{
			for(int i=0;i<stopWatchList.Count;i++)
			{
				tempWatch = (StopWatch)stopWatchList.GetByIndex(i);
				if(tempWatch!=null)
					tempWatch.UpdateTime();
			}
		}
	}
	
	public float StopAndGetTime(string ID)
	{
		if(stopWatchList == null)
			return 0;

		// The SortedList indexer gives null for an unknown key, so an unknown ID returns 0.
		StopWatch watch = (StopWatch)stopWatchList[ID];
		
		float time = 0f;
		if( watch != null)
		{
			watch.StopTime();
			time = watch.GetTime();
			watch = null;
			stopWatchList.Remove(ID);
		}

		return time;
	}
	
}
