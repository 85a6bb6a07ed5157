/*
 * Builds and maintains one character card in a gallery from a character definition plus the
 * player's session record for the same id. SetData does all the setup: lock state, type-based
 * sprites, stars from the tier code, the train and rank-up badges, icons, race visuals, the
 * tutorial hand, card counts and name styling. Start subscribes to the SessionDb level, rank and
 * tier events. The handlers re-check the badges and card counts using the fields SetData filled,
 * so SetData must have run before those events arrive. OnClick opens a detail screen instantiated
 * from a prefab, and OnDestroy removes the subscriptions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterItem : MonoBehaviour
{	
	public Image BG;
	public Image tierIcon;
	public Image raceTypeImage;
	public Image icon, cardIcon;
	public Image[] starImages;
	public Image StarBg;
	public Image RaceNameBg;

	public GameObject levelBGObject;
	public GameObject rankBGObject;
	public GameObject newObject;
	public GameObject upgradeObject;
	public GameObject rankUpgradeObject;
	public GameObject raceObject;
	public GameObject cardBgObject;
	public GameObject lockedObject;
	public GameObject borderObject;

	public Text levelText;
	public Text characterRaceTypeText;
	public Text rankText;
	public Material saturateMat;
	public Text earnCards;
	public Text totalCards;
	public Image heroIcon;

	[HideInInspector]
	public bool isNewCharacter;
	[HideInInspector]
	public CharacterInfo unlockedCharacterSessionData;

	public Text CharacterName;
	private RectTransform CharacterNameRect;

	private string _characterCode;
	/// <summary>
	/// Holds only the part of a tier string after its '-', such as "o1013" from "oc71-o1013".
	/// </summary>
	private string tireCode;
	private bool _isCustomCharacter;
	private int tokenCount;
	/// <summary>
	/// Set true when there is no session record or it is not unlocked; nothing in this class sets
	/// it back to false.
	/// </summary>
	private bool isCharacterLocked;

	private List<CharacterInfo.BaseCharacterType> _wizardTypes;
	private CharacterInfo _characterDict;
	private GameObject _touchObject;
	private CharacterGallery characterGallery;
	private TierInfo tierInfo;
	private SessionDb sessionDb;

	void Start() 
	{
		sessionDb = SessionDb.DB;
		sessionDb.OnCharacterLevelUp += OnLevelUpdate;
		sessionDb.OnCharacterRankUp += OnRankUpdate;
		sessionDb.OnCharacterTierUp += OnTierUpdate;
	}

	private void SetCardDetail()
	{
			totalCards.text = "/" + tierInfo.RankRequirements (unlockedCharacterSessionData.rank).cardCount.ToString ();			
			earnCards.text = unlockedCharacterSessionData.collectedCardCount.ToString ();
	}

	private void SetCardDetailAfterTierUpgrade()
	{
		if(unlockedCharacterSessionData != null)
		{
		string nextTier = GetNextTier (unlockedCharacterSessionData.tier.Split('-')[1]);
		TierInfo tireInformation = GameDb.DB.GetTierById(nextTier.Split('-')[1]);
			totalCards.text = "/" + tireInformation.tiersRequirements [0].cardCount.ToString ();			
			earnCards.text = unlockedCharacterSessionData.collectedCardCount.ToString ();
		}
	}

	private string GetNextTier(string tier)
	{
		string nextTier = tier;
		if (!string.IsNullOrEmpty (nextTier)) {
			switch (nextTier) {
			case "o1012":
				nextTier = "oc71-o1013";
				break;
			case "o1013":
				nextTier = "oc71-o1014";
				break;
			case "o1014":
				nextTier = "oc71-o1015";
				break;
			case "o1015":
				nextTier = "oc71-o2321";
				break;
			case "o2321":
				nextTier = "oc71-o2321";
				break;
			}
		}
		return nextTier;
	}


	public void SetData(CharacterInfo characterDict, List<CharacterInfo> unlockedCharacters, GameObject touchObject, bool isNewChar, CharacterGallery gallery)
	{
		characterGallery = gallery;
		_characterDict = characterDict;
		_touchObject = touchObject;
		isNewCharacter = isNewChar;
		// Copies the definition's types into a list so Contains can detect Custom_Hero.
		_wizardTypes = _characterDict.baseCharacterTypes.ToList ();
		_characterCode = _characterDict.id;
		if (_wizardTypes != null && _wizardTypes.Contains (CharacterInfo.BaseCharacterType.Custom_Hero)) 
		{
			_isCustomCharacter = true;
		}
		unlockedCharacterSessionData = unlockedCharacters.Find(entity => entity.id == _characterCode);
		if (unlockedCharacterSessionData == null || !unlockedCharacterSessionData.isUnlocked) 
		{
			isCharacterLocked = true;
		}
		// The sprite path ends in the integer value of characterType. A type whose value is 2
		// loads "card_2". Locked cards later swap this for the "_grey" variant.
		BG.sprite = Resources.Load<Sprite>("Images/Characters Gallary/card_" + ((int)_characterDict.characterType));
		levelBGObject.GetComponent<Image>().sprite =  Resources.Load<Sprite>("Images/Characters Gallary/levelbedge_" + ((int)_characterDict.characterType));
		// Cached token count, reused by the badge check here, the tutorial gate in OnClick,
		// ShowHand and OnLevelUpdate.
		tokenCount = SessionDb.DB.GetTokenCount(_characterDict.GetTokenID());
		CharacterInfo characterInfo = SessionDb.DB.GetCharacterById (characterDict.id); 
		// The session record's tier wins. The definition's tier is used only when there is no
		// session record, so a record with an empty tier leaves tireCode null and skips the star
		// and badge block.
		if (characterInfo != null) {
			if(!string.IsNullOrEmpty(characterInfo.tier))
			{
				tireCode = characterInfo.tier.Split ('-') [1];
			}
		} else if (!string.IsNullOrEmpty (characterDict.tier)) {
			tireCode = characterDict.tier.Split ('-') [1];
		}
		if (!string.IsNullOrEmpty (tireCode)) {
			int star = 0;
			// o1012 to o2321 give one to five stars. Any other code leaves star at 0 and shows
			// none. starImages needs at least five entries for the top case.
			switch (tireCode) {
			case "o1012":
				star = 1;

				break;
			case "o1013":
				star = 2;

				break;
			case "o1014":
				star = 3;

				break;
			case "o1015":
				star = 4;

				break;
			case "o2321":
				star = 5;

				break;
			}
			if (star > 0) {
				for (int i = 0; i < star; i++) {
					starImages [i].gameObject.SetActive (true);
				}	
			}
			if (unlockedCharacterSessionData != null) {
				// A negative LevelTokenMaxCount skips the train badge entirely.
				if (unlockedCharacterSessionData.LevelTokenMaxCount < 0) {
				} else {
					tierInfo = GameDb.DB.GetTierById (unlockedCharacterSessionData.tier.Split ('-') [1]);
					// Three conditions must all hold for the badge. Tokens must reach
					// LevelTokenMaxCount, Level must be below the tier's number of level
					// requirements, and Level must be below what Utility reports for "o615". When
					// the badge is shown, the gallery's train counter goes up by one for this
					// card.
					int currentCharacterLevel = Utility.GetCharacterLevel("o615",true);
					if (tokenCount >= unlockedCharacterSessionData.LevelTokenMaxCount 
						&& unlockedCharacterSessionData.Level < tierInfo.levelsRequirements.Count
						&& unlockedCharacterSessionData.Level < currentCharacterLevel) {

						upgradeObject.SetActive (true);
						characterGallery.RefreshTrainCounter (unlockedCharacterSessionData.characterType, 1, gameObject);
						levelBGObject.SetActive (true);

					}
				}
				// Runs for every card with a session record and a tier code, whatever the
				// train-badge outcome.
				checkRankUp();
			}
		}
		if (isCharacterLocked) 
		{
			levelBGObject.SetActive (false);
			rankBGObject.SetActive (false);
			cardBgObject.SetActive (false);
			lockedObject.SetActive (true);
			borderObject.SetActive (false);
			icon.material = saturateMat;
			BG.sprite = Resources.Load<Sprite>("Images/Characters Gallary/card_" + ((int)_characterDict.characterType)+"_grey");
		} 
		else {
			levelText.text = Utility.GetCharacterLevel(_characterCode,false).ToString();
			rankText.text = Utility.GetCharacterRank(_characterCode).ToString();
			// Unlocked cards move to the front of their parent, in the order SetData is called
			// across cards.
			transform.SetAsFirstSibling ();
		}

		if (_isCustomCharacter) {
			// Custom hero cards are also moved to the front, even when locked.
			transform.SetAsFirstSibling ();
		}
		string imageString = string.Empty;

			imageString = _characterCode + "_10";

		// The main icon uses the code plus "_10" under Images/UI/Icons, and the hero icon uses
		// "_1" under UI/Icons. If the main icon is missing, both images are hidden even when the
		// hero sprite exists.
		Sprite obj = Utility.GetImageFromPath("Images/UI/Icons/" + imageString);
		Sprite heroImage = Utility.GetImageFromPath("UI/Icons/" + _characterCode + "_1");
		if (obj != null) {
			icon.sprite = obj;
			heroIcon.sprite = heroImage;
		} else {
			icon.gameObject.SetActive(false);
			heroIcon.gameObject.SetActive(false);
		}
		icon.SetNativeSize();
		if (isNewChar) 
		{
			newObject.SetActive(true);
		}
		setRaceUI ();
		ShowHand ();

		// The tier must be present and contain a '-' before its code part is read; the session
		// record itself is checked for null first.
		if(unlockedCharacterSessionData != null && !string.IsNullOrEmpty(unlockedCharacterSessionData.tier) && unlockedCharacterSessionData.tier.Contains("-") && !string.IsNullOrEmpty(unlockedCharacterSessionData.tier.Split('-')[1]) && unlockedCharacterSessionData.Level > 0)
		{
			// Requires Level above 0. The card then shows the next tier's first requirement
			// through SetCardDetailAfterTierUpgrade.
			tierInfo = GameDb.DB.GetTierById (unlockedCharacterSessionData.tier.Split ('-') [1]);
			if(tierInfo != null)
			{
				SetCardDetailAfterTierUpgrade();
			}
		}

		if(unlockedCharacterSessionData == null)
		{
			CharacterInfo lockedCharacter = SessionDb.DB.GetLockedCharacterById(characterDict.id);
			if(lockedCharacter != null && lockedCharacter.collectedCardCount > 0)
			{
				cardBgObject.SetActive(true);
				earnCards.text = lockedCharacter.collectedCardCount.ToString();
				earnCards.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-71f, -55f);
				totalCards.gameObject.SetActive(false);
			}
		}

		if (CharacterName != null && _characterDict != null) {

			if (isCharacterLocked) 
			{
				CharacterNameRect = CharacterName.gameObject.GetComponent<RectTransform> ();
				CharacterNameRect.sizeDelta = new Vector2 (820f, 210f);
			}
			if (Utility.GetFont () != null) {
				CharacterName.font = Utility.GetFont ();
			}
			// Line spacing is 0.7 for ru and tr, 1.0 for ko and ja, and 0.6 otherwise. The maximum
			// best-fit size is 170 for ja and 200 otherwise.
			if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
				CharacterName.lineSpacing = 0.7f;
			} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko" || LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
				CharacterName.lineSpacing = 1.0f;
			} else if (LocalizationManager.Instance.GetCurrentLanguage () == "tr") {
				CharacterName.lineSpacing = 0.7f;
			} else {
				CharacterName.lineSpacing = 0.6f;
			}
			if (LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
				CharacterName.resizeTextMaxSize = 170;
			} else {
				CharacterName.resizeTextMaxSize = 200;
			}
			CharacterName.text = _characterDict.name;
		}
		
	}

	//if the character is unlocked and selected by the user to show details
	public void OnClick()
	{	
		// Clicks on locked cards are ignored. Past this check the session record is non-null,
		// because a card counts as unlocked only when a record was found.
		if (!isCharacterLocked) 
		{	
			// During a dynamic tutorial, only cards whose tokens reach LevelTokenMaxCount respond
			// to a click.
			if(TutorialController.Instance.IsDynamicTutorialRunning && tokenCount < unlockedCharacterSessionData.LevelTokenMaxCount)
			{
				return;
			}
			WizardController.CharacterType wizType = _characterDict.characterType;
			// The unseen reward is keyed by "oc24", the character code and the integer value of
			// its type.
			UnseenRewardSession.Instance.RemoveUnseenReward ("oc24", _characterCode, ((int)wizType).ToString());
			if(isNewCharacter)
			{
				isNewCharacter = false;
				// The new flag is cleared before the gallery is asked to refresh its counters.
				characterGallery.RefreshCounters();
			}
			// Activated here and deactivated again at the end of ShowCharcterInfo.
			_touchObject.SetActive(true);
			ShowCharcterInfo();
			newObject.SetActive (false);
			GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
		}
	}

	//Calls the screen to show characters and its info.
	private void ShowCharcterInfo()
	{	
		TutorialController tutorialControllerInstance = TutorialController.Instance;
		string tutorialName = tutorialControllerInstance.DynamicTutorialName;
		// The code is stored on the navigation controller before the detail prefab is
		// instantiated.
		UIManager.Instance.NavigationControllerInstance.CharacterInfoCode = _characterCode;

		GameObject eachCharacterInformation = Instantiate (Resources.Load ("Prefabs/UI/Characters/CharacterInfoNew")) as GameObject;
		// The tutorial name picks the detail screen's tutorial mode. Only CharacterUpgrade also
		// fires the "Tap_On_Hero_Card" event, where Current_Battle is the number of finished
		// levels in episode 0 plus one.
		if (tutorialName == "CharacterUpgrade") {
			eachCharacterInformation.GetComponent<CharacterInformationNew>().SetTutorialType(CharacterInfoTutorialType.LevelUp,false);

			Dictionary<string, object>parameters = new Dictionary<string, object>();
			parameters.Add("Battle_Code",!string.IsNullOrEmpty(RewardsHandler.Instance.episodeCode) ? RewardsHandler.Instance.episodeCode : string.Empty );
			parameters.Add("Current_Episode",1);
			parameters.Add("Current_Battle",SessionDb.DB.GetFinishedLevelsInEpisode(0) + 1);
			parameters.Add("Current_Coins",SessionDb.DB.currency.Get(CurrencyType.Coins));
			parameters.Add("Panel_Name","MainScreen");
			AnalyticsManager.FireAnalyticsEvent("Tap_On_Hero_Card", parameters);
        }
        else if (tutorialName == "CharacterRankUp") {
            eachCharacterInformation.GetComponent<CharacterInformationNew>().SetTutorialType(CharacterInfoTutorialType.RankUp, false);
        } else if (tutorialName == "Artifacts") {
			eachCharacterInformation.GetComponent<CharacterInformationNew>().SetTutorialType(CharacterInfoTutorialType.Artifact,false);
        }
		// Parented under the HUD without keeping world position, then scaled to one and moved to z
		// -0.5. It is anchored at (0, -80) and made the last sibling so it draws above the other
		// HUD children.
		eachCharacterInformation.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
		eachCharacterInformation.transform.localScale = Vector3.one;
        eachCharacterInformation.transform.localPosition = new Vector3(0,0,-0.5f);
        eachCharacterInformation.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0,-80);	
        eachCharacterInformation.transform.SetAsLastSibling();
		
		_touchObject.SetActive(false);

		// Any hand tagged TutorialHand is destroyed, and isHandCreated is reset so ShowHand on
		// some card can create one again.
		if (GameObject.FindGameObjectWithTag("TutorialHand") != null) 
		{
			Destroy(GameObject.FindGameObjectWithTag("TutorialHand"));
			TutorialController.Instance.isHandCreated = false;
		}
		eachCharacterInformation.GetComponent<CharacterInformationNew>().AddAnalytics("Character_Info_Screen_Open");
		UIManager.Instance.EnableCurrentScreen(false);
	}

	private void OnLevelUpdate(string code, int count)
	{
		List<CharacterInfo> unlockedChar = SessionDb.DB.GetAllCharacters().ToList();
		CharacterInfo charInfo = System.Array.Find(unlockedChar.ToArray(), t => t.id == code);
		if(unlockedCharacterSessionData != null && charInfo.characterType == unlockedCharacterSessionData.characterType)
		{
			tokenCount = SessionDb.DB.GetTokenCount(_characterDict.GetTokenID());
			int characterLevel = Utility.GetCustomCharacterLevel();
			if (tokenCount < unlockedCharacterSessionData.LevelTokenMaxCount || unlockedCharacterSessionData.Level >= characterLevel)
			{
				upgradeObject.SetActive (false);
				characterGallery.RefreshTrainCounter (_characterDict.characterType, -1, gameObject);

			}
			if (_characterDict.id == code && levelText != null)
			{
				levelText.text = count.ToString();
				if (unlockedCharacterSessionData.LevelTokenMaxCount < 0)
				{
					upgradeObject.SetActive(false);
					characterGallery.RefreshTrainCounter(_characterDict.characterType, -1, gameObject);
				}
			}
			SetCardDetailAfterTierUpgrade ();
		}
	}

	private void OnRankUpdate(string code, int count)
	{
		if(unlockedCharacterSessionData != null)
		{
			if (_characterDict.id == code && rankText != null)
			{
				rankText.text = count.ToString();
			}

			if (rankUpgradeObject.activeSelf)
			{
				tokenCount = SessionDb.DB.GetTokenCount(_characterDict.GetTokenID());
				if (unlockedCharacterSessionData.RankCardMaxCount < 0
					|| unlockedCharacterSessionData.collectedCardCount < unlockedCharacterSessionData.RankCardMaxCount)
				{
					rankUpgradeObject.SetActive(false);
					characterGallery.RemoveRankupDectionary(gameObject);
				}
			}
			SetCardDetailAfterTierUpgrade ();
		}
	}

	private void OnTierUpdate(string code, string tier)
	{
		SetCardDetailAfterTierUpgrade ();
	}

	private void checkRankUp()
	{
		tierInfo = GameDb.DB.GetTierById(unlockedCharacterSessionData.tier.Split('-')[1]);
		int count  = unlockedCharacterSessionData.RankTokenMaxCount ;
		if (unlockedCharacterSessionData.collectedCardCount >= unlockedCharacterSessionData.RankCardMaxCount &&
			unlockedCharacterSessionData.Rank < unlockedCharacterSessionData.maxrank)
		{
			rankUpgradeObject.SetActive(true);
		}
	}

	void OnDestroy()
	{
		if(sessionDb != null)
		{
			sessionDb.OnCharacterLevelUp -= OnLevelUpdate;
			sessionDb.OnCharacterRankUp -= OnRankUpdate;
			sessionDb.OnCharacterTierUp -= OnTierUpdate;
		}
	}

	private void ShowHand()
	{
		if (TutorialController.Instance.IsDynamicTutorialRunning && unlockedCharacterSessionData != null && unlockedCharacterSessionData.isUnlocked
			&& tokenCount >= unlockedCharacterSessionData.LevelTokenMaxCount && unlockedCharacterSessionData.LevelTokenMaxCount > -1 && !TutorialController.Instance.isHandCreated)
		{
			TutorialController.Instance.isHandCreated = true;
			GameObject handObj = Globals.Instance.tutorialHandObject;
			if(handObj == null) handObj = Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
			handObj.SetActive(true);
			handObj.transform.SetParent(gameObject.transform, false);
			handObj.transform.SetAsLastSibling();
			handObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
			handObj.transform.Find("Parent").GetComponent <Animator> ().SetTrigger ("Tap");
		}
		//Also show hand for rank up
		if (TutorialController.Instance.IsDynamicTutorialRunning && unlockedCharacterSessionData != null && unlockedCharacterSessionData.isUnlocked 
			 && !TutorialController.Instance.isHandCreated && TutorialController.Instance.DynamicTutorialName == "CharacterRankUp")
		{
			int tokenCount = SessionDb.DB.GetTokenCount(unlockedCharacterSessionData.GetTokenID());
			TierInfo tierInfo = GameDb.DB.GetTierById(unlockedCharacterSessionData.tier.Split('-')[1]);
			// Guards RankRequirements(rank). With four rank requirements, rank must be at most 4,
			// which also satisfies rank < rankLevelMax (5).
			if (unlockedCharacterSessionData.rank <= tierInfo.ranksRequirements.Count)
			{
				int count = tierInfo.RankRequirements(unlockedCharacterSessionData.rank).tokenCount;
				int rankLevelMax = tierInfo.ranksRequirements.Count + 1;
				if (tokenCount >= count &&
					unlockedCharacterSessionData.collectedCardCount >= tierInfo.RankRequirements(unlockedCharacterSessionData.rank).cardCount && 
				unlockedCharacterSessionData.rank < rankLevelMax)
				{
					TutorialController.Instance.isHandCreated = true;
					GameObject handObj = Globals.Instance.tutorialHandObject;
					if (handObj == null) handObj = Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
					handObj.SetActive(true);
					handObj.transform.SetParent(gameObject.transform, false);
					handObj.transform.SetAsLastSibling();
					handObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
					handObj.transform.Find("Parent").GetComponent <Animator> ().SetTrigger ("Tap");
				}
			}
		}
	}

	private void setRaceUI() {
		// Each listed characterType sets a localised label and two asset names. Any other type
		// leaves both names empty, so the two loads below use only the folder path.
		string raceIcon = string.Empty;
		string cardImage = string.Empty;

		if (Utility.GetFont () != null) {
			characterRaceTypeText.font = Utility.GetFont ();
		}
			switch (_characterDict.characterType) {
			case(WizardController.CharacterType.Dark):
				{
					characterRaceTypeText.text = LocalizationManager.Instance.GetText ("dark");

					raceIcon = "o466_10";
                    cardImage = "o466_1";
                }
				break;
			case(WizardController.CharacterType.Fire):
				{
					characterRaceTypeText.text = LocalizationManager.Instance.GetText ("fire");
					raceIcon = "o821_10";
                    cardImage = "o821_1";
                }
				break;
			case(WizardController.CharacterType.Magic):
				{
					characterRaceTypeText.text = LocalizationManager.Instance.GetText ("magic");
					raceIcon = "o465_10";
                    cardImage = "o465_1";
                }
				break;
			case(WizardController.CharacterType.Might):
				{
					characterRaceTypeText.text = LocalizationManager.Instance.GetText ("might");
					raceIcon = "o464_10";
                    cardImage = "o464_1";
                }
				break;
			case(WizardController.CharacterType.Science):
				{
					characterRaceTypeText.text = LocalizationManager.Instance.GetText ("science");
					raceIcon = "o467_10";
                    cardImage = "o467_1";
                }
				break;
			}
        raceTypeImage.sprite = Resources.Load<Sprite>("Images/UI/" + raceIcon );
        cardIcon.sprite = Resources.Load<Sprite>("Images/UI/Cards/" +  cardImage);

        // Both backgrounds are indexed by the integer value of characterType, like the card
        // background in SetData.
        RaceNameBg.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/CharacterGallery/RaceBg_" + ((int)_characterDict.characterType));
		StarBg.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/CharacterGallery/StarBg_" + ((int)_characterDict.characterType));
	}


	bool IsCurrentCharacter(CharacterInfo entity)
	{
		return entity.id == _characterCode;
	}
}
