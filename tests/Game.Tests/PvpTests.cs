using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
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
	public PvpRun(string arena = "o1601", int coins = 500)
	{
		Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
		Run = HomeTests.Returning(db =>
		{
			db.GetCharacterById("o615").Level = GameDb.DB.masterValues.pvpUnlockLevel;
			db.currency.Add(CurrencyType.Coins, coins);
		});
		Rival = new Rival(Server.Url, "rival");
		Rival.Team(arena, "o1276|3,o1277|2");
	}

	public string Player { get { return SKApiHandler.Instance.Username; } }

	/// <summary>Quits the game; the rival may play before the player comes back.</summary>
	public void Quit()
	{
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

	/// <summary>Opens the arena list from the home page, and the first arena's detail with its tap to start.</summary>
	public ArenaLiveEventDetail OpenArena()
	{
		UnityEngine.Object.FindObjectOfType<MainScreenScroll>().OnClickLiveEvent();
		Run.Wait(0.5f);
		UnityEngine.Object.FindObjectOfType<ArenaItemLiveEvent>().SetUI(true);
		Run.Wait(1);
		return UnityEngine.Object.FindObjectOfType<ArenaLiveEventDetail>();
	}

	/// <summary>The shown alert's view, or null.</summary>
	public static AlertView Alert { get { return GameManager.Instance.alertController.CurrentAlert?.GetComponent<AlertView>(); } }

	/// <summary>Taps the squad screen's hero card of that character, as the player does to put it in the squad.</summary>
	public static void Pick(string code)
	{
		CSCharacterCell cell = UnityEngine.Object.FindObjectsOfType<CSCharacterCell>().FirstOrDefault(c => c.CharacterCode == code && !c.HeroSquadCell);
		if (cell != null) cell.OnCharacterCellClick();
		else UnityEngine.Object.FindObjectsOfType<LiveEventCSCharacterCell>().First(c => c.CharacterCode == code && !c.HeroSquadCell).OnCharacterCellClick();
	}

	/// <summary>Touches the screen where the fighter is seen, for a frame.</summary>
	public static void Tap(WizardController target)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position + Vector3.up);
		Input.SetMouseButton(0, true);
		FrameLoop.Step();
		Input.SetMouseButton(0, false);
		FrameLoop.Step();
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

	/// <summary>Reports the rival's attack on the player in the arena with the arena's trophies, as the battle's end does.</summary>
	public void Attack(string player, string arena, bool rivalWon)
	{
		ArenaInfo info = GameDb.DB.GetArenaById(arena);
		Call("updatePvPMatchStatusNew", "username=" + Name + "&opponentUsername=" + player + "&eventId=" + arena + "&arenaId=" + arena
			+ "&userScore=" + (rivalWon ? info.attackWinTrophies : info.attackLostTrophies) + "&opponentScore=" + (rivalWon ? info.defenceLostTrophies : info.defenceWinTrophies)
			+ "&status=" + (rivalWon ? 1 : 2) + "&latestPlayer=" + Name + "&battleInfo=" + Uri.EscapeDataString("{\"aT\":\"o1276|3,o1277|2\",\"oT\":\"o545|1\"}"));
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
	public void The_defence_log_pops_up_at_start_with_the_battles_since_the_last_quit()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", false);
			pvp.Quit();
			pvp.Server.Shift(60);
			pvp.Rival.Attack(pvp.Player, "o1601", true);
			pvp.Start();
			DefenceBattleItem[] rows = UnityEngine.Object.FindObjectsOfType<DefenceBattleItem>();
			Assert.Single(rows);
			Assert.Equal("RIVAL", rows[0].opponentText.text);
			Assert.True(rows[0].lostPanel.activeSelf);
		}
	}

	[Fact]
	public void A_won_defence_is_claimed_once_for_the_arenas_revenge_rewards()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", false);
			pvp.Restart();
			pvp.OpenArena().SetPanel("Defence");
			DefenceBattleItem row = UnityEngine.Object.FindObjectOfType<DefenceBattleItem>();
			Assert.True(row.winPanel.activeSelf);
			int coins = SessionDb.DB.currency.Get(CurrencyType.Coins);
			row.OnClickClaim();
			pvp.Run.Wait(1);
			Assert.Equal(coins + 50, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.True(row.claimedObj.activeSelf && !row.winPanel.activeSelf);
			pvp.Restart();
			pvp.OpenArena().SetPanel("Defence");
			row = UnityEngine.Object.FindObjectOfType<DefenceBattleItem>();
			Assert.True(row.claimedObj.activeSelf && !row.winPanel.activeSelf);
		}
	}

	[Fact]
	public void A_lost_defence_starts_a_revenge_on_that_rival_paid_with_the_arena_entry()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", true);
			pvp.Restart();
			pvp.OpenArena().SetPanel("Defence");
			PVPBattleInfo battle = GameManager.Instance.defenceBattleInfo[0];
			UnityEngine.Object.FindObjectOfType<DefenceBattleItem>().RevangeButtonClick();
			pvp.Run.Wait(1);
			PvpRun.Pick("o545");
			UnityEngine.Object.FindObjectOfType<CharacterSelectionArena>().ContinueButtonClick();
			pvp.Run.Wait(1);
			AsyncPVPOpponentSelect opponent = UnityEngine.Object.FindObjectOfType<AsyncPVPOpponentSelect>();
			Assert.Equal("RIVAL", opponent.opponentName.text);
			int coins = SessionDb.DB.currency.Get(CurrencyType.Coins);
			opponent.OnClickFight();
			pvp.Run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.Combat);
			Assert.Equal(coins - GameDb.DB.GetArenaById("o1601").entryCost, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.Equal(CombatGamePlayType.AsynchronousPVP, GameManager.Instance.CombatType);
			Assert.Equal(new[] { "o1276", "o1277" }, SessionDb.DB.enemies.Select(e => e.id));
			Assert.Equal((battle.battleId, "o1601"), (UILocalStatus.GetBattleId(), UILocalStatus.GetRevengeId()));
		}
	}

	[Fact]
	public void Saving_a_live_event_squad_uploads_the_team_and_matches_a_rival_of_the_event()
	{
		using (PvpRun pvp = new PvpRun("o1702"))
		{
			pvp.Restart();
			Player.Program.Call("MainScreen_LiveEventItem.TestArenaTap", new string[0]);
			pvp.Run.Wait(1);
			UnityEngine.Object.FindObjectsOfType<LiveEventItemNew>().First(c => c.Title.text == "Arena Cup").OnCLickNext();
			pvp.Run.Wait(1);
			PvpRun.Pick("o545");
			UnityEngine.Object.FindObjectOfType<CharacterSelectionLiveEventNew>().SaveCharacters();
			pvp.Run.Wait(1);
			Assert.Equal("rival", GameManager.Instance.AsyncPVPControllerInstance.opponentUdid);
			Assert.Contains("\"troop_string\":\"o545|1\"", pvp.Rival.Team("o1702", "o1276|3"));
		}
	}

	[Fact]
	public void The_leaderboard_lists_the_arenas_players_best_first()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Rival.Attack(pvp.Player, "o1601", true);
			AsyncPVPController panel = GameManager.Instance.AsyncPVPControllerInstance;
			panel.attackerUdid = pvp.Player;
			panel.eventId = "o1601";
			panel.OnLeaderboardAction();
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
			pvp.OpenArena().OnClickNextAction();
			pvp.Run.Wait(1);
			PvpRun.Pick("o545");
			UnityEngine.Object.FindObjectOfType<CharacterselectionArenaLiveEvent>().ContinueButtonClick();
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
			pvp.OpenArena().SetPanel("Defence");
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
			Player.Program.Call("MainScreen_LiveEventItem.TestArenaTap", new string[0]);
			pvp.Run.Wait(1);
			UnityEngine.Object.FindObjectsOfType<LiveEventItemNew>().First(c => c.Title.text == "Arena Cup").OnCLickNext();
			pvp.Run.Wait(1);
			PvpRun.Pick("o545");
			pvp.Server.Dispose();
			UnityEngine.Object.FindObjectOfType<CharacterSelectionLiveEventNew>().SaveCharacters();
			pvp.Run.Wait(2);
			Assert.Equal("No Internet", PvpRun.Alert.m_TextAlertTitle.text);
			Assert.Null(GameManager.Instance.AsyncPVPControllerInstance.opponentUdid);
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
			UnityEngine.Object.FindObjectOfType<MainScreenScroll>().OnClickLiveEvent();
			pvp.Run.Wait(0.5f);
			ArenaItem silver = UnityEngine.Object.FindObjectOfType<ArenaItem>();
			silver.episodeMain.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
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
			RewardsHandler.Instance.episodeCode = "o1601";
			PvPBattleOver tally = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/StoryModes/PvPBattleVictory"))).GetComponent<PvPBattleOver>();
			tally.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			bool closed = false;
			tally.SetData(result, () => closed = true);
			pvp.Run.Until(() => tally.tapButton.interactable);
			Assert.Equal(trophies, GameManager.Instance.pvpUserDetails.eventScore);
			Assert.Equal(silverOpen, SessionDb.DB.GetArenaById("o1602")?.isUnlocked == true);
			tally.AnimationOver();
			Assert.True(closed);
		}
	}
}
