using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// MainCanvas class is used for getting regular canvas object.
/// NOTE: This the master canvas for game.
/// </summary>
public class MainCanvas : MonoBehaviour
{
	public static GameObject abTestingPanel;
	public static Canvas canvas;

	public static Canvas MainCanvasInstance
	{
		get
		{
			if (canvas == null)
			{
				// The fallback lookup depends on a scene object named exactly "Canvas".
				canvas = GameObject.Find ("Canvas").gameObject.GetComponent<Canvas> ();
			}
			return canvas;
		}

	}
	/// <summary>
	/// Getting the reference to this object.
	/// </summary>
	void Awake ()
	{
		// Set here so Instance returns this object without a scene search.
		canvas = GetComponent<Canvas> ();
	}

	public void Start ()
	{
		//For iPad 4:3 screen size
		if (Utility.AspectRatio == EAspectRatio.IPad)
		{
			// A 4:3 reference resolution for iPad, so the UI scales to the wider screen.
			gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(2048, 1536);
		}
		else if (Screen.width > 2000 || Utility.AspectRatio == EAspectRatio.IPhoneX || Utility.AspectRatio == EAspectRatio.OnePlus6 || Utility.AspectRatio == EAspectRatio.MiNote5Pro) //condition added for iPhoneX/OnePlus6
		{
			// Wide or tall screens use a wider reference width; all other devices keep the
			// scaler's Inspector value.
			gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(2560, 1536);
		}
	}

    private void OnApplicationPause(bool isPaused)
    {
        // On return from the app details screen, permission is checked again, and the flag is
        // cleared so this runs only once.
        if (!isPaused && Globals.Instance.isGoneToAppDetails)
        {
            Globals.Instance.isGoneToAppDetails = false;
            GameManager.Instance.CheckAndAskForPermission();
        }
    }
}
