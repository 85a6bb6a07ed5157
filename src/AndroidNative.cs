using UnityEngine;

/// <summary>
/// INative on Android. The language and the bundle version come from the Android SDK through the Java bridge; videos
/// play in Unity's full-screen movie player, and when one ends (or is skipped) its title goes to the listener object
/// named by the caller (the "Native" object that NativeHandler creates).
/// </summary>
public class AndroidNative : INative
{
	public string GetCurrentLanguage()
	{
		using (AndroidJavaClass locale = new AndroidJavaClass("java.util.Locale"))
		{
			return locale.CallStatic<AndroidJavaObject>("getDefault").Call<string>("getLanguage");
		}
	}

	public string GetCurrentBuildVersion()
	{
		return Application.version;
	}

	/// <summary>
	/// The version code of the installed package.
	/// </summary>
	public string GetCurrentBuildBundleVersion()
	{
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject packageInfo = activity.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getPackageInfo", activity.Call<string>("getPackageName"), 0);
			return packageInfo.Call<long>("getLongVersionCode").ToString();
		}
	}

	/// <summary>
	/// The movie player returns when the clip is over or skipped (a skip button only when showSkip is set).
	/// </summary>
	public void PlayVideo(string name, string title, string url, bool showSkip)
	{
		Handheld.PlayFullScreenMovie(url, Color.black, showSkip ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden);
		GameObject.Find(name).SendMessage("onVideoFinish", title);
	}

	/// <summary>
	/// Unity's movie player frees itself when the clip ends: nothing is held here.
	/// </summary>
	public void ReleaseVideoPlayer(string name)
	{
	}
}
