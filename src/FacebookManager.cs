using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's link to Facebook: one object kept across scenes, made on first use. It starts the SDK, logs in and out
/// (LoginCallback and LogoutCallBack carry whether the player is logged in), shares the game's store link or a post
/// about it, opens the game's page to be liked and sends invites. Each action is logged to analytics with the screen
/// it came from (drivenType).
/// </summary>
public class FacebookManager : MonoBehaviour
{
	public static event Action<bool> LoginCallback;
	public static event Action<bool> LogoutCallBack;

	const string PageUrl = "https://facebook.example/champions";
	static readonly string[] ReadPermissions = { "public_profile", "email", "user_friends" };
	static FacebookManager instance;

	public static FacebookManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("FacebookManager").AddComponent<FacebookManager>();
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		if (!FB.IsInitialized)
		{
			FB.Init(FB.ActivateApp);
		}
	}

	public void Login(string drivenType)
	{
		FB.LogInWithReadPermissions(ReadPermissions, result =>
		{
			Log("Facebook_Login", drivenType, FB.IsLoggedIn);
			if (LoginCallback != null)
			{
				LoginCallback(FB.IsLoggedIn);
			}
		});
	}

	public void Logout(string drivenType)
	{
		FB.LogOut();
		Log("Facebook_Logout", drivenType, true);
		if (LogoutCallBack != null)
		{
			LogoutCallBack(true);
		}
	}

	/// <summary>
	/// Shares the game's store link; a share that goes through counts toward the Facebook-share achievement when
	/// countForAchievement is set.
	/// </summary>
	public void ShareLinkOnFacebook(string drivenType, string description, bool countForAchievement)
	{
		FB.ShareLink(new Uri(GameDb.DB.masterValues.storeRedirectLink), string.Empty, description, null, result =>
		{
			bool shared = !result.Cancelled && string.IsNullOrEmpty(result.Error);
			Log("Facebook_Share", drivenType, shared);
			if (shared && countForAchievement)
			{
				AchievementsController.Instance.AddCountForType(Achievements_Type.FBShare, Achievements_SubType.Complete, 1);
			}
		});
	}

	/// <summary>
	/// Posts the message with the game's store link to the player's feed.
	/// </summary>
	public void ShareFeedOnFacebook(string drivenType, string description)
	{
		FB.FeedShare(string.Empty, new Uri(GameDb.DB.masterValues.storeRedirectLink), linkDescription: description, callback: result =>
		{
			Log("Facebook_Feed", drivenType, !result.Cancelled && string.IsNullOrEmpty(result.Error));
		});
	}

	/// <summary>
	/// Opens the game's page, where the like button tells the player whether the page is liked already.
	/// </summary>
	public void CheckForPageLike()
	{
		Log("Facebook_Like", "Settings", true);
		Application.OpenURL(PageUrl);
	}

	/// <summary>
	/// Sends the game's invite to friends and tells whether it went out. A player who is not logged in is asked to
	/// log in first, and the invite of that panel starts again once the login succeeds.
	/// </summary>
	public bool isAppRequestSend(SocialController social)
	{
		if (!FB.IsLoggedIn)
		{
			Action<bool> retry = null;
			retry = loggedIn =>
			{
				LoginCallback -= retry;
				if (loggedIn && social != null)
				{
					social.AppInvitation();
				}
			};
			LoginCallback += retry;
			Login("Invite");
			return false;
		}
		FB.AppRequest(LocalizationManager.Instance.GetText("join_me"), title: LocalizationManager.Instance.GetText("invite"), callback: result =>
		{
			Log("Facebook_Invite", "Settings", !result.Cancelled && string.IsNullOrEmpty(result.Error));
		});
		return true;
	}

	static void Log(string eventName, string drivenType, bool success)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("drivenType", drivenType);
		data.Add("Status", success ? "1" : "0");
		AnalyticsManager.FireAnalyticsEvent(eventName, data);
	}
}
