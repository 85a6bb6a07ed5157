using UnityEngine;

/// <summary>
/// Permission settings alert.
///  
/// Displayed when user denies permission in two consecutive attempts, 
/// give user an option to change settings for save storage 
/// </summary>
public class PermissionSettingsAlert : MonoBehaviour
{
	public Animator aniamtor;

	private void Start()
	{
		if (aniamtor != null) {
			aniamtor.SetTrigger ("Slide");
		}
	}

	public void OnQuitButtonClicked()
	{
		Application.Quit();
	}

	public void OnSettingsButtonClicked()
	{
		gameObject.SetActive(false);
		// Opens the app's settings page, where the permission can be granted by hand.
		Globals.Instance.GoToAppDetails ();
	}
}
