/// <summary>
/// The object categories quests count in (the "oc" codes of the game info): battles, episodes and PvP.
/// </summary>
public static class QuestObjectCategory
{
	public const string oc25 = "oc25";
	public const string oc67 = "oc67";
	public const string oc92 = "oc92";
}
