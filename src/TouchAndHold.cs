using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Charge ring under the finger while a touch-and-hold aims at an enemy (GestureRecognizer): StartTimer shows it
/// and fills it over chargeTime, following the pointer; StopTimer hides it when the finger lifts or moves away. A
/// scene object found with FindObjectOfType, so it stays active; only the ring is shown and hidden.
/// </summary>
public class TouchAndHold : MonoBehaviour
{
	[SerializeField]
	private Image fillImage;
	[SerializeField]
	private float chargeTime = 0.5f;

	float elapsed;
	bool running;

	public void StartTimer()
	{
		elapsed = 0f;
		running = true;
		fillImage.fillAmount = 0f;
		fillImage.gameObject.SetActive(true);
	}

	public void StopTimer()
	{
		running = false;
		fillImage.gameObject.SetActive(false);
	}

	void Update()
	{
		if (!running)
			return;
		elapsed += Time.deltaTime;
		fillImage.fillAmount = elapsed / chargeTime;
		Vector3 world;
		RectTransformUtility.ScreenPointToWorldPointInRectangle(fillImage.rectTransform, Input.mousePosition, transform.root.GetComponent<Canvas>().worldCamera, out world);
		fillImage.transform.position = world;
	}
}
