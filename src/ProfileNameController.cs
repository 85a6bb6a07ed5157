/*
 * Runs a profile popup. On start it fills in win counts and percentages for three battle modes,
 * the level and XP bar, and a set of avatar cells. When online, it also sets up three snapping
 * name wheels filled from the server. Each wheel reports its stopped row through OnStopScroll,
 * which updates pnId, fnId or lnId and compares the choice with SessionDb to enable or disable
 * saving. Saving writes the avatar and row indices into SessionDb and uploads the name parts as
 * one-based numbers. All transitions go through SetAnimation, and Remove unhooks the wheels before
 * destroying the popup's parent.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class ProfileNameController : MonoBehaviour {

	//Profile
	public Image playerIcon;
	public Text storymodeTotalBattles, storyModePercentage;
	public Text pvpmodeTotalBattles, pvpModePercentage;
	public Text liveEventTotalBattles, liveEventPercentage;
	public Text playerName, xpCountText, playerLevelText;

	public GameObject _selectAvatarObject;
	public GameObject firstName, secondName, lastName;
	public GameObject closeButtonObj;
	public SnapScrollrect firstNameSnap, secondNameSnap, thirdNameSnap;
	public string profileName;


	/// <summary>
	/// Row chosen on each name wheel, where -1 means none. SetSaveButton compares these with
	/// SessionDb's stored indices to tell whether saving would change anything.
	/// </summary>
	public int pnId = -1;
	public int fnId = -1;
	public int lnId = -1;

	public Animator _animator;
	public GameObject editObject;
	public Button saveButton;
	/// <summary>
	/// True while the name editor is open. EditButtonAction flips it, and closeButtonClick reads it
	/// to choose between closing the editor before exiting and exiting at once.
	/// </summary>
	bool isEdit = false;
	public Transform XPBarTransform;

	void Start () {

		// The loading bar is shared through GameManager and built only once. It is parented beside
		// the HUD and hidden, so that CreateNamePrefix and SaveButtonAction can show it over
		// everything later.
		if (GameManager.Instance.LoadingBar == null) {
			GameManager.Instance.LoadingBar = Instantiate (Resources.Load ("Prefabs/UI/Statisctics/LoadingBar")) as GameObject;
			GameManager.Instance.LoadingBar.transform.SetParent (UIManager.Instance.HudControllerInstance.transform.parent, false);
			GameManager.Instance.LoadingBar.transform.SetAsLastSibling ();
			GameManager.Instance.LoadingBar.SetActive (false);
		}

		// With no stored picture, the icon and name keep what the prefab shows and profileName
		// keeps its inspector value.
		if (SessionDb.DB.profilePic != string.Empty) {
			playerIcon.sprite = Utility.GetIconsImage (SessionDb.DB.profilePic);
			profileName = SessionDb.DB.profilePic;
			playerName.text = SessionDb.DB.ProfileName;
		}

		//Profile Prefill Data
		setStoryModeData ();
		setLiveEventData ();
		setPVPData ();
		CreateAvatars ();
		setPVPBattlesData ();
		setPlayerData ();
		CreateNamePrefix ();
		//Play Sound
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Pop_Up_Effect);

		//Animation
		SetAnimation (AnimationType.launch);

	}

	/// <summary>
	/// Places the XP bar by current XP over the XP needed for the next level. For example, 150 of
	/// 300 gives 0.5 and an x of -400 + 0.5 * 400 = -200. A fraction of 1 or more pins the bar at
	/// 0, its full position.
	/// </summary>
	void setPlayerData() {
		int characterLevel = Utility.GetCharacterLevel ("o615", true);
		int characterXp = Utility.GetCharacterXp ("o615", true);
		int xpToNextLevel = Utility.GetCharacterLevelXp (characterLevel + 1);
		// When the next level needs zero XP, the fraction is taken as that zero rather than
		// dividing, which leaves the bar at -400.
		float localXP = xpToNextLevel != 0 ? ((float)characterXp / (float)xpToNextLevel) : xpToNextLevel;
		if (localXP >= 1) {
			XPBarTransform.localPosition = Vector3.zero;
		} else {
			XPBarTransform.localPosition = new Vector3 (-400 + localXP * 400, 0, 0);
		}
		playerLevelText.text = characterLevel.ToString();
		xpCountText.text = characterXp + "/" + xpToNextLevel;
	}

	/// <summary>
	/// When offline, the editor stays hidden, saving stays disabled and no names are requested.
	/// When online, the loading bar covers the popup while GetPvPNames fetches three name lists.
	/// All later work happens in its callback.
	/// </summary>
	void CreateNamePrefix() {
		int characterLevel = Utility.GetCharacterLevel ("o615", true);
		editObject.SetActive (false);
		saveButton.interactable = false;
		if(!Utility.IsInternetAvailable()) {
			return;
		}
		editObject.SetActive (true);
		GameManager.Instance.LoadingBar.SetActive (true);
		GameManager.Instance.LoadingBar.transform.SetAsLastSibling ();
		StartCoroutine(GameManager.Instance.skAPIHandler.GetPvPNames(delegate(List<PvPNameInfo> pnInfo, List<PvPNameInfo> mnInfo, List<PvPNameInfo> lnInfo) {
			// A player with all three stored indices starts from them. Otherwise the save button
			// is enabled and the editor opens straight away.
			if(SessionDb.DB.pnID != -1 && SessionDb.DB.fnId != -1 && SessionDb.DB.lnId != -1) {
				pnId = SessionDb.DB.pnID;
				fnId = SessionDb.DB.fnId;
				lnId = SessionDb.DB.lnId;
			} else {
				saveButton.interactable = true;
				EditButtonAction();
			}
			//Generate Fresh Name
			PvPNameInfo newPvPInfo = new PvPNameInfo();
			newPvPInfo.nameId = string.Empty;
			newPvPInfo.pvpName = string.Empty;
			pnInfo.Add(newPvPInfo);
			mnInfo.Add(newPvPInfo);
			lnInfo.Add(newPvPInfo);

			// Each template is cloned once per entry and parented beside it. The templates are
			// hidden at the end, so only the clones show.
			for(int i = 0; i < pnInfo.Count; i++) {
				NameCell pvpNameObj = Instantiate(firstName).GetComponent<NameCell>();
				pvpNameObj.transform.SetParent(firstName.transform.parent, false);
				pvpNameObj.PlayerSetData(pnInfo[i].pvpName);
			}

			for(int i = 0; i < mnInfo.Count; i++) {
				NameCell pvpNameObj = Instantiate(secondName).GetComponent<NameCell>();
				pvpNameObj.transform.SetParent(secondName.transform.parent, false);
				pvpNameObj.PlayerSetData(mnInfo[i].pvpName);
			}

			for(int i = 0; i < lnInfo.Count; i++) {
				NameCell pvpNameObj = Instantiate(lastName).GetComponent<NameCell>();
				pvpNameObj.transform.SetParent(lastName.transform.parent, false);
				pvpNameObj.PlayerSetData(lnInfo[i].pvpName);
			}

			// Random rows are used only when all three stored indices are -1. Integer Random.Range
			// excludes its upper bound, so with 5 entries the row is 0 to 4, which can be the
			// blank row.
			if(SessionDb.DB.pnID == -1 && SessionDb.DB.fnId == -1 && SessionDb.DB.lnId == -1) {
				GameManager.Instance.LoadingBar.SetActive (false);
				pnId = UnityEngine.Random.Range (0, pnInfo.Count);
				fnId = UnityEngine.Random.Range (0, mnInfo.Count);
				lnId = UnityEngine.Random.Range (0, lnInfo.Count);

				firstNameSnap.SetScrollData (pnInfo, pnId);
				secondNameSnap.SetScrollData (mnInfo, fnId);
				thirdNameSnap.SetScrollData (lnInfo, lnId);
			} else {
				GameManager.Instance.LoadingBar.SetActive (false);
				firstNameSnap.SetScrollData (pnInfo, pnId);
				secondNameSnap.SetScrollData (mnInfo, fnId);
				thirdNameSnap.SetScrollData (lnInfo, lnId);
			}
			// The handlers are subscribed only inside the callback, so wheel stops before the
			// lists arrive never reach them. Remove takes them off again.
			firstNameSnap.OnStopScroll += OnStopFirstScroll;
			secondNameSnap.OnStopScroll += OnStopSecondScroll;
			thirdNameSnap.OnStopScroll += OnStopThirdScroll;

			firstName.SetActive (false);
			secondName.SetActive (false);
			lastName.SetActive (false);
		}));
	}

	String tempName;
	String tempNameID;
	int smallIndex;
	int minIndex;
	int index;
	/// <summary>
	/// Sorts the list in place by pvpName with a selection sort. Each pass finds the smallest
	/// remaining name and swaps name and id fields rather than the entries themselves. For example,
	/// B, A, C becomes A, B, C after the first pass. With equal names, the later one is picked. The
	/// same list is returned.
	/// </summary>
	List<PvPNameInfo> NameSorting(List<PvPNameInfo> Info) {
		for(smallIndex = 0; smallIndex < Info.Count - 1; smallIndex++) {
			index = smallIndex;

			for(minIndex = smallIndex; minIndex < Info.Count; minIndex++)
				if(string.Compare(Info[minIndex].pvpName, Info[index].pvpName) <= 0) {
					index = minIndex;
				}

			tempName = Info[index].pvpName;
			tempNameID = Info[index].nameId;
			Info[index].pvpName = Info[smallIndex].pvpName;
			Info[index].nameId = Info[smallIndex].nameId;
			Info[smallIndex].pvpName = tempName;
			Info[smallIndex].nameId = tempNameID;
			Debug.Log("PvpName: " + Info[smallIndex].pvpName + " NameId: " + Info[smallIndex].nameId);
		}
		return Info;
	}

	/// <summary>
	/// Each wheel handler stores the reported row only when it differs, then rechecks the save
	/// button.
	/// </summary>
	void OnStopFirstScroll(int index) {
		if(pnId != index) {
			pnId = index;
			SetSaveButton ();
		}
	}

	void OnStopSecondScroll(int index) {
		if(fnId != index) {
			fnId = index;
			SetSaveButton ();
		}
	}

	void OnStopThirdScroll(int index) {
		if(lnId != index) {
			lnId = index;
			SetSaveButton ();
		}
	}
	void SetSaveButton() {
		// Saving is enabled when the avatar or any wheel row differs from SessionDb. It disables
		// again if every wheel is scrolled back to the stored rows.
		if(SessionDb.DB.profilePic != profileName || SessionDb.DB.pnID != pnId || SessionDb.DB.fnId != fnId || SessionDb.DB.lnId != lnId) {
			saveButton.interactable = true ;
		} else {
			saveButton.interactable = false ;
		}
	}
		
	/// <summary>
	/// Makes cells for characters that are not custom, not summons, not treasure chests and have a
	/// tier. If the PvP name has been shown, the cell whose id plus "_1" matches the stored picture
	/// is preselected. Otherwise a random character is preselected, and if that one has no tier it
	/// gets no cell and nothing is selected.
	/// </summary>
	void CreateAvatars() {
		List<CharacterInfo> characterInfo = new List<CharacterInfo>() ;

		var characters = GameDb.DB.GetAllCharacters().ToList();
		for (int i = 0; i < characters.Count; i++) {
			var character = characters [i];
			if (!character.IsCustomCharacter && !character.IsSummon () && !character.IsTreasureChest()) {
				characterInfo.Add (character);

			}
		}

		int randomIndex = UnityEngine.Random.Range(0, characterInfo.Count);
		string characterId = characterInfo[randomIndex].id;

		SelectAvatar _selectAvatar = null;
		for (int i = 0; i < characterInfo.Count; i++) {
			if (string.IsNullOrEmpty (characterInfo [i].tier)) {
				continue;
			}

			SelectAvatar _avatar = Instantiate(_selectAvatarObject).GetComponent<SelectAvatar>();
			_avatar.transform.SetParent(_selectAvatarObject.transform.parent, false);
			_avatar.SetData(characterInfo[i]);
			if(SessionDb.DB.isPvPNameShow) {
				if (characterInfo[i].id + "_1"  == SessionDb.DB.profilePic) {
					_selectAvatar = _avatar;
					// randomIndex is reused to carry the selected character's position in
					// characterInfo into LearpWithSpeed.
					randomIndex = i;
				}
			} else {
				if (characterInfo[i].id == characterId) {
					_selectAvatar = _avatar;
					randomIndex = i;
				}
			}
		}

		if(_selectAvatar != null) {
			_selectAvatar.OnClickAvatar(true);
			StartCoroutine(_selectAvatar.LearpWithSpeed(1f, randomIndex));
			_selectAvatarObject.SetActive(false);
		}
	}

	/// <summary>
	/// Wins add the episode and hard-battle counts. The percentage rounds up, so 7 of 9 is 77.8 and
	/// shows 78.
	/// </summary>
	void setStoryModeData() {
		int totalBattles = GameDb.DB.GetTotalBattles ();
		int wonBattles = (SessionDb.DB.GetEpisodeWonBattlesCount () + SessionDb.DB.GetEpisodeHardBattlesCount ());
		int battlePercentage = Mathf.CeilToInt((((float)wonBattles / (float)totalBattles) * 100)) ;

		storymodeTotalBattles.text = wonBattles.ToString() + "/" + totalBattles.ToString();
		storyModePercentage.text = battlePercentage.ToString();
	}

	void setLiveEventData() {
		// Only live events with this one arenaType are counted.
		List<LiveEventsInfo> liveEventsInfo = SessionDb.DB.GetAllLiveEvents ().Where(entity => (entity.arenaType == "o1040")).ToList();

		int totalBattles = 0;
		int wonBattles = 0;
		int battlePercentage = 0;
		if (liveEventsInfo != null && liveEventsInfo.Count > 0) {
			// The total counts battle stats with 0 or more stars plus events with eventStar of 0
			// or more, while wins count only those above 0. For example, stats with 0, 2 and 3
			// stars plus one event with eventStar 1 give 3 of 4, shown as 75.
			totalBattles = liveEventsInfo.Where (entity => (entity.BattleStat != null)).Select (entity => entity.BattleStat.Where(data => (data.stars >= 0)).ToList().Count).ToList ().Sum ();
			totalBattles += liveEventsInfo.Where (entity => (entity.eventStar >= 0)).ToList().Count;
			if (totalBattles > 0) {
				wonBattles = liveEventsInfo.Where (entity => (entity.BattleStat != null)).Select (entity => entity.BattleStat.Where(data => (data.stars > 0)).ToList().Count).ToList ().Sum ();
				wonBattles += liveEventsInfo.Where (entity => (entity.eventStar > 0)).ToList().Count;
			}
		}

		battlePercentage = Mathf.CeilToInt ((((float)wonBattles / (float)totalBattles) * 100)); 
		if (battlePercentage < 0) {
			battlePercentage = 0;
		}

		liveEventTotalBattles.text = wonBattles.ToString() + "/" + totalBattles.ToString();
		liveEventPercentage.text = battlePercentage.ToString();
	}

	void setPVPData(){
		// Uses the PvP details already held by GameManager. Without them, both counts stay 0.
		PVPUser pvpInfo = GameManager.Instance.pvpUserDetails;

		int totalBattles = 0;
		int wonBattles = 0;
		int battlePercentage = 0;

		if (pvpInfo != null) {
			wonBattles = pvpInfo.winBattles;
			totalBattles = pvpInfo.winBattles + pvpInfo.lossBattle;
		} 
		battlePercentage = Mathf.CeilToInt ((((float)wonBattles / (float)totalBattles) * 100)); 
		if (battlePercentage < 0) {
			battlePercentage = 0;
		}

		pvpmodeTotalBattles.text =  wonBattles.ToString() + "/" + totalBattles.ToString();
		pvpModePercentage.text = battlePercentage.ToString();

	}

	void setPVPBattlesData() {
		AsyncPVPController callback_GameObject = GameManager.Instance.GetComponent<AsyncPVPController>() ;
		// Requests the current user's PvP details. The callback's total adds losses and wins, and
		// the percentage falls back to 0 when the total is 0.
		StartCoroutine(callback_GameObject.GetPvPUserDetails(SKApiHandler.Instance.Username, null, delegate(PVPUser user) {
			if(user != null) {
				int totalBattles = user.lossBattle + user.winBattles;
				int battlePercentage = totalBattles != 0 ? Mathf.CeilToInt((((float)user.winBattles / (float)totalBattles) * 100)) : 0;
				if (battlePercentage < 0) {
					battlePercentage = 0;
				}
			}
		}));
	}

	/// <summary>
	/// While editing, closing goes through closeOut, which closes the editor and plays the exit one
	/// second later.
	/// </summary>
	public void closeButtonClick () {
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_Close_Effect);
		if(isEdit)
			SetAnimation (AnimationType.closeOut);
		else
			SetAnimation (AnimationType.end);
	}

	/// <summary>
	/// Opening the editor hides the close button, and closing the editor brings it back.
	/// </summary>
	public void EditButtonAction() {
		if(isEdit) {
			isEdit = false;
			SetAnimation (AnimationType.close);
			closeButtonObj.SetActive(true);
		} else {
			isEdit = true;
			SetAnimation (AnimationType.open);
			closeButtonObj.SetActive(false);
		}
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);
	}

	/// <summary>
	/// Each wheel reports its new row through OnStopScroll once it settles, which updates the save
	/// button.
	/// </summary>
	public void RandomButtonAction() {
		firstNameSnap.SetRandomData ();
		secondNameSnap.SetRandomData ();
		thirdNameSnap.SetRandomData ();
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);
	}

	public void SaveButtonAction() {

		// Wheel motion is stopped before each wheel's currentIndex is read.
		firstNameSnap.rect.StopMovement ();
		secondNameSnap.rect.StopMovement ();
		thirdNameSnap.rect.StopMovement ();

		if(Utility.IsInternetAvailable()) {
			saveButton.interactable = false;
			playerIcon.sprite = Utility.GetIconsImage (profileName);
			SessionDb.DB.profilePic = profileName;

			int firstNameVal = firstNameSnap.currentIndex;
			int secondNameVal = secondNameSnap.currentIndex;
			int lastNameVal = thirdNameSnap.currentIndex;
			// Uploads only when a row changed, sending one-based parts, so row 0 goes as 1. The
			// stored indices and the analytics event are set right after the upload starts, before
			// the server answers.
			if(SessionDb.DB.pnID != firstNameVal || SessionDb.DB.fnId != secondNameVal || SessionDb.DB.lnId != lastNameVal) {
				GameManager.Instance.LoadingBar.SetActive (true);
				GameManager.Instance.LoadingBar.transform.SetAsLastSibling ();
				StartCoroutine(GameManager.Instance.skAPIHandler.UploadPvPName((firstNameVal + 1), (secondNameVal + 1), (lastNameVal + 1), delegate(string name) {
					SessionDb.DB.profileName = name;
					playerName.text = SessionDb.DB.profileName;
					GameManager.Instance.LoadingBar.SetActive (false);
					GameManager.Instance.alertController.ShowCommonAlert(string.Empty, LocalizationManager.Instance.GetText("nameSaveSuccess"), AlertType.NormalOkAlert);
				}));
				AnalyticsManager.FireAnalyticsEvent ("name_changed", null);
				SessionDb.DB.pnID = firstNameVal;
				SessionDb.DB.fnId = secondNameVal;
				SessionDb.DB.lnId = lastNameVal;
			}

			// The HUD icon is refreshed whether or not the name changed. Setting isPvPNameShow
			// makes CreateAvatars preselect by stored picture next time.
			UIManager.Instance.HudControllerInstance._icon.sprite = Utility.GetIconsImage (SessionDb.DB.profilePic);
			UIManager.Instance.HudControllerInstance._icon.gameObject.SetActive(true);
			UIManager.Instance.HudControllerInstance._mask.showMaskGraphic = false;
			if(!SessionDb.DB.isPvPNameShow) {
				SessionDb.DB.isPvPNameShow = true;
			}
		} else {
			// When offline, nothing is stored and only an alert is shown.
			GameManager.Instance.alertController.ShowCommonAlert(string.Empty, LocalizationManager.Instance.GetText("savePvPName"), AlertType.NormalOkAlert);
		}
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);
	}

	/// <summary>
	/// Maps each AnimationType to an animator trigger. closeOut fires close and calls End by name
	/// one second later to fire out. None and Count do nothing.
	/// </summary>
	private void SetAnimation(AnimationType _anim) {
		switch (_anim) {
		case AnimationType.launch:
			_animator.SetTrigger ("in");
			break;
		case AnimationType.open:
			_animator.SetTrigger ("open");
			break;
		case AnimationType.close:
			_animator.SetTrigger ("close");
			break;
		case AnimationType.end:
			_animator.SetTrigger ("out");
			break;
		case AnimationType.closeOut:
			_animator.SetTrigger ("close");
			Invoke ("End", 1f);
			break;

		default:
			break;
		}
	}

	private void End() {
		_animator.SetTrigger ("out");
	}

	public void Remove() {
		firstNameSnap.OnStopScroll -= OnStopFirstScroll;
		secondNameSnap.OnStopScroll -= OnStopSecondScroll;
		thirdNameSnap.OnStopScroll -= OnStopThirdScroll;

		int characterLevel = Utility.GetCharacterLevel ("o615", true);
		// If the player still has no stored name but has reached the PvP unlock level, the HUD is
		// sent home before the popup's parent is destroyed.
		if(SessionDb.DB.pnID == -1 && SessionDb.DB.fnId == -1 && SessionDb.DB.lnId == -1 && characterLevel >= GameDb.DB.masterValues.pvpUnlockLevel) {
			UIManager.Instance.HudControllerInstance.HomeClick ();
		}
		
		Destroy (transform.parent.gameObject);
	}

	public enum AnimationType {
		None,
		launch,
		open,
		close,
		end,
		closeOut,
		Count
	}
}
