/*
 * Runs a summon attack. When the caster starts an attack, it triggers an animation and later
 * activates a reusable summon WizardController, created lazily or preloaded. The summon moves from
 * a spawn point to a base position beside or above the caster while fading, and this component
 * hands it its team, health, damages and targets. The summon's OnAttackReady, OnAttackEnd,
 * OnTakeDamage and OnDeathFadeOut events route back here. A counter of finished summon attacks
 * sends it home, and arriving home hides it and ends the caster's attack. The shared state is
 * attackActive, opponents, attackTarget, summonWizard and teamSign; ExecuteAttack only acts after
 * StartAttack or AttackAtPosition has set attackActive.
 */
using UnityEngine;
using System;
using DG.Tweening;

public partial class SummonAttack : MonoBehaviour, IAttack {
    /// <summary>
    /// Selects the position GetSpawnPoint returns and which callback fires the caster's "AttackEnd"
    /// trigger. AtCharacter falls through to the caster's own position.
    /// </summary>
    public enum ESpawnPoint {
        FarScreen,
        FrontOfCharacter,
        AboveCharacter,
        AtCharacter,
    }

    [SerializeField]
    private string attackId;
    public int GestureType { get; set; }

    #region Cooldown Support
    public string AttackId {
        get { return attackId; }
        set { attackId = value; }
    }
    #endregion

    #region Cooldown Support
    private string reactTriggerName;

    public string ReactTriggerName {
        // The getter returns "ReactMajor" whatever value is assigned.
        get { return "ReactMajor"; }
        set { reactTriggerName = value; }
    }
    #endregion

    #region Cooldown Support
    public int AttackCycles { get; set; }
    #endregion

    #region Cooldown Support
    public int CurrentAttackCycle { get; set; }
    #endregion

    #region Cooldown Support
    public int TriggerAtHealh { get; set; }
    #endregion

    #region Cooldown Support
    [SerializeField]
    private string attackCode;
    public string AttackCode {
        get { return attackCode; }
        set { attackCode = value; }
    }
    #endregion

    #region Cooldown Support
    [SerializeField]
    private float cooldownTime;
    public float CooldownTime {
        get { return cooldownTime; }
        set { cooldownTime = value; }
    }
    #endregion

    #region Cooldown Support
    /// <summary>
    /// Reads as zero; assigned values are discarded.
    /// </summary>
    public float AttackDuration {
        get { return 0f; }
        set { }
    }
    #endregion

    #region Damage Support

    [SerializeField]
    private AttackDamage[] damages;
    public AttackDamage[] Damages {
        get {
            return damages;
        }

        set {
            damages = value;
        }
    }
    #endregion

    #region Damage Support
    [SerializeField]
    private AttackType attackType;

    public AttackType AttackType {
        get {
            return attackType;
        }

        set {
            attackType = value;
        }
    }

    #endregion

    #region Damage Support
    private WizardController.Team triggerTeam;

    public WizardController.Team TriggerTeam {
        get {
            return triggerTeam;
        }

        set {
            triggerTeam = value;
        }
    }
    #endregion

    #region Damage Support
    private int noOfTurns;

    public int NoOfTurns {
        get {
            return noOfTurns;
        }

        set {
            noOfTurns = value;
        }
    }
    #endregion

    /// <summary>
    /// When true, ExecuteAttack does not hook the summon's readiness. Instead, a second StartAttack
    /// or AttackAtPosition made while the attack is active forwards its targets to the summon.
    /// </summary>
    [SerializeField]
    private bool lateExecute;
    public bool LateExecute {
        get { return lateExecute; }
        set { lateExecute = value; }
    }

    /// <summary>
    /// When true, the caster's summonWizard points at the summon from arrival until it heads home
    /// or finishes its death fade. It also disables both the automatic and the late-execute attack
    /// wiring.
    /// </summary>
    [SerializeField]
    private bool isDefense;
    /// <summary>
    /// The summon's SpineFader alpha at spawn and after arriving; leaving fades back to
    /// initialAlpha.
    /// </summary>
    public float initialAlpha;
    public float finalAlpha;
    public string triggerName;
    public GameObject summonPrefab;
    public string parentReactTrigger;
    public string deathReactTrigger;
    public string summonAttackTrigger;
    public string summonIntroTrigger;
    public bool isTaunt;
    public float effectRadius;
    WizardController summonWizard;

