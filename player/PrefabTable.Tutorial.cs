// The tutorial's prefabs: the tutorial and story dialogue boxes, the hint pop-up, the pointing hand, the in-battle
// gesture demonstration and the first-run hero pick.
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static partial void RegisterTutorial()
		{
			Simple("Prefabs/UI/Tutorial/TutorialDialogueView1", typeof(TutorialDialogueView));
			Simple("Prefabs/UI/Tutorial/TutorialDialogueView4", typeof(TutorialDialogueView));
			Simple("Prefabs/UI/Tutorial/GamePlayHintPopUp", typeof(HintPopUp));
			for (int size = 1; size <= 3; size++) Simple("Prefabs/UI/Dialogue/DialogueView-" + size, typeof(DialogueView));
			Resources.RegisterPrefab("Prefabs/GamePlay/Tutorial", () => Tutorial(new GameObject("Tutorial", typeof(TutorialManager))));
			Simple("Prefabs/GamePlay/TutorialBlueCircle", typeof(SpriteRenderer));
			Resources.RegisterPrefab("Prefabs/UI/Tutorial/TutorialHand", () =>
			{
				GameObject hand = new GameObject("TutorialHand") { tag = "TutorialHand" };
				GameObject parent = SceneTable.Child(hand, "Parent", typeof(Animator));
				SceneTable.Child(SceneTable.Child(parent, "Tap"), "Text", typeof(UnityEngine.UI.Text));
				SceneTable.Child(SceneTable.Child(parent, "Drag"), "Text", typeof(UnityEngine.UI.Text));
				return hand;
			});
			Resources.RegisterPrefab("Prefabs/UI/Alerts/HeroSelectionPanel", () =>
			{
				GameObject panel = new GameObject("HeroSelectionPanel", typeof(HeroSelectionController), typeof(Animator));
				HeroSelectionController controller = panel.GetComponent<HeroSelectionController>();
				controller.animator = panel.GetComponent<Animator>();
				controller.content = SceneTable.Child(panel, "Content");
				for (int i = 0; i < 2; i++)
					SceneTable.Child(controller.content, "Hero" + i, typeof(HeroSelectionUINew)).GetComponent<HeroSelectionUINew>().controller = controller;
				return panel;
			});
		}
	}
}
