/*
 * Shows one combat reward cell. Init stores the reward and flags and calls setUI, which picks the
 * icon, with a category fallback, and fills in the count. It marks offer multipliers, new
 * characters, chance percentage and chest rewards, and swaps in grey sprites when locked. Tapping
 * opens a reward info popup unless a tutorial blocks it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TSRewardCell : MonoBehaviour
{
	public Image RewardIcon, BG;
	public Text countText, percentageText;
	public GameObject starWing;
	public Sprite BgSpriteLocked, starWingSpriteLocked;
	public Image chestImage;
	public Button infoButton;

	CombatReward rewardInfo;
	bool isLocked;
	bool _isSpecialReward;
	bool _isCharacterUnlocked;
	bool _isChestReward;

	public void Init(CombatReward info, bool Locked, bool isSpecialReward = false, bool isCharacterUnlocked = false)
	{
		rewardInfo = info;
		isLocked = Locked;
		_isSpecialReward = isSpecialReward;
		_isCharacterUnlocked = isCharacterUnlocked;
		// Any nonzero chest index marks the reward as a chest, which controls chestImage.
		_isChestReward = (info.chestindex != 0);
		setUI ();
		// Locked cells keep their info button disabled.
		if (isLocked)
			infoButton.interactable = false;
	}

	void setUI ()
	{
		string iconSpriteName = rewardInfo.id;

		// These ids are renamed before "_1" is appended, e.g. "o1069" loads "o1069_2_1".
		if (iconSpriteName == "o1069")
			iconSpriteName = "o1069_2";
		else if (iconSpriteName == "o1070")
			iconSpriteName = "o1070_2";
		
		RewardIcon.sprite = Utility.GetIconsImage (iconSpriteName + "_1");

		// Falls back to the category sprite when no id-specific sprite exists.
		if (RewardIcon.sprite == null)
			RewardIcon.sprite = Utility.GetIconsImage (rewardInfo.categoryCode + "_1");

		if (rewardInfo != null && countText != null) {

			// With a purchased offer the count shows the multiplier, e.g. rewardCount 5 and
			// coinsCount 2 gives "5x2".
			if (rewardInfo.id == "o1070" && SessionDb.DB.isCoinOfferPurchased) {
				countText.text = rewardInfo.rewardCount.ToString () + "x" + SessionDb.DB.coinsCount.ToString ();
			} else if (rewardInfo.id == "o1068" && SessionDb.DB.isXpOfferPurchased) {
				countText.text = rewardInfo.rewardCount.ToString () + "x" + SessionDb.DB.xpCount.ToString ();
			} else {
				countText.text = rewardInfo.rewardCount.ToString ();
			}
		}
		// An unlocked character replaces the count with the localized "new" label, sized per
		// language.
		if (_isCharacterUnlocked) {

			if (Utility.GetFont () != null) {
				countText.font = Utility.GetFont ();
			}
			if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
				countText.fontSize = 80;
			} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
				countText.fontSize = 100;
			} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko") {
				countText.fontSize = 100;
			}
			countText.text = LocalizationManager.Instance.GetText ("new");
		}
		// Only a positive chance is written; otherwise the prefab's text stays.
		if (rewardInfo.chancePercent > 0 && percentageText != null) {
			percentageText.text = rewardInfo.chancePercent.ToString () + "%";
		}

		if (chestImage != null) {
			if (_isChestReward) {
				chestImage.enabled = true;
			} else {
				chestImage.enabled = false;
			}

		}
		// Runs after the normal sprite so the grey variant overwrites it.
		if (isLocked) 
			SetLockedImage ();

		// Compares the remapped name; this id gets native size and a fixed 0.22 by 0.25 scale.
		if (iconSpriteName == "o1071") {
			RewardIcon.SetNativeSize();
			RewardIcon.gameObject.GetComponent<RectTransform> ().localScale = new Vector3 (0.22f, 0.25f, 0);
		}
	}

	/// <summary>
	/// Grey sprites use the raw reward id, not the remapped name, then fall back to the category's
	/// grey sprite.
	/// </summary>
	void SetLockedImage ()
	{
		BG.sprite = BgSpriteLocked;
		if (starWing != null)
			starWing.GetComponent<Image> ().sprite = starWingSpriteLocked;
		RewardIcon.sprite = Utility.GetIconsImage (rewardInfo.id + "_1_grey");
		if (RewardIcon.sprite == null)
			RewardIcon.sprite = Utility.GetIconsImage (rewardInfo.categoryCode + "_1_grey");
	}

	/// <summary>
	/// Ignored until the tutorial is completed and while a dynamic tutorial runs. The info popup is
	/// parented to the HUD without keeping world position, so its prefab layout holds.
	/// </summary>
	public void OnRewardClick ()
	{
		if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted || 
			TutorialController.Instance.IsDynamicTutorialRunning)
			return;

		GameObject rewardInfo = Instantiate (Resources.Load ("Prefabs/UI/Characters/RewardInfo")) as GameObject;
		rewardInfo.transform.SetParent (GameManager.Instance.uiManager.HudControllerInstance.transform,false);
		rewardInfo.transform.GetComponent<RewardsInfo> ().SetUI (this.rewardInfo);	
	}

}
