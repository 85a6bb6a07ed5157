using UnityEngine;

namespace AssetBundles
{
    // Loads an asset from a bundle that AssetBundleManager holds; it waits while the bundle is not loaded yet.
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected System.Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public override T GetAsset<T>()
        {
            if (m_Request != null && m_Request.isDone)
                return m_Request.asset as T;
            return null;
        }

        /// <summary>
        /// Starts the asset request once the bundle is loaded; true while the bundle is still awaited.
        /// </summary>
        public override bool Update()
        {
            if (m_Request != null)
                return false;

            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName);
            if (bundle == null)
                return true;

            m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
            return false;
        }

        public override bool IsDone()
        {
            return m_Request != null && m_Request.isDone;
        }
    }
}
