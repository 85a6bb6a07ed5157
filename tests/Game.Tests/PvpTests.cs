using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Arena PvP and live events against the stand-in server: a server of the test's own that outlives the player's
/// restarts, and a rival who plays on it as another copy of the game would.
/// </summary>
public sealed class PvpRun : IDisposable
{
	public readonly GameServer.StandInServer Server = new GameServer.StandInServer(Path.Combine(Resources.Folder, "LocalGameInfo", "GameInfo.json"));
	public GameRun Run;
	public Rival Rival;

	/// <summary>
	/// A returning player (past the tutorial) at the PvP unlock level with coins to spend, on the main menu; a rival with a
	/// team in the arena (or live event).
	/// </summary>
	public PvpRun(string arena = "o1601", int coins = 500, Action<SessionDb> setup = null)
	{
		Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
		Run = Returning(coins, setup);
		Rival = new Rival(Server.Url, "rival");
		Rival.Team(arena, "o565|1,o130|1");
	}

	/// <summary>A new player of the server (a data folder of its own), returning past the tutorial at the PvP unlock level with coins to spend.</summary>
	public static GameRun Returning(int coins = 500, Action<SessionDb> setup = null)
	{
		return HomeTests.Returning(db =>
		{
			db.GetCharacterById("o615").Level = GameDb.DB.masterValues.pvpUnlockLevel;
			db.currency.Add(CurrencyType.Coins, coins);
			setup?.Invoke(db);
		});
	}

	public string Player { get { return SKApiHandler.Instance.Username; } }

	/// <summary>Quits the game, two seconds on (the game's clock counts whole seconds from the server's at login, up to
	/// two behind it: what came before is before the quit); the rival may play before the player comes back.</summary>
	public void Quit()
	{
		Run.Wait(2);
		Application.Quit();
		Run.Dispose();
	}

	/// <summary>Starts the game again on the same data and runs it to the main menu and the PvP calls it makes.</summary>
	public void Start()
	{
		Run = GameRun.ToMainMenu(Run.DataDir);
		Run.Wait(1);
	}

	public void Restart()
	{
		Quit();
		Start();
	}

	/// <summary>The player's touch on a control that the editor wired to that public method of the component.</summary>
	public void Call(Component on, string method, params string[] args) { Run.Press(on, on.GetType().Name + "." + method, args); }

	/// <summary>Opens the arena list from the home page, and the first arena's detail with its tap to start.</summary>
	public ArenaLiveEventDetail OpenArena()
	{
		Call(UnityEngine.Object.FindObjectOfType<MainScreenScroll>(), "OnClickLiveEvent");
		Run.Wait(0.5f);
		Call(UnityEngine.Object.FindObjectOfType<ArenaItemLiveEvent>(), "SetUI", "True");
		Run.Wait(1);
		return UnityEngine.Object.FindObjectOfType<ArenaLiveEventDetail>();
	}

	/// <summary>The arena's defence log: its rows.</summary>
	public DefenceBattleItem[] Defences()
	{
		Call(OpenArena(), "SetPanel", "Defence");
		return UnityEngine.Object.FindObjectsOfType<DefenceBattleItem>();
	}

	/// <summary>From the arena's defence log, the revenge on the rival's last win, with the squad of the Mage, to the battle's start.</summary>
	public ArenaManager Revenge()
	{
		Call(Defences().First(r => r.lostPanel.activeSelf), "RevangeButtonClick");
		Run.Wait(1);
		Pick("o545");
		Run.Press(UnityEngine.Object.FindObjectOfType<CharacterSelectionArena>().BattleButton, "CharacterSelectionArena.ContinueButtonClick");
		Run.Wait(1);
		return Fight(UnityEngine.Object.FindObjectOfType<AsyncPVPOpponentSelect>());
	}

	/// <summary>A new attack from the arena's detail with that squad, to the opponent screen that the search opens.</summary>
	public AsyncPVPOpponentSelect Search(params string[] squad)
	{
		Run.Press(OpenArena().nextButton, "ArenaLiveEventDetail.OnClickNextAction");
		Run.Wait(1);
		foreach (string hero in squad) Pick(hero);
		Run.Press(UnityEngine.Object.FindObjectOfType<CharacterselectionArenaLiveEvent>().BattleButton, "CharacterselectionArenaLiveEvent.ContinueButtonClick");
		AsyncPVPOpponentSelect opponent = null;
		Run.Until(() => (opponent = UnityEngine.Object.FindObjectOfType<AsyncPVPOpponentSelect>()) != null);
		return opponent;
	}

