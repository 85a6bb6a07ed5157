/*
 * Displays one character in the live-event squad selection screen (icon, level, rank, tier stars
 * and card backgrounds) and turns taps on it into calls on a LiveCharacterSelectionNewV2
 * controller. InIt stores the character data and controller, then setUI reads level, rank and
 * token counts from Utility, GameDb and SessionDb to set up the visuals. Start subscribes to
 * SessionDb level, rank, dice and artifact events so the cell refreshes when that data changes,
 * and OnDestroy removes the same handlers. OnPointerDown records when and where a press began.
 * OnPointerUp uses that to tell a short tap, which selects or deselects, from a hold, which opens
 * the character info screen.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using System;
using DG.Tweening;
using UnityEngine.EventSystems;

public class LiveEventCSCharacterCell : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

	public Image CharacterIcon;

	public Image bgCard;

	public Image bgLevelIcon;

	public Image crownImage;

	public Text rankText;

	public Text levelText;

	/// <summary>
	/// Set by InIt. It builds the icon path, is matched against codes in OnDiceClaimed, and while
	/// empty a hold does not open the info screen.
	/// </summary>
	public string CharacterCode = string.Empty;

	/// <summary>
	/// When true, setUI shows the frame and hides the drag panel, and level-up events make the
	/// controller recompute difficulty.
	/// </summary>
	public bool isCharacterSelectedCell = false;

	/// <summary>
	/// Decides what a short tap does: true deselects the hero from the squad, false selects it.
	/// </summary>
	public bool HeroSquadCell = false;

	public GameObject DragAndDropPanel;

	public GameObject diceObject;

	public GameObject BgImage;

	public GameObject arrowObject;

	public GameObject frameObject;

	public GameObject rankUpgradeObject;

	private LiveCharacterSelectionNewV2 characterSelection;

	private CharacterInfo characterData;

	public Transform ArtifactTrans;

	public UpgradePopUp upgradePopUp;
	
	/// <summary>
	/// Together with the next field, this holds the last two cells passed to
	/// setGetPreviousAvailableCharacter.
	/// </summary>
	private LiveEventCSCharacterCell previousAvailableCharacterCell = null;
	private LiveEventCSCharacterCell currentAvailableCharacterCell = null;

	public WizardController.CharacterType characterType = WizardController.CharacterType.Any;
	public WizardController.CharacterType sCharacterType = WizardController.CharacterType.Any;

	public Image diceIcon;

	public bool slotFilled = false;

	/// <summary>
	/// When true, setUI leaves the star images as they are.
	/// </summary>
	public bool isDisabled = false;

	public Image[] starImages;

	private LiveEventsInfo liveEventInfo;

	#region first tap to show info & second tap toggle

	/// <summary>
	/// Time.time of the last pointer down, compared with the release time to tell a tap from a
	/// hold.
	/// </summary>
	float pressedTime = 0;

	Vector2 pressedPosition = new Vector2();

	#endregion



	void Start()
	{
		// Each handler added here has a matching removal in OnDestroy, so a destroyed cell is not
		// called back.
		SessionDb.DB.OnCharacterLevelUp += OnLevelUpdate;
		SessionDb.DB.OnCharacterRankUp += OnRankUpdate;
		SessionDb.DB.OnDiceClaimed += OnDiceClaimed;
		SessionDb.DB.OnArtifactAssign += OnArtifactAssign;

		SessionDb.DB.SetArtifact += SetArtifactData;
	}


	public void OnPointerDown( PointerEventData eventData ){

		pressedTime = 0;
		pressedTime = Time.time;

		pressedPosition = eventData.position;

	}

	public void OnPointerUp( PointerEventData eventData ){

		// A pointer that moved more than 10 units between down and up counts as a swipe or drag
		// and is ignored. For example, a press at (100,100) released at (106,108) moves exactly
		// 10, so it is still handled as a press.
		Vector2 swipeOffset = eventData.position - pressedPosition;	
		float distance = swipeOffset.magnitude;
		if (distance > 10)
		{
			return;
		}

		float releaseTime = 0;

		releaseTime = Time.time;

		float duration = releaseTime - pressedTime;

		if (duration < 0)
		{			
			return;
		}
		// A press of 0.5 s or less is a tap and goes to OnCharacterCellClick. For example, 0.3 s
		// selects or deselects, while 0.8 s opens the info screen, but only if CharacterCode is
		// set.
		if (duration >= 0.0f && duration <= 0.5f)
		{
			OnCharacterCellClick ();

		}else if(duration > 0.5f && !string.IsNullOrEmpty(CharacterCode))	{

			// The character code and the source label are stored on the navigation controller
			// before the info prefab is created and parented to the HUD at a fixed offset.
			UIManager.Instance.NavigationControllerInstance.CharacterInfoCode = CharacterCode;
			UIManager.Instance.NavigationControllerInstance.CharacterInfoDrivenType = "Select_Squad";

			GameObject tempObject = Instantiate(Resources.Load("Prefabs/UI/Characters/CharacterInfoNew")) as GameObject;
			tempObject.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
			tempObject.transform.localScale = Vector3.one;
			tempObject.transform.localPosition = Vector3.zero;
			tempObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -80);
			tempObject.GetComponent<CharacterInformationNew>().AddAnalytics("Select_Squad");
			UIManager.Instance.EnableCurrentScreen (false);
		}

	}

	/// <summary>
	/// data must be a CharacterInfo. Any other object, or null, makes the cast yield null, and
	/// reading characterType on the next lines then throws.
	/// </summary>
	public void InIt(string code, System.Object data, LiveCharacterSelectionNewV2 selection, bool selectedCell = false)
	{
		characterData = data as CharacterInfo;
		CharacterCode = code;
		characterType = characterData.characterType;
		name = code;
		this.isCharacterSelectedCell = selectedCell;
		characterSelection = selection;
		setUI ();
		string key = TutorialController.Instance.DynamicTutorialName;
		// While a dynamic tutorial is running, dragging is switched off unless the tutorial's key
		// is one of the listed exceptions. EnableDrag switches it back on.
		if (TutorialController.Instance.IsDynamicTutorialRunning && key != "DiceReward" && key !="HardModeEnable" && key !="CharacterUpgrade" && key != "CharacterRankUp" && key != "Artifacts" && GetComponent<LiveEventDragable>() != null) {
			GetComponent<LiveEventDragable> ().enabled = false;
		}
		SetArtifactData ();
	}

	public void EnableDrag()
	{
		GetComponent<LiveEventDragable> ().enabled = true;
	}

	private void setUI(){
		CharacterIcon.sprite = Utility.GetImageFromPath("UI/Icons/" + CharacterCode + "_1");
		levelText.text = Utility.GetCharacterLevel(CharacterCode).ToString();
		levelText.transform.parent.gameObject.SetActive(true);
		rankText.text = Utility.GetCharacterRank(CharacterCode).ToString();		
		rankText.transform.parent.gameObject.SetActive (true);

		if (upgradePopUp != null)
			upgradePopUp.gameObject.SetActive (false);

		if(rankUpgradeObject != null)
			rankUpgradeObject.SetActive(false);

		if (arrowObject != null)
			if(arrowObject.activeSelf)
				arrowObject.SetActive (false);

		// The tier string is split on '-' and its second part is used as the tier id. A tier
		// string without '-' makes the index throw.
		TierInfo tier = GameDb.DB.GetTierById (characterData.tier.Split ('-') [1]);
		int maxTokensForLevel = characterData.LevelTokenMaxCount;
		int availableTokens = SessionDb.DB.GetTokenCount (characterData.GetTokenID ());
		int maxLevelAllowed = Utility.GetCharacterLevel("o615", true);
		// Level-up is possible when tokens reach the level's token cap and the level is below both
		// the tier's requirement count plus one and the allowed maximum. For example, with 4 level
		// requirements the level must be 4 or less.
		if (maxTokensForLevel > 0 && availableTokens >= maxTokensForLevel && characterData.level < (tier.levelsRequirements.Count + 1) && characterData.level< maxLevelAllowed) {
			if (arrowObject != null) {
				arrowObject.SetActive (false);
			}
			TutorialController tutInstance = TutorialController.Instance;
			// The popup state is only set once the tutorial is completed, the third battle is over
			// and no dynamic tutorial is running.
			if (upgradePopUp != null && tutInstance.sessionInfo.IsTutorialCompleted && SessionDb.DB.IsThirdBattleOver && !tutInstance.IsDynamicTutorialRunning) {
				upgradePopUp.gameObject.SetActive (false);
				upgradePopUp.popUpState = UpgradePopUp.CharacterCellPopUpState.LevelUp;
			}
		} else {
			// Rank-up is checked only when level-up is not possible. It needs both the rank token
			// cap and the rank card count to be reached.
			if (characterData.RankTokenMaxCount > 0 && availableTokens >= characterData.RankTokenMaxCount
				&& characterData.collectedCardCount >= characterData.RankCardMaxCount) {
				TutorialController tutInstance = TutorialController.Instance;
				if (upgradePopUp != null && tutInstance.sessionInfo.IsTutorialCompleted && SessionDb.DB.IsThirdBattleOver && !tutInstance.IsDynamicTutorialRunning) {
					upgradePopUp.gameObject.SetActive (false);
					upgradePopUp.popUpState = UpgradePopUp.CharacterCellPopUpState.RankUp;
				}
			}
		}
		if (characterData.RankTokenMaxCount > 0 && availableTokens >= characterData.RankTokenMaxCount
			&& characterData.collectedCardCount >= characterData.RankCardMaxCount) {
			if(rankUpgradeObject != null && rankUpgradeObject != null)
				rankUpgradeObject.SetActive (false);
		} 

		if (isCharacterSelectedCell) {
			rankText.transform.parent.gameObject.SetActive (true);
			CharacterIcon.gameObject.SetActive (true);
			if (DragAndDropPanel != null)
				DragAndDropPanel.SetActive (false);

			if (frameObject != null)
				frameObject.SetActive (true);
		}
		if (bgCard != null) {
			// The card background sprite is chosen by the numeric value of the character type
			// appended to the path.
			bgCard.sprite = Resources.Load<Sprite>(string.Concat("Images/NewCharacterSelectionUi/MyHeros/CS_card_", (int)characterData.characterType));
		}
		string tierName = characterData.tier.Split('-')[1];
		int tierNo = 0;
		// Known tier ids map to star counts 1 to 5. An unknown id leaves tierNo at 0, so every
		// star shows as disabled.
		if (tierName != null && !string.IsNullOrEmpty(tierName))
		{
			switch (tierName)
			{
				case "o1012":
					tierNo = 1;
					break;
				case "o1013":
					tierNo = 2;
					break;
				case "o1014":
					tierNo = 3;
					break;
				case "o1015":
					tierNo = 4;
					break;
				case "o2321":
					tierNo = 5;
					break;
			}
			if (!isDisabled)
			{
				if (starImages != null && starImages.Length > 0) 
				{
					for(int i=0;i<starImages.Length;i++)
					{
						if (starImages [i] != null) 
						{
							// Stars with an index below tierNo are enabled. For example, tierNo 3
							// with five images enables indices 0 to 2 and disables 3 and 4.
							if (i < tierNo) {
								starImages [i].sprite = Resources.Load<Sprite> ("Images/NewCharacterSelectionUi/MyHeros/StarEnable");
							}
							else{
								starImages [i].sprite = Resources.Load<Sprite> ("Images/NewCharacterSelectionUi/MyHeros/StarDisable");
							}
							starImages [i].gameObject.SetActive (true);
							starImages [i].transform.parent.gameObject.SetActive (true);
						}
					}
				}
			}
		}
		if (bgLevelIcon != null) 
		{
			bgLevelIcon.GetComponent<Image>().sprite = Resources.Load<Sprite>(string.Concat("Images/Characters Gallary/levelbedge_", (int)characterData.characterType));
		}
		if (upgradePopUp != null && upgradePopUp.gameObject.activeSelf) {
			upgradePopUp.Init (characterData);
		}
    }

	/// <summary>
	/// Moves the stored current cell into previous, stores the new cell and returns the old current
	/// one. Calling with A and then with B returns B's predecessor, A, on the second call.
	/// </summary>
	public LiveEventCSCharacterCell setGetPreviousAvailableCharacter(LiveEventCSCharacterCell newCharacterCell)
	{
		previousAvailableCharacterCell = currentAvailableCharacterCell;

		currentAvailableCharacterCell = newCharacterCell;

		if (BgImage != null) {
			BgImage.SetActive (true);
		}

		return previousAvailableCharacterCell;
	}

	public void OnObjectUnDetected(bool isUndetected)
	{
	}

	/// <summary>
	/// Reuses the shared tutorial hand if there is one, or creates it otherwise. It then places the
	/// hand on the HUD canvas at the step's "x,y" position, which must be two integers, or
	/// int.Parse throws.
	/// </summary>
	void ShowHandTutorial()
	{
		GameObject tempHand = Globals.Instance.tutorialHandObject;
		if (tempHand == null) {
			tempHand = Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
		}

		tempHand.SetActive (true);
		Canvas canvasObject = GameObject.Find ("HudCanvas").GetComponent<Canvas> ();
		tempHand.transform.SetParent (canvasObject.transform, false);
		tempHand.transform.SetAsLastSibling ();
		TutorialStep tempStep = TutorialController.Instance.GetStep ();
		Vector2 position = new Vector2 (int.Parse (tempStep.position.Split(',')[0]), int.Parse(tempStep.position.Split(',')[1]));
		tempHand.transform.GetComponent<RectTransform> ().anchoredPosition = position;
		tempHand.transform.Find ("Parent").GetComponent<Animator> ().SetTrigger ("Moving");
	}

	/// <summary>
	/// Marks a dynamic tutorial named "CharacterDrag" as running. That key is not in InIt's
	/// exception list, so cells initialized afterwards start with dragging switched off.
	/// </summary>
	void ShowDragHandTutorial()
	{
		TutorialController.Instance.IsDynamicTutorialRunning = true;
		TutorialController.Instance.DynamicTutorialName = "CharacterDrag";
		GameObject tempHand = Globals.Instance.tutorialHandObject;
		if (tempHand == null) {
			tempHand = Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
		}
		tempHand.SetActive (true);
		Canvas canvasObject = GameObject.Find ("HudCanvas").GetComponent<Canvas> ();
		tempHand.transform.SetParent (canvasObject.transform, false);
		tempHand.transform.SetAsLastSibling ();
		var position = new Vector2 (-300f, 200f);
		tempHand.transform.GetComponent<RectTransform> ().anchoredPosition = position; 
		tempHand.transform.Find ("Parent").GetComponent<Animator> ().SetTrigger ("Moving");
	}

	/// <summary>
	/// Hands the drop target, the code, the data and this cell to the selection controller, then
	/// plays the item drop sound.
	/// </summary>
	void OnobjectDetected(GameObject detectedObject)
	{
		characterSelection.SetSelectedHero (detectedObject, CharacterCode, this.characterData, this);

		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Item_Drop_Effect);

	}

	void OnDestroy()
	{
		// The null check keeps the handler removal from throwing when the session database no
		// longer exists.
		if (SessionDb.DB != null) {
			SessionDb.DB.OnCharacterLevelUp -= OnLevelUpdate;
			SessionDb.DB.OnCharacterRankUp -= OnRankUpdate;
			SessionDb.DB.OnDiceClaimed -= OnDiceClaimed;
			SessionDb.DB.OnArtifactAssign -= OnArtifactAssign;
			SessionDb.DB.SetArtifact -= SetArtifactData;
		}
	}

	/// <summary>
	/// Raised for every character's level change. Only the matching character updates its text, and
	/// nothing happens unless both characterData and arrowObject are set.
	/// </summary>
	void OnLevelUpdate(string code, int count) {
		if (characterData != null && arrowObject != null) {

			if (characterData.id == code) {
				if (levelText != null) {
					levelText.text = count.ToString ();
					if (isCharacterSelectedCell) {
						characterSelection.calculateDifficultyPercentage ();
					}
				}
			}
			TierInfo tier = GameDb.DB.GetTierById (characterData.tier.Split ('-') [1]);
			int maxTokensForLevel = characterData.LevelTokenMaxCount;
			int availableTokens = SessionDb.DB.GetTokenCount (characterData.GetTokenID ());
			int maxLevelAllowed = Utility.GetCharacterLevel("o615", true);
			if (maxTokensForLevel > 0 && availableTokens >= maxTokensForLevel && characterData.level < (tier.levelsRequirements.Count + 1) && characterData.level< maxLevelAllowed) {					
				arrowObject.SetActive (false);
			} else {
				arrowObject.SetActive (false);
			}
		}
	}

	void OnRankUpdate(string code, int count) {
		// Only the cell whose character id matches the code updates its rank text.
		if (characterData != null && characterData.id == code) {
			if (rankText != null)
				rankText.text = count.ToString ();
			
		}
		if (characterData != null && rankUpgradeObject.activeSelf) {
			int availableTokens = SessionDb.DB.GetTokenCount (characterData.GetTokenID ());
			if (characterData.RankTokenMaxCount > 0 && availableTokens >= characterData.RankTokenMaxCount
				&& characterData.collectedCardCount >= characterData.RankCardMaxCount) {
				rankUpgradeObject.SetActive (false);
			} else {
				rankUpgradeObject.SetActive (false);
			}
		}
	}

	public void OnArtifactAssign(AbilitiesModel artifactInfo)
	{
	}

	/// <summary>
	/// When the claimed dice belong to this character, the whole cell is redrawn and a pending
	/// DiceClaim popup state is cleared.
	/// </summary>
	void OnDiceClaimed(string code) {
		if (!string.IsNullOrEmpty(CharacterCode) && characterData != null && CharacterCode.Equals(code)) {
			setUI ();
			if (upgradePopUp != null && upgradePopUp.popUpState == UpgradePopUp.CharacterCellPopUpState.DiceClaim) {
				upgradePopUp.popUpState = UpgradePopUp.CharacterCellPopUpState.None;
			}
		}
	}

	public void OnCharacterCellClick() {

		// A squad cell deselects its hero and clears characterData, so further taps on it pass
		// null to the controller. Either way, the battle button state is checked again afterwards.
		if (HeroSquadCell) {
			if (characterSelection != null) {
				characterSelection.OnHeroDeselection (characterData);
				characterData = null;
				characterSelection.CheckToEnableBattleButton ();
			}
		} 
		else {
			if (characterSelection != null) {
				characterSelection.OnHeroSelection (characterData);
				characterSelection.CheckToEnableBattleButton ();
			}
		}


	}
	public void OnClick()
	{
		
	}

	public void OnArtifactsClick()
	{
	}

	void SetArtifactData()
	{
	}


}
