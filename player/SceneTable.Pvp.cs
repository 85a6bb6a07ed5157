// Arena PvP and live events in the main menu: the home tile of the live events; the canvas's "Level" layer that
// pop-ups open in; the HUD placed inside the main canvas
// (screens and pop-ups are its siblings: the navigation and the PvP screens reach them through the HUD's parent), with
// the counter icons of its top bar that the reward flights aim at.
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
			PrefabTable.SetField(pvp, "logsView", logs);
			PrefabTable.SetField(pvp, "cell", cell);
		}

		static partial void AddMainMenuPvp(GameObject canvas, GameObject hud)
		{
			hud.transform.SetParent(canvas.transform, false);
			Path(canvas, "Level");
			MainScreen_LiveEventItem tile = Child(GameObject.FindGameObjectWithTag("MainMenu"), "LiveEventItem", typeof(MainScreen_LiveEventItem)).GetComponent<MainScreen_LiveEventItem>();
			tile.timerText = Child(Child(tile.gameObject, "Timer"), "timerText", typeof(Text)).GetComponent<Text>();
			foreach (string icon in new[] { "CoinsPanel/Panel/CoinsCircle/IconParent/Icon", "GemsPanel/Panel/GemsCircle/IconParent/Icon", "XpPanel/Panel/IconCircle/Level/IconParent/XpIcon" })
				Path(hud, "TopHUD/" + icon);
		}
	}
}
