/*
 * Picks which of three offer cards to show from the product type of the announcement's first
 * offer, then passes the announcement to that card's AnnoucementCell.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnnoucementView
: MonoBehaviour
{
	public GameObject diceAnnoucement;
	public GameObject gemsAnnoucement;
	public GameObject livesAnnoucement;

	public void SetData(AnnoucementInfo info)
	{
		StoreInfo storeInfo = GameDb.DB.GetStoreById(info.offersList[0].Split('-')[1]);
		// The checks run in order, so a productType containing several codes shows only the first
		// matching card; if none matches, nothing is shown.
		if (storeInfo.productType.Contains("o1069"))
		{
			gemsAnnoucement.SetActive(true);
			gemsAnnoucement.GetComponent<AnnoucementCell>().SetData(info);
		}
		else if (storeInfo.productType.Contains("o1071"))
		{
			livesAnnoucement.SetActive(true);
			livesAnnoucement.GetComponent<AnnoucementCell>().SetData(info);
		}
		else if (storeInfo.productType.Contains("oc78"))
		{
			diceAnnoucement.SetActive(true);
			diceAnnoucement.GetComponent<AnnoucementCell>().SetData(info);
		}
        
    }
}
