/*
 * Receives string callbacks through its public methods and re-raises them as the finish and close
 * events, firing each event only when it has subscribers.
 */
using UnityEngine;

public class NativeCallbackListener : MonoBehaviour {
	public delegate void OnVideoWatchFinished(string value);
	public event OnVideoWatchFinished OnVideoFinished;
	public delegate void OnVideoWatchSkip(string value);
	public event OnVideoWatchSkip OnVideoClose;

    private void Start()
    {
        // Kept across scene loads so that callbacks can still reach this object.
        GameObject.DontDestroyOnLoad(this.gameObject);
    }
    public void onVideoFinish(string value)
    {
        if (OnVideoFinished != null) {
            OnVideoFinished(value);
        }
    }

    public void onVideoClose(string value) {
        if (OnVideoClose != null) {
            OnVideoClose(value);
        }
    }
}
