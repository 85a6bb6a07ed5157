/// <summary>
/// Called when the asset bundles the game cannot start without are downloaded.
/// </summary>
public delegate void OnMandateoryAssetsDownloadCompleted();
