/*
 * Shows one hero card that starts dulled, with the saturation material on its images and a muted
 * text color. Its click button stays locked for one second after SetData. OnClickCharacter resets
 * every card under content to the dulled look and plain background. It then gives this card the
 * glow background, clears its materials, switches its text to the bright color and enables the
 * continue button.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroSelectionUI : MonoBehaviour
{
	public Image CardBg;
	public Image Icon;
	public Image Health;
	public Image Critical;
	public Image Attack;
	public Text HealthText;
	public Text CriticalText;
	public Text AttackText;
	public Text CharacterName;
	public GameObject content;
	public Button _continueButton;
	public Button clickButton;
	public HeroSelectionController controller;
	public Sprite SpriteCardBG;
	public Sprite SpriteGlowCardBG;
	public Material _saturationMaterial;
	private string id;
	private Color32 _saturationColor;
	private Color32 _normalColor;
	public void SetData(CharacterInfo _info)
	{
		// The colors are set here and not where they are declared, so OnClickCharacter has them
		// only after SetData has run on this card.
		_saturationColor = new Color32(148, 134, 74, 255);
		_normalColor = new Color32(237, 193, 6, 255);

		CardBg.material = _saturationMaterial;

		HealthText.text = _info.baseHealth.ToString();
		HealthText.color = _saturationColor;
		Health.material = _saturationMaterial;

		CriticalText.text = _info.baseCriticalPercentage.ToString() + "%";
		CriticalText.color = _saturationColor;
		Critical.material = _saturationMaterial;

		AttackText.text = _info.Damage.ToString();
		AttackText.color = _saturationColor;
		Attack.material = _saturationMaterial;

		CharacterName.text = _info.name;
		CharacterName.color = _saturationColor;

		id = _info.id;
		Icon.sprite = Utility.GetImageFromPath("Images/UI/Icons/" + _info.id + "_10");
		Icon.SetNativeSize();
		Icon.material = _saturationMaterial;
		Icon.SetNativeSize();
		clickButton.interactable = false;
		// Invoke finds EnableButton by its name string one second later, so renaming the method
		// stops the button from ever unlocking.
		Invoke("EnableButton", 1);
	}
	private void EnableButton()
	{
		clickButton.interactable = true;
	}
	public void OnClickCharacter()
	{

		// This card's own material and color are applied to every child, this card included; this
		// card's look is then restored below.
		for (int i = 0; i < content.transform.childCount; i++)
		{
			// Each child of content must carry a HeroSelectionUI component, or the assignments
			// below throw.
			HeroSelectionUI component = content.transform.GetChild(i).GetComponent<HeroSelectionUI>();
			component.CardBg.sprite = SpriteCardBG;
			component.CardBg.SetNativeSize();
			component.CardBg.material = _saturationMaterial;
			component.Attack.material = _saturationMaterial;
			component.Critical.material = _saturationMaterial;
			component.Health.material = _saturationMaterial;
			component.Icon.material = _saturationMaterial;
			component.HealthText.color = _saturationColor;
			component.CriticalText.color = _saturationColor;
			component.AttackText.color = _saturationColor;
			component.CharacterName.color = _saturationColor;
		}
		CardBg.sprite = SpriteGlowCardBG;
		CardBg.SetNativeSize();
		// Clearing the material shows the image without the saturation effect.
		CardBg.material = null;
		CardBg.material = null;
		Attack.material = null;
		Critical.material = null;
		Health.material = null;
		Icon.material = null;
		HealthText.color = _normalColor;
		CriticalText.color = _normalColor;
		AttackText.color = _normalColor;
		CharacterName.color = _normalColor;
		_continueButton.interactable = true;
	}

}
