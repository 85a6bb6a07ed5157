/*
 * Drives a character detail screen. Start takes a character code from the navigation controller
 * and calls Init, which loads the static record from GameDb and the player's record from
 * SessionDb, fills the stat texts, then builds the visuals, ability cells, synergy cells and item
 * slots. The tab handlers switch between the stats, ability and synergy panels. The stat refresh
 * methods recompute health and damage after level or tier changes and write them back into the
 * session record. SetTutorialType decides whether to start a dynamic tutorial and schedules
 * ShowHand, and DestroyScreen plays a slide-back animation before Remove destroys the object 0.5
 * seconds later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene references are assigned in the Inspector; the methods below only fill them and never
/// create the panels or tabs themselves.
/// </summary>
public class CharacterInformationNew : MonoBehaviour
{
    /// <summary>
    /// Backgrounds are chosen in setUI by the integer value of the character type; tricksBg2 reuses
    /// whatever sprite tricksBg1 received.
    /// </summary>
    [SerializeField]
    public Image cardBG, tricksBg1, tricksBg2;
    public Image levelIcon;
    [SerializeField]
    public Image tier;

    /// <summary>
    /// After any successful tab click exactly one of these three panels is active.
    /// </summary>
    [SerializeField]
    public GameObject StatsPanel, AbilityPanel, SynergyPanel;
    /// <summary>
    /// The selected tab is moved to sibling index 10 and tinted white, and the other two get lower
    /// indices and dimColor. All three are hidden for a locked character.
    /// </summary>
    [SerializeField]
    public Transform profileTab, abilityTab, synergyTab;

    /// <summary>
    /// Templates that are cloned under their own parent, one per ability or synergy, and then
    /// deactivated. UpdateAbilityInfo finds ability clone j at child index j+1, so the ability
    /// template must stay the first child of its parent and the clones must follow in creation
    /// order.
    /// </summary>
    public GameObject AbiltyCellCache, SynergyCellCache;
    public Text LevelText, RankText, HealthText, DamageText, bonusText, bonusDescription, CharacterNameText, CharacterRaceTypeText, PowerValueText;
    public Image CharacterImage;
    public Text Criticaltext;

    public Text NoSynergyText;

    public Image CriticalImage, RaceTypeImage;

    public Transform ArtifactTrans;
    public Image strongIcon;
    public Image weakIcon;
    /// <summary>
    /// setUI writes synergyIcons[i] for every synergy entry, so this array must be at least as long
    /// as the static record's synergy list.
    /// </summary>
    public Image[] synergyIcons;

    public Text CharacterLevelText, CharacterRankText;
    /// <summary>
    /// Filled from the session record by the stat methods; characterTier holds the 1 to 5 value
    /// from GetCharacterTierValue.
    /// </summary>
    [System.NonSerialized]
    public int characterCurrentLevel, characterCurrentRank, characterTier;
    [System.NonSerialized]
    public string characterCode;

    /// <summary>
    /// characterSKInfo is the static definition from GameDb and characterSessionInfo is the
    /// player's copy from SessionDb. The stat methods re-read the session copy and fall back to the
    /// static one when it is null.
    /// </summary>
    public CharacterInfo characterSKInfo, characterSessionInfo;
    int characterTotalHealth = 0, characterTotaldamage = 0;
    /// <summary>
    /// Copied from the static record in Init and used by setUI to choose the race text and icon.
    /// </summary>
    WizardController.CharacterType wizardRace;

    public Text TotalAbility;
    public GameObject AbilityCountObject;
    /// <summary>
    /// White at alpha 150 of 255, roughly 59% opacity, for the unselected tabs; it is assigned in
    /// Start, before any tab can be clicked.
    /// </summary>
    Color32 dimColor;

    /// <summary>
    /// When true, DestroyScreen may close the screen during a dynamic tutorial, and neither
    /// SetTutorialType nor ShowHand shows the hand.
    /// </summary>
    private bool skipTutorial = false;
    public bool IsSkipTutorialEnabled
    {
        get
        {
            return skipTutorial;
        }
        set
        {
            skipTutorial = value;
        }
    }

    /// <summary>
    /// Stored by SetTutorialType and read by ShowHand when the delayed Invoke fires half a second
    /// later.
    /// </summary>
    private CharacterInfoTutorialType characterInfoTutorialType;
    #region Base Unity function

    /// <summary>
    /// dimColor must be set before any tab handler runs. Switching to the normal HUD here is undone
    /// by DestroyScreen, which restores the token HUD when the gallery panel is present.
    /// </summary>
    void Start()
    {       
        dimColor = new Color32(255, 255, 255, 150);
        Init(UIManager.Instance.NavigationControllerInstance.CharacterInfoCode);
        UIManager.Instance.HudControllerInstance.ChangeHud(HudType.normalHud);
    }
    #endregion
    #region Local function
    void LaunchTokenHud()
    {
    }

    #region Launch hud Functions
    void LaunchHudPanel()
    {
    }
    #endregion

    /// <summary>
    /// Sends an analytics event whose name is data; the same value is also sent as drivenType, next
    /// to the player level and the current episode and battle codes.
    /// </summary>
    public void AddAnalytics(string data)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
        dict.Add("drivenType", data);
        dict.Add("episodeCode", RewardsHandler.Instance.episodeCode);
        dict.Add("episodeBattle", RewardsHandler.Instance.battleCode);
        // The two bucket fields are added only when the session database exists, so the event
        // carries either four or six parameters.
        if (SessionDb.DB != null)
        {
            dict.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            dict.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        }
        AnalyticsManager.FireAnalyticsEvent(data, dict);
    }

    /// <summary>
    /// Order matters: both records and wizardRace must be set before setUI runs, and setBaseStatsUI
    /// runs first so the texts are filled before the slide animation starts.
    /// </summary>
    public void Init(string code)
    {
        characterCode = code;
        characterSKInfo = GameDb.DB.GetCharacterById(characterCode);
        // using SessionDb to get Base stats and level
        characterSessionInfo = SessionDb.DB.GetCharacterById(code);

        wizardRace = characterSKInfo.characterType;

        // The race record is looked up by the code that GetRaceType returns, and the icon sprite
        // names are that race's strong and weak target codes with "_10" appended.
        RaceInfo raceinfo = GameDb.DB.GetRaceById(GetRaceType(wizardRace));
        string strongIconName = raceinfo.strongAgainst + "_10";
        string weakIconName = raceinfo.weakAgainst + "_10";
        strongIcon.sprite = Resources.Load<Sprite>("Images/UI/" + strongIconName);
        weakIcon.sprite = Resources.Load<Sprite>("Images/UI/" + weakIconName);

        // A pending ability count shows a badge and moves the tab label 42 units left to make
        // room. AbilityTabClick reverses both and zeroes totalAbility so the badge does not return
        // on the next Init.
        if (characterSessionInfo.totalAbility > 0)
        {
            AbilityCountObject.SetActive(true);
            abilityTab.Find("Text").localPosition = new Vector3(-42f, 0f, 0f);
            TotalAbility.text = characterSessionInfo.totalAbility.ToString();
        }
        characterCode = code;
        // Appends "_" plus the code to the GameObject name, so an object named "Info" opened for
        // code "x1" becomes "Info_x1".
        name = name + "_" + code;

        setBaseStatsUI();
        setUI();
    }

    /// <summary>
    /// Maps each of the five character types to a race record code; any other value returns an
    /// empty string. setUI uses the same codes with "_10" for the race icon sprites.
    /// </summary>
    string GetRaceType(WizardController.CharacterType type)
    {
        string rt = string.Empty;
        switch (type)
        {
            case WizardController.CharacterType.Dark:
                rt = "o466";
                break;
            case WizardController.CharacterType.Fire:
                rt = "o821";
                break;
            case WizardController.CharacterType.Magic:
                rt = "o465";
                break;
            case WizardController.CharacterType.Might:
                rt = "o464";
                break;
            case WizardController.CharacterType.Science:
                rt = "o467";
                break;
        }
        return rt;
    }

    /// <summary>
    /// Fills every visual from characterSKInfo, characterSessionInfo and wizardRace, so Init must
    /// have set all three. It then builds the ability, synergy and slot views once, plays the
    /// pop-up sound and applies the locked state and the tier badge.
    /// </summary>
    void setUI()
    {
        GetComponent<Animator>().SetTrigger("Slide");
        CharacterNameText.text = characterSKInfo.name;
        // The prefab font is kept unless Utility.GetFont returns a replacement.
        if (Utility.GetFont() != null)
        {
            CharacterNameText.font = Utility.GetFont();
            CharacterRaceTypeText.font = Utility.GetFont();
        }

        int synergyCount = characterSKInfo.synerGies.Length;
        // All icons are hidden first, and only non-empty synergy entries are shown again. An empty
        // entry leaves its slot hidden but keeps the positions aligned, so icon i always belongs
        // to synergy i.
        for (int i = 0; i < synergyIcons.Length; i++)
        {
            synergyIcons[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < synergyCount; i++)
        {
            string synergyIconName = characterSKInfo.synerGies[i];
            if (synergyIconName != string.Empty)
            {
                synergyIcons[i].sprite = Resources.Load<Sprite>("Images/UI/" + synergyIconName + "_1");
                synergyIcons[i].gameObject.SetActive(true);
            }
        }
        // Sprite names end with the type's integer value, so a type whose value is 2 loads
        // "InfoCard_2".
        cardBG.sprite = Resources.Load<Sprite>("Images/UI/Ability/InfoCard_" + ((int)characterSKInfo.characterType));
        tricksBg1.sprite = Resources.Load<Sprite>("Images/UI/Ability/card-tricks-tag-" + ((int)characterSKInfo.characterType));
        tricksBg2.sprite = tricksBg1.sprite;
        levelIcon.GetComponent<Image>().sprite =
            Resources.Load<Sprite>("Images/Characters Gallary/levelbedge_" + ((int)characterSKInfo.characterType));
        string raceType = string.Empty;
        // Sets the localized race name and picks the race icon name, which is the race code plus
        // "_10". A type with no case leaves the text unchanged and raceType empty.
        switch (wizardRace)
        {
            case WizardController.CharacterType.Dark:
                CharacterRaceTypeText.text = LocalizationManager.Instance.GetText("dark");
                raceType = "o466_10";
                break;
            case WizardController.CharacterType.Fire:
                CharacterRaceTypeText.text = LocalizationManager.Instance.GetText("fire");
                raceType = "o821_10";
                break;
            case WizardController.CharacterType.Magic:
                CharacterRaceTypeText.text = LocalizationManager.Instance.GetText("magic");
                raceType = "o465_10";
                break;
            case WizardController.CharacterType.Might:
                CharacterRaceTypeText.text = LocalizationManager.Instance.GetText("might");
                raceType = "o464_10";
                break;
            case WizardController.CharacterType.Science:
                CharacterRaceTypeText.text = LocalizationManager.Instance.GetText("science");
                raceType = "o467_10";
                break;
        }
        // setBaseStatsUI has already written this same value; this line writes it again from the
        // session record.
        Criticaltext.text = characterSessionInfo.CriticalPercentageForLevel(characterSessionInfo.level) + "%";
        RaceTypeImage.sprite = Resources.Load<Sprite>("Images/UI/" + raceType);
        // The portrait is loaded through Utility.GetImageFromPath instead of Resources.Load, and
        // SetNativeSize then resizes the image rect to the sprite.
        CharacterImage.sprite = Utility.GetImageFromPath("Images/UI/Icons/" + characterCode + "_10");
        CriticalImage.sprite = Resources.Load<Sprite>("Images/UI/" + raceType);
        CharacterImage.SetNativeSize();
        // setAttacks sorts baseAttackInfo in place, and UpdateAbilityInfo later walks that same
        // sorted array, which keeps ability cell j matched to attack j.
        setAttacks();
        setSynergy();
        SetArtifacts();
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);

        // For a locked character the slots and all three tabs are hidden, but the panels
        // themselves are left as they are.
        if (Utility.IsCharacterLocked(characterCode))
        {
            ArtifactTrans.gameObject.SetActive(false);
            profileTab.gameObject.SetActive(false);
            synergyTab.gameObject.SetActive(false);
            abilityTab.gameObject.SetActive(false);
        }
		
		// The tier string is split on '-' and its second part names the badge, so a tier of "a-b"
		// loads "info_b_1".
		string temp	= (characterSKInfo.tier.Split(new char[] { '-' }))[1];
        if (!string.IsNullOrEmpty(temp))
        {
            tier.sprite = Resources.Load<Sprite>("Images/Characters Gallary/info_" + temp + "_1");
        }
    }
    /// <summary>
    /// Re-initialises the ability cells that setAttacks already cloned, without creating new ones,
    /// and passes isShow to each. Cell j is taken as child j+1 of the template's parent, because
    /// the deactivated template sits at child 0.
    /// </summary>
    private void UpdateAbilityInfo(bool isShow)
    {
        var characterAttackAbilities = characterSKInfo.baseAttackInfo;
        var characterAbilities = characterAttackAbilities;
        int count = characterAbilities.Length;
        int t = 0;
        for (int j = 0; j < count; j++)
        {
            var a = characterAbilities[t];
            if (a != null && t < characterAbilities.Length)
            {
                GameObject abilityGo = AbiltyCellCache.transform.parent.GetChild(j+1).gameObject;
                abilityGo.GetComponent<AbilityCell>().Init(a.id, a, characterSessionInfo.rank, j, characterSKInfo, isShow);
                t = t + 1;
            }
        }
    }

    /// <summary>
    /// Sorts the attacks by unlockRank in ascending order, so unlock ranks 3, 1, 2 become 1, 2, 3.
    /// It then clones the template once per non-null attack, passing the player's rank and the
    /// position i. The template is hidden afterwards so only the clones show.
    /// </summary>
    void setAttacks()
    {
        AttackInfo[] characterAttacks = characterSKInfo.baseAttackInfo;
        System.Array.Sort(characterAttacks, delegate (AttackInfo a, AttackInfo b)
        {
            return a.unlockRank.CompareTo(b.unlockRank);
        });
        for (int i = 0; i < characterAttacks.Length; i++)
        {
            AttackInfo a = characterAttacks[i];
            if (a != null)
            {
                GameObject abilityGo = Instantiate(AbiltyCellCache);
                // Passing false keeps the clone's local layout values instead of its world
                // position under the new parent.
                abilityGo.transform.SetParent(AbiltyCellCache.transform.parent, false);
                abilityGo.GetComponent<AbilityCell>().Init(a.id, a, characterSessionInfo.rank, i, characterSKInfo, false);
            }
        }
        
        AbiltyCellCache.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each synergy id is resolved through GameDb, and ids that resolve to null get no cell. Cell i
    /// is initialised with the list position i, so positions are preserved even when some entries
    /// are skipped.
    /// </summary>
    void setSynergy()
    {
        for (int i = 0; i < characterSKInfo.synerGies.Length; i++)
        {
            SynergyInfo a = GameDb.DB.GetSynergyById(characterSKInfo.synerGies[i]);
            if (a != null)
            {
                GameObject abilityGo = Instantiate(SynergyCellCache);
                abilityGo.transform.SetParent(SynergyCellCache.transform.parent, false);
                abilityGo.GetComponent<SynergyCell>().Init(a, i);
            }
        }
        // The no-synergy message depends only on the first entry: it is shown when that entry is
        // null or empty, and an empty list shows nothing.
        if (characterSKInfo.synerGies.Length > 0 && string.IsNullOrEmpty(characterSKInfo.synerGies[0]))
        {
            NoSynergyText.gameObject.SetActive(true);
        }
        SynergyCellCache.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-reads the session record. When it exists, the texts show its health, damage, level, rank,
    /// critical percentage and power, and the level, rank and tier fields are filled. Otherwise the
    /// static record's health, damage, level and rank are shown. The health and damage texts are
    /// written in both cases.
    /// </summary>
    public void setBaseStatsUI()
    {
        characterSessionInfo = SessionDb.DB.GetCharacterById(characterCode);
        int characterHealth;
        int characterDamage;

        if (characterSessionInfo != null)
        {
            characterHealth = characterSessionInfo.Health;
            characterDamage = characterSessionInfo.Damage;
            characterCurrentLevel = characterSessionInfo.Level;
            characterCurrentRank = characterSessionInfo.rank;

            characterTier = GetCharacterTierValue(characterSessionInfo.tier);

            LevelText.text = characterSessionInfo.level.ToString();
            Criticaltext.text = characterSessionInfo.CriticalPercentageForLevel(characterSessionInfo.level) + "%";
            PowerValueText.text = characterSessionInfo.Power.ToString();
            RankText.text = characterSessionInfo.rank.ToString();
            // The bonus text is written only above level 1, and "ON CRIT" only when the bonus is
            // non-zero and the label is assigned. At level 1 both keep their previous contents.
            if (characterCurrentLevel > 1)
            {
                bonusText.text = "+" + characterSessionInfo.bonusDamage + "%";
                if (bonusDescription != null && characterSessionInfo.bonusDamage != 0)
                {
                    bonusDescription.text = "ON CRIT";
                }
            }
        }
        else
        {
            characterHealth = characterSKInfo.Health;
            characterDamage = characterSKInfo.Damage;
            LevelText.text = characterSKInfo.level.ToString();
            RankText.text = characterSKInfo.rank.ToString();
        }
        HealthText.text = characterHealth.ToString();
        DamageText.text = characterDamage.ToString();
    }

    /// <summary>
    /// Works like setBaseStatsUI, but also corrects health and damage when the session record's
    /// tier differs from its base tier, and writes the results back into the session record before
    /// showing them.
    /// </summary>
    public void UpdateLevelUpStats()
    {
        characterSessionInfo = SessionDb.DB.GetCharacterById(characterCode);
        int characterHealth;
        int characterDamage;

        if (characterSessionInfo != null)
        {
            characterHealth = characterSessionInfo.Health;
            characterDamage = characterSessionInfo.Damage;
            characterCurrentLevel = characterSessionInfo.Level;
            characterCurrentRank = characterSessionInfo.rank;

            characterTier = GetCharacterTierValue(characterSessionInfo.tier);

            LevelText.text = characterSessionInfo.level.ToString();
            Criticaltext.text = characterSessionInfo.CriticalPercentageForLevel(characterSessionInfo.level) + "%";

            // recalculate baseHealth and baseDamage from last tier , if character is not leveled up after tier demotion.
            if (characterSessionInfo.baseTier != characterSessionInfo.tier)
            {
                // Both tiers are turned into 1 to 5 star values so the matching TierStats entries
                // can be found by their stars field.
                int currentTier = GetCharacterTierValue(characterSessionInfo.tier);
                int baseTier = GetCharacterTierValue(characterSessionInfo.baseTier);
                if (characterSessionInfo.tierStats != null && characterSessionInfo.tierStats.Count > 0)
                {
                    TierStats[] tierStatsList = characterSessionInfo.tierStats.ToArray();
                    // Array.Find returns null when no entry has the requested star value; only the
                    // base tier entry is checked before use.
                    TierStats currentTierStats = System.Array.Find(tierStatsList, obj => obj.tierInfoStats.stars == currentTier);
                    TierStats baseTierStats = System.Array.Find(tierStatsList, obj => obj.tierInfoStats.stars == baseTier);
                    if (baseTierStats != null)
                    {
                        float currentLvl = (float)characterSessionInfo.level;
                        // The level times the difference of the tier modifiers is added to
                        // HealthForLevel. For example, level 10 with modifiers 5 and 3 gives 50 -
                        // 30 = 20 on top of it. The cast truncates before the addition, so 20.7
                        // becomes 20.
                        characterHealth = (int)((currentLvl * currentTierStats.tierInfoStats.healthModifierValue) - (currentLvl * baseTierStats.tierInfoStats.healthModifierValue)) + characterSessionInfo.HealthForLevel(characterSessionInfo.Level);
                        characterDamage = (int)((currentLvl * currentTierStats.tierInfoStats.modifierValue) - (currentLvl * baseTierStats.tierInfoStats.modifierValue)) + characterSessionInfo.DamageForLevel(characterSessionInfo.Level);
                    }
                }
            }
            // If the per-level array is longer than the level, the value goes into index level-1,
            // so level 3 writes index 2. If the array is missing or empty, or its length is at
            // most the level (for example length 3 at level 3), baseHealth is overwritten instead.
            if (characterSessionInfo.healthValues != null && characterSessionInfo.healthValues.Length > 0)
            {
                if (characterSessionInfo.healthValues.Length > characterSessionInfo.level)
                {
                    characterSessionInfo.healthValues[characterSessionInfo.level - 1] = characterHealth;
                }
                else
                {
                    characterSessionInfo.baseHealth = characterHealth;
                }
            }
            else
            {
                characterSessionInfo.baseHealth = characterHealth;
            }

            // Same write-back rule as for health, applied to the damage array or baseDamage.
            if (characterSessionInfo.damageValues != null && characterSessionInfo.damageValues.Length > 0)
            {
                if (characterSessionInfo.damageValues.Length > characterSessionInfo.level)
                {
                    characterSessionInfo.damageValues[characterSessionInfo.level - 1] = characterDamage;
                }
                else
                {
                    characterSessionInfo.baseDamage = characterDamage;
                }
            }
            else
            {
                characterSessionInfo.baseDamage = characterDamage;
            }
            // The power text is read after the health and damage write-back above.
            PowerValueText.text = characterSessionInfo.Power.ToString();
            RankText.text = characterSessionInfo.rank.ToString();
            if (characterCurrentLevel > 1)
            {
                bonusText.text = "+" + characterSessionInfo.bonusDamage + "%";
                if (bonusDescription != null && characterSessionInfo.bonusDamage != 0)
                {
                    bonusDescription.text = "ON CRIT";
                }
            }
        }
        else
        {
            characterHealth = characterSKInfo.Health;
            characterDamage = characterSKInfo.Damage;
            LevelText.text = characterSKInfo.level.ToString();
            RankText.text = characterSKInfo.rank.ToString();
        }
        HealthText.text = characterHealth.ToString();
        DamageText.text = characterDamage.ToString();
    }

    /// <summary>
    /// Changes values only when the session record's tier differs from its base tier. It adds the
    /// level-scaled modifier difference between the current tier and the tier one star below to the
    /// record's current health and damage, then writes the results back with the same array or base
    /// rule. Unlike the other stat methods, it leaves the level, rank and power texts untouched.
    /// </summary>
    public void UpdateBasicStatsAfterTierUp()
    {
        characterSessionInfo = SessionDb.DB.GetCharacterById(characterCode);
        int characterHealth;
        int characterDamage;

        if (characterSessionInfo != null)
        {
            characterHealth = characterSessionInfo.Health;
            characterDamage = characterSessionInfo.Damage;

            if (characterSessionInfo.baseTier != characterSessionInfo.tier)
            {
                int starValue = GetCharacterTierValue(characterSessionInfo.tier);

                if (characterSessionInfo.tierStats != null && characterSessionInfo.tierStats.Count > 0)
                {
                    TierStats[] tierStatsList = characterSessionInfo.tierStats.ToArray();
                    TierStats currentTierStats = System.Array.Find(tierStatsList, obj => obj.tierInfoStats.stars == starValue);
                    // This compares against the star value one below the current tier, not against
                    // the base tier, so tier value 3 uses the entries for stars 3 and 2.
                    TierStats baseTierStats = System.Array.Find(tierStatsList, obj => obj.tierInfoStats.stars == starValue - 1);
                    if (baseTierStats != null)
                    {
                        float currentLvl = (float)characterSessionInfo.level;
                        // For example, level 5 with modifiers 8 and 6 and a current health of 100
                        // gives 40 - 30 + 100 = 110. Here the cast is applied after the addition.
                        characterHealth = (int)((currentLvl * currentTierStats.tierInfoStats.healthModifierValue) - (currentLvl * baseTierStats.tierInfoStats.healthModifierValue) + characterHealth);
                        characterDamage = (int)((currentLvl * currentTierStats.tierInfoStats.modifierValue) - (currentLvl * baseTierStats.tierInfoStats.modifierValue) + characterDamage);
                    }
                }

                if (characterSessionInfo.healthValues != null && characterSessionInfo.healthValues.Length > 0)
                {
                    if (characterSessionInfo.healthValues.Length > characterSessionInfo.level)
                    {
                        characterSessionInfo.healthValues[characterSessionInfo.level - 1] = characterHealth;
                    }
                    else
                    {
                        characterSessionInfo.baseHealth = characterHealth;
                    }
                }
                else
                {
                    characterSessionInfo.baseHealth = characterHealth;
                }

                if (characterSessionInfo.damageValues != null && characterSessionInfo.damageValues.Length > 0)
                {
                    if (characterSessionInfo.damageValues.Length > characterSessionInfo.level)
                    {
                        characterSessionInfo.damageValues[characterSessionInfo.level - 1] = characterDamage;
                    }
                    else
                    {
                        characterSessionInfo.baseDamage = characterDamage;
                    }
                }
                else
                {
                    characterSessionInfo.baseDamage = characterDamage;
                }
            }
        }
        else
        {
            characterHealth = characterSKInfo.Health;
            characterDamage = characterSKInfo.Damage;
        }
        HealthText.text = characterHealth.ToString();
        DamageText.text = characterDamage.ToString();
    }

    /// <summary>
    /// Returns a value from 1 to 5 based on the second dash-separated part of the tier string, so
    /// "x-o1013" gives 2. A null tier, a tier without '-', or an unrecognised code all give 1.
    /// </summary>
    int GetCharacterTierValue(string tier)
    {
        string[] tierParts = tier != null ? tier.Split(new char[] { '-' }) : new string[0];
        string starName = tierParts.Length > 1 ? tierParts[1] : null;
        int tierValue = 1;
        if (!string.IsNullOrEmpty(starName) && starName != null)
        {
            switch (starName)
            {
                case "o1012":
                    {
                        tierValue = 1;
                    }
                    break;
                case "o1013":
                    {
                        tierValue = 2;
                    }
                    break;
                case "o1014":
                    {
                        tierValue = 3;
                    }
                    break;
                case "o1015":
                    {
                        tierValue = 4;
                    }
                    break;
                case "o2321":
                    {
                        tierValue = 5;
                    }
                    break;
            }
        }
        return tierValue;
    }

    /// <summary>
    /// Builds one array of CharacterSlotsCount entries from the session record and hands each child
    /// of ArtifactTrans its item id, slot type and unlock level. An artifact at index i takes
    /// precedence; a trick fills index i only when no artifact is there.
    /// </summary>
    public void SetArtifacts()
    {
        CharacterInfo.AbilityType[] slotsType = null;
        CharacterInfo info = SessionDb.DB.GetCharacterById(characterCode);
        CharacterInfo.AbilityType slotType = CharacterInfo.AbilityType.None;
        AbilitiesModel ab;
        string artifactOrTrickId = string.Empty;

        AbilitiesModel[] allSlots = new AbilitiesModel[CharacterInfo.CharacterSlotsCount];
        if (info != null)
        {
            for (int i = 0; i < info.artifacts.Length; i++)
            {
                // Items with an empty id are set to null inside the session record itself, not
                // only in the local array.
                if (info.artifacts[i] != null && string.IsNullOrEmpty(info.artifacts[i].id))
                {
                    info.artifacts[i] = null;
                }
                allSlots[i] = info.artifacts[i];
            }

            for (int i = 0; i < info.tricks.Length; i++)
            {
                if (info.tricks[i] != null && string.IsNullOrEmpty(info.tricks[i].id))
                {
                    info.tricks[i] = null;
                }
                if (allSlots[i] == null && info.tricks[i] != null)
                {
                    allSlots[i] = info.tricks[i];
                }
            }
            // The slot types available at the character's level, used for slots that hold no item.
            slotsType = info.Slots(info.level);
        }
        // allSlots[i] is read before the length test, so ArtifactTrans must not have more children
        // than CharacterSlotsCount.
        for (int i = 0; i < ArtifactTrans.childCount; i++)
        {
            Transform artichild = ArtifactTrans.GetChild(i);
            ab = allSlots[i];
            if (i < allSlots.Length && ab != null)
            {
                artifactOrTrickId = ab.id;
                slotType = ab.slotType;
            }
            else if (i < slotsType.Length)
            {
                slotType = slotsType[i];
            }

            int unlockLevel = 0;
            // A locked slot shows the level that opens it. Open slots pass 0.
            if (slotType == CharacterInfo.AbilityType.None)
            {
                unlockLevel = info.GetSlotUnlockLevel(i);
            }

            if (artichild != null)
                artichild.GetComponent<CharacterInfoArtifact>().SetData(info, artifactOrTrickId, slotType, unlockLevel);
            // These are reset on every pass so an id or type from one slot cannot carry over into
            // the next.
            slotType = CharacterInfo.AbilityType.None;
            ab = null;
            artifactOrTrickId = string.Empty;
        }
    }

    /// <summary>
    /// Returns at once while the CharacterUpgrade tutorial is running, or whenever the tutorial
    /// name is CharacterRankUp, whether or not it is running. Locked slots are ignored. Otherwise
    /// it opens the selection panel for this slot's type.
    /// </summary>
    public void OnArtifactsClick(CharacterInfoArtifact characterInfoArtifact)
    {
        if ((TutorialController.Instance.IsDynamicTutorialRunning && (TutorialController.Instance.DynamicTutorialName == "CharacterUpgrade")) || (TutorialController.Instance.DynamicTutorialName == "CharacterRankUp"))
        {
            return;
        }

        if (characterInfoArtifact.IsLocked) return;

        // Tapping a slot during a dynamic tutorial counts as completing the current step, and the
        // pointing hand is removed.
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            TutorialController.Instance.SetTutorialStepCompleted();
            TutorialController.Instance.RemoveUIHand();
        }
        Utility.RemoveTutorialDialogue();
        ArtifactsSelection artSelection = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Characters/ArtifactsSelectPanel"))).GetComponent<ArtifactsSelection>();
        if (artSelection != null)
        {
            artSelection.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
            // The callback reruns SetArtifacts so the slots reflect whatever was equipped in the
            // panel.
            artSelection.Init(characterSessionInfo, () =>
            {
                SetArtifacts();
            },characterInfoArtifact.SlotType);
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        }
    }
    /// <summary>
    /// The tap sound plays even when a running dynamic tutorial blocks the switch.
    /// </summary>
    public void StatsTabClick()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }
        StatsPanel.SetActive(true);
        AbilityPanel.SetActive(false);
        SynergyPanel.SetActive(false);
        profileTab.SetSiblingIndex(10);
        synergyTab.SetSiblingIndex(7);
        abilityTab.SetSiblingIndex(6);
        profileTab.GetComponent<Image>().color = Color.white;
        synergyTab.GetComponent<Image>().color = dimColor;
        abilityTab.GetComponent<Image>().color = dimColor;
        StatsPanel.GetComponent<CharacterTrainingNew>().SetAnimation();
    }
    /// <summary>
    /// Besides switching panels, it clears the unread ability badge, puts the label back at x = 0,
    /// zeroes totalAbility on the session record, and refreshes the existing ability cells with
    /// isAnimShow.
    /// </summary>
    public void AbilityTabClick(bool isAnimShow)
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }
        Utility.RemoveTutorialDialogue();
        StatsPanel.SetActive(false);
        AbilityPanel.SetActive(true);
        SynergyPanel.SetActive(false);
        profileTab.SetSiblingIndex(7);
        synergyTab.SetSiblingIndex(6);
        abilityTab.SetSiblingIndex(10);
        profileTab.GetComponent<Image>().color = dimColor;
        synergyTab.GetComponent<Image>().color = dimColor;

        abilityTab.GetComponent<Image>().color = Color.white;
        abilityTab.Find("Text").localPosition = new Vector3(0f, 0f, 0f);
        AbilityCountObject.SetActive(false);
        characterSessionInfo.totalAbility = 0;

        UpdateAbilityInfo(isAnimShow);
    }
    public void SynergyTabClick()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }
        // An open tutorial dialogue is found by tag, and its button action is triggered before the
        // panels switch.
        if (GameObject.FindWithTag("TutorialDialogue") != null)
        {
            GameObject.FindWithTag("TutorialDialogue").GetComponent<TutorialDialogueView>().ButtonAction();
        }
        StatsPanel.SetActive(false);
        AbilityPanel.SetActive(false);
        SynergyPanel.SetActive(true);
        profileTab.SetSiblingIndex(7);
        synergyTab.SetSiblingIndex(10);
        abilityTab.SetSiblingIndex(6);

        profileTab.GetComponent<Image>().color = dimColor;
        synergyTab.GetComponent<Image>().color = Color.white;
        abilityTab.GetComponent<Image>().color = dimColor;
    }

    /// <summary>
    /// Blocked during a dynamic tutorial unless skipping is enabled. The 0.5 second delay before
    /// Remove gives the SlideBack animation time to play, while the HUD and the underlying screen
    /// are restored right away.
    /// </summary>
    public void DestroyScreen()
    {

        if (TutorialController.Instance.IsDynamicTutorialRunning && !IsSkipTutorialEnabled)
        {
            return;
        }

        GetComponent<Animator>().SetTrigger("SlideBack");

        Utility.RemoveTutorialDialogue();

        Invoke("Remove", 0.5f);
        // The token HUD, and the Back button that the normal HUD hid, are restored only when
        // returning to the gallery panel.
        if (UIManager.Instance.CanvasInstance.transform.Find("CharacterGalleryNewPanel") != null)
        {
            UIManager.Instance.HudControllerInstance.ChangeHud(HudType.tokenHud);
            UIManager.Instance.HudControllerInstance.SetHomeScreenHudButtons(false);
        }

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        UIManager.Instance.EnableCurrentScreen(true);

        // Optional callback on the session database, invoked only when something has assigned it.
        if (SessionDb.DB.updateHeroUI != null)
        {
            SessionDb.DB.updateHeroUI();
        }
    }

    /// <summary>
    /// Also removes the tutorial dialogue here, which covers any destruction that does not go
    /// through DestroyScreen.
    /// </summary>
    void OnDestroy()
    {
        Utility.RemoveTutorialDialogue();
    }

    /// <summary>
    /// Called by name through Invoke from DestroyScreen. It runs the two optional session callbacks
    /// before destroying this object.
    /// </summary>
    void Remove()
    {
        if (SessionDb.DB.EndCharacterUnlockAnim != null)
        {
            SessionDb.DB.EndCharacterUnlockAnim();
        }
        if (SessionDb.DB.SetArtifact != null)
        {
            SessionDb.DB.SetArtifact();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs only after the main tutorial is done and while no dynamic tutorial is running. It
    /// starts the upgrade tutorial when the player holds at least LevelTokenMaxCount tokens (and
    /// that count is above zero); otherwise it may start the rank-up tutorial.
    /// </summary>
    void CheckCharacterUpgradeTutorial()
    {
        TutorialController tc = TutorialController.Instance;
        if (tc.sessionInfo.IsTutorialCompleted && !tc.IsDynamicTutorialRunning)
        {
            int tokenCount = SessionDb.DB.GetTokenCount(characterSessionInfo.GetTokenID());

            if (!tc.sessionInfo.IsCharacterUpgradeTutorialCompleted && characterSessionInfo.LevelTokenMaxCount > 0 && tokenCount >= characterSessionInfo.LevelTokenMaxCount)
            {
                tc.DynamicTutorialName = "CharacterUpgrade";
                tc.IsDynamicTutorialRunning = true;
            }

            // Checked only if the upgrade tutorial did not just start above, so at most one
            // tutorial is started per call.
            if (!tc.IsDynamicTutorialRunning && !tc.sessionInfo.isCharacterRankUpTutorialCompleted)
            {
                TierInfo tierInfo = GameDb.DB.GetTierById(characterSessionInfo.tier.Split(new char[] { '-' })[1]);
                // With three rank requirements, ranks 1 to 3 are checked against their own token
                // and card requirements, and rank 4 is skipped.
                if (characterSessionInfo.rank <= tierInfo.ranksRequirements.Count)
                {
                    int rankTokenRequirement = tierInfo.RankRequirements(characterSessionInfo.rank).tokenCount;
                    int max = tierInfo.ranksRequirements.Count + 1;
                    if (tokenCount >= rankTokenRequirement && characterSessionInfo.collectedCardCount >= tierInfo.RankRequirements(characterSessionInfo.rank).cardCount && characterSessionInfo.rank < max)
                    {
                        tc.DynamicTutorialName = "CharacterRankUp";
                        tc.IsDynamicTutorialRunning = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called by Invoke half a second after SetTutorialType. It shows a pop-up and a tapping hand
    /// for the stored tutorial type. The hand starts at the tutorial step's position and is moved
    /// next to the actual button or slot when one applies.
    /// </summary>
    private void ShowHand()
    {
        if (IsSkipTutorialEnabled)
        {
            return;
        }
        switch (characterInfoTutorialType)
        {
            case CharacterInfoTutorialType.None:
                break;
            case CharacterInfoTutorialType.LevelUp:
                {
                    string hintKey = "heroLevelUp";
                    Utility.RemoveTutorialDialogue();
                    TutorialController.Instance.RemoveUIHand();
                    // The "<<FINN>>" placeholder in the localized text is replaced with the
                    // character's name.
                    string desc = LocalizationManager.Instance.GetText(hintKey).Replace("<<FINN>>", characterSessionInfo.name);
                    TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, desc, false, false, true, false, false, 0f, 0.5f);

                    string name = TutorialController.Instance.DynamicTutorialName;
                    TutorialStep tutStep = TutorialController.Instance.GetDynamicStepForName(name);
                    // Without a step definition for the current tutorial name, the dialogue and
                    // the hand are cleared and nothing is shown.
                    if (tutStep == null)
                    {
                        Utility.RemoveTutorialDialogue();
                        TutorialController.Instance.RemoveUIHand();
                        break;
                    }
                    Vector2 handPosition = tutStep.Position;
                    if (TutorialController.Instance.IsDynamicTutorialRunning)
                    {
                        if (name == "CharacterUpgrade" && characterSessionInfo.Level > 1)
                        {
                            Button trainBtn = StatsPanel.GetComponent<CharacterTrainingNew>().trainButton;
                            // The button's world position is converted into the root transform's
                            // local space, then shifted 100 units right and 70 units down.
                            Vector3 localButtonPos = transform.root.InverseTransformPoint(trainBtn.transform.position);
                            handPosition = new Vector2(localButtonPos.x + 100, localButtonPos.y - 70);
                        }
                        else if (name == "Artifacts")
                        {
                            int childs = ArtifactTrans.childCount;
                            CharacterInfoArtifact child = null;
                            for (int i = 0; i < childs; i++)
                            {
                                child = ArtifactTrans.GetChild(i).GetComponent<CharacterInfoArtifact>();
                                // The hand points at the first artifact slot that is not locked;
                                // if there is none, it stays at the step's position.
                                if (child.SlotType == CharacterInfo.AbilityType.Artifacts && !child.IsLocked)
                                {
                                    Vector3 localButtonPos = transform.root.InverseTransformPoint(child.transform.position);
                                    handPosition = new Vector2(localButtonPos.x + 100, localButtonPos.y - 70);

                                    break;
                                }
                            }
                        }
                    }

                    GameObject hand = TutorialController.Instance.ShowUIHand(handPosition, HandAnimatorTrigger.Tap);
                    hand.transform.SetAsLastSibling();
                    break;
                }
            case CharacterInfoTutorialType.RankUp:
                {
                    string hintKey = "rankUpUpgrade";
                    Utility.RemoveTutorialDialogue();
                    TutorialController.Instance.RemoveUIHand();
                    string desc = LocalizationManager.Instance.GetText(hintKey).Replace("<<FINN>>", characterSessionInfo.name);
                    TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, desc, false, false, true, false, false, 0f, 0.5f);

                    string name = TutorialController.Instance.DynamicTutorialName;
                    TutorialStep tutStep = TutorialController.Instance.GetDynamicStepForName(name);
                    if (tutStep == null)
                    {
                        Utility.RemoveTutorialDialogue();
                        TutorialController.Instance.RemoveUIHand();

                        break;
                    }


                    Vector2 handPos = tutStep.Position;
                    // The hand moves to the train button only above rank 1; at rank 1 it stays at
                    // the step's position.
                    if (name == "CharacterRankUp" && characterSessionInfo.rank > 1)
                    {
                        Button trainBtn = StatsPanel.GetComponent<CharacterTrainingNew>().trainButton;
                        Vector3 localButtonPos = transform.root.InverseTransformPoint(trainBtn.transform.position);
                        handPos = new Vector2(localButtonPos.x + 100, localButtonPos.y - 70);
                    }
                    else if (name == "Artifacts")
                    {
                        int childs = ArtifactTrans.childCount;
                        CharacterInfoArtifact child = null;
                        for (int i = 0; i < childs; i++)
                        {
                            child = ArtifactTrans.GetChild(i).GetComponent<CharacterInfoArtifact>();
                            if (child.SlotType == CharacterInfo.AbilityType.Artifacts && !child.IsLocked)
                            {
                                Vector3 localButtonPos = transform.root.InverseTransformPoint(child.transform.position);
                                handPos = new Vector2(localButtonPos.x + 100, localButtonPos.y - 70);

                                break;
                            }
                        }
                    }

                    TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.Left, hintKey, false, false, true, true, false, 0f, 0.5f);

                    name = TutorialController.Instance.DynamicTutorialName;
                    GameObject hand = TutorialController.Instance.ShowUIHand(handPos, HandAnimatorTrigger.Tap);

                }
                break;
            // Artifact and Trick share this path, and the slot type to look for depends on the
            // stored tutorial type. The first slot of that type gets the hand, offset 75 right and
            // 75 down when unlocked, or at the fixed point (450, -110) when locked, and the search
            // stops there either way.
            case CharacterInfoTutorialType.Artifact:
            case CharacterInfoTutorialType.Trick:
                {
                    TutorialController.Instance.RemoveUIHand();
                    string name = TutorialController.Instance.DynamicTutorialName;
                    TutorialStep tutStep = TutorialController.Instance.GetDynamicStepForName(name);
                    if (tutStep == null)
                    {
                        Utility.RemoveTutorialDialogue();
                        TutorialController.Instance.RemoveUIHand();
                        break;
                    }
                    else
                    {
                        string desc = tutStep.description.Replace("<<FINN>>", characterSessionInfo.name);
                        TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, desc, false, false, true, false, false, 0f, 0.5f);
                        tutStep = TutorialController.Instance.GetDynamicStepForName(name);
                        if (tutStep != null)
                        {
                            Vector2 handPos = tutStep.Position;
                            if (name == "Artifact" || name == "Trick")
                            {
                                int childs = ArtifactTrans.childCount;
                                CharacterInfoArtifact child = null;
                                for (int i = 0; i < childs; i++)
                                {
                                    child = ArtifactTrans.GetChild(i).GetComponent<CharacterInfoArtifact>();
                                    if (characterInfoTutorialType == CharacterInfoTutorialType.Artifact ? child.SlotType == CharacterInfo.AbilityType.Artifacts : child.SlotType == CharacterInfo.AbilityType.Tricks)
                                    {
                                        if (!child.IsLocked)
                                        {
                                            Vector3 localButtonPos = transform.root.InverseTransformPoint(child.transform.position);
                                            handPos = new Vector2(localButtonPos.x + 75, localButtonPos.y - 75);
                                        }
                                        else
                                        {
                                            handPos = new Vector2(450f, -110f);
                                        }
                                        break;
                                    }
                                }
                            }
                            TutorialController.Instance.ShowUIHand(handPos, HandAnimatorTrigger.Tap);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Spawns the tutorial dialogue prefab with a localized message, the position string "530,10"
    /// and a normal expression, then marks the character info screen as launched in the tutorial
    /// session.
    /// </summary>
    private void ShowDiceLordDialogue()
    {
        var tut = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialDialogueView4")) as GameObject;
        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            // When the canvas has any children, a child named "Level" must exist; it becomes the
            // dialogue's parent and is moved to the front.
            GameObject tutDialogueParent = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            tut.transform.SetParent(tutDialogueParent.transform, false);
            tutDialogueParent.transform.SetAsLastSibling();
        }
        else
        {
            tut.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        tut.transform.SetAsLastSibling();
        TutorialStep tutStep = new TutorialStep();
        tutStep.description = LocalizationManager.Instance.GetText("unlockedHeroInfo");
        tutStep.position = "530,10";
        tutStep.localizationKey = "unlockedHeroInfo";
        tutStep.expression = DialogueData.CharacterExpression.Normal;
        (tut.transform).GetComponent<TutorialDialogueView>().SetData(tutStep);
        TutorialController.Instance.sessionInfo.isCharacterInfoLaunched = true;
    }
    /// <summary>
    /// Removes any hand and stores the tutorial type and the skip flag. For the level-up, rank-up,
    /// artifact and trick types it checks whether a tutorial should start, and it schedules
    /// ShowHand only if a dynamic tutorial is then running and skipping is off. UnlockedCharacter
    /// shows its dialogue immediately.
    /// </summary>
    public void SetTutorialType(CharacterInfoTutorialType type, bool isSkipTutorialEnabled = false)
    {
        TutorialController.Instance.RemoveUIHand();
        characterInfoTutorialType = type;
        IsSkipTutorialEnabled = isSkipTutorialEnabled;
        switch (type)
        {
            case CharacterInfoTutorialType.None:
                break;
            case CharacterInfoTutorialType.LevelUp:
            case CharacterInfoTutorialType.RankUp:
                CheckCharacterUpgradeTutorial();
                if (TutorialController.Instance.IsDynamicTutorialRunning && !IsSkipTutorialEnabled)
                {
                    Invoke("ShowHand", 0.5f);
                }
                break;
            case CharacterInfoTutorialType.Artifact:
                CheckCharacterUpgradeTutorial();
                if (TutorialController.Instance.IsDynamicTutorialRunning && !IsSkipTutorialEnabled)
                {
                    Invoke("ShowHand", 0.5f);
                }
                break;
            case CharacterInfoTutorialType.Trick:
                CheckCharacterUpgradeTutorial();
                if (TutorialController.Instance.IsDynamicTutorialRunning && !IsSkipTutorialEnabled)
                {
                    Invoke("ShowHand", 0.5f);
                }
                break;
            case CharacterInfoTutorialType.UnlockedCharacter:
                ShowDiceLordDialogue();
                break;
        }
    }
    #endregion
}
