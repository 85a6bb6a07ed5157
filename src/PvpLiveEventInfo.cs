/*
 * Serializable record holding one live event's id, end-time text and started flag.
 */
using System;
[Serializable]
public class PvpLiveEventInfo
{
    public string id;
    public string endTime;
    public bool isLiveEventstart;
}
