/*
 * Runs the screen shown when a battle ends, choosing victory or defeat logic from the type field
 * when Start runs. On victory it works out stars, writes progress through Utility and SessionDb,
 * reports PvP results, credits quests and achievements, and plays Spine animations and sounds.
 * Both outcomes then wait for a tap. The victory tap sends the player to the map, a spin wheel or
 * a reward panel, and the defeat tap plays an exit animation and returns to the map. The
 * completion and chest flags are read once in Start, before progress is saved, and are then reused
 * by the tap handlers and QuittingApplication. QuittingApplication grants BattleReward entries
 * directly, with no UI.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

public class BattleOver : MonoBehaviour
{
	/// <summary>
	/// Start switches on this value. With None, neither branch runs, but the game save and the
	/// lives check at the end of Start still run.
	/// </summary>
	public BattleOverType type = BattleOverType.None;
	/// <summary>
	/// Hidden until the loop animation starts (setLoopAnim or BattleDefeatLoop) and hidden again as
	/// soon as either tap handler runs.
	/// </summary>
	public GameObject tapToContinue;
	/// <summary>
	/// Read in Start before the completion record is updated, so it describes the battle before
	/// this win. It stops the notification level and episode unlock from running again on replays,
	/// skips synergy XP on replays, and helps route a replay to the spin wheel. In PvP and
	/// live-event wins it comes from the live-event completion record.
	/// </summary>
	bool isAlreadyOver;
	/// <summary>
	/// Set only on a manual NormalCombat victory. Otherwise it stays false, so the replay test in
	/// OnClickBattleVictory fails and the reward panel is used.
	/// </summary>
	bool isHardModeAlreadyOver;
	/// <summary>
	/// True when a normal-difficulty chest was already recorded for this episode and battle.
	/// GiveChestRewards sets that record, which later sends normal replays to the spin wheel
	/// instead of the reward panel.
	/// </summary>
	bool isChestGiven;
	/// <summary>
	/// Hard-difficulty counterpart of isChestGiven, set in the same place and tested when
	/// combatDifficulty is Hard.
	/// </summary>
	bool isHardChestGiven;

	/// <summary>
	/// SetStars and setLoopAnim drive Middle, both flags and Rays together on track 1. Defeat is
	/// animated only in the defeat branch.
	/// </summary>
	public SkeletonGraphic Middle, LeftFlag, RightFlag, Rays, Defeat;

	/// <summary>
	/// Plays its own assigned clip first (see PlaySounds), then the looping over music. The delayed
	/// star sound also uses it.
	/// </summary>
	AudioSource audioSource;
	[SerializeField]
	private AudioClip ac_OverMusic, ac_CombatDefeat;
	/// <summary>
	/// Stored by SetStars so that setLoopAnim, which runs three seconds later, picks the loop that
	/// matches the intro.
	/// </summary>
	int starsCount;

	ArenaManager arenaManager;
	/// <summary>
	/// Start does all outcome bookkeeping once, in a fixed order: read previous progress, compute
	/// and merge stars, save progress, then save the game. The tap handlers depend on the flags it
	/// leaves behind.
	/// </summary>
	void Start()
	{
		// Needed before any star calculation, because heroDeadCount, averageHealthPercentage and
		// combatInfo feed CalculateWinStars. QuittingApplication later reads chestIndexs from it.
		arenaManager = FindObjectOfType<ArenaManager> ();
		
		audioSource = GetComponent<AudioSource> ();
		starsCount = 0;
		StartCoroutine (PlaySounds ());
		// The button stays disabled until the loop animation begins, so a tap cannot skip the
		// intro. setLoopAnim or BattleDefeatLoop turns it back on after 3 seconds.
		GetComponent<Button> ().interactable = false;
		// Read once and compared below: groups 3, 4 and 5 complete a step on victory, while only
		// groups 3 and 4 are reset on defeat.
		int tutorialGroupID = TutorialController.Instance.GetTutorialCurrentGroup();
		switch(type)
		{
		case BattleOverType.BattleVictory:
			if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted) {
				if (tutorialGroupID == 3 || tutorialGroupID == 4 || tutorialGroupID == 5) {
					TutorialController.Instance.SetTutorialStepCompleted (null);
				}
			}
			
			// Auto-wins credit no hero-based quest progress here.
			if (!GameManager.Instance.isAutoWin)
			{
				TriggerQuestActivities();
			}
			if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP || GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat) {
				// PvP and live-event battles both read the live-event completion record here, and
				// the value later drives the replay tests.
				isAlreadyOver = Utility.IsliveEventBattleCompleted (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                // Only the live-event branch reads g_stars. For AsynchronousPVP it stays at 1 and
                // nothing is saved from it.
                int g_stars = 1;
                if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat)
                {
                    CombatInfo cInfo = GameDb.DB.GetCombatById(RewardsHandler.Instance.battleCode);
                    string winStarCondition = cInfo.victoryStarCondition;
                    CalculateWinStars calcStarsForWin = new CalculateWinStars(winStarCondition, arenaManager.heroDeadCount);
                    // Stars come from the battle's victory condition, the number of dead heroes,
                    // the team size and the average health.
                    g_stars = calcStarsForWin.CalculateStars(arenaManager.combatInfo.heroes.characters.Length, arenaManager.averageHealthPercentage);
                    int earlierStars = Utility.GetStoryModeBattleStar(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                    // Keeps the best result. For example, an earlier 3 and a new 2 save 3, while
                    // an earlier 1 and a new 2 save 2.
                    g_stars = earlierStars <= g_stars ? g_stars : earlierStars;
                    Utility.AddUpdateCompletedLiveEventBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, g_stars);
                    LogPVPAnalytics("Live_Episode_Battle_Victory");
                }
				if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {
                    // Status 1 reports a win. See updatePVPBattleStatus for the scores and team
                    // payload it sends.
                    updatePVPBattleStatus(1);
					// This is the session's arena record, whose battleWin counter is changed
					// below. updatePVPBattleStatus reads the GameDb arena for trophy values.
					ArenaInfo info = SessionDb.DB.GetArenaById(RewardsHandler.Instance.episodeCode);
					if (info != null)
                    {
                        if (RewardsHandler.Instance.isArenaLive)
                        {
                            // Counts live-arena wins toward battleWinCondition. For example, with
                            // a condition of 3, wins one and two get only the non-special rewards,
                            // and the third win gets the full list and resets the counter to 0. A
                            // condition of 0 never grants the full list.
                            info.battleWin++;
                            if (info.battleWinCondition > 0 && info.battleWinCondition == info.battleWin)
                            {
                                RewardsHandler.Instance.BattleReward = info.rewards.ToList();
                                info.battleWin = 0;
                            }
                            else
                            {
                                // Drops every reward whose specialReward is non-zero, so only the
                                // regular rewards are given.
                                RewardsHandler.Instance.BattleReward = System.Array.FindAll(info.rewards, (CombatReward it) => it.specialReward == 0).ToList();
                            }
                            LogArenaLiveEventAnlytics(info,"PvP_Live_Battle_Victory");
                        }
                        else {
                            LogArenaLiveEventAnlytics(info, "PvP_Battle_Victory");
                        }
					}
	                AchievementsController.Instance.AddCountForType(Achievements_Type.PvPBattle, Achievements_SubType.Win,1);	
				}
				// Both PvP and live-event wins show the zero-star animation, whatever g_stars is.
				// SetStars sends 0 to its default case.
				SetStars(0);
			}
			else if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat) {
				if (!GameManager.Instance.isAutoWin)
				{
					// All four flags are read before AddUpdateCompletedStoryModeBattle below, so
					// they reflect progress from before this battle. The tap handlers depend on
					// that to tell a first clear from a replay.
					isAlreadyOver = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
					isHardModeAlreadyOver =  Utility.IsStoryModeBattleHardModeCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
					isChestGiven = SessionDb.DB.GetChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
					isHardChestGiven = SessionDb.DB.GetHardChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);

					CombatInfo cInfo = GameDb.DB.GetCombatById (RewardsHandler.Instance.battleCode);
					string winStarCondition = cInfo.victoryStarCondition;
					CalculateWinStars calcStarsForWin = new CalculateWinStars (winStarCondition, arenaManager.heroDeadCount);
					int stars = calcStarsForWin.CalculateStars (arenaManager.combatInfo.heroes.characters.Length, arenaManager.averageHealthPercentage);
                    // The hard-mode tutorial battle always counts as a three-star win.
                    if(Utility.IsHardModeTutorialEnabled(RewardsHandler.Instance.episodeCode,RewardsHandler.Instance.battleCode))
                    {
                        stars = 3;
                    }
					int earlierStars = Utility.GetStoryModeBattleStar (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
					// Merges with the saved stars, so a weaker replay never lowers the record.
					stars = earlierStars <= stars ? stars : earlierStars;
					int earlierHardStars = Utility.GetStoryModeBattleHardStar (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
					// A hard win records 1. A normal win carries the earlier hard value forward so
					// it is not cleared.
					int hardStars = GameManager.Instance.combatDifficulty == CombatDifficulty.Hard ? 1 : earlierHardStars;
					Utility.AddUpdateCompletedStoryModeBattle (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, stars, hardStars);

					// Tries rise on both wins and losses. The analytics map below reads the count
					// after this increment, so it includes the current attempt.
					SessionDb.DB.IncreaseCombatTries (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
					// Sets the one-time flags for the second and third battles of the first
					// episode. Each block needs episodes[0] to list at least that many battles
					// while its flag is still unset.
					if (!SessionDb.DB.IsThirdBattleOver) 
					{
						EpisodeInfo episodeInfo = GameDb.DB.episodes [0];
						string battleId = episodeInfo.battles [2].id;
						if (RewardsHandler.Instance.battleCode == battleId) {
							SessionDb.DB.IsThirdBattleOver = true;
						}
					}
					if (!SessionDb.DB.IsSecondBattleOver) 
					{
						EpisodeInfo episodeInfo = GameDb.DB.episodes [0];
						string battleId = episodeInfo.battles [1].id;
						if (RewardsHandler.Instance.battleCode == battleId) {
							SessionDb.DB.IsSecondBattleOver = true;
						}
					}
                    // SetStars starts the star intro. SetNextEpisodeCode relies on isAlreadyOver,
                    // which was already read above.
                    SetStars(stars);
                    SetNextEpisodeCode ();
                    
					// Adds the merged star count on every manual normal win, replays included.
					AchievementsController.Instance.AddCountForType(Achievements_Type.Stars, Achievements_SubType.Collect,stars);
					Dictionary<string, object> analyticMap = new Dictionary<string, object> ();
					analyticMap.Add ("episodeCode", RewardsHandler.Instance.episodeCode);
					analyticMap.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
					analyticMap.Add ("episodeNode", RewardsHandler.Instance.battleCode);
					analyticMap.Add ("noOfTries", SessionDb.DB.GetCombatTries (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode));
					analyticMap.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
					// Counts the left-team controllers still found when the screen opens.
					analyticMap.Add ("numberOfHeroesLeft", WizardController.FindAll (WizardController.Team.Left).Length);
					if (SessionDb.DB != null) {
						analyticMap.Add ("bucketName", SessionDb.DB.userInfo.bucketName);
						analyticMap.Add ("bucketCode", SessionDb.DB.userInfo.bucketCode);
					}

					AnalyticsManager.FireAnalyticsEvent ("Story_Battle_Success_Tries", analyticMap);

					// The notification level rises only the first time a battle is cleared.
					if (!isAlreadyOver) {
						NotificationManager.Instance.Level += 1;	
					}
				}
				else
				{
					// An auto-win shows three stars but saves no stars or tries. It can still
					// unlock the next episode through SetNextEpisodeCode if this battle had not
					// been cleared before.
					SetStars(3);
					isAlreadyOver = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
					SetNextEpisodeCode ();
				}
			} else {
				// In other combat types the stars are shown but not saved. A missing battle code
				// shows three stars.
				if (RewardsHandler.Instance.battleCode != null) {
					CombatInfo cInfo = GameDb.DB.GetCombatById (RewardsHandler.Instance.battleCode);
					string winStarCondition = cInfo.victoryStarCondition;
					CalculateWinStars calcStarsForWin = new CalculateWinStars (winStarCondition, arenaManager.heroDeadCount);
					int stars = calcStarsForWin.CalculateStars (arenaManager.combatInfo.heroes.characters.Length, arenaManager.averageHealthPercentage);
					SetStars (stars);
				} else {
					SetStars (3);
				}
			}
			
                break;
		case BattleOverType.BattleDefeat:
			// On defeat, a running HardModeEnable dynamic tutorial still completes its step.
			if (TutorialController.Instance.IsDynamicTutorialRunning && TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
			{
				TutorialController.Instance.SetTutorialStepCompleted (null);
			}
			if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted) {
				// Only groups 3 and 4 restart after a loss. Group 5 is left as it is.
				if (tutorialGroupID == 3 || tutorialGroupID == 4) {
					TutorialController.Instance.ResetCurrentTutorial ();
				}
			}
			CheckCharacterUpgradeTutorial ();
			// Track 1 plays the intro once. BattleDefeatLoop is invoked by name after 3 seconds to
			// loop the animation and enable the tap, so renaming that method silently breaks the
			// call.
			Defeat.AnimationState.SetAnimation (1,"DefeatIntro",false);
			Invoke ("BattleDefeatLoop", 3f);
			// The defeat skin follows the server language. Middle gets the same treatment in
			// SetStars.
			Defeat.Skeleton.SetSkin (LocalizationManager.Instance.GetServerLanguage());
			if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat) {
				SessionDb.DB.IncreaseCombatTries (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);

				Dictionary<string, object> analyticMap_EB = new Dictionary<string, object> ();
				analyticMap_EB.Add ("episodeCode", RewardsHandler.Instance.episodeCode);
				analyticMap_EB.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
				analyticMap_EB.Add ("episodeNode", RewardsHandler.Instance.battleCode);
				analyticMap_EB.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
				analyticMap_EB.Add ("numberOfEnemiesLeft", WizardController.FindAll (WizardController.Team.Right).Length);
				AnalyticsManager.FireAnalyticsEvent ("Story_Battle_Failed", analyticMap_EB);
				// Because the flag is cleared here, the test below depends only on
				// isLootDiceTutorial. SetHandPointer may set the flag again, and while it is set,
				// defeat taps are ignored.
				SessionDb.DB.isBattleDefeatTutorial = false;
			
				int value = SessionDb.DB.currency.Get (CurrencyType.Coins);

				SessionDb sessiondb = SessionDb.DB;
				int episodeIndex = sessiondb.GetCurrentEpisodeIndex ();
				int itemIndex = sessiondb.GetFinishedLevelsInEpisode (episodeIndex - 1) + 1;

				// if LootDice tuts are completed, no need to be displayed
				if(!SessionDb.DB.isLootDiceTutorial && !SessionDb.DB.isBattleDefeatTutorial)
				{
					SetHandPointer();
				}
			}
			else if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP || GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat) {

                if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
                {
                    // Status 2 reports a loss to the PvP server.
                    updatePVPBattleStatus(2);
                    ArenaInfo info = SessionDb.DB.GetArenaById(RewardsHandler.Instance.episodeCode);
                    if(info!=null)
                    {
                        if (RewardsHandler.Instance.isArenaLive)
                        {
                            LogArenaLiveEventAnlytics(info, "PvP_Live_Battle_Defeat");
                        }
                        else
                        {
                            LogArenaLiveEventAnlytics(info, "PvP_Battle_Defeat");
                        }
                    }
                }
                else {
                    LogPVPAnalytics("Live_Episode_Battle_Defeat");
                    // A live-event loss is recorded with 0 stars.
                    Utility.AddUpdateCompletedLiveEventBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, 0);
				}
			}
            break;
		}
		// Runs for every type, including None, so all progress written above is saved together.
		GameManager.Instance.SaveGame (GameSavingStates.BattleFinish);

		// Unable to win a Quest/Battle
		int playerLives = SessionDb.DB.currency.Get(CurrencyType.Lives);
		// Checked after every outcome. The event fires when lives are zero or below.
		if (playerLives <= 0) {
			Dictionary<string, object> analyticLivesEmpty = new Dictionary<string, object> ();
			analyticLivesEmpty.Add ("episodeCode", RewardsHandler.Instance.episodeCode);
			analyticLivesEmpty.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
			analyticLivesEmpty.Add ("episodeNode", RewardsHandler.Instance.battleCode);
			analyticLivesEmpty.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
			AnalyticsManager.FireAnalyticsEvent ("Energy_Empty", analyticLivesEmpty);
		}
	}
	
	/// <summary>
	/// Credits win quests for heroes taken into battle, in two passes. The first covers daily
	/// WinAndReplay activities and the second covers regular activities in category "oc43". An
	/// activity gets one credit when at least one selected hero has the character type looked up
	/// from its questObjectId.
	/// </summary>
	void TriggerQuestActivities ()
	{
		DailyQuestInfo dailyQuestInfo = SessionDb.DB.GetDailyQuestInfo();
		if (dailyQuestInfo != null) {
			List<DailyQuestActivity> dailyWinReplayActivities = dailyQuestInfo.questActivityList.FindAll (t => t.questActivity == QuestActivity.WinAndReplay);
			if (dailyWinReplayActivities != null && dailyWinReplayActivities.Count > 0) {
				for (int i = 0; i < dailyWinReplayActivities.Count; i++) {
					DailyQuestActivity dailyQuestActivity = dailyWinReplayActivities [i];
					string id = dailyQuestActivity.questObjectId;
					if (!string.IsNullOrEmpty (id)) {
						WizardController.CharacterType charType = Utility.GetCharcterTypeById (id);
						// Rebuilt for each activity from SelectedHeroesCodes. Unknown ids add null
						// entries, which the FindAll below skips.
						List<CharacterInfo> selectedHeroes = new List<CharacterInfo> ();
						for (int j = 0; j < SessionDb.DB.SelectedHeroesCodes.Length; j++) {
							selectedHeroes.Add (SessionDb.DB.GetCharacterById (SessionDb.DB.SelectedHeroesCodes [j]));
						}
						if (selectedHeroes != null) {
							// Heroes are matched by characterType, not by id, so any hero of the
							// right type counts.
							List<CharacterInfo> heros = selectedHeroes.FindAll (cl => cl != null && cl.characterType == charType);
							if (heros != null) {
								int count = heros.Count;
								if (count > 0) {
									// One credit per activity, however many heroes match. For
									// example, two matching heroes still add 1.
									QuestController.Instance.AddCountForType (QuestActivity.WinAndReplay, 1, dailyQuestActivity.questObjectCategory, dailyQuestActivity.questObjectId);
								}
							}
						}
					}
				}	
			}
		}
		List<DailyQuestActivity> questActivities = SessionDb.DB.questsActivities;
		if (questActivities != null) {
			List<DailyQuestActivity> heroQuestActivities = questActivities.FindAll ((DailyQuestActivity al) => al.questObjectCategory == "oc43");
			for (int i = 0; i < heroQuestActivities.Count; i++) {
				DailyQuestActivity questActivity = heroQuestActivities [i];
				string id = questActivity.questObjectId;
				// This pass gets the character type before the empty-id test. An empty id is then
				// skipped by the test below.
				WizardController.CharacterType charType = Utility.GetCharcterTypeById (id);
				if(id != string.Empty){
					List<CharacterInfo> selectedHeroes = new List<CharacterInfo>();
					for(int j=0;j<SessionDb.DB.SelectedHeroesCodes.Length;j++){
						selectedHeroes.Add(SessionDb.DB.GetCharacterById(SessionDb.DB.SelectedHeroesCodes[j]));
					}
					if(selectedHeroes != null){
						List<CharacterInfo> heros = selectedHeroes.FindAll (cl => cl != null && cl.characterType == charType);
						if (heros != null) {
							int count = heros.Count;
							if (count > 0) {
								// Regular quests are credited through AddCountForTypeRegular with
								// WinBattle and the activity's own id, not its questObjectId.
								QuestController.Instance.AddCountForTypeRegular (QuestActivity.WinBattle, 1, questActivity.questObjectCategory, questActivity.id);
							}
						}
					}
				}
			}
		}
	}



	/// <summary>
	/// Reached only through the Invoke in Start, 3 seconds after DefeatIntro. From then on the
	/// defeat tap is accepted.
	/// </summary>
	void BattleDefeatLoop()
	{
        Defeat.AnimationState.SetAnimation(1, "DefeatLoop", true);
        GetComponent<Button>().interactable = true;
		tapToContinue.SetActive (true);
		// ShowHand shows the hand at most once, guarded by isVictoryTutorialCompleted.
		ShowHand();
	}

    /// <summary>
    /// Sends the PvP result to the server: status 1 for a win and 2 for a loss, as called from
    /// Start. Trophy scores come from the GameDb arena. The opponent score is sent only when no
    /// battle id is set, which is the case the analytics label PvPAttack.
    /// </summary>
    private void updatePVPBattleStatus(int status)
    {

        AsyncPVPController asyncPVPController = GameManager.Instance.GetComponent<AsyncPVPController>();
        ArenaInfo info = GameDb.DB.GetArenaById(RewardsHandler.Instance.episodeCode);
        int requesterScore = 0,opponentScore= 0;
        if (status == 1)
        {
            // The win counter cycles. For example, with a pvpRewardDelayCounter of 3 it takes the
            // values 1, 2, 3, then goes to 4 and resets to 0.
            SessionDb.DB.pvpBattleWinCounter++;
            if (SessionDb.DB.pvpBattleWinCounter > GameDb.DB.masterValues.pvpRewardDelayCounter)
            {
                SessionDb.DB.pvpBattleWinCounter = 0;
            }
            if (info != null)
            {
                requesterScore = info.attackWinTrophies;
                // When a battle id is set (logged as PvPRevange), opponentScore stays 0 for both
                // wins and losses.
                if (string.IsNullOrEmpty(UILocalStatus.GetBattleId()))
                {
                    opponentScore = info.defenceLostTrophies;
                }
            }
        }
        else
        {
            if (info != null)
            {
                requesterScore = info.attackLostTrophies;
                if (string.IsNullOrEmpty(UILocalStatus.GetBattleId()))
                {
                    opponentScore = info.defenceWinTrophies;
                }
            }
        }
        string oTeam = Utility.GetTeamProtocol(SessionDb.DB.enemies);
        string aTeam = Utility.GetTeamProtocol(SessionDb.DB.Heroes);
        JSONObject attackerTeam = new JSONObject(JSONObject.Type.OBJECT);
        // With a battle id set, the roles swap: the enemies are written as aT and the player's
        // heroes as oT. Otherwise the heroes are aT.
        if (!string.IsNullOrEmpty(UILocalStatus.GetBattleId())) {
            attackerTeam.AddField("aT", oTeam);
            attackerTeam.AddField("oT", aTeam);
        }
        else
        {
            attackerTeam.AddField("oT", oTeam);
            attackerTeam.AddField("aT", aTeam);
        }
        string attackerTeamProtocol = attackerTeam.Print(false);

        // The coroutine runs on GameManager, not on this component, so it keeps running after this
        // screen destroys itself on tap.
        GameManager.Instance.StartCoroutine(asyncPVPController.UpdateBattleStatus(
            SKApiHandler.Instance.Username,
            asyncPVPController.opponentUdid,
            RewardsHandler.Instance.episodeCode,
            requesterScore,
            opponentScore,
            UILocalStatus.GetBattleId(),
            status,
            attackerTeamProtocol,
            RewardsHandler.Instance.episodeCode, (bool success, PVPBattleInfo pvpBattleInfo) =>
            {
                // On a reply carrying battle info, the session Heroes are cleared and the returned
                // battleId becomes pvpAttackId. GiveChestRewards later passes pvpAttackId to
                // AddTreasureToCharacter.
                if (pvpBattleInfo != null)
                {
                    SessionDb.DB.Heroes = null;
                    RewardsHandler.Instance.pvpAttackId = pvpBattleInfo.battleId;
                    SessionDb.DB.AddPvPAttackStatusInfo(pvpBattleInfo.battleId, 0);

                }
            }
        ));
        // Wins credit one PvP quest: PVPRevenge when a revenge id is set, otherwise PVPAttack.
        if (status == 1)
        {
            if (!string.IsNullOrEmpty(UILocalStatus.GetRevengeId()))
            {
                if (QuestController.Instance.CheckQuestActivity(QuestActivity.PVPRevenge, QuestObjectCategory.oc92, RewardsHandler.Instance.episodeCode))
                {
                    QuestController.Instance.AddCountForType(QuestActivity.PVPRevenge, 1, QuestObjectCategory.oc92, RewardsHandler.Instance.episodeCode);
                }
            }
            else if (QuestController.Instance.CheckQuestActivity(QuestActivity.PVPAttack, QuestObjectCategory.oc92, RewardsHandler.Instance.episodeCode))
            {
                QuestController.Instance.AddCountForType(QuestActivity.PVPAttack, 1, QuestObjectCategory.oc92, RewardsHandler.Instance.episodeCode);
            }
        }
    }

    /// <summary>
    /// Taps are ignored while a dynamic tutorial runs or SetHandPointer has set
    /// isBattleDefeatTutorial, so the player has to follow the tutorial hand first.
    /// </summary>
    public void OnClickBattleDefeat()
	{
        if (TutorialController.Instance.IsDynamicTutorialRunning || SessionDb.DB.isBattleDefeatTutorial)
            return;
        TutorialController.Instance.RemoveUIHand();
		// Disabling the button before setting the trigger stops repeated taps from firing the
		// BattleDefeat trigger again.
		GetComponent<Button>().interactable = false;
		tapToContinue.SetActive (false);
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_General_Effect);
		gameObject.GetComponent<Animator>().SetTrigger("BattleDefeat");
	}

	/// <summary>
	/// Shows any AfterDefeatUI dialogue queued for this battle before leaving. OnFinishedDialogues
	/// runs either when the last dialogue is removed or right away when there is none.
	/// </summary>
	public void DestroyBattleDefeatObject()
	{
        RewardsHandler rewardsHandler = RewardsHandler.Instance;
        List<DialogueData> dialogueData = Utility.IsDialogueAvailable(rewardsHandler.episodeCode, rewardsHandler.battleCode, DialogueData.DialogueTime.AfterDefeatUI);
        if (dialogueData != null && dialogueData.Count > 0)
        {
            UIManager.Instance.DialogueControllerInstance.AddDialougedata(dialogueData);
            UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += OnFinishedDialogues;
            UIManager.Instance.DialogueControllerInstance.ShowDialogue();
        }
        else
        {
            OnFinishedDialogues();
        }
	}

    void OnFinishedDialogues()
    {
        // Unsubscribing first means the handler runs once for each subscription. In C#, removing a
        // handler that was never added does nothing, so the direct call path is fine.
        UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinishedDialogues;
        // An async PvP loss with a positive event score first shows the PvPBattleVictory prefab in
        // defeat mode. Its callback destroys this screen, switches to the map and clears the
        // battle and revenge ids.
        if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP && GameManager.Instance.pvpUserDetails.eventScore > 0)
        {
            GameObject victoryAnim = Instantiate(Resources.Load("Prefabs/UI/StoryModes/PvPBattleVictory")) as GameObject;
            victoryAnim.transform.SetParent(transform, false);
            victoryAnim.GetComponent<PvPBattleOver>().SetData("defeat", () => {
                Destroy(gameObject);
                SwitchToMap();
                UILocalStatus.SetBattleId(string.Empty);
                UILocalStatus.SetRevengeId(string.Empty);
            });
        }
        else
        {
            bool bIsDiceAvailable = false;
            bIsDiceAvailable = (SessionDb.DB.GetAllTreasureDice ().Count == 0) ? false : true;
            if (!bIsDiceAvailable) {
                bIsDiceAvailable = (SessionDb.DB.GetClaimableDiceCount () == 0) ? false : true;
            }

            // Unity delays Destroy until the end of the frame, so SwitchToMap below still runs on
            // this component.
            Destroy(gameObject);
            SwitchToMap();
        }
    }

	public void DestroyBattleVictoryObject()
	{
		Destroy (gameObject);
	}

	/// <summary>
	/// Chooses what follows a victory. An auto-win goes to the spin wheel. DirectCombat, or an
	/// empty BattleReward, goes to the map. A replay whose chest was already given for the current
	/// difficulty goes to the spin wheel. For example, a normal battle that was already cleared
	/// with its chest given spins, while a first hard clear opens the reward panel.
	/// </summary>
	public void OnClickBattleVictory()
	{
        TutorialController.Instance.RemoveUIHand();
		GetComponent<Button>().interactable = false;
		tapToContinue.SetActive (false);
		if (!GameManager.Instance.isAutoWin)
		{
			if(GameManager.Instance.CombatType == CombatGamePlayType.DirectCombat) {
				SwitchToMap();
			}
		 else if ((RewardsHandler.Instance.BattleReward == null) || (RewardsHandler.Instance.BattleReward.Count == 0)) {
				SwitchToMap ();
			} else if ((GameManager.Instance.combatDifficulty == CombatDifficulty.Normal && isAlreadyOver && isChestGiven)
				|| (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard && isHardModeAlreadyOver && isHardChestGiven)) {
				GiveSpinWheel ();
			} else {
				GiveBattleRewards ();
			}
		}
		else
		{
			GiveSpinWheel();
		}
		// After the routing, this screen moves above its siblings and its Image becomes fully
		// transparent while the BattleVictory animation plays.
		transform.GetComponent<Animator>().SetTrigger("BattleVictory");
		gameObject.transform.SetAsLastSibling();
		gameObject.transform.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_General_Effect);
	}

	/// <summary>
	/// Replay path: credits replay quests for the episode, then opens the spin wheel with the
	/// current BattleReward list.
	/// </summary>
	void GiveSpinWheel()
	{
		if (QuestController.Instance.CheckQuestActivity(QuestActivity.ReplayBattle, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode))
		{
			QuestController.Instance.AddCountForType (QuestActivity.ReplayBattle, 1, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode);
		}

		if (QuestController.Instance.CheckQuestActivity(QuestActivity.WinAndReplay, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode))
		{
			QuestController.Instance.AddCountForType (QuestActivity.WinAndReplay, 1, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode);
		}

		// Spin Wheel panel
		GameObject victoryAnim = Instantiate(Resources.Load ("Prefabs/UI/SpinWheel/SpinWheelPanel")) as GameObject;
		// When the canvas has any child, it must have a child named Level. The panel goes under
		// Level and Level moves to the top. With an empty canvas, the panel goes straight under
		// the canvas.
		if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
		{
			GameObject levelsObj = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
			victoryAnim.transform.SetParent (levelsObj.transform, false);
			levelsObj.transform.SetAsLastSibling ();
		}
		else
		{
			victoryAnim.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
		}
		victoryAnim.transform.localScale = Vector3.one;
		victoryAnim.transform.localPosition = Vector3.zero;
		// Receives RewardsHandler's BattleReward list as it stands after Start, including any
		// arena filtering.
		victoryAnim.GetComponent<SpinWheel> ().SpinWheelForCode (RewardsHandler.Instance.BattleReward, false);
	}

	/// <summary>
	/// First-clear reward path: opens the BattleVictoryRewards panel and credits single-player win
	/// achievements and quests.
	/// </summary>
	void GiveBattleRewards()
	{
		if (!isAlreadyOver)
		{
			// Runs before the panel is created, so synergy rewards are already added to
			// BattleReward. On replays it is skipped, so synergy XP is granted only once per
			// battle.
			doSynergyCalculation();
		}
		GameObject victoryAnim = Instantiate(Resources.Load ("Prefabs/UI/BattleOver/BattleVictoryRewards")) as GameObject;
		if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
		{
			GameObject levelsObj = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
			victoryAnim.transform.SetParent (levelsObj.transform, false);
			levelsObj.transform.SetAsLastSibling ();
		}
		else
		{
			victoryAnim.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
		}
		victoryAnim.transform.localScale = Vector3.one;
		victoryAnim.transform.localPosition = Vector3.zero;
		victoryAnim.transform.GetComponent<BattleRewards>().SetData(false);

		if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat) {
			AchievementsController.Instance.AddCountForType(Achievements_Type.SPBattle, Achievements_SubType.Win,1);
			// On the tap path this test always passes, because OnClickBattleVictory sends every
			// case where it fails to GiveSpinWheel instead.
			if (!((GameManager.Instance.combatDifficulty == CombatDifficulty.Normal && isAlreadyOver && isChestGiven)
				|| (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard && isHardModeAlreadyOver && isHardChestGiven))) {
				// Do not display this quest for PvP and Story mode replays. 
				if (GameManager.Instance.combatDifficulty == CombatDifficulty.Normal) {
					if (QuestController.Instance.CheckQuestActivity(QuestActivity.WinBattle, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode))
					{
						QuestController.Instance.AddCountForType (QuestActivity.WinBattle, 1, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode);
					}
				} else {
					if (QuestController.Instance.CheckQuestActivity(QuestActivity.WinHardBattle, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode))
					{
						QuestController.Instance.AddCountForType (QuestActivity.WinHardBattle, 1, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode);
					}
				}

				if (QuestController.Instance.CheckQuestActivity(QuestActivity.WinAndReplay, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode))
				{
					QuestController.Instance.AddCountForType (QuestActivity.WinAndReplay, 1, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode);
				}
			}

		}
	}
	/// <summary>
	/// Plays the star intro on all four graphics. The values 1, 2 and 3 pick matching clips, and
	/// any other value, including 0, plays the no-star clips with the one-star sound. The middle
	/// graphic uses "NoStars" while the others use "NoStar". The star sound follows after 1 second
	/// and the loop after 3 seconds.
	/// </summary>
	void SetStars(int _stars)
	{
		starsCount = _stars;
		AudioClip ac_Star;
		switch (_stars)
		{
		case 1:
			Middle.AnimationState.SetAnimation(1, "Victory 1", false);
			RightFlag.AnimationState.SetAnimation(1, "Victory 1", false);
			LeftFlag.AnimationState.SetAnimation(1, "Victory 1", false);
			Rays.AnimationState.SetAnimation(1, "Victory 1", false);
			ac_Star = Resources.Load ("Sounds/UI/achievement_1 star") as AudioClip;
			break;

		case 2:
			Middle.AnimationState.SetAnimation(1, "Victory 2", false);
			RightFlag.AnimationState.SetAnimation(1, "Victory 2", false);
			LeftFlag.AnimationState.SetAnimation(1, "Victory 2", false);
			Rays.AnimationState.SetAnimation(1, "Victory 2", false);
			ac_Star = Resources.Load ("Sounds/UI/achievement_combined_2 stars") as AudioClip;
			break;
		
		case 3:
			Middle.AnimationState.SetAnimation(1, "Victory 3", false);
			RightFlag.AnimationState.SetAnimation(1, "Victory 3", false);
			LeftFlag.AnimationState.SetAnimation(1, "Victory 3", false);
			Rays.AnimationState.SetAnimation(1, "Victory 3", false);
			ac_Star = Resources.Load ("Sounds/UI/achievement_combined_3 stars") as AudioClip;
			break;
		
		default:
			Middle.AnimationState.SetAnimation(1, "NoStars", false);
			RightFlag.AnimationState.SetAnimation(1, "NoStar", false);
			LeftFlag.AnimationState.SetAnimation(1, "NoStar", false);
			Rays.AnimationState.SetAnimation(1, "NoStar", false);
			ac_Star = Resources.Load ("Sounds/UI/achievement_1 star") as AudioClip;
			break;
		}
		StartCoroutine (playStarSound (ac_Star));
		// Invoked by name, so renaming setLoopAnim silently stops the loop, the re-enabled button
		// and the tap prompt.
		Invoke ("setLoopAnim", 3f);
		Middle.Skeleton.SetSkin (LocalizationManager.Instance.GetServerLanguage());
    }

	/// <summary>
	/// The 1-second delay lets the intro begin before the star sound plays on the shared audio
	/// source.
	/// </summary>
	IEnumerator playStarSound(AudioClip acStarClip)
	{
		yield return new WaitForSeconds (1.0f);
		ATSoundManager.Instance.PlaySound (audioSource, acStarClip, false, 0);
    }

    /// <summary>
    /// Reads starsCount, which SetStars stored, to pick the loop. It uses the same 1–3 versus
    /// default split as SetStars and then opens the screen to taps.
    /// </summary>
    void setLoopAnim()
    {
        switch (starsCount)
        {
            case 1:
                Middle.AnimationState.SetAnimation(1, "VictoryLoop 1", true);
                RightFlag.AnimationState.SetAnimation(1, "VictoryLoop 1", true);
                LeftFlag.AnimationState.SetAnimation(1, "VictoryLoop 1", true);
                Rays.AnimationState.SetAnimation(1, "VictoryLoop 1", true);
                break;

            case 2:
                Middle.AnimationState.SetAnimation(1, "VictoryLoop 2", true);
                RightFlag.AnimationState.SetAnimation(1, "VictoryLoop 2", true);
                LeftFlag.AnimationState.SetAnimation(1, "VictoryLoop 2", true);
                Rays.AnimationState.SetAnimation(1, "VictoryLoop 2", true);
                break;

            case 3:
                Middle.AnimationState.SetAnimation(1, "VictoryLoop 3", true);
                RightFlag.AnimationState.SetAnimation(1, "VictoryLoop 3", true);
                LeftFlag.AnimationState.SetAnimation(1, "VictoryLoop 3", true);
                Rays.AnimationState.SetAnimation(1, "VictoryLoop 3", true);
                break;

            default:
                Middle.AnimationState.SetAnimation(1, "NoStarLoop", true);
                RightFlag.AnimationState.SetAnimation(1, "NoStarLoop", true);
                LeftFlag.AnimationState.SetAnimation(1, "NoStarLoop", true);
                Rays.AnimationState.SetAnimation(1, "NoStarLoop", true);
                break;
        }
        GetComponent<Button>().interactable = true;
		tapToContinue.SetActive (true);
		ShowHand();
	}

	/// <summary>
	/// Runs only when the episode is now complete and this battle had not been cleared before, so
	/// the unlock cannot repeat on replays.
	/// </summary>
	void SetNextEpisodeCode()
	{
		if (Utility.IsEpisodeCompleted (RewardsHandler.Instance.episodeCode) && !isAlreadyOver) 
		{
			// open the next episode
			EpisodeInfo[] allEps = GameDb.DB.GetAllEpisodes ();
			string nextEpisodeCode = "";

			bool reachedCurrent = false;
			// Picks the episode right after the current one in GetAllEpisodes order. For example,
			// with episodes A, B and C and current B, it picks C. If the current episode is last
			// or not found, the code stays empty.
			foreach (EpisodeInfo ep in allEps) {
				var id = ep.id;
				if (reachedCurrent) {
					nextEpisodeCode = id;
					break;
				}
				if (id == RewardsHandler.Instance.episodeCode)
					reachedCurrent = true;
			}

			// The quest, achievement and analytics steps run even when no next episode exists. The
			// quest check then gets an empty code.
			if (QuestController.Instance.CheckQuestActivity(QuestActivity.FinishEpisode, QuestObjectCategory.oc67,nextEpisodeCode)) 
			{
				QuestController.Instance.AddCountForType (QuestActivity.FinishEpisode, 1, QuestObjectCategory.oc67, nextEpisodeCode);
			}

			AchievementsController.Instance.AddCountForType(Achievements_Type.Episode, Achievements_SubType.Win,1);

			// log this event in analytics server
			Dictionary<string, object> analyticMap = new Dictionary<string, object> ();
			// Read before SetCurrentEpisode below changes the current episode.
			analyticMap.Add ("episodeCode", UILocalStatus.GetCurrentEpisodeCode ());
			analyticMap.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
			analyticMap.Add ("bucketName", SessionDb.DB.userInfo.bucketName);
			analyticMap.Add ("bucketCode", SessionDb.DB.userInfo.bucketCode);
			AnalyticsManager.FireAnalyticsEvent("Episode_Complete", analyticMap);
			// Only a found successor becomes the current and unlocked episode.
			if (nextEpisodeCode != string.Empty) {
				UILocalStatus.SetCurrentEpisode (nextEpisodeCode);
				SessionDb.DB.unlockedEpisodeCode = nextEpisodeCode;
			}
		}
	}

	/// <summary>
	/// Rewards shared synergies in the selected team. Every synergy id that appears more than once
	/// across the heroes' lists gets XP once and adds one instant reward to BattleReward. For
	/// example, lists [s1, s2], [s1] and [s3] reward only s1, and three heroes sharing s1 still
	/// reward it once.
	/// </summary>
	void doSynergyCalculation()
	{
		List<CharacterInfo> selectedHeroes = SessionDb.DB.SelectedHeroesCodes.Select (enity => GameDb.DB.GetCharacterById (enity)).ToList ();
		if (selectedHeroes != null && selectedHeroes.Count > 0)
		{
			List<string> synergies = selectedHeroes.Select(parent => parent).SelectMany(p => p.synerGies, (p, child) => child).ToList();
			if (synergies != null && synergies.Count > 0)
			{
				// Duplicates are counted across the whole flattened list, so an id listed twice by
				// a single hero also qualifies.
				List<string> duplicateSynergies = synergies.GroupBy(dup => dup).Where(grouped => grouped.Count() > 1).Select(grouped => grouped.Key).ToList();
				if (duplicateSynergies != null && duplicateSynergies.Count > 0)
				{
					for (int i = 0; i < duplicateSynergies.Count; i++)
					{
						if (!string.IsNullOrEmpty(duplicateSynergies[i]))
						{
							SessionDb.DB.UpdateSynergyXP(duplicateSynergies[i], GameDb.DB.masterValues.synergyXp);
							CombatReward reward = new CombatReward();
							SynergyInfo info = GameDb.DB.GetSynergyById(duplicateSynergies[i]);
							reward.categoryCode = info.categoryCode;
							reward.id = info.id;
							reward.rewardCount = 1;
							// With instantReward set to 1, QuittingApplication puts these entries
							// in its instant list, not the chest list.
							reward.instantReward = 1;
							RewardsHandler.Instance.BattleReward.Add(reward);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Grants the battle rewards straight into the session, with no reward UI. This does not apply
	/// to DirectCombat or an empty BattleReward. The flag test below skips only a NormalCombat
	/// battle where all four completion and chest flags are true. Other combat types always pass
	/// it.
	/// </summary>
	public void QuittingApplication()
	{
		if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat) {
			if ((RewardsHandler.Instance.BattleReward != null) && (RewardsHandler.Instance.BattleReward.Count != 0)) {
				if ((!isAlreadyOver) || (GameManager.Instance.CombatType != CombatGamePlayType.NormalCombat) || (!isChestGiven) || (!isHardModeAlreadyOver) || (!isHardChestGiven)) {
					// Synergy XP is added only on a first clear, matching GiveBattleRewards.
					if (!isAlreadyOver) {
						doSynergyCalculation ();
					}
					if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat) {
						AchievementsController.Instance.AddCountForType(Achievements_Type.SPBattle, Achievements_SubType.Win,1);
						if (!((GameManager.Instance.combatDifficulty == CombatDifficulty.Normal && isAlreadyOver && isChestGiven)
							|| (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard && isHardModeAlreadyOver && isHardChestGiven))) {
							// Do not display this quest for PvP and Story mode replays. 
							if (GameManager.Instance.combatDifficulty == CombatDifficulty.Normal) {
								if (QuestController.Instance.CheckQuestActivity(QuestActivity.WinBattle, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode))
								{
									QuestController.Instance.AddCountForType (QuestActivity.WinBattle, 1, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode);
								}
							} else {
								if (QuestController.Instance.CheckQuestActivity(QuestActivity.WinHardBattle, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode))
								{
									QuestController.Instance.AddCountForType (QuestActivity.WinHardBattle, 1, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode);
								}
							}

							if (QuestController.Instance.CheckQuestActivity(QuestActivity.WinAndReplay, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode))
							{
								QuestController.Instance.AddCountForType (QuestActivity.WinAndReplay, 1, QuestObjectCategory.oc25, RewardsHandler.Instance.episodeCode);
							}
						}
					}
					List<CombatReward> chestRewardsList = new List<CombatReward> ();
					List<CombatReward> instantRewardsList = new List<CombatReward> ();
					for (int i = 0; i < RewardsHandler.Instance.BattleReward.Count; i++) 
					{
						// Works on the result of Duplicate() for each entry, so the id changes
						// below are made on that result, not on the listed entry.
						CombatReward reward = RewardsHandler.Instance.BattleReward [i].Duplicate();
						int type = reward.instantReward;
						// A reward tied to a chest index (non-zero) is skipped unless the arena
						// recorded that index in chestIndexs. Index 0 means the reward is not tied
						// to a chest.
						if (reward.chestindex != 0 && !arenaManager.chestIndexs.Contains (reward.chestindex)) {
							continue;
						}
						// instantReward 0 sends a reward to the chest list, and any other value to
						// the instant list.
						if (type == 0) {
							chestRewardsList.Add (reward);
						} else {
							// This is required as a workaround for a bug - "Logout sequence flow changes"
							if(reward.categoryCode == "oc88" && string.IsNullOrEmpty(reward.id)){
								// generate new id.
								reward.id = Utility.GetRandomTokenCode();
							}
							instantRewardsList.Add (reward);
						}
						// In NormalCombat, each "oc88" reward is recorded as given in this battle.
						// Instant ones already got an id above, so the id created here is needed
						// only for chest ones.
						if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat &&
							reward.categoryCode == "oc88") {
							if (string.IsNullOrEmpty (reward.id)) {
								reward.id = Utility.GetRandomTokenCode ();
							}
							SessionDb.DB.SetTokenGivenInBattle (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, reward.id);
						}
					}
					// Chest rewards are placed before instant rewards. Each is called only when
					// its list has entries.
					if (chestRewardsList.Count > 0) {
						GiveChestRewards (chestRewardsList);
					}
					if (instantRewardsList.Count > 0) {
						GiveInstantRewards(instantRewardsList);
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies each instant reward by its category code. Listed simple categories go through
	/// AddRewardToSession with level 1. "oc24" adds cards to a specific character, unlocking it
	/// when enough cards are collected. "oc71" first resolves a tier to a character. Other
	/// categories are ignored.
	/// </summary>
	void GiveInstantRewards(List<CombatReward> instantRewardsList) {
		for (int i = 0; i < instantRewardsList.Count; i++) 
		{
			CombatReward rewardInfo = instantRewardsList [i];
			switch (rewardInfo.categoryCode) 
			{
			case "oc58":
			case "oc50":
			case "oc52":
			case "oc78":
			case "oc88":
				AddRewardToSession (rewardInfo.categoryCode, rewardInfo.id, 1, rewardInfo.rewardCount);
				break;
			case "oc24":
				// An owned character just receives the cards. Otherwise the GameDb definition is
				// used, taking its card count from any matching session locked entry.
				CharacterInfo charInfo = SessionDb.DB.GetCharacterById (rewardInfo.id);
				if (charInfo != null) {
					Utility.AddCardToCharacter (charInfo, rewardInfo.rewardCount, "Battle");
				} else {
					charInfo = GameDb.DB.GetCharacterById (rewardInfo.id);
					if (charInfo != null) {
						List<CharacterInfo> unlockedChars = SessionDb.DB.GetAllLockedCharacters ().ToList (); 
						if (unlockedChars != null && unlockedChars.Count > 0) {
							CharacterInfo characterInfo = unlockedChars.Find (obj => obj.id == charInfo.id);
							if (characterInfo != null) {
								charInfo.collectedCardCount = characterInfo.collectedCardCount;
								unlockedChars.Remove (characterInfo);
							}
						}

						bool isUnlocked = false;
						// The tier id is the part after the first '-' in the tier string, for
						// example "a-b" gives "b". A tier string without '-' throws here.
						TierInfo tierInfo = GameDb.DB.GetTierById (charInfo.tier.Split ('-') [1]);
						if (tierInfo != null) {
							// The unlock threshold is the first tier requirement's card count, or
							// -1 when there are none. With -1, no cards are added and the
							// character is stored back as locked unchanged.
							int unlockCardReq = tierInfo.tiersRequirements == null ? -1 : (tierInfo.tiersRequirements.Count > 0 ? tierInfo.tiersRequirements [0].cardCount : -1);
							if (unlockCardReq > 0) {
								Utility.AddCardToCharacter (charInfo, rewardInfo.rewardCount, "Dice");
								// When the count after AddCardToCharacter reaches the threshold,
								// the character is unlocked. The threshold is then subtracted from
								// the session copy fetched after unlocking, so only the extra
								// cards carry over.
								if (charInfo.collectedCardCount >= unlockCardReq) {
									Utility.UnlockCharacter (charInfo);
									charInfo = SessionDb.DB.GetCharacterById (rewardInfo.id);
									charInfo.collectedCardCount = charInfo.collectedCardCount - unlockCardReq;
									isUnlocked = true;
								} else {
									rewardInfo.id = charInfo.id;
								}
							}
						}
						// Characters that did not unlock are stored as locked again, with their
						// merged card count.
						if (!isUnlocked) {
							unlockedChars.Add (charInfo);
							SessionDb.DB.AddLockedCharacter (charInfo);
						}
					}
				}
				break;
			// Picks a concrete character from the reward's tier through GetCharacterReward and
			// credits it the rolled card count.
			case "oc71":
				CombatReward characterReward = GetCharacterReward (rewardInfo);
				if (characterReward != null) {
					// Looks for the picked character as owned, then as session-locked, then among
					// GameDb's locked characters. Only an owned hit skips the unlock handling.
					CharacterInfo charID = SessionDb.DB.GetCharacterById (characterReward.id);
					if (charID == null) {
						charID = SessionDb.DB.GetLockedCharacterById (characterReward.id);
						if (charID == null) {
							charID = GameDb.DB.GetAllLockedCharacters().Find (obj => (obj!=null && obj.id == characterReward.id));
						}
						if (charID != null) {
							List<CharacterInfo> unlockedChars = SessionDb.DB.GetAllLockedCharacters ().ToList (); 
							if (unlockedChars != null && unlockedChars.Count > 0) {
								CharacterInfo characterInfo = unlockedChars.Find (obj => obj.id == charID.id);
								if (characterInfo != null) {
									charID.collectedCardCount = characterInfo.collectedCardCount;
									unlockedChars.Remove (characterInfo);
								}
							}

							bool isUnlocked = false;
							TierInfo tierInfo = GameDb.DB.GetTierById(charID.tier.Split('-')[1]);
							if (tierInfo != null) {
								int unlockCardReq = tierInfo.tiersRequirements == null ? -1 : (tierInfo.tiersRequirements.Count > 0 ? tierInfo.tiersRequirements [0].cardCount : -1);
								if (unlockCardReq > 0) {
									Utility.AddCardToCharacter(charID, characterReward.rewardCount, "Dice");
									if (charID.collectedCardCount >= unlockCardReq) {
										Utility.UnlockCharacter (charID);
										charID = SessionDb.DB.GetCharacterById (characterReward.id);
										charID.collectedCardCount = charID.collectedCardCount - unlockCardReq;
										isUnlocked = true;
									} else {
										characterReward.id = charID.id;
										isUnlocked = false;
									}
								}
							}
							if(!isUnlocked){
								unlockedChars.Add(charID);
								SessionDb.DB.AddLockedCharacter(charID);
							}
						}
					} else {
						characterReward.id = charID.id;
						Utility.AddCardToCharacter(charID, characterReward.rewardCount, "Dice");
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Maps each of the five character types to a fixed object code, with any other type getting
	/// the same code as Fire. These are the codes that AddRewardToSession handles as tokens.
	/// </summary>
	string getCharacterTypeCode(WizardController.CharacterType characterType)
	{
		switch (characterType)
		{
		case WizardController.CharacterType.Dark:
			return "o1445";
		case WizardController.CharacterType.Fire:
			return "o1444";
		case WizardController.CharacterType.Magic:
			return "o1442";
		case WizardController.CharacterType.Might:
			return "o1441";
		case WizardController.CharacterType.Science:
			return "o1443";
		default:
			return "o1444";
		}
	}

	/// <summary>
	/// Resolves a tier reward ("oc71-" plus the reward id) to one concrete character reward with a
	/// random card count. UnlockStyle 0 prefers characters the player does not own, 1 prefers owned
	/// ones picked by card and level bands, and 2 picks from the whole tier. Any other style leaves
	/// id null.
	/// </summary>
	CombatReward GetCharacterReward(CombatReward reward)
	{
		CombatReward newReward = new CombatReward ();
		// Random.Range on ints leaves out maxAmount, so min 1 and max 3 give 1 or 2. The result is
		// stored on newReward as the card count the caller credits.
		int rewardCount = (int)Random.Range (reward.minAmount, reward.maxAmount);
		int unlockStyle = reward.UnlockStyle;
		// Making this entire logic in the client to avoid RunBattleRewards server API discrepencies
		List<CharacterInfo> tierChars =	GameDb.DB.GetCharactersByTier ("oc71-" + reward.id);
		List<CharacterInfo> ownedTierChars = SessionDb.DB.GetCharactersByTier ("oc71-" + reward.id);
		List<CharacterInfo> lockedTierChars =  new List <CharacterInfo> ();

		List<CharacterInfo> unlockedChars = SessionDb.DB.GetAllCharacters ().ToList ();
		List<CharacterInfo> lockedChars = GameDb.DB.GetAllLockedCharacters ();

		// Builds the list of tier characters the session does not own, matched by id.
		foreach (CharacterInfo tierChar in tierChars) {
			CharacterInfo characterInfo = ownedTierChars.Find (obj => obj.id == tierChar.id);
			if (characterInfo == null) {
				lockedTierChars.Add (tierChar);
			}
		}

		switch (unlockStyle) {
		case 0: // Unlock in online mode
			foreach (CharacterInfo tierChar in tierChars) {
				CharacterInfo characterInfo = ownedTierChars.Find (obj => obj.id == tierChar.id);
				if (characterInfo == null) {
					lockedTierChars.Add (tierChar);
				}
			}
			if (lockedTierChars != null && lockedTierChars.Count > 0) {
				// Random.Range on ints excludes the upper bound, so every index from 0 to Count-1
				// can be picked.
				int selId = Random.Range (0, lockedTierChars.Count);
				newReward.id = lockedTierChars [selId].id;
			} else if(ownedTierChars != null && ownedTierChars.Count > 0) {
				int selId = Random.Range (0, ownedTierChars.Count);
				newReward.id = ownedTierChars [selId].id;
			}
			break;
		case 1: // tierChars from OwnedTier Characters
			if (ownedTierChars != null && ownedTierChars.Count > 0) {
				// Tries three bands in order: fewer than 50 cards with level at least 1 and rank
				// at most 7, then under 100 with 8–15, then under 250 with 15–30. A random owned
				// character is used when no band matches.
				CharacterInfo charInfoByLevel = GetCharacterInfo (ownedTierChars, 50, 1, 7);
				if (charInfoByLevel == null) {
					charInfoByLevel = GetCharacterInfo (ownedTierChars, 100, 8, 15);
				}
				if (charInfoByLevel == null) {
					charInfoByLevel = GetCharacterInfo (ownedTierChars, 250, 15, 30);
				}
				if (charInfoByLevel == null) {
					int selId = Random.Range (0, ownedTierChars.Count);
					newReward.id = ownedTierChars [selId].id;
				} else {
					newReward.id = charInfoByLevel.id;
				}
			} else if (lockedTierChars != null && lockedTierChars.Count > 0) {
				CharacterInfo charInfoByLevel = GetCharacterInfo (lockedTierChars, 50, 1, 7);
				if (charInfoByLevel == null) {
					charInfoByLevel = GetCharacterInfo (lockedTierChars, 100, 8, 15);
				}
				if (charInfoByLevel == null) {
					charInfoByLevel = GetCharacterInfo (lockedTierChars, 250, 15, 30);
				}
				if (charInfoByLevel == null) {
					int selId = Random.Range (0, lockedTierChars.Count);
					newReward.id = lockedTierChars [selId].id;
				} else {
					newReward.id = charInfoByLevel.id;
				}
			}
			break;
		case 2: // tierChars with no equip, tier all
			if (tierChars != null && tierChars.Count > 0) {
				int selId = Random.Range (0, tierChars.Count);
				newReward.id = tierChars [selId].id;
			}
			break;
		}
		newReward.categoryCode = "oc24";
		// rewardCount is the roll made at the top, between minAmount and maxAmount.
		newReward.rewardCount = rewardCount;
		return newReward;
	}

	/// <summary>
	/// Returns the character with the fewest collected cards among those with fewer than value
	/// cards, level at least levelStartValue and rank at most levelEndValue, leaving out "o615".
	/// For example, A with 20 cards and B with 10, both in the band, give B. It returns null when
	/// none match.
	/// </summary>
	CharacterInfo GetCharacterInfo(List<CharacterInfo> ULCharacters, int value, int levelStartValue, int levelEndValue)
	{
		List<CharacterInfo> list = ULCharacters.FindAll (obj => (obj.collectedCardCount < value && obj.level >= levelStartValue && obj.rank <= levelEndValue && obj.id!="o615"));
		if (list != null && list.Count > 0) {
			// List.Sort is not stable, so when two characters have the same card count, either one
			// can be returned.
			list.Sort (delegate(CharacterInfo x, CharacterInfo y) {
				return x.collectedCardCount.CompareTo (y.collectedCardCount);
			});
			CharacterInfo charInfo = list.FirstOrDefault();
			if (charInfo != null) {
				return charInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// Applies one simple reward. Category "oc78" adds a single treasure dice entry and bumps the
	/// per-mode dice count. Any other category is handled by its object code: coins, gems, XP for
	/// "o615", five token codes, or the collectible manager. level is passed on only in the default
	/// case.
	/// </summary>
	void AddRewardToSession (string categoryCode, string objectCode, int level, int count)
	{
		if (categoryCode == "oc78") 
		{
			TreasureDiceInfo tInfo = new TreasureDiceInfo();
			// The dice's endTime is the current timestamp. count is not read on this branch, so
			// each call adds one entry.
			tInfo.endTime = ServerTimer.Instance.TimeStamp;
			tInfo.tresureCode = objectCode;
			SessionDb.DB.AddTreasureDice(tInfo);
			// DirectCombat and any other unlisted types add the dice without a per-mode count.
			if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat) {
				RewardsSession.Instance.AddTreasureDiceCount (1, "Story");
			} else if (GameManager.Instance.CombatType == CombatGamePlayType.PVPCombat) {
				RewardsSession.Instance.AddTreasureDiceCount (1, "PVP");
			} else if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {
				RewardsSession.Instance.AddTreasureDiceCount (1, "AsyncPVP");
			} else if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat) {
				RewardsSession.Instance.AddTreasureDiceCount (1, "Live");
			}
		} 
		else 
		{
			switch(objectCode)
			{
			case "o1070":
				SessionDb.DB.currency.Add (CurrencyType.Coins, count);
				break;
			case "o1069":
				SessionDb.DB.currency.Add (CurrencyType.Gems, count);
				break;
			case "o1068":
				Utility.UpdateCharacterXp ("o615", count, true, false);
				break;
			case "o1445":
			case "o1444":
			case "o1442":
			case "o1441":
			case "o1443":
					// Tokens also count as unseen rewards. In NormalCombat they are also recorded
					// as given in this battle.
					SessionDb.DB.AddToken (objectCode, count);
					if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat) {
						SessionDb.DB.SetTokenGivenInBattle (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, objectCode);
					}
					UnseenRewardSession.Instance.AddUnseenReward (categoryCode, count,objectCode, string.Empty);
				break;
			default:
				CollectibleManager.Instance.UpdateReward (categoryCode, objectCode, level, count);
				UnseenRewardSession.Instance.AddUnseenReward (categoryCode, count, objectCode , string.Empty);

				break;
			}
		}
	}

	/// <summary>
	/// Puts every chest reward into one chest on a single random eligible hero. Eligible means
	/// selected, not custom in GameDb, owned in the session and holding no chest yet. With no
	/// eligible hero, nothing is granted, but the analytics event still fires.
	/// </summary>
	void GiveChestRewards(List<CombatReward> chestRewardsList) {
		// Give a chest to 1 (random) character only
		List<string> eligibleCharacters = new List<string> ();
		if (SessionDb.DB.SelectedHeroesCodes != null)
		{
			for (int i = 0; i < SessionDb.DB.SelectedHeroesCodes.Length; i++)
			{
				string id = SessionDb.DB.SelectedHeroesCodes [i];
				CharacterInfo tmp = GameDb.DB.GetCharacterById(id);
				// Each selected id must exist in GameDb, or reading IsCustomCharacter throws.
				if(tmp.IsCustomCharacter)
					continue;
				CharacterInfo charInfo = SessionDb.DB.GetCharacterById (id);
				if ((charInfo != null) && (charInfo.tresureChest.Count == 0))
				{
					eligibleCharacters.Add (id);
				}
			}
		}
		string eligibleId = string.Empty;
        if (eligibleCharacters.Count > 0)
        {
			int selId = Random.Range (0, eligibleCharacters.Count);
			eligibleId = eligibleCharacters [selId];
		}
		if (eligibleId != string.Empty && chestRewardsList.Count > 0) 
		{
			CharacterInfo charInfo = SessionDb.DB.GetCharacterById (eligibleId);
			// Async PvP stores the episode code as both the battle and episode id on the hero.
			// Other modes store the battle code as the battle id.
			if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {
				charInfo.battleId = RewardsHandler.Instance.episodeCode;
				charInfo.episodeId = RewardsHandler.Instance.episodeCode;
			} else {
				charInfo.battleId = RewardsHandler.Instance.battleCode;
				charInfo.episodeId = RewardsHandler.Instance.episodeCode;
			}
			CombatInfo combatInfo = GameDb.DB.GetCombatById (RewardsHandler.Instance.battleCode);
			int duration = 0;
			float speed = 0f;
			// The duration comes from the combat's diceTimer, with GemsFactor as speed only when
			// that timer is positive. Until the dice tutorial is complete, the duration is forced
			// to 1.
			if (combatInfo != null) {
				duration = combatInfo.diceTimer;
				if (combatInfo.diceTimer > 0) {
					speed = GameDb.DB.masterValues.GemsFactor;
				}
				if (!TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted) {
					duration = 1;
					speed = GameDb.DB.masterValues.GemsFactor;
				}
			}
			// Falls back to the tier's values for the hero's level, with speed = duration /
			// speed-up cost. For example, 3600 and 60 give 60. Both operands are floats, so a cost
			// of 0 gives infinity instead of throwing.
			if (duration <= 0) {
				TierInfo tierInfo = GameDb.DB.GetTierById (charInfo.tier.Split ('-') [1]);	
				duration = tierInfo.LevelRequirements (charInfo.level).levelDiceDuration;
				speed = (float)tierInfo.LevelRequirements (charInfo.level).levelDiceDuration / (float)tierInfo.LevelRequirements (charInfo.level).levelSpeedUpCost;
			}
			// Turns the relative duration into an absolute end time on the server clock.
			duration += ServerTimer.Instance.ServerTimeStamp;

			int pvpReward = 0;
			if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {
				pvpReward = 1;
			}
			Utility.AddTreasureToCharacter (eligibleId, chestRewardsList, duration, speed, RewardsHandler.Instance.pvpAttackId, pvpReward);

			if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat) {
				RewardsSession.Instance.AddTreasureDiceCount (1, "Story");
			} else if (GameManager.Instance.CombatType == CombatGamePlayType.PVPCombat) {
				RewardsSession.Instance.AddTreasureDiceCount (1, "PVP");
			} else if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {
				RewardsSession.Instance.AddTreasureDiceCount (1, "AsyncPVP");
			} else if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat) {
				RewardsSession.Instance.AddTreasureDiceCount (1, "Live");
			}
			// Records the chest for the difficulty just played. This record is what later routes
			// replays of this battle to the spin wheel.
			if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard) {
				SessionDb.DB.SetHardChestGivenInBattle (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, true);
			} else {
				SessionDb.DB.SetChestGivenInBattle (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, true);
			}
		}

		// Logged whether or not a chest was given, with "NotGiven" when no hero was eligible.
		Dictionary<string, object> analyticsMap = new Dictionary<string, object>();
		if (!string.IsNullOrEmpty (eligibleId)) 
		{
			analyticsMap.Add ("diceAssignedHero", eligibleId);
		}
		else
		{
			analyticsMap.Add ("diceAssignedHero", "NotGiven");
		}
		analyticsMap.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
		analyticsMap.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
		if (SessionDb.DB != null)
		{
			analyticsMap.Add ("bucketName", SessionDb.DB.userInfo.bucketName);
			analyticsMap.Add ("bucketCode", SessionDb.DB.userInfo.bucketCode);
		}
		AnalyticsManager.FireAnalyticsEvent("Battle_Rewards", analyticsMap);
	}

	/// <summary>
	/// Needs a clip assigned on the AudioSource. That clip plays once, then after waiting its
	/// length the over music starts looping.
	/// </summary>
	IEnumerator PlaySounds()
	{
		ATSoundManager.Instance.PlaySound (audioSource, audioSource.clip, false, 0);
		float soundLenght = audioSource.clip.length;
		yield return new WaitForSeconds (soundLenght);
		ATSoundManager.Instance.PlaySound (audioSource, ac_OverMusic, true, 0);	
	}

	/// <summary>
	/// After the map switch, it stores which panel to open for async PvP, normal and live-event
	/// combat. Other types leave the stored path as it was.
	/// </summary>
	void SwitchToMap()
	{
		UIManager.Instance.SwitchToMap ();
		if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {
			UILocalStatus.SetScreenPath ("LiveEvents/LiveEventsPanel");
		} else if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat) {
			UILocalStatus.SetScreenPath ("StoryModes/EpisodePanel");
		} else if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat) {
			UILocalStatus.SetScreenPath ("LiveEvents/NewLiveEvent/LiveEventsPanelNew");
		}
	}

	/// <summary>
	/// Shows the tap hand at most once per session flag: the first call sets
	/// isVictoryTutorialCompleted, and later calls from either outcome do nothing. It reuses the
	/// global hand object when one exists.
	/// </summary>
	void ShowHand()
	{
		if (!TutorialController.Instance.sessionInfo.isVictoryTutorialCompleted) {
			GameObject tutHand = Globals.Instance.tutorialHandObject;
			if (tutHand == null) {
				tutHand = Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
			}
			tutHand.SetActive (true);
			if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject levelsObj = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
				tutHand.transform.SetParent (levelsObj.transform, false);
				levelsObj.transform.SetAsLastSibling ();
			}
			else
			{
				tutHand.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
			}
			tutHand.transform.SetAsLastSibling ();
			tutHand.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (815f, -190f);
			tutHand.transform.Find ("Parent").GetComponent<Animator> ().SetTrigger ("Tap");
			TutorialController.Instance.sessionInfo.isVictoryTutorialCompleted = true;
		}
	}

	void CheckCharacterUpgradeTutorial()
	{
	}

	/// <summary>
	/// Sends live-event battle analytics keyed by eventName, with player level, episode index, node
	/// index, live-event details when found and bucket info. Any exception is caught and ignored,
	/// so analytics never stops the end-of-battle flow.
	/// </summary>
	void LogPVPAnalytics(string eventName) {
		try {
			LiveEventsInfo liveEvent = GameDb.DB.GetLiveEventById (RewardsHandler.Instance.episodeCode);
			int attackPower=0,defendPower=0,killedCount=0;
			Dictionary<string, object> analyticMap = new Dictionary<string, object> ();
			int playerLevel = Utility.GetCharacterLevel ("o615", true);
			int nextLevelXP = Utility.GetCharacterLevelXp (playerLevel + 1) - Utility.GetCharacterXp ("o615", true);
			if (nextLevelXP < 0) {
				nextLevelXP = 1;
			}
			int unopenedDice =SessionDb.DB.GetAllTreasureDice ().Count();
			string episodeCode = UILocalStatus.GetCurrentEpisodeCode();
			string arenaCode = UILocalStatus.GetCurrentArenaCode();
			int episodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
			// The node index is the number of finished levels in the previous episode index plus
			// 1. For example, 3 finished levels give node 4.
			int nodeIndex = SessionDb.DB.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;

			killedCount = (SessionDb.DB.SelectedHeroesCodes.Length - arenaManager.enemyDeadCountForWaveCompletion);
			for (int i = 0; i < SessionDb.DB.SelectedHeroesCodes.Length; i++)
			{
				if (!string.IsNullOrEmpty (SessionDb.DB.SelectedHeroesCodes [i])) {
					attackPower += SessionDb.DB.GetCharacterById (SessionDb.DB.SelectedHeroesCodes [i]).Power;
				}
			}

			for (int j = 0; j < SessionDb.DB.enemies.Length; j++)
			{
				defendPower += SessionDb.DB.enemies [j].Power;
			}
			analyticMap.Add("currentPlayerLevel",playerLevel.ToString());
			analyticMap.Add("currentEpisodeName",episodeIndex.ToString());
			analyticMap.Add("currentNode",nodeIndex.ToString());
			if(liveEvent!=null){
				analyticMap.Add("liveEventName",liveEvent.name);
				analyticMap.Add("startDuration",liveEvent.eventStartDate);
				analyticMap.Add("eventDuration",liveEvent.timeForEvent);
			}
			analyticMap.Add("liveEventChapterName",RewardsHandler.Instance.episodeCode);
			analyticMap.Add("liveEventChapterNode",SessionDb.DB.liveEventBattleNode.ToString());
			analyticMap.Add("bucketName", SessionDb.DB.userInfo.bucketName);
			analyticMap.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
			AnalyticsManager.FireAnalyticsEvent(eventName, analyticMap);
		} catch (System.Exception) {
		}
	}

	/// <summary>
	/// Sends arena analytics with the team, each hero's name, level and dice status, the total hero
	/// power and whether the battle was an attack or a revenge. Any exception, for example from a
	/// missing character, is swallowed.
	/// </summary>
	void LogArenaLiveEventAnlytics(ArenaInfo info, string eventname) {
		try {
			ArenaInfo arenaLiveInfo = info;
			Dictionary<string, object> analyticMap = new Dictionary<string, object>();
			List<CharacterInfo> chars = SessionDb.DB.GetAllCharacters().ToList();
			string[] selectedHeroesCodes = arenaLiveInfo.liveEventCharList.ToArray();
			// An empty liveEventCharList falls back to the selected heroes, so the analytics still
			// describe the team used.
			if(selectedHeroesCodes!=null && selectedHeroesCodes.Length ==0){
				selectedHeroesCodes = SessionDb.DB.SelectedHeroesCodes;
			}
			List<CharacterInfo> selectedHeroes = chars.Where(charInfo => selectedHeroesCodes.Contains(charInfo.id)).ToList();
			int playerLevel = Utility.GetCharacterLevel("o615", true);
			int nextLevelXP = Utility.GetCharacterLevelXp(playerLevel + 1) - Utility.GetCharacterXp("o615", true);
			if (nextLevelXP < 0) {
				nextLevelXP = 1;
			}
			int unopenedDice = SessionDb.DB.GetAllTreasureDice().Count();
            analyticMap.Add("arenaLiveEventID", arenaLiveInfo.id);
            analyticMap.Add("arenaLiveEventName", arenaLiveInfo.name);
            analyticMap.Add("numberOfHeroes", selectedHeroesCodes.Length);
            analyticMap.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());

			Dictionary<string, string> heroInfo = new Dictionary<string, string>();
			for (int i = 0; i < selectedHeroes.Count; i++) {
				heroInfo.Add("name_"+selectedHeroes[i].id, selectedHeroes[i].name);
				heroInfo.Add("level_"+selectedHeroes[i].id, selectedHeroes[i].Level.ToString());
				if((selectedHeroes[i].tresureChest != null) && (selectedHeroes[i].tresureChest.Count > 0)) { 
					heroInfo.Add("diceAssignedStatus_"+selectedHeroes[i].id, "1");
					unopenedDice++;
				}
				else {
					heroInfo.Add("diceAssignedStatus_"+selectedHeroes[i].id,"0");
				}
			}

			analyticMap.Add("currentPlayerLevel", playerLevel.ToString());
			analyticMap.Add("totalNumberOfHeroes", selectedHeroesCodes.Length.ToString());
			if (SessionDb.DB != null)
			{
				analyticMap.Add("bucketName", SessionDb.DB.userInfo.bucketName);
				analyticMap.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
			}
			// Hero's power level Event parameter
			CharacterInfo[] heroes = new CharacterInfo[selectedHeroesCodes.Length];
			float totalHeroPower = 0;
			for (int i = 0; i < selectedHeroesCodes.Length; i++)
			{
				if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
				{
					heroes[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
					totalHeroPower += heroes[i].Power;
				}
			}

			analyticMap.Add("playerPowerValue", totalHeroPower.ToString());
			if (string.IsNullOrEmpty (UILocalStatus.GetBattleId ())) {
				analyticMap.Add("drivenType", "PvPAttack");
			} else {
				analyticMap.Add("drivenType", "PvPRevange");
			}
			AnalyticsManager.FireAnalyticsEvent(eventname, analyticMap);
		} catch(System.Exception)
		{
		}
	}

	/// <summary>
	/// Points the tutorial hand at a fixed spot after defeats in episode 1. It shows at node 4
	/// while the loot dice tutorial is pending, or at node 8 while the simple loot dice tutorial is
	/// pending. It sets isBattleDefeatTutorial, which makes OnClickBattleDefeat ignore taps.
	/// </summary>
	void SetHandPointer()
	{
		SessionDb sessiondb = SessionDb.DB;

		int episodeIndex = sessiondb.GetCurrentEpisodeIndex ();
		int itemIndex = sessiondb.GetFinishedLevelsInEpisode (episodeIndex - 1) + 1;
		// if LootDice tuts are completed, no need to be displayed
		if ((!SessionDb.DB.isLootDiceTutorial && episodeIndex == 1 && itemIndex == 4) || 
			(!sessiondb.isSimpleLootDiceTutorial && episodeIndex == 1 && itemIndex == 8)) {
			sessiondb.isBattleDefeatTutorial = true;
			GameObject tutHand = Globals.Instance.tutorialHandObject;
			if (tutHand == null) {
				tutHand = Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
			}
			tutHand.SetActive (true);
			// The HUD is preferred as the parent when present, and its blocker is enabled below so
			// only the pointed target takes input.
			if (UIManager.Instance.HudControllerInstance != null) {
				tutHand.transform.SetParent (UIManager.Instance.HudControllerInstance.transform, false);
			} else if (UIManager.Instance.CanvasInstance.transform.childCount > 0) {
				GameObject levelsObj = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
				tutHand.transform.SetParent (levelsObj.transform, false);
				levelsObj.transform.SetAsLastSibling ();
			} else {
				tutHand.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
			}
			tutHand.transform.SetAsLastSibling ();
			Vector2 pos = new Vector2 (535f, -583f);
			tutHand.transform.GetComponent<RectTransform> ().anchoredPosition = pos;
			tutHand.transform.Find ("Parent").GetComponent<Animator> ().SetTrigger ("Tap");
			if (UIManager.Instance.HudControllerInstance != null) {
				UIManager.Instance.HudControllerInstance._hudBloker.SetActive (true);
			}
		}
	}

	/// <summary>
	/// None has the value 2 and is the field's default, so a screen whose type is never set runs
	/// only the common save and lives check.
	/// </summary>
	public enum BattleOverType
	{
		BattleVictory = 0,
		BattleDefeat,
		None
	}
}
