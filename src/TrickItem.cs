/*
 * Lets the player drag a trick icon out of the bar and drop it on a valid target. OnBeginDrag
 * spawns a copy of the icon and hides this item, OnDrag moves the copy with the mouse, and
 * OnEndDrag decides the drop. On success it raises OnTrickPlaced and destroys this item; otherwise
 * it restores the item and removes the copy. Init must run after Awake and after trickData is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TrickItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public TrickInfo trickData;
    private Text levelText;
    private Image trickImage;
    private LayoutElement layoutElement;
    private GameObject draggableObject;

    /// <summary>
    /// Arguments are the trick data, the hit wizard (null for AOE drops), the drop point in world
    /// space and the dragged copy, which is not destroyed here on success.
    /// </summary>
    public event Action<TrickInfo, WizardController, Vector3, GameObject> OnTrickPlaced;

    void Awake()
    {
        levelText = transform.Find("Level/Text").GetComponent<Text>();
        trickImage = transform.Find("Image").GetComponent<Image>();
        layoutElement = transform.GetComponent<LayoutElement>();
        if(layoutElement == null)
        {
            // Falls back to the parent's LayoutElement when this object has none.
            layoutElement = transform.parent.GetComponent<LayoutElement>();
        }
    }

    public void Init()
    {
        levelText.text = trickData.level.ToString();
        trickImage.sprite = Resources.Load<Sprite>("UI/Icons/" + trickData.id + "_1");
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Without the left button held no copy is made, so OnDrag and OnEndDrag do nothing.
        if (Input.GetMouseButton(0))
        {
            layoutElement.ignoreLayout = true;
            draggableObject = Instantiate(transform.Find("Image").gameObject) as GameObject;
            draggableObject.transform.SetParent(transform.root, false);
            // Scale zero hides the item while keeping it active to receive the drag events;
            // ignoreLayout lets the layout close its gap.
            gameObject.transform.localScale = Vector3.zero;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (draggableObject != null)
        {
            draggableObject.transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        bool _dropped = false;
        if (draggableObject != null)
        {
            WizardController wizardController = null;
            Vector3 attackPoint = Camera.main.ScreenToWorldPoint(eventData.position);
            attackPoint = new Vector3(attackPoint.x, attackPoint.y, 0);

            if (trickData.triggerType == AttackTrigger.TriggerType.Enemy || trickData.triggerType == AttackTrigger.TriggerType.Friend)
            {
                List<RaycastResult> m_RaycastResults = new List<RaycastResult>();
                EventSystem.current.RaycastAll(eventData, m_RaycastResults);

                for (int i = 0; i < m_RaycastResults.Count; i++)
                {
                    wizardController = m_RaycastResults[i].gameObject.GetComponent<WizardController>();
                    if (wizardController != null && wizardController.InBase && !wizardController.IsDead)
                    {
                        // Enemy tricks need a wizard on another team, Friend tricks one on
                        // trickData.team; the first matching hit wins.
                        if ((trickData.triggerType == AttackTrigger.TriggerType.Enemy && wizardController.team != trickData.team) || (trickData.triggerType == AttackTrigger.TriggerType.Friend && wizardController.team == trickData.team))
                        {
                            _dropped = true;
                            break;
                        }
                    }
                    else
                    {
                        wizardController = null;
                    }
                }
            }
            else if (trickData.triggerType == AttackTrigger.TriggerType.AOE)
            {
                // AOE needs no target, so wizardController stays null.
                _dropped = true;
            }

            if(_dropped)
            {
                if(OnTrickPlaced != null)
                {
                    OnTrickPlaced(trickData, wizardController, attackPoint, draggableObject);
                }
                Destroy(gameObject);
            }
            else
            {
                // Failed drop, which is also where any other trigger type always ends; this undoes
                // OnBeginDrag.
                gameObject.transform.localScale = Vector3.one;
                Destroy(draggableObject);
                layoutElement.ignoreLayout = false;
            }
        }
    }
}
