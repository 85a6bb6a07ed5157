/*
 * Contract that receives the code string of the item chosen in a selection popup.
 */
using UnityEngine;

public interface ISelectionPopUp
{
	void SelectedItem(string code);
}
