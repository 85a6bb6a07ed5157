/*
 * Fills one hero slot with name, health and attack. It shows either the critical percentage or,
 * when that is zero, hides the critical block and shifts the stats row. A click records the id on
 * the shared controller and fires the animator trigger named after that id.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroSelectionUINew : MonoBehaviour
{
	public Image heroIcon;
	public GameObject glowObject;
	public GameObject dullObject;
	public Text heroName;
	public Text health;
	public Text attack;
	public Text critical;
	public HeroSelectionController controller;
	public GameObject content;
	public Sprite selectedIcon;
	public Sprite nonSelectedIcon;
	public string id;
	public Image criticalType;
	public GameObject statsBase;
	public GameObject criticalBase;

	public void SetData(CharacterInfo info)
	{
		heroName.text = info.name;
		health.text = info.baseHealth.ToString();
		attack.text = info.Damage.ToString();
		if (info.baseCriticalPercentage == 0)
		{
			RectTransform rect = statsBase.GetComponent<RectTransform>();
			// The shift is 65 units times the x scale, so a scale of 0.5 moves the row 32.5 to the
			// right.
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x + 65 * rect.localScale.x, rect.anchoredPosition.y);
			criticalBase.SetActive(false);
		}
		else
		{
			critical.text = info.baseCriticalPercentage.ToString() + "%";
		}
		id = info.id;
	}



	public void OnClickCharacter()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Selelct_Player);

		// A repeat click is ignored while animator layer 0 is already in the state named after
		// this id, so the trigger is not set again.
		if (controller.animator.GetCurrentAnimatorStateInfo(0).IsName(id))
			return;
		controller.id = id;
		controller.animator.SetTrigger(id);
	}
}
