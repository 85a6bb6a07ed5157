// Stand-in for Unity's Time: a clock that the frame loop advances by a fixed step. The clock is kept in doubles, as
// Unity keeps it, so a time due some seconds ahead comes after the same frames at any time of a run.
namespace UnityEngine
{
	public static class Time
	{
		public static double timeAsDouble { get; private set; }
		public static double unscaledTimeAsDouble { get; private set; }
		public static float time { get { return (float)timeAsDouble; } }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get { return (float)unscaledTimeAsDouble; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static double realtimeSinceStartupAsDouble { get { return unscaledTimeAsDouble; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return (float)fixedTimeAsDouble; } }
		public static double fixedTimeAsDouble { get; internal set; }
		public static float maximumDeltaTime { get; set; } = 0.333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		static float levelLoadTime;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTimeAsDouble += step;
			deltaTime = step * timeScale;
			timeAsDouble += deltaTime;
		}
		internal static void LevelLoaded() { levelLoadTime = time; }
		internal static void Reset()
		{
			timeAsDouble = unscaledTimeAsDouble = fixedTimeAsDouble = 0;
			deltaTime = unscaledDeltaTime = levelLoadTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
