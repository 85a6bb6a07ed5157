using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace AssetBundles
{
    // Loaded assetBundle contains the references count which can be used to unload dependent assetBundles automatically.
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            // Starts at 1 because the creator holds the first reference.
            m_ReferencedCount = 1;
        }
    }

    // Base of the load operations, can be yielded on until it is done.
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// While not done this returns true, and Current is null, so a coroutine yielding on the
        /// operation waits one frame per step.
        /// </summary>
        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Returns true while the operation still needs updating and false once finished.
        /// </summary>
        abstract public bool Update();

        abstract public bool IsDone();
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    // Returns an asset which doesn't have dependencies on AssetBundle, this is used in editor simulation.
    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            return m_SimulatedObject as T;
        }

        /// <summary>
        /// Simulated assets already exist, so the operation is finished immediately.
        /// </summary>
        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    // Loads the AssetBundleManifest and hands it to the AssetBundleManager once the request is done.
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type) : base(bundleName, assetName, type)
        {
        }

        public override bool Update()
        {
            // The base update runs first so m_Request reflects the current request state.
            base.Update();

            if (m_Request != null && m_Request.isDone)
            {
                // Once the request is done, the manifest is handed to AssetBundleManager and
                // updating stops.
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            else
                return true;
        }
    }

    // Holds the loaded bundles by name and the manifest that the manifest operation hands over.
    public static class AssetBundleManager
    {
        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        public static readonly Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();

        /// <summary>
        /// The loaded bundle of that name, or null while it is not loaded.
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
            return bundle;
        }
    }
}
