/*
 * Configures a level-up alert. InIt sets the sprite and text, scales the icon, applies
 * per-language spacing, font and size range, and widens the box to fit the text; DisAbleObject
 * only hides the alert.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpAlertView : MonoBehaviour 
{
	public Image icon;
	public Text descriptionText;
	public Transform boxSize;
	
	public void InIt(Sprite cardSprite, string description, bool isCharacterImage = false)
	{
		icon.sprite = cardSprite;
		descriptionText.text = description;
		// Character art is scaled to 0.65 and other icons to 2; SetNativeSize then sizes the rect
		// to the sprite.
		if (isCharacterImage) {
			icon.transform.localScale = new Vector3 (0.65f, 0.65f, 1);
		} else {
			icon.transform.localScale = new Vector3 (2f, 2f, 1);
		}
		icon.SetNativeSize ();

		if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
			descriptionText.lineSpacing = 0.7f;
		} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko" || LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
			descriptionText.lineSpacing = 1f;
		} else if (LocalizationManager.Instance.GetCurrentLanguage () == "tr") {
			descriptionText.lineSpacing = 0.7f;
		} else {
			descriptionText.lineSpacing = 0.6f;
		}



		if(Utility.GetFont()!=null)
		{
		descriptionText.font=Utility.GetFont();
		}

		if(LocalizationManager.Instance.GetCurrentLanguage() == "ja")
		{
			descriptionText.resizeTextMinSize = 85;
			descriptionText.resizeTextMaxSize = 170;
		}
		else
		{
			descriptionText.resizeTextMinSize = 0;
			descriptionText.resizeTextMaxSize = 170;
		}

		//size autoadjust.
		if(boxSize !=null)
		{
			// The box width follows the text's preferred width, capped at 1260 with its height
			// kept, e.g. 1500 becomes 1260.
			RectTransform rt =  boxSize.GetComponent<RectTransform>();
			float width = descriptionText.preferredWidth;
			if(width>1260f)
			{
				width=1260f;
			}
			boxSize.GetComponent<RectTransform>().sizeDelta = new Vector2(width, rt.sizeDelta.y);
		}
	}

	public void DisAbleObject()
	{
		gameObject.SetActive (false);
	}
}
