using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's level-up pop-up (Prefabs/UI/StoryModes/CCLevelUp), which the battle's reward screens, the spin wheel,
/// the daily rewards and the home open while SessionDb.isCCleveledUp is set. It shows the level reached; its tap
/// clears the flag and goes on as its opener does without it: the opener hands that step as next (after a battle,
/// its own way on to the map or the screen of the battle's mode); with none, on the home screen, it closes.
/// </summary>
public class CCLevelUp : MonoBehaviour
{
	public Text levelText;
	public Action next;

	void Start()
	{
		levelText.text = Utility.GetCharacterLevel("o615", true).ToString();
	}

	public void TapAction()
	{
		SessionDb.DB.isCCleveledUp = false;
		if (next != null)
			next();
		Destroy(gameObject);
	}
}
