/*
 * Builds and drives the floating UI for one wizard character, whose WizardController sits on this
 * object's parent. Awake spawns the gesture icon, health text and bars prefabs from Resources,
 * then subscribes to the wizard's damage, artifact and death events and the arena's game-over
 * event. Damage events become floating text through the arena's GenerateGameText, placed relative
 * to a hidden cached numeric object. Artifact events spawn copies of shared static effect
 * templates, each destroyed after roughly 1.8 seconds. Init must run after Awake to build that
 * cache and fill the bars, and OnDestroy unsubscribes and removes the objects spawned outside this
 * hierarchy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class WizardUI : MonoBehaviour
{
    public float StandardScale;
    public GameObject GesturePanel;
    WizardController wizard;
    private SelectionTrigger selectionTrigger = null;
    /// <summary>
    /// Hidden instance of the team-specific numeric prefab, parented to the wizard. It is never
    /// shown itself: its position anchors all floating text, and ShowBlockAnim clones it as a
    /// template.
    /// </summary>
    private GameObject attackTextObjectCache = null;
    private GameObject gainTextObjCache = null;
    SpriteRenderer bottomCircle = null;
    private WizardGestureUI wizardGestureUI = null;
    public WizardsBarsUI wizardBarsUI = null;
    public TextMesh characterHealthDisplay = null;
    ArenaManager arena;
    /// <summary>
    /// Inactive effect templates shared by every WizardUI instance; the first Awake that finds one
    /// null creates it in CacheAllArtifact, and the others reuse it.
    /// </summary>
    public static GameObject attackArtifact = null;
    public static GameObject cooldownArtifact = null;
    public static GameObject healthArtifact = null;
    public static GameObject resurectArtifact = null;
    public static GameObject stunArtifact = null;


    /// <summary>
    /// Everything here runs once per wizard, and some steps depend on order, such as parenting to
    /// the wizard before taking a local position, or hiding this object before the bars are
    /// created.
    /// </summary>
    void Awake()
    {
        // Requires this UI to be a direct child of a WizardController object; every later step
        // reads from that wizard.
        wizard = transform.parent.GetComponent<WizardController>();
        selectionTrigger = wizard.GetComponent<SelectionTrigger>();
        arena = FindObjectOfType<ArenaManager>();
        wizard.OnTakeDamage += OnTakeDamage;
        wizard.OnArtifactDamage += OnArtifactDamage;
        name = "WizardUI";
        // BottomCircle is detached and given a 1.5 scale while it has no parent. It is then
        // reparented with worldPositionStays true, so its world scale stays 1.5 whatever the
        // panel's scale is.
        Transform _transform = GesturePanel.transform.Find("BottomCircle");
        if (_transform != null)
        {
            _transform.transform.parent = null;
            _transform.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            _transform.transform.SetParent(GesturePanel.transform, true);
            bottomCircle = _transform.GetComponent<SpriteRenderer>();
            bottomCircle.sortingLayerName = "Characters";
            bottomCircle.sortingOrder = 10;
        }
        // The circle keeps its sorting setup but is hidden right away: renderer off, sprite
        // cleared and Animator off. An Animator component must therefore be present on it.
        if (_transform != null && _transform.GetComponent<SpriteRenderer>() != null)
        {
            _transform.GetComponent<SpriteRenderer>().enabled = false;
            _transform.GetComponent<SpriteRenderer>().sprite = null;
            _transform.GetComponent<Animator>().enabled = false;
        }


        // The gesture icon becomes a child of GesturePanel, gets the wizard through Init, and
        // stays hidden until something else activates it.
        GameObject wizardGestureView = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/Gesture_Icon"));
        wizardGestureView.transform.parent = GesturePanel.transform;
        wizardGestureUI = wizardGestureView.GetComponent<WizardGestureUI>();
        wizardGestureUI.Init(wizard);
        wizardGestureUI.gameObject.SetActive(false);

        CacheAllArtifact();
        // The name/health text is first parented to the wizard so that its localPosition can sit
        // on top of the wizard's BoxCollider2D, using size.y as the height. It is then moved under
        // this UI with worldPositionStays true, which keeps that spot.
        GameObject _characterName = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/CharacterName"));
        _characterName.transform.SetParent(wizard.transform, true);
        BoxCollider2D boxcollider = wizard.GetComponent<BoxCollider2D>();
        _characterName.transform.localPosition = new Vector3(0, boxcollider.size.y, 0);
        _characterName.GetComponent<MeshRenderer>().sortingOrder = 900;
        characterHealthDisplay = _characterName.GetComponent<TextMesh>();
        characterHealthDisplay.text = "100 %";
        _characterName.transform.SetParent(transform, true);
        characterHealthDisplay.transform.localScale = new Vector3(8, 8, 8);
        characterHealthDisplay.gameObject.SetActive(false);
        // Deactivating this object stops Update until something reactivates it, but the event
        // subscriptions made here remain live. Coroutines are therefore started on the wizard or
        // the arena, because an inactive object cannot start them.
        gameObject.SetActive(false);
        // The bars are instantiated without a parent. They are not destroyed with this object, so
        // OnDestroy removes them explicitly.
        GameObject wizardsBarsUIView = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/WizardBars"));
        wizardBarsUI = wizardsBarsUIView.GetComponent<WizardsBarsUI>();
        wizardBarsUI.gameObject.SetActive(false);
        // Bar initialisation is not done inline; it is handed to GameManager.GetDelayed with a
        // 0.3f value.
        GameManager.Instance.GetDelayed(0.3f, () =>
        {
            wizardBarsUI.Init(wizard);
        });
        wizard.OnDeath += OnDeath;
        if (arena != null)
            arena.OnGameOver += OnGameOver;
    }

    /// <summary>
    /// The event passes a wizard, and the bars are hidden only when it is the one this UI belongs
    /// to.
    /// </summary>
    void OnDeath(WizardController wizard)
    {
        if (this.wizard == wizard)
        {
            wizardBarsUI.gameObject.SetActive(false);
        }
    }



    /// <summary>
    /// Hides the gesture panel whichever team the event reports.
    /// </summary>
    void OnGameOver(WizardController.Team team)
    {
        GesturePanel.SetActive(false);
    }


    /// <summary>
    /// Second-stage setup, needed before damage text can appear: it creates the numeric cache if
    /// missing and fills the bars' health and chest values.
    /// </summary>
    public void Init()
    {
        if (attackTextObjectCache == null)
            CacheAttackText();
        wizardBarsUI.SetHealthValues();
        wizardBarsUI.SetTreasureChestUI();
        // Right-team wizards get x scale -8 instead of 8, which mirrors the health text
        // horizontally relative to its parent.
        if (wizard.team == WizardController.Team.Right)
        {
            characterHealthDisplay.transform.localScale = new Vector3(-8, 8, 8);
        }

    }

    /// <summary>
    /// Panel visibility follows selection only while a battle is running and not over; outside that
    /// window the panel keeps whatever state it had.
    /// </summary>
    void Update()
    {
        if (arena.isBattleStarted && !arena.isGameOver)
        {
            // The panel is shown when this wizard is selected, or when it is enemy-selected while
            // the panel is hidden. It is hidden only when neither flag is set. Example: selected
            // false, enemyselected true and the panel already active matches neither branch, so
            // nothing changes.
            if (selectionTrigger != null && (selectionTrigger.selected == true || (selectionTrigger.enemyselected == true && GesturePanel.activeSelf == false)))
            {
                GesturePanel.SetActive(true);
            }
            else if (selectionTrigger.selected == false && selectionTrigger.enemyselected == false && GesturePanel.activeSelf == true)
                GesturePanel.SetActive(false);
        }
    }
    public void UpdateSortingOrder(int sortingOrder, string sortingLayerName)
    {
        if (wizardBarsUI != null)
        {            
            wizardBarsUI.barCanvas.sortingLayerName = sortingLayerName;
            // The bars' canvas goes one step above the given order, so with 5 passed in the bars
            // draw at 6, over anything on order 5 in that layer.
            wizardBarsUI.barCanvas.sortingOrder = sortingOrder + 1;

        }
    }
    /// <summary>
    /// Turns one damage event into floating text. Positive plain damage goes through
    /// generateAttackText; every other combination goes through the switch. All switch branches
    /// read attackTextObjectCache, so Init or an earlier damage text must already have created it.
    /// </summary>
    void OnTakeDamage(float totalDamage, float blockPercentage, TapToBlockComboType isComboAttack, AttackDamage.DamageType damageType, float rate = 0.0f)
    {
        float delay = 0f;
        float generateDelay = 0.35f;
        // Both buff types are remapped by the sign of rate before anything is shown. For example,
        // rate 0.2 becomes DefenceBuffs, while rate 0 or below becomes DefenceDeBuffs.
        if (damageType == AttackDamage.DamageType.AttackBuffs || damageType == AttackDamage.DamageType.DamageBooster)
        {
            damageType = rate > 0 ? AttackDamage.DamageType.DefenceBuffs : AttackDamage.DamageType.DefenceDeBuffs;
        }
        if (totalDamage > 0 && damageType == AttackDamage.DamageType.Damage)
        {
            // The cast truncates toward zero, so 12.7 damage gives "-12".
            string value = "-" + ((int)totalDamage).ToString();
            wizard.StartCoroutine(generateAttackText(value, delay, Color.white, blockPercentage));
            delay += generateDelay;
        }
        else
        {
            // Damage with totalDamage 0 or below has no case here and shows nothing. The other
            // labels appear 0.8 above the anchor at default size, and the buff labels use their
            // own offsets with a 0.65 argument.
            switch (damageType)
            {
                // A shield is announced only when totalDamage is positive, unlike Heal, Stun,
                // Taunt and Cooldown, which always show.
                case AttackDamage.DamageType.Shield:
                    if (totalDamage > 0)
                        arena.StartCoroutine(arena.GenerateGameText(LocalizationManager.Instance.GetText("shield"), attackTextObjectCache.transform.position + new Vector3(0, 0.8f, 0), Color.white));
                    break;
                case AttackDamage.DamageType.Heal:
                    arena.StartCoroutine(arena.GenerateGameText(LocalizationManager.Instance.GetText("heal"), attackTextObjectCache.transform.position + new Vector3(0, 0.8f, 0), Color.white));
                    break;
                case AttackDamage.DamageType.Stun:
                    arena.StartCoroutine(arena.GenerateGameText(LocalizationManager.Instance.GetText("stun"), attackTextObjectCache.transform.position + new Vector3(0, 0.8f, 0), Color.white));
                    break;
                case AttackDamage.DamageType.Taunt:
                    arena.StartCoroutine(arena.GenerateGameText(LocalizationManager.Instance.GetText("taunt"), attackTextObjectCache.transform.position + new Vector3(0, 0.8f, 0), Color.white));
                    break;
                case AttackDamage.DamageType.Cooldown:
                    arena.StartCoroutine(arena.GenerateGameText(LocalizationManager.Instance.GetText("timerBoost"), attackTextObjectCache.transform.position + new Vector3(0, 0.8f, 0), Color.white));
                    break;
                case AttackDamage.DamageType.AttackBuffs:
                    arena.StartCoroutine(arena.GenerateGameText(LocalizationManager.Instance.GetText("attackUp"), attackTextObjectCache.transform.position + new Vector3(2f, -0.45f, 0), Color.white, 0.65f));
                    break;
                case AttackDamage.DamageType.AttackDeBuffs:
                    arena.StartCoroutine(arena.GenerateGameText(LocalizationManager.Instance.GetText("attackDown"), attackTextObjectCache.transform.position + new Vector3(0, 0.3f, 0), Color.white, 0.65f));
                    break;
                case AttackDamage.DamageType.Resistance:
                    // The sign of rate picks the up or down text; rate exactly 0 shows no text.
                    if (rate > 0)
                    {
                        arena.StartCoroutine(arena.GenerateGameText(LocalizationManager.Instance.GetText("DefenceUp"), attackTextObjectCache.transform.position + new Vector3(0f, 0.3f, 0), Color.white, 0.65f));
                    }
                    else if (rate < 0)
                    {
                        arena.StartCoroutine(arena.GenerateGameText(LocalizationManager.Instance.GetText("DefenceDown"), attackTextObjectCache.transform.position + new Vector3(0, 0.3f, 0), Color.white, 0.65f));
                    }
                    break;



            }

        }
    }

    /// <summary>
    /// Builds a red line at the anchor from the truncated damage and the localized lowercase type
    /// name. For example, 45.9 gives "+45 &lt;name&gt; Crit". Type None shows nothing.
    /// </summary>
    void OnCriticalDamage(WizardController.CharacterType type, float damage)
    {
        float delay = 0.35f;
        float generateDelay = 0.35f;

        if (type != WizardController.CharacterType.None)
        {
            // The localization key is the enum name in lowercase, so each CharacterType value
            // except None needs a matching lowercase text entry.
            arena.StartCoroutine(arena.GenerateGameText("+" + ((int)damage) + " " + LocalizationManager.Instance.GetText(type.ToString().ToLower()) + " Crit", attackTextObjectCache.transform.position, Color.red));
            delay += generateDelay;
        }

    }

    /// <summary>
    /// Shows a "-3 secs" style label by cloning the hidden numeric anchor at its own position,
    /// recolouring its Numeric child and activating the clone.
    /// </summary>
    public void ShowBlockAnim()
    {
        GameObject _new = GameObject.Instantiate(attackTextObjectCache, attackTextObjectCache.transform.position, attackTextObjectCache.transform.rotation);
        Text txtAttack = _new.transform.Find("Numeric").GetComponent<Text>();
        txtAttack.color = new Color(27f / 255f, 216f / 255f, 0.96875f);
        // The coroutine runs on the arena, so removal of the clone does not depend on this UI's
        // object staying active.
        arena.StartCoroutine(fadeOutAttackText(txtAttack, Color.white));

        _new.gameObject.SetActive(true);
        txtAttack.text = "-3 " + LocalizationManager.Instance.GetText("secs");

    }

    /// <summary>
    /// Artifact effects start on the wizard with a delay of 0, so generateArtifactText waits its
    /// fixed 0.5 seconds before showing anything.
    /// </summary>
    void OnArtifactDamage(ArtifactInfo info, float damage = 0f)
    {
        float delay = 0f;
        float generateDelay = 0.35f;
        wizard.StartCoroutine(generateArtifactText(info, delay, damage));
        delay += generateDelay;


    }

    /// <summary>
    /// Creates the anchor only once. Left-team wizards use the normal prefab and all others the
    /// Flip variant. It is parented with worldPositionStays false, so the prefab's local transform
    /// is applied relative to the wizard.
    /// </summary>
    public void CacheAttackText()
    {
        if (attackTextObjectCache == null)
        {
            if (wizard.team == WizardController.Team.Left)
            {
                attackTextObjectCache = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/WizardBarNumeric"));
            }
            else
            {
                attackTextObjectCache = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/WizardBarNumericFlip"));
            }
            if (attackTextObjectCache != null)
            {
                attackTextObjectCache.SetActive(false);
                attackTextObjectCache.transform.SetParent(wizard.transform, false);

                if (wizard.GetComponent<Spine.Unity.SkeletonAnimator>() != null)
                {
                    // For Spine characters the anchor sits on the ImpactHeadFx bone. The bone's
                    // skeleton-space WorldX/WorldY go through the wizard's TransformPoint to give
                    // world coordinates, and z is forced to 1. If that bone is missing, the anchor
                    // keeps the prefab's local position.
                    Spine.Bone impactBone = wizard.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone("ImpactHeadFx");
                    if (impactBone != null)
                    {
                        Vector3 position = wizard.transform.TransformPoint(new Vector3(impactBone.WorldX, impactBone.WorldY, 0));
                        Vector2 basePosition = new Vector2(position.x, position.y);
                        attackTextObjectCache.transform.position = new Vector3(basePosition.x, basePosition.y, 1);
                    }
                }
                else
                {
                    // Non-Spine characters get a fixed anchor 2 units above the wizard's origin,
                    // at z 1.
                    attackTextObjectCache.transform.localPosition = new Vector3(0, 2f, 1);

                }
            }
        }
    }

    /// <summary>
    /// Only the block percentage becomes text here, truncated so that 37.5 gives "37% blocked";
    /// nothing appears when blockPercentage is 0 or below. The anchor is ensured before the wait so
    /// that it exists when the text is placed.
    /// </summary>
    IEnumerator generateAttackText(string value, float delay, Color textColor, float blockPercentage)
    {
        if (attackTextObjectCache == null)
            CacheAttackText();

        yield return new WaitForSeconds(delay);

        if (blockPercentage > 0)
            arena.StartCoroutine(arena.GenerateGameText((int)blockPercentage + "% " + LocalizationManager.Instance.GetText("blocked"), attackTextObjectCache.transform.position, Color.white, 0f));
    }


    /// <summary>
    /// Waits in 0.1-second steps while the float counter stays positive, roughly 1.8 seconds in
    /// total. It then destroys the root of the text's hierarchy, which for the unparented clone
    /// from ShowBlockAnim is the clone itself.
    /// </summary>
    IEnumerator fadeOutAttackText(Text txtAttack, Color textColor)
    {
        for (float i = 1.8f; i > 0; i -= 0.1f)
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameObject.Destroy(txtAttack.transform.root.gameObject);
    }

    /// <summary>
    /// Same timed wait as fadeOutAttackText. Artifact copies are instantiated without a parent, so
    /// their root is the copy itself.
    /// </summary>
    IEnumerator DestroyArtifact(GameObject artifactGO)
    {
        for (float i = 1.8f; i > 0; i -= 0.1f)
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameObject.Destroy(artifactGO.transform.root.gameObject);
    }

    /// <summary>
    /// Picks at most one effect per event. Checks run in a fixed order and most branches end the
    /// coroutine with yield break, so earlier rules win. A null info shows nothing.
    /// </summary>
    IEnumerator generateArtifactText(ArtifactInfo info, float delay, float damage = 0f)
    {
        yield return new WaitForSeconds(0.5f + delay);
        Vector2 basePosition;
        GameObject deb;
        // Spine characters get their effects one unit above the ImpactHeadFx bone in world space;
        // other characters use the wizard's CurrentBasePosition.
        if (wizard.GetComponent<Spine.Unity.SkeletonAnimator>() != null)
        {
            Spine.Bone impactBone = wizard.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone("ImpactHeadFx");
            Vector3 position = wizard.transform.TransformPoint(new Vector3(impactBone.WorldX, impactBone.WorldY, 0));
            basePosition = new Vector2(position.x, position.y + 1);
        }
        else
        {
            basePosition = wizard.CurrentBasePosition;
        }





        if (info != null)
        {
            // An OnHit artifact with any Damage entry always ends the coroutine here, even when
            // damage is 0 or below and no effect appears. Its Health or Timer entries are
            // therefore never shown.
            if (info.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnHit)
            {
                var damagers = Array.FindAll(info.artifactDamages, d => d.type == ArtifactInfo.ArtifactDamage.ArtifactType.Damage);
                if (damagers.Length > 0)
                {

                    if (damage > 0)
                    {
                        // The templates are inactive, so every copy starts inactive; the copy is
                        // positioned and filled in before SetActive(true).
                        deb = GameObject.Instantiate(WizardUI.attackArtifact);
                        TextMesh txttimer = deb.transform.Find("TextGrp/Text ").GetComponent<TextMesh>();
                        TextMesh txttimer1 = deb.transform.Find("TextGrp/Text Bg").GetComponent<TextMesh>();
                        deb.transform.position = basePosition;
                        // Unlike OnTakeDamage this does not truncate, so a damage of 12.5 shows "-
                        // 12.5" on both the text and its background copy.
                        txttimer.text = "- " + damage;
                        txttimer1.text = "- " + damage;
                        deb.gameObject.SetActive(true);
                        arena.StartCoroutine(DestroyArtifact(deb));
                    }
                    yield break;
                }
            }
            // Cooldown artifacts need a Timer entry. The damage argument is shown with a plus
            // sign.
            if (info.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnCoolDown)
            {
                var timers = Array.FindAll(info.artifactDamages, d => d.type == ArtifactInfo.ArtifactDamage.ArtifactType.Timer);
                if (timers.Length > 0)
                {
                    deb = GameObject.Instantiate(WizardUI.cooldownArtifact);
                    TextMesh txttimer = deb.transform.Find("%/Numeric").GetComponent<TextMesh>();
                    deb.transform.position = basePosition;
                    txttimer.text = "+ " + damage;
                    deb.gameObject.SetActive(true);
                    arena.StartCoroutine(DestroyArtifact(deb));
                    yield break;
                }

            }
            if (info.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnInitial)
            {
                var health = Array.FindAll(info.artifactDamages, d => d.type == ArtifactInfo.ArtifactDamage.ArtifactType.Health);
                if (health.Length > 0)
                {
                    deb = GameObject.Instantiate(WizardUI.healthArtifact);
                    TextMesh txttimer = deb.transform.Find("Plus/Numeric").GetComponent<TextMesh>();
                    deb.transform.position = basePosition;
                    txttimer.text = "+ " + damage;
                    deb.gameObject.SetActive(true);
                    arena.StartCoroutine(DestroyArtifact(deb));
                    yield break;
                }
            }
            // OnHit health effects are reached only when the OnHit artifact has no Damage entry.
            if (info.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnHit)
            {
                var health = Array.FindAll(info.artifactDamages, d => d.type == ArtifactInfo.ArtifactDamage.ArtifactType.Health);
                if (health.Length > 0)
                {
                    deb = GameObject.Instantiate(WizardUI.healthArtifact);
                    TextMesh txttimer = deb.transform.Find("Plus/Numeric").GetComponent<TextMesh>();
                    deb.transform.position = basePosition;
                    txttimer.text = "+ " + damage;
                    deb.gameObject.SetActive(true);
                    arena.StartCoroutine(DestroyArtifact(deb));
                    yield break;
                }
            }
            // Death-triggered artifacts with a Health entry show the resurrect effect, which has
            // no text.
            if (info.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnDeath)
            {
                var resurect = Array.FindAll(info.artifactDamages, d => d.type == ArtifactInfo.ArtifactDamage.ArtifactType.Health);
                if (resurect.Length > 0)
                {
                    deb = GameObject.Instantiate(WizardUI.resurectArtifact);
                    deb.transform.position = basePosition;
                    deb.gameObject.SetActive(true);
                    arena.StartCoroutine(DestroyArtifact(deb));
                    yield break;
                }
            }
            // OnHit Timer entries show the stun effect 0.75 lower than the others; a base y of 3.0
            // places it at 2.25. This is the last check, so no yield break is needed.
            if (info.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnHit)
            {
                var stun = Array.FindAll(info.artifactDamages, d => d.type == ArtifactInfo.ArtifactDamage.ArtifactType.Timer);
                if (stun.Length > 0)
                {
                    basePosition = new Vector2(basePosition.x, basePosition.y - 0.75f);
                    deb = GameObject.Instantiate(WizardUI.stunArtifact);
                    deb.transform.position = basePosition;
                    deb.gameObject.SetActive(true);
                    arena.StartCoroutine(DestroyArtifact(deb));
                }
            }
        }
    }
    /// <summary>
    /// Unsubscribing stops the wizard's and arena's events from calling into this destroyed UI. The
    /// bars and the wizard's characterBase are destroyed here because neither sits under this
    /// object.
    /// </summary>
    void OnDestroy()
    {
        wizard.OnTakeDamage -= OnTakeDamage;
        wizard.OnArtifactDamage -= OnArtifactDamage;
        wizard.OnDeath -= OnDeath;
        if (arena != null)
            arena.OnGameOver -= OnGameOver;
        if (wizardBarsUI != null)
            Destroy(wizardBarsUI.gameObject);
        if (wizard.characterBase != null)
            Destroy(wizard.characterBase.gameObject);

    }

    /// <summary>
    /// Each template is created only while its static reference is null. Unity reports destroyed
    /// objects as null, so templates lost with a scene are recreated by the next Awake.
    /// </summary>
    void CacheAllArtifact()
    {
        if (attackArtifact == null)
        {
            attackArtifact = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/Artifacts/HammerHit"));
            attackArtifact.SetActive(false);
        }

        if (cooldownArtifact == null)
        {
            cooldownArtifact = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/Artifacts/CoolDownFx"));
            cooldownArtifact.SetActive(false);
        }

        if (healthArtifact == null)
        {
            healthArtifact = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/Artifacts/HealthBonusFx"));
            healthArtifact.SetActive(false);
        }
        if (resurectArtifact == null)
        {
            resurectArtifact = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/Artifacts/ResurrectFx"));
            resurectArtifact.SetActive(false);
        }
        if (stunArtifact == null)
        {
            stunArtifact = (GameObject)Instantiate(Resources.Load("Prefabs/GamePlay/Artifacts/StunFx"));
            stunArtifact.SetActive(false);
        }
    }

    /// <summary>
    /// Delegates to the gesture icon created in Awake, so it can only be called after Awake has
    /// run.
    /// </summary>
    public GameObject GetCurrentGetureObject(GestureRecognizer.GestureType gestureType)
    {
        return wizardGestureUI.GetCurrentGetureObject(gestureType);
    }
}
