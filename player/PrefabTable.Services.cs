// The services' prefabs: the push opt-in alert with its two answers, the social settings panel and the reward alert it shows.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class PrefabTable
	{
		static partial void RegisterServices()
		{
			Resources.RegisterPrefab("Prefabs/UI/Alerts/PushNotificationAlert", () =>
			{
				GameObject root = new GameObject("PushNotificationAlert", typeof(PushNotificationAlert));
				PushNotificationAlert alert = root.GetComponent<PushNotificationAlert>();
				Child<Button>(root, "OkayButton").onClick.AddPersistentListener(alert, "OnOkayButtonClicked");
				Child<Button>(root, "AskMeLaterButton").onClick.AddPersistentListener(alert, "OnAskMeLaterButtonClicked");
				return root;
			});
			Simple("Prefabs/UI/Settings/SocialPanel", typeof(SocialController));
			Simple("Prefabs/UI/Alerts/NormalAlertPanel", typeof(NormalAlertManager));
		}
	}
}
