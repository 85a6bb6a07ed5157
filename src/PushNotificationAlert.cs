/*
 * Shows the notification prompt. Okay turns notifications on in the session and asks
 * NotificationManager to show its alert. Ask Me Later turns them off and pushes the next prompt
 * further out. Both buttons destroy the popup.
 */
using System;
using UnityEngine;

/// <summary>
/// Shown when user denies permission for Notification, alert user about benefits
/// </summary>
public class PushNotificationAlert : MonoBehaviour
{
	private void Start()
	{
		if (GetComponent<Animator>() != null) {
			GetComponent<Animator> ().SetTrigger ("Slide");
		}
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Pop_Up_Effect);
	}

	public void OnOkayButtonClicked()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Green_Button_Effect);
		SessionDb.DB.isNotificationEnabled = true;
		NotificationManager.Instance.CheckAndShowNotificationAlert ();
		Destroy (gameObject);
	}

	public void OnAskMeLaterButtonClicked()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);
		// The barrier grows by the first configured trigger level, converted to int, each time the
		// user defers.
		SessionDb.DB.notificationBarrier += Convert.ToInt32 (GameDb.DB.masterValues.notificationAlertTriggerLevel[0]);
		SessionDb.DB.isNotificationEnabled = false;
		Destroy (gameObject);
	}
}
