using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The doors that close over the screen while a scene loads and open when it is ready. When they are fully open,
/// OnFullDoorOpened tells the scene that was loaded.
/// </summary>
public class DoorManager : MonoBehaviour
{
	public Action<Scenes> OnFullDoorOpened;
	public float openDuration = 0.5f;

	/// <summary>
	/// A scene's doors start closed over it and open once its starter reports it ready.
	/// </summary>
	public bool IsDoorOpened;

	public void OnSceneLoadingStart(Scenes scene)
	{
		IsDoorOpened = false;
		gameObject.SetActive(true);
	}

	public void OnSceneLoadingFinished(Scenes scene)
	{
		gameObject.SetActive(true);
		StartCoroutine(OpenDoors());
	}

	private IEnumerator OpenDoors()
	{
		yield return new WaitForSeconds(openDuration);
		IsDoorOpened = true;
		if (OnFullDoorOpened != null)
		{
			OnFullDoorOpened(GameManager.Instance.sceneController.CurrentScene);
		}
		gameObject.SetActive(false);
	}
}
