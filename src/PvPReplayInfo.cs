/// <summary>
/// The teams of a logged PvP battle, read from its battle info ({"aT": attacker team, "oT": opponent team}, each in
/// the "id|level,..." team protocol).
/// </summary>
public class PvPReplayInfo
{
	public CharacterInfo[] opponent;

	public PvPReplayInfo(string battleInfo)
	{
		JSONObject teams = new JSONObject(battleInfo);
		opponent = Utility.GetTeamFromProtocol(teams["oT"].str);
	}
}