    #region TriggerBased

    private AttackTrigger.TriggerType triggerType;

    public AttackTrigger.TriggerType TriggerType {
        get {
            return triggerType;
        }

        set {
            triggerType = value;
        }
    }

    #endregion

    [Header("Shake System")]
    private Constants.Shake shakeType;
    public Constants.CriticalFxType criticalFxType;

    public Constants.Shake ShakeType {
        get {
            return shakeType;
        }

        set {
            shakeType = value;
        }
    }

    public Constants.CriticalFxType CriticalFxType {
        get {
            return criticalFxType;
        }

        set {
            criticalFxType = value;
        }
    }

    public WizardController.IdleState.State introIdle = WizardController.IdleState.State.Walk;
    public WizardController.IdleState.State exitIdle = WizardController.IdleState.State.Walk;
    public float summonHealth;
    /// <summary>
    /// Number of summon attack ends before it returns home; zero means OnAttackEnd never sends it
    /// home.
    /// </summary>
    public int attackCount;
    private int currentattackCount;
    private bool attackActive;
    /// <summary>
    /// Target used whenever opponents is null, or for AOE when the caster holds the matching buff.
    /// </summary>
    private Vector2 attackTarget;
    /// <summary>
    /// When set, Awake builds the hidden summon up front instead of on first ExecuteAttack.
    /// </summary>
    public bool canPreload;

    Animator animator;
    WizardController wizard;

    EffectManager effectManager;

    // Use this for initialization
    void Awake() {
        wizard = GetComponent<WizardController>();
        animator = GetComponent<Animator>();
        currentattackCount = attackCount;
        summonInitScale = summonPrefab.transform.localScale;
        soundEffect = GetComponent<SoundEffect>();
        effectManager = GetComponent<EffectManager>();

        if (canPreload && summonGo == null) {
            InstantiateSummonGo();
        }
    }

    /// <summary>
    /// Parenting with worldPositionStays false makes (200, 0, 0) a local position under the
    /// caster's parent; the object starts inactive.
    /// </summary>
    private void InstantiateSummonGo() {
        summonGo = Instantiate(summonPrefab);
        summonGo.transform.position = new Vector3(200, 0, 0);
        summonGo.SetActive(false);
        summonGo.transform.SetParent(wizard.transform.parent, false);
        summonGo.name = summonPrefab.name + "Summon:" + wizard.name;

    }

    WizardController[] opponents;

    /// <summary>
    /// Starts the attack.
    /// </summary>
    public void StartAttack(WizardController[] wizards) {

        // Only starts when no attack is running and the caster is ready. It stores the targets for
        // ExecuteSummonAttack and rolls a 40% chance of one random voice clip; the integer Range
        // excludes voEffects.Length.
        if (!attackActive && wizard.AttackReady) {
            opponents = wizards;
            animator.SetTrigger(triggerName);
            attackActive = true;

            soundEffect.PlaySound(effectStart);
            float voChance = UnityEngine.Random.Range(0f, 1f);
            if (voChance < 0.4f && voEffects.Length > 0)
                soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
        } else if(lateExecute && attackActive && !isDefense && summonWizard != null) {
            opponents = wizards;
            if (summonWizard.AttackReady) {
                StartSummonAttack();
            } else {
                summonWizard.OnAttackReady -= StartSummonAttack;
                summonWizard.OnAttackReady += StartSummonAttack;
            }
        }
    }

    public void AttackAtPosition(Vector2 pos) {
        if (!attackActive && wizard.AttackReady) {
            attackTarget = pos;
            // Clearing opponents makes ExecuteSummonAttack take the position branch.
            opponents = null;
            animator.SetTrigger(triggerName);
            attackActive = true;
            soundEffect.PlaySound(effectStart);
            float voChance = UnityEngine.Random.Range(0f, 1f);
            if (voChance < 0.4f && voEffects.Length > 0)
                soundEffect.PlaySound(voEffects[UnityEngine.Random.Range(0, voEffects.Length)]);
        } else if (lateExecute && attackActive && !isDefense && summonWizard != null) {
            // Same late-execute forwarding as StartAttack, but targeting a position.
            opponents = null;
            attackTarget = pos;
            if (summonWizard.AttackReady) {
                StartSummonAttack();
            } else {
                summonWizard.OnAttackReady -= StartSummonAttack;
                summonWizard.OnAttackReady += StartSummonAttack;
            }
        }
    }

