/*
 * Stores an episode's progress as one CombatStat per battle plus chapter groupings, and serializes
 * it on top of the base model's JSON. FromJsonObject and ToJsonObject both use the "stars" key for
 * the battle list, so a saved episode reads back into battles.
 */
using System;
using System.Collections.Generic;
using System.Linq;


[Serializable]
public class EpisodeInfo : ATBaseModel
{
    public CombatStat[] battles = new CombatStat[0];
    public string parentCode;
    public int uiOrder;
    public List<ChapterStat> chapterStatsList = new List<ChapterStat>();


    public EpisodeInfo()
    {
    }

    public override ATBaseModel Duplicate()
    {
        EpisodeInfo model = new EpisodeInfo();
        model.id = this.id;
        model.categoryCode = this.categoryCode;
        model.description = this.description;
        model.level = this.level;
        model.name = this.name;
        model.cost = this.cost;
        model.currencyType = this.currencyType;
        model.uiOrder = this.uiOrder;
        // Gives the copy its own array, but the CombatStat objects inside it and chapterStatsList
        // are the same instances the source holds.
        model.battles = this.battles.ToList().ToArray();
        model.chapterStatsList = this.chapterStatsList;
        model.parentCode = this.parentCode;

        return model;
    }

    public override void FromJsonObject(JSONObject jsonObj)
    {
        base.FromJsonObject(jsonObj);
        JSONObject starsObj = jsonObj["stars"];
        // When "stars" is absent, battles keeps its current value; when present, it is replaced by
        // a new array in the order of the JSON list.
        if (starsObj != null)
        {
            List<CombatStat> statList = new List<CombatStat>();
            foreach (JSONObject starObj in starsObj.list)
            {
                CombatStat star = new CombatStat();
                star.FromJsonObject(starObj);
                statList.Add(star);
            }
            battles = statList.ToArray();
        }
    }

    public override JSONObject ToJsonObject()
    {
        JSONObject obj = base.ToJsonObject();
        // With no battles the "stars" key is left out entirely.
        if (battles.Length > 0)
        {
            JSONObject starsJson = new JSONObject(JSONObject.Type.ARRAY);
            Array.ForEach(battles, (obj1) =>
            {
                starsJson.Add(obj1.ToJsonObject());
            });
            obj.AddField("stars", starsJson);
        }
        return obj;
    }
}

[Serializable]
public class ChapterStat
{
    public int chapterName;
    public List<string> chapterBattlesList = new List<string>();
}
