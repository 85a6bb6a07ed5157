using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The game started the way the player starts it (Player.Boot), with a data folder of its own, driven by the frame loop.
/// </summary>
public sealed class GameRun : IDisposable
{
	public readonly string DataDir;
	/// <summary>The stand-in server: it keeps its state across restarts of the game.</summary>
	public readonly GameServer.StandInServer Server;
	public Player.Boot Boot { get; private set; }

	/// <param name="gameInfoPath">The game info the server hands out instead of the shipped one.</param>
	public GameRun(string dataDir = null, string gameInfoPath = null)
	{
		DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		Debug.Verbose = Environment.GetEnvironmentVariable("GAME_TEST_VERBOSE") != null;
		Server = new GameServer.StandInServer(gameInfoPath);
		Server.Start();
		Boot = Player.Boot.Start(DataDir, Server);
	}

	/// <summary>Starts the game and runs it until the main menu has loaded and its doors are open.</summary>
	public static GameRun ToMainMenu(string dataDir = null)
	{
		GameRun run = new GameRun(dataDir);
		run.UntilMainMenu();
		return run;
	}

	/// <summary>The main menu has loaded and its doors are open.</summary>
	public bool InMainMenu
	{
		get
		{
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu
				&& UIManager.Instance != null && UIManager.Instance.DoorManagerInstance != null && UIManager.Instance.DoorManagerInstance.IsDoorOpened;
		}
	}

	public void UntilMainMenu() { Until(() => InMainMenu, 30f); }

	/// <summary>The device's connection: off, the game reaches no server; on, the stand-in server again.</summary>
	public bool Online
	{
		set { Environment.SetEnvironmentVariable("GAME_SERVER_URL", value ? Server.Url : null); }
	}

	/// <summary>Runs frames until the condition holds; fails the test when the game seconds run out.</summary>
	public void Until(Func<bool> condition, float seconds = 20f)
	{
		Assert.True(FrameLoop.RunUntil(condition, seconds), "the game did not get there in " + seconds + " s; errors: " + string.Join(" | ", FrameLoop.Errors));
	}

	public void Wait(float seconds) { FrameLoop.RunSeconds(seconds); }

	/// <summary>Ends this run of the game: quits (unless the system ends it in the background without telling it),
	/// then drops the world and starts again on the same data folder and game info.</summary>
	public void Restart(bool quit = true)
	{
		if (quit) Application.Quit();
		Boot.Dispose();
		Boot = Player.Boot.Start(DataDir, Server);
	}

	public void Dispose()
	{
		Boot.Dispose();
		Server.Dispose();
	}
}
