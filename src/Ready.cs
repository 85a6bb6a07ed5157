using UnityEngine;

/// <summary>
/// The "ready" mark on a hero's bars (ArenaManager.WaitABitDude with "Ready"); it goes away when the hero attacks.
/// </summary>
public class Ready : MonoBehaviour
{
	WizardController wizard;

	public WizardController Wizard
	{
		get { return wizard; }
		set
		{
			wizard = value;
			transform.SetParent(wizard.gui.wizardBarsUI.transform, false);
			wizard.OnAttackBegin += OnAttackBegin;
		}
	}

	void OnAttackBegin()
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		if (wizard != null)
			wizard.OnAttackBegin -= OnAttackBegin;
	}
}
