// The Combat scene: the arena with its spawn points, the HUD canvases, the input and battle helpers, and the
// starters (SKGameStarter for the chosen battle, LocalGameStarter as the test arena when SKGameStarter is off).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class SceneTable
	{
		/// <summary>The hero slots of each team size (enemies stand mirrored on the right).</summary>
		static readonly Vector2[][] SpawnSlots =
		{
			new[] { new Vector2(-4f, -1f) },
			new[] { new Vector2(-3.5f, -2f), new Vector2(-5.5f, 0.5f) },
			new[] { new Vector2(-3f, -2.5f), new Vector2(-5f, -0.5f), new Vector2(-7f, 1.5f) },
			new[] { new Vector2(-3f, -3f), new Vector2(-5f, -1f), new Vector2(-7f, 1f), new Vector2(-4.5f, 2.5f) },
			new[] { new Vector2(-3f, -3f), new Vector2(-5f, -1f), new Vector2(-7f, 1f), new Vector2(-4.5f, 2.5f), new Vector2(-8.5f, -2f) },
		};

		static partial void AddCombat()
		{
			Root("GameStarter", typeof(SKGameStarter), typeof(LocalGameStarter));
			GameObject arena = Root("BattleArena", typeof(ArenaManager), typeof(TurnBasedHandler), typeof(InGameRewardHandler));
			foreach (string points in new[] { "HeroSpawnPoints", "EnemySpawnPoints" })
			{
				GameObject group = Child(arena, points);
				for (int n = 0; n < SpawnSlots.Length; n++)
				{
					GameObject size = Child(group, (n + 1) + "v" + (n + 1));
					foreach (Vector2 slot in SpawnSlots[n]) Child(size, "Point", typeof(SpriteRenderer)).transform.position = slot;
				}
			}
			ArenaManager manager = arena.GetComponent<ArenaManager>();
			GameObject tutorial = PrefabTable.Tutorial(Child(arena, "Tutorial", typeof(TutorialManager)));
			manager.tutorial = tutorial;
			manager.tutorialManager = tutorial.GetComponent<TutorialManager>();
			manager.grassPatchPrefab = Child(arena, "GrassPatch", typeof(CharacterBase));
			manager.grassPatchPrefab.GetComponent<CharacterBase>().Set("baseSprites", PrefabTable.Sprites(5));
			manager.grassPatchPrefab.SetActive(false);

			GameObject canvas = GameObject.Find("Canvas");
			Child(canvas, "Level");
			// The pause screen: its volumes, and Continue and Quit (wired in the editor to ResumeAction and QuitAction).
			PauseScreen pause = Child(canvas, "PauseScreen", typeof(PauseScreen)).GetComponent<PauseScreen>();
			pause.continueButton = Child(pause.gameObject, "continueButton", typeof(Button));
			pause.quitButton = Child(pause.gameObject, "quitButton", typeof(Button));
			PrefabTable.Volumes(pause).SetActive(false);

			HintPopUp hint = Root("HintPopUp", typeof(HintPopUp)).GetComponent<HintPopUp>();
			PrefabTable.Animate(hint);
			GameObject hud = Root("GameUI", typeof(Canvas), typeof(GameUI), typeof(Animator), typeof(AudioSource));
			GameUI gameUI = hud.GetComponent<GameUI>();
			GameObject abilityBars = Child(hud, "AbilityBars");
			Child(Child(abilityBars, "Image"), "ManaBar");
			manager.abilityBars = abilityBars;
			gameUI.ArenaCounterText = Child(hud, "ArenaCounterText", typeof(Text), typeof(Animator)).GetComponent<Text>();
			gameUI.abilities = new TrickItemUI[5];
			for (int i = 0; i < gameUI.abilities.Length; i++) gameUI.abilities[i] = Child(abilityBars, "Ability" + i, typeof(RectTransform), typeof(TrickItemUI)).GetComponent<TrickItemUI>();
			// The auto button (wired in the editor to the arena's AutoPlay), which a battle shows once the heal lesson is done.
			gameUI.autoGame = Child(hud, "autoGame", typeof(Button));
			gameUI.autoGame.GetComponent<Button>().onClick.AddPersistentListener(manager, "AutoPlay");
			// The speed button, hidden as the auto button until a battle shows them.
			manager.animSpeedUpButton = Child(arena, "animSpeedUpButton", typeof(Button)).GetComponent<Button>();
			manager.animSpeedUpButton.gameObject.SetActive(false);
			gameUI.leftCharacterDetails = Child(hud, "LeftCharacterDetails", typeof(DisplayCharacterDetails));
			gameUI.rightCharacterDetails = Child(hud, "RightCharacterDetails", typeof(DisplayCharacterDetails));
			GameObject tricks = Child(hud, "Tricks", typeof(TrickManager));
			manager.tricksManager = gameUI.trickManager = tricks.GetComponent<TrickManager>();
			GameObject helpScreen = Child(hud, "HelpScreen", typeof(HelpScreenUI));
			helpScreen.GetComponent<HelpScreenUI>().hintPopUpView = hint;
			manager.helpScreenUI = helpScreen.GetComponent<HelpScreenUI>();
			// A fighter's abilities, shown over it on a hold: a row for each, copied from the template the panel keeps.
			CharacterInfoPanel info = Child(hud, "CharacterInfoPanel", typeof(CharacterInfoPanel)).GetComponent<CharacterInfoPanel>();
			info.AbilityInfoPopUp = Child(info.gameObject, "AbilityInfoPopUp");
			info.ContentParent = Child(info.AbilityInfoPopUp, "Content");
			info.AbilityPrefab = Child(info.ContentParent, "AbilityInfo", typeof(AbilityItem));
			AbilityItem row = info.AbilityPrefab.GetComponent<AbilityItem>();
			row.unlockText = Child(row.lockObject = Child(info.AbilityPrefab, "lockObject"), "unlockText", typeof(Text)).GetComponent<Text>();
			info.AbilityPrefab.SetActive(false);

			GameObject gameplay = Child(canvas, "GameplayUI", typeof(Canvas), typeof(CanvasScaler), typeof(GameplayUI));
			// The floating texts are copies of these, placed among their siblings.
			manager.gameText = Child(gameplay, "GameText", typeof(Image), typeof(GameText));
			GameObject texts = Child(manager.gameText, "Text");
			Child(texts, "Text", typeof(Text));
			Child(texts, "Outline", typeof(Text), typeof(Outline));
			manager.notReady = Child(gameplay, "NotReady");
			Child(manager.notReady, "Text", typeof(Text));
			manager.readyprefab = Resources.Prefab(() => new GameObject("Ready", typeof(Ready)));
			manager.waitABitDudePrefab = Resources.Prefab(() => new GameObject("WaitABitDude", typeof(WaitABitDude)));
			Child(Child(Child(gameplay, "GameOverPanel"), "Image"), "Text", typeof(Text));
			gameplay.GetComponent<GameplayUI>().gameOverPanel = gameplay.transform.Find("GameOverPanel").gameObject;

			GameObject input = Root("Input", typeof(GestureRecognizer), typeof(HoldTimer), typeof(TouchAndHold));
			GameObject touch = Root("TouchController", typeof(TouchController), typeof(BoxCollider2D));
			manager.touchController = touch.GetComponent<TouchController>();
			touch.GetComponent<TouchController>().boxCollider2D = touch.GetComponent<BoxCollider2D>();
			// The touch area lies over the whole arena, in front of the fighters, on the layer the gesture queries leave out;
			// the camera's raycaster hands it the pointer's events.
			touch.layer = Physics2D.IgnoreRaycastLayer;
			touch.transform.position = new Vector3(0f, 0f, -2f);
			touch.GetComponent<BoxCollider2D>().size = new Vector2(40f, 20f);
			GameObject.Find("Main Camera").AddComponent<UnityEngine.EventSystems.Physics2DRaycaster>();
			GameObject bg = Root("BGZoomIn", typeof(BGZoomIn), typeof(Animator), typeof(AudioSource));
			bg.GetComponent<BGZoomIn>().bgNamesForPvp = new[] { "o122" };
			AnimationClip intro = PrefabTable.Clip(0.5f, "ShowDialogue", null, 1.5f, "StartTheGame", null);
			bg.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().OnTrigger("iPhone", intro).OnTrigger("iPad", intro)
				.OnTrigger("iPhoneX", intro).OnTrigger("ZoomOut", PrefabTable.Clip(1.5f, "ShowGameOverDialogues", null));
			Root("StopWatchManager", typeof(StopWatchManager));
		}
	}
}
