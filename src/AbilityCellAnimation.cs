/*
 * Plays upgrade animations for a list of abilities, one ability at a time. Init shows the ability
 * at index count and compares it with a duplicate set one level lower, firing animator triggers
 * for unlock, level-up, cooldown, damage and turn increases. If nothing changed, SetAnimation
 * calls AnimationOver at once; otherwise EndAnimation fires the "end" trigger after three seconds.
 * AnimationOver advances count and runs Init again until the array is used up, then invokes the
 * stored callback and destroys the object. The public Set* methods replace the previous-level
 * values shown at first with the new ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityCellAnimation : MonoBehaviour
{
    public Image attackIcon1, attackIcon2, activeAbilitybg, activeAbilityIconbg;
    public Text titletext, everyOneText, coolDownTimeText, attackDescription, UnlockLevelText, lockGestureName;
    public Text DamageText;
    public Text countText;
    public Image AttackIcon;
    AttackInfo attackInfo;
    AttackInfo previousAttackInfo;
    AttackInfo[] _info;
    public CharacterInfo characterSKInfo;

    int abilityLevel;
    string _gestureName;

    public Animator Levelanimator;
    public Animator PowerAnimator;
    public Animator timeAnimator;
    public Animator endAnimator;
    public Animator timeUseAnimator;
    public Animator UnlockAnimation;
    /// <summary>
    /// Index into _info. Init never resets it, and only AnimationOver advances it, so each Init
    /// call shows _info[count].
    /// </summary>
    int count;
    /// <summary>
    /// Init only overwrites this when it is given a callback, so the repeat calls from
    /// AnimationOver, which pass none, keep the callback from the first call.
    /// </summary>
    System.Action OnamimationDone;

    public Text coolDownValue;
    public Text damageValue;
    /// <summary>
    /// Cleared at the start of Init and set by any trigger that fires; SetAnimation uses it to
    /// choose between advancing at once and waiting.
    /// </summary>
    bool showAnim;
    /// <summary>
    /// Applies Utility's font to all ten labels when one is available.
    /// </summary>
    void Start()
    {
        if (Utility.GetFont() != null)
        {
            var font = Utility.GetFont();
            titletext.font = font;
            everyOneText.font = font;
            coolDownTimeText.font = font;
            attackDescription.font = font;
            UnlockLevelText.font = font;
            lockGestureName.font = font;
            DamageText.font = font;
            countText.font = font;
            coolDownValue.font = font;
            damageValue.font = font;
        }
    }
    /// <summary>
    /// Clears the upgrade-in-progress flag and moves to the next ability. For example, with three
    /// abilities, after the third one count becomes 3, so the callback runs and this object is
    /// destroyed.
    /// </summary>
    public void AnimationOver()
    {
        UIManager.Instance.isCharacterUpgradeInProcess = false;
        count++;
        if (count < _info.Length)
        {
            Init(_info, characterSKInfo.rank, characterSKInfo);
        }
        else
        {
            if (OnamimationDone != null)
            {
                OnamimationDone();
            }
            
            Destroy(gameObject);
        }
    }
    public void EndAnimation()
    {
        endAnimator.SetTrigger("end");
    }
    /// <summary>
    /// info must have an element at index count and at least one damage entry, because setUI and
    /// SetAnimation read Damages[0].
    /// </summary>
    public void Init(AttackInfo[] info, int characterRank, CharacterInfo charSkInfo, System.Action OnAnimationComplete = null)
    {
        showAnim = false;
        if (OnAnimationComplete != null)
        {
            OnamimationDone = OnAnimationComplete;
        }
        _info = info;
        // The previous info is a copy, so it keeps the previous level's cooldown, damage and
        // turns for SetAnimation to compare against.
        attackInfo = _info[count];
        previousAttackInfo = (AttackInfo)_info[count].Duplicate();
        characterSKInfo = charSkInfo;
        abilityLevel = charSkInfo.GetAbilityLevel(attackInfo.id, characterRank);

        int type = attackInfo.gestureType;
        string imageName = Utility.CheckImageNameBasedOnGestureType(type);
        _gestureName = Utility.CheckGestureNameBasedOnGestureType(type);
        // This checks the gesture name rather than the image name to decide whether the gesture
        // icons are shown.
        if (_gestureName != string.Empty)
        {
            attackIcon1.sprite = Utility.GetImageFromPath("Images/UI/Ability/" + imageName + "_3");
            attackIcon2.sprite = Utility.GetImageFromPath("Images/UI/Ability/" + imageName + "_2");
            attackIcon1.gameObject.SetActive(true);
            attackIcon2.gameObject.SetActive(true);
        }
        else
        {
            attackIcon1.gameObject.SetActive(false);
            attackIcon2.gameObject.SetActive(false);
        }

        attackInfo.level = abilityLevel;

        // At level 1, the copy keeps whatever level it had when it was duplicated.
        if (abilityLevel > 1)
        {
            previousAttackInfo.level = abilityLevel - 1;
        }

        attackDescription.gameObject.SetActive(true);
        attackDescription.text = attackInfo.description;

        if (lockGestureName != null)
        {
            lockGestureName.text = _gestureName;
            if (attackInfo.isNonGestureAbility > 0)
            {
                lockGestureName.text = LocalizationManager.Instance.GetText("drag_drop");
            }
        }
        // The unlock rank is looked up by the ability id here, and the unlock trigger fires only
        // when the character's rank equals it exactly.
        var unlockRank = charSkInfo.GetAbilityUnlockRank(attackInfo.id);

        setUI();

        if (characterRank == unlockRank)
        {
            UnlockAnimation.SetTrigger("unlock");
            showAnim = true;

        }

        // On level-up, the label shows the previous level first. For example, an abilityLevel of 3
        // shows level 2 until SetLevelValue replaces it with 3.
        var levelRank = characterSKInfo.GetAbilityLevelUpRank(attackInfo.id, abilityLevel);
        if (characterRank == levelRank)
        {

            Levelanimator.SetTrigger("levelUp");
            var level = 1;
            if (abilityLevel > 1)
            {
                level = abilityLevel - 1;
            }
            UnlockLevelText.text = LocalizationManager.Instance.GetText("level") + " " + level.ToString();
            showAnim = true;
        }
        attackInfo.level = abilityLevel;
        SetAnimation();
    }
    /// <summary>
    /// Compares the new stats with the copy's. For example, a cooldown of 4 against 3 fires
    /// "timeUp" and shows "1".
    /// </summary>
    void SetAnimation()
    {
        if (attackInfo.cooldownTime > previousAttackInfo.cooldownTime)
        {
            timeAnimator.SetTrigger("timeUp");
            coolDownValue.text = (attackInfo.cooldownTime - previousAttackInfo.cooldownTime).ToString();
            showAnim = true;
        }

        // Only the first damage entry is compared.
        if (attackInfo.Damages[0].damage > previousAttackInfo.Damages[0].damage)
        {


            PowerAnimator.SetTrigger("powerUp");
            damageValue.text = (attackInfo.Damages[0].damage - previousAttackInfo.Damages[0].damage).ToString();
            showAnim = true;

        }
        if (attackInfo.NoOfTurns > previousAttackInfo.NoOfTurns)
        {
            timeUseAnimator.SetTrigger("timeUse");

            showAnim = true;

        }
        // Invoke calls EndAnimation by name, so renaming that method would silently stop the end
        // trigger.
        if (!showAnim)
            AnimationOver();
        else
            Invoke("EndAnimation", 3f);
    }

    /// <summary>
    /// Shows the new cooldown in place of the previous value that setUI displayed.
    /// </summary>
    public void SetCooldownValue()
    {
        coolDownTimeText.text = attackInfo.cooldownTime.ToString() + " " + LocalizationManager.Instance.GetText("secs");
    }
    /// <summary>
    /// Shows the new turn count in place of the previous value.
    /// </summary>
    public void SetNumbersOfTurns()
    {
        countText.text = attackInfo.NoOfTurns.ToString();
    }
    public void SetLevelValue()
    {
        UnlockLevelText.text = LocalizationManager.Instance.GetText("level") + " " + abilityLevel.ToString();
    }
    void setUI()
    {
        titletext.text = _gestureName;
        if (attackInfo.isNonGestureAbility > 0)
        {
            titletext.text = Utility.GetLocalizedDamageType(attackInfo.Damages[0].damageType);
        }
        // The target label sits after the title at x = −147 + half the title's width, y = 44, and
        // the level label is placed after the target label in the same way.
        everyOneText.GetComponent<RectTransform>().localPosition = new Vector3(-147 + titletext.preferredWidth / 2, 44, 0);

        // The cooldown and turn count start with the previous values so the animations can reveal
        // the new ones.
        coolDownTimeText.text = previousAttackInfo.cooldownTime.ToString() + " " + LocalizationManager.Instance.GetText("secs");
        UnlockLevelText.GetComponent<RectTransform>().localPosition = new Vector3(everyOneText.transform.localPosition.x - 10 + everyOneText.preferredWidth / 2, 44, 0);

        UnlockLevelText.text = LocalizationManager.Instance.GetText("level") + " " + abilityLevel.ToString();

        setAbilityUI();

        countText.text = previousAttackInfo.NoOfTurns.ToString();
        // Whether the turn panel shows depends on the new turn count, not the previous one.
        if (attackInfo.NoOfTurns <= 0)
        {
            countText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            countText.transform.parent.gameObject.SetActive(true);
        }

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
    /// The text comes from the previous-level first damage. For example, a DamageBooster of 0.2
    /// shows "+20 %" and a Heal of 15 shows "+15 %". A type not listed here leaves the text empty
    /// and does not turn on the up arrow.
    /// </summary>
    void setAbilityUI()
    {
        string damageText = string.Empty;
        bool showUpArrow = false;
        switch (previousAttackInfo.Damages[0].damageType)
        {
            case AttackDamage.DamageType.Damage:
                damageText = "+" + previousAttackInfo.Damages[0].damage.ToString();
                showUpArrow = true;
                break;
            case AttackDamage.DamageType.AttackBuffs:
            case AttackDamage.DamageType.DamageBooster:
                damageText = "+" + previousAttackInfo.Damages[0].damage * 100 + " " + "%";
                showUpArrow = true;
                break;
            case AttackDamage.DamageType.Heal:
            case AttackDamage.DamageType.Cooldown:
            case AttackDamage.DamageType.Resistance:
                damageText = "+" + previousAttackInfo.Damages[0].damage + " " + "%";
                showUpArrow = true;
                break;
            case AttackDamage.DamageType.Shield:
            case AttackDamage.DamageType.Taunt:
                {
                    damageText = string.Empty;
                    showUpArrow = true;
                    break;
                }
            case AttackDamage.DamageType.Stun:
                damageText = "+" + previousAttackInfo.Damages[0].damage + " sec";
                showUpArrow = true;
                break;
        }
        string path = "UI/AbilityPanelIcons/ability-2/";
        AttackIcon.sprite = Resources.Load<Sprite>(path + attackInfo.Damages[0].damageType.ToString());
        // When no sprite exists for the damage type, the "Damage" icon is used instead.
        if (AttackIcon.sprite == null)
        {
            path = "UI/AbilityPanelIcons/ability-2/" + "Damage";
            AttackIcon.sprite = Resources.Load<Sprite>(path);
        }

        DamageText.text = damageText;
        if (showUpArrow)
        {
            // The arrow is found by the child name "upArrow" under DamageText's parent.
            DamageText.transform.parent.Find("upArrow").gameObject.SetActive(true);
        }

        if (attackInfo.isNonGestureAbility > 0)
        {
            setActiveAbilityUI();
        }
    }

    /// <summary>
    /// Swaps in action and ability icons named after the first damage type, and sets a red
    /// background for Enemy or AOE targets and blue for all others.
    /// </summary>
    void setActiveAbilityUI()
    {
        string path = "UI/AbilityPanelIcons/action/";
        attackIcon1.sprite = Resources.Load<Sprite>(path + attackInfo.Damages[0].damageType.ToString());
        attackIcon1.SetNativeSize();
        attackIcon1.gameObject.SetActive(true);
        path = "UI/AbilityPanelIcons/ability/";
        attackIcon2.sprite = Resources.Load<Sprite>(path + attackInfo.Damages[0].damageType.ToString());
        attackIcon2.gameObject.SetActive(true);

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
    /// <summary>
    /// Fires any named trigger on the level animator.
    /// </summary>
    public void PlayAnimation(string triggerName)
    {
        Levelanimator.SetTrigger(triggerName);
    }
}
