/*
 * Loads a named scene on request and returns to the scene "Main" whenever Space is released in any
 * other scene.
 */
using UnityEngine;

public class GAFSceneController : MonoBehaviour 
{
	public void RunDemoScene(string _SceneName)
    {
        Application.LoadLevel(_SceneName);
	}
	
	// Update is called once per frame
	void Update () 
    {
	    if( Input.GetKeyUp(KeyCode.Space) && Application.loadedLevelName != "Main" )
        {
            Application.LoadLevel("Main");
        }
	}
}
