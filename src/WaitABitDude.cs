using UnityEngine;

/// <summary>
/// The "wait a bit" mark: when the player gestures while no hero is ready, it shows for a moment over the bars of
/// the hero whose turn comes next (ArenaManager.WaitABitDude).
/// </summary>
public class WaitABitDude : MonoBehaviour
{
	public float duration = 1.5f;
	WizardController wizard;

	public WizardController Wizard
	{
		get { return wizard; }
		set
		{
			wizard = value;
			transform.SetParent(wizard.gui.wizardBarsUI.transform, false);
			Destroy(gameObject, duration);
		}
	}
}
