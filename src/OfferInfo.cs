/*
 * Serializable state of one offer: code, end time, purchase flag and count, and start and end date
 * strings.
 */
using UnityEngine;

[System.Serializable]
public class OfferInfo
{
    public string code;
    public int endTime;
    public bool isPurchased;
    public long offerPurchasedCount;
    public string offerStartDate;
    public string offerEndDate;
}
