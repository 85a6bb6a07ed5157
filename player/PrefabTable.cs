// The stand-in player's prefab table: for each Resources prefab path that a job opens, the root object and its
// components with the inspector values the code needs. Blank placeholders fill the other serialized engine fields.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class PrefabTable
	{
		public static void Register()
		{
			Resources.RegisterPrefab("Prefabs/UI/DoorLoading/Doors", () =>
			{
				GameObject root = new GameObject("Doors");
				SceneTable.Child(root, "Door", typeof(DoorManager));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/HudCanvas", () => SceneTable.HudCanvas().transform.root.gameObject);
			Simple("Prefabs/UI/Alerts/AlertView", typeof(AlertView));
			Resources.RegisterPrefab("Prefabs/UI/Alerts/ProfileNameAlert", () =>
			{
				GameObject root = new GameObject("ProfileNameAlert", typeof(ProfileNameAlert));
				ProfileNameAlert alert = root.GetComponent<ProfileNameAlert>();
				alert._selectAvatarObject = SceneTable.Child(SceneTable.Child(root, "Content"), "SelectAvatar", typeof(SelectAvatar));
				// The name field shows what is typed in the name the alert reads, and its placeholder while empty.
				alert.inputField = SceneTable.Child(root, "inputField", typeof(InputField)).GetComponent<InputField>();
				alert.inputField.textComponent = alert.userName = SceneTable.Child(alert.inputField.gameObject, "userName", typeof(Text)).GetComponent<Text>();
				alert.inputField.placeholder = alert.placeHolder = SceneTable.Child(alert.inputField.gameObject, "placeHolder", typeof(Text)).GetComponent<Text>();
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/Settings/MainMenuSettings", () =>
			{
				// The battle's pause screen in the menu: Continue keeps the volumes and hides the panel; there is no battle to quit.
				GameObject root = new GameObject("MainMenuSettings", typeof(PauseScreen));
				PauseScreen settings = root.GetComponent<PauseScreen>();
				settings.continueButton = SceneTable.Child(root, "continueButton", typeof(Button));
				settings.continueButton.GetComponent<Button>().onClick.AddPersistentListener(settings, "ResumeAction");
				settings.continueButton.GetComponent<Button>().onClick.AddPersistentListener(root, "SetActive", false);
				settings.quitButton = SceneTable.Child(root, "quitButton", typeof(Button));
				settings.quitButton.SetActive(false);
				// A slider's move sets its volume, as the editor wired them.
				settings.soundSlider = SceneTable.Child(root, "soundSlider", typeof(Slider)).GetComponent<Slider>();
				settings.soundSlider.onValueChanged.AddPersistentListener(settings, "ChangeSoundVolume");
				settings.musicSlider = SceneTable.Child(root, "musicSlider", typeof(Slider)).GetComponent<Slider>();
				settings.musicSlider.onValueChanged.AddPersistentListener(settings, "ChangeMusicVolume");
				return root;
			});
			RegisterHome();
			RegisterStore();
			RegisterPvp();
			RegisterCombat();
			RegisterCharacters();
			RegisterTutorial();
			RegisterServices();
		}

		// Each area of the game registers its prefabs in a file of its own (PrefabTable.<Area>.cs).
		static partial void RegisterHome();
		static partial void RegisterStore();
		static partial void RegisterPvp();
		static partial void RegisterCombat();
		static partial void RegisterCharacters();
		static partial void RegisterTutorial();
		static partial void RegisterServices();

		/// <summary>A prefab of one root object with the given components.</summary>
		internal static void Simple(string path, params System.Type[] components)
		{
			Resources.RegisterPrefab(path, () => new GameObject(System.IO.Path.GetFileName(path), components));
		}
	}
}
