// The start of the stand-in player: what Unity's player does from the content that is not here (the scenes, the
// prefabs, the build settings), and no more. Main and the tests start the game through Boot.Start.
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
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
		/// the one to use: one a previous start left running (Stop), with the users it keeps, or one a test made.</summary>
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
			ResetStatics();
			PlayerPrefs.Reload();
			SceneTable.Register();
			PrefabTable.Register();
			SceneManager.LoadNow(0);
			return boot;
		}

		/// <summary>A new start of the player is a new process: the game's static fields (singletons, caches) take
		/// their initial values again (defaults, then the type's static initializer run anew).</summary>
		static void ResetStatics()
		{
			const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (Type type in typeof(GameManager).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters) continue;
				foreach (FieldInfo field in type.GetFields(all))
					if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				if (type.TypeInitializer == null) continue;
				// Reflection runs a type initializer only once; a call from emitted code runs it again.
				DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
				ILGenerator il = rerun.GetILGenerator();
				il.Emit(OpCodes.Call, type.TypeInitializer);
				il.Emit(OpCodes.Ret);
				rerun.Invoke(null, null);
			}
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
