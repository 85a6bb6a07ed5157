/*
 * Drives a confirmation dialog whose accept button starts disabled and becomes clickable only
 * through ToggleStateChanged. DataEnable shows the amount panel when iapAmount is positive. Accept
 * fires the stored callback once with true, clears it, then hides the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameResetUpdate : MonoBehaviour
{
	public GameObject AcceptObj;
	public GameObject iapBgObj;
	public GameObject toggleObj;
	public Action<bool> OnAcceptCallback;
	public Text iapText;
	public Text ygCreditsText;
	public int iapAmount;

	private void Start()
	{
		AcceptObj.GetComponent<Animator>().SetTrigger("Disabled");
		AcceptObj.GetComponent<Button>().interactable = false;
	}

	public void DataEnable()
	{
		if (iapAmount > 0)
		{
			iapBgObj.SetActive(true);
			iapText.text = "$ " + iapAmount;
			ygCreditsText.text = iapAmount.ToString();
		}
		else {
			// With no amount, the toggle takes the panel's vertical position and keeps its own x
			// and z.
			toggleObj.transform.position = new Vector3(toggleObj.transform.position.x,iapBgObj.transform.position.y,toggleObj.transform.position.z) ;
		}
	}

	public void ToggleStateChanged(bool value)
	{
		AcceptObj.GetComponent<Button>().interactable = value;
	}

	public void Accept()
	{
		if (OnAcceptCallback != null)
		{
			OnAcceptCallback.Invoke(true);
			OnAcceptCallback = null;
		}
		gameObject.SetActive(false);
	}
}
