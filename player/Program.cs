// The start of the stand-in player: starts the stand-in server (unless GAME_SERVER_URL is set), registers the
// scene and prefab tables, loads the first scene, then runs the commands read from standard input:
//   wait S                      run S seconds of frames (none in the background); the server's clock passes S too
//   call [PATH] Type.Method [args] call a public method of that type's component on the object at PATH (or up its
//                               parents), or else of the first live one, as a button at PATH wired to it in the editor does
//   show                        print the live objects with the text they show and the controls to touch
//   tap PATH                    touch the object and let go (a button, a toggle, pointer handlers, or the arena)
//   hold PATH S                 touch the object, keep it still for S seconds of frames, and let go
//   drag PATH PATH              drag the first object to where the second is seen
//   set PATH VALUE              type into an input field, or move a slider
//   pause / resume              the app goes to the background and comes back
//   arena                       open the Combat scene as the editor does, with SKGameStarter off: the test arena
//   network off / network on    the device goes offline (no requests reach a server) and back online
//   quit                        end
// A PATH is the object's path as show prints it; NAME#2 is the second of the siblings named NAME.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			using (Boot boot = Boot.Start())
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					if (line == "quit") break;
					try { Console.Write(Run(line)); }
					catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
				}
				Application.Quit();
				FrameLoop.Step();
			}
			return 0;
		}

		static bool paused;
		static Program() { FrameLoop.OnReset += () => paused = false; }

		/// <summary>Runs one command of the command loop; returns what it prints.</summary>
		public static string Run(string line)
		{
			string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// A touch reaches the screen in the next frame, after the Start of what the last frame made; show lists what it meets.
			if (parts[0] == "call" || parts[0] == "tap" || parts[0] == "hold" || parts[0] == "drag" || parts[0] == "set" || parts[0] == "show") FrameLoop.RunStarts();
			switch (parts[0])
			{
				case "wait":
					float seconds = float.Parse(parts[1], CultureInfo.InvariantCulture);
					// In the background the app runs no frames; the time passes all the same.
					Boot.Pass(() => { if (!paused) FrameLoop.RunSeconds(seconds); }, seconds);
					return "";
				case "network":
					Application.NetworkOff = parts[1] == "off";
					return "";
				case "show":
					return Show();
				case "call":
					int at = Array.FindIndex(parts, 1, IsMethod);
					if (at < 0) throw new ArgumentException("no Type.Method in " + line);
					return Call(at == 1 ? null : Find(Join(parts, 1, at)), parts[at], parts.Skip(at + 1).ToArray()) + "\n";
				case "tap":
					return Tap(Find(Join(parts, 1, parts.Length))) + "\n";
				case "hold":
					float held = float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
					GameObject pressed = Find(Join(parts, 1, parts.Length - 1));
					string said = null;
					Boot.Pass(() => said = Tap(pressed, held));
					return said + "\n";
				case "drag":
					for (int k = 2; k < parts.Length; k++)
					{
						GameObject from = TryFind(Join(parts, 1, k)), to = TryFind(Join(parts, k, parts.Length));
						if (from != null && to != null) return Drag(from, to) + "\n";
					}
					throw new ArgumentException("drag needs the paths of two objects");
				case "set":
					for (int k = parts.Length; k > 1; k--)
					{
						GameObject target = TryFind(Join(parts, 1, k));
						if (target != null) return Set(target, Join(parts, k, parts.Length)) + "\n";
					}
					throw new ArgumentException("no object at " + line.Substring(4));
				case "pause":
				case "resume":
					if (paused == (parts[0] == "pause")) return "";
					paused = !paused;
					if (paused) { FrameLoop.Broadcast("OnApplicationFocus", false); FrameLoop.Broadcast("OnApplicationPause", true); }
					else { FrameLoop.Broadcast("OnApplicationPause", false); FrameLoop.Broadcast("OnApplicationFocus", true); }
					return "";
				case "arena":
					UnityEngine.SceneManagement.SceneManager.sceneLoaded += StarterOff;
					GameManager.Instance.LoadScene(Scenes.Combat);
					return "";
				default:
					return "unknown command: " + parts[0] + "\n";
			}
		}

		static void StarterOff(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= StarterOff;
			UnityEngine.Object.FindObjectOfType<SKGameStarter>().enabled = false;
		}

		static string Join(string[] parts, int from, int to) { return string.Join(" ", parts, from, to - from); }

		static bool IsMethod(string token)
		{
			int dot = token.LastIndexOf('.');
			Type type = dot > 0 ? typeof(GameManager).Assembly.GetType(token.Substring(0, dot)) : null;
			return type != null && type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(m => m.Name == token.Substring(dot + 1));
		}

		/// <summary>Calls a public method of the component of a type on the object or up its parents (or else of the first
		/// live one), with the arguments converted, as the object's button wired to it does: a button or toggle on that
		/// object that a touch would not reach ignores it.</summary>
		public static string Call(GameObject on, string target, string[] args)
		{
			int dot = target.LastIndexOf('.');
			string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
			Type type = typeof(GameManager).Assembly.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
			Component target0 = (on == null ? UnityEngine.Object.FindObjectOfType(type) : on.GetComponentsInParent(type, true).FirstOrDefault()) as Component
				?? throw new ArgumentException("no live " + typeName + (on == null ? "" : " on or above " + PathOf(on.transform)));
			if (Untouchable(on ?? target0.gameObject) is string why) return "ignored: " + why;
			MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
				?? throw new ArgumentException("no method " + target + " for " + args.Length + " arguments");
			ParameterInfo[] ps = method.GetParameters();
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
			object result = method.Invoke(target0, values);
			return "called " + target + (result == null ? "" : " -> " + result);
		}

		/// <summary>Why a touch would not reach the object (inactive, or its button, toggle or field not interactable), or null.</summary>
		static string Untouchable(GameObject go)
		{
			if (!go.activeInHierarchy) return PathOf(go.transform) + " is not active";
			Selectable control = go.GetComponent<Selectable>();
			return control != null && !control.IsInteractable() ? PathOf(go.transform) + " is not interactable" : null;
		}

		/// <summary>A touch on the object and its release: in the UI, the pointer handlers up from it get down, up and
		/// click (a button clicks, a toggle flips); in the arena, the screen is pressed where the main camera sees it,
		/// for a frame, or held still there for the seconds of a hold.</summary>
		public static string Tap(GameObject go, float hold = 0f)
		{
			if (Untouchable(go) is string why) return "ignored: " + why;
			PointerEventData data = Pointer(go, ScreenPoint(go));
			// In the arena the pointer's events go to what the event system's raycast meets first there.
			GameObject target = go.GetComponentInParent<Canvas>() != null ? go : FirstHit(data);
			Press(data.position, true);
			Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			FrameLoop.RunSeconds(Math.Max(hold, FrameLoop.FrameTime));
			Press(data.position, false);
			Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
			Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
			FrameLoop.Step();
			return (hold > 0f ? "held " : "tapped ") + PathOf(go.transform);
		}

		/// <summary>Presses the first object, drags it over the frames to where the second is seen and lets go there.</summary>
		public static string Drag(GameObject from, GameObject to)
		{
			if (Untouchable(from) is string why) return "ignored: " + why;
			Vector2 start = ScreenPoint(from), end = ScreenPoint(to);
			PointerEventData data = Pointer(from, start);
			Press(start, true);
			Send<IPointerDownHandler>(from, h => h.OnPointerDown(data));
			Send<IBeginDragHandler>(from, h => h.OnBeginDrag(data));
			const int steps = 5;
			for (int i = 1; i <= steps; i++)
			{
				FrameLoop.Step();
				Vector2 next = Vector2.Lerp(start, end, i / (float)steps);
				data.delta = next - data.position;
				data.position = next;
				Input.mousePosition = next;
				Send<IDragHandler>(from, h => h.OnDrag(data));
			}
			FrameLoop.Step();
			Press(end, false);
			Send<IPointerUpHandler>(from, h => h.OnPointerUp(data));
			Send<IEndDragHandler>(from, h => h.OnEndDrag(data));
			FrameLoop.Step();
			return "dragged " + PathOf(from.transform) + " to " + PathOf(to.transform);
		}

		/// <summary>Types the text into an input field (its edit ends), or moves a slider to the value.</summary>
		public static string Set(GameObject go, string value)
		{
			if (Untouchable(go) is string why) return "ignored: " + why;
			if (go.GetComponent<InputField>() is InputField field && field.IsInteractable())
			{
				field.text = value;
				field.onEndEdit.Invoke(field.text);
			}
			else if (go.GetComponent<Slider>() is Slider slider && slider.IsInteractable()) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
			else return "ignored: no input field or slider at " + PathOf(go.transform);
			FrameLoop.Step();
			return "set " + PathOf(go.transform) + " to " + value;
		}

		static void Press(Vector2 at, bool down)
		{
			Input.mousePosition = at;
			Input.SetMouseButton(0, down);
		}

		static PointerEventData Pointer(GameObject go, Vector2 at)
		{
			Canvas canvas = go.GetComponentInParent<Canvas>();
			return new PointerEventData(EventSystem.current) { position = at, pressEventCamera = canvas == null ? null : canvas.worldCamera };
		}

		static GameObject FirstHit(PointerEventData data)
		{
			List<RaycastResult> hits = new List<RaycastResult>();
			if (EventSystem.current != null) EventSystem.current.RaycastAll(data, hits);
			return hits.Count > 0 ? hits[0].gameObject : null;
		}

		/// <summary>The first handler of the kind on the object or up its parents, live and enabled, as Unity's events
		/// reach it.</summary>
		static void Send<T>(GameObject go, Action<T> send) where T : class
		{
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
			{
				T[] handlers = t.GetComponents<Component>().OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
				if (handlers.Length == 0) continue;
				foreach (T h in handlers) send(h);
				return;
			}
		}

		/// <summary>Where the object is seen on the screen: a UI object where its canvas shows it, an object of the arena
		/// (the middle of its collider) where the main camera sees it.</summary>
		static Vector2 ScreenPoint(GameObject go)
		{
			Canvas canvas = go.GetComponentInParent<Canvas>();
			Camera seen = EventSystem.EventCamera(canvas);
			if (canvas != null) return seen == null ? (Vector2)go.transform.position : (Vector2)seen.WorldToScreenPoint(go.transform.position);
			Collider2D collider = go.GetComponents<Collider2D>().FirstOrDefault(c => c.enabled);
			Vector3 world = collider != null ? collider.bounds.center : go.transform.position;
			return Camera.main == null ? (Vector2)world : (Vector2)Camera.main.WorldToScreenPoint(world);
		}

		static object Convert(string text, Type type)
		{
			if (type.IsEnum) return Enum.Parse(type, text);
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>The live root objects, and under each the path and text of every text it shows and every control
		/// that a touch reaches (buttons, toggles, input fields, sliders, pointer and drag handlers, fighters).</summary>
		public static string Show()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
			{
				sb.Append(PathOf(root.transform)).AppendLine();
				ShowUnder(root.transform, sb);
			}
			return sb.ToString();
		}

		static void ShowUnder(Transform t, System.Text.StringBuilder sb)
		{
			if (!t.gameObject.activeInHierarchy) return;
			foreach (Text text in t.GetComponents<Text>())
				if (text.enabled && !string.IsNullOrEmpty(text.text)) sb.Append("  ").Append(PathOf(t)).Append(": ").Append(text.text).AppendLine();
			if (Control(t.gameObject) is string control) sb.Append("  ").Append(PathOf(t)).Append(" [").Append(control).Append(']').AppendLine();
			foreach (Transform child in Children(t)) ShowUnder(child, sb);
		}

		/// <summary>What a touch finds on the object, or null.</summary>
		static string Control(GameObject go)
		{
			string off = go.GetComponent<Selectable>() is Selectable s && !s.IsInteractable() ? ", not interactable" : "";
			if (go.GetComponent<Toggle>() is Toggle toggle) return "toggle " + (toggle.isOn ? "on" : "off") + off;
			if (go.GetComponent<InputField>() is InputField field) return "input field \"" + field.text + "\"" + off;
			if (go.GetComponent<Slider>() is Slider slider) return "slider " + slider.value.ToString(CultureInfo.InvariantCulture) + off;
			if (go.GetComponent<Button>() is Button button) return "button" + off + (button.onClick.ListenerCount == 0 ? ", wired in the editor: call its method" : "");
			MonoBehaviour[] handlers = go.GetComponents<MonoBehaviour>().Where(b => b.enabled && (b is IPointerDownHandler || b is IPointerUpHandler || b is IPointerClickHandler
				|| b is IBeginDragHandler || b is IDragHandler || b is IEndDragHandler)).ToArray();
			if (handlers.Length > 0) return (handlers.Any(h => h is IBeginDragHandler) ? "drag" : "touch") + ": " + string.Join(", ", handlers.Select(h => h.GetType().Name));
			if (go.GetComponent<WizardController>() is WizardController fighter && go.GetComponentInParent<Canvas>() == null)
				return "fighter " + fighter.team + (fighter.IsDead ? ", dead" : ", health " + fighter.health.ToString("0.#", CultureInfo.InvariantCulture)
					+ (fighter.AttackReady && !fighter.attacking ? ", ready" : ""));
			return null;
		}

		/// <summary>The object's path as show prints it: the names from its root, NAME#2 for the second sibling of a name.</summary>
		public static string PathOf(Transform t)
		{
			Transform[] siblings = Siblings(t.parent);
			int n = siblings.Take(Array.IndexOf(siblings, t)).Count(s => s.name == t.name);
			string name = n == 0 ? t.name : t.name + "#" + (n + 1);
			return t.parent == null ? name : PathOf(t.parent) + "/" + name;
		}

		static Transform[] Siblings(Transform parent)
		{
			return parent != null ? Children(parent) : UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(r => r.parent == null).ToArray();
		}

		static Transform[] Children(Transform t) { return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray(); }

		/// <summary>The live object at a path as show prints it, or null.</summary>
		public static GameObject TryFind(string path)
		{
			Transform at = null;
			foreach (string part in path.Split('/'))
			{
				int hash = part.LastIndexOf('#');
				string name = part;
				int n = 1;
				if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int k)) { name = part.Substring(0, hash); n = k; }
				at = Siblings(at).Where(s => s.name == name).Skip(n - 1).FirstOrDefault();
				if (at == null) return null;
			}
			return at?.gameObject;
		}

		static GameObject Find(string path) { return TryFind(path) ?? throw new ArgumentException("no object at " + path); }
	}
}