    /// <summary>
    /// Does nothing for this attack.
    /// </summary>
    public void PlayImpactEffect(int showDamageAtEnd = 0) {
    }

    /// <summary>
    /// Ends the attack.
    /// </summary>
    public void EndAttack() {
        wizard.EndAttack();
    }

    /// <summary>
    /// Unsubscribes first, so one readiness event starts at most one summon attack. With a
    /// summonAttackTrigger set, the caster animation is triggered; otherwise the attack executes at
    /// once.
    /// </summary>
    private void StartSummonAttack() {
        summonWizard.OnAttackReady -= StartSummonAttack;
        if (!string.IsNullOrEmpty(summonAttackTrigger)) {
            animator.SetTrigger(summonAttackTrigger);
        } else {
            ExecuteSummonAttack();
        }
    }

    /// <summary>
    /// Executes the actual attack after a delay.
    /// </summary>
    public void ExecuteSummonAttack() {

        if (summonWizard == null) {
            return;
        }

        IAttack attack = summonWizard.GetComponent<IAttack>();
        // The caster holds a buff when an active ability's id equals attackCode. Combined with
        // AOE, this forces the position attack even if opponents were given.
        bool hasBuff = Array.Find(wizard.activeAbilites, a => a.id == attackCode) != null;

        if (hasBuff && attackType == AttackType.AOE) {
            attack.AttackAtPosition(attackTarget);
        } else {

            if (opponents != null) {
                if (opponents.Length > 0) {
                    // Summons are removed from the targets, which can leave an empty array that is
                    // still passed on. Clearing opponents afterwards makes a later call without
                    // fresh targets use attackTarget.
                    opponents = Array.FindAll(opponents, o => !o.IsSummon);
                    attack.StartAttack(opponents);
                    opponents = null;
                } else {
                    FlipandGoHome();
                }
            } else {
                attack.AttackAtPosition(attackTarget);
            }
        }
    }

