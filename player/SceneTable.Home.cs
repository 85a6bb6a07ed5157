// The home screen of the main menu: the pager MainScreenScroll (tag "MainScreenScroll") with its five pages, the
// badges it finds by their "Text" child, the rewards page, the free dice and spin items, and the bottom bar with its tabs.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class SceneTable
	{
		static partial void AddMainMenuHome(GameObject canvas, GameObject hud)
		{
			GameObject menu = GameObject.FindGameObjectWithTag("MainMenu");
			GameObject go = Child(menu, "MainScreenScroll", typeof(ScrollRect), typeof(AudioSource), typeof(MainScreenScroll));
			go.tag = "MainScreenScroll";
			MainScreenScroll home = go.GetComponent<MainScreenScroll>();
			home.bottomHUD = Child(menu, "BottomHUD", typeof(BottomHUD)).GetComponent<BottomHUD>();
			// The bottom bar's tabs, in page order (buttons wired in the editor to SelectView with their page).
			home.bottomHUD.tabsAnimator = new[] { "StoreTab", "RewardsTab", "StoryTab", "HeroesTab", "InventoryTab" }
				.Select(t => Child(home.bottomHUD.gameObject, t, typeof(Button), typeof(Animator)).GetComponent<Animator>()).ToArray();
			home.panel = (RectTransform)Child(go, "Panel").transform;
			home.panel.anchoredPosition = new Vector2(-4720, 0);
			home.diceItems = Child(home.panel.gameObject, "Dice", typeof(MainScreen_Dice)).GetComponent<MainScreen_Dice>();
			home.spinWheelItems = Child(home.panel.gameObject, "SpinWheel", typeof(MainScreen_SpinWheel)).GetComponent<MainScreen_SpinWheel>();
			// The spin count sits on a badge of its own, which StartTimer and StopTimer hide and show.
			home.spinWheelItems.spinCountText = Child(Child(home.spinWheelItems.gameObject, "SpinCountBadge"), "spinCountText", typeof(Text)).GetComponent<Text>();
			home._mainPanelRewards = Child(home.panel.gameObject, "Rewards", typeof(MainPanelRewards)).GetComponent<MainPanelRewards>();
			home._mainPanelRewards.mainPanel = home;
			// The two faces of the Story/Arena card (buttons wired in the editor to OnClickStory and OnClickArena).
			home._StoryView = Child(home.panel.gameObject, "StoryView", typeof(Button));
			Child(home._StoryView, "Art");
			home._ArenaView = Child(home.panel.gameObject, "ArenaView", typeof(Button));
			Child(home._ArenaView, "Art");
			home.liveEvent = Child(Child(home.panel.gameObject, "Events", typeof(GridLayoutGroup)), "LiveEvent");
			home.homeScreenDailyRewardsObject = Badge(Child(Child(home.panel.gameObject, "DailyRewardsShortcut"), "Circle"), "Count");
			home.homeScreenDailyQuestObject = Badge(Child(Child(home.panel.gameObject, "DailyQuestShortcut"), "Circle"), "Count");
			home.treasureDiceCountObject = Badge(go, "TreasureDiceCount");
			home.dailyRewardsCountObject = Badge(go, "DailyRewardsCount");
			home.totalRewardsCountObject = Badge(go, "TotalRewardsCount");
			home.freeSpinCountObject = Badge(go, "FreeSpinCount");
			home.achievementCountObject = Badge(go, "AchievementCount");
			home.dailyQuestCountObject = Badge(go, "DailyQuestCount");
			home.totalNewCharacterCountObject = Badge(go, "NewCharacterCount");
			home.totalNewInventoryCountObject = Badge(go, "NewInventoryCount");
			home.storeOfferCountObject = Badge(go, "StoreOfferCount");
			home.sQuestCountCircle = Badge(go, "QuestCount");
			if (canvas.transform.Find("Level") == null) Child(canvas, "Level");
		}

		/// <summary>A count badge: an object with the "Text" child the pager writes the count in.</summary>
		static GameObject Badge(GameObject parent, string name)
		{
			GameObject badge = Child(parent, name);
			Child(badge, "Text", typeof(Text));
			return badge;
		}
	}
}
