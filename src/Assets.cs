/*
 * Keeps a registry of downloadable asset bundles for the whole session. ProcessAssetBundle
 * registers a name with its URL, version, priority and a null placeholder. DownloadingAssetBundles
 * then starts one coroutine per bundle in descending priority, or retries later when offline.
 * Loaded bundles replace their placeholders, and lookup and unloading first check that a bundle is
 * loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Networking;

public class Assets : MonoBehaviour
{
    private Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
    private Dictionary<string, Bundle> bundlesInformation = new Dictionary<string, Bundle>();

    [HideInInspector]
    public Bundle bundle;

    private static Assets instance;

    /// <summary>
    /// Found lazily by looking up a GameObject named "Assets", so one must exist in the scene on
    /// first access.
    /// </summary>
    public static Assets Instance
    {
        get
        {
            if (instance == null)
                instance = GameObject.Find("Assets").GetComponent<Assets>();

            return instance;
        }
    }
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void DownloadingAssetBundles()
    {
        if (Globals.Instance != null)
        {
			if (Utility.IsInternetAvailable ()) {
				
				DownloadAssetBundles (); 
			} else {
				// Without a connection, this method is handed to Globals' internet check as the
				// callback, together with 30.
				Globals.Instance.CheckForInternet(30, DownloadingAssetBundles);
			}
        }
    }
    public void ProcessAssetBundle(string name, Bundle bundle)
    {
        // A null entry marks a name as known but not yet loaded, so IsBundleCached is true while
        // IsBundleLoaded is false. Repeat registrations keep the first Bundle info.
        if (!IsBundleCached(name))
            bundles.Add(name, null);

        if (!this.bundlesInformation.ContainsKey(name))
            bundlesInformation.Add(name, bundle);
    }
    void DownloadAssetBundles()
    {
		if (this.bundlesInformation != null && this.bundlesInformation.Count != 0)
		{
            // Coroutines start in priority order but run concurrently, so bundles may finish
            // loading in any order.
            var sortedBundleList = from bundle in bundlesInformation orderby bundle.Value.Priority descending select bundle;
            foreach (KeyValuePair<string, Bundle> bundle in sortedBundleList)
            {
                StartCoroutine(LoadBundle(bundle.Key));
            }
		}
    }
    public IEnumerator LoadBundle(string bundleName, Action callBack = null)
    {
        if (!IsBundleLoaded(bundleName))
        {
            // The name must have been registered through ProcessAssetBundle, or this lookup
            // throws.
            Bundle bundle = bundlesInformation[bundleName];
            string url = bundle.Path;
            int version = bundlesInformation[bundleName].Version;
           url = new Uri(url).ToString();
            // LoadFromCacheOrDownload caches by URL and version, so raising Version makes a new
            // download happen.
            WWW downloader = WWW.LoadFromCacheOrDownload(url, version);

            yield return downloader;

            // On an error or a null bundle, the callback is not invoked and the placeholder stays
            // null.
            if (string.IsNullOrEmpty(downloader.error))
            {
                AssetBundle acquiredBundle = downloader.assetBundle;
                if (acquiredBundle != null)
                {
                    if (IsBundleCached(bundleName))
                        bundles[bundleName] = acquiredBundle;
                    else
                        bundles.Add(bundleName, acquiredBundle);
							
                    if (callBack != null)
                        callBack();

                }
            }
        }
    }
    public UnityEngine.Object GetAssetFromBundle(string bundleName, string assetName)
    {
        UnityEngine.Object asset = null;

        if (IsBundleLoaded(bundleName))
        {
            asset = bundles[bundleName].LoadAsset(assetName);

        }

        return asset;
    }
    public void UnloadBundle(string name)
    {
        if (IsBundleLoaded(name))
        {
            // Unload(false) frees the bundle but keeps objects already loaded from it; the
            // dictionary entry stays in place.
            bundles[name].Unload(false);
        }
    }
    public void UnloadAllBundles()
    {
        foreach (KeyValuePair<string, AssetBundle> assetBundle in bundles)
        {
            if (assetBundle.Value != null)
                assetBundle.Value.Unload(true);
        }
    }
    void OnDisable()
    {
        UnloadAllBundles();
    }
    public bool IsBundleCached(string bundleName)
    {
        return bundles.ContainsKey(bundleName);
    }
    public bool IsBundleLoaded(string bundleName)
    {
        return IsBundleCached(bundleName) && bundles[bundleName] != null;
    }

    public struct Bundle
    {
        public int Version;
        public string Path;
        public int Priority;
    }
}
