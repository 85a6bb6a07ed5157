using System;
using System.Collections.Generic;

/// <summary>
/// The lives limits by player level: each row applies from its playerLevel up to the next row's.
/// </summary>
[Serializable]
public class LivesValuesInfo
{
	public List<LevelData> levelsData = new List<LevelData>();

	/// <summary>
	/// The last row whose playerLevel is at or below the level (rows in ascending order); below the first row, the
	/// first row. Example: rows for 1 and 10 give row 1 for levels 0 to 9.
	/// </summary>
	public LevelData GetLevelLivesData(int level)
	{
		LevelData data = levelsData[0];
		foreach (LevelData row in levelsData)
		{
			if (row.playerLevel <= level)
			{
				data = row;
			}
		}
		return data;
	}
}