	/// <summary>The team a log row shows ("id|level" a cell, the id read from the cell's icon).</summary>
	public static string Team(Component row)
	{
		return string.Join(",", row.GetComponentsInChildren<OpponentCharacterCell>().Where(c => c.gameObject.activeSelf).Select(c => c.characterIcon.sprite.name.Split('_')[0] + "|" + c.levelText.text));
	}

	/// <summary>The opponent screen's fight, to the battle's start.</summary>
	public ArenaManager Fight(AsyncPVPOpponentSelect opponent)
	{
		Run.Press(opponent.fightButton, "AsyncPVPOpponentSelect.OnClickFight");
		ArenaManager arena = null;
		Run.Until(() => (arena = UnityEngine.Object.FindObjectOfType<ArenaManager>()) != null && arena.isBattleStarted);
		return arena;
	}

	/// <summary>The live-event list from the home page's tile, and the card of that event.</summary>
	public LiveEventItemNew OpenLiveEvent(string name)
	{
		Call(UnityEngine.Object.FindObjectOfType<MainScreen_LiveEventItem>(), "TestArenaTap");
		Run.Wait(1);
		return UnityEngine.Object.FindObjectsOfType<LiveEventItemNew>().First(c => c.Title.text == name);
	}

	/// <summary>The squad screen of the event's card, opened by its next button.</summary>
	public CharacterSelectionLiveEventNew OpenEventSquad(string name)
	{
		Run.Press(OpenLiveEvent(name).nextObject.transform, "LiveEventItemNew.OnCLickNext");
		Run.Wait(1);
		return UnityEngine.Object.FindObjectOfType<CharacterSelectionLiveEventNew>();
	}

	/// <summary>The squad of the event's card saved with those heroes, which opens the card's chapter.</summary>
	public void SaveSquad(string name, params string[] squad)
	{
		SaveSquad(OpenEventSquad(name), squad);
	}

	/// <summary>That squad screen's save with those heroes picked.</summary>
	public void SaveSquad(CharacterSelectionLiveEventNew screen, params string[] squad)
	{
		foreach (string hero in squad) Pick(hero);
		Run.Press(screen.BattleButton, "CharacterSelectionLiveEventNew.OnNextButtonclick");
		Run.Wait(1);
	}

	/// <summary>The squad screen of the chapter's open stage.</summary>
	public LiveCharacterSelectionNewV2 OpenStageSquad()
	{
		Run.Press(UnityEngine.Object.FindObjectsOfType<BattleCell>().First(b => b.unlocked.activeSelf).unlocked.transform, "BattleCell.OnClickSelectionScreen");
		Run.Wait(1);
		return UnityEngine.Object.FindObjectOfType<LiveCharacterSelectionNewV2>();
	}

	/// <summary>From the event's chapter, the open stage with the given squad, fought to its result.</summary>
	public BattleOver PlayStage(params string[] squad)
	{
		LiveCharacterSelectionNewV2 screen = OpenStageSquad();
		foreach (string hero in squad) Pick(hero);
		Run.Press(screen.BattleButton, "LiveCharacterSelectionNewV2.BattleButtonClick", "False");
		ArenaManager arena = null;
		Run.Until(() => (arena = UnityEngine.Object.FindObjectOfType<ArenaManager>()) != null && arena.isBattleStarted);
		Fight(arena);
		return Result();
	}

	/// <summary>The shown alert's view, or null.</summary>
	public static AlertView Alert { get { return GameManager.Instance.alertController.CurrentAlert?.GetComponent<AlertView>(); } }

	/// <summary>Taps the squad screen's hero card of that character, as the player does to put it in the squad.</summary>
	public void Pick(string code)
	{
		CSCharacterCell cell = UnityEngine.Object.FindObjectsOfType<CSCharacterCell>().FirstOrDefault(c => c.CharacterCode == code && !c.HeroSquadCell);
		if (cell != null) Call(cell, "OnCharacterCellClick");
		else Call(UnityEngine.Object.FindObjectsOfType<LiveEventCSCharacterCell>().First(c => c.CharacterCode == code && !c.HeroSquadCell), "OnCharacterCellClick");
	}

	/// <summary>The player's fight: on each hero's turn, a double tap on the weakest enemy in base; the block button when the
	/// tutorial asks for it.</summary>
	public void Fight(ArenaManager arena)
	{
		while (!arena.isGameOver)
		{
			Run.Until(() => arena.isGameOver || arena.isTapToBlockTutorial || WizardController.FindAll(WizardController.Team.Left).Any(w => !w.IsDead && w.AttackReady && !w.attacking), 60f);
			if (arena.isTapToBlockTutorial)
			{
				Run.Press(arena.tapToBlockButton, "ArenaManager.TapToBlock");
				continue;
			}
			WizardController enemy = WizardController.FindAll(WizardController.Team.Right).Where(w => !w.IsDead && w.InBase).OrderBy(w => w.health).FirstOrDefault();
			if (enemy == null || arena.isGameOver) FrameLoop.Step();
			else
			{
				Run.Cmd("tap " + GameRun.PathOf(enemy));
				Run.Cmd("tap " + GameRun.PathOf(enemy));
			}
		}
	}

