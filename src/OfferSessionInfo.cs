/*
 * Keeps a list of started offers and round-trips it through JSONObject under the key OffersArray.
 * ToJsonObject and FromJsonObject use the same field names, so writing then reading rebuilds each
 * offer; the end time is stored as text and parsed back as an int. AddOffer inserts only when no
 * offer with the same code exists, and ChangeEndTime updates an existing offer in place.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class OfferSessionInfo
{
    /// <summary>
    /// Starts empty from the constructor; FromJsonObject appends to it without clearing, so loading
    /// twice duplicates entries.
    /// </summary>
    public List<OfferInfo> offerStratedList;

    public OfferSessionInfo()
    {
        offerStratedList = new List<OfferInfo>();
    }

    public JSONObject ToJsonObject()
    {
        JSONObject json = new JSONObject();
        JSONObject offers = new JSONObject(JSONObject.Type.ARRAY);

        foreach (var offerinfo in offerStratedList)
        {
            JSONObject eachoffer = new JSONObject(JSONObject.Type.OBJECT);
            // A null list entry still adds an empty object, so the array length matches the list.
            if (offerinfo != null)
            {
                eachoffer.AddField("offerId", offerinfo.code);
                // The end time is written as text, and FromJsonObject reads it back with
                // int.Parse.
                eachoffer.AddField("offerEndTime", offerinfo.endTime.ToString());
                eachoffer.AddField("isPurchased", offerinfo.isPurchased);
                eachoffer.AddField("offerCount", offerinfo.offerPurchasedCount);
                eachoffer.AddField("offerStartDate", offerinfo.offerStartDate);
                eachoffer.AddField("offerEnddate", offerinfo.offerEndDate);
            }

            offers.Add(eachoffer);
        }

        json.AddField("OffersArray", offers);
        return json;
    }

    /// <summary>
    /// Converts from JSON object to OfferSessionInfo object
    /// </summary>
    /// <param name="jsonObj"><see cref="JSONObject"/> object</param>

    public void FromJsonObject(JSONObject jsonObj)
    {
        JSONObject jsonarr = jsonObj["OffersArray"];
        if (jsonarr != null)
        { 
            List<JSONObject> offeredarr = jsonarr.list;
            for (int i = 0; i < offeredarr.Count; i++)
            {
                var jsonoffer = offeredarr[i];
                OfferInfo offerInfo = new OfferInfo();
                offerInfo.code = jsonoffer["offerId"].str;
                offerInfo.endTime = int.Parse(jsonoffer["offerEndTime"].str);

                // The remaining four keys are optional; absent ones leave the field at its
                // default.
                if (jsonoffer["isPurchased"] != null)
                    offerInfo.isPurchased = jsonoffer["isPurchased"].b;

                if (jsonoffer["offerCount"] != null)
                    offerInfo.offerPurchasedCount = jsonoffer["offerCount"].i;

                if (jsonoffer["offerStartDate"] != null)
                    offerInfo.offerStartDate = jsonoffer["offerStartDate"].str;

                if (jsonoffer["offerEnddate"] != null)
                    offerInfo.offerEndDate = jsonoffer["offerEnddate"].str;


                offerStratedList.Add(offerInfo);
            }
        }
    }

    

    /// <summary>
    /// Offers are matched by code, and an existing match is left untouched rather than updated. For
    /// example, AddOffer("a", 10) then AddOffer("a", 20) keeps end time 10.
    /// </summary>
    public void AddOffer(string id,int endTime, bool isPurchased = false,int count=0,string offerStart=null,string offerEnd=null)
    {
        OfferInfo newOffer = offerStratedList.Find(delegate (OfferInfo obj)
        {
            return obj.code == id;
        });
        if ( newOffer == null)
        {
            newOffer = new OfferInfo();
            newOffer.code = id;
            newOffer.endTime = endTime;
            newOffer.isPurchased = isPurchased;
            // On a fresh instance the count starts at zero, so this simply equals count.
            newOffer.offerPurchasedCount += count;
            newOffer.offerStartDate = offerStart;
            newOffer.offerEndDate = offerEnd;
            offerStratedList.Add(newOffer);
        }
    }

    /// <summary>
    /// Sets the end time of the first offer whose code equals id; an unknown id does nothing.
    /// </summary>
    public void ChangeEndTime(string id, int endTime)
    {
        OfferInfo newOffer = offerStratedList.Find(delegate (OfferInfo obj)
        {
            return obj.code == id;
        });
        if (newOffer != null)
        {
            OfferInfo offer = offerStratedList.Find(delegate (OfferInfo obj)
            {
                return obj.code == id;
            });
            offer.endTime = endTime;
        }
    }
}
