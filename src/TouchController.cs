/*
 * Turns a press and release on this object into a tap or a hold on a wizard. Pointer down stores a
 * server timestamp, and pointer up works out how long the press lasted. It then raycasts the
 * pointer to find the first hit that carries a WizardController. A short press selects that
 * wizard, and a long press raises the info event. Selecting moves one reused circle onto the
 * wizard, clears the other right-team selections, marks this wizard and raises the selection
 * events.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
public class TouchController : MonoBehaviour,IPointerUpHandler,IPointerDownHandler {
    [HideInInspector] public GameObject targetSelectionObject = null;
	[HideInInspector] public GameObject highlightedSelectionCircle = null;
	public BoxCollider2D boxCollider2D;
	/// <summary>
	/// Server timestamp taken on pointer down; it stays 0 when no ServerTimer exists.
	/// </summary>
	int pressedTime ;
	/// <summary>
	/// Shared by all instances. While it is true, tapping a wizard that is already selected does
	/// nothing, and any accepted selection sets it back to false.
	/// </summary>
	public static bool isTargetSelectionTutorialRunning = false;

    public static event OnCharacterInfo OnCharacterInfo;
    public static event OnCharacterSelected OnCharacterSelected;
    public static event OnCharacterSelectionTutorialDone OnCharacterSelectionTutorialDone;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressedTime = 0;
        if(ServerTimer.Instance != null)
        {
            pressedTime = ServerTimer.Instance.ServerTimeStamp;
        }
        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        int ServerTime = 0;
        if (ServerTimer.Instance != null)
        {
            ServerTime = ServerTimer.Instance.ServerTimeStamp;
        }

        // Pressed at 100 and released at 101 gives 1, which is a tap, while 103 gives 3, a hold.
        // With no ServerTimer both stamps are 0, so every release counts as a tap.
        int holdTimeDiff = ServerTime - pressedTime;

        if (holdTimeDiff < 0)
        {
            return;
        }

        List<RaycastResult> results = new List<RaycastResult>();
        Vector3 vec = Camera.main.WorldToScreenPoint(eventData.position);
        EventSystem.current.RaycastAll(eventData, results);
        WizardController wizard = null;

        // The first raycast result that has a WizardController decides.
        for (int i = 0; i < results.Count && wizard == null; i++)
        {
            wizard = results[i].gameObject.GetComponent<WizardController>();
        }

        // A tap selects only a right-team wizard that is in base, alive and not attacking. Any
        // other hit returns without a change.
        if (holdTimeDiff >= 0 && holdTimeDiff < 2)
        {
            if (wizard != null && wizard.team == WizardController.Team.Right && wizard.InBase && !wizard.IsDead && !wizard.attacking)
            {
                if (wizard.isSelected && isTargetSelectionTutorialRunning)
                {
                    return;
                }

				isTargetSelectionTutorialRunning = false;
				// The circle is created once, then moved from wizard to wizard.
				targetSelectionObject = GetSelectionCircleObject();
				targetSelectionObject.transform.position = wizard.transform.position;
				GameObject highlightedcircle = targetSelectionObject.transform.GetChild(0) != null ? targetSelectionObject.transform.GetChild(0).gameObject : null;
				Sprite rederCircle = Resources.Load<Sprite>("Images/NewGamePlayUI/SelectionCircleImages/RedCircle");
				SpriteRenderer childsprite = highlightedcircle != null ? highlightedcircle.GetComponent<SpriteRenderer>() : null;
				if(childsprite != null)
                {
					childsprite.sprite = rederCircle;
				}

			// Clears the selected flag on the right-team wizards before marking this one.
			ChangeWizardSelectedStatus();
                wizard.isSelected = true;
                if (OnCharacterSelected != null)
                {
                    OnCharacterSelected();
                }

                if (OnCharacterSelectionTutorialDone != null)
                {
                    OnCharacterSelectionTutorialDone(wizard);
                }
            }
            else return;
        }
        else if (holdTimeDiff >= 2)
        {
            if (OnCharacterInfo != null && wizard != null)
            {
                OnCharacterInfo(wizard);
            }
            else return;
        }
    }

    /// <summary>
    /// Instantiates the prefab on first use and caches it, so later calls return the same object.
    /// </summary>
    public GameObject GetSelectionCircleObject()
    {
        if (targetSelectionObject == null)
        {
            targetSelectionObject = Instantiate(Resources.Load<GameObject>("Images/NewGamePlayUI/SelectionCircleImages/SelectionCircle_New")) as GameObject;
        }

        return targetSelectionObject;
    }

    public GameObject GethighlightedSelectionCircleObject()
    {
        if (highlightedSelectionCircle == null)
        {
            highlightedSelectionCircle = Instantiate(Resources.Load<GameObject>("Images/NewGamePlayUI/SelectionCircleImages/HighlightedCircle")) as GameObject;
        }

        return highlightedSelectionCircle;
    }

    void ChangeWizardSelectedStatus()
    {
        // A null or empty result leaves every flag as it was.
        WizardController[] wizardControllers = WizardController.FindAll(WizardController.Team.Right);
        if (wizardControllers != null && wizardControllers.Length > 0)
        {
            foreach (WizardController controller in wizardControllers)
            {
                controller.isSelected = false;
            }
        }
    }
}
