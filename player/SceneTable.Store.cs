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
		}
	}
}
