/// <summary>
/// Ids of the tutorial steps. TutorialInfo's "Id" values are these names (Enum.Parse), unique within a group, and
/// each completed step is reported to analytics as "Tutorial_Step_" + id. Each names the action the step waits for.
/// </summary>
public enum TutorialID
{
	// Group 1: the intro; a fresh session starts past it.
	Intro,
	// Group 2: the leader pick: two chained dialogues, then OK on the chosen leader.
	LeaderWelcome,
	LeaderIntro,
	LeaderSelect,
	// Group 3: the first story battle, from the home screen to the win.
	FirstStoryTap,
	FirstEpisodeMap,
	FirstLevelTap,
	FirstSquadSlot,
	FirstSquadInfo,
	FirstBattleTap,
	FirstBattleWin,
	// Group 4: the second story battle, the same steps.
	SecondStoryTap,
	SecondEpisodeMap,
	SecondLevelTap,
	SecondSquadSlot,
	SecondSquadInfo,
	SecondBattleTap,
	SecondBattleWin,
	// Dynamic tutorials (Group6 on), by TutorialName.
	// PVP
	PvpIntro,
	PvpArenaTap,
	// DiceReward
	DiceHint,
	DiceClaim,
	DiceDrag,
	DiceNext,
	DiceDragSecond,
	DiceNextSecond,
	// BattleReward
	BattleRewardChest,
	// LevelUp
	LevelUpTap,
	// CharacterUpgrade
	UpgradeLevelUp,
	// CharacterRankUp
	RankUpTap,
	// SpinWheel
	SpinWheelSpin,
	// HardModeEnable
	HardModeLevelTap,
	HardModeSquadFull,
	HardModeBattleTap,
	HardModeDefeat,
	// Artifacts
	ArtifactSlotTap,
	ArtifactAssign,
	// CharacterDrag
	CharacterDragSlot,
	// DailyBonus
	DailyBonusClaim,
	// DailyQuest
	DailyQuestOpen,
	// SecondBattle
	SecondBattleStoryTap,
}
