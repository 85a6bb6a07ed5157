// The services' scene objects: the Android reminders (PushNotificationController over the AndroidNotification
// bridge) ride on the LocalNotification object, which lives through every scene.
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static partial void AddBootServices()
		{
			GameObject reminders = GameObject.Find("LocalNotification");
			reminders.AddComponent<AndroidHelper.AndroidNotification>();
			reminders.AddComponent<PushNotificationController>();
		}
	}
}
