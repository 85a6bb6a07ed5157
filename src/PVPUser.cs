using System;

/// <summary>
/// A PvP player as the server describes them: who they are, their arena record and the team they defend with
/// (myTeam holds "code|level" entries; myTeamInfo the characters built from them).
/// </summary>
[Serializable]
public class PVPUser
{
	public string udid;
	public string name;
	public string team;
	public string profilePic;
	public int winBattles;
	public int lossBattle;
	public int pvpRank;
	public int eventScore;
	public int level;
	public int trophies;
	public string[] myTeam;
	public CharacterInfo[] myTeamInfo;
	public bool isBot;
}
