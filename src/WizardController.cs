using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using Random = UnityEngine.Random;

/// <summary>
/// Character handler
/// </summary>
public partial class WizardController : MonoBehaviour
{
    /// <summary>
    /// Indicates the character types present in the game
    /// </summary>
    public enum CharacterType
    {
        None,Magic,Might,Fire,Dark,Science,
        Count,
        Any,
        LevelUp
    }
    
    /// <summary>
    /// Defines the callback function used when an attck damages a character
    /// </summary>
    /// <param name="damage">Damage done to the character</param>
    /// <param name="blockPercentage">percentage of Damage reduced or blocked </param>
    /// <param name="isComboAttack">If the attack has some combo associate with it</param>
    /// <param name="damageType">Type of the damage</param>
    public delegate void OnTakeDamageCallBack(float damage, float blockPercentage, TapToBlockComboType isComboAttack,
        AttackDamage.DamageType damageType, float extraDamage);
    
    /// <summary>
    /// Indicated the team
    /// </summary>
    public enum Team
    {
        Left,Right,Both,None
    }
    
    /// <summary>
    /// Event when character can attach
    /// </summary>
    public event Action OnAttackReady;
    /// <summary>
    /// Event when character dies
    /// </summary>
    public event Action<WizardController> OnDeath;
    public event Action<WizardController> OnBasicAttackTutorialCompleted;
    public event Action<WizardController> OnSpecialAttackTutorialCompleted;
    public event Action<WizardController> OnLateDeathUpdate;
    /// <summary>
    /// Event when character fades out
    /// </summary>
    public event Action<WizardController> OnDeathFadeOut;
    /// <summary>
    /// Event when death animations complete
    /// </summary>
    public event Action<WizardController> OnDeathAnimationComplete;
    /// <summary>
    /// Event when attack begins
    /// </summary>
    public event Action OnAttackBegin;
    /// <summary>
    /// Event when attack ends
    /// </summary>
    public event Action OnAttackEnd;
    /// <summary>
    /// Event when character is destroyed
    /// </summary>
    public event Action OnCharacterDestroy;
    /// <summary>
    /// Event when character miss attack
    /// </summary>
    public event Action<WizardController> OnAttackMiss;
    /// <summary>
    /// Event when character moves to next base
    /// </summary>
    public event Action OnMoveToNextBaseComplete;
    /// <summary>
    /// Event when hurt by type modifier
    /// </summary>
    public event Action<CharacterType, float> OnCriticalDamage;
    /// <summary>
    /// event when hit by an artifact's damage
    /// </summary>
    public event Action<ArtifactInfo, float> OnArtifactDamage;
    
    /// <summary>
    /// Indicates whether the character is a summon
    /// </summary>
    [HideInInspector]
    public bool IsSummon { get { return summonParent != null; } }

    /// <summary>
    /// Indicates whether the character is a treasure chest
    /// </summary>
    public bool IsTreasureChest
    {
        get { return isTreasureChest; }
        set { isTreasureChest = value; }
    }

    /// <summary>
    /// Index of the treasure chest
    /// </summary>
    public int ChestIndex
    {
        get { return chestIndex; }
        set { chestIndex = value; }
    }

    /// <summary>
    /// Turn timer of the character
    /// </summary>
    public Timer TurnTimer
    {
        get { return turnTimer; }
    }

    /// <summary>
    /// Position of the character's current base
    /// </summary>
    public Vector2 CurrentBasePosition
    {
        get { return currentBasePosition; }
        set { currentBasePosition = value; }
    }

    /// <summary>
    /// Normalized progress of the turn timer
    /// </summary>
    public float TurnTimerProgress
    {
        get { return turnTimer.NormalizedTime; }
    }

    /// <summary>
    /// Position offset for character's head
    /// </summary>
    public Vector3 headBonePosition = Vector3.zero;

    /// <summary>
    /// Indicates whether the transition between the animations will be interpolated
    /// </summary>
    public bool interpolateAnimations = true;

    /// <summary>
    /// Character health
    /// </summary>
    public float health = 100f;

    /// <summary>
    /// maximum initial health
    /// </summary>
    public float initialHealth = 100f;

    float moveSpeed = 6f;

    /// <summary>
    /// Indicates the character type
    /// </summary>
    public CharacterType characterType;

    /// <summary>
    /// Indicates whether there is an intro jump
    /// </summary>
    public bool introJump = true;

    public AudioSource audioSource;

    /// <summary>
    /// Sound effect component
    /// </summary>
    [HideInInspector]
    public SoundEffect soundEffect;

    /// <summary>
    /// Team of the character
    /// </summary>
    public Team team;

    /// <summary>
    /// Scale of the time updates
    /// </summary>
    public float timeScale = 1.0f;

    /// <summary>
    /// Wrap around time bonus
    /// </summary>
    [HideInInspector]
    public float wraparoundTimerBonus = -1f;

    /// <summary>
    /// Time in seconds to wait before making the charcter ready to attack for the first time
    /// </summary>
    public float initialReadyTime;
    public Animator animator;

    /// <summary>
    /// Whether the taunt turns are added or not
    /// </summary>
    public bool isTauntTurnsAdded;
    Vector3 localPosForUI = Vector3.zero;
    Vector3 localScaleForUI = Vector3.zero;

    /// <summary>
    /// Trigger name for Stun or KnockDown ,It will be filled only when character kill/death is by Stun or KnockDown
    /// </summary>
    string stunOrKnockDownReactTrigger = string.Empty;
    bool canBlock = true;
    
    [SerializeField] public float characterDamage;
    
    public ArtifactInfo[] artifacts;
    public TrickInfo[] tricks;
    public string[] synergies;

    public string uniqueId;
    public string sortingLayerName;

    [HideInInspector]
    public WizardController summonWizard;
    [HideInInspector]
    public GameObject summonGo;

    public List<GameObject> tapToBlockGos;
    public List<KeyValuePair<AttackDamage.DamageType, GameObject>> trickEffects;

    [HideInInspector]
    public bool isMojoAlreadyGiven;
    public bool isbonusAlreadyGiven;

    bool isTreasureChest;
    int chestIndex;
    Timer turnTimer;
    bool attackReady;
    Vector2 currentBasePosition;
    public Vector2 nextBasePosition;

    public string id;
    TutorialController tutorialCOntroller;
    public GameObject arenaIcon;
    public CombatAILevel2 characterAI;
    MeshRenderer meshRenderer;
    public Vector3 startScale = Vector3.zero;
    
    /// <summary>
    /// Character's health
    /// </summary>
    public int HealthPercentage
    {
        get { return (int) (health / initialHealth * 100f); }
    }

    public AttackInfo[] activeAbilites;
    public AttackInfo[] abilitesInfo;
    
    /// <summary>
    /// Find all wizards in the play field computed during each call
    /// </summary>
    /// <param name="team">Team filter for wizards. Both returns wizards from both the teams</param>
    /// <returns>Array of all wizards</returns>
    public static WizardController[] FindAll(Team team = Team.Both)
    {
        if (team == Team.Both)
            return Array.FindAll(FindObjectsOfType<WizardController>(),
                w => w.enabled);
        return Array.FindAll(FindObjectsOfType<WizardController>(),
            w => w.enabled && w.team == team);
    }

    /// <summary>
    /// Finds the character type action type for character
    /// </summary>
    /// <param name="attacker">Attacker type</param>
    /// <param name="opponent">Opponent type</param>
    /// <param name="damage">Damage inflicted by the attacker if normal attack</param>
    /// <returns>Bonus damage as an actual damage number dealt</returns>
    public static float CharacterTypeBonus(CharacterType attacker, CharacterType opponent,float damage)
    {
        return GetFavoriteDamage(WizardController.FavoriteBonus(attacker,opponent),damage);
    }

    public static float GetFavoriteDamage(float favoriteDamageType, float damage)
    {
        float resultDamage = 0f;

        if (Mathf.Abs(favoriteDamageType) > 0f)
        {
            // The integer overload of Random.Range excludes its upper bound, so this picks a whole
            // percentage from 20 to 39 and gives it the sign of the bonus direction. Example: a
            // direction of -2 and a damage of 50, with 30 drawn, returns 50 * (-30/100) = -15.
            resultDamage = UnityEngine.Random.Range(20, 40) * Mathf.Sign(favoriteDamageType);
        }

        // When the direction is zero, resultDamage is still 0 here, so the bonus is always 0 and
        // no random number is drawn.
        resultDamage = damage * (resultDamage / 100);

        return resultDamage;
    }

