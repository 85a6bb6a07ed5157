/*
 * Shared settings for the client: API and analytics endpoints, request timeouts, file-format
 * suffixes and the local asset-bundle path. UrlPrefix builds its value on first read and caches
 * it, so VERSION or GAME_CODE must be set before then.
 */
using UnityEngine;

public static class SKConstants
{

	public const string SOCIAL_EVNERIX_URL = "https://champions-api.example/api";

	public static string UrlPrefix {
		get {
			if (string.IsNullOrEmpty (s_urlPrefix)) {
				// With the defaults this gives the base URL followed by "/v1/v-1-3-3".
				s_urlPrefix = SOCIAL_EVNERIX_URL + VERSION + GAME_CODE;
			}
			return s_urlPrefix;
		}
	}

	public static double SERVER_TIMESTAMP;
	public static bool IsSANDBOX = true;

	public static string VERSION = "/v1";
	public static string GAME_CODE = "/v-1-3-3";
	public static string FILE_FORMAT = "json";
	public static string FILE_FORMAT_YESGNO_ME = ".yesgno.me";
	public static string FILE_FORMAT_TALSAREL_ME = FILE_FORMAT_YESGNO_ME;
	/// <summary>
	/// Read once, when the class is first used.
	/// </summary>
	public static string LOCAL_ASSET_BUNDLE_PATH = Application.streamingAssetsPath + "/AssetBundles/";
	public static float REQUEST_TIMEOUT = 120f;
	public static float PVP_REQUEST_TIMEOUT = 120f;

	public static float ANALYTICS_REQUEST_TIMEOUT = 120f;

	public static string AnalyticsUrl = 
		"https://champions-analytics.example/api/v1/champions-live/bulk/add.json";

	private static string s_urlPrefix = null;
}
