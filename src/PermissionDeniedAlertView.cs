using UnityEngine;

/// <summary>
/// Permission denied alert view.
/// 
/// Displayed when user denies permission for profile.
/// </summary>
public class PermissionDeniedAlertView : MonoBehaviour
{
	public Animator aniamtor;

	private void Start()
	{
		if (aniamtor != null) {
			aniamtor.SetTrigger ("Slide");
		}
	}

	/// <summary>
	/// Quitting is the only way out besides retrying the permission request.
	/// </summary>
	public void OnQuitButtonClicked()
	{
		Application.Quit();
	}

	public void OnContinueButtonClicked()
	{
		gameObject.SetActive(false);
		// The alert is hidden before asking again, so a new denial can show it once more.
		GameManager.Instance.CheckAndAskForPermission();
	}
}
