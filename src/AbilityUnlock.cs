/*
 * Shows a popup of newly unlocked abilities. SetUI fills the icon slots and starts the animator,
 * and OnAnimationCompleted removes the popup and clears the manager's upgrade flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AbilityUnlock : MonoBehaviour 
{
	public Animator animator;
	public Image[] unlockedAbilityIcon;
	public Text unlockedAbilityCountText;

	public void SetUI(AttackInfo[] abilities)
	{
		Debug.Log ("abilities = " + abilities.Length);
		// Every slot starts hidden, and ability i reuses slot i, so abilities must not outnumber
		// slots; the trigger is named by the count, e.g. three abilities fire "3".
		Array.ForEach<Image> (unlockedAbilityIcon, i => {
			i.transform.parent.parent.gameObject.SetActive(false);
		});

		for(int i =0;i<abilities.Length;i++)
		{
			string imageName = Utility.CheckImageNameBasedOnGestureType(abilities[i].gestureType);
			if (imageName != string.Empty)
			{
				unlockedAbilityIcon[i].transform.parent.parent.gameObject.SetActive(true);
			unlockedAbilityIcon[i].sprite = Resources.Load<Sprite> ("Images/UI/Ability/"+imageName+"_3");
			}
		}
		unlockedAbilityCountText.text = abilities.Length.ToString();
		animator.SetTrigger(abilities.Length.ToString());
	}

	public void OnAnimationCompleted()
	{
		Destroy (gameObject);
		UIManager.Instance.isCharacterUpgradeInProcess = false;
	}
}
