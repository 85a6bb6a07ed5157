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
			SceneManager.Register(0, "Splash", () => { Root("Loader", typeof(AsynchrounousLoader)); AddSplashServices(); });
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
		static partial void AddSplashServices();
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

		/// <summary>The object at the path under parent, with the missing objects on the way made.</summary>
		internal static GameObject Path(GameObject parent, string path)
		{
			foreach (string name in path.Split('/'))
			{
				Transform next = parent.transform.Find(name);
				parent = next != null ? next.gameObject : Child(parent, name);
			}
			return parent;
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
			GameObject gm = Root("GameManager", typeof(GameManager), typeof(AudioSource), typeof(PlaySoundManager), typeof(ServerTimer),
				typeof(SKApiHandler), typeof(SessionSyncHandler), typeof(AssetBundleHandler), typeof(AsyncPVPController),
				typeof(InappController), typeof(GameDb), typeof(SessionDb));
			GameObject reset = Child(gm, "GameResetUpdate", typeof(GameResetUpdate));
			reset.GetComponent<GameResetUpdate>().AcceptObj = Child(reset, "Accept", typeof(Animator), typeof(Button));
			reset.SetActive(false);
			gm.GetComponent<GameManager>().gameResetUpdateAlertView = reset;
			gm.GetComponent<PlaySoundManager>().backgroundGamePlayMusic = new[] { new AudioClip { name = "BattleMusic" } };
			Root("Assets", typeof(Assets));
			Root("NotificationManager", typeof(NotificationManager));
			Root("LocalNotification", typeof(LocalNotification));
			// Kept with the GameManager across scenes: every scene finds it by name.
			Child(gm, "UnityAdNetwork", typeof(UnityAdNetwork));
			GameObject top = Root("TopMostCanvas", typeof(Canvas), typeof(TopMostCanvas));
			TopMostCanvas topMost = top.GetComponent<TopMostCanvas>();
			topMost.canvas = top.GetComponent<Canvas>();
			topMost.levelTransforms = new[] { Level(top, "Confirm"), Level(top, "Level1"), Level(top, "Level2"), Level(top, "AlertLayer") };
			AddBootServices();
			AddBootPvp();
			Common();
		}

		/// <summary>HudCanvas (a canvas of its own: the HUD and the pop-ups opened over it) / Hud: the HudController,
		/// with the top bar's counter icons that rewards fly to. In the main menu it lies in the main canvas (whose
		/// scaler the HUD adjusts), over the screens; the prefab's is a root canvas. Returns the Hud object.</summary>
		internal static GameObject HudCanvas(GameObject mainCanvas)
		{
			GameObject root = mainCanvas == null ? Root("HudCanvas", typeof(Canvas), typeof(CanvasScaler)) : Child(mainCanvas, "HudCanvas", typeof(Canvas));
			root.tag = "HudCanvas";
			GameObject hud = Child(root, "Hud", typeof(HudController));
			HudController controller = hud.GetComponent<HudController>();
			controller.topHud = Path(hud, "TopHUD");
			GameObject dice = Path(hud, "TopHUD/DicePanel/Panel/DiceCircle");
			controller.DiceText = Child(dice, "DiceText", typeof(Text)).GetComponent<Text>();
			Child(Child(dice, "IconParent"), "Icon", typeof(Animator));
			foreach (string icon in new[] { "CoinsPanel/Panel/CoinsCircle/IconParent/Icon", "GemsPanel/Panel/GemsCircle/IconParent/Icon",
				"LivesPanel/Panel/LivesCircle/IconParent/Icon", "LivesPanel/Panel/LivesCircle/IconParent/Lives", "XpPanel/Panel/IconCircle/Level/IconParent/XpIcon" })
				Path(controller.topHud, icon);
			return hud;
		}

		static void MainMenu()
		{
			Common();
			GameObject canvas = GameObject.Find("Canvas");
			Root("MainMenu", typeof(Canvas), typeof(CanvasScaler), typeof(global::MainMenu)).tag = "MainMenu";
			GameObject hud = HudCanvas(canvas);
			AddMainMenuHome(canvas, hud);
			AddMainMenuStore(canvas, hud);
			AddMainMenuPvp(canvas, hud);
		}
	}
}
