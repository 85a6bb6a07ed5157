/*
 * Fills one row of an ability list from an AttackInfo. Init sets text spacing and fonts for the
 * current language, resolves the gesture icons and name, and chooses the locked or unlocked panel
 * by comparing the ability's unlock rank with the character's rank. It then calls setUI, which
 * fills the title, cooldown, level and target labels and calls setAbilityUI. setAbilityUI clones
 * the template staticObj once per damage entry and fills each clone with an icon and text for its
 * damage type. For non-gesture abilities, setActiveAbilityUI swaps in action icons and a tinted
 * background. setUI and the methods below it read attackInfo, abilityLevel and _gestureName, so
 * Init must set them first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AbilityCell : MonoBehaviour
{
    public Image attackIcon1, attackIcon2, activeAbilitybg, activeAbilityIconbg;
    public Text titletext, everyOneText, coolDownTimeText, leveltext, lockGestureName, unlockGestureName, description, attackDescription, UnlockLevelText, lockedText;
    public GameObject lockObject, bgObject, UnlockObject;
    public Text DamageText;
    public Text countText;
    public Image AttackIcon;

    /// <summary>
    /// Set by Init and read by setUI, setAbilityUI and setActiveAbilityUI; its level is overwritten
    /// in Init with the level computed for the character's rank.
    /// </summary>
    AttackInfo attackInfo;
    public CharacterInfo characterSKInfo;

    int abilityLevel;
    string _gestureName;

    public GameObject staticObj, panelObj;
    public Text MojoCountText;
    /// <summary>
    /// Holds the clones made by setAbilityUI, so a later call can destroy them before it builds new
    /// ones.
    /// </summary>
    List<GameObject> abilityObjs = new List<GameObject>();

    /// <summary>
    /// code is used to look up the unlock rank, and info.id to look up the level. indexCount only
    /// decides the background, and characterRank decides locked versus unlocked.
    /// </summary>
    public void Init(string code, AttackInfo info, int characterRank, int indexCount, CharacterInfo charSkInfo, bool showAnimation)
    {
        // Only the two description texts are adjusted. The "ko"/"ja" branch also turns on geometry
        // alignment, and no other branch turns it back off.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
        {
            description.lineSpacing = 0.7f;
            attackDescription.lineSpacing = 0.7f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            description.lineSpacing = 1f;
            attackDescription.lineSpacing = 1f;
            description.alignByGeometry = true;
            attackDescription.alignByGeometry = true;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr")
        {
            description.lineSpacing = 0.7f;
            attackDescription.lineSpacing = 0.7f;
        }
        else
        {
            description.lineSpacing = 0.6f;
            attackDescription.lineSpacing = 0.6f;

        }

        // When Utility supplies a font, it replaces the font on the listed labels only; cooldown,
        // damage, count and mojo texts keep their prefab fonts.
        if (Utility.GetFont() != null)
        {
            description.font = Utility.GetFont();
            attackDescription.font = Utility.GetFont();
            titletext.font = Utility.GetFont();
            everyOneText.font = Utility.GetFont();
            leveltext.font = Utility.GetFont();
            lockGestureName.font = Utility.GetFont();
            unlockGestureName.font = Utility.GetFont();
            lockedText.font = Utility.GetFont();
            UnlockLevelText.font = Utility.GetFont();
        }
        characterSKInfo = charSkInfo;
        // Rows with an even index hide their background, so rows 0, 2 and 4 show none and the odd
        // rows keep it, giving alternating stripes.
        if (indexCount % 2 == 0)
        {
            bgObject.SetActive(false);
        }

        // With no info, the row stays empty: both lock panels are hidden and setUI is never
        // reached, so the title, cooldown and level labels keep whatever the prefab holds.
        if (info == null)
        {
            attackDescription.gameObject.SetActive(false);
            lockObject.SetActive(false);
            UnlockObject.SetActive(false);
            return;
        }

        int type = info.gestureType;
        string imageName = Utility.CheckImageNameBasedOnGestureType(type);
        _gestureName = Utility.CheckGestureNameBasedOnGestureType(type);
        // An empty image name for the gesture type hides both gesture icons instead of loading
        // sprites.
        if (imageName != string.Empty)
        {
            attackIcon1.sprite = Utility.GetImageFromPath("Images/UI/Ability/" + imageName + "_3");
            // For these two character ids, gesture type 6 shows the action "Damage" sprite in
            // place of the "_3" image; attackIcon2 still gets the "_2" image.
            if (characterSKInfo.id == "o1160"|| characterSKInfo.id == "o1314")
            {
                if (info.gestureType == 6)
                {
                    var path = "UI/AbilityPanelIcons/action/";
                    attackIcon1.sprite = Resources.Load<Sprite>(path + "Damage");
                }
            }
            attackIcon2.sprite = Utility.GetImageFromPath("Images/UI/Ability/" + imageName + "_2");
        }
        else
        {
            attackIcon1.gameObject.SetActive(false);
            attackIcon2.gameObject.SetActive(false);
        }

        attackInfo = info;

        lockObject.SetActive(false);
        UnlockObject.SetActive(false);
        attackDescription.gameObject.SetActive(true);
        attackDescription.text = info.description;

        // The level is written back into info so that later code reading attackInfo.level sees the
        // level for this character rank.
        int unlockRank = charSkInfo.GetAbilityUnlockRank(code);
        abilityLevel = charSkInfo.GetAbilityLevel(info.id, characterRank);
        attackInfo.level = abilityLevel;

        unlockGestureName.text = _gestureName;

        // Non-gesture abilities are labelled with the localized "drag_drop" text rather than a
        // gesture name.
        if(info.isNonGestureAbility > 0)
        {
            unlockGestureName.text = LocalizationManager.Instance.GetText("drag_drop");
        }

        // The ability is locked while its unlock rank is above the character's rank. For example,
        // with unlockRank 3 and characterRank 2, the lock panel shows the localized "unlocks at
        // rank" text followed by "3". Only this branch sets description. panelObj is moved under
        // whichever panel ends up visible.
        if (unlockRank > characterRank)
        {
            lockObject.SetActive(true);
            UnlockObject.SetActive(false);
            lockGestureName.text = _gestureName;
            leveltext.text = LocalizationManager.Instance.GetText("unlocksAtRank") + " " + unlockRank.ToString();
            if (info.isNonGestureAbility > 0)
            {
                lockGestureName.text = LocalizationManager.Instance.GetText("drag_drop");
            }
            description.text = info.gestureDesciption;
            panelObj.transform.SetParent(lockObject.transform);
        }
        else
        {
            lockObject.SetActive(false);
            UnlockObject.SetActive(true);
            panelObj.transform.SetParent(UnlockObject.transform);
        }
        setUI();
    }

    /// <summary>
    /// Fills the header labels and then builds the damage entries; attackInfo must already be set
    /// by Init.
    /// </summary>
    void setUI()
    {
        titletext.text = _gestureName;

        // Non-gesture abilities take their title from the localized type of the first damage
        // entry, so Damages needs at least one element here.
        if(attackInfo.isNonGestureAbility > 0)
        {
            titletext.text = Utility.GetLocalizedDamageType(attackInfo.Damages[0].damageType);
        }
        // For example, a cooldownTime of 5 shows "5 " followed by the localized "secs" text.
        coolDownTimeText.text = attackInfo.cooldownTime.ToString() + " " + LocalizationManager.Instance.GetText("secs");
        UnlockLevelText.text = LocalizationManager.Instance.GetText("level") + " " + abilityLevel.ToString();

        setAbilityUI();
        // Each label gets a leading space. A trigger type not listed here leaves everyOneText
        // unchanged.
        switch (attackInfo.triggerType)
        {
            case AttackTrigger.TriggerType.Self: everyOneText.text = " " + LocalizationManager.Instance.GetText("self"); break;
            case AttackTrigger.TriggerType.Enemy: everyOneText.text = " " + LocalizationManager.Instance.GetText("enemy"); break;
            case AttackTrigger.TriggerType.Center: everyOneText.text = " " + LocalizationManager.Instance.GetText("center"); break;
            case AttackTrigger.TriggerType.Friend: everyOneText.text = " " + LocalizationManager.Instance.GetText("allies"); break;
            case AttackTrigger.TriggerType.AOE: everyOneText.text = " " + LocalizationManager.Instance.GetText("aoe"); break;
        }
    }

    /// <summary>
    /// Rebuilds the damage entries from attackInfo.Damages by cloning staticObj, then sets the mojo
    /// cost, usage count and, for non-gesture abilities, the action icons.
    /// </summary>
    void setAbilityUI()
    {
        string name = string.Empty;

        // On a repeat call, the old clones are destroyed and the template is reactivated. The
        // previous call left the template inactive, and Instantiate copies that state, so clones
        // of an inactive template would stay hidden.
        if (abilityObjs != null && abilityObjs.Count > 0)
        {
            foreach (GameObject g in abilityObjs)
            {
                Destroy(g);
            }
            abilityObjs.Clear();
            staticObj.SetActive(true);
        }
        else
        {
            abilityObjs = new List<GameObject>();
        }

        for (int i = 0; i < attackInfo.Damages.Count(); i++)
        {
            name = attackInfo.Damages[i].damageType.ToString();

            // Each clone is placed under the template's parent and given the template's local
            // scale.
            GameObject g = Instantiate(staticObj);
            g.transform.SetParent(staticObj.transform.parent);
            g.transform.localScale = new Vector3(staticObj.transform.localScale.x, staticObj.transform.localScale.y, staticObj.transform.localScale.z);

            // Entries are laid out in rows of three, 150 units apart, with the second row 105
            // units lower. For example, i = 2 sits at template x + 300, and i = 4 sits at x + 150,
            // y − 105. Only indices 0 to 5 get a position here.
            if (i == 0)
            {
                g.transform.localPosition = new Vector3(staticObj.transform.localPosition.x, staticObj.transform.localPosition.y, staticObj.transform.localPosition.z);
            }
            else if (i > 0 && i < 3)
            {
                float val = i * 150;
                float xVal = (val + staticObj.transform.localPosition.x);
                g.transform.localPosition = new Vector3(xVal, staticObj.transform.localPosition.y, staticObj.transform.localPosition.z);
            }
            else if (i >= 3 && i < 6)
            {
                float val = ((i - 3) * 150);
                float xVal = (val + staticObj.transform.localPosition.x);
                float yVal = staticObj.transform.localPosition.y - 105.0f;
                g.transform.localPosition = new Vector3(xVal, yVal, staticObj.transform.localPosition.z); 
            }

            // The icon sprite is looked up by the damage type's enum name in this folder.
            var path = "UI/AbilityPanelIcons/ability-2/";
            Image _image = g.GetComponent<Image>();
            // The template is expected to have children in this order: an increase marker, a
            // decrease marker and a text label.
            GameObject increaseObj = g.transform.GetChild(0).gameObject;
            GameObject decreaseObj = g.transform.GetChild(1).gameObject;
            Text text = g.transform.GetChild(2).GetComponent<Text>();

            if (_image != null)
            {
                _image.sprite = Resources.Load<Sprite>(path + name);
            }

            switch (attackInfo.Damages[i].damageType)
            {
                // For example, a damage of 3 shows "X3" with "DMG" on the next line.
                case AttackDamage.DamageType.Damage:
                    if (text != null)
                    {
                        text.text = "X" + attackInfo.Damages[i].damage.ToString()+"\n"+"DMG";
                    }
                    break;
                case AttackDamage.DamageType.AttackBuffs:
                case AttackDamage.DamageType.DamageBooster:
                case AttackDamage.DamageType.Resistance:
                    // Resistance takes the shield sprite instead of the one loaded by type name
                    // above.
                    if (attackInfo.Damages[i].damageType == AttackDamage.DamageType.Resistance)
                    {
                        path = "UI/AbilityPanelIcons/Shield";
                        _image.sprite = Resources.Load<Sprite>(path);
                    }
                    // A value of zero or more shows the increase marker; a negative value shows
                    // the decrease marker.
                    if (attackInfo.Damages[i].damage >= 0)
                    {
                        if (increaseObj != null)
                        {
                            increaseObj.SetActive(true);
                        }
                    }
                    else
                    {
                        if (decreaseObj != null)
                        {
                            decreaseObj.SetActive(true);
                        }
                    }
                    if (text != null)
                    {
                        // The damage is a fraction shown as a percent. For example, 0.25 over 2
                        // turns gives "25%" and "2 Turns"; 0 or 1 turn uses the singular "Turn".
                        if (attackInfo.Damages[i].noOfTurns == 0 || attackInfo.Damages[i].noOfTurns == 1)
                        {
                            text.text = attackInfo.Damages[i].damage * 100 + "%" + "\n" + attackInfo.Damages[i].noOfTurns + " Turn";
                        }
                        else
                        {
                            text.text = attackInfo.Damages[i].damage * 100 + "%" + "\n" + attackInfo.Damages[i].noOfTurns + " Turns";
                        }
                    }
                    break;

                // Cooldown entries keep the template's text unchanged.
                case AttackDamage.DamageType.Cooldown:
                    break;
                case AttackDamage.DamageType.Heal:
                    if (text != null)
                    {
                        // Heal shows the raw value as a percent, for example 20 becomes "+20 %".
                        text.text = "+" + attackInfo.Damages[i].damage.ToString()+" "+"%";
                    }
                    break;
                // Shield and Taunt show only the turn count, and the label is moved to local x 60.
                case AttackDamage.DamageType.Shield:
                case AttackDamage.DamageType.Taunt:
                    if (text != null)
                    {
                        if (attackInfo.Damages[i].noOfTurns == 0 || attackInfo.Damages[i].noOfTurns == 1)
                        {
                            text.text = attackInfo.Damages[i].noOfTurns.ToString() + " " + "Turn";
                        }
                        else
                        {
                            text.text = attackInfo.Damages[i].noOfTurns.ToString() + " " + "Turns";
                        }
                        text.transform.localPosition = new Vector3(60, text.transform.localPosition.y, text.transform.localPosition.z);
                    }
                    break;
                case AttackDamage.DamageType.Stun:
                    if (text != null)
                    {
                        // For example, a damage of 2 shows "+2 sec" with "Stun" on the next line.
                        text.text = "+" + attackInfo.Damages[i].damage.ToString() + " sec" + "\n" + "Stun";
                    }
                    break;
            }
            abilityObjs.Add(g);
        }
        // The template is hidden so that only the clones show; the next call reactivates it before
        // cloning.
        staticObj.SetActive(false);

        // A positive mana cost is shown; otherwise the panel holding the mojo count is hidden.
        if(attackInfo!=null && attackInfo.manaNeededToPerform > 0)
        {
            MojoCountText.text = attackInfo.manaNeededToPerform.ToString();
        }
        else
        {
            MojoCountText.transform.parent.gameObject.SetActive(false);
        }

        // For example, a MaxUsage of 2 shows "X2"; zero or less hides the count's parent panel.
        countText.text = "X" + attackInfo.MaxUsage.ToString();
        if (attackInfo.MaxUsage <= 0)
        {
            countText.transform.parent.gameObject.SetActive(false);
        }

        if(attackInfo.isNonGestureAbility > 0)
        {
            setActiveAbilityUI();
        }
    }

    /// <summary>
    /// Replaces the gesture icons with action and ability icons named after the first damage type.
    /// For the two special character ids, a Damage type uses the "Slash_3" image instead. The icon
    /// background is red for Enemy or AOE targets and blue for all others.
    /// </summary>
    void setActiveAbilityUI()
    {
        string path = "UI/AbilityPanelIcons/action/";
        attackIcon1.sprite = Resources.Load<Sprite>(path + attackInfo.Damages[0].damageType.ToString());
        if (characterSKInfo.id == "o1160" || characterSKInfo.id == "o1314")
        {
            if(attackInfo.Damages[0].damageType == AttackDamage.DamageType.Damage)
            {
                attackIcon1.sprite = Utility.GetImageFromPath("Images/UI/Ability/Slash_3");
            }
        }

        attackIcon1.SetNativeSize();

        path = "UI/AbilityPanelIcons/ability/";
        attackIcon2.sprite = Resources.Load<Sprite>(path + attackInfo.Damages[0].damageType.ToString());

        activeAbilitybg.gameObject.SetActive(true);

        switch (attackInfo.triggerType)
        {
            case AttackTrigger.TriggerType.Enemy:
            case AttackTrigger.TriggerType.AOE:
                path = "UI/AbilityPanelIcons/action/red";
                break;
            default:
                path = "UI/AbilityPanelIcons/action/blue";
                break;
        }

        activeAbilityIconbg.sprite = Resources.Load<Sprite>(path);
        activeAbilityIconbg.gameObject.SetActive(true);
    }
}
