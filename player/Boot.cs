// The start of the stand-in player: what Unity's player does from the content that is not here (the scenes, the
// prefabs, the build settings), and no more. Main and the tests start the game through Boot.Start.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public sealed class Boot : IDisposable
	{
		GameServer.StandInServer server;
		bool setServerUrl;

		/// <summary>Starts the stand-in server (unless GAME_SERVER_URL is set), registers the tables and loads the
		/// first scene. dataDir, when given, becomes GAME_DATA_DIR (the player's saved data); server, when given, is
		/// the one a previous start left running (Stop), with the users it keeps.</summary>
		public static Boot Start(string dataDir = null, GameServer.StandInServer server = null)
		{
			Boot boot = new Boot();
			if (dataDir != null) Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
			if (server != null || string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			{
				boot.server = server ?? new GameServer.StandInServer(Path.Combine(Resources.Folder, "LocalGameInfo", "GameInfo.json"));
				boot.server.Start();
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", boot.server.Url);
				boot.setServerUrl = true;
			}
			FrameLoop.Reset();
			// A new start of the player is a new process: the game's plain singletons begin empty.
			typeof(SKAnalytics).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			TutorialController.Instance = null;
			PlayerPrefs.Reload();
			SceneTable.Register();
			PrefabTable.Register();
			SceneManager.LoadNow(0);
			return boot;
		}

		public GameServer.StandInServer Server { get { return server; } }

		/// <summary>Ends this start of the player and hands back its server, still running, for a next start.</summary>
		public GameServer.StandInServer Stop()
		{
			FrameLoop.Reset();
			GameServer.StandInServer s = server;
			server = null;
			return s;
		}

		public void Dispose()
		{
			FrameLoop.Reset();
			if (setServerUrl) Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			server?.Dispose();
		}
	}
}
