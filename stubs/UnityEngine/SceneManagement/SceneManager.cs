// Stand-in for Unity's SceneManager: scenes are built from a table that the start registers (no scene files here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Keeps one active scene and a table of registered entries. A load call queues a request,
	/// which ProcessPending carries out once its operation allows activation. Load then destroys
	/// the old roots on a Single load, builds the entry with lifecycle calls suspended, and only
	/// afterwards activates the new roots.
	/// </summary>
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly int index;
		readonly string sceneName;
		internal Scene(int index, string name) { this.index = index; sceneName = name; }
		public int buildIndex { get { return index; } }
		public string name { get { return sceneName; } }
		public bool isLoaded { get { return sceneName != null; } }
		public bool IsValid() { return sceneName != null; }
		public int handle { get { return index; } }
		public GameObject[] GetRootGameObjects() { return GameObject.Live.Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray(); }
		public static bool operator ==(Scene a, Scene b) { return a.index == b.index && a.sceneName == b.sceneName; }
		public static bool operator !=(Scene a, Scene b) { return !(a == b); }
		public override bool Equals(object o) { return o is Scene s && s == this; }
		public override int GetHashCode() { return index; }
	}

	public static class SceneManager
	{
		sealed class Entry { public int index; public string name; public Action build; }
		sealed class Pending { public Entry entry; public LoadSceneMode mode; public AsyncOperation op; }

		static readonly List<Entry> table = new List<Entry>();
		static readonly List<Pending> pending = new List<Pending>();
		static Scene active;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		/// <summary>The start's scene table: the build index, the name, and what builds the scene's root objects.</summary>
		public static void Register(int buildIndex, string name, Action build)
		{
			table.RemoveAll(e => e.index == buildIndex);
			table.Add(new Entry { index = buildIndex, name = name, build = build });
		}

		public static int sceneCount { get { return active.IsValid() ? 1 : 0; } }
		public static int sceneCountInBuildSettings { get { return table.Count; } }
		public static Scene GetActiveScene() { return active; }
		/// <summary>
		/// Any index gives the active scene here, while Unity throws for an index outside the
		/// loaded scenes.
		/// </summary>
		public static Scene GetSceneAt(int index) { return active; }
		public static Scene GetSceneByName(string name) { return active.name == name ? active : default(Scene); }
		/// <summary>
		/// Unity makes a loaded scene active. Here nothing changes, and only the scene that is
		/// already active gives true.
		/// </summary>
		public static bool SetActiveScene(Scene scene) { return scene == active; }

		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(Find(e => e.index == sceneBuildIndex, sceneBuildIndex.ToString()), mode); }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(Find(e => e.name == sceneName, sceneName), mode); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(Find(e => e.index == sceneBuildIndex, sceneBuildIndex.ToString()), mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(Find(e => e.name == sceneName, sceneName), mode); }
		/// <summary>
		/// Nothing is unloaded here, unlike Unity; the operation returned is already finished.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName) { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }
		public static AsyncOperation UnloadSceneAsync(Scene scene) { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }

		static Entry Find(Predicate<Entry> match, string what)
		{
			Entry e = table.Find(match);
			if (e == null) throw new ArgumentException("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
			return e;
		}

		static AsyncOperation Queue(Entry entry, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			op.progress = 0.9f;
			pending.Add(new Pending { entry = entry, mode = mode, op = op });
			return op;
		}

		/// <summary>Loads the scenes asked for in the frame before; called by the frame loop.</summary>
		internal static void ProcessPending()
		{
			foreach (Pending p in pending.ToArray())
			{
				if (!p.op.allowSceneActivation) continue;
				pending.Remove(p);
				Load(p.entry, p.mode);
				p.op.Finish();
			}
		}

		/// <summary>Loads a scene at once: drops the objects not kept on load, builds the new roots, then wakes them.</summary>
		public static void LoadNow(int buildIndex) { Load(Find(e => e.index == buildIndex, buildIndex.ToString()), LoadSceneMode.Single); }

		static void Load(Entry entry, LoadSceneMode mode)
		{
			Scene old = active;
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in GameObject.Live.ToArray())
					if (go.transform.parent == null && !go.keptOnLoad) FrameLoop.DestroyNow(go);
				if (old.IsValid()) sceneUnloaded?.Invoke(old);
				active = new Scene(entry.index, entry.name);
			}
			HashSet<GameObject> before = new HashSet<GameObject>(GameObject.Live);
			Lifecycle.suspended++;
			try
			{
				entry.build?.Invoke();
				foreach (GameObject go in GameObject.Live.ToArray())
					if (!before.Contains(go) && go.transform.parent == null) Cloner.FillPlaceholders(go);
			}
			finally { Lifecycle.suspended--; }
			foreach (GameObject go in GameObject.Live.ToArray())
				if (!before.Contains(go) && go.transform.parent == null) Lifecycle.ActivateTree(go);
			Time.LevelLoaded();
			if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, active);
			sceneLoaded?.Invoke(active, mode);
			FrameLoop.Broadcast("OnLevelWasLoaded", entry.index);
		}

		internal static void Reset()
		{
			pending.Clear();
			active = default(Scene);
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
		}
	}
}
