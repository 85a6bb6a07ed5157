// Stand-in for Unity's asset bundles and their cache: no bundle exists here, so none is ever loaded or cached.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready { get { return true; } }
		/// <summary>False: a bundle is cached only once loaded, and no answer here is a bundle (see WWW.assetBundle).</summary>
		public static bool IsVersionCached(string url, int version) { return false; }
	}

	/// <summary>Never made here (WWW.assetBundle is null); the members are those the game calls on one it holds.</summary>
	public sealed class AssetBundle : Object
	{
		AssetBundle() { }
		public Object LoadAsset(string name) { return null; }
		public AssetBundleRequest LoadAssetAsync(string name, System.Type type) { AssetBundleRequest r = new AssetBundleRequest(); r.Finish(); return r; }
		public bool Contains(string name) { return false; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class AssetBundleManifest : Object { }

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
