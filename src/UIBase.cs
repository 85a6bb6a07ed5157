using UnityEngine;

/// <summary>
/// A screen that the navigation hands its data to, and tells when the player goes back from it or returns to it.
/// </summary>
public abstract class UIBase : MonoBehaviour
{
	public abstract void SetData(object data);
	public abstract void BackButtonPress();
	public abstract void InitClass();
}
