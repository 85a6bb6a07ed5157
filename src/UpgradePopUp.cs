/*
 * Small popup on a character cell. Init sets its label from popUpState, and for a dice claim it
 * starts a per-second countdown. A press anywhere hides it unless the press landed on the popup,
 * and OnClick forwards to the cell.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class UpgradePopUp : MonoBehaviour,IPointerDownHandler
{
	public enum CharacterCellPopUpState
	{
		None,
		LevelUp,
		DiceClaim,
		RankUp
	};

	public CSCharacterCell cell;
	bool isTapped;
	public Text popUpText;
	public CharacterCellPopUpState popUpState = CharacterCellPopUpState.None;

	/// <summary>
	/// popUpState must be set before Init; None leaves the text unchanged.
	/// </summary>
	public void Init (CharacterInfo info)
	{
		if (popUpState == CharacterCellPopUpState.LevelUp) {
			popUpText.text = LocalizationManager.Instance.GetText ("trainNow");
		} else if (popUpState == CharacterCellPopUpState.RankUp) {
			popUpText.text = LocalizationManager.Instance.GetText ("upgradeNow");
		} else if (popUpState == CharacterCellPopUpState.DiceClaim) {
			popUpText.text = LocalizationManager.Instance.GetText ("time");
			// Started by name, with the info passed as the single argument.
			StartCoroutine ("updateDiceTimer",info);
		}
	}

	void Update ()
	{
		// While the primary button is held and no press on the popup has set isTapped, the popup
		// hides itself; only OnClick resets isTapped.
		if (Input.GetMouseButton (0) && !isTapped) {
			this.gameObject.SetActive (false);
		}
	}

	#region IPointerDownHandler implementation

	public void OnPointerDown (PointerEventData eventData)
	{
		isTapped = true;
	}

	#endregion

	public void OnClick ()
	{
		if (TutorialController.Instance.IsDynamicTutorialRunning || 
			!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
			return;
		cell.OnClick ();
		isTapped = false;
		this.gameObject.SetActive (false);
	}

	IEnumerator updateDiceTimer (CharacterInfo info)
	{
		// diceEndTime must be an integer string, or int.Parse throws. The count then runs locally:
		// end 1000 and server time 990 gives diff 10, first shown as 9.
		int diff = int.Parse (info.diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
		while (diff > 0) {
			diff--;
			popUpText.text = LocalizationManager.Instance.GetText ("claimIn") + " " + TimeCalculation.ConvertSecToString (diff);
			yield return new WaitForSeconds (1f);
		}
		// Shown once the count reaches zero, or at once if the end time has already passed.
		popUpText.text = LocalizationManager.Instance.GetText ("tapToClaim");			
	}
}
