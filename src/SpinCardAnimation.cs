/*
 * Shows a character's card and icon from a CharacterInfo, then destroys its own GameObject 0.567
 * seconds after SetData through Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinCardAnimation : MonoBehaviour {

	public Image card;
	public Image icon;

	public void SetData(CharacterInfo info)
	{
		card.sprite = Resources.Load<Sprite>("Images/Characters Gallary/" +  "card_" + (int)info.characterType);
		icon.sprite= Utility.GetImageFromPath("Images/UI/Icons/" + info.id + "_10");
		icon.SetNativeSize();

		Invoke ("RemoveAfterDelay", 0.567f);
	}

	void RemoveAfterDelay()
	{
		Destroy (this.gameObject);
	}



}