    /// <summary>
    /// Finds the character type action type for character
    /// </summary>
    /// <param name="attacker">Attacker type</param>
    /// <param name="opponent">Opponent type</param>
    /// <returns>Returns whether the attacker type is in advantage or in disadvantage to the opponent</returns>
    public static bool IsCharacterTypeBonusAvailable(CharacterType attacker, CharacterType opponent)
    {
        bool result = false;

        int value = FavoriteBonus(attacker, opponent);

        // Only a delta of exactly one step counts as a type advantage or disadvantage. Larger
        // deltas still change the damage through GetFavoriteDamage, because that method looks only
        // at the sign.
        if (Mathf.Abs(value) == 1)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Calculates the bonus multipler level for the character type
    /// </summary>
    /// <param name="attacker">Attacker type</param>
    /// <param name="opponent">Opponent type</param>
    /// <param name="damage">Damage inflicted by the attacker if normal attack</param>
    /// <returns>Calculates bonus multipler level for the given attacker and opponent types</returns>
    public static int FavoriteBonus(CharacterType attacker, CharacterType opponent,float damage = 0)
    {
        int result = 0;
              
        // None on either side means there is no type matchup, so the bonus is 0.
        if (opponent == CharacterType.None || attacker == CharacterType.None)
            return result;

        // Science attacking Magic => Not specified in the document
        // We give the science magc a good bonus
        if (attacker == CharacterType.Science && opponent == CharacterType.Magic)
            return 1;

        // Negating attacker minus opponent makes a positive result mean the attacker is favoured.
        // C# keeps the sign of the left operand in %, so the result stays between -4 and 4.
        // Example: Magic(1) against Fire(3) gives -(1-3)=2, and Science(5) against Might(2) gives
        // -3. Only a result of 1 or -1 counts as an advantage in IsCharacterTypeBonusAvailable.
        var delta = ((int)attacker - (int)opponent) * -1;
        delta = delta % 5;
        return delta;
    }

    public static WizardController[] OpponentsInRadius(float range, Team team, Vector2 attackPosition,
        WizardController attackerWizard = null, bool isbombTrick = false)
    {
        // Every collider inside the circle is tested. A null returned from the selector marks a
        // collider that is not a valid target. The team parameter is not used in the opponent
        // filter.
        var colliders = Physics2D.OverlapCircleAll(attackPosition, range);
        return Functional.Select<WizardController, Collider2D>(colliders, obj =>
        {
            if (isbombTrick)
            {
                // A bomb trick only hits characters on the Right team, whoever the attacker is.
                var wc = obj.GetComponent<WizardController>();
                if (wc != null && wc.team == Team.Right)
                {
                    return wc;
                }
            }
            else
            {
                var wc = obj.GetComponent<WizardController>();
                // Treasure chests are never returned as opponents in the normal branch.
                if (wc != null && wc.IsTreasureChest)
                    return null;
                // Without an attacker, nobody counts as being on the same team, so every non-chest
                // character in range is returned.
                bool isSame = (wc != null && attackerWizard != null && wc.team == attackerWizard.team);
                if (isSame) return null;
                return wc;
            }
            return null;
        });
    }
    
    public static WizardController[] FriendsInRadius(float range, Team team, Vector2 attackPosition)
    {
        var colliders = Physics2D.OverlapCircleAll(attackPosition, range);
        return Functional.Select<WizardController, Collider2D>(colliders, obj =>
        {
            var wc = obj.GetComponent<WizardController>();
            if (wc != null && wc.team == team)
            {
                return wc;
            }
            return null;
        });
    }



    /// <summary>
    /// Indicates the character things like jump, move, etc.
    /// </summary>
    public class IdleState
    {
        /// <summary>
        /// Indicates all the animations state
        /// </summary>
        public enum State
        {
            Intro,
            Waiting,
            AttackReady,
            Walk,
            ShieldIdle,
            Taunt
        };

        /// <summary>
        /// Indicates whether to globally interpolate the animation i.e even if the animation say otherwise
        /// </summary>
        bool globalInterpolateAnimations;

        //Debugging stuff
        public GameObject wiz;

        public IdleState(bool interpolateAnimations)
        {
            globalInterpolateAnimations = interpolateAnimations;
        }

        //Weights of various animations
        public float IntroWeight { get; set; }
        public float WaitingWeight { get; set; }
        public float AttackReadyWeight { get; set; }
        public float WalkWeight { get; set; }
        public float ShieldIdleWeight { get; set; }
        public float TauntWeight { get; set; }

        /// <summary>
        /// Indicates the current state of the animation
        /// </summary>
        State state;

        /// <summary>
        /// Tween animations that are currently active
        /// </summary>
        List<GoTween> tweens = new List<GoTween>();

        /// <summary>
        /// Get the current state
        /// </summary>
        /// <returns></returns>
        public State Get()
        {
            return state;
        }

        public void Set(State state, bool interpolateAnimations = true, float time = 0.25f)
        {
            this.state = state;

            //Get the weight that shall be changed to 1
            var setter = state.ToString() + "Weight";

            //Get the weights that shall be 0
            var others = Functional.Select(Enum.GetNames(typeof(State)), (name) =>
            {
                var otherSetter = name + "Weight";
                return otherSetter == setter ? null : otherSetter;
            });

            //Calculate the actual time to interpolate
            float actualTime = (interpolateAnimations && globalInterpolateAnimations) ? time : 0.01f;

            // Running weight tweens are destroyed first, so an earlier Set cannot keep pushing a
            // weight after the new target is chosen.
            foreach (var i in tweens)
            {
                if (i != null)
                    i.destroy();
            }
            tweens.Clear();
            tweens.Add(Go.to(this, actualTime, new GoTweenConfig().floatProp(setter, 1)));
            // All other weights are driven to 0 in the same time, so the weights always head
            // toward a one-hot blend.
            Array.ForEach(others, (otherSetter) =>
            {
                tweens.Add(Go.to(this, actualTime, new GoTweenConfig().floatProp(otherSetter, 0)));
            });
        }
    }

    /// <summary>
    /// Idle state and associated animations
    /// </summary>
    IdleState idleState;

    [HideInInspector]
    public IEffect ambientEffect;

    /// <summary>
    /// Sets the idle state of the character
    /// </summary>
    public void SetIdleState(IdleState.State state, bool interpolateAnimation = true, float time = 0.25f)
    {
        idleState.Set(state, interpolateAnimation, time);
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        soundEffect = GetComponent<SoundEffect>();
        arenaManager = FindObjectOfType<ArenaManager>();
        skAnimator = GetComponent<SkeletonAnimator>();
        tutorialCOntroller = TutorialController.Instance;
        selectionTrigger = GetComponent<SelectionTrigger>();
        tapToBlockGos = new List<GameObject>();
        meshRenderer = GetComponent<MeshRenderer>();
        trickEffects = new List<KeyValuePair<AttackDamage.DamageType, GameObject>>();
        sortingLayerName = "Characters";

        //Replace the basic AI with the level 2 AI
        var combatAI = GetComponent<CombatAI>();
        if (combatAI != null)
        {
            characterAI = transform.gameObject.AddComponent<CombatAILevel2>();
            characterAI.attackDelayRange = combatAI.attackDelayRange;
            Destroy(combatAI);
        }

        currentBasePosition = new Vector2(transform.position.x, transform.position.y);
        // The timer is added at runtime, so it exists before any Init, InitAtStart or move method
        // subscribes to its events.
        turnTimer = gameObject.AddComponent<Timer>();
        turnTimer.OnStuned += OnStuned;
        turnTimer.OnResumeStun += OnResumeStun;
        idleState = new IdleState(interpolateAnimations);
        idleState.wiz = gameObject;
        gui = GetComponentInChildren<WizardUI>();
        renderers = GetComponentsInChildren<Renderer>();
        SetSortingLayer("Characters");
        AddDamageHandler();
        // The UI's local position is captured here so SetUIActive can restore it after the UI is
        // detached from this object. Its scale is captured with its set-up, at InitAtStart or, for
        // a fighter that joins later (a later wave, a summon, a replacement), at the first SetUIActive.
        if (gui != null)
        {
            localPosForUI = gui.transform.localPosition;
        }
    }

    /// <summary>
    /// Initializes the damage handler and the selection effect
    /// </summary>
    public void Init()
    {
        damageHandler.Init();
        if (team == Team.Left)
        {
            selectionEffectPrefab = Resources.Load("Prefabs/GamePlay/SelectionEffectOfCharacter") as GameObject;
        }
        else
        {
            selectionEffectPrefab = Resources.Load("Prefabs/GamePlay/SelectionEffectOfEnemy") as GameObject;
        }
    }

    /// <summary>
    /// Makes sure the character has a damage handler
    /// </summary>
    void AddDamageHandler()
    {
        damageHandler = GetComponent<DamageHandler>();
        if (damageHandler == null)
        {
            damageHandler = transform.gameObject.AddComponent<DamageHandler>();
        }
    }

    /// <summary>
    /// Kill ambient effect
    /// </summary>
    void KillAmbientEffect()
    {
        if (ambientEffect != null)
        {
            ambientEffect.EndEffect();
            // The effect's GameObject is destroyed only when the effect is a MonoBehaviour. The
            // reference is cleared either way.
            if (ambientEffect as MonoBehaviour != null)
                Destroy((ambientEffect as MonoBehaviour).gameObject);
            ambientEffect = null;
        }
    }

    /// <summary>
    /// The full-timer visual plays first. After 0.4s this wizard is selected, and after another
    /// 0.5s the action runs. Summons skip the cooldown bar effect.
    /// </summary>
    IEnumerator WizardEffectsOnTimerFull(System.Action action)
    {
        if (!IsSummon)
        {
            gui.wizardBarsUI.CoolDownFull(gui.wizardBarsUI);
        }

        yield return new WaitForSeconds(0.4f);

        arenaManager.TurnHadler.SelectWizard(this);
        yield return new WaitForSeconds(0.5f);

        action();
    }

    
    /// <summary>
    /// Called when the timer goes full
    /// </summary>
    void HandleAttackReady()
    {
        // A stunned character never becomes attack-ready from a timeout.
        if (IsStunning)  return;
        attackReady = true;
        isHighlighted = true;

        // All other timers are stopped, so only this wizard can act during its turn.
        arenaManager.TurnHadler.StopAllWizardTimers(this);

        StartCoroutine(WizardEffectsOnTimerFull(() =>
        {
            if(!tutorialCOntroller.isActiviAbilityTutorial)
                arenaManager.ArenaGameUI.InitializeAbilities(this);

            // Shield and taunt idles are kept when the wizard becomes ready. Any other idle
            // switches to AttackReady.
            if(idleState.Get() == IdleState.State.ShieldIdle) {
                idleState.Set(IdleState.State.ShieldIdle, true, 0.25f);
            } else if(idleState.Get() == IdleState.State.Taunt) {
                idleState.Set(IdleState.State.Taunt, true, 0.25f);
            }else {
                idleState.Set(IdleState.State.AttackReady, true, 0.25f);
            }

            KillAmbientEffect();
            // The turn passes this wizard's own turn list and itself, so every non-taunt effect on
            // it advances by one turn.
            RemoveTurn(turns, this);
            if (OnAttackReady != null)
            {
                OnAttackReady();
            }
            // A Left-team wizard in turn-based mode gets player input: the enemy selection, the
            // touch collider and character details. The block button is disabled while it acts.
            if (team == Team.Left && arenaManager != null && arenaManager.TurnHadler != null && arenaManager.turnbasedSystem)
            {
                arenaManager.ShowHighlightedCircle(this);
                arenaManager.SelectEnemyToAttack(Team.Right);
                if(arenaManager.isMojoTutorialAvailable()){
                    arenaManager.TurnHadler.turnBasedGestureCheck = true;
                }else{
                    arenaManager.TurnHadler.turnBasedGestureCheck = false;
                }
                
                arenaManager.touchController.boxCollider2D.enabled = true;
                if (arenaManager.tapToBlockButton != null)
                {
                    arenaManager.tapToBlockButton.interactable = false;
                    arenaManager.forceDisablingBlockBtn = true;
                }
                if (arenaManager.ScreenDarkening != null && arenaManager.ScreenDarkening.activeSelf)
                {
                    arenaManager.ScreenDarkening.SetActive(false);
                }

                GamePlayTutorial.Instance.WizardGotSelected(this);
                if (arenaManager.IsAutoPlayEnabled)
                {
                    arenaManager.abilityBars.SetActive(false);
                    arenaManager.tricksManager.DisableTopHud();
                    arenaManager.ArenaGameUI.autoGame.SetActive(true);
                    arenaManager.animSpeedUpButton.gameObject.SetActive(true);
                }
                else
                {
                    TutorialController.Instance.WizardGotSelected(this);
                    WizardController[] opponentWizards = FindAll(Team.Right);
                    opponentWizards = Array.FindAll(opponentWizards, wiz => wiz.IsDead == false);
                    if(arenaManager != null && arenaManager.ArenaGameUI != null && opponentWizards.Length > 0 && !string.IsNullOrEmpty(id))
                    {
                        arenaManager.ArenaGameUI.ShowCharacterDetails();
                    }
                }
            }
            else if(team == Team.Right &&   arenaManager != null && arenaManager.TurnHadler != null && arenaManager.turnbasedSystem && arenaManager.tapToBlockButton != null)
            {
                arenaManager.touchController.boxCollider2D.enabled = false;
                arenaManager.tapToBlockButton.interactable = true;
                arenaManager.forceDisablingBlockBtn = false;
                if (arenaManager.ScreenDarkening != null && !arenaManager.ScreenDarkening.activeSelf)
                {
                    arenaManager.ScreenDarkening.SetActive(false);
                }
            }
            
            // When auto gestures are on and targets exist, the AI takes the attack instead of
            // waiting for input.
            if(arenaManager.gestureTargets.IsAutoGestureTargetEnabled(team)
               && arenaManager.gestureTargets.Targets().Count > 0) {
                if (characterAI != null)
                {
                    characterAI.HandleAttack();
                }
            }
        }));
    }



    /// <summary>
    /// Property that checks whether the character is dead
    /// </summary>
    public bool IsDead
    {
        // A health of 0.1 or less counts as dead rather than exactly 0, so tiny remainders left by
        // float math do not keep a character alive.
        get { return health <= 0.1f; }
    }

    /// <summary>
    /// Property that checks whether the character is ready to attack
    /// </summary>
    public bool AttackReady
    {
        get { return attackReady; }
    }


    /// <summary>
    /// Resurrect the character
    /// </summary>
    public void Resurrect()
    {
        if (!IsDead) return;
        turnTimer.Resume(false,this , true);
        animator.SetTrigger("Resurrects");

        // The first OnDeath artifact that has a Health effect is picked. It decides the revival
        // health and is then removed, so each such artifact revives only once.
        var artifact = System.Array.Find(artifacts, a => a != null && a.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnDeath
                                                    && System.Array.FindAll(a.artifactDamages,
                                                            (d) => d.type == ArtifactInfo.ArtifactDamage.ArtifactType.Health).Length != 0);
        DispatchArtifactDamage(artifact);

        health = initialHealth * (damageHandler.GetHealthArtifactBonus(this,ArtifactInfo.ArtifactTriggerType.OnDeath)/100f);
        // A zero revival bonus would leave the character dead at once, so health is raised to 0.5,
        // just above the death threshold.
        if (health <= 0.1f)
        {
            health = 0.5f;
        }
        artifacts = System.Array.FindAll(artifacts, (a) => a != artifact);
        SetUIActive(true);
        gui.wizardBarsUI.gameObject.SetActive(true);
        characterBase.gameObject.SetActive(true);
        arenaManager.OnResurrect(this);

        // Triggers set while dying are cleared so they don't fire after the revival.
        animator.ResetTrigger("AttackEnd");
        animator.ResetTrigger("ReturnBase");
    }

    void TurnTimer_OnNintyPerDone()
    {
        if (idleState.Get() == IdleState.State.ShieldIdle)
        {
            idleState.Set(IdleState.State.ShieldIdle, true, 0.25f);
        }
        else if (idleState.Get() == IdleState.State.Taunt)
        {
            idleState.Set(IdleState.State.Taunt, true, 0.25f);
        }
        else
        {
            idleState.Set(IdleState.State.AttackReady, true, 0.25f);
        }
        soundEffect.PlaySound(SoundEffect.SoundType.AttackReady);
        if (!arenaManager.IsAutoPlayEnabled)
        {
            ReactEnd();
        }
    }

    /// <summary>
    /// Applies the effects of a synergy to the character
    /// </summary>
    /// <param name="synergyInfo">Synergy to apply</param>
    public void ApplySynergy(SynergyInfo synergyInfo)
    {
        // EffectValue is a percentage. Example: 20 gives 0.2, which raises 100 damage to 120 or
        // cuts a 5s cooldown to 4s.
        float effectValue = synergyInfo.EffectValue / 100f;
        synergyInfo.synergyEffects.ForEach(effect =>
        {
            switch (effect)
            {
                case SynergyInfo.SynergyEffects.Attack:
                    characterDamage += characterDamage * effectValue;
                    break;
                case SynergyInfo.SynergyEffects.Cooldown:
                    Array.ForEach(GetComponents<IAttack>(), (a) =>
                    {
                        a.CooldownTime -= a.CooldownTime * effectValue;
                    });
                    break;
                case SynergyInfo.SynergyEffects.CriticalBonus:
                    break;
                case SynergyInfo.SynergyEffects.CriticalChance:
                    damageHandler.criticalChance += damageHandler.criticalChance * effectValue;
                    break;
                case SynergyInfo.SynergyEffects.Health:
                    // The health bonus is based on initialHealth and is not capped, so health can
                    // go above initialHealth.
                    health += initialHealth * effectValue;
                    break;
            }
        });
    }

    /// <summary>
    /// Starts the attack timer
    /// </summary>
    /// <param name="time">Time to end in seconds for the attack</param>
    /// <param name="attack">the attack object calling the timer</param>
    /// <param name="resetTimer">indicates whether to reset the timer</param>
    /// <param name="state">indicates the wizard timer icon</param>
    public void StartTurnTimer(float time,MonoBehaviour attack,bool resetTimer = true, IdleState.State state = IdleState.State.Waiting)
    {
        SetUIActive(true);
        attacking = false;
        isMojoAlreadyGiven = false;
        isbonusAlreadyGiven = false;

        if(state == IdleState.State.ShieldIdle) {
            // Shield and taunt idles snap at once (no interpolation), while Waiting blends over
            // 0.25s.
            idleState.Set(IdleState.State.ShieldIdle, false);
        } else if(state == IdleState.State.Taunt) {
            idleState.Set(IdleState.State.Taunt, false);
        } else {
            idleState.Set(IdleState.State.Waiting, true, 0.25f);
        }
        if (OnAttackEnd != null)
        {
            OnAttackEnd();
        }
    }

    /// <summary>
    /// Resumes the attack timer
    /// </summary>
    /// <param name="time">Time to end in seconds for the attack</param>
    /// <param name="resetTimer">indicates whether to reset the timer</param>
    /// <param name="state">indicates the wizard timer icon</param>
    public void ResumeTurnTimer(float time,bool resetTimer = true, IdleState.State state = IdleState.State.Waiting)
    {
        SetUIActive(true);

        if(state != IdleState.State.Waiting) {
            idleState.Set(state, false);
        } else {
            idleState.Set(IdleState.State.Waiting, true, 0.25f);
        }
    }

    /// <summary>
    /// Indicate whether the wizard is in his base
    /// </summary>
    public bool InBase
    {
        get
        {
            var distance =
                (new Vector2(base.transform.position.x, base.transform.position.y) - currentBasePosition).magnitude;
            // Being within 0.15 units of currentBasePosition counts as being at the base.
            return distance < 0.15f;
        }
    }
    
    
    public void PauseTimerStart()
    {
        if (!IsSummon)
        {
            arenaManager.DisableSelectedHeroAnim(this);
            arenaManager.TurnHadler.ResumeAllWizardTimers(this, true);
            arenaManager.TurnHadler.EnableAllies(this);
        }
    }
    

    /// <summary>
    /// Event called when the attack is complete
    /// </summary>
    public void Attack(bool hideUI = false)
    {
        if (!attackReady)
            return;

        attacking = true;
        isHighlighted = false;
        arenaManager.DisableHighlightedObject();

        arenaManager.ChangeSelectionCircleAnimation();
        if (team == Team.Left)
        {
            transform.GetComponent<SelectionTrigger>().selected = false;
        }
        else if (team == Team.Right)
        {
            transform.GetComponent<SelectionTrigger>().enemyselected = false;
        }

        if (team == Team.Left && !IsSummon)
        {
            CalculateWinStars.ATTACK_MOVES++;
        }
        if (hideUI)
        {
            SetUIActive(!hideUI, true);
        }
        else
        {
            SetUIActive(!hideUI);
        }


        attackReady = false;

        // Progress beyond a full timer is worked out here and the timer is reset to 0. The
        // overflow is not carried over, because wraparoundTimerBonus is set to 0.
        float timeWrapAround = TurnTimerProgress;
        timeWrapAround = timeWrapAround > 1f ? timeWrapAround - 1f : 0f;
        TurnTimer.CurrentTime = 0;
        wraparoundTimerBonus = 0f;
        CancelBlock();
        if (OnAttackBegin != null)
            OnAttackBegin();

        if(arenaManager.gestureTargets.IsAutoGestureTargetEnabled(team)
            && arenaManager.gestureTargets.Targets().Count > 0 
            && Globals.Instance.attackCount > 0)
        {
            if (team == Team.Left &&  arenaManager != null && arenaManager.ArenaGameUI != null && arenaManager.ArenaGameUI.attackCounter != null && arenaManager.ArenaGameUI.attackCounter.attackCounterText != null && !arenaManager.turnbasedSystem)
            {
                arenaManager.ArenaGameUI.attackCounter.attackCounterText.text = Globals.Instance.attackCount.ToString();
            }
            // Globals.attackCount counts the gesture attacks left. At 0 the gesture targets and
            // drawn lines are cleared.
            Globals.Instance.attackCount--;
            if (Globals.Instance.attackCount == 0)
            {
                arenaManager.gestureTargets.Clear();
                arenaManager.gestureRecognizer.ClearLines();
                if(arenaManager.gestureTargets.copyOfWizards != null && arenaManager.gestureTargets.copyOfWizards.Count > 0 && !arenaManager.turnbasedSystem){
                    arenaManager.gestureTargets.copyOfWizards.Clear();
                }
                if(arenaManager.ArenaGameUI.attackCounter != null && !arenaManager.ArenaGameUI.attackCounter.isOnlyOne && !arenaManager.turnbasedSystem)
                {
                    StartCoroutine(changeAttackCounterUI(1, team));
                }
            }
        }
    }

    IEnumerator changeAttackCounterUI(float time , Team team){
        yield return new WaitForSeconds(time);
        if(team == Team.Left && Globals.Instance.attackCount == 0 && arenaManager.ArenaGameUI.attackCounter != null && !arenaManager.ArenaGameUI.attackCounter.isOnlyOne && arenaManager.ArenaGameUI.attackCounter.attackCounterObj != null){
            arenaManager.ArenaGameUI.attackCounter.changeCounterValue(0, false, false, false, false, false, false);
        }
        yield return null;
    }

    /// <summary>
    /// Toggle whether UI is active or not
    /// </summary>
    /// <param name="active">Indicates whether to set it UI active or not</param>
    public void SetUIActive(bool active,bool force = false)
    {
        if (gui == null) return;
        // A zero scale means the UI was never captured. It is captured and initialised now.
        if(localScaleForUI == Vector3.zero)
        {
            localScaleForUI = gui.transform.localScale;
            gui.Init();
        }
        // A forced hide detaches the UI and leaves it active instead of disabling it. Every other
        // call reattaches it and restores the cached position and scale.
        if(!active && force!=false)
        {
            gui.transform.parent = null;
        }
        else
        {
            gui.transform.parent = gameObject.transform;
            gui.transform.localPosition = localPosForUI;
            gui.transform.localScale = localScaleForUI;
        }
        // With force set, the active state is left unchanged, whether showing or hiding.
        if (!force)
        {
            gui.gameObject.SetActive(active);
        }
    }
    

    /// <summary>
    /// Sets the sorting order
    /// </summary>
    void SetSortingLayer(string layer)
    {
        Array.ForEach(renderers, (r) => { r.sortingLayerName = layer; });
    }
    

    /// <summary>
    /// Cache all renderers
    /// </summary>
    Renderer[] renderers;
    public WizardUI gui;

    [HideInInspector]
    public WizardController summonParent;

    /// <summary>
    /// Hides wizard skeleton
    /// </summary>
    public void HideSkeleton(bool hide)
    {
        Array.ForEach(renderers, (r) => { r.enabled = !hide;});
    }

    /// <summary>
    /// Brins wizar to front
    /// </summary>
    void BringToFront()
    {
        var others = FindAll(Team.Both);
        Array.ForEach(others, (wizard) =>
        {
            // Only the attacker goes to the AttackingPlayer layer. Every other wizard is moved to
            // Default.
            if (wizard == this)
            {
                wizard.SetSortingLayer("AttackingPlayer");
                return;
            }
            wizard.SetSortingLayer("Default");
        });
    }

    /// <summary>
    /// Sends wizard to back
    /// </summary>
    void SendToBack()
    {
        SetSortingLayer("Default");
    }

    void Update()
    {
        // The IdleState weights are tweened by GoKit, and this copies them into the Animator each
        // frame.
        animator.SetFloat("IntroWeight", idleState.IntroWeight);
        animator.SetFloat("WaitingWeight", idleState.WaitingWeight);
        animator.SetFloat("AttackReadyWeight", idleState.AttackReadyWeight);
        animator.SetFloat("WalkWeight", idleState.WalkWeight);
        animator.SetFloat("ShieldIdleWeight", idleState.ShieldIdleWeight);
        animator.SetFloat("TauntWeight", idleState.TauntWeight);

        if (!isTrick)
        {
            UpdateSortingOrder();
        }

        if (ambientEffect != null)
        {
            var spriteEffect = ambientEffect as SpriteEffect;
            if (spriteEffect != null)
            {
                // Sorting order goes down as y goes up, so lower characters draw in front.
                // Example: y=1.5 gives 95 for the character and 95 for the effect layer. The
                // ambient effect uses a base of 110 instead of 100.
                spriteEffect.sortingOrder = Mathf.RoundToInt(110f - transform.position.y * 10f);
                spriteEffect.layerName = "Characters";
            }
        }
    }

    /// <summary>
    /// Updates the sorting order of the character and its UI based on its height
    /// </summary>
    public void UpdateSortingOrder()
    {
        if (meshRenderer != null)
        {
            meshRenderer.sortingOrder = GetSortingOrder();
            // While attacking away from its base, a character draws one step above others at the
            // same height.
            if (attacking && !InBase)
            {
                meshRenderer.sortingOrder += 1;
            }
        }
        if (gui != null && meshRenderer != null)
        {
            gui.UpdateSortingOrder(meshRenderer.sortingOrder, sortingLayerName);
        }
    }

    public int GetSortingOrder()
    {
        return Mathf.RoundToInt(100f - transform.position.y * 10f);
    }


    /// <summary>
    /// Move the character to its next base
    /// </summary>
    /// <param name="delta">Direction of the movement to the next attack base</param>
    /// <param name="timeTaken">Time taken to move to the next base</param>
    IEnumerator MoveToNextBaseCoroutine(Vector2 delta, float timeTaken)
    {
        //Move the wizard
        float time = 0.0f;
        // This moves along a unit direction at moveSpeed for distance/moveSpeed seconds. The final
        // frame can overshoot slightly, so currentBasePosition is taken from where the character
        // actually ends up.
        while (time < timeTaken)
        {
            var pos = transform.position;
            pos.x += delta.x * moveSpeed * Time.deltaTime;
            pos.y += delta.y * moveSpeed * Time.deltaTime;
            transform.position = pos;
            time += Time.deltaTime;
            yield return null;
        }

        idleState.Set(IdleState.State.Intro, true, 0.25f);
        // Timer handlers are added back only after arrival. MoveToNextBase removed them so no turn
        // could start mid-walk.
        turnTimer.OnTimeout += HandleAttackReady;
        turnTimer.OnNintyPerDone += TurnTimer_OnNintyPerDone;
        SetUIActive(true);
        turnTimer.StartTimer(initialReadyTime);
        currentBasePosition = new Vector2(transform.position.x, transform.position.y);
        if (OnMoveToNextBaseComplete != null)
            OnMoveToNextBaseComplete();
    }

    /// <summary>
    /// Move the character to its next base
    /// </summary>
    /// <param name="state">Idle state used while moving</param>
    public float MoveToNextBase(IdleState.State state = IdleState.State.Walk)
    {
        KillAmbientEffect();

        idleState.Set(state, true, 0.25f);
        // These unsubscriptions must match the subscriptions in the arrival coroutine, or handlers
        // pile up and fire more than once.
        turnTimer.OnTimeout -= HandleAttackReady;
        turnTimer.OnNintyPerDone -= TurnTimer_OnNintyPerDone;
        SetUIActive(false);
        var delta = nextBasePosition - (new Vector2(transform.position.x, transform.position.y));
        var distance = delta.magnitude;
        delta.Normalize();
        var timeTaken = distance / moveSpeed;
        StartCoroutine(MoveToNextBaseCoroutine(delta, timeTaken));
        return timeTaken;
    }

    /// <summary>
    /// Instantaneous jump to next base
    /// </summary>
    public void JumpToNextBase()
    {
        KillAmbientEffect();
        float time = 0.0f;
        if (introJump)
        {
            time = 2.0f;
        }
        animator.SetTrigger("IntroStart");

        SetUIActive(false);
        var board = (nextBasePosition);
        //bezier movement
        BezierMovement bezier = null;
        bezier = new BezierMovement();
        // The last argument is the jump duration: 2s with introJump set, or 0 for an instant move.
        bezier.MoveObjectInProjectileMotion(transform, string.Empty, board, OnJumpComplete, 9, time);
        StartCoroutine(bezier.UpdateWithFrameRate(0.01f));
    }
    ///instant jump on jump complete
    public void OnJumpComplete()
    {
        animator.SetTrigger("IntroEnd");
        UpdateSortingOrder();
        //stop the wizard movement during intro
        idleState.Set(IdleState.State.Intro, true, 0.25f);
        turnTimer.OnTimeout += HandleAttackReady;
        turnTimer.OnNintyPerDone += TurnTimer_OnNintyPerDone;

        // The timer starts only once the arena reports that moving has finished, in
        // OnWizardEndsMoving.
        arenaManager.OnWizardEndsMoving += OnWizardEndsMoving; 

        if (OnMoveToNextBaseComplete != null)
            OnMoveToNextBaseComplete();
    }

    /// <summary>
    /// On Wizard has reach his new base position
    /// </summary>
    public void OnWizardEndsMoving(){
        try
        {
            if(arenaManager != null) {
                // This unsubscribes itself first, so the handler runs once per jump.
                arenaManager.OnWizardEndsMoving -= OnWizardEndsMoving;
            }
            if (turnTimer != null)
            {
                turnTimer.StartTimer(initialReadyTime);
                // The timer is started and then paused at once, so it is armed but waits for the
                // turn handler to resume it.
                turnTimer.Pause();
            }
            currentBasePosition = new Vector2(transform.position.x, transform.position.y);
            SetUIActive(true);
        }
        catch
        {

        }
    }

    /// <summary>
    /// Initial set up 
    /// </summary>
    public void InitAtStart()
    {
        UpdateSortingOrder();
        idleState.Set(IdleState.State.Waiting, true, 0.25f);
        turnTimer.OnTimeout += HandleAttackReady;
        turnTimer.OnNintyPerDone += TurnTimer_OnNintyPerDone;
        currentBasePosition = new Vector2(transform.position.x, transform.position.y);
        gui.Init();
        localPosForUI = gui.transform.localPosition;
        localScaleForUI = gui.transform.localScale;

        // The ImpactHeadFx bone position is turned from skeleton-local to world space for hit
        // effects. Without the bone, headBonePosition stays as it was.
        if (GetComponent<SkeletonAnimator>() != null)
        {
            var temp = GetComponent<SkeletonAnimator>().skeleton.FindBone("ImpactHeadFx");
            if (temp != null)
            {
                var w = transform.TransformPoint(new Vector3(temp.WorldX,temp.WorldY, 0));
                headBonePosition = new Vector3(w.x, w.y, 0);
            }
        }
        startScale = transform.localScale;
    }

    /// <summary>
    /// Reset wizard for Wave type of levels
    /// </summary>
    public void ResetForWave()
    {
        //for wave level, wizards are increased in count
        //need to reset timer,timeout and attackready logic here
        TurnTimer.OnTimeout -= HandleAttackReady;
        TurnTimer.OnNintyPerDone -= TurnTimer_OnNintyPerDone;
        TurnTimer.Reset();
        turnTimer.OnTimeout += HandleAttackReady;
        turnTimer.OnNintyPerDone += TurnTimer_OnNintyPerDone;
        idleState.Set(IdleState.State.Waiting, true, 0.25f);
        turnTimer.StartTimer(initialReadyTime);
        attackReady = false;
        attacking = false;
    }

    /// <summary>
    /// Initializes the timer
    /// </summary>
    public void InitTimer()
    {
        if (arenaIcon != null)
        {
            Destroy(arenaIcon);
            arenaIcon = null;
        }

        turnTimer.StartTimer(initialReadyTime);
        ApplyArtifacts();
    }

    /// <summary>
    /// Some character artifacts will be applied here
    /// </summary>
    public void ApplyArtifacts()
    {
        float healthBonus = (float)damageHandler.GetHealthArtifactBonus(this,ArtifactInfo.ArtifactTriggerType.OnInitial);
        if (healthBonus > 0)
        {
            // Only the first artifact is found, and only its first damage entry is checked.
            // Example: a 25% bonus on 200 initial health adds 50 health.
            var artifact = System.Array.Find(artifacts, a => a != null && a.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnInitial &&
            a.artifactDamages[0].type == ArtifactInfo.ArtifactDamage.ArtifactType.Health);
            DispatchArtifactDamage(artifact, initialHealth * (healthBonus / 100));
            health += initialHealth * (healthBonus / 100);
        }

        cooldownBoost = (float)damageHandler.GetCooldownArtifactBonus(this,ArtifactInfo.ArtifactTriggerType.OnCoolDown);
        if (cooldownBoost > 0)
        {
            var basicAttacks = GetComponents<IAttack>();
            Array.ForEach(basicAttacks, (a) =>
            {
                // The cooldown boost is a percentage. Example: 10 cuts a 4s cooldown to 3.6s.
                a.CooldownTime -= a.CooldownTime * (cooldownBoost / 100);

            });
        }
    }

    /// <summary>
    /// Character start selection effect coroutine
    /// </summary>
    /// <returns>An enumerator</returns>
    public IEnumerator StartSelectionEffectCoroutine()
    {
        // isTrick is set and cleared within the same frame, so Update's sorting skip never
        // actually happens here.
        isTrick = true;
        GameObject selectionGO = Instantiate(selectionEffectPrefab);
        selectionGO.transform.GetComponent<ParticleEffect>().StartPos = transform.position + new Vector3(0,-0.5f,0);
        selectionGO.transform.GetComponent<ParticleEffect>().StartEffect();
        isTrick = false;
        yield return null;
    }

    /// <summary>
    /// Prefab of the selection effect for the character
    /// </summary>
    GameObject selectionEffectPrefab;
    /// <summary>
    /// Selection trigger component
    /// </summary>
    public SelectionTrigger selectionTrigger;

    /// <summary>
    /// Current react effect
    /// </summary>
    IEffect currentReactEffect;

    /// <summary>
    /// Indicates whether a reaction is currently ongoing
    /// </summary>
    bool reacting = false;

    /// <summary>
    /// Specifies the damage handler associated with the character
    /// </summary>
    [HideInInspector]
    public DamageHandler damageHandler;

    public ArenaManager arenaManager;

    public int level;
    public int rank;
    float cooldownBoost;

    /// <summary>
    /// Perform a  react animation
    /// </summary>
    /// <param name="reactTriggerName">Name of the trigger to a react animation</param>
    public void React(string reactTriggerName, bool ignoreShield = false, bool force = false)
    {
        // Reactions are skipped when the character is away from its base, dead, or has an active
        // summon.
        if (!InBase || IsDead || summonWizard != null) return;
        bool isShielded = false;
        var activeShield = GetComponents<Shield>();
        foreach (var shield in activeShield)
        {
            if (shield.attackActive)
            {
                isShielded = true;
            }
        }
        if (isShielded && team == Team.Right)
        {
            arenaManager.strategyHintHandler.ShowStrategyHelp(StrategyHintHandler.StrategyHintType.DontWasteOnShieldedOpponent);
        }

        // An active shield blocks the reaction unless ignoreShield is set. The hint for a shielded
        // Right-team target shows either way.
        if (isShielded && !ignoreShield)
            return;
        if (reacting)
        {
            // With force set, the current reaction ends first. The 0.25s tween to the current
            // position acts only as a delay before the new reaction starts.
            if (force)
            {
                ReactEnd();
                Go.to(transform, 0.250f, (new GoTweenConfig()).position(transform.position)).setOnCompleteHandler((e) =>
                    {
                        ActuallyReact(reactTriggerName);
                    });
            }
            else return;
        }
        else
        {
            ActuallyReact(reactTriggerName);
        }
    }

    /// <summary>
    /// Perform the actual react action, covers both Unity3D animation and pu effect reaction
    /// </summary>
    /// <param name="reactTriggerName">Name of the trigger to a react animation</param>
    void ActuallyReact(string reactTriggerName)
    {
        // reacting is set even when the method returns early, so an empty trigger or an attack in
        // progress still blocks later reactions until ReactEnd.
        reacting = true;
        if (string.IsNullOrEmpty(reactTriggerName) || attacking)
            return;
        //Check if this is a shader react
        var effect = System.Array.Find(GetComponents<IEffect>(), (e) => e.EffectId == reactTriggerName);
        if (effect != null)
        {
            //Start the react animation
            currentReactEffect = effect;
            effect.StartPos = this.currentBasePosition;
            effect.StartEffect();
            // The mesh is hidden while the effect plays the reaction. OnReactEnd or ReactEnd turns
            // it back on.
            GetComponent<MeshRenderer>().enabled = false;
            //Attach a 'React End' callback to the effect
            effect.OnEffectEnd += OnReactEnd;
        }
        else if (!string.IsNullOrEmpty(reactTriggerName)) //must be an animation
        {
            //Is this a 'Stun' animation?
            bool isStun = reactTriggerName.Equals("Stun");
            bool isKnockDown = reactTriggerName.Equals("KnockDown");
            if (!isStun && !isKnockDown)
            {
                //Perform the animation as usual
                animator.SetTrigger(reactTriggerName);
            }
            else if (isStun || isKnockDown)
            {
                //For Stun or KnockDown only the first Stun or KnockDown will be considered to play the animation
                //So as to avoid jumpy behaviour
                if (string.IsNullOrEmpty(stunOrKnockDownReactTrigger))
                {
                    stunOrKnockDownReactTrigger = reactTriggerName;
                }
            }
        }
        
        var sound = SoundEffect.SoundType.None;
        try
        {
            // Trigger names that match a SoundType play that sound. Any other name throws and is
            // ignored.
            sound = (SoundEffect.SoundType)Enum.Parse(typeof(SoundEffect.SoundType), reactTriggerName);
        }
        catch
        {
            //No sounds available for this react
        }
        if (sound != SoundEffect.SoundType.None)
        {
            soundEffect.PlaySound(sound);
        }
    }

    /// <summary>
    /// Perform react animation end for the default animation based Reacts
    /// </summary>
    public void ReactEnd()
    {
        //Play (ReactEnd) only when no (Stun) or (KnockDown) trigger is pending
        if (string.IsNullOrEmpty(stunOrKnockDownReactTrigger))
        {
            animator.SetTrigger("ReactEnd");
        }

        //Check whether react has ended
        if (!reacting) return;
        //Perform effect react callback and finish up with components of animation based effects
        if (currentReactEffect != null)
        {
			currentReactEffect.OnEffectEnd -= OnReactEnd;
            currentReactEffect.EndEffect();
			GetComponent<MeshRenderer>().enabled = true;

        }
        currentReactEffect = null;
        reacting = false;
    }

    ///<summary>
    /// Called when the shader only transitions of react are complete
    /// </summary>
    public void OnReactEnd(IEffect effect = null)
    {
        //Check whether react has ended
        if (!reacting) return;

        //Perform effect react callback and finish up with components of animation based effects
        if (currentReactEffect != null)
        {
			currentReactEffect.OnEffectEnd -= OnReactEnd;
            currentReactEffect.EndEffect();
            currentReactEffect = null;
            GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            animator.SetTrigger("ReactEnd");
        }
        reacting = false;
    }

    /// <summary>
    /// Perform fade out
    /// </summary>
    void FadeOut()
    {
        SetUIActive(false);
        if (chestObj != null)
        {
            Destroy(chestObj);
        }
        var tween = Go.to(GetComponent<SpineFader>(), 0.5f, new GoTweenConfig().floatProp("Alpha", 0));
        tween.setOnCompleteHandler((ev) =>
        {
            if (OnDeathFadeOut != null)
                OnDeathFadeOut(this);
            // The UI may be detached from this object (see SetUIActive), so it is destroyed
            // separately.
            Destroy(gui.gameObject);
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Event to be called when the death animation gets completed
    /// </summary>
    public void DeathAnimationComplete()
    {
        if (IsDead)
        {
            // An OnDeath health artifact makes the death temporary and resurrects the character
            // after 1.5s. Then no fade, cleanup or OnDeathAnimationComplete happens.
            if( System.Array.FindAll(artifacts, a => a != null && a.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnDeath
                                                        && System.Array.FindAll(a.artifactDamages,
                                                                (d) => d.type == ArtifactInfo.ArtifactDamage.ArtifactType.Health).Length != 0).Length != 0)
                Invoke("Resurrect", 1.5f);
            else
            {
                if (!IsTreasureChest)
                    Invoke("FadeOut", 1.5f);
                else
                {
                    //glow
                    chestObj = Instantiate(arenaManager.chestGlowPrefab);
                    chestObj.transform.position = transform.position + new Vector3(0.2f, 0.5f, 0);
                    Invoke("FadeOut", 3f);
                }

                foreach(KeyValuePair<AttackDamage.DamageType, GameObject> trickEffect in trickEffects) {
                    Destroy(trickEffect.Value);
                }
                trickEffects.Clear();

                // The UI is hidden only when a listener exists, and just before it is notified.
                if (OnDeathAnimationComplete != null)
                {
                    SetUIActive(false);
                    OnDeathAnimationComplete(this);
                }
            }
        }
    }

    /// <summary>
    /// Pauses the turn timer
    /// </summary>
    /// <param name="pauseDuration">Total duration for pausing the timer</param>
    public void PauseTurnTimer(float pauseDuration)
    {
        turnTimer.PauseFor(pauseDuration, true);
        attackReady = false;
    }

    /// <summary>
    /// Pauses turn timer indefinitely
    /// </summary>
    public void StopTurnTimer()
    {
        turnTimer.Pause();
        attackReady = false;
    }

    /// <summary>
    /// Unsubscribes from the timer and cleans up the block effect
    /// </summary>
    void OnDestroy()
    {
        turnTimer.OnTimeout -= HandleAttackReady;
        turnTimer.OnNintyPerDone -= TurnTimer_OnNintyPerDone;
        if (OnCharacterDestroy != null)
        {
            OnCharacterDestroy();
        }

        if (blockObj != null)
        {
            Destroy(blockObj);
        }
    }

    /// <summary>
    /// Test the AOE damage
    /// </summary>
    public void TestAOEDamage()
    {
        var handler = GetComponent<DamageHandler>();
        Array.ForEach(new[] { new AttackDamage() { damageType = AttackDamage.DamageType.Damage,damage = 20f }, 
            new AttackDamage() { damageType = AttackDamage.DamageType.Shield, damage = -10f }}, (damage) =>
            {
                var rand = damage.damage;
                handler.StartDamage(damage.damageType, rand, GetComponent<WizardController>());
            });
    }

    /// <summary>
    /// Calculates damage bonus in % based on chartype and FavoriteType
    /// </summary>
    /// <param name="favoriteDamageType">bonus direction type</param>
    /// <param name="damage">Damage value.</param>
    /// <returns>Returns % Bonus.</returns>
    public float GetFavoriteDamageValue(float favoriteDamageType, float damage)
    {
        float resultDamage = 0f;

        if (Mathf.Abs(favoriteDamageType) > 0f)
        {
            // This reads the per-level favourite percentage from GameDb. Example: 15% with a
            // negative direction on 80 damage gives -12.
            resultDamage = GameDb.DB.GetCharacterById(this.id).FavoritePercentage(this.level) * Mathf.Sign(favoriteDamageType);
        }

        resultDamage = damage * (resultDamage / 100);
        
        return resultDamage;
    }
    
    public float GetBonusDamageValue(float favoriteDamageType, float damage)
    {
        float resultDamage = 0f;

        if (Mathf.Abs(favoriteDamageType) > 0f)
        {
            resultDamage = GameDb.DB.GetCharacterById(this.id).BonusDamage(this.level) * Mathf.Sign(favoriteDamageType);
        }

        resultDamage = damage * (resultDamage / 100);
        
        return resultDamage;
    }
    
    public IAttack GetBasicAttack()
    {
        // find attck with rank zero
        var arrAttacks = System.Array.FindAll(GetComponents<MonoBehaviour>(),
            (obj) => { return obj is IAttack && obj.enabled == true; });

        // The basic attack is the enabled IAttack whose code matches the first rank-1 ability. It
        // is null when none matches.
        var levelAbilities = GameDb.DB.GetCharacterById(this.id).GetRankAbilities(1);
        
        return System.Array.Find(arrAttacks,
            (a) => { return (a as IAttack).AttackCode == levelAbilities[0].id;}) as IAttack;
    }
    
    /// <summary>
    /// Every character has its design time build
    /// </summary>
    public CharacterInfo.CharacterBuild characterBuild;
    
    //HideInInspector for all the variables used below
    [HideInInspector]
    public CharacterBase characterBase;
    [HideInInspector]
    public SkeletonAnimator skAnimator;
    public bool isSelected = false;
    public bool isHighlighted = false;
    public bool attacking = false;
    public bool isTrick = false;
    GameObject chestObj;

    float currentTurnProgress;

    List<GameObject> statusIcons;

    public void SaveCurrentTurnTimer(TapToBlockComboType combo)
    {
        currentTurnProgress = 0f;
        // The timer is filled at once and the wizard is marked ready, for a combo-triggered turn.
        // The idle states are kept the same way as in HandleAttackReady.
        TurnTimer.CurrentTime = TurnTimer.Timeout;
        attackReady = true;

        if(idleState.Get() == IdleState.State.ShieldIdle) {
            idleState.Set(IdleState.State.ShieldIdle, true, 0.25f);
        } else if(idleState.Get() == IdleState.State.Taunt) {
            idleState.Set(IdleState.State.Taunt, true, 0.25f);
        } else {
            idleState.Set(IdleState.State.AttackReady, true, 0.25f);
        }

        comboAttackType = combo;
    }

    void ApplyCurrentTurnTimer()
    {
        // Restored progress is capped at 90% of the timeout. Example: 0.95 on a 10s timeout gives
        // 9s.
        turnTimer.CurrentTime = Mathf.Min(currentTurnProgress, 0.9f) * turnTimer.Timeout;
        currentTurnProgress = 0;
    }

    public void AddStatusIcon(AttackDamage.DamageType damageType)
    {
        if(statusIcons == null)
        {
            statusIcons = new List<GameObject>();
        }

        if(damageType != AttackDamage.DamageType.None)
        {
            GameObject icon = gui.wizardBarsUI.ShowStatusIcon(damageType,0);
            if(icon != null)
            {
                statusIcons.Add(icon);
            }
        }
    }

    public void RemoveStatusIcon(AttackDamage.DamageType damageType)
    {
        if(statusIcons != null)
        {
            // Icons are matched by GameObject name equal to the DamageType name, so ShowStatusIcon
            // must name them that way.
            GameObject icon = statusIcons.Find(s => s.name == damageType.ToString());
            if(icon != null)
            {
                statusIcons.Remove(icon);
                Destroy(icon);
            }

            var val = trickEffects.Find(e => e.Key == damageType);
            if (trickEffects.Contains(val))
            {
                Destroy(val.Value);
                trickEffects.Remove(val);
            }
        }
    }

    public bool IsStatusIconAvailable(AttackDamage.DamageType damageType)
    {
        if (statusIcons != null)
        {
            GameObject icon = statusIcons.Find(s => s.name == damageType.ToString());
            if (icon != null)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Called wher stun is resumed
    /// </summary>
    void OnResumeStun()
    {
        if (isStun)
        {
            isStun = false;
            stunOrKnockDownReactTrigger = string.Empty;
            RemoveStatusIcon(AttackDamage.DamageType.Stun);
        }

    }

    /// <summary>
    /// Called when the character is stunned
    /// </summary>
    void OnStuned()
    {
        if (!isStun)
        {
            isStun = true;
            if(!string.IsNullOrEmpty(stunOrKnockDownReactTrigger))
            {
                animator.SetTrigger(stunOrKnockDownReactTrigger);
            }
            else
            {
                animator.SetTrigger("Stun");
            }
        }
    }
    

    void UpdateTurn()
    {
        turns.ForEach(obj =>
        {
            if (obj.damageType == AttackDamage.DamageType.Cooldown)
            {
                if (obj.currentTurn < obj.maxTurns)
                {
                    // Each active Cooldown object lengthens the timeout by its percentage of the
                    // current timeout, so the effects compound. Example: 10s with 20% becomes 12s.
                    turnTimer.SetNewTimeout(turnTimer.Timeout + turnTimer.Timeout * (obj.damageValue / 100));
                }
            }
        });
    }

    public List<TurnObject> turns = new List<TurnObject>();
    public Timer AttackBuffTimer
    {
        get { return attackBuffTimer; }
    }

    Timer attackBuffTimer;
    public float attackBuffValue;
    public float attackDebuffValue;
    public float defenseUpValue;
    public float defenseDownValue;
    public bool doHealthIncreaseEveryTurn;

    /// <summary>
    /// Adds a turn based effect (buffs, debuffs, shield, taunt, heal etc.) for the given attacker
    /// </summary>
    public void AddTurn(WizardController attacker, AttackDamage.DamageType damageType, float damageValue, int noOfTurns, string attackCode = null, AbilitiesModel model = null)
    {
        if (model != null && model.slotType == CharacterInfo.AbilityType.Tricks)
            return;

        //A negative attack buff is handled as a debuff
        if (damageType == AttackDamage.DamageType.AttackBuffs || damageType == AttackDamage.DamageType.DamageBooster)
        {
            // A negative AttackBuffs or DamageBooster value is recorded as an AttackDeBuffs value
            // instead.
            if (damageValue < 0)
            {
                damageType = AttackDamage.DamageType.AttackDeBuffs;
            }
        }

        switch (damageType)
        {
            case AttackDamage.DamageType.AttackBuffs:
            case AttackDamage.DamageType.DamageBooster:
                if (attacker != null)
                {
                    // The buff totals are kept on the attacker, and the turn object goes into this
                    // wizard's list, not the attacker's.
                    attacker.attackBuffValue += damageValue;
                    CreateTurnObject(attacker, damageType, damageValue, noOfTurns);
                }
                if (gui.wizardBarsUI.attackUpStatus != null)
                {
                    gui.wizardBarsUI.attackUpStatus.SetActive(true);
                }
                break;
            case AttackDamage.DamageType.AttackDeBuffs:
                if (attacker != null)
                {
                    attacker.attackDebuffValue += damageValue;
                    CreateTurnObject(attacker, damageType, damageValue, noOfTurns);
                }
                if (gui.wizardBarsUI.attackDownStatus != null)
                {
                    gui.wizardBarsUI.attackDownStatus.SetActive(true);
                }
                break;
            case AttackDamage.DamageType.Resistance:
                // A Resistance value of 0 does nothing.
                if (attacker != null && damageValue > 0)
                {
                    attacker.defenseUpValue += damageValue;
                    CreateTurnObject(attacker, damageType, damageValue, noOfTurns);
                    if (gui.wizardBarsUI.defenceUpStatus != null)
                    {
                        gui.wizardBarsUI.defenceUpStatus.SetActive(true);
                    }
                }
                else if (attacker != null && damageValue < 0)
                {
                    attacker.defenseDownValue += damageValue;
                    CreateTurnObject(attacker, damageType, damageValue, noOfTurns);
                    if (gui.wizardBarsUI.defenceDownStatus != null)
                    {
                        gui.wizardBarsUI.defenceDownStatus.SetActive(true);
                    }
                }
                break;
            case AttackDamage.DamageType.Heal:
            case AttackDamage.DamageType.Shield:
                ResetOrCreateTurnObject(attacker, damageType, damageValue, noOfTurns);
                break;
            case AttackDamage.DamageType.Taunt:
                ResetOrCreateTurnObject(attacker, damageType, damageValue, noOfTurns);
                if (gui.wizardBarsUI.tauntStatus != null)
                {
                    gui.wizardBarsUI.tauntStatus.SetActive(true);
                }
                break;
        }

        // No status icon is shown for negative shields or resistance, plain Damage, or zero-turn
        // effects other than Stun.
        if (((damageType == AttackDamage.DamageType.Shield || damageType == AttackDamage.DamageType.Resistance) && damageValue < 0)
            || damageType == AttackDamage.DamageType.Damage
            || (damageType != AttackDamage.DamageType.Stun && noOfTurns == 0))
            return;

        if (damageType == AttackDamage.DamageType.Stun)
        {
            AddStatusIcon(damageType);
        }
        else
        {
            // Stun puts the icon on this wizard. All other effects put it on the attacker.
            attacker.AddStatusIcon(damageType);
        }
    }

    /// <summary>
    /// Restarts an existing turn object of the same type or creates a new one
    /// </summary>
    void ResetOrCreateTurnObject(WizardController attacker, AttackDamage.DamageType damageType, float damageValue, int noOfTurns)
    {
        TurnObject existingTurn = null;
        if (attacker != null && attacker.turns != null && attacker.turns.Count > 0)
        {
            // Only the attacker's own list is searched for an existing turn object, while new
            // objects are added to this wizard's list.
            existingTurn = attacker.turns.Find(t => t.damageType == damageType);
        }

        if (existingTurn != null)
        {
            // An existing object only has its turn count restarted. Its damageValue is not
            // replaced.
            resetTurnObject(existingTurn, noOfTurns);
        }
        else
        {
            CreateTurnObject(attacker, damageType, damageValue, noOfTurns);
        }
    }

    void CreateTurnObject(WizardController attacker, AttackDamage.DamageType damageType, float damageValue, int noOfTurns)
    {
        if (turns == null)
            turns = new List<TurnObject>();
        TurnObject obj = new TurnObject();
        if (damageType == AttackDamage.DamageType.Heal)
        {
            if (noOfTurns > 0)
                attacker.doHealthIncreaseEveryTurn = true;
        }
        if (damageType == AttackDamage.DamageType.Taunt)
        {
            if (noOfTurns > 0)
            {
                WizardController[] opponents = WizardController.FindAll(WizardController.Team.Both);
                // Every enemy that has a TauntAttack is made to target only this attacker.
                WizardController[] tempWizards = Array.FindAll(opponents, w => { return w.team != attacker.team; });
                for (int i = 0; i < tempWizards.Length; i++)
                {
                    TauntAttack taunt = tempWizards[i].GetComponent<TauntAttack>();
                    if (taunt != null)
                    {
                        taunt.attackActive = true;
                        taunt.TauntAttackers = new WizardController[] { attacker };
                    }
                }
            }
        }
        obj.damageType = damageType;
        obj.damageValue = damageValue;
        obj.maxTurns = noOfTurns;
        obj.currentTurn = 0;
        turns.Add(obj);
    }

    public void RemoveTurn(List<TurnObject> turns = null, WizardController attacker = null, AttackDamage.DamageType damageType = AttackDamage.DamageType.None)
    {
        if(turns != null)
        {
            List<TurnObject> turnsToRemove = new List<TurnObject>();
            // Taunts advance only on a call that passes DamageType.Taunt. Other calls advance
            // every effect except taunts.
            if(damageType == AttackDamage.DamageType.Taunt)
            {
                for(int i=0; i < turns.Count; i++)
                {
                    TurnObject obj = turns[i];
                    if(obj.damageType == AttackDamage.DamageType.Taunt)
                    {
                        obj.currentTurn++;
                        if(obj.maxTurns == obj.currentTurn)
                        {
                            turnsToRemove.Add(obj);
                        }
                    }
                }
            }
            else
            {
                for(int i = 0; i < turns.Count; i++)
                {
                    TurnObject obj = turns[i];

                    if(obj.damageType != AttackDamage.DamageType.Taunt)
                    {
                        obj.currentTurn++;
                        if((obj.damageType == AttackDamage.DamageType.AttackBuffs && obj.damageValue > 0) || (obj.damageType == AttackDamage.DamageType.DamageBooster && obj.damageValue > 0)) {
                            // Positive attack buffs last one turn longer than their count, because
                            // removal waits until currentTurn is maxTurns+1. Example: 2 turns are
                            // removed on the third advance.
                            if(obj.maxTurns == (obj.currentTurn - 1)) {
                                turnsToRemove.Add(obj);
                            }
                        } else {
                            if(obj.maxTurns == obj.currentTurn) {
                                turnsToRemove.Add(obj);
                            }
                        }
                    }
                }
            }

            turnsToRemove.ForEach(obj =>
            {
                if(obj.damageType == AttackDamage.DamageType.AttackBuffs || obj.damageType == AttackDamage.DamageType.DamageBooster) {
                    attacker.RemoveStatusIcon(obj.damageType);
                    if (attacker != null)
                    {
                        if (obj.damageValue > 0)
                        {
                            attacker.attackBuffValue -= obj.damageValue;
                            // The buff total is clamped at 0, and the up icon is hidden only when
                            // nothing is left.
                            if (attacker.attackBuffValue < 0)
                            {
                                attacker.attackBuffValue = 0;
                            }

                            if(gui.wizardBarsUI.attackUpStatus != null && attacker.attackBuffValue == 0) {
                                gui.wizardBarsUI.attackUpStatus.SetActive(false);
                            }
                        }
                    }
                }

                if(obj.damageType == AttackDamage.DamageType.AttackDeBuffs)
                {
                    if (attacker != null)
                    {
                        if (obj.damageValue < 0)
                        {
                            // Debuff values are negative, so subtracting them moves the total back
                            // toward 0. It is capped at 0.
                            attacker.attackDebuffValue -= obj.damageValue;
                            if (attacker.attackDebuffValue > 0)
                            {
                                attacker.attackDebuffValue = 0;
                            }

                            if(attacker.gui.wizardBarsUI.attackDownStatus != null && attacker.attackDebuffValue == 0) {
                                attacker.gui.wizardBarsUI.attackDownStatus.SetActive(false);
                            }
                        }
                    }
                    attacker.RemoveStatusIcon(obj.damageType);
                }

                if (obj.damageType == AttackDamage.DamageType.Shield)
                {
                    var shieldAttacks = attacker.GetComponents<Shield>();
                    if(shieldAttacks.Length > 0)
                    {
                        for(int i = 0; i < shieldAttacks.Length; i++)
                        {
                            if(shieldAttacks[i].attackActive)
                            {
                                shieldAttacks[i].EndAttack();
                                break;
                            }
                        }
                    }
                    attacker.RemoveStatusIcon(obj.damageType);
                }

                if (obj.damageType == AttackDamage.DamageType.Resistance)
                {
                    if (attacker != null)
                    {
                        if (obj.damageValue > 0)
                        {
                            attacker.defenseUpValue -= obj.damageValue;
                            if (attacker.defenseUpValue < 0)
                            {
                                attacker.defenseUpValue = 0;
                            }

                            if(gui.wizardBarsUI.defenceUpStatus != null && attacker.defenseUpValue == 0) {
                                gui.wizardBarsUI.defenceUpStatus.SetActive(false);
                            }
                        }
                        else if (obj.damageValue < 0)
                        {
                            attacker.defenseDownValue -= obj.damageValue;
                            if (attacker.defenseDownValue > 0)
                            {
                                attacker.defenseDownValue = 0;
                            }
                            if(attacker.gui.wizardBarsUI.defenceDownStatus != null && attacker.defenseDownValue == 0) {
                                attacker.gui.wizardBarsUI.defenceDownStatus.SetActive(false);
                            }
                        }
                    }
                }

                if (obj.damageType == AttackDamage.DamageType.Taunt)
                {
                    WizardController[] opponents = WizardController.FindAll(WizardController.Team.Both);
                    WizardController[] tempWizards = Array.FindAll(opponents, w => { return w.team != attacker.team; });
                    for (int i = 0; i < tempWizards.Length; i++)
                    {
                        TauntAttack taunt = tempWizards[i].GetComponent<TauntAttack>();
                        // Only this attacker's entry in each taunt list is cleared, but every
                        // enemy's taunt is ended.
                        for (int j = 0; taunt != null && j < taunt.TauntAttackers.Length; j++)
                        {
                            if(taunt.TauntAttackers[j] == attacker)
                            {
                                taunt.TauntAttackers[j] = null;
                            }
                        }

                        if (taunt != null)
                        {
                            taunt.EndAttack();
                        }

                        tempWizards[i].RemoveStatusIcon(obj.damageType);
                    }
                    if(attacker.gui.wizardBarsUI.tauntStatus != null) {
                        attacker.gui.wizardBarsUI.tauntStatus.SetActive(false);
                    }
                    attacker.isTauntTurnsAdded = false;
                }
                if(obj.damageType == AttackDamage.DamageType.Cooldown)
                {
                    attacker.RemoveStatusIcon(AttackDamage.DamageType.Cooldown);
                }
                if(obj.damageType == AttackDamage.DamageType.Heal)
                {
                    if (attacker != null)
                    {
                        attacker.doHealthIncreaseEveryTurn = false;
                    }
                }
                // Removal happens after the scan, so the loops above never change the list while
                // going through it.
                turns.Remove(obj);
            });
            turnsToRemove = null;
        }
    }

    void resetTurnObject(TurnObject turnObject, int noOfTurns)
    {
        turnObject.currentTurn = 0;
        turnObject.maxTurns = noOfTurns;
    }

    public void setAttackReady(WizardController wizard)
    {
        wizard.attackReady = false;
    }

    #region ENTIRE CODE REQUIRED FOR TAP TO BLOCK
    bool isStun;
    /// <summary>
    /// Indicates whether character is Stun
    /// </summary>
    public bool IsStunning
    {
        get { return isStun; }
    }

    TapToBlockComboType comboAttackType;
    /// <summary>
    /// Indicates whether this attack is a combo attack
    /// </summary>
    public TapToBlockComboType IsComboAttack
    {
        get { return comboAttackType; }
        set { comboAttackType = value; }
    }

    public bool isBlockActive = false;
    public bool isBlockAnimationPlaying = false;
    GameObject blockObj;
    public bool wizardTimerResumeOnBlockFinish;

    /// <summary>
    /// call back for attack onTakeDamage
    /// </summary>
    public OnTakeDamageCallBack OnTakeDamage;

    /// <summary>
    /// Call back to trigger On TakeDamge Event fn
    /// </summary>
    /// <param name="damage"></param>
    public void DispatchTakeDamage(float damage, TapToBlockComboType isComboAttack = TapToBlockComboType.None, AttackDamage.DamageType damageType = AttackDamage.DamageType.Damage, float blockPercentage = 0f, float rate = 0f)
    {
        if (team == Team.Left)
        {
            // A successful block is only reported when the character is at its base. A failure is
            // reported only when a block was available but missing.
            if (blockPercentage > 0 && InBase)
                arenaManager.OnSuccessfulBlockAction(this);
            else if (damageHandler.isBlockAvailable)
                arenaManager.OnFailureBlockAction(this);
        }
        if (OnTakeDamage != null)
            OnTakeDamage(damage, blockPercentage, isComboAttack, damageType, rate);
    }

    /// <summary>
    /// Call back to trigger On TakeDamge Event fn
    /// </summary>
    /// <param name="damage"></param>
    public void DispatchArtifactDamage(ArtifactInfo info , float damage = 0)
    {
        if (OnArtifactDamage != null)
            OnArtifactDamage(info , damage);
    }

    /// <summary>
    /// Dispatch critical damage
    /// </summary>
    /// <param name="type"></param>
    /// <param name="damage"></param>
    public void DispatchCriticalDamage(CharacterType type, float damage)
    {
        if (OnCriticalDamage != null)
            OnCriticalDamage(type, damage);
    }

    /// <summary>
    /// Dispatch miss
    /// </summary>
    public void DispatchAttackMiss()
    {
        if (OnAttackMiss != null)
            OnAttackMiss(this);
    }

    /// <summary>
    /// End all attacks
    /// </summary>
    public void EndAllAttacks()
    {
        // Shield and melee attacks are left running.
        Array.ForEach(GetComponents<IAttack>(), (att) => { if (!(att is Shield) && !(att is MeleeAttack)) { att.EndAttack(); } });
    }

    /// <summary>
    /// Called when an attack is guranteed to end
    /// </summary>
    public void EndAttack()
    {
        attacking = false;
        arenaManager.TurnHadler.ResumeAllWizardTimers(this, true);
        arenaManager.DisableTargetSelectedObject();
        if (!gui.wizardBarsUI.gameObject.activeSelf)
        {
            gui.wizardBarsUI.gameObject.SetActive(true);
        }

        if (OnBasicAttackTutorialCompleted != null)
        {
            OnBasicAttackTutorialCompleted(this);
        }
        if (OnSpecialAttackTutorialCompleted != null)
        {
            OnSpecialAttackTutorialCompleted(this);
        }
    }

    /// <summary>
    /// Called the Death Effect for wizard
    /// </summary>
    public void Die()
    {
        isSelected = false;
        if (team == Team.Right)
        {
            arenaManager.DisableTargetSelectedObject();
        }

        if (transform.GetComponent<SelectionTrigger>().selected)
        {
            arenaManager.DisableSelectedHeroAnim(this);
        }

        ReactEnd();
        animator.SetTrigger("AttackEnd");
        // Health is forced to 0, so IsDead is true for the OnDeath listeners.
        health = 0;

        animator.SetTrigger("Death");
        soundEffect.PlaySound(SoundEffect.SoundType.Death);
        KillAmbientEffect();

        if (OnDeath != null)
        {
            OnDeath(this);
        }

        if (team == Team.Left && arenaManager.TurnHadler.selectedWizard == this && !IsSummon)
        {
            if(arenaManager.isGestureTutorial)
                arenaManager.ResetTutorial(false);
        }
        else if (team == Team.Right && arenaManager != null && arenaManager.ArenaGameUI != null && arenaManager.ArenaGameUI.attackCounter != null && arenaManager.ArenaGameUI.attackCounter.isOnlyOne && !arenaManager.IsAutoPlayEnabled && !arenaManager.turnbasedSystem)
        {
            arenaManager.ArenaGameUI.attackCounter.changeCounterValue(0, true, false, false, true, true, false);
            arenaManager.ArenaGameUI.attackCounter.TriggerAnimation("AttackCounterLoop", arenaManager.ArenaGameUI.attackCounter.counterAnimator);
            arenaManager.gestureTargets.copyOfWizards.Clear();
        }
        if (arenaManager != null && arenaManager.TurnHadler != null && !arenaManager.TurnHadler.stopAllTimers)
        {
            arenaManager.TurnHadler.stopAllTimers = true;
        }
        arenaManager.TurnHadler.EnableAllies(this);

        if (OnLateDeathUpdate != null)
            OnLateDeathUpdate(this);
    }
    #region wizardTapToBlock

    /// <summary>
    /// Main Logic for tap to block
    /// </summary>
    public void Block()
    {
        StartCoroutine(OnStartBlock());
    }

    /// <summary>
    /// Performs the block and cancels it once the block duration has passed
    /// </summary>
    IEnumerator OnStartBlock()
    {
        // canBlock stops block reuse until CancelBlock. Only the Left team can block.
        if(canBlock)
        {
            if (team == Team.Left)
            {
                arenaManager.isBlockSucessFul = true;
                isBlockActive = true;
                canBlock = false;

                //Pause the timer to delay other wizards
                if((!attacking) && ((!attackReady))
                   && (GameDb.DB != null && GameDb.DB.masterValues != null && GameDb.DB.masterValues.tapToBlockCoolDownDuration > 0)) {
                    turnTimer.PauseFor(GameDb.DB.masterValues.tapToBlockCoolDownDuration);
                    if(arenaManager != null && arenaManager.turnbasedSystem) {
                        wizardTimerResumeOnBlockFinish = true;
                    }
                }

                animator.SetTrigger("Block");
                isBlockAnimationPlaying = true;
                blockObj = Instantiate(arenaManager.blockEffectPrefab);
                // Switching the effect off and on makes it start from the beginning.
                blockObj.SetActive(false);
                blockObj.SetActive(true);
                blockObj.transform.position = currentBasePosition + new Vector2(0f,meshRenderer.bounds.size.y);
                yield return new WaitForSeconds(GameDb.DB.masterValues.tapToBlockDuration);
                CancelBlock();
            }
        }
    }
    
    public void CancelBlock()
    {
        if (isBlockActive)
        {
            animator.ResetTrigger("ReactMajor");
            animator.ResetTrigger("KnockOut");

            if (isBlockAnimationPlaying)
            {
                // BlockEnd fires only if the block animation started, and the effect object is
                // destroyed 0.5s later.
                animator.SetTrigger("BlockEnd");
            }
            isBlockAnimationPlaying = false;
            Destroy(blockObj, 0.5f);
            isBlockActive = false;
            canBlock = true;
        }
    }
    #endregion
    #endregion ENTIRE CODE REQUIRED FOR TAP TO BLOCK
}
