using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The stand-in server as a program of its own (GAME_SERVER_URL at it; each start of the player a new GameRun on its
/// data folder, as a new process), the one time line of the server's clock and the players' waits, and the device
/// offline. Two players on one server: PvpTests (player B's attacks on player A in A's defence log at A's next start).
/// </summary>
public class ServerTests
{
	/// <summary>A server started on its own, as `dotnet run --project stubs/GameServer` does, that the players reach.</summary>
	sealed class ServerProgram : IDisposable
	{
		public readonly GameServer.StandInServer Server = new GameServer.StandInServer(Path.Combine(Resources.Folder, "LocalGameInfo", "GameInfo.json"));

		public ServerProgram()
		{
			Server.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Server.Dispose();
		}
	}

	static T Find<T>(GameRun run) where T : UnityEngine.Object
	{
		run.Until(() => UnityEngine.Object.FindObjectOfType<T>() != null);
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	static AlertView Alert { get { return GameManager.Instance.alertController.CurrentAlert?.GetComponent<AlertView>(); } }

	[Fact]
	public void A_player_who_quits_and_starts_again_on_the_same_server_is_the_same_player()
	{
		using (new ServerProgram())
		using (GameRun run = new GameRun())
		{
			run.Cmd("wait 10");
			for (int box = 0; box < 2; box++)
			{
				run.Cmd("call TutorialDialogueView.ButtonAction");
				run.Cmd("wait 2");
			}
			run.Cmd("call HeroSelectionController.OnClickOk");
			run.Cmd("wait 2");
			string udid = SessionDb.DB.userInfo.udid, leader = SessionDb.DB.profilePic;
			int group = SessionDb.DB.GetTutorialSession().groupCompleted;
			// What the first battle gives, as a set-up: coins and its stars.
			SessionDb.DB.currency.Add(CurrencyType.Coins, 120);
			SessionDb.DB.GetAllEpisodes()[0].battles[0].stars = 3;
			run.Restart();
			run.Cmd("wait 10");
			Assert.Equal(udid, SessionDb.DB.userInfo.udid);
			Assert.Equal((leader, group), (SessionDb.DB.profilePic, SessionDb.DB.GetTutorialSession().groupCompleted));
			Assert.Null(UnityEngine.Object.FindObjectOfType<HeroSelectionController>());
			Assert.Equal(120, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.Equal(3, SessionDb.DB.GetAllEpisodes()[0].battles[0].stars);
		}
	}

	/// <summary>A day waited with the app in the background passes for the server too: back in the game its clock has
	/// moved the day, and the next launch offers the next day's reward.</summary>
	[Fact]
	public void A_day_waited_passes_the_daily_reward_on_the_next_launch()
	{
		using (GameRun run = HomeTests.Returning(db =>
		{
			db.GetCharacterById("o615").Level = GameDb.DB.masterValues.dailyRewardUnlockLevel;
			db.GetTutorialSession().isDailyRewardsTutorialCompleted = true;
		}))
		{
			DailyRewards panel = Find<DailyRewards>(run);
			run.Cmd("call " + GameRun.PathOf(panel) + " DailyRewards.ClaimButtonAction");
			run.Cmd("wait 3");
			run.Cmd("call " + GameRun.PathOf(panel) + " DailyRewards.CloseButtonAction");
			run.Cmd("wait 1");
			Assert.Equal(DailyRewardItem.DailyRewardStatus.Claimed, DailyRewardCalculation.GetTodayStatus());
			int before = ServerTimer.Instance.ServerTimeStamp;
			run.Cmd("pause");
			run.Cmd("wait 86400");
			run.Cmd("resume");
			run.Cmd("wait 1");
			Assert.InRange(ServerTimer.Instance.ServerTimeStamp - before, 86400, 86400 + 10);
			run.Restart();
			run.Cmd("wait 10");
			Find<DailyRewards>(run);
			Assert.Equal(2, SessionDb.DB.GetDailyRewardInfo().today);
			Assert.Equal(DailyRewardItem.DailyRewardStatus.ReadyToClaim, DailyRewardCalculation.GetTodayStatus());
		}
	}

	/// <summary>A player with a saved game who starts with the device offline is stopped at the boot's bundle check by the
	/// game's network alert; back online, its button goes on to the main menu.</summary>
	[Fact]
	public void Started_offline_the_game_shows_its_network_alert_and_goes_on_once_online()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			run.Restart();
			run.Cmd("network off");
			run.Cmd("wait 10");
			Assert.False(run.InMainMenu);
			Assert.Equal("The network is not available.", Alert.m_TextNormalMessage.text);
			run.Cmd("network on");
			run.Cmd("call " + GameRun.PathOf(Alert) + " AlertView.OnRightButtonClick");
			run.Cmd("wait 10");
			Assert.True(run.InMainMenu);
		}
	}
}
