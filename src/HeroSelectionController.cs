/*
 * Fills the hero selection screen with characters that are unlocked forever, one per child slot,
 * and records the chosen id. The id starts at o1276 and changes when a HeroSelectionUINew slot is
 * clicked. When the full door opens, the handler unsubscribes itself. If the tutorial is then in
 * the episode group, it shows a tutorial dialogue whose callback preselects o1276. OnClickOk
 * commits the choice: it completes the tutorial step, unlocks the hero and sets the profile
 * picture, counts an unlock achievement for the character's type, destroys the screen, then loads
 * the age gate panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class HeroSelectionController : MonoBehaviour
{
	public GameObject content;
	public Animator animator;
	public string id = string.Empty;
	void Start()
	{
		CharacterInfo[] characters = GameDb.DB.GetAllCharacters();
		// Keeps only characters whose isUnlockedForever is true; q is just the constant true.
		characters = Array.FindAll(characters, c => {bool q = true;return c.isUnlockedForever == q; });
		int rand = UnityEngine.Random.Range(0, characters.Length);
		// The filtered array is indexed by child position, so there must be at least as many
		// unlocked characters as children, or characters[i] throws an index out of range
		// exception.
		for (int i = 0; i < content.transform.childCount; i++)
		{
			HeroSelectionUINew component = content.transform.GetChild(i).GetComponent<HeroSelectionUINew>();
			component.SetData(characters[i]);
		}
		// The default selection is o1276, the same id SelectTheLeader clicks, so pressing OK
		// without picking uses that hero.
		id = "o1276";
        // The handler removes itself in OnFullDoorOpened, so it runs for one door opening only.
        UIManager.Instance.DoorManagerInstance.OnFullDoorOpened += OnFullDoorOpened;
	}
	public void OnClickOk()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
		TutorialController.Instance.SetTutorialStepCompleted(id);
		GameManager.Instance.GameLaunchedSuccessfully();
		Utility.UnlockCustomCharacterFirstOneTime(id);
		// The picture key is the id plus _1, so o1276 becomes o1276_1.
		SessionDb.DB.profilePic = id + "_1";
		SessionDb.DB.ChangeCharacterPic();
        CharacterInfo info = SessionDb.DB.GetCharacterById(id);
        // A character type other than these five adds no achievement count.
        switch (info.characterType)
        {
 			case WizardController.CharacterType.Might:
                AchievementsController.Instance.AddCountForType(Achievements_Type.MightCharacter, Achievements_SubType.Unlock, 1);
                break;
			case WizardController.CharacterType.Magic:
                AchievementsController.Instance.AddCountForType(Achievements_Type.MagicCharacter, Achievements_SubType.Unlock, 1);
                break;
            case WizardController.CharacterType.Dark:
                AchievementsController.Instance.AddCountForType(Achievements_Type.DarkCharacter, Achievements_SubType.Unlock, 1);
                break;
            case WizardController.CharacterType.Fire:
                AchievementsController.Instance.AddCountForType(Achievements_Type.FireCharacter, Achievements_SubType.Unlock, 1);
                break;
            case WizardController.CharacterType.Science:
                AchievementsController.Instance.AddCountForType(Achievements_Type.ScienceCharacter, Achievements_SubType.Unlock, 1);
			   break;
        }
		// Destroy takes effect at the end of the frame, so the call below still runs.
		Destroy(gameObject);
		GameManager.Instance.LoadAgeGatePanel();
	}

	private void OnFullDoorOpened(Scenes sceneId)
	{
		UIManager.Instance.DoorManagerInstance.OnFullDoorOpened -= OnFullDoorOpened;
		CheckTutorial();
	}

	public void SelectTheLeader()
	{
        for (int i = 0; i < content.transform.childCount; i++)
        {
			HeroSelectionUINew component = content.transform.GetChild(i).GetComponent<HeroSelectionUINew>();
			// Clicks every slot whose id is o1276; if none matches, nothing is selected.
			if (component.id == "o1276")
			{
				component.OnClickCharacter();
			}
		}
	}

	private void CheckTutorial()
	{
		if (TutorialController.Instance.GetTutorialCurrentGroup() == (int)TutorialGroup.Episode)
		{
			GameObject obj = Resources.Load<GameObject>("Prefabs/UI/Tutorial/TutorialDialogueView1");
			GameObject tutobj = Instantiate(obj);
			// Parented without keeping world position and moved last among siblings, so it draws
			// above the rest of the first level transform.
			tutobj.transform.SetParent(TopMostCanvas.Instance.levelTransforms[0], false);
			tutobj.transform.SetAsLastSibling();
			TutorialStep step = TutorialController.Instance.GetStep();
			tutobj.transform.GetComponent<TutorialDialogueView>().SetData(step, false, true);
			tutobj.transform.GetComponent<TutorialDialogueView>().onCallBack += SelectTheLeader;
		}
	}



}
