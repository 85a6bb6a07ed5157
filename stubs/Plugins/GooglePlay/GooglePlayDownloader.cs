// Stand-in for the Google Play expansion-file (OBB) downloader plug-in: a standalone player has no expansion storage.
public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath() { return null; }
	public static string GetMainOBBPath(string expansionFilePath) { return null; }
	public static string GetPatchOBBPath(string expansionFilePath) { return null; }
	public static void FetchOBB() { }
}
