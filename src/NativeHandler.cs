using UnityEngine;

public class NativeHandler  {
	/// <summary>
	/// Static, so all NativeHandler instances raise the same event; subscribers get both finished
	/// and skipped clips through it.
	/// </summary>
	public static event MonoParameterDelegate OnVideoFinished;

	//gameObject on which call back will arrive
	private GameObject _NativeObject;
    private INative _currentNative;

    /// <summary>
    /// This always creates the Android implementation, and Init runs on every construction.
    /// </summary>
    public NativeHandler() {
        _currentNative = new AndroidNative();
        Init();
    }

    /// <summary>
	/// check if native gameobject already exist else create one
	/// </summary>
	public void Init() {
		// Found by name, so several handlers share one listener object. Handlers are attached only
		// when this call creates the object; an existing "Native" object keeps the subscriptions
		// it already has.
		_NativeObject = GameObject.Find ("Native");
		if (_NativeObject == null) {
			_NativeObject = new GameObject ("Native");
			NativeCallbackListener callbackListener = _NativeObject.AddComponent<NativeCallbackListener> ();
			_NativeObject.name = "Native";
            callbackListener.OnVideoFinished += HandleOnVideoFinished;
            callbackListener.OnVideoClose += HandleOnVideoSkip;
		}
	}

    /// <summary>
    /// return the current language code reported by the native side
    /// </summary>
    /// <returns></returns>
    public string GetCurrentLanguage()
    {
        return _currentNative.GetCurrentLanguage();
    }

    /// <summary>
    /// return the current build version
    /// </summary>
    /// <returns></returns>
    public string GetCurrentBuildVersion()
    {
        return _currentNative.GetCurrentBuildVersion();
    }

    /// <summary>
    /// return current build bundle version
    /// </summary>
    /// <returns></returns>
    public string _GetCurrentBuildBundleVersion()
    {
        return _currentNative.GetCurrentBuildBundleVersion();
    }

    /// <summary>
    /// Play Video in the native video player
    /// </summary>
    /// <param name="callBackObject">callback receiver GameObject Name</param>
    /// <param name="title">title of video</param>
    /// <param name="url">video url</param>
    /// <param name="showSkip">visibility of skip button on video</param>
    public void PlayVideo(string callBackObject, string title, string url,bool showSkip = false)
    {
        _currentNative.PlayVideo(callBackObject,title,url,showSkip);
    }

    /// <summary>
    /// Release the native video player
    /// </summary>
    /// <param name="name">name of the video player to release</param>
    public void ReleaseVideoPlayer(string name = "")
    {
        _currentNative.ReleaseVideoPlayer(name);
    }

    /// <summary>
    /// Only the intro and brand clip names are logged, and other values are just forwarded. Bucket
    /// fields are added only when a session exists.
    /// </summary>
    private void HandleOnVideoFinished(string value)
    {
        if (value == "ATMOOIntro")
        {
            if (SessionDb.DB != null)
            {
                var eventData = new System.Collections.Generic.Dictionary<string, object>();
                eventData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                eventData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                AnalyticsManager.FireAnalyticsEvent("IntroVideo_Complete", eventData);
            }
            else
            {
                AnalyticsManager.FireAnalyticsEvent("IntroVideo_Complete");
            }
        }
        else if(value == "BrandVideo")
        {
            if (SessionDb.DB != null)
            {
                var eventData = new System.Collections.Generic.Dictionary<string, object>();
                eventData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                eventData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                AnalyticsManager.FireAnalyticsEvent("BrandVideo_Complete", eventData);
            }
            else
            {
                AnalyticsManager.FireAnalyticsEvent("BrandVideo_Complete");
            }
        }

        if (OnVideoFinished != null)
        {
            OnVideoFinished(value);
        }
    }

    /// <summary>
    /// Only an intro skip is logged. Every skip is then raised through OnVideoFinished, so
    /// listeners cannot tell a skip from a finish by the event alone.
    /// </summary>
    private void HandleOnVideoSkip(string value)
    {
        if (value == "ATMOOIntro")
        {
            if (SessionDb.DB != null)
            {
                var eventData = new System.Collections.Generic.Dictionary<string, object>();
                eventData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                eventData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                AnalyticsManager.FireAnalyticsEvent("IntroVideo_Skip", eventData);
            }
            else
            {
                AnalyticsManager.FireAnalyticsEvent("IntroVideo_Skip");
            }
        }

        if (OnVideoFinished != null)
        {
            OnVideoFinished(value);
        }
    }
}
