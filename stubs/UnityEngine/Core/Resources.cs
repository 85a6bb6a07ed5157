// Stand-in for Unity's Resources: text files under the output's Resources/ folder, prefabs from the start's
// prefab table, blank art named after its path; anything else is null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The folder that holds the shipped Resources files.</summary>
		public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>The start's prefab table: a path and what builds the prefab's root (built once, when first loaded).</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			prefabBuilders[path] = build;
			prefabs.Remove(path);
		}
		public static bool HasPrefab(string path) { return prefabBuilders.ContainsKey(path); }

		/// <summary>A prefab asset as the start's tables build it, with blank placeholders: one under Resources, or one that
		/// a scene or another prefab points at.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			return FrameLoop.BuildAsset(() =>
			{
				GameObject root = build();
				Cloner.FillPlaceholders(root);
				return root;
			});
		}

		/// <summary>The start's asset table: an asset the game loads without naming its type (a material), which Unity
		/// finds by path alone.</summary>
		public static void RegisterAsset(string path, Object asset) { registered[path] = asset; }
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (path == null) return null;
			path = path.Replace('\\', '/').TrimStart('/');
			if (prefabBuilders.TryGetValue(path, out Func<GameObject> build) && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
			{
				if (!prefabs.TryGetValue(path, out GameObject prefab))
				{
					prefab = Prefab(build);
					prefab.name = Path.GetFileName(path);
					prefabs[path] = prefab;
				}
				return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
			}
			if (registered.TryGetValue(path, out Object known) && type.IsInstanceOfType(known)) return known;
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string file = FindText(path);
				if (file != null)
				{
					if (!assets.TryGetValue("text:" + path, out Object text))
						assets["text:" + path] = text = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
					return text;
				}
				return null;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || type == typeof(ScriptableObject) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			if (!assets.TryGetValue(type.Name + ":" + path, out Object art))
			{
				art = (Object)Activator.CreateInstance(type, true);
				art.name = Path.GetFileName(path);
				assets[type.Name + ":" + path] = art;
			}
			return art;
		}

		static string FindText(string path)
		{
			string full = Path.Combine(Folder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase) || Path.GetFileName(f).Equals(name, StringComparison.OrdinalIgnoreCase));
		}

		static readonly Dictionary<string, string[]> artFolders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The start's list of the art files of a folder (not here): LoadAll gives each, blank and named.</summary>
		public static void RegisterArtFolder(string path, params string[] names) { artFolders[path] = names; }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			if (artFolders.TryGetValue(path, out string[] names)) return names.Select(n => Load<T>(path + "/" + n)).Where(a => a != null).ToArray();
			T one = Load<T>(path);
			return one == null ? new T[0] : new[] { one };
		}
		public static Object[] LoadAll(string path) { Object one = Load(path); return one == null ? new Object[0] : new[] { one }; }
		public static Object[] LoadAll(string path, Type type) { Object one = Load(path, type); return one == null ? new Object[0] : new[] { one }; }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest { asset = Load(path, type) };
			r.Finish();
			return r;
		}
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
