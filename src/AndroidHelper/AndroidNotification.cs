/*
 * Schedules and clears Android local notifications through a static Java plugin class. Init
 * attaches the thread to the JVM and creates the class handle that the other two methods call.
 * Init must run before ClearAllNotification, which has no null check.
 */
using UnityEngine;

namespace AndroidHelper
{
	public class AndroidNotification : MonoBehaviour
	{

		private static AndroidJavaClass pluginClass;

		private double TimeDelay;
		private string Message;
		private string TitleText;
		private string IconName;
		private string MainActivity;

		public void Init()
		{
			AndroidJNI.AttachCurrentThread();
			pluginClass = new AndroidJavaClass("com.valmera.notification.UnityNotificationManager");
		}

		public void ClearAllNotification()
		{
			pluginClass.CallStatic("clearAll");
		}

		public void SetNotification(string _message = "", double _minutes = 0)
		{
			TitleText = "Champions";
			IconName = "notify_icon_dice_96";

			MainActivity = "com.unity3d.player.UnityPlayerNativeActivity";

			// Minutes become milliseconds: 15 minutes gives 15 * 60 * 1000 = 900000.
			TimeDelay = _minutes * 60 * 1000;
			Message = _message;

			if (pluginClass != null)
			{
				Debug.Log("Plugin Class Call");
				pluginClass.CallStatic("addNotification", TimeDelay, TitleText, Message, IconName, MainActivity);
				pluginClass.CallStatic("initSchedule");
			}

		}
	}

}
