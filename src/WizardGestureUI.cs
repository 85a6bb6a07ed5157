using UnityEngine;

/// <summary>
/// The gesture icons over a wizard: one child per gesture type, named after it.
/// </summary>
public class WizardGestureUI : MonoBehaviour
{
	private WizardController wizard;

	public void Init(WizardController wizard)
	{
		this.wizard = wizard;
	}

	/// <summary>
	/// The icon object of a gesture, or null when the wizard has no icon for it.
	/// </summary>
	public GameObject GetCurrentGetureObject(GestureRecognizer.GestureType gestureType)
	{
		Transform icon = transform.Find(gestureType.ToString());
		return icon != null ? icon.gameObject : null;
	}
}
