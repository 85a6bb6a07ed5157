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
			Resources.RegisterPrefab("Prefabs/UI/Alerts/AlertView", () =>
			{
				// The left and right buttons (wired in the editor to OnLeftButtonClick and OnRightButtonClick), each with its label.
				GameObject root = new GameObject("AlertView", typeof(AlertView));
				AlertView alert = root.GetComponent<AlertView>();
				alert.leftButtonObject = SceneTable.Child(root, "leftButtonObject", typeof(Button));
				alert.m_TextLeftButtonl = SceneTable.Child(alert.leftButtonObject, "m_TextLeftButtonl", typeof(Text)).GetComponent<Text>();
				alert.rightButtonObject = SceneTable.Child(root, "rightButtonObject", typeof(Button));
				alert.m_TextRightButtonl = SceneTable.Child(alert.rightButtonObject, "m_TextRightButtonl", typeof(Text)).GetComponent<Text>();
				return root;
			});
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
				// The battle's pause screen in the menu: Continue keeps the volumes and closes the panel (it turns on the
				// panel's Destroy, which removes it at once); there is no battle to quit.
				GameObject root = new GameObject("MainMenuSettings", typeof(PauseScreen), typeof(Destroy));
				PauseScreen settings = root.GetComponent<PauseScreen>();
				Destroy close = root.GetComponent<Destroy>();
				close.destructionTime = 0f;
				close.enabled = false;
				settings.continueButton = SceneTable.Child(root, "continueButton", typeof(Button));
				settings.continueButton.GetComponent<Button>().onClick.AddPersistentListener(settings, "ResumeAction");
				settings.continueButton.GetComponent<Button>().onClick.AddPersistentListener(close, "set_enabled", true);
				settings.quitButton = SceneTable.Child(root, "quitButton", typeof(Button));
				settings.quitButton.SetActive(false);
				return Volumes(settings);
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

		/// <summary>The volumes of the pause screen and the menu settings: each slider's move sets its volume, as the editor
		/// wired them; each mute button (wired in the editor to MuteSoundAction and MuteMusicAction) shows its label.</summary>
		internal static GameObject Volumes(PauseScreen settings)
		{
			GameObject root = settings.gameObject;
			settings.soundSlider = SceneTable.Child(root, "soundSlider", typeof(Slider)).GetComponent<Slider>();
			settings.soundSlider.onValueChanged.AddPersistentListener(settings, "ChangeSoundVolume");
			settings.musicSlider = SceneTable.Child(root, "musicSlider", typeof(Slider)).GetComponent<Slider>();
			settings.musicSlider.onValueChanged.AddPersistentListener(settings, "ChangeMusicVolume");
			settings.soundBG = SceneTable.Child(root, "soundBG", typeof(Image), typeof(Button)).GetComponent<Image>();
			settings.soundMuteText = SceneTable.Child(settings.soundBG.gameObject, "soundMuteText", typeof(Text)).GetComponent<Text>();
			settings.musicBG = SceneTable.Child(root, "musicBG", typeof(Image), typeof(Button)).GetComponent<Image>();
			settings.musicMuteText = SceneTable.Child(settings.musicBG.gameObject, "musicMuteText", typeof(Text)).GetComponent<Text>();
			return root;
		}

		/// <summary>A prefab of one root object with the given components.</summary>
		internal static void Simple(string path, params System.Type[] components)
		{
			Resources.RegisterPrefab(path, () => new GameObject(System.IO.Path.GetFileName(path), components));
		}
	}
}
