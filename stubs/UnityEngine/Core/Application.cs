// Stand-in for Unity's Application, Debug, SystemInfo, Screen and Handheld, for a headless standalone player.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Russian = 30, Spanish = 34, Turkish = 37, Unknown = 42 }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class Application
	{
		/// <summary>The folder of PlayerPrefs and persistentDataPath: GAME_DATA_DIR, else a folder under the temp folder.</summary>
		public static string DataDir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "game-data") : dir;
			}
		}
		public static string persistentDataPath { get { string p = Path.Combine(DataDir, "persistent"); Directory.CreateDirectory(p); return p; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.Combine(DataDir, "cache"); } }
		/// <summary>
		/// Always LinuxPlayer in this stub, whatever the host, unlike Unity, which reports the
		/// platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get { return true; } }
		/// <summary>
		/// Settable in this stub; in Unity, version, identifier, productName, companyName and
		/// systemLanguage are read-only and come from the build or the device.
		/// </summary>
		public static string version { get; set; } = "1.3.3";
		public static string unityVersion { get { return "stand-in"; } }
		public static string identifier { get; set; } = "com.example.game";
		[Obsolete] public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Example";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>
		/// Starts at 30 in this stub, unlike Unity, whose default of -1 leaves the rate to the
		/// platform.
		/// </summary>
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		/// <summary>The device is offline (the player's `network off`): nothing is reachable and web requests fail.</summary>
		public static bool NetworkOff { get; set; }
		/// <summary>Reachable when a game server is set (GAME_SERVER_URL), as the player reaches the stand-in server, and the device is online.</summary>
		public static NetworkReachability internetReachability
		{
			get { return NetworkOff || string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}
		/// <summary>What the game opened with OpenURL, for the start and the tests to read.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
		public static bool QuitRequested { get; internal set; }
		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			FrameLoop.Broadcast("OnApplicationQuit");
		}
		/// <summary>
		/// The exit code is ignored in this stub, and the process keeps running after
		/// OnApplicationQuit, unlike a Unity desktop player, which exits with that code.
		/// </summary>
		public static void Quit(int exitCode) { Quit(); }
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// Listeners always get an empty stack trace in this stub, where Unity passes the trace of
		/// the logging call.
		/// </summary>
		internal static void RaiseLog(string message, LogType type) { logMessageReceived?.Invoke(message, "", type); }

		[Obsolete] public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
		[Obsolete] public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
		[Obsolete] public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
		[Obsolete] public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		[Obsolete] public static AsyncOperation LoadLevelAsync(int index) { return SceneManagement.SceneManager.LoadSceneAsync(index); }
		[Obsolete] public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void Break() { }

		/// <summary>When false, plain logs are not written to the console (errors always are).</summary>
		public static bool Verbose { get; set; } = Environment.GetEnvironmentVariable("GAME_QUIET") == null;

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
			{
				FrameLoop.Errors.Add(text);
				Console.Error.WriteLine("[" + type + "] " + text);
			}
			else if (Verbose) Console.WriteLine(type == LogType.Warning ? "[Warning] " + text : text);
			Application.RaiseLog(text, type);
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
		public static string deviceModel { get { return "Stand-in Player"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string graphicsDeviceName { get { return "none"; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Settable in this stub; Unity's Screen.width and height are read-only and follow the real
		/// window.
		/// </summary>
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get { return 160f; } }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool fullScreen { get; set; } = true;
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
		/// <summary>
		/// The full argument is ignored in this stub and fullScreen keeps its value, unlike Unity,
		/// which switches the window to or from full screen.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
	}
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public static class Handheld
	{
		public static int VibrateCount { get; private set; }
		public static void Vibrate() { VibrateCount++; }
		/// <summary>The movies played, for tests to read; a movie here ends at once.</summary>
		public static readonly List<string> PlayedMovies = new List<string>();
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { PlayedMovies.Add(path); return true; }
	}
}
