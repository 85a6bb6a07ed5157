/// <summary>
/// What a quest task counts.
/// </summary>
public enum QuestActivity
{
	Complete,
	Equip,
	FinishEpisode,
	Heal,
	LevelUpCharacter,
	PVPAttack,
	PVPRevenge,
	Purchase,
	RankUpCharacter,
	ReplayBattle,
	Shield,
	Spin,
	Stun,
	Taunt,
	Unlock,
	Use,
	WinAndReplay,
	WinBattle,
	WinHardBattle,
	unlockrankupcard
}
