using System;

/// <summary>
/// Unity assets. This is to persist the image asset info available in the server
/// </summary>
[System.Serializable]
public class UnityAssets {
	/// <summary>
	/// The asset ID.
	/// </summary>
	public string unityAsset_Id;
	/// <summary>
	/// indicating whether the asset is available by url or bundleName here
	/// </summary>
	public string unityAsset_Type;
	/// <summary>
	/// To be removed. But its for indicating the last reset on the time.
	/// </summary>
	public string unityAsset_lastReset;

    /// <summary>
    /// Stored as text, like the other asset fields.
    /// </summary>
    public string unityAsset_DownloadPriority;
    /// <summary>
    /// The low definition (Non retina) asset URL.
    /// </summary>
    public string unityAsset_LdUrl;
    /// <summary>
    /// The high definiton (Retina) asset URL.
    /// </summary>
    public string unityAsset_HdUrl;
    /// <summary>
    /// Separate from unityAsset_Type, which tells whether the asset comes by url or bundle name.
    /// </summary>
    public string unityAsset_AssetType;
    
}
