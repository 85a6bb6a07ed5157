/*
 * Runs the profile-name popup. Start saves the current name, resets the session name to the
 * default, pre-fills the input, and fills an avatar list by cloning a template entry for each
 * eligible character. EditName and DoneEdit each slide the panel and start a coroutine that sends
 * the typed name to the server. Only a successful reply stores the name in SessionDb and sets
 * nameSaved. If the popup is destroyed before that, OnDestroy restores the saved name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Used to enter the Profile Name
/// </summary>
public class ProfileNameAlert : MonoBehaviour
{
	public Text userName;
	public Text placeHolder;

	public Vector3 startPos;
	public Text infoText;
	public GameObject _ButtonObject;
	public InputField inputField;
	public Sprite Green,  Gray;

	private bool isSuccess;
	private string savedProfileName;
	private bool nameSaved;
	public GameObject _selectAvatarObject;
	public Transform _content;
	public Text _selectAvatar;
	// Use this for initialization
	void Start ()
	{
		// Resetting Profile Name to display a default name when alert dispalyed 
		string presetName = SessionDb.DB.profileName;
		// Kept so that OnDestroy can restore the name if no new one is accepted.
		savedProfileName = presetName;
		// The stored name is reset to the default while the alert is open and only replaced after
		// the server accepts a new name; otherwise the previous name is put back when the alert closes.
		SessionDb.DB.profileName = SessionDb.DB.DefaultProfileName;

		if(!string.IsNullOrEmpty(presetName)){ //To use for alert displayed if profile not created
			inputField.text = presetName;
			placeHolder.text = presetName;
		} else {
			placeHolder.text = "Enter your name...";
		}

		startPos = transform.position;
		_ButtonObject.SetActive (false);

		List<CharacterInfo> charInfoList = new List<CharacterInfo> ();
		List<CharacterInfo> characterInfoList = GameDb.DB.GetAllCharacters ().ToList ();

		for (int i = 0; i < characterInfoList.Count; i++) {
			CharacterInfo info = characterInfoList [i];
			// filter for eggs and custom characters
			if (info.IsCustomCharacter == false && info.IsSummon () == false && info.IsTreasureChest () == false) {
				charInfoList.Add (info);
			}
		}


		for (int i = 0; i < charInfoList.Count; i++) {
			var selectAvatarInstance = Instantiate (_selectAvatarObject);
			SelectAvatar selectAvatar = selectAvatarInstance.GetComponent<SelectAvatar> ();
			// Each clone is placed under the template's own parent, with false keeping its local
			// layout, so clones sit beside the template.
			selectAvatar.transform.SetParent (_selectAvatarObject.transform.parent, false);
			selectAvatar.SetData (charInfoList [i]);
		}

		// The template is hidden only after cloning, so the clones start active while the template
		// itself never shows as an entry.
		_selectAvatarObject.SetActive (false);
	}

	public void OnSubmitClick()
	{
		GameManager.Instance.alertController.RemoveAlert ();
	}

	public void DestroyInputfield()
	{
		Destroy (gameObject);
		GameManager.Instance.alertController.RemoveAlert ();
	}

	public void EditName()
	{
		StartCoroutine (CallEditProfileName ());
		// The panel rises 210 units from where Start recorded it; DoneEdit moves it back to that
		// spot.
		iTween.MoveTo (gameObject, new Vector3 (startPos.x, startPos.y + 210, 0), 1f);
	}

	public void DoneEdit()
	{
		iTween.MoveTo (gameObject, startPos, 1f);
		StartCoroutine (CallEditProfileName ());
	}

	public void OnValueChange()
	{

	}

	void OnDestroy()
	{
		// The saved name is restored only when no save succeeded and a name existed. With an empty
		// saved name, the default set in Start stays.
		if (!nameSaved && !string.IsNullOrEmpty (savedProfileName)) {
			SessionDb.DB.profileName = savedProfileName;
		}
	}

	private IEnumerator CallEditProfileName()
	{
		string ProfileName = userName.text;
		// An empty name sends nothing and shows no message.
		if (!string.IsNullOrEmpty (ProfileName)) {
			infoText.gameObject.SetActive (true);
			infoText.text = LocalizationManager.Instance.GetText ("connectingServer");;
			infoText.color = new Color (1f,1f,1f,1f);
			yield return StartCoroutine (EditProfileName ());
			if (isSuccess) {
				infoText.text = "Complete";
				infoText.color = new Color (0f,1f,0f,1f);;
				SessionDb.DB.profileName = ProfileName;
				nameSaved = true;
				_ButtonObject.SetActive (false);
			} else {
				infoText.text = "Name already exists. Use a different name";
				infoText.color = new Color (1f,1f,0,1f);
			}
		}
	}

	private IEnumerator EditProfileName()
	{
		string prefix = SKConstants.UrlPrefix;
		// The request is a GET with the escaped account username and the new name. The fixed flags
		// gender=1 and nameUnique=1 are sent with every request.
		string url = prefix + "/users/edit-profile." + SKConstants.FILE_FORMAT
			+ "?username=" + WWW.EscapeURL(SKApiHandler.Instance.Username)
			+ "&name=" + WWW.EscapeURL(userName.text)
			+ "&gender=1"
			+ "&nameUnique=1";

		WWW www = new WWW (url);
		yield return www;

		// isSuccess is true only when the request had no transport error and SKApiHandler accepts
		// the response body; all other cases set it false.
		if (string.IsNullOrEmpty (www.error)) {
			if (SKApiHandler.Instance.IsSuccess (www.text)) {
				isSuccess = true;
			} else {
				isSuccess = false;
			}
		} else {
			isSuccess = false;
		}
	}
}
