/*
 * Keeps its canvas alive across scene loads and, after each load, points the canvas at the new
 * scene's main camera. Instance finds it through a GameObject named "TopMostCanvas".
 */
using UnityEngine;

public class TopMostCanvas : MonoBehaviour
{
     
     public Canvas canvas;
     public RectTransform[] levelTransforms;
     
     private static TopMostCanvas instance;
	private TopMostCanvas ()
	{
		
     }
     ~TopMostCanvas()
     {
          
     }
	#region PUBLIC_PROPERTIES

	public static TopMostCanvas Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GameObject.Find("TopMostCanvas").GetComponent<TopMostCanvas>();
			}
			return instance;
		}

     }
     #endregion

     #region UNITY_CALLBACKS
     void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
     //set worldcamera of attached canvas on scene load 
     void OnLevelWasLoaded(int levelID){

          // Without this, the canvas would still reference the camera from the previous scene.
          canvas.worldCamera = Camera.main;
     }
     #endregion
}
