using System;

/// <summary>
/// What an opponent search sends: the player's team and strength, and the ranges an opponent may fall in
/// (0 for both ends of a range leaves it out).
/// </summary>
[Serializable]
public class PVPSearchAPIModel
{
	public string udid;
	public string eventId;
	public string myTeam;
	public int eventScore;
	public int pvpXP;
	public int usersList;
	public int power;
	public int health;
	public int damage;
	public int playerLevel;
	public int heroesCount;
	public int minEventScoreRange, maxEventScoreRange;
	public int minPowerRange, maxPowerRange;
	public int minHealthRange, maxHealthRange;
	public int minDamageRange, maxDamageRange;
	public int minPlayerLevelRange, maxPlayerLevelRange;
	public int minHeroesCountRange, maxHeroesCountRange;
}
