// Stand-in for Unity's Time: a clock that the frame loop advances by a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return time; } }
		public static float maximumDeltaTime { get; set; } = 0.333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		static float levelLoadTime;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}
		internal static void LevelLoaded() { levelLoadTime = time; }
		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
