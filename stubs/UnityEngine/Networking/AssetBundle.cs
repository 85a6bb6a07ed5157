// Stand-in for Unity's asset bundles and their cache. A bundle file here is the bundle's name (what the stand-in server
// sends for a bundle URL); its assets are what the start registered under that name. Nothing is cached on disk.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready { get { return true; } }
		/// <summary>False: nothing is kept on disk, so every bundle is downloaded (see WWW.assetBundle).</summary>
		public static bool IsVersionCached(string url, int version) { return false; }
	}

	public sealed class AssetBundle : Object
	{
		static readonly Dictionary<string, Func<string, Object>> contents = new Dictionary<string, Func<string, Object>>();
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		Func<string, Object> content;

		AssetBundle() { }

		/// <summary>The start's bundle table: a bundle name and what makes each asset of it by name (null: not in the bundle).</summary>
		public static void Register(string bundleName, Func<string, Object> loadAsset) { contents[bundleName] = loadAsset; }

		/// <summary>The bundle a downloaded file holds, or null when no bundle of that name is known.</summary>
		internal static AssetBundle FromFile(string bundleName)
		{
			return contents.TryGetValue(bundleName, out Func<string, Object> content) ? new AssetBundle { name = bundleName, content = content } : null;
		}

		/// <summary>The asset of that name (one object per name for the bundle's life), or null.</summary>
		public Object LoadAsset(string name)
		{
			if (!loaded.TryGetValue(name, out Object asset)) loaded[name] = asset = content(name);
			return asset;
		}
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { AssetBundleRequest r = new AssetBundleRequest { asset = LoadAsset(name) }; r.Finish(); return r; }
		public bool Contains(string name) { return LoadAsset(name) != null; }
		public void Unload(bool unloadAllLoadedObjects) { loaded.Clear(); }
	}

	public sealed class AssetBundleManifest : Object { }

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