    public void ExecuteAttack() {
        // Needs a prior StartAttack or AttackAtPosition; otherwise this does nothing.
        if (!attackActive) {
            return;
        }
        if (summonGo == null) {
            InstantiateSummonGo();
        }

        summonWizard = summonGo.GetComponent<WizardController>();

        // With an intro, the renderer stays hidden while the object activates and is re-enabled by
        // MakeItVisible after 0.1 seconds.
        if (!string.IsNullOrEmpty(summonIntroTrigger)) {
            summonWizard.GetComponent<MeshRenderer>().enabled = false;
            summonWizard.gameObject.SetActive(true);
            Invoke("MakeItVisible", .1f);
            summonWizard.GetComponent<Animator>().SetTrigger(summonIntroTrigger);
        } else {
            summonWizard.gameObject.SetActive(true);
        }

        summonWizard.team = wizard.team;
        summonWizard.summonParent = wizard;

        if (summonWizard.GetComponent<IAttack>() != null) {
            summonWizard.GetComponent<IAttack>().EffectRadius = effectRadius;
        }

        SpineFader spineFader = summonWizard.GetComponent<SpineFader>();

        BoxCollider2D boxCollider2D = GetComponent<BoxCollider2D>();

        // A Right-team caster mirrors everything: teamSign -1 flips the summon's x scale and the
        // horizontal offsets below.
        if(summonWizard.team == WizardController.Team.Right) {
            teamSign = -1;
        }
        summonWizard.transform.localScale = new Vector3(summonInitScale.x * teamSign, summonWizard.transform.localScale.y, summonWizard.transform.localScale.z);

        // Only a non-zero offset axis moves the target; if both are zero, neither nextBasePosition
        // nor position is set. Example for the x branch: caster x 0, collider width 2,
        // finalOffset.x 1.5, Right team gives 0 + (1 + 1.5) * -1 = -2.5.
        if (finalOffset.x != 0 && finalOffset.y != 0) {
            summonWizard.nextBasePosition = new Vector2((transform.position.x + (boxCollider2D.bounds.size.x / 2 + finalOffset.x) * teamSign), transform.position.y + (boxCollider2D.bounds.size.y / 2 + finalOffset.y));
            summonWizard.transform.position = GetSpawnPoint();
        } else if (finalOffset.x != 0) {
            summonWizard.nextBasePosition = new Vector2((transform.position.x + (boxCollider2D.bounds.size.x / 2 + finalOffset.x) * teamSign), transform.position.y);
            summonWizard.transform.position = GetSpawnPoint();
        } else if (finalOffset.y != 0) {
            summonWizard.nextBasePosition = new Vector2(transform.position.x, transform.position.y + (boxCollider2D.bounds.size.y / 2 + finalOffset.y));
            summonWizard.transform.position = GetSpawnPoint();
        }
        summonWizard.team = wizard.team;

        // OnEnterComplete removes this handler itself, so it fires once per entrance.
        summonWizard.OnMoveToNextBaseComplete += OnEnterComplete;
        // MoveToNextBase returns the move duration; the alpha tween uses it, and durations of 0.01
        // or less set the final alpha directly.
        float moveTo = summonWizard.MoveToNextBase(introIdle);

        spineFader.Alpha = initialAlpha;
        if (moveTo > .01f) {
            Go.to(spineFader, moveTo, new GoTweenConfig().
                floatProp("Alpha", finalAlpha, false));
        } else {
            spineFader.Alpha = finalAlpha;
        }


        summonWizard.health = summonHealth;

        IAttack wizardAttack = summonWizard.GetComponent<IAttack>();
        if (wizardAttack != null) {
            // The summon's attack receives this component's damages array.
            wizardAttack.Damages = this.damages;
        }

        summonWizard.transform.SetParent(transform.parent, false);
        // Remove-then-add on each event keeps single handlers when the same summon object is
        // reused across attacks.
        wizard.OnLateDeathUpdate -= OnParentWizardDeath;
        wizard.OnLateDeathUpdate += OnParentWizardDeath;
        summonWizard.OnTakeDamage -= OnTakeDamage;
        summonWizard.OnTakeDamage += OnTakeDamage;
        summonWizard.OnAttackEnd -= OnAttackEnd;
        summonWizard.OnAttackEnd += OnAttackEnd;
        summonWizard.OnDeathFadeOut -= OnDeathAnimationComplete;
        summonWizard.OnDeathFadeOut += OnDeathAnimationComplete;
        // In the default mode, the summon attacks on its own as soon as it reports ready.
        if (!lateExecute && !isDefense) {
            summonWizard.OnAttackReady -= StartSummonAttack;
            summonWizard.OnAttackReady += StartSummonAttack;
        }
        // Selection, attack triggers and AI are switched off, so the summon is driven only through
        // this component.
        summonWizard.GetComponent<SelectionTrigger>().enabled = false;

        AttackTrigger[] attackTriggers = summonWizard.GetComponents<AttackTrigger>();
        CombatAI combatAI = summonWizard.GetComponent<CombatAI>();
        foreach (AttackTrigger trigger in attackTriggers) {
            trigger.enabled = false;
        }

        if (combatAI != null)
            combatAI.enabled = false;


        // A health-only summon (attackCount 0) hides its cooldown bar; an attack-count-only summon
        // hides both bars.
        if (summonHealth != 0 && attackCount == 0) {
            Transform ctTransform = summonWizard.transform.Find("WizardUI/WizardBars/CoolDownTimeBar");
            if (ctTransform != null) {
                ctTransform.gameObject.SetActive(false);
            }
        } else if (attackCount != 0 && summonHealth == 0) {
            Transform hpTransform = summonWizard.transform.Find("WizardUI/WizardBars/HealthBar");
            if (hpTransform != null) {
                hpTransform.gameObject.SetActive(false);
            }

            Transform ctTransform = summonWizard.transform.Find("WizardUI/WizardBars/CoolDownTimeBar");
            if (ctTransform != null) {
                ctTransform.gameObject.SetActive(false);
            }
        }

        // The whole WizardUI root is then hidden when present.
        Transform wizardCanvas = summonWizard.transform.Find("WizardUI");
        if (wizardCanvas != null) {
            wizardCanvas.gameObject.SetActive(false);
        }

        // The caster's animation ends here for AtCharacter and FrontOfCharacter; FarScreen ends it
        // on arrival, and AboveCharacter on exit.
        if (spawnPoint == ESpawnPoint.AtCharacter || spawnPoint == ESpawnPoint.FrontOfCharacter) {
            animator.SetTrigger("AttackEnd");
        }

        wizard.Attack();
    }

