// The start of the stand-in player: what Unity's player does from the content that is not here (the scenes, the
// prefabs, the build settings), and no more. Main and the tests start the game through Boot.Start.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public sealed class Boot : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		static Boot current;
		GameServer.StandInServer server;
		string serverUrl;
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
			boot.serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			current = boot;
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

		/// <summary>Runs a wait's frames and keeps the world's clock, the server's, on the game's: the game's clock is the
		/// server's time at login plus the frames' seconds, and frames run faster than real time, so as they run the
		/// server's clock moves by their seconds beyond the real time they took (a server of another process over its
		/// clock route, each quarter second of the game). A wait of that many seconds that runs no frames (the app in the
		/// background) moves it by all of them.</summary>
		public static void Pass(Action frames, double seconds = 0)
		{
			Stopwatch real = Stopwatch.StartNew();
			int from = Time.frameCount;
			double moved = 0;
			double Owed(double least) { return Math.Max(least, (Time.frameCount - from) * (double)FrameLoop.FrameTime) - real.Elapsed.TotalSeconds - moved; }
			Action catchUp = () => { if (current?.server != null || Owed(0) >= 0.25) moved += Move(Owed(0)); };
			FrameLoop.OnFrame += catchUp;
			try { frames(); }
			finally { FrameLoop.OnFrame -= catchUp; }
			Move(Owed(seconds));
		}

		/// <summary>Moves the server's clock; with no server answering there is no clock to move.</summary>
		static double Move(double seconds)
		{
			if (current?.server != null) current.server.Shift(seconds);
			else if (!string.IsNullOrEmpty(current?.serverUrl))
				try { http.GetAsync(current.serverUrl + "/clock/shift?seconds=" + seconds.ToString("R", CultureInfo.InvariantCulture)).Result.Dispose(); }
				catch (AggregateException) { }
			return seconds;
		}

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
			if (current == this) current = null;
		}
	}
}
