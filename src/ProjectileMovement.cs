using System.Collections;
using UnityEngine;

/// <summary>
/// Flies a projectile (sprite, particle or spine object of ProjectileEffect) from where it stands to an end point
/// on an arc: after delay seconds it travels the horizontal distance at speed units a second, rising height
/// units at the middle. OnMovementHalfDone is raised once half way (the tap-to-block prompt), OnMovementComplete
/// on arrival. The owner runs MoveCoroutine.
/// </summary>
public class ProjectileMovement
{
	public event HalfMovementDoneCallBack OnMovementHalfDone;
	public event MovementEndCallBack OnMovementComplete;

	Transform target;
	Vector2 endPos;
	float speed;
	float height;
	bool isRotationEnabled;
	float delay;

	public ProjectileMovement(Transform target, Vector2 endPos, float speed, float height, bool isRotationEnabled, float delay)
	{
		this.target = target;
		this.endPos = endPos;
		this.speed = speed;
		this.height = height;
		this.isRotationEnabled = isRotationEnabled;
		this.delay = delay;
	}

	public IEnumerator MoveCoroutine()
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		// The projectile's object may be destroyed before or during the flight (the effect ended early).
		if (target == null)
			yield break;
		Vector2 startPos = target.position;
		float duration = Mathf.Abs(endPos.x - startPos.x) / speed;
		float time = 0f;
		bool halfDone = false;
		while (time < duration)
		{
			if (target == null)
				yield break;
			time = Mathf.Min(time + Time.deltaTime, duration);
			float t = time / duration;
			Vector2 previous = target.position;
			Vector2 position = Vector2.Lerp(startPos, endPos, t) + new Vector2(0f, height * 4f * t * (1f - t));
			target.position = new Vector3(position.x, position.y, target.position.z);
			if (isRotationEnabled && position != previous)
			{
				// Points along the flight; a sprite mirrored by a negative x scale needs a half-turn.
				Vector2 direction = position - previous;
				float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + (target.localScale.x < 0f ? 180f : 0f);
				target.eulerAngles = new Vector3(0f, 0f, angle);
			}
			if (!halfDone && t >= 0.5f)
			{
				halfDone = true;
				if (OnMovementHalfDone != null)
					OnMovementHalfDone();
			}
			yield return null;
		}
		if (target == null)
			yield break;
		target.position = new Vector3(endPos.x, endPos.y, target.position.z);
		if (OnMovementComplete != null)
			OnMovementComplete();
	}
}
