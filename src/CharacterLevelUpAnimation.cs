/*
 * Drives a character level-up panel. SetData must run first: it stores the character, tier data,
 * token counts and completion callback, and fills the icon, level, stat, token and XP widgets. The
 * other public methods take no arguments and re-read that stored state, so calling them after the
 * character's level or tier changes refreshes the labels, tweens the bars or plays sounds.
 * AnimationOver invokes the stored callback and then destroys the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class CharacterLevelUpAnimation : MonoBehaviour
{
	public Image characterIcon;
	public Text characterLevelText1;
	public Text characterLevelText2;
	public Text healthText;
	public Text healthIncreaseText;
	public Text attackText;
	public Text attackIncreaseText;
	public Text criticalText;
	public Text criticalIncreaseText;
	public Image criticalIcon;
	public Image tokenImage;
	public Image CurrencyImage;
	public Text tokenCountText;
	public Text totalTokenCount;
	public GameObject[] xpObjects;
	public GameObject xpParent;
	public AudioClip LevelUpXpClip;
	public Text currentLevel;
	public Text maxLevel;
	public CharacterInformationNew characterInfoNew;
	public Text remainingCoine;
	public RectTransform flashBar;
	public RectTransform bar;

	private AudioSource audioSource;
	private CharacterInfo _info;
	private TierInfo tierInfo;
	private int _nextMaxTokenCount;
	private Action OnAnimationComplete;

	private int levelToken;
	private int maxLeveltoken;
	private int coins;
	private int healthCount;
	private int attackCount;
	private int criticalCount;

	public void SetData(int levelUpXp, CharacterInformationNew newInfo, CharacterInfo info,int levelUpTockens,int nextMaxTokeCount,int coin,string LevelUpCurrency = null, Action OnAnimationComplete= null)
	{
		
		this.OnAnimationComplete = OnAnimationComplete;
		_info = info;
		characterInfoNew = newInfo;

		levelToken= levelUpTockens;
		maxLeveltoken = nextMaxTokeCount;

		_nextMaxTokenCount = nextMaxTokeCount;
		// The tier string is split on '-' and its second segment finds the tier, so it needs at
		// least one '-'; maxLevel shows that tier's count of level requirements.
		tierInfo = GameDb.DB.GetTierById (characterInfoNew.characterSKInfo.tier.Split(new char[1]{'-'})[1]);
		characterIcon.sprite =  Utility.GetImageFromPath("Images/UI/Icons/"+_info.id+"_10");
		characterIcon.SetNativeSize ();
		string _criticalIconName = string.Empty;
		// Only the five listed types pick a critical icon; any other type leaves the name empty
		// and loads from the bare "Images/UI/" path.
		switch (_info.characterType) {
		case WizardController.CharacterType.Dark:
			_criticalIconName = "o466_10";
			break;
		case WizardController.CharacterType.Fire:
			_criticalIconName = "o821_10";
			break;
		case WizardController.CharacterType.Magic:
			_criticalIconName = "o465_10";
			break;
		case WizardController.CharacterType.Might:
			_criticalIconName = "o464_10";
			break;
		case WizardController.CharacterType.Science:
			_criticalIconName = "o467_10";
			break;
		}
		remainingCoine.text = coin.ToString ();
		criticalIcon.sprite = Resources.Load<Sprite> ("Images/UI/" + _criticalIconName);
		tokenImage.sprite = Utility.GetIconsImage(_info.GetTokenID()+"_1");
		// With no currency given, concatenating null leaves the path as just "_1".
		CurrencyImage.sprite = Utility.GetIconsImage(LevelUpCurrency + "_1");
		characterLevelText1.text = _info.Level.ToString();
		characterLevelText2.text = _info.Level.ToString();
		int backEndNoOfTokens = (int)SessionDb.DB.totalTokens;
		tokenCountText.text = levelToken.ToString() + "/";
		totalTokenCount.text = maxLeveltoken.ToString();
		healthCount = _info.HealthForLevel(_info.Level);
		attackCount = _info.DamageForLevel(_info.Level);
		criticalCount = _info.CriticalPercentageForLevel(_info.Level);
		healthText.text = healthCount.ToString();
		attackText.text = attackCount.ToString();
		criticalText.text = criticalCount.ToString() + "%";
		currentLevel.text = info.Level + "/";
		maxLevel.text = tierInfo.levelsRequirements.Count.ToString();


		audioSource =GetComponent<AudioSource> ();
		ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip, false);
		// Zero XP hides the whole row. Otherwise every pip is hidden and then the first min(pips,
		// levelUpXp) are shown, e.g. five pips with 3 show pips 0 to 2, and with 8 they show all
		// five; a negative value shows none but leaves the row visible.
		if (levelUpXp == 0) {
			xpParent.SetActive (false);
		} else {
			for (int i = 0; i < xpObjects.Length; i++) {
				xpObjects [i].SetActive (false);
			}
			int Len = Mathf.Min (xpObjects.Length , levelUpXp);
			for (int i = 0; i < Len ; i++) {			
				xpObjects [i].SetActive (true);
			}
		}
	}

	

	public void ChangeLevel()
	{
		characterLevelText1.text = _info.Level.ToString();
		characterLevelText2.text = _info.Level.ToString();
		currentLevel.text = _info.Level + "/";
		maxLevel.text = tierInfo.levelsRequirements.Count.ToString();
	}

	/// <summary>
	/// Reads the segment after the first '-'; the five listed codes give 1 to 5 stars and any other
	/// code keeps 1.
	/// </summary>
	private int GetCharacterTierValue(string tier)
	{
		string[] data=tier.Split(new char[1]{'-'});
		string id = data[1];
		int starValue = 1;
		switch (id)
		{
		case "o1012":
			starValue = 1;
			break;
		case "o1013":
			starValue = 2;
			break;
		case "o1014":
			starValue = 3;
			break;
		case "o1015":
			starValue = 4;
			break;
		case "o2321":
			starValue = 5;
			break;
		}
		return starValue;
	}

	public void BarProgress()
	{
		StartCoroutine(SetProgress(_info.Level,_info.characterSlots.Length,bar));

	}

	public void FlashBarProgress()
	{
		StartCoroutine(SetProgress(_info.Level,_info.characterSlots.Length,flashBar));

	}
	/// <summary>
	/// Fills by level over slot count, capped at 1: x runs from minus the bar's current
	/// anchored-position length toward zero, e.g. level 3 of 6 with length 400 gives 0.5 and x
	/// -200, tweened locally over half a second.
	/// </summary>
	IEnumerator SetProgress(int count,int totalCount,RectTransform progress)
	{
		yield return new WaitForSeconds(0f);
		float perc = (float)count/(float)totalCount;
		if (perc > 1) {
			perc = 1;
		}
		float x = -progress.anchoredPosition.magnitude + progress.anchoredPosition.magnitude * perc;
		iTween.MoveTo (progress.gameObject,iTween.Hash("time" , 0.5f , "islocal" , true , "x" , x , "easetype" , iTween.EaseType.linear));
		yield return new WaitForSeconds(1.2f);
	}

	public void ChangeStats()
	{
		healthCount = _info.HealthForLevel(_info.Level);
		attackCount = _info.DamageForLevel(_info.Level);
		criticalCount = _info.CriticalPercentageForLevel(_info.Level);
		healthText.text = healthCount.ToString();
		attackText.text = attackCount.ToString();
		criticalText.text = criticalCount.ToString() + "%";

		// When the tier differs from the base tier, the increase labels show level times the gap
		// between the two tiers' modifiers plus the current stat, e.g. level 5 with modifiers 10
		// and 6 gives 50 - 30 + HealthForLevel(5); with no base-tier match they keep their old
		// text.
		if(_info.baseTier!=_info.tier)
		{
		int starValue=GetCharacterTierValue(_info.tier);
		int baseStarValue=GetCharacterTierValue(_info.baseTier);
			if(_info.tierStats!=null	&& _info.tierStats.Count>0)
			{
			TierStats[] arr=_info.tierStats.ToArray();
			TierStats tiercurr=Array.Find(arr,(TierStats obj)=>{return obj.tierInfoStats.stars==starValue;});
				TierStats tierBase=Array.Find(arr,(TierStats obj)=>{return obj.tierInfoStats.stars==baseStarValue;});
			
				if(tierBase!=null)
				{
				float currentLevel=_info.level;
				//Resetting Level Up Panel Stats Details For Star Up Gradation.
				healthIncreaseText.text=(int)((currentLevel*tiercurr.tierInfoStats.healthModifierValue)-(currentLevel*tierBase.tierInfoStats.healthModifierValue)+_info.HealthForLevel(_info.Level))+string.Empty;
				attackIncreaseText.text=(int)((currentLevel*tiercurr.tierInfoStats.modifierValue)-(currentLevel*tierBase.tierInfoStats.modifierValue)+_info.DamageForLevel(_info.Level))+string.Empty;
				}
			}
		}
		// Next level's percentage minus the current one, e.g. 12 and 10 show "+2%".
		criticalIncreaseText.text = "+" + (_info.CriticalPercentageForLevel(_info.Level+1) - _info.CriticalPercentageForLevel(_info.Level)).ToString() + "%";
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so the callback runs while the panel still
	/// exists.
	/// </summary>
	public void AnimationOver()
	{
		if (OnAnimationComplete != null)
		{
			OnAnimationComplete ();
		}
		Destroy (this.gameObject);
	}

	public void RemainingCoin()
	{
		// Shows the cost of the requirement for the new info's current level, and only once a tier
		// has been loaded.
		if (tierInfo != null) {
			remainingCoine.text = tierInfo.LevelRequirements (characterInfoNew.characterCurrentLevel).cost.ToString ();
		}
	}

	/// <summary>
	/// Replaces the SetData count with the session's total tokens but keeps the SetData maximum as
	/// the denominator.
	/// </summary>
	public void TokenUpdate()
	{
		int backEndNoOfTokens = (int)SessionDb.DB.totalTokens;
		tokenCountText.text = backEndNoOfTokens + "/";
		totalTokenCount.text = maxLeveltoken.ToString();
	}

	public void PlayGemsBounceAnim()
	{
		ATSoundManager.Instance.PlaySound(audioSource, LevelUpXpClip, false);
		if (UIManager.Instance.HudControllerInstance != null) {
			UIManager.Instance.HudControllerInstance.BouceXpPanel ();
		}
	}
}
