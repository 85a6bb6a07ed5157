// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready and a show fails, unless a test's own call
// (Advertisement.TestFinishNext) makes the next one ready and finish. Results come at the end of the frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static bool finishNext;

		static Advertisement() { FrameLoop.OnReset += () => finishNext = false; }

		public static bool debugMode { get; set; }
		/// <summary>True: the engine's ads service starts with the player (the game never initializes it itself).</summary>
		public static bool isInitialized { get { return true; } }
		public static bool IsReady(string placementId) { return finishNext; }

		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = finishNext ? ShowResult.Finished : ShowResult.Failed;
			finishNext = false;
			if (options?.resultCallback == null) return;
			Action<ShowResult> callback = options.resultCallback;
			FrameLoop.pumps.Add(() => { callback(result); return true; });
		}

		/// <summary>Test hook, for tests only: the next ad is ready, and showing it reports Finished.</summary>
		public static void TestFinishNext() { finishNext = true; }
	}
}