    void Update() {

        // Resetting attackActive makes the caster's death fire "AttackEnd" only once.
        if (wizard.IsDead && attackActive) {
            attackActive = false;
            animator.SetTrigger("AttackEnd");
        }
    }

    /// <summary>
    /// The parameter shadows the field. Destroying the summon makes summonGo compare equal to null
    /// under Unity's object equality, so the next ExecuteAttack instantiates a new one.
    /// </summary>
    void OnParentWizardDeath(WizardController wizard) {
        wizard.OnLateDeathUpdate -= OnParentWizardDeath;
        if (summonWizard != null) {
            summonWizard.OnTakeDamage -= OnTakeDamage;
            summonWizard.OnAttackEnd -= OnAttackEnd;
            summonWizard.OnDeathFadeOut -= OnDeathAnimationComplete;
            Destroy(summonWizard.gameObject);
        }
    }

    /// <summary>
    /// Example: with attackCount 3, the third finished summon attack sends it home.
    /// </summary>
    void OnAttackEnd() {
        if (currentattackCount != 0) {
            currentattackCount--;
            if (currentattackCount == 0) {
                FlipandGoHome();
            }
        }
    }

    public void AttackNext() {
    }

    /// <summary>
    /// FarScreen targets the left screen edge for teamSign 1 and the right edge otherwise, then
    /// flips the scale to face away. AboveCharacter returns to the spawn offset. The summon fades
    /// back to initialAlpha over the move, and clearing attackActive allows the next start.
    /// </summary>
    public void FlipandGoHome() {

        BoxCollider2D boxCollider2D = GetComponent<BoxCollider2D>();

        if (spawnPoint == ESpawnPoint.FarScreen) {
            float x = UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(teamSign != 1 ? Screen.width : 0, 0, 0)).x;
            summonWizard.nextBasePosition = new Vector2(x + intialOffset.x, transform.position.y + intialOffset.y);
            summonWizard.transform.localScale = new Vector3(-summonWizard.transform.localScale.x, summonWizard.transform.localScale.y, summonWizard.transform.localScale.z);


        } else if (spawnPoint == ESpawnPoint.AboveCharacter) {
            summonWizard.nextBasePosition = new Vector2(transform.position.x + intialOffset.x, transform.position.y + intialOffset.y);
        }

