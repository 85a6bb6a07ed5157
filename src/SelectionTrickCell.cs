/*
 * A trick cell with two roles, chosen by isSelectedCell. Available cells can be dragged onto a
 * cell tagged "SelectedTrick", while selected cells only show the trick and remember which
 * available cell supplied it. A drop hands the trick to TricksSelection and lowers this cell's
 * count and the collection by one. When that slot is later filled again, the earlier source cell
 * gets one back through UpdateAfterReplecement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectionTrickCell : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Text LevelText;
    public Text CountText;
    public Text TrickName;
    public Image Icon;
    public Image AddIcon;
    public bool isSelectedCell;
    public GameObject DraggableObject;
    public TrickInfo trickData;
    GameObject draggingObject;
    SelectionTrickCell currentAvailableCell;
    TricksSelection trickSelection;

    void Awake()
    {
        // Keeps trickData non-null before Init, because TricksSelection matches cells by
        // trickData.id.
        trickData = new TrickInfo();
    }

    public void Init(TrickInfo data, TricksSelection selection)
    {
        // Keeps the result of data.Duplicate() rather than data itself, so later count changes act
        // on this cell's own object.
        trickData = (TrickInfo)data.Duplicate();
        trickSelection = selection;
        setUI();
    }

    void setUI()
    {
        Icon.sprite = Utility.GetIconsImage(trickData.id + "_1");
        TrickInfo id = GameDb.DB.GetTrickById(trickData.id);
        LevelText.text = trickData.level.ToString();
        CountText.text = trickData.count.ToString();
        if (id != null && TrickName != null)
        {
            TrickName.text = id.name;
        }
        if (isSelectedCell)
        {
            // Selected cells always show a count of 1, whatever the stored count is.
            CountText.text = "1";
        }
        if(AddIcon != null)
            Destroy(AddIcon.gameObject);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Selected cells never start a drag, and available cells start one only while the left
        // mouse button is held.
        if(!isSelectedCell)
        {
            if (Input.GetMouseButton(0))
            {
                draggingObject = Instantiate(DraggableObject);
                draggingObject.transform.SetParent(transform.parent.parent.parent, false);
            }
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (draggingObject != null)
        {
            draggingObject.transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (draggingObject != null)
        {
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            for (int i = 0; i < results.Count; i++)
            {
                // Only the first SelectedTrick hit is used; the loop stops after it.
                if (results[i].gameObject.tag == "SelectedTrick")
                {
                    trickSelection.SetSelectedTricks(results[i].gameObject, trickData,this);
                    trickData.count--;
                    CollectibleManager.Instance.UpdateReward(trickData.categoryCode, trickData.id, trickData.level, -1);
                    setUI();
                    break;
                }
            }
            Destroy(draggingObject);
            draggingObject = null;
        }
    }

    /// <summary>
    /// Stores the new source cell and returns the one it replaces, or null the first time.
    /// </summary>
    public SelectionTrickCell setGetPreviousAvailableCharacter(SelectionTrickCell newCharacterCell)
    {
        SelectionTrickCell previousAvailableCell = currentAvailableCell;
        // setting the new character cell from the drag
        currentAvailableCell = newCharacterCell;
        return previousAvailableCell;
    }

    public void UpdateAfterReplecement()
    {
        trickData.count++;
        CollectibleManager.Instance.UpdateReward(trickData.categoryCode, trickData.id, trickData.level, 1);
        setUI();
    }
}
