/*
 * Renders one row of live-event rewards and, once the row is unlocked, credits its rewards to the
 * session. Initialize stores the rewards and trophy bounds, sets the range label and trophy icon,
 * then starts Init, which locks the claim button and, a frame later, clones one icon-and-count
 * item per reward, yielding a frame between items. CheckForDailyRewardCliam unlocks the row only
 * while the given trophy count falls in its range. OnClaimClickAction then credits each reward by
 * code, plays a fly-to-HUD animation per reward, raises OnClaimedAction and relocks the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class LiveEventRewardsCell : MonoBehaviour
{
	public Text range;
	public Transform content;
	public Transform rewardItemCache;
	public Image background;
	public Image trophyIcon;
	public Button claimButton;
	public Sprite claimBackground;
	public Sprite normalBackground;

	/// <summary>
	/// Icon images of the cloned items, indexed in step with combatRewards; a claim uses each one
	/// as the start sprite and object of its animation.
	/// </summary>
	private Image[] rewardImages;
	public CombatReward[] combatRewards;

	/// <summary>
	/// Lower bound is inclusive and upper bound exclusive, as tested in CheckForDailyRewardCliam.
	/// </summary>
	private int minTrophies;
	private int maxTrophies;

	public Action OnClaimedAction;

	public void Initialize(CombatReward[] rewards, int rewardClaimedTime, int minRange = 0, int maxRange = 0, int rangeID = 5)
	{
		combatRewards = rewards;

		minTrophies = minRange;
		maxTrophies = maxRange;

		// A label appears only for a real range: 100 and 200 give "100-200", while the defaults 0
		// and 0 clear the label.
		if (minTrophies >= 0 && maxTrophies > 0)
		{
			range.text = minRange + "-" + maxRange;
		}
		else
		{
			range.text = string.Empty;
		}

		if (trophyIcon != null)
		{
			trophyIcon.sprite = Utility.GetImageFromPath("Images/LiveEvent/Trophies/trophies small/" + rangeID + "_1");
			trophyIcon.SetNativeSize();
		}

		// Started on the GameManager rather than on this cell, so the coroutine keeps running even
		// while this cell's GameObject is inactive.
		GameManager.Instance.StartCoroutine(Init());
	}

	public void CheckForDailyRewardCliam(int trophies, int currentTimeStamp, int dailyRewardClaimDuration)
	{
		// Example: with bounds 100 and 200, 100 or 150 unlock the row and 200 keeps it locked;
		// with bounds 0 and 0 no count can pass.
		if (trophies >= minTrophies && trophies < maxTrophies)
		{
			DisableClaimAction(false);
		}
		else
		{
			DisableClaimAction(true);
		}
	}

	public void CheckForBasicRewardCliam()
	{
		DisableClaimAction(true);
	}

	IEnumerator Init()
	{
		DisableClaimAction(true);

		yield return null;

		rewardImages = new Image[combatRewards.Length];

		for (int i = 0; i < combatRewards.Length; i++)
		{
			CombatReward reward = combatRewards[i];

			// For this category an empty id gets a random token code before its icon is looked up.
			if (reward.categoryCode == "oc88")
			{
				if (String.IsNullOrEmpty(reward.id))
				{
					reward.id = Utility.GetRandomTokenCode();
				}
			}

			yield return null;

			GameObject rewardItem = Instantiate(rewardItemCache.gameObject);

			rewardItem.transform.Find("Icon").GetComponent<Image>().sprite = Utility.GetIconsImage(reward.id + "_1");
			rewardItem.transform.Find("Count").GetComponent<Text>().text = reward.rewardCount.ToString();

			rewardItem.SetActive(true);

			rewardImages[i] = rewardItem.transform.Find("Icon").GetComponent<Image>();
			// Passing false keeps the template's local layout, placing the clone beside the hidden
			// template under the same parent.
			rewardItem.transform.SetParent(rewardItemCache.parent, false);
		}
	}

	public void OnClaimClickAction()
	{
		for (int i = 0; i < combatRewards.Length; i++)
		{
			AddRewardToSession(combatRewards[i].id, combatRewards[i].rewardCount, rewardImages[i]);
		}

		if (OnClaimedAction != null)
			OnClaimedAction();

		DisableClaimAction(true);
	}

	void DisableClaimAction(bool isDisable)
	{
		if (isDisable)
		{
			claimButton.interactable = false;
			background.sprite = normalBackground;
		}
		else
		{
			claimButton.interactable = true;
			background.sprite = claimBackground;
		}
	}

	void AddRewardToSession(string objectCode, int count, Image rewardIcon)
	{
		// Codes not listed here are neither credited nor animated.
		switch (objectCode)
		{
			case "o1070":
				SessionDb.DB.currency.Add(CurrencyType.Coins, count);
				ShowAnimation(Destination.Coins, count, rewardIcon);
				break;

			case "o1069":
				SessionDb.DB.currency.Add(CurrencyType.Gems, count);
				ShowAnimation(Destination.Gems, count, rewardIcon);
				break;

			case "o1068":
				Utility.UpdateCharacterXp("o615", count, true, true);
				ShowAnimation(Destination.Xp, count, rewardIcon);
				break;

			case "o1445":
			case "o1444":
			case "o1442":
			case "o1441":
			case "o1443":
				SessionDb.DB.AddToken(objectCode, count);
				ShowAnimation(Destination.Inventory, count, rewardIcon);
				break;
		}
	}

	void ShowAnimation(Destination destination, int count, Image rewardIcon)
	{
		GameObject clone = (Instantiate(Resources.Load("Prefabs/UI/DailyReward/MovableReward"))) as GameObject;

		// Parent for the animation: the HUD's TopHUD when a HUD exists, otherwise the canvas's
		// Level child (moved to the front) when the canvas has children, else the canvas itself.
		if (UIManager.Instance.HudControllerInstance != null)
		{
			clone.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform, false);
		}
		else
		{
			if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject parentForObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;

				clone.transform.SetParent(parentForObj.transform, false);

				parentForObj.transform.SetAsLastSibling();
			}
			else
			{
				clone.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			}
		}

		clone.transform.SetAsFirstSibling();
		clone.transform.localScale = Vector3.one;
		clone.transform.localPosition = Vector3.zero;

		clone.GetComponent<MoveRewardsOnCurve>().Init(rewardIcon.sprite, rewardIcon.gameObject, destination, count, null, false);

		// Hides the reward HUD panels two seconds later; each animated reward schedules its own
		// call.
		Invoke("RemoveHUD", 2);
	}

	void RemoveHUD()
	{
		if (GameObject.FindWithTag("RewardTopXp") != null)
		{
			GameObject.FindWithTag("RewardTopXp").GetComponent<RewardTopXp>().HideRewardTopXpHUD();
		}

		if (GameObject.FindWithTag("RewardTop") != null)
		{
			GameObject.FindWithTag("RewardTop").GetComponent<RewardTop>().HideRewardTopHUD();
		}
	}
}
