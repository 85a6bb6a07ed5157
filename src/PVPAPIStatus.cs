/// <summary>
/// How a PvP server call ended when it failed.
/// </summary>
public enum PVPAPIStatus
{
	NO_INTERNET,
	MATCH_USER_FAILED,
	USER_LOGS_FAILED,
	USER_DETAILS_FAILED,
	BATTLE_STATUS_FAILED
}
