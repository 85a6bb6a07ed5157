/*
 * Builds the trick picker: Awake keeps only tricks that have an id and a positive count, and Start
 * clones the template cell for each one and shows the "n/3" counter. Awake runs before Start, so
 * the list is ready when LoadTricks reads it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CSTricksManager : MonoBehaviour
{
    public TrickInfo[] availableTricks;
    public List<TrickInfo> selectedTricks;
    public GameObject trickcell;
    public UnityEngine.UI.Text selectedTricksCount;
    public List<GameObject> loadedTricks;

    void Awake()
    {
        availableTricks = (TrickInfo[])Array.FindAll(SessionDb.DB.GetAllTricks(), (t) => t != null && !string.IsNullOrEmpty(t.id) && t.count > 0);
    }

    void Start()
    {
        LoadTricks();
        selectedTricksCount.text = selectedTricks.Count.ToString() + "/3";
    }

    void LoadTricks()
    {
        if (availableTricks.Length > 0)
        {
            for (int i = 0; i < availableTricks.Length; i++)
            {
                // Each clone goes under the template's parent and gets its trick before Init draws
                // it; the template is then hidden and moved to the end of that parent.
                GameObject _tricksCell = Instantiate(trickcell);
                _tricksCell.transform.SetParent(trickcell.transform.parent, false);
                CSTrickCell _tempTrickCell = _tricksCell.transform.GetComponent<CSTrickCell>();
                _tempTrickCell.trickData = availableTricks[i];
                _tempTrickCell.Init(this);
                _tricksCell.SetActive(true);
                loadedTricks.Add(_tricksCell);
            }
            trickcell.gameObject.SetActive(false);
            trickcell.transform.SetAsLastSibling();
        }
    }
}
