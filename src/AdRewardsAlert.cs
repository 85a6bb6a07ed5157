/*
 * Shows a reward popup and credits the player's currencies after an ad watch or an energy
 * purchase. SetData picks a coin or gem reward from the shared session flag, fills the texts and
 * icon, then flips the flag so the next ad gives the other kind. OnOkayButtonClick reads that
 * flipped flag to credit the amount just shown, then returns to the map and destroys the popup.
 * The energy methods credit lives at once and can set rewardWatchPlace so the OK click adds
 * nothing more.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdRewardsAlert : MonoBehaviour
{
	public void SetData(bool isVideoWatched, string drivenType = "")
	{
		// Font size is only changed for Russian, Korean and Japanese, and only when a custom font
		// exists; other languages keep the prefab size.
		if (Utility.GetFont() != null)
		{
			this.Description.font = Utility.GetFont();
			this.title.font = Utility.GetFont();
			if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
			{
				this.Description.fontSize = 100;
				this.title.fontSize = 100;
			}
			else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko")
			{
				this.Description.fontSize = 100;
				this.title.fontSize = 100;
			}
			else if (LocalizationManager.Instance.GetCurrentLanguage() == "ja")
			{
				this.Description.fontSize = 100;
				this.title.fontSize = 100;
			}
		}
		if (isVideoWatched)
		{
			if (SessionDb.DB.isCoinRewards)
			{
				// A store-launched coin reward is a fixed 10 and clears CallFromStore, so later ad
				// rewards use the master value again.
				if (SessionDb.DB.CallFromStore)
				{
					this._rewardCount = 10;
					SessionDb.DB.CallFromStore = false;
				}
				else
				{
					this._rewardCount = GameDb.DB.masterValues.adGoldRewards;
				}
				this.rewardIcon.sprite = Utility.GetIconsImage("o1298_1");
				this.rewardIcon.SetNativeSize();
				this.rewardCount.text = this._rewardCount.ToString();
				this.title.text = LocalizationManager.Instance.GetText("congratulations");
				this.Description.text = string.Concat(new string[]
				{
					LocalizationManager.Instance.GetText("you_got"),
					" ",
					this._rewardCount.ToString(),
					" ",
					LocalizationManager.Instance.GetText("storeCoinsTab"),
					"!"
				});
				// Flipping the flag here is what OnOkayButtonClick relies on: false after a coin
				// reward means it credits coins.
				SessionDb.DB.isCoinRewards = false;
			}
			else
			{
				this._rewardCount = GameDb.DB.masterValues.adGemsRewards;
				this.rewardCount.text = this._rewardCount.ToString();
				this.rewardIcon.sprite = Utility.GetIconsImage("o436_1");
				this.rewardIcon.SetNativeSize();
				this.title.text = LocalizationManager.Instance.GetText("congratulations");
				// Picks the plural or singular text key, so a reward of exactly 1 reads as one
				// gem.
				if (this._rewardCount > 1)
				{
					this.Description.text = string.Concat(new string[]
					{
						LocalizationManager.Instance.GetText("you_got"),
						" ",
						this._rewardCount.ToString(),
						" ",
						LocalizationManager.Instance.GetText("storeGemsTab"),
						"!"
					});
				}
				else
				{
					this.Description.text = string.Concat(new string[]
					{
						LocalizationManager.Instance.GetText("you_got"),
						" ",
						this._rewardCount.ToString(),
						" ",
						LocalizationManager.Instance.GetText("gem"),
						"!"
					});
				}
				// Setting the flag to true makes the OK click credit gems and makes the next ad a
				// coin reward.
				SessionDb.DB.isCoinRewards = true;
			}
		}
		else
		{
			// No video was watched: only the message stays visible, moved into the space the
			// hidden parts used.
			this.rewardCount.transform.gameObject.SetActive(false);
			this.title.transform.gameObject.SetActive(false);
			this.rewardIcon.transform.gameObject.SetActive(false);
			this.Description.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(443f, -350f);
			this.Description.text = LocalizationManager.Instance.GetText("no_ads");
		}
	}

	public void AdsNOtAvailable()
	{
		this.rewardCount.transform.gameObject.SetActive(false);
		this.title.transform.gameObject.SetActive(false);
		this.rewardIcon.transform.gameObject.SetActive(false);
		this.Description.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(443f, -350f);
		this.Description.text = LocalizationManager.Instance.GetText("no_ads");
	}

	public void OnOkayButtonClick()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
		// Energy popups opened with true have already credited lives, so skipping here avoids a
		// second credit.
		if (!this.rewardWatchPlace)
		{
			if (SessionDb.DB.isCoinRewards)
			{
				SessionDb.DB.currency.Add(CurrencyType.Gems, this._rewardCount);
			}
			else
			{
				SessionDb.DB.currency.Add(CurrencyType.Coins, this._rewardCount);
			}
		}
		UIManager.Instance.SwitchToMap();
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void EnergyAlertUI(int energyCount, bool isEnergy)
	{
		this.rewardWatchPlace = isEnergy;
		this._energyCount = energyCount;
		this.rewardCount.text = energyCount.ToString();
		this.rewardIcon.sprite = Utility.GetIconsImage("o453_1");
		this.rewardIcon.transform.localScale = new Vector3(0.7f, 1f, 1f);
		this.title.text = LocalizationManager.Instance.GetText("congratulations");
		this.Description.text = LocalizationManager.Instance.GetText("you_got") + " " + energyCount.ToString() + " " + LocalizationManager.Instance.GetText("storeEnergyTab") + "!";
		// Lives are credited as soon as the popup is filled, not when OK is pressed.
		SessionDb.DB.currency.Add(CurrencyType.Lives, this._energyCount);
	}

	public void PurchaseAlertUI(int purchaseLives, bool isEnergy)
	{
		// Shortfall path: with 3 gems and a cost of 5, 3 - 5 < 0, so 2 is shown as the gems still
		// needed and no currency changes.
		if (SessionDb.DB.currency.Get(CurrencyType.Gems) - purchaseLives < 0)
		{
			this.rewardWatchPlace = isEnergy;
			this._energyCount = purchaseLives - SessionDb.DB.currency.Get(CurrencyType.Gems);
			this.rewardCount.text = this._energyCount.ToString();
			this.rewardIcon.sprite = Utility.GetIconsImage("o436_1");
			this.title.transform.gameObject.SetActive(false);
			this.Description.text = LocalizationManager.Instance.GetText("moreGems");
			return;
		}
		// Affordable path: with 8 gems and a cost of 5, lives rise by 5 and gems fall to 3, using
		// the same count as both cost and value.
		this.rewardWatchPlace = isEnergy;
		this._energyCount = purchaseLives;
		this.rewardCount.text = purchaseLives.ToString();
		this.rewardIcon.sprite = Utility.GetIconsImage("o453_1");
		this.rewardIcon.transform.localScale = new Vector3(0.7f, 1f, 1f);
		this.title.text = LocalizationManager.Instance.GetText("congratulations");
		this.Description.text = LocalizationManager.Instance.GetText("purchaseSuccess");
		SessionDb.DB.currency.Add(CurrencyType.Lives, this._energyCount);
		SessionDb.DB.currency.Add(CurrencyType.Gems, -this._energyCount);
		// Analytics runs after the currencies change, and the empty catch keeps any failure there
		// from undoing or interrupting the purchase.
		try
		{
			AnalyticsManager.FireAnalyticsEvent("Purchase_Energy_Buy", new Dictionary<string, object>
			{
				{
					"currentEpisode",
					SessionDb.DB.GetCurrentEpisodeCode()
				},
				{
					"episodeNode",
					RewardsHandler.Instance.battleCode
				},
				{
					"currentPlayerLevel",
					Utility.GetCharacterLevel("o615", true)
				},
				{
					"energyCost",
					this._energyCount
				},
				{
					"energyValue",
					this._energyCount
				},
				{
					"currentGems",
					SessionDb.DB.currency.Get(CurrencyType.Gems)
				},
				{
					"drivenType",
					"Store"
				},
				{
					"bucketName",
					SessionDb.DB.userInfo.bucketName
				},
				{
					"bucketCode",
					SessionDb.DB.userInfo.bucketCode
				}
			});
		}
		catch (Exception)
		{
		}
	}

	public Image rewardIcon;

	public Text rewardCount;

	public Text Description;

	public Text title;

	/// <summary>
	/// Amount from SetData that OnOkayButtonClick credits; stays 0 if SetData never set it.
	/// </summary>
	private int _rewardCount;

	/// <summary>
	/// When true, OnOkayButtonClick adds no currency.
	/// </summary>
	private bool rewardWatchPlace;

	private int _energyCount;
}
