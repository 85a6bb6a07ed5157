/*
 * Keeps a list of live-event records and converts it to and from a JSON object, where the records
 * sit as an array under "eventsArray". Each record is written with the keys "eventId",
 * "eventEndTime" and "isEventStarted", and read back from the same keys. AddEvent and RemoveEvent
 * change the list by matching ids.
 */
using System.Collections.Generic;
using System;
[Serializable]
public class PvpLiveEventSession
{
    public List<PvpLiveEventInfo> eventStratedList;
    public PvpLiveEventSession()
    {
        eventStratedList = new List<PvpLiveEventInfo>();
    }

    public JSONObject ToJsonObject()
    {
        JSONObject jObj = new JSONObject();
        // Created as an array, so records are appended in list order.
        JSONObject eventInfo = new JSONObject(JSONObject.Type.ARRAY);
        foreach (PvpLiveEventInfo info in eventStratedList)
        {
            JSONObject eInfo = new JSONObject(JSONObject.Type.OBJECT);
            // A null entry still adds an empty object, so the array keeps one element per list
            // slot.
            if (info != null)
            {
                eInfo.AddField("eventId", info.id);
                eInfo.AddField("eventEndTime", info.endTime);
                eInfo.AddField("isEventStarted", info.isLiveEventstart);
            }
            eventInfo.Add(eInfo);
        }
        jObj.AddField("eventsArray", eventInfo);
        return jObj;
    }

    public void FromJsonObject(JSONObject jsonObj)
    {
        JSONObject eventArr = jsonObj["eventsArray"];
        if(eventArr != null)
        {
            List<JSONObject> eventList = eventArr.list;
            for(int i =0;i< eventList.Count; i++)
            {
                JSONObject obj = eventList[i];
                PvpLiveEventInfo info1 = new PvpLiveEventInfo();
                info1.id = obj["eventId"].str;
                info1.endTime = obj["eventEndTime"].str;
                // If the started flag is missing, the record keeps its default of false.
                if (obj["isEventStarted"] != null)
                {
                    info1.isLiveEventstart = obj["isEventStarted"].b;
                }
                // Parsed records are added after whatever the list already holds, and nothing is
                // cleared first.
                eventStratedList.Add(info1);
            }
        }
    }

    public void AddEvent(string id,bool isStarted = false, string endTime = null)
    {
        // If the id is already present, that record is left as it is, and its end time and started
        // flag are not updated.
        PvpLiveEventInfo info = eventStratedList.Find((PvpLiveEventInfo obj) => { return obj.id == id; });
        if (info == null)
        {
            info = new PvpLiveEventInfo();
            info.id = id;
            info.endTime = endTime;
            info.isLiveEventstart = isStarted;
            eventStratedList.Add(info);
        }
    }

    public void RemoveEvent(string id)
    {
        for(int i=0;i< eventStratedList.Count; i++)
        {
            PvpLiveEventInfo info = eventStratedList[i];
            if (info != null && info.id == id)
            {
                eventStratedList.RemoveAt(i);
                // Only the first record with this id is removed, and stopping here means the loop
                // never steps over the elements that shifted down.
                break;
            }
            
        }
    }
}
