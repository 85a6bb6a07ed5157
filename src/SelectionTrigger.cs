using System;
using UnityEngine;

/// <summary>
/// Selection state of a fighter. selected marks the one hero the player controls (only one at a time, set through
/// SelectMe); enemyselected marks an enemy whose turn it is. ArenaManager turns the component off on enemies and
/// summons, which cannot be selected.
/// </summary>
public class SelectionTrigger : MonoBehaviour
{
	public bool selected;
	public bool enemyselected;
	/// <summary>
	/// Time.time of the last SelectMe.
	/// </summary>
	public float selectionTimeStamp;

	public event Action<WizardController> OnSelected;

	/// <summary>
	/// Selects this fighter and clears the selection of every other one.
	/// </summary>
	public void SelectMe()
	{
		if (!enabled)
			return;
		foreach (SelectionTrigger other in FindObjectsOfType<SelectionTrigger>())
		{
			other.selected = false;
		}
		selected = true;
		selectionTimeStamp = Time.time;
		if (OnSelected != null)
			OnSelected(GetComponent<WizardController>());
	}
}
