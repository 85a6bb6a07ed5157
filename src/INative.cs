/*
 * Contract for platform queries of language and build versions, and for playing and releasing
 * named videos.
 */
using UnityEngine;

public interface INative
{
	string GetCurrentLanguage ();
	string GetCurrentBuildVersion ();
	string GetCurrentBuildBundleVersion ();
	void PlayVideo (string name, string title, string url, bool showSkip);
	void ReleaseVideoPlayer(string name);
}
