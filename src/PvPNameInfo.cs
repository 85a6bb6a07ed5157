/*
 * Serializable model pairing a PvP name with its id; Duplicate copies both, plus description and
 * group name, into a new instance.
 */
using UnityEngine;

[System.Serializable]
public class PvPNameInfo : ATBaseModel
{
    public string pvpName;
    public string nameId;

    public override ATBaseModel Duplicate()
    {
        PvPNameInfo dupNameInfo = new PvPNameInfo();
        dupNameInfo.description = description;
        dupNameInfo.groupName = groupName;
        dupNameInfo.pvpName = pvpName;
        dupNameInfo.nameId = nameId;

        return dupNameInfo;
    }
}
