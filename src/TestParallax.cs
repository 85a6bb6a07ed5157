using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the camera it sits on to the next base, for arenas that scroll to the next wave (ArenaManager.isParallax)
/// at the heroes' walking speed. OnMoveStarted is raised as the move begins and OnMoveEnd when the camera arrives;
/// both are cleared after each move, since the arena subscribes again for every wave.
/// </summary>
public class TestParallax : MonoBehaviour
{
	public float speed = 6f;
	public event Action OnMoveStarted;
	public event Action OnMoveEnd;

	public void MoveToBase(Vector2 position)
	{
		StartCoroutine(MoveCoroutine(new Vector3(position.x, position.y, transform.position.z)));
	}

	IEnumerator MoveCoroutine(Vector3 target)
	{
		if (OnMoveStarted != null)
			OnMoveStarted();
		while (transform.position != target)
		{
			transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
			yield return null;
		}
		Action moveEnd = OnMoveEnd;
		OnMoveStarted = null;
		OnMoveEnd = null;
		if (moveEnd != null)
			moveEnd();
	}
}
