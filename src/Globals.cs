using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Game-wide state shared between screens and the battle (cached panels, the tutorial hand, the squad's tricks, the
/// last AOE point), and small services: waiting for the connection, muting for ads, the app's settings page. Made on
/// first use, on an object of its own that lives across scenes.
/// </summary>
public class Globals : MonoBehaviour
{
	public delegate void StatusCallback(bool status);

	/// <summary>
	/// The older name of the tablet layout; the same value as EAspectRatio.IPad.
	/// </summary>
	public static class AspectRatio
	{
		public const EAspectRatio IPAD = EAspectRatio.IPad;
	}

	static Globals instance;

	public GameObject tutorialHandObject;
	public GameObject dicePanelObject;
	public GameObject diceRewardPanelObject;
	/// <summary>The tricks chosen for the coming battle.</summary>
	public TrickInfo[] battleTricks;
	public AttackInfo lastAttackInfo;
	/// <summary>Where the last AOE trick struck; its effects start there.</summary>
	public Vector3 criticalAOEFXPos;
	/// <summary>Gesture attacks left in the current lesson.</summary>
	public int attackCount;
	public bool isTrickAnimationPlaying;
	public bool AdPanelCharacterSelection;
	/// <summary>The app's settings page was opened; the permission is asked again on return.</summary>
	public bool isGoneToAppDetails;
	public bool isSessionReset;
	public string userCountry = string.Empty;

	public static Globals Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject holder = new GameObject("Globals");
				DontDestroyOnLoad(holder);
				instance = holder.AddComponent<Globals>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Calls back once the connection is back, or after the given seconds at the latest (the callback checks again).
	/// </summary>
	public void CheckForInternet(float seconds, Action callback)
	{
		StartCoroutine(WaitForInternet(seconds, callback));
	}

	IEnumerator WaitForInternet(float seconds, Action callback)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (!Utility.IsInternetAvailable() && Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
		callback();
	}

	/// <summary>
	/// Pauses every game sound and music (while an ad plays), or resumes them.
	/// </summary>
	public void DisableAudio(bool disable)
	{
		if (disable)
		{
			ATSoundManager.Instance.PauseAllSound();
		}
		else
		{
			ATSoundManager.Instance.ResumeAllSound();
		}
	}

	/// <summary>
	/// Opens the app's page in the device settings, where a denied permission can be granted.
	/// </summary>
	public void GoToAppDetails()
	{
		isGoneToAppDetails = true;
		Application.OpenURL("app-settings:" + Application.identifier);
	}
}
