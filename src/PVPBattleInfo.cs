using System;

/// <summary>
/// One PvP battle from the battle log: the opponent, the arena and event, when it was played and who won.
/// </summary>
[Serializable]
public class PVPBattleInfo
{
	public string battleId;
	public string battleInfo;
	public string eventId;
	public string arenaId;
	public string latestPlayer;
	public string playedTime;
	public int playedTimeStamp;
	public int trophies;
	public BattleStatus battleWinStatus;
	public PVPUser opponent;
}
