/*
 * Serializable hint model naming an episode and a battle it unlocks; Duplicate copies these, plus
 * description and group name, into a new instance.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HintInfo: ATBaseModel
{
    public string unlocksEpisodeCode;
    public string unlocksBattleCode;

    public override ATBaseModel Duplicate()
    {
        HintInfo dupHintInfo = new HintInfo();
        dupHintInfo.description = description;
        dupHintInfo.groupName = groupName;
        dupHintInfo.unlocksBattleCode = unlocksBattleCode;
        dupHintInfo.unlocksEpisodeCode = unlocksEpisodeCode;

        return dupHintInfo;
    }
}
