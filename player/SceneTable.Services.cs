// The services' scene objects: the Android reminders (PushNotificationController over the AndroidNotification
// bridge) ride on the LocalNotification object, which lives through every scene; the A/B bucket code panel is in Boot,
// the version overlay (BuildPlus's build asset) in Splash.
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
			ABTesting ab = Root("ABTestingPanel", typeof(ABTesting)).GetComponent<ABTesting>();
			// The code is typed into the panel's input field, whose text shows it.
			ab.text = Child(ab.gameObject, "CodeField", typeof(UnityEngine.UI.InputField)).AddComponent<UnityEngine.UI.Text>();
			ab.GetComponentInChildren<UnityEngine.UI.InputField>().textComponent = ab.text;
		}

		static partial void AddSplashServices()
		{
			BuildPlusSO build = ScriptableObject.CreateInstance<BuildPlusSO>();
			build.build = new BuildPlus.Build { versions = { new BuildPlus.Version { major = 1, minor = 3, build = 3 } } };
			Root("Version", typeof(ShowVersion)).GetComponent<ShowVersion>().buildPlus = build;
		}
	}
}
