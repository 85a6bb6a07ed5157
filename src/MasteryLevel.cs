/// <summary>
/// Player levels that gate reward features, read as ints.
/// </summary>
public enum MasteryLevel
{
	/// <summary>The level at which daily quests unlock.</summary>
	unlockQuest = 2,
	/// <summary>The highest player level; its spin wheel stands for any level past the wheel table.</summary>
	generalMasteryCap = 5
}
