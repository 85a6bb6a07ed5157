using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero of a PvP team (the opponent's, or the player's own deck): portrait on the card of its type, and level.
/// </summary>
public class OpponentCharacterCell : MonoBehaviour
{
	public Image characterIcon;
	public Image bgCard;
	public Text levelText;

	public void SetData(CharacterInfo info)
	{
		characterIcon.sprite = Utility.GetImageFromPath("UI/Icons/" + info.id + "_1");
		bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/CS_card_" + (int)info.characterType);
		levelText.text = info.Level.ToString();
	}
}
