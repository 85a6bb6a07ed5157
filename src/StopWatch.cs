/*
 * Adds Time.deltaTime to a running total on each UpdateTime call, but only between StartTime and
 * StopTime; ID just labels the watch.
 */
using UnityEngine;

public class StopWatch {
	
	public string ID;
	public float totalTime;
	bool shouldRun;
	
	public StopWatch(string iD)
	{
		ID = iD;
		totalTime  = 0;
		shouldRun = false;
	}
	
	public void UpdateTime()
	{
		if(shouldRun == true)
		{
			totalTime += Time.deltaTime;
		}
	}
	
	public void StartTime()
	{
		shouldRun = true;
	}
	
	public float GetTime()
	{
		return totalTime;
		
	}
	
	public void StopTime()
	{
		shouldRun = false;
	}
	
}
