using System.Collections.Generic;

/// <summary>
/// What the battle being set up or played is: its episode (or live event / arena) and battle codes, its rewards,
/// squad size and the hero restrictions of the event.
/// </summary>
public class RewardsHandler
{
	static RewardsHandler instance;

	public string episodeCode = string.Empty;
	public string battleCode;
	public int episodeNo;
	public string liveEventId = string.Empty;
	/// <summary>The PvP battle a revenge or a PvP chest belongs to.</summary>
	public string pvpAttackId = string.Empty;
	public List<CombatReward> BattleReward = new List<CombatReward>();
	/// <summary>The squad is being picked for one battle of the event (not for the whole event).</summary>
	public bool isBattleSelection;
	public bool isArenaLive;
	public int noHeros;
	public int min_Rank;
	/// <summary>0: no upper limit.</summary>
	public int max_Rank;
	/// <summary>None: any hero type.</summary>
	public WizardController.CharacterType raceType;

	public static RewardsHandler Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new RewardsHandler();
			}
			return instance;
		}
	}
}
