using System;
using UnityEngine;

/// <summary>
/// Counts up to a timeout over the frame clock and raises OnTimeout when it gets there: turn, cooldown, AI delay
/// and effect timers, each added at run time with AddComponent. A full timer stays full (NormalizedTime 1) until
/// CurrentTime is set back (an attack sets it to 0) or StartTimer runs again. Three pauses stack: Pause/Resume
/// stop and restart the count; PauseFor holds it for some seconds (a stun when asked) and runs out by itself, even
/// while paused; HardPause freezes everything until HardResume.
/// </summary>
public class Timer : MonoBehaviour
{
	public event Action OnTimeout;
	/// <summary>
	/// Raised once a cycle, when 90 % of the timeout has passed.
	/// </summary>
	public event Action OnNintyPerDone;
	public event Action OnStuned;
	public event Action OnResumeStun;

	float currentTime;
	float timeout;
	bool running;
	bool hardPaused;
	float holdTime;
	bool stunned;
	bool ninetyRaised;
	bool timeoutRaised;

	/// <summary>
	/// Seconds counted. Setting it below the 90 % or the timeout mark lets that mark be raised again; setting it
	/// to the timeout or more raises OnTimeout on the next running frame.
	/// </summary>
	public float CurrentTime
	{
		get { return currentTime; }
		set
		{
			currentTime = value;
			ResetMarks();
		}
	}

	public float Timeout
	{
		get { return timeout; }
	}

	public float RemainingTimeSecs
	{
		get { return Mathf.Max(0f, timeout - currentTime); }
	}

	/// <summary>
	/// Share of the timeout counted, 0 while no timeout is set.
	/// </summary>
	public float NormalizedTime
	{
		get { return timeout > 0f ? currentTime / timeout : 0f; }
	}

	/// <summary>
	/// Counts from 0 to time seconds.
	/// </summary>
	public void StartTimer(float time)
	{
		timeout = time;
		currentTime = 0f;
		ninetyRaised = timeoutRaised = false;
		running = true;
	}

	/// <summary>
	/// Changes the timeout and keeps the seconds counted.
	/// </summary>
	public void SetNewTimeout(float time)
	{
		timeout = time;
		ResetMarks();
	}

	public void Pause()
	{
		running = false;
	}

	/// <summary>
	/// Restarts the count after Pause. The timer of a dead wizard stays paused unless evenIfDead (a revival); a
	/// PauseFor hold goes on unless endHold cuts it short.
	/// </summary>
	public void Resume(bool endHold, WizardController wizard, bool evenIfDead = false)
	{
		if (wizard != null && wizard.IsDead && !evenIfDead)
			return;
		if (endHold)
			EndHold();
		running = true;
	}

	/// <summary>
	/// Holds the count for duration seconds (a longer hold already running is kept). A stun raises OnStuned now
	/// and OnResumeStun when the hold runs out.
	/// </summary>
	public void PauseFor(float duration, bool stun = false)
	{
		holdTime = Mathf.Max(holdTime, duration);
		if (stun && !stunned)
		{
			stunned = true;
			if (OnStuned != null)
				OnStuned();
		}
	}

	/// <summary>
	/// Stops the timer and sets the count back to 0.
	/// </summary>
	public void Reset()
	{
		running = false;
		currentTime = 0f;
		ninetyRaised = timeoutRaised = false;
	}

	public void HardPause()
	{
		hardPaused = true;
	}

	public void HardResume()
	{
		hardPaused = false;
	}

	void Update()
	{
		if (hardPaused)
			return;
		if (holdTime > 0f)
		{
			holdTime -= Time.deltaTime;
			if (holdTime > 0f)
				return;
			EndHold();
		}
		if (!running)
			return;
		if (currentTime < timeout)
			currentTime = Mathf.Min(currentTime + Time.deltaTime, timeout);
		// Each mark is flagged before its event, so a handler may restart the timer.
		if (!ninetyRaised && currentTime >= timeout * 0.9f)
		{
			ninetyRaised = true;
			if (OnNintyPerDone != null)
				OnNintyPerDone();
		}
		if (!timeoutRaised && currentTime >= timeout)
		{
			timeoutRaised = true;
			if (OnTimeout != null)
				OnTimeout();
		}
	}

	void ResetMarks()
	{
		if (currentTime < timeout)
			timeoutRaised = false;
		if (currentTime < timeout * 0.9f)
			ninetyRaised = false;
	}

	void EndHold()
	{
		holdTime = 0f;
		if (stunned)
		{
			stunned = false;
			if (OnResumeStun != null)
				OnResumeStun();
		}
	}
}