        summonWizard.OnMoveToNextBaseComplete += OnExitComplete;
        float moveTo = summonWizard.MoveToNextBase(exitIdle);
        Go.to(summonWizard.GetComponent<SpineFader>(), moveTo, new GoTweenConfig().
            floatProp("Alpha", initialAlpha, false));
        if (wizard != null && isDefense) {
            wizard.summonWizard = null;
        }
        attackActive = false;
    }

    /// <summary>
    /// Publishes the defending summon to the caster only once it has arrived.
    /// </summary>
    void OnEnterComplete() {

        if (isDefense) {
            wizard.summonWizard = summonWizard;
        }

        summonWizard.OnMoveToNextBaseComplete -= OnEnterComplete;

        if (spawnPoint == ESpawnPoint.FarScreen) {
            animator.SetTrigger("AttackEnd");
        }
    }

    /// <summary>
    /// Hides the summon, undoes the FarScreen flip so the next entrance starts unflipped, and
    /// refills the counter before ending the caster's attack.
    /// </summary>
    void OnExitComplete() {
        summonWizard.gameObject.SetActive(false);
        summonWizard.OnMoveToNextBaseComplete -= OnExitComplete;
        if (spawnPoint == ESpawnPoint.FarScreen) {
            summonWizard.transform.localScale = new Vector3(-1 * summonWizard.transform.localScale.x, summonWizard.transform.localScale.y, summonWizard.transform.localScale.z);
        }
        currentattackCount = attackCount;
        if (spawnPoint == ESpawnPoint.AboveCharacter) {
            animator.SetTrigger("AttackEnd");
        }

        EndAttack();
    }

    /// <summary>
    /// Any damage to the summon makes the caster play parentReactTrigger.
    /// </summary>
    void OnTakeDamage(float totalDamage, float blockPercentage, TapToBlockComboType isComboAttack, AttackDamage.DamageType damageType, float rate = 0) {
        wizard.React(parentReactTrigger);
    }

    /// <summary>
    /// The wizard parameter here shadows the caster field. The death reaction applies to the
    /// wizard passed in by OnDeathFadeOut; the summonWizard clearing applies to the caster.
    /// </summary>
    void OnDeathAnimationComplete(WizardController wizard) {
        wizard.React(deathReactTrigger);
        attackActive = false;
        if (isDefense) {
            this.wizard.summonWizard = null;
        }
    }

    #region IAttack implementation
    public float EffectRadius {
        get {
            return effectRadius;
        }
        set {
            effectRadius = value;
        }
    }
    #endregion

    [Header("VFX")]
    public GameObject startEffect;
    /// <summary>
    /// Example for FrontOfCharacter: caster x 3, collider width 2, intialOffset.x 0.5, teamSign 1
    /// gives 3 + (1 + 0.5) * 1 = 4.5. AboveCharacter adds half the height plus intialOffset.y, and
    /// FarScreen uses the screen edge chosen by teamSign.
    /// </summary>
    public Vector3 GetSpawnPoint() {
        if (spawnPoint == ESpawnPoint.FarScreen) {
            float x = UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(teamSign != 1 ? Screen.width : 0, 0, 0)).x;
            return new Vector3(x + intialOffset.x, transform.position.y + intialOffset.y, transform.position.z);
        }
        if (spawnPoint == ESpawnPoint.FrontOfCharacter) {
            return new Vector3(transform.position.x + (GetComponent<BoxCollider2D>().bounds.size.x / 2 + intialOffset.x) * teamSign, transform.position.y, transform.position.z);
        }
        if (spawnPoint == ESpawnPoint.AboveCharacter) {
            return new Vector3(transform.position.x + (GetComponent<BoxCollider2D>().bounds.size.x / 2 + intialOffset.x) * teamSign, transform.position.y + GetComponent<BoxCollider2D>().bounds.size.y / 2 + intialOffset.y, transform.position.z);
        }

        return new Vector3(transform.position.x, transform.position.y, transform.position.z);
    }

    private int teamSign = 1;
    public ESpawnPoint spawnPoint;
    [SerializeField] Vector2 finalOffset = Vector2.zero;
    [SerializeField] Vector2 intialOffset = Vector2.zero;

    Vector3 summonInitScale;

    GameObject summonGo;

    SoundEffect soundEffect;

    public AudioClip effectStart;
    public AudioClip effectLoop;
    public AudioClip effectEnd;
    public AudioClip[] voEffects;

    /// <summary>
    /// Called by name through Invoke in ExecuteAttack.
    /// </summary>
    public void MakeItVisible() {
        summonWizard.gameObject.GetComponent<MeshRenderer>().enabled = true;
    }

    /// <summary>
    /// The x offset is mirrored for any team other than Left.
    /// </summary>
    public void PlayStartEffect() {
        if (startEffect != null) {
            IEffect effectObject = effectManager.AddEffect(startEffect, Constants.Shake.None);
            effectObject.StartPos = transform.position + new Vector3(startEffectOffset.x * (wizard.team != WizardController.Team.Left ? -1 : 1), startEffectOffset.y);
            effectObject.Wizard = wizard;
            effectObject.StartEffect();
        }
    }

    Vector2 startEffectOffset = Vector2.zero;
    #region CoolDown Support
    /// <summary>
    /// The speed-up hooks do nothing for this attack.
    /// </summary>
    public void DefaultSpeedUpAnimation() {
    }

    public void DoubleSpeedUpAnimation() {
    }

    public void TrippleSpeedUpAnimation() {
    }
    #endregion
}
