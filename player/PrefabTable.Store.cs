// The store area's prefabs: the store screen with its tabs and cells, offers, dice, daily rewards, spin wheel, quests,
// achievements, ads and the reward widgets.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneTable;

namespace Player
{
	public static partial class PrefabTable
	{
		static partial void RegisterStore()
		{
			Resources.RegisterPrefab("Prefabs/UI/Store/StoreScreen", StoreScreen);
			Resources.RegisterPrefab("Prefabs/UI/Store/OfferPack", OfferPack);
			Resources.RegisterPrefab("Prefabs/UI/DailyReward/DicePanel", DicePanel);
			Simple("Prefabs/UI/Other/Dice", typeof(Image));
			Resources.RegisterPrefab("Prefabs/UI/DailyReward/DiceItem", () =>
			{
				GameObject root = new GameObject("DiceItem", typeof(DiceItem));
				root.GetComponent<DiceItem>().claimButton = Child<Button>(root, "ClaimButton");
				return root;
			});
			Simple("Prefabs/UI/DailyReward/DiceNoCharacterItem", typeof(DiceNoCharacterItem));
			Simple("Prefabs/UI/DailyReward/StoreDiceItem", typeof(DiceStoreItem));
			Resources.RegisterPrefab("Prefabs/UI/DailyReward/DiceRewardsPanel", DiceRewardsPanel);
			Simple("Prefabs/UI/RewardHUD/DiceRewards", typeof(DiceRewards), typeof(Animator));
			Resources.RegisterPrefab("Prefabs/UI/DailyReward/DailyRewardsPanel", () =>
			{
				GameObject root = new GameObject("DailyRewardsPanel", typeof(DailyRewards), typeof(Animator));
				root.GetComponent<DailyRewards>().contentTransform = Child(root, "Content", typeof(GridLayoutGroup)).transform;
				// Its close (wired in the editor to CloseButtonAction).
				root.GetComponent<DailyRewards>().CloseButtonObj = Child(root, "CloseButtonObj", typeof(Button));
				return root;
			});
			Simple("Prefabs/UI/DailyReward/DailyRewardItems", typeof(DailyRewardItem));
			Simple("Prefabs/UI/DailyReward/DailyRewardIDiceItem", typeof(DailyRewardDiceOffer));
			Simple("Prefabs/UI/DailyReward/DailyRewardsClaim", typeof(DailyRewardsAnimation), typeof(Animator));
			Resources.RegisterPrefab("Prefabs/UI/SpinWheel/SpinWheelPanel", SpinWheelPanel);
			Resources.RegisterPrefab("Prefabs/UI/SpinWheel/Sector-Trigger", Sector);
			Simple("Prefabs/UI/DailyReward/MovableReward", typeof(MoveRewardsOnCurve));
			Resources.RegisterPrefab("Prefabs/UI/Quest/QuestPanel", () =>
			{
				GameObject root = new GameObject("QuestPanel", typeof(QuestView), typeof(Animator));
				QuestView v = root.GetComponent<QuestView>();
				v.itemPanel = Child(root, "Items").transform;
				v.contentTrans = Child(v.itemPanel.gameObject, "Content").transform;
				v.allQuestObj = Child(root, "AllQuests", typeof(QuestItem));
				// Its close (wired in the editor to BackButtonAction).
				Child(root, "BackButton", typeof(Button));
				return root;
			});
			Simple("Prefabs/UI/Quest/QuestItem", typeof(QuestItem));
			// A quest's progress note: its end clip, five seconds on, removes it.
			Resources.RegisterPrefab("Prefabs/UI/Quest/QuestNotification", () => new GameObject("QuestNotification", typeof(QuestItemNotification), typeof(Animator))
				.With(go => go.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().OnTrigger("end", Clip(0.5f, "RemoveNotification", null))));
			Resources.RegisterPrefab("Prefabs/UI/Achievements/AchievementPanel", () =>
			{
				GameObject root = new GameObject("AchievementPanel", typeof(AchievementView));
				root.GetComponent<AchievementView>().contentTrans = Child(root, "Content").transform;
				// Its close (wired in the editor to BackButtonAction).
				Child(root, "BackButton", typeof(Button));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/Achievements/AchievementItem", () =>
			{
				GameObject root = new GameObject("AchievementItem", typeof(AchievementItem));
				AchievementItem item = root.GetComponent<AchievementItem>();
				item.claimButtonObj = Child(root, "ClaimButton", typeof(Button));
				item.claimButton = item.claimButtonObj.GetComponent<Button>();
				return root;
			});
			// The ad's alert, with its Okay (wired in the editor to OnOkayButtonClick).
			Resources.RegisterPrefab("Prefabs/UI/Alerts/AdRewardAlertPanel", () => new GameObject("AdRewardAlertPanel", typeof(AdRewardsAlert))
				.With(go => Child(go, "OkayButton", typeof(Button))));
			foreach (System.Type hud in new[] { typeof(RewardsBottom), typeof(RewardTop), typeof(RewardTopXp) })
				Resources.RegisterPrefab("Prefabs/UI/RewardHUD/" + hud.Name,
					() => new GameObject(hud.Name, hud, typeof(Animator)) { tag = hud.Name });
			Resources.RegisterPrefab("Prefabs/UI/DailyReward/StoreDiceInfoAlert", () =>
			{
				GameObject root = new GameObject("StoreDiceInfoAlert", typeof(StoreDiceInfoAlert));
				StoreDiceInfoAlert a = root.GetComponent<StoreDiceInfoAlert>();
				GameObject rewards = Child(root, "Rewards");
				a.rewardCell = Child(rewards, "RewardCell", typeof(DiceRewardInfo));
				a.possibleCard = Child(rewards, "PossibleCard", typeof(DiceRewardInfo));
				a.diamondImage = Child(root, "Diamond", typeof(Image));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/Alerts/LockedItem", () => new GameObject("LockedItem", typeof(LockedItemUI), typeof(Animator))
				.With(go => go.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().OnTrigger("BackSlide", Clip(0.5f, "Remove", null))));
			// The offer banners' downloaded art: the default background and the reward pictures the pop-up names.
			Resources.RegisterArtFolder("OfferPackBanner/offerbannerbg", "0");
			Resources.RegisterArtFolder("OfferPackBanner/offerbannerrewards", "Offercoins", "Offergems", "OfferXp", "OfferEnergy",
				"OfferTricks", "OfferArtifacts", "offerCards", "DifferentTypeToken", "multipleDarkToken");
		}

		static GameObject StoreScreen()
		{
			GameObject root = new GameObject("StoreScreen", typeof(global::StoreScreen));
			global::StoreScreen s = root.GetComponent<global::StoreScreen>();
			GameObject View(string name, out GameObject content)
			{
				GameObject view = Child(root, name, typeof(ScrollRect));
				content = Child(Child(view, "Viewport"), name.Replace("View", "Content"));
				// The offers show until the tab chosen is opened (HudButtonClick hides them and shows that tab).
				view.SetActive(name == "OffersView");
				return view;
			}
			s.OffersView = View("OffersView", out s.offersContent);
			s.OffersDefaultCellCache = StoreCell(s.offersContent, "offerItemCell", Constants.Store_Type.Dice);
			s.OffersGemsCellCache = StoreCell(s.offersContent, "gemsOfferItemCell", Constants.Store_Type.Gems);
			s.OffersCoinsCellCache = StoreCell(s.offersContent, "coinsOfferItemCell", Constants.Store_Type.Coins);
			s.OffersLivesCellCache = StoreCell(s.offersContent, "LivesOfferItemCell", Constants.Store_Type.Lives);
			s.OffersXpCellCache = StoreCell(s.offersContent, "XpOfferItemCell", Constants.Store_Type.Xp);
			s.CoinsView = View("CoinsView", out s.coinsContent);
			s.CoinCellCache = StoreCell(s.coinsContent, "itemCell", Constants.Store_Type.Coins);
			s.CoinsOfferCache = StoreCell(s.coinsContent, "coinsOfferItemCell", Constants.Store_Type.Coins);
			s.GemsView = View("GemsView", out s.gemsContent);
			s.GemCellCache = StoreCell(s.gemsContent, "itemCell", Constants.Store_Type.Gems);
			s.GemsOfferCache = StoreCell(s.gemsContent, "gemsOfferItemCell", Constants.Store_Type.Gems);
			s.LivesView = View("LivesView", out GameObject livesContent);
			s.LivesCellCache = StoreCell(livesContent, "itemCell", Constants.Store_Type.Lives);
			s.LivesOfferCache = StoreCell(livesContent, "LivesOfferItemCell", Constants.Store_Type.Lives);
			s.DiceView = View("DiceView", out s.diceContent);
			s.DiceCellCache = StoreCell(s.diceContent, "itemCell", Constants.Store_Type.Dice);
			s.DiceOfferCache = StoreCell(s.diceContent, "offerItemCell", Constants.Store_Type.Dice);
			// The tabs, one on at a time: a tab turned on (or off, as another turns on) opens its view, as the editor wired them.
			ToggleGroup tabs = root.AddComponent<ToggleGroup>();
			s.allTabs = new[] { "Offers", "Coins", "Gems", "Dice", "Lives" }.Select(t =>
			{
				Toggle tab = Child(root, t + "Tab", typeof(Toggle)).GetComponent<Toggle>();
				tab.onValueChanged.AddPersistentListener(s, "StoreTabButtonClick", t);
				tab.group = tabs;
				return tab;
			}).ToArray();
			// The ads' view, hidden until its tab opens it.
			s.WatchAdsView = Child(root, "WatchAdsView");
			s.WatchAdsButton = Child(s.WatchAdsView, "WatchAdsButton", typeof(Button)).GetComponent<Button>();
			s.WatchAdsView.SetActive(false);
			return root;
		}

		static GameObject OfferPack()
		{
			GameObject root = new GameObject("OfferPack", typeof(StarterPack));
			StarterPack p = root.GetComponent<StarterPack>();
			p.rewardPanelTransform = Child(root, "Rewards", typeof(HorizontalLayoutGroup)).transform;
			p.horizontalLayoutGroup = p.rewardPanelTransform.GetComponent<HorizontalLayoutGroup>();
			p.rewardItem = RewardTile(root);
			p.rewardItem.SetActive(false);
			// Its close (wired in the editor to CloseButtonAction).
			Child(root, "CloseButton", typeof(Button));
			return root;
		}

		static GameObject DicePanel()
		{
			GameObject root = new GameObject("DicePanel", typeof(global::DicePanel), typeof(Animator)) { tag = "DicePanel" };
			root.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().OnTrigger("SlideBack", Clip(0.5f, "Remove", null));
			global::DicePanel p = root.GetComponent<global::DicePanel>();
			p.scrollRect = Child(root, "Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
			p.content = Child(p.scrollRect.gameObject, "Content").transform;
			p.buyMoreItem = Child(p.content.gameObject, "BuyMoreDice", typeof(BuyMoreDice));
			p.buyMoreItem.GetComponent<BuyMoreDice>().dicePanel = root;
			p.freeDiceItem = Child(p.content.gameObject, "FreeDice", typeof(FreeDice));
			FreeDice free = p.freeDiceItem.GetComponent<FreeDice>();
			free.dicePanel = root;
			free.timerText = Child(Child(p.freeDiceItem, "Timer"), "TimerText", typeof(Text)).GetComponent<Text>();
			p.freeHeroDice = Child(p.content.gameObject, "FreeCharacterDice", typeof(FreeHeroDiceItem));
			p.freeHeroDice.GetComponent<FreeHeroDiceItem>()._dicePanel = p;
			// Its close (wired in the editor to CloseButtonAction).
			Child(root, "CloseButton", typeof(Button));
			return root;
		}

		/// <summary>The dice opening: the die to drag (three levels in, as the drag copy goes to the panel) onto the
		/// drop area, the die's spin, the summary panel with its button, and the row of reward cells with its template
		/// first; it is removed when it has slid back.</summary>
		static GameObject DiceRewardsPanel()
		{
			GameObject root = new GameObject("DiceRewardsPanel", typeof(global::DiceRewardsPanel), typeof(Animator)) { tag = "DiceRewardsPanel" };
			global::DiceRewardsPanel p = root.GetComponent<global::DiceRewardsPanel>();
			p.diceRewardAnimator = root.GetComponent<Animator>();
			p.diceRewardAnimator.runtimeAnimatorController = new RuntimeAnimatorController().OnTrigger("SlideBack", Clip(0.5f, "Remove", null));
			// The die's spin: its dragged copy goes as the glow starts, and the reward shows (its tap comes on) as the glow ends.
			p.diceAnimator = Child(root, "DiceAnimation", typeof(Animator), typeof(DiceAnimation)).GetComponent<Animator>();
			p.diceAnimator.GetComponent<DiceAnimation>().panel = root;
			p.diceAnimator.runtimeAnimatorController = new RuntimeAnimatorController()
				.OnTrigger("Rotate", Clip(0.5f, "StartGlowAnimation", null, 1.5f, "GlowAnimationCompletion", null));
			p.dragComponent = Child(Child(Child(root, "DiceArea"), "DiceHolder"), "Drag", typeof(DiceDrag)).GetComponent<DiceDrag>();
			p.dragComponent.rewardsPanel = p;
			p.dragComponent.tagName = "DiceDrop";
			p.dragComponent.diceAnimator = Child(p.dragComponent.gameObject, "Dice", typeof(Image), typeof(Animator))
				.GetComponent<Animator>();
			GameObject drop = Child(root, "DropArea", typeof(Image));
			drop.tag = "DiceDrop";
			((RectTransform)drop.transform).sizeDelta = new Vector2(4000, 4000);
			p.consolidateRewardPanel = Child(root, "ConsolidateRewardPanel", typeof(Button));
			p.content = Child(p.consolidateRewardPanel, "Content", typeof(GridLayoutGroup)).transform;
			p.gridLayOut = p.content.GetComponent<GridLayoutGroup>();
			p.rewardCellCache = Child(p.content.gameObject, "RewardCell", typeof(TSRewardCell));
			return root;
		}

		/// <summary>The spin wheel: the wheel that turns (its sectors are its children), and the pointer above its centre,
		/// four levels in, whose trigger meets the sector it stops on; it is removed when it has gone back.</summary>
		static GameObject SpinWheelPanel()
		{
			GameObject root = new GameObject("SpinWheelPanel", typeof(SpinWheel), typeof(Animator));
			SpinWheel w = root.GetComponent<SpinWheel>();
			w.spinAnimator = root.GetComponent<Animator>();
			// Its opening sounds, then shows the close and lifts the HUD blocker (the spin lesson's hand the first time).
			w.spinAnimator.runtimeAnimatorController = new RuntimeAnimatorController().OnEnter(Clip(0f, "WheelOpen", null, 0.5f, "LaunchCompleted", null))
				.OnTrigger("Back", Clip(0.5f, "Remove", null));
			GameObject wheel = Child(root, "Wheel");
			w.sectorParent = Child(wheel, "Sectors", typeof(WheelBase)).transform;
			w.sectorParent.GetComponent<WheelBase>().wheel = w;
			GameObject pointer = Child(Child(Child(wheel, "PointerArm"), "PointerBase"), "Pointer", typeof(BoxCollider2D),
				typeof(PointerCollision));
			pointer.transform.localPosition = new Vector3(0, 300, 0);
			pointer.GetComponent<BoxCollider2D>().isTrigger = true;
			w.spinButton = Child(root, "SpinButton", typeof(Button), typeof(Animator)).GetComponent<Button>();
			// The buttons the wheel shows and hides (wired in the editor): spin, buy a spin, the ad's free spin.
			w.spinButtonObject = w.spinButton.gameObject;
			w.buySpinButtonObject = Child(root, "BuySpinButton", typeof(Button));
			w.spinAdRewards = Child(root, "SpinAdRewards");
			Child(w.spinAdRewards, "AdButton", typeof(Button));
			w.rewardImage = Child(root, "RewardImage", typeof(Image)).GetComponent<Image>();
			Child(w.rewardImage.gameObject, "Icon", typeof(Image));
			return root;
		}

		/// <summary>A wheel sector: a 45-degree wedge from the wheel's centre, its trigger outline the same wedge.</summary>
		static GameObject Sector()
		{
			GameObject root = new GameObject("Sector-Trigger", typeof(Image), typeof(WheelSector), typeof(PolygonCollider2D));
			WheelSector s = root.GetComponent<WheelSector>();
			PolygonCollider2D wedge = root.GetComponent<PolygonCollider2D>();
			wedge.isTrigger = true;
			wedge.points = new[] { 0f, 22.5f, 45f }.Select(a => 400 * new Vector2(Mathf.Cos(a * Mathf.Deg2Rad), Mathf.Sin(a * Mathf.Deg2Rad)))
				.Prepend(Vector2.zero).ToArray();
			s.colliders = new[] { wedge };
			s.go_mItem = Child(root, "Item", typeof(Image));
			Child(s.go_mItem, "Icon", typeof(Image));
			return root;
		}

		/// <summary>A reward tile: its picture, its amount (child 1/0) and its name (child 2/2).</summary>
		static GameObject RewardTile(GameObject parent)
		{
			GameObject tile = Child(parent, "RewardItem");
			Child(tile, "Icon", typeof(Image));
			Child(Child(tile, "Amount"), "Text", typeof(Text));
			GameObject name = Child(tile, "Name");
			Child(name, "Left");
			Child(name, "Right");
			Child(name, "Text", typeof(Text));
			return tile;
		}

		/// <summary>A store cell of the given type: its buy button with the price two levels down, the currency
		/// icon, the dice toggle and the template of the dice contents rows.</summary>
		static GameObject StoreCell(GameObject content, string name, Constants.Store_Type type)
		{
			GameObject go = Child(content, name, typeof(global::StoreCell), typeof(Animator));
			global::StoreCell c = go.GetComponent<global::StoreCell>();
			c.storeType = type;
			c.BuyButton = Child(go, "BuyButton", typeof(Button));
			c.buyButton = c.BuyButton.GetComponent<Button>();
			c.costText = Child(Child(c.BuyButton, "Price"), "CostText", typeof(Text)).GetComponent<Text>();
			c.diamondImage = Child(c.BuyButton, "Diamond", typeof(Image));
			c.timerPanel = Child(go, "TimerPanel");
			c.timerText = Child(c.timerPanel, "TimerText", typeof(Text)).GetComponent<Text>();
			c.DiceMain = Child(go, "DiceMain", typeof(Toggle)).transform;
			c.DiceAnimator = go.GetComponent<Animator>();
			GameObject rewards = Child(go, "Rewards");
			c.DiceRewardInfoObject = Child(rewards, "RewardInfo", typeof(DiceRewardInfo));
			c.possibleReward = Child(rewards, "PossibleReward", typeof(DiceRewardInfo));
			return go;
		}
	}
}
