/*
 * Sets the cell's icon to the character's "_1" sprite under "UI/Icons/".
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceCharacterCell : MonoBehaviour 
{
	public Image _icon;

	public void SetData(CharacterInfo _info)
	{
		_icon.sprite = Utility.GetImageFromPath("UI/Icons/"+_info.id+"_1");
	}
}
