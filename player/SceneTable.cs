// The stand-in player's scene table: for each scene of the build, the root objects and the components the code looks
// up on them (by name, tag or type), with the inspector values it needs. Blank placeholders fill the other
// serialized engine fields.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
	public static partial class SceneTable
	{
		public static void Register()
		{
			SceneManager.Register(0, "Splash", () => Root("Loader", typeof(AsynchrounousLoader)));
			SceneManager.Register((int)Scenes.Boot, "Boot", Boot);
			SceneManager.Register((int)Scenes.MainMenu, "MainMenu", MainMenu);
			SceneManager.Register((int)Scenes.Combat, "Combat", Combat);
		}

		// Each area of the game adds what its scenes hold in a file of its own (SceneTable.<Area>.cs).
		static partial void AddMainMenuHome(GameObject canvas, GameObject hud);
		static partial void AddMainMenuStore(GameObject canvas, GameObject hud);
		static partial void AddMainMenuPvp(GameObject canvas, GameObject hud);
		static partial void AddCombat();
		static partial void AddBootServices();
		static partial void AddBootPvp();

		static void Combat()
		{
			Common();
			AddCombat();
		}

		/// <summary>A root object with the given components.</summary>
		internal static GameObject Root(string name, params Type[] components)
		{
			return new GameObject(name, components);
		}

		/// <summary>A child object with the given components.</summary>
		internal static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static RectTransform Level(GameObject parent, string name) { return (RectTransform)Child(parent, name).transform; }

		static void Common()
		{
			Root("Main Camera", typeof(Camera)).tag = "MainCamera";
			Root("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
			Root("UIManager", typeof(UIManager));
			Root("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(MainCanvas));
		}

		static void Boot()
		{
			Root("GameManager", typeof(GameManager), typeof(AudioSource), typeof(PlaySoundManager), typeof(ServerTimer),
				typeof(SKApiHandler), typeof(SessionSyncHandler), typeof(AssetBundleHandler), typeof(AsyncPVPController),
				typeof(InappController), typeof(GameDb), typeof(SessionDb));
			Root("Assets", typeof(Assets));
			Root("NotificationManager", typeof(NotificationManager));
			Root("LocalNotification", typeof(LocalNotification));
			Root("UnityAdNetwork", typeof(UnityAdNetwork));
			GameObject top = Root("TopMostCanvas", typeof(Canvas), typeof(TopMostCanvas));
			TopMostCanvas topMost = top.GetComponent<TopMostCanvas>();
			topMost.canvas = top.GetComponent<Canvas>();
			topMost.levelTransforms = new[] { Level(top, "Confirm"), Level(top, "Level1"), Level(top, "Level2"), Level(top, "AlertLayer") };
			AddBootServices();
			AddBootPvp();
			Common();
		}

		static void MainMenu()
		{
			Common();
			GameObject canvas = GameObject.Find("Canvas");
			canvas.AddComponent<global::MainMenu>();
			canvas.tag = "MainMenu";
			GameObject hud = Root("HudCanvas", typeof(Canvas), typeof(HudController));
			hud.tag = "HudCanvas";
			GameObject dice = Child(hud, "Dice");
			hud.GetComponent<HudController>().DiceText = Child(dice, "DiceText", typeof(Text)).GetComponent<Text>();
			Child(Child(dice, "IconParent"), "Icon", typeof(Animator));
			AddMainMenuHome(canvas, hud);
			AddMainMenuStore(canvas, hud);
			AddMainMenuPvp(canvas, hud);
		}
	}
}