	/// <summary>The result screen once it has taken the battle's result and can be tapped.</summary>
	public BattleOver Result()
	{
		BattleOver over = null;
		Run.Until(() => (over = UnityEngine.Object.FindObjectOfType<BattleOver>()) != null);
		Run.Wait(0.5f);
		Run.Until(() => over.GetComponent<UnityEngine.UI.Button>().interactable);
		return over;
	}

	public void Dispose()
	{
		Run.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Server.Dispose();
	}
}

/// <summary>Another player of the stand-in server, calling it as the game does.</summary>
public sealed class Rival
{
	static readonly HttpClient http = new HttpClient();
	readonly string users;
	public readonly string Name;

	public Rival(string server, string name)
	{
		users = server + "/api/v1/v-1-3-3/users/";
		Name = name;
		Call("login", "username=" + name);
		Call("edit-profile", "username=" + name + "&name=" + name.ToUpperInvariant());
	}

	public string Call(string route, string query) { return http.GetStringAsync(users + route + ".json?" + query).Result; }

	/// <summary>Uploads the rival's team for the arena, as the squad screens do with their match call; the answer lists the match.</summary>
	public string Team(string arena, string team)
	{
		return Call("getPvPMatchUser", "username=" + Name + "&eventId=" + arena + "&range=50&value=0&userlimit=1&playerLevel=5&troopString=" + Uri.EscapeDataString(team));
	}

	/// <summary>Reports the rival's attack with that team on the player in the arena with the arena's trophies, as the battle's end does.</summary>
	public void Attack(string player, string arena, bool rivalWon, string team = "o565|1,o130|1")
	{
		ArenaInfo info = GameDb.DB.GetArenaById(arena);
		Call("updatePvPMatchStatusNew", "username=" + Name + "&opponentUsername=" + player + "&eventId=" + arena + "&arenaId=" + arena
			+ "&userScore=" + (rivalWon ? info.attackWinTrophies : info.attackLostTrophies) + "&opponentScore=" + (rivalWon ? info.defenceLostTrophies : info.defenceWinTrophies)
			+ "&status=" + (rivalWon ? 1 : 2) + "&latestPlayer=" + Name + "&battleInfo=" + Uri.EscapeDataString("{\"aT\":\"" + team + "\",\"oT\":\"o545|1\"}"));
	}
}

