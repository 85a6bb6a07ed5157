using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Team = WizardController.Team;

/// <summary>
/// Story battles started as the squad screen starts them, played with the player's gestures and ability cards.
/// </summary>
public class BattleTests
{
	static ArenaManager Arena { get { return Object.FindObjectOfType<ArenaManager>(); } }

	/// <summary>The battle of an episode, with the squad picked (heroes the player does not own yet are unlocked first),
	/// started as the squad screen starts it, and run until the battle has begun.</summary>
	static GameRun Battle(string episode, string battle, params string[] heroes)
	{
		GameRun run = GameRun.ToMainMenu();
		foreach (string hero in heroes)
			if (SessionDb.DB.GetCharacterById(hero) == null) Utility.UnlockCharacter(GameDb.DB.GetCharacterById(hero));
		SessionDb.DB.SelectedHeroesCodes = heroes;
		RewardsHandler.Instance.battleCode = battle;
		RewardsHandler.Instance.episodeCode = episode;
		RewardsHandler.Instance.BattleReward = GameDb.DB.GetCombatById(battle).rewards.ToList();
		GameManager.Instance.CombatType = CombatGamePlayType.NormalCombat;
		GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
		GameManager.Instance.LoadScene(Scenes.Combat);
		run.Until(() => Arena != null && Arena.isBattleStarted);
		return run;
	}

	static WizardController[] Fighters(Team team) { return WizardController.FindAll(team).Where(w => !w.IsDead).ToArray(); }

	/// <summary>Touches the screen where the point of the arena is seen, for a frame.</summary>
	static void Tap(Vector3 world)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(world);
		Input.SetMouseButton(0, true);
		FrameLoop.Step();
		Input.SetMouseButton(0, false);
		FrameLoop.Step();
	}

	static void DoubleTap(WizardController target)
	{
		Tap(target.transform.position + Vector3.up);
		Tap(target.transform.position + Vector3.up);
	}

	/// <summary>Waits for the hero's turn (or the end of the battle).</summary>
	static bool TurnOf(GameRun run, WizardController hero)
	{
		run.Until(() => Arena.isGameOver || hero.AttackReady && !hero.attacking, 60f);
		return !Arena.isGameOver;
	}

	/// <summary>The player's fight: on each hero's turn, a double tap on the weakest enemy in base; the block button
	/// when the tutorial asks for it.</summary>
	static void FightWithGestures(GameRun run)
	{
		while (!Arena.isGameOver)
		{
			run.Until(() => Arena.isGameOver || Arena.isTapToBlockTutorial || Fighters(Team.Left).Any(w => w.AttackReady && !w.attacking), 60f);
			if (Arena.isTapToBlockTutorial)
			{
				Arena.TapToBlock();
				continue;
			}
			WizardController enemy = Fighters(Team.Right).Where(w => w.InBase).OrderBy(w => w.health).FirstOrDefault();
			if (enemy != null && !Arena.isGameOver) DoubleTap(enemy);
			else FrameLoop.Step();
		}
	}

	[Fact]
	public void A_story_battle_is_won_wave_by_wave_and_its_stars_progress_and_rewards_are_saved()
	{
		using (GameRun run = Battle("o962", "o2002", "o615", "o545"))
		{
			Team winner = Team.None;
			Arena.OnGameOver += team => winner = team;
			int coins = SessionDb.DB.currency.Get(CurrencyType.Coins);
			FightWithGestures(run);
			run.Until(() => winner != Team.None);
			Assert.Equal(Team.Left, winner);
			Assert.Equal(1, Arena.currentWaveID);
			Assert.True(Fighters(Team.Left).Sum(w => w.health) < 210f, "the enemies hit back");
			BattleOver victory = null;
			run.Until(() => (victory = Object.FindObjectOfType<BattleOver>()) != null && Utility.IsStoryModeBattleCompleted("o962", "o2002"));
			run.Until(() => victory.GetComponent<UnityEngine.UI.Button>().interactable);
			Assert.Equal(BattleOver.BattleOverType.BattleVictory, victory.type);
			int stars = Utility.GetStoryModeBattleStar("o962", "o2002");
			Assert.True(stars > 0, GameManager.Instance.CombatType + " auto=" + GameManager.Instance.isAutoWin + " " + string.Join(",", SessionDb.DB.GetAllEpisodes().SelectMany(e => e.battles.Select(b => e.id + ":" + b.id + "=" + b.stars))) + string.Join(" | ", FrameLoop.Errors));
			victory.OnClickBattleVictory();
			BattleRewardDice chest = null;
			run.Until(() => (chest = Object.FindObjectOfType<BattleRewardDice>()) != null);
			chest.TapAction();
			run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu);

			run.Restart();
			run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu && UIManager.Instance != null
				&& UIManager.Instance.DoorManagerInstance != null && UIManager.Instance.DoorManagerInstance.IsDoorOpened, 30f);
			Assert.True(Utility.IsStoryModeBattleCompleted("o962", "o2002"), "coins " + SessionDb.DB.currency.Get(CurrencyType.Coins) + " stars " + Utility.GetStoryModeBattleStar("o962", "o2002") + " scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(stars, Utility.GetStoryModeBattleStar("o962", "o2002"));
			Assert.Equal(coins + 60, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.Single(new[] { "o615", "o545" }.Where(h => SessionDb.DB.GetCharacterById(h).tresureChest.Count == 1));
		}
	}

	[Fact]
	public void A_story_battle_lost_shows_the_defeat_counts_the_try_and_leaves_the_battle_to_win()
	{
		using (GameRun run = Battle("o962", "o2003", "o615"))
		{
			FightWithGestures(run);
			BattleOver defeat = null;
			run.Until(() => (defeat = Object.FindObjectOfType<BattleOver>()) != null && SessionDb.DB.GetCombatTries("o962", "o2003") > 0);
			Assert.Equal(Team.Right, Arena.winningTeam);
			Assert.Equal(BattleOver.BattleOverType.BattleDefeat, defeat.type);
			Assert.Equal(1, SessionDb.DB.GetCombatTries("o962", "o2003"));
			Assert.False(Utility.IsStoryModeBattleCompleted("o962", "o2003"));
			run.Until(() => defeat.GetComponent<UnityEngine.UI.Button>().interactable);
			defeat.OnClickBattleDefeat();
			run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu);
		}
	}
}
