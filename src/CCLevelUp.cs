using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's level-up pop-up (Prefabs/UI/StoryModes/CCLevelUp), which the battle's reward screens, the spin wheel,
/// the daily rewards and the home open while SessionDb.isCCleveledUp is set. It shows the level reached; its tap
/// clears the flag and goes on as its openers do without it: after a battle to the home screen with the battle
/// saved and on to the map, on the home screen it closes.
/// </summary>
public class CCLevelUp : MonoBehaviour
{
	public Text levelText;

	void Start()
	{
		levelText.text = Utility.GetCharacterLevel("o615", true).ToString();
	}

	public void TapAction()
	{
		SessionDb.DB.isCCleveledUp = false;
		if (GameManager.Instance.sceneController.CurrentScene != Scenes.MainMenu)
		{
			UIManager.Instance.NavigationControllerInstance.GoToHomeScreen();
			GameManager.Instance.SaveGame(Utility.IsEpisodeCompleted(RewardsHandler.Instance.episodeCode) ? GameSavingStates.EpisodeFinish : GameSavingStates.BattleFinish);
			UIManager.Instance.SwitchToMap();
			if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
				UILocalStatus.SetScreenPath("StoryModes/EpisodePanel");
		}
		Destroy(gameObject);
	}
}
