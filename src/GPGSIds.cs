/// <summary>
/// Gpgs ids.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// Compile-time string constants for achievements; C# inlines const values into the code that
	/// reads them, so changing a value means rebuilding every assembly that uses it.
	/// </summary>
	public const string achievement_win_50_battles = "YOUR_ACHIEVEMENT_ID_WIN_50_BATTLES";
	public const string achievement_reach_level_10 = "YOUR_ACHIEVEMENT_ID_REACH_LEVEL_10";
	public const string achievement_complete_6_episodes = "YOUR_ACHIEVEMENT_ID_COMPLETE_6_EPISODES";
	public const string achievement_upgrade_15_unique_heroes = "YOUR_ACHIEVEMENT_ID_UPGRADE_15_UNIQUE_HEROES";
	public const string achievement_collect_12_might_heroes = "YOUR_ACHIEVEMENT_ID_COLLECT_12_MIGHT_HEROES";
	public const string achievement_collect_50_dice = "YOUR_ACHIEVEMENT_ID_COLLECT_50_DICE";
	/// <summary>
	/// The constants are independent of each other; nothing here groups, lists or checks them.
	/// </summary>
	public const string achievement_collect_12_magic_heroes = "YOUR_ACHIEVEMENT_ID_COLLECT_12_MAGIC_HEROES"; 
}
