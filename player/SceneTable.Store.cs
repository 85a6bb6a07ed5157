// What the main menu holds for the store area: the canvas's "Level" layer that pop-ups go under, and the rewards hub.
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static partial void AddMainMenuStore(GameObject canvas, GameObject hud)
		{
			if (canvas.transform.Find("Level") == null) Child(canvas, "Level");
			// The rewards page's buttons (dice, quests, daily reward, spin, achievements), unless the home screen has them.
			if (Object.FindObjectOfType<MainPanelRewards>() == null)
				Child(GameObject.FindGameObjectWithTag("MainMenu"), "Rewards", typeof(MainPanelRewards));
			// The top bar that reward animations fly to: the icons of the coins, gems, lives, xp and dice counters.
			if (hud.transform.Find("TopHUD") == null)
			{
				GameObject top = Child(hud, "TopHUD");
				top.transform.SetAsFirstSibling();
				hud.GetComponent<HudController>().topHud = top;
				foreach (string path in new[] { "CoinsPanel/Panel/CoinsCircle/IconParent/Icon", "GemsPanel/Panel/GemsCircle/IconParent/Icon",
					"LivesPanel/Panel/LivesCircle/IconParent/Icon", "LivesPanel/Panel/LivesCircle/IconParent/Lives",
					"XpPanel/Panel/IconCircle/Level/IconParent/XpIcon", "DicePanel/Panel/DiceCircle/IconParent/Icon" })
				{
					Transform t = top.transform;
					foreach (string name in path.Split('/')) t = t.Find(name) ?? Child(t.gameObject, name).transform;
				}
			}
		}
	}
}
