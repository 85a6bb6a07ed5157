using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Radial countdown on the battle HUD: a trick's cooldown above its card (TrickAttack), or the short wait over the
/// finger before a touch-and-hold attack (GestureRecognizer). Its ring fills over the given seconds and hides when
/// full or stopped. A scene object found with FindObjectOfType, so it stays active; only the ring is shown and hidden.
/// </summary>
public class HoldTimer : MonoBehaviour
{
	[SerializeField]
	private Image fillImage;

	float duration;
	float elapsed;
	bool running;

	public bool Running
	{
		get { return running; }
	}

	/// <summary>
	/// position is an anchored position on the HUD, or a world point when isWorldPosition is set.
	/// </summary>
	public void StartHoldTimer(float duration, Vector2 position, bool isWorldPosition = false)
	{
		RectTransform rectTransform = fillImage.rectTransform;
		if (isWorldPosition)
		{
			Vector3 world;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Camera.main.WorldToScreenPoint(position), transform.root.GetComponent<Canvas>().worldCamera, out world);
			rectTransform.position = world;
		}
		else
		{
			rectTransform.anchoredPosition = position;
		}
		this.duration = duration;
		elapsed = 0f;
		running = true;
		fillImage.fillAmount = 0f;
		fillImage.gameObject.SetActive(true);
	}

	public void StopHoldTimer()
	{
		running = false;
		fillImage.gameObject.SetActive(false);
	}

	void Update()
	{
		if (!running)
			return;
		elapsed += Time.deltaTime;
		fillImage.fillAmount = duration > 0f ? elapsed / duration : 1f;
		if (elapsed >= duration)
			StopHoldTimer();
	}
}
