/*
 * Runs a character-unlock card. SetData fills it from a CharacterInfo, remembers which reward
 * panel opened it and fires "Start". ShowUnlockAnimation zooms and decides whether the share and
 * collect buttons appear, and EndAnimation or CollectAction hands tapping back to the stored
 * panel. The dice panel takes precedence: the battle panel is kept only when no dice panel is
 * given.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class CharacterUnlockAnimation : MonoBehaviour
{
	public Image BG;
	public Image lockBG;
	public Image lockIcon;
	public Image tierIcon;
	public Image tierIconBW;
	public GameObject lockObject;
	public GameObject levelBG;
	public Text levelText;
	public Text lockedText;
	public Image icon;
	public Image levelIcon;
	public Text topText;
	public Text bottomText;
	public Text unlockText;
	public Image raceIconBw;
	public Image raceIcon;

	/// <summary>
	/// Set by setRaceUI, which must run before SetData copies this sprite into the race icons.
	/// </summary>
	Sprite raceTypeImage;

	private string characterName;
	public GameObject Collect;
	public GameObject Share;
	public Mask mask;
	private DiceRewardsPanel _dicePanel;
	private BattleRewards _battleReward;
	/// <summary>
	/// Setting material to null returns these images to the default UI material; the locked label
	/// is cleared too.
	/// </summary>
	public void UnlockCharacter ()
	{
		lockIcon.material = null;
		lockBG.material = null;
		tierIconBW.material = null;
		raceIconBw.material = null;
		lockedText.text = string.Empty;
	}
	/// <summary>
	/// Maps four tier codes to names; any other code returns an empty string.
	/// </summary>
	private string GetCharacterTierName(string tierCode)
	{
		string name = string.Empty;
		switch(tierCode)
		{
		case "o1012":
			name = "common";
			break;
		case "o1013":
			name = "rare";
			break;
		case "o1014":
			name = "epic";
			break;
		case "o1015":
			name = "legendary";
			break;
		}
		return name;
	}

	public void ShowCharacterInfo()
	{
		TutorialController.Instance.RemoveUIHand ();
		Utility.RemoveTutorialDialogue ();
	}


	public void SetData(CharacterInfo characterInfo,DiceRewardsPanel dicerewardPanel,BattleRewards battleRewardPanel)
	{
		if(Utility.GetFont()!=null)
		{
			topText.font=Utility.GetFont();
		}
		// Russian gets a smaller maximum size and tighter spacing, Korean and Japanese a larger
		// maximum; other languages keep their inspector values.
		if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") 
		{
			topText.resizeTextMaxSize = 75;
			topText.lineSpacing = 0.7f;
		} 
		else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko") 
		{
			topText.resizeTextMaxSize = 100;
		}
		else if (LocalizationManager.Instance.GetCurrentLanguage () == "ja") 
		{
			topText.resizeTextMaxSize = 100;
		}
			

		if (dicerewardPanel != null) {
			_dicePanel = dicerewardPanel;
		} 
		else if(battleRewardPanel != null)
		{
			_battleReward = battleRewardPanel;
		}
		GetComponent <Animator>().SetTrigger("Start");
		UIManager.Instance.NavigationControllerInstance.CharacterInfoCode = characterInfo.id;
		characterName = characterInfo.name;
		// isLocked is true here and nothing below changes it, so the first branch of each isLocked
		// check runs.
		bool isLocked = true;

		BG.sprite = Resources.Load<Sprite>("Images/Characters Gallary/card_" + (int)characterInfo.characterType);

		// Takes the segment after the first '-', so the tier string must contain one or indexing
		// throws.
		string tierInfo=	characterInfo.tier.Split(new char[1]{'-'})[1];

		// Runs before the tier block so raceTypeImage is ready to assign.
		setRaceUI(characterInfo);

		if(topText != null)
		{
			topText.text = characterInfo.name;
		}
		if(bottomText != null)
		{
			bottomText.text = string.Empty;
		}
		if (!string.IsNullOrEmpty (tierInfo)) {
			tierIcon.sprite = Resources.Load<Sprite> ("Images/Characters Gallary/" + (tierInfo) + "_1");
			tierIcon.SetNativeSize ();
			raceIcon.sprite = raceTypeImage; 
		}

		if (tierIcon.sprite == null) {
			tierIconBW.gameObject.SetActive (false);
			tierIcon.gameObject.SetActive (false);
			raceIconBw.gameObject.SetActive (false);
			raceIcon.gameObject.SetActive (false);
		}

		// Copies the colour sprites into the black-and-white images and hides the colour ones;
		// ShowUnlockAnimation later shows raceIcon again.
		if (isLocked) {
			levelBG.SetActive (false);
			tierIconBW.sprite = tierIcon.sprite;
			raceIconBw.sprite = raceTypeImage;
			tierIcon.SetNativeSize ();
			raceIcon.gameObject.SetActive (false);
			tierIcon.gameObject.SetActive (false);
		}
		else
		{
			unlockText.text = string.Empty;
			lockObject.SetActive (false);
			raceIcon.gameObject.SetActive (true);
			levelIcon.sprite = Resources.Load<Sprite> ("Images/Characters Gallary/levelbedge_" + (int)characterInfo.characterType);
		}
		levelText.text = Utility.GetCharacterLevel(characterInfo.id,false).ToString();

		string iconName = string.Empty;
		iconName = characterInfo.id + "_10";
		
		// A missing portrait hides the icon and falls back to background card_1; lockIcon still
		// receives sp even when it is null.
		Sprite sp = Utility.GetImageFromPath ("Images/UI/Icons/" + iconName);
		if (sp != null) {
			icon.sprite = sp;
		} 
		else
		{
			icon.gameObject.SetActive (false);
			BG.sprite = Resources.Load<Sprite> ("Images/Characters Gallary/card_" + 1);
		}
		
		if(isLocked) {
			lockIcon.sprite = sp;
			lockIcon.SetNativeSize();
			lockBG.sprite = BG.sprite;
		}
	
		icon.SetNativeSize();
		CheckCharacterInfoTutorial();
	}

	private void setRaceUI(CharacterInfo _info) {
		string iconName = string.Empty;
		switch (_info.characterType) {
		case WizardController.CharacterType.Dark:
			iconName = "o466_10";
			break;
		case WizardController.CharacterType.Fire:
			iconName = "o821_10";
			break;
		case WizardController.CharacterType.Magic:
			iconName = "o465_10";
			break;
		case WizardController.CharacterType.Might:
			iconName = "o464_10";
			break;
		case WizardController.CharacterType.Science:
			iconName = "o467_10";
			break;
		}
		raceTypeImage = Utility.GetImageFromPath ("Images/UI/" + iconName);
	}
	/// <summary>
	/// Re-enables the stored panel's tap, turns the mask on, hides Collect and Share, then fires
	/// "Back" before "End".
	/// </summary>
	public void EndAnimation()
	{
		if (_dicePanel != null) {
			_dicePanel.tapAnyWhereButton.interactable = true;
		} else if(_battleReward != null)
		{
			_battleReward.tapButton.interactable = true;
		}
		mask.enabled = true;
		Collect.SetActive (false);
		Share.SetActive (false);
		GetComponent <Animator> ().SetTrigger ("Back");
		GetComponent<Animator> ().SetTrigger ("End");
	}



	public void PlayCollectorPopAnimation()
	{
		if (GameObject.FindWithTag ("RewardsBottom") != null) {
			GameObject.FindWithTag ("RewardsBottom").GetComponent<RewardsBottom> ().PopRewardBottomHUD ();
		}
	}

	/// <summary>
	/// Sharing appears only when the player is not under age and Facebook is enabled. In that case
	/// Share and Collect show, the mask is off and the panel's tap is blocked, so CollectAction has
	/// to forward the tap; otherwise the mask stays on and the panel's tap works.
	/// </summary>
	public void ShowUnlockAnimation()
	{
		if(GetComponentInChildren<Button>() != null)
		GetComponentInChildren<Button>().interactable = false;
		GetComponent <Animator>().SetTrigger("Zoom");
		unlockText.text=string.Empty;
		raceIcon.gameObject.SetActive(true);
		bool shareav = false;
		if (!SessionDb.DB.underAge && Utility.IsFBEnable ()) {
			shareav = true;
		}
			Share.gameObject.SetActive (shareav);
			Collect.SetActive (shareav);
			mask.enabled = !shareav;
			if (_dicePanel != null) {
				_dicePanel.tapAnyWhereButton.interactable = !shareav;
			} else if(_battleReward != null)
			{
				_battleReward.tapButton.interactable = !shareav;
			}
	}
	/// <summary>
	/// Posts a feed share naming the character, then logs the episode code, the finished levels in
	/// the previous episode index plus one, the level Utility reports for the fixed id, and the
	/// name.
	/// </summary>
	public void FBShareButton()
	{
		int characterLevel=Utility.GetCharacterLevel("o615",true);
		FacebookManager.Instance.ShareFeedOnFacebook("CharacterUpgrade", "I have unlocked "+ characterName + " in Adventure Time Champions and Challengers!");

		Dictionary<string,object> param = new Dictionary<string,object> ();
		param.Add("currentEpisode",SessionDb.DB.GetCurrentEpisodeCode());
		param.Add ("currentEpisodeIndex", SessionDb.DB.GetFinishedLevelsInEpisode (SessionDb.DB.GetCurrentEpisodeIndex () - 1) + 1);
		param.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
		param.Add("characterName",characterName);
		AnalyticsManager.FireAnalyticsEvent("Facebook_Share", param);
	}
	public void CollectAction()
	{
		if (_dicePanel != null) {
			_dicePanel.OnTapAction();
		} else if(_battleReward != null)
		{
			_battleReward.TapAction();
		}
	}

	/// <summary>
	/// The hand shows only at tutorial step 4 while the dice tutorial is unfinished; as the last
	/// sibling it draws above its siblings.
	/// </summary>
	void CheckCharacterInfoTutorial()
	{
		var tutorialController=TutorialController.Instance;
		int	_robotTutorialCompletedLevel=tutorialController.GetTutorialCurrentStep();
		if (   _robotTutorialCompletedLevel==4 &&  !tutorialController.sessionInfo.IsDiceTutorialCompleted) {
			GameObject uiHand = tutorialController.ShowUIHand (new Vector2 (525.6f, -238.6f), HandAnimatorTrigger.Tap, false, false);
			uiHand.transform.SetAsLastSibling();
		}
	}

}
