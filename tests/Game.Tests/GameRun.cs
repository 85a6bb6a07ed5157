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
	public Player.Boot Boot { get; private set; }

	/// <summary>Each start draws the same random numbers, so the tests repeat.</summary>
	static GameRun() { Environment.SetEnvironmentVariable("GAME_RANDOM_SEED", "12345"); }

	/// <param name="gameInfoPath">The game info the server hands out instead of the shipped one.</param>
	public GameRun(string dataDir = null, string gameInfoPath = null)
	{
		DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		Debug.Verbose = false;
		Boot = Player.Boot.Start(DataDir, gameInfoPath == null ? null : new GameServer.StandInServer(gameInfoPath));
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

	/// <summary>The device's connection (the player's network command): off, the game reaches no server; on, the server again.</summary>
	public bool Online
	{
		set { Cmd(value ? "network on" : "network off"); }
	}

	/// <summary>Runs frames until the condition holds; fails the test when the game seconds run out. The server's clock
	/// passes the frames' seconds, as with the player's wait.</summary>
	public void Until(Func<bool> condition, float seconds = 20f)
	{
		bool held = false;
		Player.Boot.Pass(() => held = FrameLoop.RunUntil(condition, seconds));
		Assert.True(held, "the game did not get there in " + seconds + " s; errors: " + string.Join(" | ", FrameLoop.Errors));
	}

	public void Wait(float seconds) { Player.Boot.Pass(() => FrameLoop.RunSeconds(seconds)); }

	/// <summary>Runs one of the player's commands (tap, drag, set, call, pause, ...) and returns what it prints.</summary>
	public string Cmd(string line) { return Player.Program.Run(line); }

	/// <summary>The player's press on the object of a button wired in the editor to that public method ("Type.Method") of
	/// the component on the object or up its parents; fails the test when the player ignores it.</summary>
	public void Press(Component on, string method, params string[] args)
	{
		string said = Cmd("call " + PathOf(on) + " " + method + (args.Length == 0 ? "" : " " + string.Join(" ", args)));
		Assert.True(said.StartsWith("called"), said);
	}

	/// <summary>The object's path as the player's show prints it, for a command.</summary>
	public static string PathOf(Component c) { return Player.Program.PathOf(c.transform); }

	/// <summary>Ends this run of the game and starts the next: quits (unless the system ends it in the background
	/// without telling it), then drops the world; the data folder and the server (with its users) stay.</summary>
	public void Restart(bool quit = true)
	{
		if (quit) Application.Quit();
		Boot = Player.Boot.Start(DataDir, Boot.Stop());
	}

	public void Dispose()
	{
		Boot.Dispose();
	}
}
