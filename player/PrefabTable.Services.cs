// The services' prefabs: the push opt-in alert, the social settings panel and the reward alert it shows.
namespace Player
{
	public static partial class PrefabTable
	{
		static partial void RegisterServices()
		{
			Simple("Prefabs/UI/Alerts/PushNotificationAlert", typeof(PushNotificationAlert));
			Simple("Prefabs/UI/Settings/SocialPanel", typeof(SocialController));
			Simple("Prefabs/UI/Alerts/NormalAlertPanel", typeof(NormalAlertManager));
		}
	}
}
