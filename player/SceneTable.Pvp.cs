// Arena PvP and live events in the scenes: the PvP test panel on the GameManager, and the home page's live-event tile.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class SceneTable
	{
		/// <summary>The PvP test panel on the GameManager: its list, whose row template shows its text in a "Text" child.</summary>
		static partial void AddBootPvp()
		{
			AsyncPVPController pvp = GameObject.Find("GameManager").GetComponent<AsyncPVPController>();
			GameObject logs = Child(pvp.gameObject, "logsView");
			GameObject cell = Child(Child(logs, "Content"), "cell");
			Child(cell, "Text", typeof(Text));
			pvp.Set("logsView", logs, "cell", cell);
		}

		/// <summary>The live-event tile of the home page (the pager's live event object), with its countdown.</summary>
		static partial void AddMainMenuPvp(GameObject canvas, GameObject hud)
		{
			MainScreenScroll home = GameObject.FindGameObjectWithTag("MainScreenScroll").GetComponent<MainScreenScroll>();
			MainScreen_LiveEventItem tile = home.liveEvent.AddComponent<MainScreen_LiveEventItem>();
			tile.mainPanel = home;
			tile.timerText = Child(Child(home.liveEvent, "Timer"), "timerText", typeof(Text)).GetComponent<Text>();
		}
	}
}
