/// <summary>
/// What starts a quest: reaching a player level (questStartValue to questEndValue).
/// </summary>
public enum QuestTrigger
{
	Level
}
