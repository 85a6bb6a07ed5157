using System;

/// <summary>
/// One wave of a combat: the characters of one team, and the treasure chests that come with it.
/// </summary>
[Serializable]
public class WaveInfo
{
	public CombatCharacterInfo[] characters;
	public CombatCharacterInfo[] chests;
	public WizardController.Team team;

	/// <summary>
	/// A wave of the given characters, each at level and rank 1, with a unique id of its own.
	/// </summary>
	public WaveInfo(string[] characterIds, WizardController.Team team)
	{
		this.team = team;
		chests = new CombatCharacterInfo[0];
		characters = new CombatCharacterInfo[characterIds.Length];
		for (int i = 0; i < characterIds.Length; i++)
		{
			characters[i] = new CombatCharacterInfo { id = characterIds[i], uniqueId = Guid.NewGuid().ToString("N"), enemyIndex = i };
		}
	}

	public WaveInfo Duplicate()
	{
		WaveInfo copy = new WaveInfo(new string[0], team);
		copy.characters = Array.ConvertAll(characters, c => c.Duplicate());
		copy.chests = Array.ConvertAll(chests, c => c.Duplicate());
		return copy;
	}
}
