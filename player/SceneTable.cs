// The stand-in player's scene table: for each scene of the build, the root objects and the components the code looks
// up on them (by name, tag or type), with the inspector values it needs. Blank placeholders fill the other
// serialized engine fields.
using System;
using System.Linq;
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

		/// <summary>HudCanvas, a root canvas of its own as the prefab's (the store clears the main canvas) / Panel, where the
		/// pop-ups opened over the HUD go (home clears it but for the HUD) / Hud: the HudController, whose parts lie in its
		/// first three children (the top bar with its counters and buttons, the token bar, the blocker), as the store clears
		/// the rest. Returns the Hud object.</summary>
		internal static GameObject HudCanvas()
		{
			GameObject root = Root("HudCanvas", typeof(Canvas), typeof(CanvasScaler));
			root.tag = "HudCanvas";
			GameObject hud = Child(Child(root, "Panel"), "Hud", typeof(HudController));
			HudController controller = hud.GetComponent<HudController>();
			controller.topHud = Path(hud, "TopHUD");
			controller.tokenTopHud = Child(hud, "TokenTopHUD");
			controller._hudBloker = Child(hud, "HudBlocker");
			// The back and settings buttons (wired in the editor to BackClick and SettingsTap).
			controller.BackButton = Child(controller.topHud, "BackButton", typeof(Button));
			controller.SettingButton = Child(controller.topHud, "SettingButton", typeof(Button));
			GameObject dice = Path(hud, "TopHUD/DicePanel/Panel/DiceCircle");
			controller.DiceText = Child(dice, "DiceText", typeof(Text)).GetComponent<Text>();
			Child(Child(dice, "IconParent"), "Icon", typeof(Animator));
			foreach (string icon in new[] { "CoinsPanel/Panel/CoinsCircle/IconParent/Icon", "GemsPanel/Panel/GemsCircle/IconParent/Icon",
				"LivesPanel/Panel/LivesCircle/IconParent/Icon", "LivesPanel/Panel/LivesCircle/IconParent/Lives", "XpPanel/Panel/IconCircle/Level/IconParent/XpIcon" })
				Path(controller.topHud, icon);
			// The other parts: the token counters in the token bar, the rest in the top bar.
			foreach (System.Reflection.FieldInfo f in typeof(HudController).GetFields())
				if (f.GetValue(controller) == null && !f.IsDefined(typeof(HideInInspector), false) && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)))
				{
					bool token = new[] { "token", "science", "fire", "dark", "might", "magic" }.Any(f.Name.StartsWith);
					GameObject part = Child(token ? controller.tokenTopHud : controller.topHud, f.Name);
					f.SetValue(controller, f.FieldType == typeof(GameObject) ? part : (object)(part.GetComponent(f.FieldType) ?? part.AddComponent(f.FieldType)));
				}
			return hud;
		}

		static void MainMenu()
		{
			Common();
			GameObject canvas = GameObject.Find("Canvas");
			Root("MainMenu", typeof(Canvas), typeof(CanvasScaler), typeof(global::MainMenu)).tag = "MainMenu";
			GameObject hud = HudCanvas();
			AddMainMenuHome(canvas, hud);
			AddMainMenuStore(canvas, hud);
			AddMainMenuPvp(canvas, hud);
		}
	}
}
