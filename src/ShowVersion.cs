using UnityEngine;
using BuildPlus;

public class ShowVersion : MonoBehaviour {


	public BuildPlusSO buildPlus;
	Vector2 scrollPos;


	// Use this for initialization
	void Start () {
		// CurrentVersion is null when the build has no versions, so no version text is shown
		// then.
		Debug.Log(buildPlus.build.CurrentVersion?.ToString());
		Debug.Log(buildPlus.build.releaseNotes);
	}
	
	void OnGUI () {
		GUILayout.Label("Version " + buildPlus.build.CurrentVersion?.ToString());
		scrollPos = GUILayout.BeginScrollView(scrollPos);
		GUILayout.Label(buildPlus.build.releaseNotes);
		GUILayout.EndScrollView();
	}
}
