using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// One selectable event entry; its thumbnail comes from the content bundle named by the event id.
/// </summary>
public class LiveEventCell : MonoBehaviour
{
	string liveEventId;
	public LiveEventBattleLogNotification battleLog;
	public GameObject glowObject;
	public Text Name;
	public Toggle aToggle;
	public Image EventImage;
	// Use this for initialization
	void Start ()
	{
		aToggle = GetComponent<Toggle> ();
		if (aToggle != null) 
		{
			GetComponent<Toggle> ().onValueChanged.AddListener((a)=>
				{
					bool isON = GetComponent<Toggle> ().isOn;
					OnCLickEventDetail(isON);
				});
		} 
	}

	public void SetData(string id,string name)
	{

		liveEventId = id;
		Name.text = name;
		aToggle = GetComponent<Toggle> ();
		// Check if bundle is cached
		if (!string.IsNullOrEmpty (id) && Assets.Instance.IsBundleCached (id)) {
			// Get the assets directly if the bundle is already loaded
			string[] assetNames = { id + "_1" };
			// A cached bundle may still be unloaded, so it is loaded first and the texture read in
			// the callback.
			if (Assets.Instance.IsBundleLoaded (id)) {
				GetAssets (assetNames, id);
			}
			else{
				// Load asset from Asset Bundle if not present
				StartCoroutine (Assets.Instance.LoadBundle (id, () => GetAssets (assetNames, id)));
			}
		}
	}
	// To Get the Various Banners Assets and Set it to Various Ui.
	void GetAssets(string[] assetNames, string code)
	{
		if (assetNames != null && assetNames.Length > 0)
		{
			Texture2D[] tex = new Texture2D[assetNames.Length];
			for (int i = 0; i < assetNames.Length; i++)
			{
				tex[i] = Assets.Instance.GetAssetFromBundle(code, assetNames[i]) as Texture2D;
			}
			setImages(tex, code);
		}
	}

	// Set all the Aquired Banners to the UI.
	void setImages(Texture2D[] tex, string code)
	{
		// Every non-null texture overwrites the sprite, so the last one in the array is what
		// shows.
		if (tex != null && tex.Length > 0)
		{
			for (int i = 0; i < tex.Length; i++)
			{
				if (tex[i] != null)
				{
					//sets the Banners to the Banners UI.
					EventImage.sprite = Sprite.Create(tex[i], new Rect(0, 0, tex[i].width, tex[i].height),Vector2.one * 0.5f,100);
				}
			}
		}
	}

	void OnCLickEventDetail(bool isSelected)
	{
		// The event id is passed both as the log id and as the lookup key for its arena data.
		if (isSelected) {
			Debug.Log ("Enable");
			battleLog.SetData (liveEventId,GameDb.DB.GetArenaById (liveEventId));
			glowObject.SetActive (true);
		} else {
			Debug.Log ("Disable");
			glowObject.SetActive (false);
		}
	}
}
