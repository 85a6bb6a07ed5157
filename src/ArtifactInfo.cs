/*
 * Models an artifact ability with its damage entries, a trigger chance and a bonus. It is
 * serialized through the AbilitiesModel base plus count and usageCount.
 */
using System;
using System.Linq;

[Serializable]
public class ArtifactInfo : AbilitiesModel
{
    public ArtifactDamage[] artifactDamages;
    public float baseBonus;
    public float chance;
    public enum ArtifactTriggerType
    {
        OnHit,
        OnDeath,
        OnCoolDown,
        OnInitial
    }

    /// <summary>
    /// New artifacts start with no damage entries and are marked as the Artifacts ability slot.
    /// </summary>
    public ArtifactInfo()
    {
        artifactDamages = new ArtifactDamage[0];
        slotType = CharacterInfo.AbilityType.Artifacts;
    }

    public float Chance 
    {
        // Converts the stored percentage to a fraction: a chance of 25 gives 0.25.
        get {
            return chance * 0.01f;
        }
    }

    public float Bonus{
        get {
            return baseBonus;
        }
    }

    /// <summary>
    /// artifactDamages and levelDamages get new arrays, but the ArtifactDamage and LevelDamages
    /// elements they hold are the same objects. tagName is not copied; it is looked up again from
    /// LocalizationManager for each copy.
    /// </summary>
    public override ATBaseModel Duplicate()
    {
        var result = new ArtifactInfo();
        result.categoryCode = this.categoryCode;
        result.name = this.name;
        result.artifactDamages = this.artifactDamages.ToList().ToArray();
        result.artifactTriggerType = this.artifactTriggerType;
        result.baseBonus = this.baseBonus;
        result.chance = this.chance;
        result.count = this.count;
        result.id = this.id;
        result.tagName = LocalizationManager.Instance.GetText("artifacts");
        result.level = this.level;
        result.description = this.description;
        result.remainingUsage = this.remainingUsage;
        result.usageCount = this.usageCount;
        result.cost = this.cost;
        result.currencyType = this.currencyType;
        result.slotType = this.slotType;
        result.levelDamages = (LevelDamages[])this.levelDamages.Clone();
        return result;
    }

    /// <summary>
    /// Adds a signed amount and clamps at zero: a count of 3 with a value of -5 ends at 0.
    /// </summary>
    public void AddCount(int value)
    {
        this.count += value;
        if (this.count < 0)
        {
            this.count = 0;
        }
    }

    /// <summary>
    /// Builds a new Currency on every read, always 100 coins regardless of level.
    /// </summary>
    public Currency UpgradeCost
    {
        get
        {
            Currency cost = new Currency();
            cost.Set(CurrencyType.Coins, 100);
            return cost;
        }
    }

    [Serializable]
    public class ArtifactDamage
    {
        public enum ArtifactType
        {
            Timer = 711,
            Damage = 712,
            Health = 713,
        }

        public ArtifactType type;
        public float value;
        public string s_Prefix;
        public string s_Suffix;
    }

    /// <summary>
    /// count is read without a presence check; usageCount is only overwritten when present, so an
    /// absent key keeps the current value.
    /// </summary>
    public override void FromJsonObject(JSONObject jsonObj)
    {
        base.FromJsonObject(jsonObj);
        this.count = (int)jsonObj["count"].i;
        if (jsonObj["usageCount"] != null)
        {
            this.usageCount = (int)jsonObj["usageCount"].i;
        }
    }

    public override JSONObject ToJsonObject()
    {
        var jsonObject = base.ToJsonObject();
        jsonObject.AddField("count", this.count);
        jsonObject.AddField("usageCount", this.usageCount);
        return jsonObject;
    }
}