public class PvpTests
{
	[Fact]
	public void The_players_PvP_record_and_defence_log_come_from_the_server_at_the_main_menu()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", false);
			pvp.Rival.Attack(pvp.Player, "o1601", true);
			pvp.Restart();
			PVPUser me = GameManager.Instance.pvpUserDetails;
			Assert.Equal((pvp.Player, 10, 1, 1), (me.udid, me.eventScore, me.winBattles, me.lossBattle));
			Assert.Equal(new[] { BattleStatus.Lost, BattleStatus.Win }, GameManager.Instance.defenceBattleInfo.Select(b => b.battleWinStatus));
			Assert.All(GameManager.Instance.defenceBattleInfo, b => Assert.Equal("rival", b.opponent.udid));
		}
	}

	[Fact]
	public void The_defence_log_pops_up_at_start_with_the_battles_since_the_last_quit_a_tab_for_each_arena()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", false);
			pvp.Quit();
			pvp.Server.Shift(60);
			pvp.Rival.Attack(pvp.Player, "o1601", true);
			pvp.Rival.Attack(pvp.Player, "o1602", false);
			pvp.Start();
			LiveEventCell[] tabs = UnityEngine.Object.FindObjectsOfType<LiveEventCell>();
			Assert.Equal(new[] { "Silver", "Bronze" }, tabs.Select(t => t.Name.text));
			DefenceBattleItem row = UnityEngine.Object.FindObjectsOfType<DefenceBattleItem>().Single();
			Assert.Equal("RIVAL", row.opponentText.text);
			Assert.True(row.winPanel.activeSelf);
			Assert.StartsWith("tapped", pvp.Run.Cmd("tap " + GameRun.PathOf(tabs[1].aToggle)));
			pvp.Run.Wait(0.1f);
			row = UnityEngine.Object.FindObjectsOfType<DefenceBattleItem>().Single();
			Assert.True(row.lostPanel.activeSelf);
		}
	}

	[Fact]
	public void Each_defence_row_shows_the_team_that_attacked_in_that_battle_not_the_rivals_team_of_today()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", true, "o565|1,o130|1,o2101|1");
			pvp.Rival.Attack(pvp.Player, "o1601", false, "o1251|2");
			pvp.Rival.Team("o1601", "o130|3");
			pvp.Restart();
			DefenceBattleItem[] rows = pvp.Defences();
			Assert.Equal("o565|1,o130|1,o2101|1", PvpRun.Team(rows.Single(r => r.lostPanel.activeSelf)));
			Assert.Equal("o1251|2", PvpRun.Team(rows.Single(r => !r.lostPanel.activeSelf)));
		}
	}

	[Fact]
	public void The_defence_log_at_start_lists_the_attacks_another_player_of_the_game_made_since_the_quit()
	{
		// The rival stands in the Silver arena only: in Bronze player A meets a bot, and player B meets A.
		using (PvpRun pvp = new PvpRun("o1602"))
		{
			GameRun a = pvp.Run;
			pvp.Search("o545");
			pvp.Quit();
			pvp.Run = PvpRun.Returning();
			string b = pvp.Player;
			for (int attack = 0; attack < 2; attack++)
			{
				ArenaManager arena = pvp.Fight(pvp.Search("o545"));
				pvp.Fight(arena);
				pvp.Result();
				pvp.Restart();
			}
			pvp.Quit();
			pvp.Run = a;
			pvp.Start();
			DefenceBattleItem[] rows = UnityEngine.Object.FindObjectOfType<LiveEventBattleLogNotification>().GetComponentsInChildren<DefenceBattleItem>();
			Assert.Equal(2, rows.Length);
			Assert.All(GameManager.Instance.defenceBattleInfo, d => Assert.Equal(b, d.opponent.udid));
			Assert.All(rows, r => Assert.Equal(GameManager.Instance.defenceBattleInfo[0].opponent.name, r.opponentText.text));
		}
	}

	[Fact]
	public void A_won_defence_is_claimed_once_for_the_arenas_revenge_rewards()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", false);
			pvp.Restart();
			pvp.Call(pvp.OpenArena(), "SetPanel", "Defence");
			DefenceBattleItem row = UnityEngine.Object.FindObjectOfType<DefenceBattleItem>();
			Assert.True(row.winPanel.activeSelf);
			int coins = SessionDb.DB.currency.Get(CurrencyType.Coins);
			pvp.Call(row, "OnClickClaim");
			pvp.Run.Wait(1);
			Assert.Equal(coins + 50, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.True(row.claimedObj.activeSelf && !row.winPanel.activeSelf);
			pvp.Restart();
			pvp.Call(pvp.OpenArena(), "SetPanel", "Defence");
			row = UnityEngine.Object.FindObjectOfType<DefenceBattleItem>();
			Assert.True(row.claimedObj.activeSelf && !row.winPanel.activeSelf);
		}
	}

	[Fact]
	public void A_new_attack_searches_a_rival_of_the_arena_fights_its_team_reports_the_result_for_both_players_and_logs_the_team_it_fought()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Team("o1601", "o130|1");
			AsyncPVPOpponentSelect opponent = pvp.Search("o545");
			Assert.Null(UnityEngine.Object.FindObjectOfType<PVPSearching>());
			Assert.Equal("RIVAL", opponent.opponentName.text);
			Assert.Equal(new[] { "o130" }, SessionDb.DB.enemies.Select(e => e.id));
			ArenaManager arena = pvp.Fight(opponent);
			pvp.Fight(arena);
			Assert.Equal(WizardController.Team.Left, arena.winningTeam);
			pvp.Result();
			ArenaInfo info = GameDb.DB.GetArenaById("o1601");
			Assert.Contains("\"win_battles_cnt\":\"1\",\"loss_battles_cnt\":\"0\",\"event_score\":\"" + info.attackWinTrophies + "\"", pvp.Rival.Call("userPvPDetails", "username=" + pvp.Player + "&eventId=o1601"));
			Assert.Contains("\"win_battles_cnt\":\"0\",\"loss_battles_cnt\":\"1\"", pvp.Rival.Call("userPvPDetails", "username=rival&eventId=o1601"));
			pvp.Rival.Team("o1601", "o565|2,o2101|2");
			pvp.Restart();
			pvp.Call(pvp.OpenArena(), "SetPanel", "Attack");
			Assert.Equal("o130|1", PvpRun.Team(UnityEngine.Object.FindObjectOfType<AttackBattleItem>()));
		}
	}

	[Fact]
	public void A_lone_players_attack_finds_a_bot_made_for_its_search_fights_it_and_reports_the_battle()
	{
		// The rival stands in the Silver arena only: in Bronze the player is alone.
		using (PvpRun pvp = new PvpRun("o1602"))
		{
			AsyncPVPOpponentSelect opponent = pvp.Search("o545");
			CharacterInfo[] bot = SessionDb.DB.enemies;
			Assert.InRange(bot.Length, 1, 2);
			Assert.All(bot, h => Assert.False(h.IsCustomCharacter));
			Assert.NotEqual("", opponent.opponentName.text);
			ArenaManager arena = pvp.Fight(opponent);
			pvp.Fight(arena);
			pvp.Result();
			bool won = arena.winningTeam == WizardController.Team.Left;
			Assert.Contains("\"win_battles_cnt\":\"" + (won ? 1 : 0) + "\",\"loss_battles_cnt\":\"" + (won ? 0 : 1) + "\"", pvp.Rival.Call("userPvPDetails", "username=" + pvp.Player + "&eventId=o1601"));
			string log = pvp.Rival.Call("getPvPMatchDetails", "username=" + pvp.Player + "&listCondition=1");
			Assert.Contains("\"name\":\"" + opponent.opponentName.text + "\"", log);
			Assert.Contains("\"troop_string\":\"" + Utility.GetTeamProtocol(bot) + "\"", log);
		}
	}

	[Fact]
	public void A_lost_defence_starts_a_revenge_on_that_rival_paid_with_the_arena_entry()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", true);
			pvp.Restart();
			int coins = SessionDb.DB.currency.Get(CurrencyType.Coins);
			pvp.Revenge();
			Assert.Equal(coins - GameDb.DB.GetArenaById("o1601").entryCost, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.Equal(CombatGamePlayType.AsynchronousPVP, GameManager.Instance.CombatType);
			Assert.Equal(new[] { "o565", "o130" }, SessionDb.DB.enemies.Select(e => e.id));
			Assert.Equal((GameManager.Instance.defenceBattleInfo[0].battleId, "o1601"), (UILocalStatus.GetBattleId(), UILocalStatus.GetRevengeId()));
		}
	}

	[Fact]
	public void A_revenge_quit_from_pause_is_reported_as_a_revenge()
	{
		System.Collections.Generic.List<string> logged = new System.Collections.Generic.List<string>();
		Application.LogCallback log = (text, trace, type) => logged.Add(text);
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", true);
			pvp.Restart();
			pvp.Revenge();
			pvp.Run.Cmd("call ArenaManager.PauseGame");
			pvp.Run.Wait(0.1f);
			Application.logMessageReceived += log;
			try { pvp.Run.Cmd("call " + GameRun.PathOf(UnityEngine.Object.FindObjectOfType<PauseScreen>()) + " PauseScreen.QuitAction"); }
			finally { Application.logMessageReceived -= log; }
			Assert.Contains(logged, l => l.StartsWith("Analytics PvP_Battle_Quit") && l.Contains("drivenType=PvPRevange"));
		}
	}

	[Fact]
	public void A_revenge_won_is_tallied_reported_paid_once_and_listed_at_the_next_start_as_a_won_defence_already_claimed()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", true, "o130|1");
			pvp.Restart();
			ArenaInfo info = GameDb.DB.GetArenaById("o1601");
			int paid = SessionDb.DB.currency.Get(CurrencyType.Coins) - info.entryCost + info.revengeRewards.Where(r => r.id == "o1070").Sum(r => r.rewardCount);
			ArenaManager arena = pvp.Revenge();
			pvp.Fight(arena);
			Assert.Equal(WizardController.Team.Left, arena.winningTeam);
			pvp.Call(pvp.Result(), "OnClickBattleVictory");
			PvPBattleOver tally = null;
			pvp.Run.Until(() => (tally = UnityEngine.Object.FindObjectOfType<PvPBattleOver>()) != null && tally.tapButton.interactable);
			Assert.Equal(("0", "+20", "20"), (tally.previousTrophyText.text, tally.addTrophyText.text, tally.totalTrophyText.text));
			pvp.Run.Press(tally.tapButton, "PvPBattleOver.AnimationOver");
			pvp.Run.Until(() => SessionDb.DB.currency.Get(CurrencyType.Coins) == paid);
			pvp.Restart();
			Assert.Contains("\"win_battles_cnt\":\"1\",\"loss_battles_cnt\":\"1\",\"event_score\":\"30\"", pvp.Rival.Call("userPvPDetails", "username=" + pvp.Player + "&eventId=o1601"));
			PVPBattleInfo defence = GameManager.Instance.defenceBattleInfo.Single();
			Assert.Equal((BattleStatus.Win, 30, pvp.Player), (defence.battleWinStatus, defence.trophies, defence.latestPlayer));
			DefenceBattleItem row = pvp.Defences().Single();
			Assert.True(row.claimedObj.activeSelf && !row.winPanel.activeSelf);
			Assert.Equal(paid, SessionDb.DB.currency.Get(CurrencyType.Coins));
		}
	}

	[Fact]
	public void A_revenge_lost_is_reported_for_both_players_and_the_next_revenge_waits_for_the_cooldown()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", true);
			pvp.Restart();
			ArenaManager arena = pvp.Revenge();
			pvp.Fight(arena);
			BattleOver defeat = pvp.Result();
			Assert.Equal(WizardController.Team.Right, arena.winningTeam);
			Assert.Contains("\"win_battles_cnt\":\"0\",\"loss_battles_cnt\":\"2\"", pvp.Rival.Call("userPvPDetails", "username=" + pvp.Player + "&eventId=o1601"));
			Assert.Contains("\"win_battles_cnt\":\"2\",\"loss_battles_cnt\":\"0\"", pvp.Rival.Call("userPvPDetails", "username=rival&eventId=o1601"));
			pvp.Call(defeat, "OnClickBattleDefeat");
			pvp.Run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu && UIManager.Instance.DoorManagerInstance.IsDoorOpened, 30);
			pvp.Run.Wait(1);
			Assert.Equal(pvp.Player, GameManager.Instance.defenceBattleInfo[0].latestPlayer);
			pvp.Call(pvp.OpenArena(), "SetPanel", "Defence");
			pvp.Call(UnityEngine.Object.FindObjectOfType<DefenceBattleItem>(), "RevangeButtonClick");
			Assert.Equal("Revenge Cooldown", PvpRun.Alert.m_TextAlertTitle.text);
			Assert.Null(UnityEngine.Object.FindObjectOfType<CharacterSelectionArena>());
		}
	}

	[Fact]
	public void Saving_a_live_event_squad_uploads_the_team_and_matches_a_rival_of_the_event()
	{
		using (PvpRun pvp = new PvpRun("o1702"))
		{
			CharacterSelectionLiveEventNew squad = pvp.OpenEventSquad("Arena Cup");
			pvp.Pick("o545");
			pvp.Call(squad, "SaveCharacters");
			pvp.Run.Wait(1);
			Assert.Equal("rival", GameManager.Instance.AsyncPVPControllerInstance.opponentUdid);
			Assert.Contains("\"troop_string\":\"o545|1\"", pvp.Rival.Team("o1702", "o565|1"));
		}
	}

	[Fact]
	public void The_leaderboard_lists_the_arenas_players_best_first()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", true);
			AsyncPVPController panel = GameManager.Instance.AsyncPVPControllerInstance;
			// The PvP test panel's inspector values: whose leaderboard, of which arena.
			panel.attackerUdid = pvp.Player;
			panel.eventId = "o1601";
			pvp.Run.Press(panel.transform.Find("getPvPLeaderboard"), "AsyncPVPController.OnLeaderboardAction");
			pvp.Run.Wait(1);
			string[] rows = panel.transform.Find("logsView/Content").GetComponentsInChildren<UnityEngine.UI.Text>().Skip(1).Select(t => t.text).ToArray();
			Assert.Equal(2, rows.Length);
			Assert.StartsWith("udid: rival\nname: RIVAL", rows[0]);
			Assert.EndsWith("WinBattles: 1\nLossBattle: 0\nRank: 1", rows[0]);
			Assert.StartsWith("udid: " + pvp.Player, rows[1]);
			Assert.EndsWith("WinBattles: 0\nLossBattle: 1\nRank: 2", rows[1]);
		}
	}

	[Fact]
	public void Without_the_entry_coins_the_arena_squad_asks_for_coins_instead_of_searching()
	{
		using (PvpRun pvp = new PvpRun(coins: 20))
		{
			pvp.Run.Press(pvp.OpenArena().nextButton, "ArenaLiveEventDetail.OnClickNextAction");
			pvp.Run.Wait(1);
			pvp.Pick("o545");
			pvp.Run.Press(UnityEngine.Object.FindObjectOfType<CharacterselectionArenaLiveEvent>().BattleButton, "CharacterselectionArenaLiveEvent.ContinueButtonClick");
			pvp.Run.Wait(2);
			Assert.Equal("You need more coins.", PvpRun.Alert.m_TextMessage.text);
			Assert.Null(GameObject.Find("PVPSearching(Clone)"));
			Assert.Equal(20, SessionDb.DB.currency.Get(CurrencyType.Coins));
		}
	}

	[Fact]
	public void A_won_defence_left_past_its_claim_day_expires_unclaimed()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Server.Shift(-90000);
			pvp.Rival.Attack(pvp.Player, "o1601", false);
			pvp.Server.Shift(90000);
			pvp.Restart();
			pvp.Call(pvp.OpenArena(), "SetPanel", "Defence");
			DefenceBattleItem row = UnityEngine.Object.FindObjectOfType<DefenceBattleItem>();
			Assert.True(row.Expired.activeSelf && !row.winPanel.activeSelf);
			Assert.Equal(2, SessionDb.DB.GetPVPDefenceStatusForBattleId(GameManager.Instance.defenceBattleInfo[0].battleId).status);
		}
	}

	[Fact]
	public void With_no_server_answer_saving_a_squad_shows_the_no_internet_alert()
	{
		using (PvpRun pvp = new PvpRun("o1702"))
		{
			CharacterSelectionLiveEventNew squad = pvp.OpenEventSquad("Arena Cup");
			pvp.Pick("o545");
			pvp.Server.Dispose();
			pvp.Call(squad, "SaveCharacters");
			pvp.Run.Wait(2);
			Assert.Equal("No Internet", PvpRun.Alert.m_TextAlertTitle.text);
			Assert.Null(GameManager.Instance.AsyncPVPControllerInstance.opponentUdid);
		}
	}

	[Fact]
	public void An_arena_tiles_next_window_turns_from_its_start_countdown_to_its_end_countdown_and_opens()
	{
		// The Bronze window the player's tap scheduled two days ago, which ended a day ago less a minute (the device's
		// calendar moved on, as a long play reaches it); the event repeats 24 hours after each end.
		DateTime end = DateTime.Now.AddDays(-1).AddSeconds(60);
		Func<DateTime, string> date = d => string.Join(",", d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
		using (PvpRun pvp = new PvpRun(setup: db =>
		{
			db.UnlockArenaById("o1601");
			db.GetArenaById("o1601").nextStartDate = date(end.AddDays(-1));
			db.GetArenaById("o1601").nextEndDate = date(end);
		}))
		{
			pvp.Call(UnityEngine.Object.FindObjectOfType<MainScreenScroll>(), "OnClickLiveEvent");
			pvp.Run.Wait(0.5f);
			ArenaItemLiveEvent bronze = UnityEngine.Object.FindObjectOfType<ArenaItemLiveEvent>();
			Assert.StartsWith("Starts in", bronze.timerText.text);
			Assert.False(bronze.toggleInteractable.interactable);
			pvp.Run.Wait(70);
			Assert.StartsWith("Ends in: 23h", bronze.timerText.text);
			Assert.True(bronze.toggleInteractable.interactable);
		}
	}

	[Theory]
	[InlineData(4, false)]
	[InlineData(5, true)]
	public void A_trophy_arena_opens_once_the_player_has_its_trophies(int defencesWon, bool open)
	{
		using (PvpRun pvp = new PvpRun())
		{
			for (int i = 0; i < defencesWon; i++) pvp.Rival.Attack(pvp.Player, "o1601", false);
			pvp.Restart();
			pvp.Call(UnityEngine.Object.FindObjectOfType<MainScreenScroll>(), "OnClickLiveEvent");
			pvp.Run.Wait(0.5f);
			ArenaItem silver = UnityEngine.Object.FindObjectOfType<ArenaItem>();
			// A locked arena's tile takes no tap.
			Assert.Equal(open, pvp.Run.Cmd("tap " + GameRun.PathOf(silver.episodeMain)).StartsWith("tapped"));
			pvp.Run.Wait(1);
			Assert.Equal(!open, silver.Locked.activeSelf);
			Assert.Equal(open, UnityEngine.Object.FindObjectOfType<ArenaTrophiesDetail>() != null);
		}
	}

	[Theory]
	[InlineData("victory", 4, 110, true)]
	[InlineData("defeat", 4, 70, false)]
	[InlineData("defeat", 0, 0, false)]
	public void The_trophy_tally_after_a_PvP_battle_moves_the_trophies_and_opens_the_next_arena_at_its_trophies(string result, int defencesWon, int trophies, bool silverOpen)
	{
		using (PvpRun pvp = new PvpRun())
		{
			for (int i = 0; i < defencesWon; i++) pvp.Rival.Attack(pvp.Player, "o1601", false);
			pvp.Restart();
			// The tally as the end of a PvP battle in the Bronze arena opens it.
			RewardsHandler.Instance.episodeCode = "o1601";
			PvPBattleOver tally = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/StoryModes/PvPBattleVictory"))).GetComponent<PvPBattleOver>();
			tally.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			bool closed = false;
			tally.SetData(result, () => closed = true);
			pvp.Run.Until(() => tally.tapButton.interactable);
			Assert.Equal(trophies, GameManager.Instance.pvpUserDetails.eventScore);
			Assert.Equal(silverOpen, SessionDb.DB.GetArenaById("o1602")?.isUnlocked == true);
			pvp.Run.Press(tally.tapButton, "PvPBattleOver.AnimationOver");
			Assert.True(closed);
		}
	}

	[Fact]
	public void The_level_up_after_a_live_event_stage_goes_back_to_the_events_card()
	{
		// A player an XP short of the next level, with heroes trained for the stage, as a long play reaches them.
		using (PvpRun pvp = new PvpRun(setup: db => { db.GetCharacterById("o545").Level = db.GetCharacterById("o2101").Level = 4; CharacterInfo player = db.GetCharacterById("o615"); player.Level = 4; player.xp = Utility.GetCharacterLevelXp(5) - 1; }))
		{
			pvp.SaveSquad("Trials", "o545", "o2101");
			pvp.Run.Press(pvp.PlayStage("o545", "o2101"), "BattleOver.OnClickBattleVictory");
			BattleRewardDice chest = null;
			pvp.Run.Until(() => (chest = UnityEngine.Object.FindObjectOfType<BattleRewardDice>()) != null);
			pvp.Run.Press(chest, "BattleRewardDice.TapAction");
			CCLevelUp levelUp = null;
			pvp.Run.Until(() => (levelUp = UnityEngine.Object.FindObjectOfType<CCLevelUp>()) != null);
			pvp.Run.Press(levelUp, "CCLevelUp.TapAction");
			pvp.Run.UntilMainMenu();
			pvp.Run.Wait(3);
			Assert.Equal("LiveEvents/NewLiveEvent/LiveEventsPanelNew", UIManager.Instance.NavigationControllerInstance.GetCurrentScreenName());
		}
	}

	[Fact]
	public void A_live_events_stages_are_paid_won_with_the_squad_saved_for_it_and_its_reward_claimed_once_all_are_won()
	{
		using (PvpRun pvp = new PvpRun(setup: db => db.GetCharacterById("o545").Level = db.GetCharacterById("o2101").Level = 4))
		{
			pvp.SaveSquad("Trials", "o545", "o2101");
			foreach (string stage in new[] { "o2021", "o2022" })
			{
				int lives = SessionDb.DB.currency.Get(CurrencyType.Lives);
				Assert.Equal(BattleOver.BattleOverType.BattleVictory, pvp.PlayStage("o545", "o2101").type);
				Assert.Equal(lives - GameDb.DB.GetCombatById(stage).cost, SessionDb.DB.currency.Get(CurrencyType.Lives));
				Assert.Equal((CombatGamePlayType.LiveEventCombat, "o1701", stage), (GameManager.Instance.CombatType, RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode));
				Assert.True(Utility.IsliveEventBattleCompleted("o1701", stage));
				pvp.Restart();
				LiveEventItemNew card = pvp.OpenLiveEvent("Trials");
				Assert.Equal(stage == "o2022", card.claimObject.activeSelf);
			}
			int gems = SessionDb.DB.currency.Get(CurrencyType.Gems);
			pvp.Run.Press(pvp.OpenLiveEvent("Trials").claimObject.transform, "LiveEventItemNew.ClaimReward");
			pvp.Run.Wait(2);
			Assert.Equal(gems + 10, SessionDb.DB.currency.Get(CurrencyType.Gems));
			Assert.True(Utility.IsLiveEventRewardCollected("o1701"));
		}
	}

	[Fact]
	public void An_empty_live_event_squad_saves_no_team_and_an_empty_stage_squad_starts_no_battle_and_takes_no_life()
	{
		using (PvpRun pvp = new PvpRun())
		{
			CharacterSelectionLiveEventNew squad = pvp.OpenEventSquad("Trials");
			Assert.StartsWith("ignored", pvp.Run.Cmd("call " + GameRun.PathOf(squad.BattleButton) + " CharacterSelectionLiveEventNew.OnNextButtonclick"));
			pvp.SaveSquad(squad, "o545", "o2101");
			int lives = SessionDb.DB.currency.Get(CurrencyType.Lives);
			Button battle = pvp.OpenStageSquad().BattleButton;
			Assert.StartsWith("ignored", pvp.Run.Cmd("call " + GameRun.PathOf(battle) + " LiveCharacterSelectionNewV2.BattleButtonClick False"));
			pvp.Run.Wait(2);
			Assert.Null(UnityEngine.Object.FindObjectOfType<ArenaManager>());
			Assert.Equal(lives, SessionDb.DB.currency.Get(CurrencyType.Lives));
		}
	}
}
