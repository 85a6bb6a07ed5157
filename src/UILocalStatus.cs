/*
 * Holds screen navigation state in static fields shared across the app. Episode code, screen path
 * and arena code are written through to SessionDb.DB and read back from it on each get, so the
 * static copy only mirrors the session. The story flag, revenge id, store type, battle id and
 * gallery tab live only in this class.
 */
using UnityEngine.Events;

public class UILocalStatus
{
	private static string _currentEpisodeCode = string.Empty;
	private static bool _isStoryOn = true;
	private static string _revengeID = string.Empty;
	private static string _currentArenaCode = string.Empty;
	private static string _screenPath = string.Empty;
	/// <summary>
	/// _battleId and _storeType start as null, not empty; Refresh sets _battleId to empty but
	/// leaves _storeType unchanged.
	/// </summary>
	private static string _battleId;
	private static string _storeType;
	#region Episode

	public static void SetCurrentEpisode(string episodeCode)
	{
		_currentEpisodeCode = episodeCode;
		SessionDb.DB.currentEpisodeCode = _currentEpisodeCode;
	}

	public static string GetCurrentEpisodeCode()
	{
		// The value is read from the session each time, so a value set directly on SessionDb.DB
		// shows up here.
		_currentEpisodeCode = SessionDb.DB.currentEpisodeCode;
		return _currentEpisodeCode;
	}

	#endregion

	#region Screen Path

	public static void SetScreenPath(string path)
	{
		_screenPath = path;
		SessionDb.DB.screenPath = _screenPath;
	}

	public static string GetScreenPath()
	{
		_screenPath = SessionDb.DB.screenPath;
		return _screenPath;
	}

	#endregion

	#region Arena
	public static void SetCurrentArenaCode(string arenaCode)
	{
		_currentArenaCode = arenaCode;
		SessionDb.DB.currentArenaCode = _currentArenaCode;
	}

	public static string GetCurrentArenaCode()
	{
		_currentEpisodeCode = SessionDb.DB.currentArenaCode;
		return _currentEpisodeCode;
	}

	public static void SetStoryArenaStatus(bool isStory)
	{
		_isStoryOn = isStory;
	}

	public static bool GetStoryArenaStatus()
	{
		return _isStoryOn;
	}
	#endregion

	#region Revenge
	public static void SetRevengeId(string id)
	{
		_revengeID = id;
	}

	public static string GetRevengeId()
	{
		return _revengeID;
	}
	#endregion

	public static void SetStoreScreenType(string type)
	{
		_storeType = type;
	}

	public static string GetStoreScreenType()
	{
		return _storeType;
	}

	#region Common
	public static void Refresh()
	{
		// Only the static fields are reset; the values already written to SessionDb.DB stay as
		// they are.
		_currentEpisodeCode = string.Empty;
		_isStoryOn = true;
		_revengeID = string.Empty;
		_currentArenaCode = string.Empty;
		_screenPath = string.Empty;
		galleryTab = CharacterGalleryTab.All;
		_battleId = string.Empty;
	}

	/// <summary>
	/// Refresh sets this to All; until then it holds the enum's default value.
	/// </summary>
	public static CharacterGalleryTab galleryTab;
	public static void SetBattleId(string id)
	{
		_battleId = id;
	}

	public static string GetBattleId()
	{
		return _battleId;
	}
	#endregion
}
