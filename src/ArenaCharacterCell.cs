using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero an arena can give as its special reward: portrait on the card of its type, and name.
/// </summary>
public class ArenaCharacterCell : MonoBehaviour
{
	public Image characterIcon;
	public Image bgCard;
	public Text nameText;

	public void SetData(CharacterInfo info)
	{
		characterIcon.sprite = Utility.GetImageFromPath("UI/Icons/" + info.id + "_1");
		bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/CS_card_" + (int)info.characterType);
		nameText.text = info.name;
	}
}
