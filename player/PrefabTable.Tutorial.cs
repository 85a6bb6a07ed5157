// The tutorial's prefabs: the tutorial and story dialogue boxes, the hint pop-up, the pointing hand, the in-battle
// gesture demonstration and the first-run hero pick.
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static partial void RegisterTutorial()
		{
			// Only views 1 and 4 are registered; both use TutorialDialogueView.
			Tagged("Prefabs/UI/Tutorial/TutorialDialogueView1", typeof(TutorialDialogueView));
			Tagged("Prefabs/UI/Tutorial/TutorialDialogueView4", typeof(TutorialDialogueView));
			Resources.RegisterPrefab("Prefabs/UI/Tutorial/GamePlayHintPopUp", () =>
			{
				// The hint shares the TutorialDialogue tag with the boxes Tagged makes, so a
				// search by that tag finds it too.
				GameObject popUp = new GameObject("GamePlayHintPopUp", typeof(HintPopUp)) { tag = "TutorialDialogue" };
				Animate(popUp.GetComponent<HintPopUp>());
				return popUp;
			});
			// A story dialogue's box, with its Next and Skip.
			foreach (string name in new[] { "DialogueView-1", "DialogueView-2", "DialogueView-3" })
				Resources.RegisterPrefab("Prefabs/UI/Dialogue/" + name, () =>
				{
					// Each lambda captures its own name, since a foreach variable is new on every
					// pass; the DialogueView-2 factory therefore names its object DialogueView-2.
					DialogueView view = new GameObject(name, typeof(DialogueView)).GetComponent<DialogueView>();
					Child<UnityEngine.UI.Button>(view.gameObject, "NextButton").onClick.AddPersistentListener(view, "NextButtonClick");
					Child<UnityEngine.UI.Button>(view.gameObject, "SkipButton").onClick.AddPersistentListener(view, "SkipButtonClick");
					return view.gameObject;
				});
			Resources.RegisterPrefab("Prefabs/GamePlay/Tutorial", () =>
			{
				GameObject tutorial = Tutorial(new GameObject("Tutorial", typeof(TutorialManager)));
				// transform.Find looks only at direct children, so the tree from Tutorial must
				// have a child named exactly Gesture. Otherwise Find returns null and reading
				// gameObject throws.
				tutorial.GetComponent<TutorialManager>().GestureText = SceneTable.Child(tutorial.transform.Find("Gesture").gameObject, "GestureText", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
				return tutorial;
			});
			Simple("Prefabs/GamePlay/TutorialBlueCircle", typeof(SpriteRenderer));
			Resources.RegisterPrefab("DragDropAbilityV2", () =>
			{
				GameObject card = new GameObject("DragDropAbilityV2");
				// The box sits at Box/box, so box.transform.parent is Box, and box-line is made as
				// box's sibling after it.
				GameObject box = SceneTable.Child(SceneTable.Child(card, "Box"), "box", typeof(UnityEngine.UI.Image));
				SceneTable.Child(box, "Text", typeof(UnityEngine.UI.Text));
				SceneTable.Child(box.transform.parent.gameObject, "box-line", typeof(UnityEngine.UI.Image));
				return card;
			});
			Resources.RegisterPrefab("Prefabs/UI/Tutorial/TutorialHand", () =>
			{
				GameObject hand = new GameObject("TutorialHand") { tag = "TutorialHand" };
				// The Tap and Drag labels both sit under Parent, which carries the only Animator
				// in the hand.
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
				// There are two hero choices, Hero0 and Hero1, and each is given a back reference
				// to the controller.
				for (int i = 0; i < 2; i++)
					SceneTable.Child(controller.content, "Hero" + i, typeof(HeroSelectionUINew)).GetComponent<HeroSelectionUINew>().controller = controller;
				return panel;
			});
		}

		/// <summary>The hint pop-up's animator on its own object: each show clip starts with OnShowStart (the text is set
		/// then), each hide clip ends with OnHideFinished; its text stands in the panel that the hide switches off.</summary>
		internal static void Animate(HintPopUp hint)
		{
			// The cast holds because the child is asked for a RectTransform, which takes the place
			// of its plain Transform.
			hint.animationPanel = (RectTransform)Child(hint.gameObject, "animationPanel", typeof(RectTransform)).transform;
			hint.descriptionText = Child<UnityEngine.UI.Text>(hint.animationPanel.gameObject, "descriptionText");
			RuntimeAnimatorController clips = new RuntimeAnimatorController();
			foreach (string show in new[] { "TopLeftCorner_Show", "BottomCenter_Show", "BottomCentre_AboveAbility" }) clips.OnTrigger(show, Clip(0f, "OnShowStart", null));
			// The hide names follow no single rule: BottomCentre_AboveAbilityHide has no
			// underscore before Hide, unlike the other two, so triggers must use these exact
			// names.
			foreach (string hide in new[] { "TopLeftCorner_Hide", "BottomCenter_Hide", "BottomCentre_AboveAbilityHide" }) clips.OnTrigger(hide, Clip(0.5f, "OnHideFinished", null));
			hint.animator = hint.gameObject.AddComponent<Animator>();
			hint.animator.runtimeAnimatorController = clips;
		}

		/// <summary>A tutorial box, tagged as Utility.RemoveTutorialDialogue finds it.</summary>
		static void Tagged(string path, System.Type view)
		{
			// The object takes the path's last part as its name:
			// "Prefabs/UI/Tutorial/TutorialDialogueView1" gives TutorialDialogueView1.
			Resources.RegisterPrefab(path, () => new GameObject(System.IO.Path.GetFileName(path), view) { tag = "TutorialDialogue" });
		}
	}
}
