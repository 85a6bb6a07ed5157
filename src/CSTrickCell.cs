/*
 * One selectable trick in the pre-battle list, with a limit of three picks shared through
 * CSTricksManager.selectedTricks. A pick adds the trick and shows the grey overlay and tick, and
 * the third pick greys out and disables the button of every other cell. Removing a pick while
 * three are chosen turns those cells back on, and every click rewrites the "n/3" counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class CSTrickCell : MonoBehaviour
{
    public Image icon, grayoutImage, tickImage;
    public Text countText;
    public AbilitiesModel trickData;
    CSTricksManager tricksManager;
    bool isSelected;

    /// <summary>
    /// A null manager keeps the one already stored; the icon and count are only drawn when
    /// trickData was assigned before this call.
    /// </summary>
    public void Init(CSTricksManager tricksManagr)
    {
        if (tricksManagr != null) tricksManager = tricksManagr;
        if (trickData != null)
        {
            icon.sprite = Resources.Load<Sprite>("Images/NewGamePlayUI/Tricks/Color/" + trickData.id + "_1");
            icon.SetNativeSize();
            countText.text = trickData.count.ToString();
        }
        isSelected = false;
    }

    public void OnTricksClick()
    {
        if (!isSelected)
        {
            if (tricksManager != null && tricksManager.selectedTricks.Count < 3)
            {
                isSelected = true;
                grayoutImage.gameObject.SetActive(true);
                tickImage.gameObject.SetActive(true);
                // trickData is cast to TrickInfo, so it must hold a TrickInfo instance or the cast
                // throws.
                tricksManager.selectedTricks.Add((TrickInfo)trickData);
                if (tricksManager.selectedTricks.Count >= 3)
                {
                    for (int i = 0; i < tricksManager.loadedTricks.Count; i++)
                    {
                        if (!tricksManager.loadedTricks[i].GetComponent<CSTrickCell>().isSelected)
                        {
                            tricksManager.loadedTricks[i].GetComponent<CSTrickCell>().grayoutImage.gameObject.SetActive(true);
                            tricksManager.loadedTricks[i].GetComponent<Button>().enabled = false;
                        }
                    }
                }
            }
        }
        else
        {
            isSelected = false;
            grayoutImage.gameObject.SetActive(false);
            tickImage.gameObject.SetActive(false);
            // Checked before Remove, so the count is still 3 exactly when the other cells were
            // locked.
            if (tricksManager.selectedTricks.Count == 3)
            {
                for (int i = 0; i < tricksManager.loadedTricks.Count; i++)
                {
                    if (!tricksManager.loadedTricks[i].GetComponent<CSTrickCell>().isSelected)
                    {
                        tricksManager.loadedTricks[i].GetComponent<CSTrickCell>().grayoutImage.gameObject.SetActive(false);
                        tricksManager.loadedTricks[i].GetComponent<Button>().enabled = true;
                    }
                }
            }
            tricksManager.selectedTricks.Remove((TrickInfo)trickData);
        }
        tricksManager.selectedTricksCount.text = tricksManager.selectedTricks.Count.ToString() + "/3";
    }
}
