using System;

/// <summary>
/// Base of the abilities a character carries in a slot: attacks, artifacts and tricks.
/// </summary>
[Serializable]
public class AbilitiesModel : ATBaseModel
{
	public float cooldownTime;
	public float baseRange;
	public string reactTrigger;
	public LevelDamages[] levelDamages = new LevelDamages[0];
	public CharacterInfo.AbilityType slotType;
	public Constants.Shake shakeType;
	public int count;
	public int remainingUsage;
	public int usageCount;
	public WizardController.CharacterType characterType;
	public AttackTrigger.TriggerType triggerType;
	public WizardController.Team team;
	public ArtifactInfo.ArtifactTriggerType artifactTriggerType;
	public float stunAttackAnimationDuration;
	public int manaNeededToPerform;

	/// <summary>
	/// The damages at the ability's level: the entry of levelDamages for that level, or the last one past the end.
	/// </summary>
	public AttackDamage[] Damages
	{
		get
		{
			if (levelDamages.Length == 0) return new AttackDamage[0];
			return levelDamages[Math.Max(0, Math.Min(level, levelDamages.Length) - 1)].damages;
		}
	}

	/// <summary>
	/// The turns the ability's effect lasts at its level: the longest noOfTurns of its damages (0: no lasting effect).
	/// </summary>
	public int NoOfTurns
	{
		get
		{
			int turns = 0;
			foreach (AttackDamage damage in Damages) turns = Math.Max(turns, damage.noOfTurns);
			return turns;
		}
	}

	/// <summary>
	/// The ability hits every target of its side at once.
	/// </summary>
	public bool AOEEnabled
	{
		get { return triggerType == AttackTrigger.TriggerType.AOE; }
	}

	/// <summary>
	/// Seconds the ability's attack or effect lasts; the attack components take it over (ArenaManager.LoadIAttack).
	/// </summary>
	public float AttackDuration;

	/// <summary>
	/// Set while a non-gesture ability waits out its turns after use in a battle.
	/// </summary>
	public bool isUsed;

	/// <summary>
	/// The uses the ability gives when equipped: its usageCount.
	/// </summary>
	public int MaxUsage
	{
		get { return usageCount; }
	}

	/// <summary>
	/// A positive range reaches the whole side instead of one target: the ability's baseRange.
	/// </summary>
	public float Range
	{
		get { return baseRange; }
	}
}
