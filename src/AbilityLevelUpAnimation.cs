/*
 * Fills one row of an ability panel from an AttackInfo. Init picks the gesture icons, works out
 * the ability level for the character's rank and stores it on the info. It then calls setUI, which
 * writes the title, target label, cooldown, level and turn count. setUI hands the first damage
 * entry to setAbilityUI for the effect text and icon. For non-gesture abilities,
 * setActiveAbilityUI then swaps the gesture icons for damage-type icons on a colored background.
 * setUI reads attackInfo and _gestureName, so it only works after Init has set both.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AbilityLevelUpAnimation : MonoBehaviour {
    public Image attackIcon1;
    public Image attackIcon2;
    public Image activeAbilitybg;
    public Image activeAbilityIconbg;
    public Text titletext;
    public Text everyOneText;
    public Text coolDownTimeText;
    public Text attackDescription;
    public Text UnlockLevelText;
    public GameObject bgObject;
    public Text DamageText;
    public Text countText;
    public Image AttackIcon;
    private AttackInfo attackInfo;
    public CharacterInfo characterSKInfo;
    private int abilityLevel;

    private string _gestureName;

    /// <summary>
    /// indexCount is the row's position in its list. charSkInfo provides the level lookup.
    /// showAnimation is accepted but not read here.
    /// </summary>
    public void Init(string code, AttackInfo info, int characterRank, int indexCount, CharacterInfo charSkInfo, bool showAnimation) {
        characterSKInfo = charSkInfo;
        // Rows with an even index hide their background, so rows 0, 2, 4 are plain and rows 1, 3,
        // 5 keep it, giving alternating stripes.
        if (indexCount % 2 == 0) {
            bgObject.SetActive(false);
        }
        int animId = info.gestureType;
        _gestureName = Utility.CheckImageNameBasedOnGestureType(animId);
        // An empty gesture name means there is no gesture art, so both icons are hidden. For
        // non-gesture abilities, setActiveAbilityUI turns them back on later with damage-type
        // sprites.
        if (_gestureName != string.Empty) {
            attackIcon1.sprite = Utility.GetImageFromPath("Images/UI/Ability/" + _gestureName + "_3");
            attackIcon2.sprite = Utility.GetImageFromPath("Images/UI/Ability/" + _gestureName + "_2");
        } else {
            attackIcon1.gameObject.SetActive(false);
            attackIcon2.gameObject.SetActive(false);
        }
        attackInfo = info;
        attackDescription.gameObject.SetActive(true);
        attackDescription.text = info.description;
        // The level depends on both the ability id and the character's rank. It is written into
        // attackInfo.level before setUI so the panel shows that level.
        abilityLevel = charSkInfo.GetAbilityLevel(info.id, characterRank);

        attackInfo.level = abilityLevel;
        setUI();
    }

    private void setUI() {
        titletext.text = _gestureName;
        // Non-gesture abilities are titled by the localized type of their first damage entry
        // instead of the gesture name.
        if (attackInfo.isNonGestureAbility > 0) {
            titletext.text = Utility.GetLocalizedDamageType(attackInfo.Damages[0].damageType);
        }
        // The target label sits right of the title, centered at -201 plus half the title's
        // preferred width. For example, a 100-unit-wide title puts it at x = -151.
        everyOneText.GetComponent<RectTransform>().localPosition = new Vector3(-201f + titletext.preferredWidth / 2, 44f, 0f);
        coolDownTimeText.text = attackInfo.cooldownTime.ToString() + " " + LocalizationManager.Instance.GetText("secs");
        // The level label follows the target label: its x is the label's x minus 10 plus half the
        // label's preferred width.
        UnlockLevelText.GetComponent<RectTransform>().localPosition = new Vector3(everyOneText.transform.localPosition.x - 10 + everyOneText.preferredWidth / 2, 44f, 0f);
        UnlockLevelText.text = LocalizationManager.Instance.GetText("level") + abilityLevel.ToString();
        setAbilityUI();
        countText.text = attackInfo.NoOfTurns.ToString();
        // A turn count of zero or less hides the whole counter, including its parent container.
        if (attackInfo.NoOfTurns <= 0) {
            countText.transform.parent.gameObject.SetActive(false);
        }
        // Each known trigger type gets a localized target word with a leading space. Any other
        // type leaves the label's text unchanged.
        switch (attackInfo.triggerType) {
            case AttackTrigger.TriggerType.Self:
                everyOneText.text =  " " + LocalizationManager.Instance.GetText("self");
                break;
            case AttackTrigger.TriggerType.Enemy:
                everyOneText.text = " " + LocalizationManager.Instance.GetText("enemy");
                break;
            case AttackTrigger.TriggerType.Center:
                everyOneText.text = " " + LocalizationManager.Instance.GetText("center");
                break;
            case AttackTrigger.TriggerType.Friend:
                everyOneText.text =  " " + LocalizationManager.Instance.GetText("allies");
                break;
            case AttackTrigger.TriggerType.AOE:
                everyOneText.text = " " + LocalizationManager.Instance.GetText("aoe");
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// The effect text depends on the first damage entry's type. Damage 40 shows "+40". Buff and
    /// booster values are fractions scaled by 100, so 0.25 shows "+25 %". Heal, Cooldown and
    /// Resistance already hold percents, so 30 shows "+30 %". Stun 2 shows "+2 sec". Shield and
    /// Taunt show no value, and types not listed keep the empty string.
    /// </summary>
    private void setAbilityUI() {
        string damage = string.Empty;
        bool isSuperDamage = false;
        switch (attackInfo.Damages[0].damageType) {
            case AttackDamage.DamageType.Damage:
                damage = "+" + attackInfo.Damages[0].damage.ToString();
                isSuperDamage = true;
                break;
            case AttackDamage.DamageType.AttackBuffs:
            case AttackDamage.DamageType.DamageBooster:
                damage = "+" + (attackInfo.Damages[0].damage * 100) + " %";
                isSuperDamage = true;
                break;
            case AttackDamage.DamageType.Heal:
            case AttackDamage.DamageType.Cooldown:
            case AttackDamage.DamageType.Resistance:
                damage = "+" + attackInfo.Damages[0].damage + " %";
                isSuperDamage = true;
                break;
            case AttackDamage.DamageType.Shield:
            case AttackDamage.DamageType.Taunt:
                damage = "";
                isSuperDamage = true;
                break;
            case AttackDamage.DamageType.Stun:
                damage = "+" + attackInfo.Damages[0].damage + " sec";
                isSuperDamage = true;
                break;
        }
        // Sprites are looked up by the damage type's enum name. If no sprite has that name, the
        // generic Damage sprite is loaded instead.
        string path = "UI/AbilityPanelIcons/ability-2/";
        AttackIcon.sprite = Resources.Load<Sprite>(path + attackInfo.Damages[0].damageType.ToString());
        if (AttackIcon.sprite == null) {
            path = "UI/AbilityPanelIcons/ability-2/Damage";
            AttackIcon.sprite = Resources.Load<Sprite>(path);
        }
        DamageText.text = damage;
        // The up arrow is a child named "upArrow" of the damage text's parent, and it must exist
        // under that name.
        if (isSuperDamage) {
            DamageText.transform.parent.Find("upArrow").gameObject.SetActive(true);
        }
        if (attackInfo.isNonGestureAbility > 0) {
            setActiveAbilityUI();
        }
    }

    /// <summary>
    /// Uses the "action" folder for the large icon, shown at its native size, and the "ability"
    /// folder for the small one. Both are keyed by the first damage type.
    /// </summary>
    private void setActiveAbilityUI() {
        string path = "UI/AbilityPanelIcons/action/";
        attackIcon1.sprite = Resources.Load<Sprite>(path + attackInfo.Damages[0].damageType.ToString());
        attackIcon1.SetNativeSize();
        attackIcon1.gameObject.SetActive(true);

        path = "UI/AbilityPanelIcons/ability/";
        attackIcon2.sprite = Resources.Load<Sprite>(path + attackInfo.Damages[0].damageType.ToString());
        attackIcon2.gameObject.SetActive(true);
        activeAbilitybg.gameObject.SetActive(true);

        // Hostile triggers (Enemy, AOE) get the red background and every other trigger gets blue.
        if (attackInfo.triggerType != AttackTrigger.TriggerType.Enemy && attackInfo.triggerType != AttackTrigger.TriggerType.AOE) {
            path = "UI/AbilityPanelIcons/action/blue";
        } else {
            path = "UI/AbilityPanelIcons/action/red";
        }
        activeAbilityIconbg.sprite = Resources.Load<Sprite>(path);
        activeAbilityIconbg.gameObject.SetActive(true);
    }

    private void SetAnimation() {
    }
}
