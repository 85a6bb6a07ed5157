/*
 * Builds the trick selection screen and keeps a three-slot array of chosen tricks. Awake loads the
 * owned tricks, creates three selected slots from SessionDb.DB.SelectedTricksData and one
 * available cell per trick, then links each filled slot to its matching available cell.
 * SetSelectedTricks runs both at start-up and on drops. DestroyTrickSelection saves the slots back
 * to the session and destroys the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class TricksSelection : MonoBehaviour
{
    public GameObject AvailableTrickCellCache, SelectedTrickCellCache;
    int selectedTrickCount;

    TrickInfo[] availableTricksData;
    List<SelectionTrickCell> selectedTrickCells;
    TrickInfo[] selectedTrickdata;
    void Awake()
    {
        setData();
    }

    void setData()
    {
        availableTricksData = SessionDb.DB.GetAllTricks();

        selectedTrickCount = 3;
        selectedTrickCells = new List<SelectionTrickCell>();

        selectedTrickdata = new TrickInfo[selectedTrickCount];
        // Ensures the session data has entries to index below; an existing array is used as it is.
        if (SessionDb.DB.SelectedTricksData == null)
        {
            SessionDb.DB.SelectedTricksData = new TrickInfo[selectedTrickCount];
        }
        setUI();
    }

    void setUI()
    {
        for (int i = 0; i < selectedTrickCount; i++)
        {
            SelectionTrickCell cell = Instantiate(SelectedTrickCellCache).GetComponent<SelectionTrickCell>();
            // Parenting before SetSelectedTricks matters, because the slot index is taken from the
            // sibling index.
            cell.transform.SetParent(SelectedTrickCellCache.transform.parent, false);
            if (SessionDb.DB.SelectedTricksData[i] != null)
            {
                SetSelectedTricks(cell.gameObject, SessionDb.DB.SelectedTricksData[i], null);
            }
            selectedTrickCells.Add(cell);
        }
        SelectedTrickCellCache.gameObject.SetActive(false);
        if (availableTricksData != null)
        {
            for (int i = 0; i < availableTricksData.Length; i++)
            {
                SelectionTrickCell cell = Instantiate(AvailableTrickCellCache).GetComponent<SelectionTrickCell>();
                cell.transform.SetParent(AvailableTrickCellCache.transform.parent, false);
                cell.Init(availableTricksData[i],this);
                // Matches by id and level; if two slots hold the same trick, only the first is
                // linked.
                SelectionTrickCell newAvailableCell = selectedTrickCells.Where(item => item.trickData.id == availableTricksData[i].id && item.trickData.level== availableTricksData[i].level).FirstOrDefault();
                if (newAvailableCell != null)
                {
                    newAvailableCell.setGetPreviousAvailableCharacter(cell);
                }
            }
        }
        AvailableTrickCellCache.gameObject.SetActive(false);
    }

    public void SetSelectedTricks(GameObject detectedObject, TrickInfo trickdata, SelectionTrickCell newAvailableCell)
    {
        SelectionTrickCell selectedCell = detectedObject.GetComponent<SelectionTrickCell>();
        selectedCell.Init(trickdata,this);
        SelectionTrickCell previousAvailableCharacter = selectedCell.setGetPreviousAvailableCharacter(newAvailableCell);
        if (previousAvailableCharacter != null)
        {
            previousAvailableCharacter.UpdateAfterReplecement();
        }
        int index = selectedCell.transform.GetSiblingIndex();
        // Expects the template to be the first child, so the first slot has sibling index 1 and
        // array index 0.
        selectedTrickdata[index-1] = trickdata;

    }

    public void DestroyTrickSelection()
    {
        for(int i=0;i< selectedTrickdata.Length;i++)
        {
            if(selectedTrickdata[i] != null)
            {
                // On drops, the stored entry is the available cell's own trickData, whose count
                // was lowered, so it is reset to 1 before saving.
                selectedTrickdata[i].count = 1;
            }
        }
        SessionDb.DB.SelectedTricksData =  selectedTrickdata;
        Destroy(this.gameObject);
    }
}
