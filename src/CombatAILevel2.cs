/*
 * Runs the computer-controlled turn for a wizard once EnableCombatAI is called, which right-team
 * wizards do in Start. The wizard's attack-ready event starts a short timer. The timer's timeout
 * calls HandleAttack, which runs ActuallyHandleAttack and GetIAttack to pick a random unused
 * ability, choose its targets and start it. HandleAttack retries every 0.1 seconds while no attack
 * is produced and the wizard is alive. Awake must run before EnableCombatAI, because it caches the
 * wizard and adds the timer that both subscriptions rely on. The remaining helpers filter, sort
 * and pick opponents, look for killing blows and deduct mojo from the arena's team counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class CombatAILevel2 : CombatAI
{
    /// <summary>
    /// Static, so one subscriber list is shared by every instance; it is raised with
    /// AbilityTurnData records describing used abilities and how many turns they count for.
    /// </summary>
    public static event OnUpdateAbilityTurnDataAI OnUpdateAbilityTurnDataAI;


    /// <summary>
    /// Cached in Awake and used by nearly every method, so this component must sit on the same
    /// GameObject as a WizardController.
    /// </summary>
    private WizardController wizard;

    /// <summary>
    /// Added as a component in Awake. Its timeout drives HandleAttack once EnableCombatAI is
    /// called, and the opponent helpers restart it with a random longer delay when no opponent
    /// qualifies.
    /// </summary>
    private Timer attackDelay;

    /// <summary>
    /// Seeds the inherited attackDelayRange field with a window of 0.08 to 0.10 seconds.
    /// </summary>
    public CombatAILevel2()
    {
        attackDelayRange = new Vector2(0.08f, 0.10f);
    }
    
    private void Awake()
    {
        wizard = GetComponent<WizardController>();
        // The timer is created here rather than looked up, so each AI instance owns its own timer.
        attackDelay = gameObject.AddComponent<Timer>();
    }

    private void Start()
    {
        // Only right-team wizards turn the AI on automatically; any other team needs an explicit
        // EnableCombatAI call.
        if (wizard.team == WizardController.Team.Right)
            EnableCombatAI();
    }
    /// <summary>
    /// Uses a fixed 0.1 second delay each time the wizard reports it is ready to attack.
    /// </summary>
    public override void StartTimer()
    {
        attackDelay.StartTimer(0.1f);
    }

    /// <summary>
    /// C# events keep duplicate handlers, so calling this twice without DisableCombatAI would make
    /// each timeout and ready signal fire the handlers twice.
    /// </summary>
    public override void EnableCombatAI()
    {
        attackDelay.OnTimeout += HandleAttack;
        wizard.OnAttackReady += StartTimer;
    }

    public void ShowSelection()
    {
        // The coroutine runs on the wizard, so it stops if the wizard is disabled rather than this
        // component.
        wizard.StartCoroutine(wizard.StartSelectionEffectCoroutine());
    }

    /// <summary>
    /// Removes exactly the two handlers added by EnableCombatAI, which stops the timer-driven
    /// attack loop.
    /// </summary>
    public override void DisableCombatAI()
    {
        attackDelay.OnTimeout -= HandleAttack;
        wizard.OnAttackReady -= StartTimer;
    }

    /// <summary>
    /// Picks one unused ability at random and selects targets by its trigger type and first damage
    /// type. It starts the attack and returns it, or returns null when the ability is skipped, no
    /// component matches, or anything throws. A null result makes HandleAttack try again with a
    /// fresh random pick.
    /// </summary>
    public override IAttack GetIAttack(bool doAttack)
    {
        try {
        var team = wizard.team;

        var wizards = WizardController.FindAll(team);
        wizards = Array.FindAll(wizards, o => o != null && !o.IsDead);

        // The opposing team is Left unless this wizard is itself on Left, in which case it is
        // Right.
        var opponentTeam = wizard.team != WizardController.Team.Left ? WizardController.Team.Left : WizardController.Team.Right;
        var opponents = WizardController.FindAll(opponentTeam);
        opponents = Array.FindAll(opponents, o => o != null && !o.IsDead);
        // Ascending by health percentage, so index 0 is the weakest target; for example,
        // percentages 0.8 and 0.3 become [0.3, 0.8].
        Array.Sort(opponents, (a, b) => a.HealthPercentage.CompareTo(b.HealthPercentage));

        var wAttacks = Array.FindAll(GetComponents<MonoBehaviour>(), obj=> {
            return obj is IAttack && obj.enabled;
        });

        // allAttack keeps every non-null ability, used or not; it is walked again below to report
        // used abilities.
        var allAttack = Array.FindAll(wizard.abilitesInfo, info=>info != null);
        var unUsedAbilities = Array.FindAll(allAttack, obj => obj != null && !obj.isUsed);
        if (unUsedAbilities != null && unUsedAbilities.Length > 0)
        {
            // Shuffling and then taking the first entry gives each unused ability an equal chance
            // of being chosen.
            UtilityStatic.Shuffle(unUsedAbilities);
            var info = unUsedAbilities[0];//attack selected


                //targets selection
                switch (info.triggerType)
                {
                    // Offensive abilities with a positive Range keep every living opponent;
                    // otherwise only the weakest one. With no opponents left, indexing throws and
                    // the catch below turns that into a null result.
                    case AttackTrigger.TriggerType.Enemy:
                    case AttackTrigger.TriggerType.AOE:
                        {
                            if (info.Range > 0)
                                opponents = opponents;
                            else
                                opponents = new[] { opponents[0] };
                        }
                        break;
                    // Supportive abilities with a positive Range target all living allies;
                    // otherwise the wizard targets only itself.
                    case AttackTrigger.TriggerType.Friend:
                    case AttackTrigger.TriggerType.Self:
                        {
                            if (info.Range > 0)
                                opponents = wizards;
                            else
                                opponents = new[] { wizard };
                        }
                        break;
                }
                // Caps how many wizards a Multi attack can hit, counting the primary target.
                var maxCombo = 2;
                        {
                            var attacks = GetComponents<IAttack>();
                                // The ability record is tied to its attack component by AttackCode
                                // matching the record's id; with no match, control falls through
                                // to the final return null.
                                var attack = Array.Find(attacks, a => a.AttackCode == info.id);
                                if (attack != null)
                                {
                                    var performAttack = false;
                                    // Only the first damage entry of the ability decides how it is
                                    // used.
                                    switch (info.Damages[0].damageType)
                                    {
                                        case AttackDamage.DamageType.Damage:
                                            {
                                                // Multi attacks hit the primary target plus its
                                                // nearest living teammates, up to maxCombo in total.
                                                if (attack.AttackType == AttackType.Multi && maxCombo > 0)
                                                {
                                                    var opponent = opponents[0];
                                                    // The primary target's whole team is fetched again,
                                                    // keeping only living, non-null members.
                                                    opponents = WizardController.FindAll(opponent.team);
                                                    opponents = Array.FindAll(opponents, obj => obj != null && !obj.IsDead);

                                                    // Maps each other living teammate to its distance
                                                    // from the primary target; the primary itself is
                                                    // left out so it is never counted twice.
                                                    var opponentDictionary = new Dictionary<WizardController, float>();
                                                    foreach (var o in opponents)
                                                    {
                                                        if (o != opponent)
                                                        {
                                                            var distance = Vector2.Distance(opponent.CurrentBasePosition, o.CurrentBasePosition);
                                                            opponentDictionary.Add(o, distance);
                                                        }
                                                    }
                                                        var sortedOpponents = opponentDictionary.OrderBy(arg1 => arg1.Value);
                                                    // Five slots are allocated, but maxCombo stops
                                                    // filling after one neighbour. For example, primary
                                                    // A with B at 1.0 and C at 2.5 yields [A, B] once
                                                    // the trailing nulls are removed.
                                                    var finalOpponents = new WizardController[5];
                                                    finalOpponents[0] = opponent;
                                                    maxCombo--;
                                                    var index = 1;

                                                    foreach (var o in sortedOpponents)
                                                    {
                                                        if (maxCombo == 0)
                                                            break;
                                                        finalOpponents[index] = o.Key;
                                                        index++;
                                                        maxCombo--;
                                                    }
                                                    // Removes the unused null slots so StartAttack only
                                                    // receives real targets.
                                                    finalOpponents = Array.FindAll(finalOpponents, obj => obj != null && !obj.IsDead);
                                                    opponents = finalOpponents;
                                                        ShowSelectionCircle(opponents);
                                                        //selection is on this part
                                                    attack.StartAttack(opponents);
                                                }
                                                else if (attack.AttackType == AttackType.Single)
                                                {
                                                    opponents = Array.FindAll(opponents, obj => obj != null && !obj.IsDead);
                                                        ShowSelectionCircle(opponents);
                                                    attack.StartAttack(opponents);
                                                }
                                                else if (attack.AttackType == AttackType.AOE)
                                                {
                                                    opponents = Array.FindAll(opponents, obj => obj != null && !obj.IsDead);
                                                        ShowSelectionCircle(opponents);

                                                    // AOE attacks aim at a fixed arena point, mirrored
                                                    // to (-3.5, -0.5) when this wizard is on the right
                                                    // team.
                                                    var position = new Vector2(3.5f, -0.5f);
                                                    if (wizard.team == WizardController.Team.Right)
                                                        position.x = -position.x;
                                                    attack.AttackAtPosition(position);
                                                }
                                            }
                                            break;

                                        // Heals only fire when a target is below half its initial
                                        // health; otherwise the turn is skipped so another ability
                                        // can be tried.
                                        case AttackDamage.DamageType.Heal:
                                            {
                                                if (opponents != null && opponents.Length > 1)
                                                {
                                                    // When several targets exist, one wounded member is
                                                    // enough to heal the whole group, not just the
                                                    // wounded ones. For example, healths 40/100 and
                                                    // 90/100 qualify because 40 < 50.
                                                    var needToHelp = Array.FindAll(opponents, obj => obj != null && !obj.IsDead && obj.health < obj.initialHealth / 2);
                                                    if (needToHelp != null && needToHelp.Length > 0)
                                                    {
                                                        ShowSelectionCircle(opponents);
                                                        attack.StartAttack(opponents);
                                                    }
                                                    else
                                                        performAttack = true;
                                                }
                                                else if (opponents != null && opponents.Length == 1)
                                                {
                                                    if (opponents[0].health < (opponents[0].initialHealth / 2))
                                                    {
                                                        ShowSelectionCircle(opponents);
                                                        attack.StartAttack(opponents);
                                                    }
                                                    else
                                                        performAttack = true;
                                                }
                                                else
                                                    performAttack = true;
                                            }
                                            break;
                                        // These effects start after a 0.1 second delay through
                                        // GameManager, but the attack is returned at once, so
                                        // callers see success before it actually begins.
                                        case AttackDamage.DamageType.Stun:
                                        case AttackDamage.DamageType.Shield:
                                        case AttackDamage.DamageType.Taunt:
                                            {
                                                ShowSelectionCircle(opponents);
                                                GameManager.Instance.GetDelayed(0.1f, () => attack.StartAttack(opponents));
                                            }
                                            break;

                                        // These damage types are never performed by this AI; they
                                        // always force a retry.
                                        case AttackDamage.DamageType.AttackBuffs:
                                        case AttackDamage.DamageType.Cooldown:
                                        case AttackDamage.DamageType.Counter:
                                        case AttackDamage.DamageType.GroupCounter:
                                        case AttackDamage.DamageType.DamageBooster:
                                        case AttackDamage.DamageType.Resurrect:
                                        case AttackDamage.DamageType.Resistance:
                                        case AttackDamage.DamageType.AttackDeBuffs:
                                            performAttack = true;
                                            break;
                                    }

                                    // A null return makes ActuallyHandleAttack report failure, and
                                    // HandleAttack schedules another try in 0.1 seconds.
                                    if (performAttack)
                                    {
                                        performAttack = false;
                                        return null;
                                    }

                                    // Every ability already marked used is reported with turnCount
                                    // 1. This runs before the chosen ability is marked, so the
                                    // chosen one is not reported here this turn.
                                    for (var innerCounter = 0; innerCounter < allAttack.Length; innerCounter++)
                                    {
                                        var o = allAttack[innerCounter];
                                        if (o.isUsed && OnUpdateAbilityTurnDataAI != null)
                                        {
                                            var texture2d = new AbilityTurnData()
                                            {
                                                abilityWizard = wizard, abilityAttackInfo = o, turnCount = 1
                                            };
                                            var abilityTurnData = texture2d;
                                            OnUpdateAbilityTurnDataAI(abilityTurnData);
                                        }
                                    }
                                    // Only non-gesture abilities are consumed: they are marked
                                    // used and reported with turnCount 0, which removes them from
                                    // later random picks.
                                    if (info.isNonGestureAbility != 0)
                                    {
                                        info.isUsed = true;
                                        if (OnUpdateAbilityTurnDataAI != null)
                                        {
                                            var texture2d = new AbilityTurnData()
                                            {
                                                abilityWizard = wizard, abilityAttackInfo = info, turnCount = 0
                                            };
                                                var abilityTurnData = texture2d;
                                            OnUpdateAbilityTurnDataAI(abilityTurnData);
                                        }
                                    }

                                    return attack;
                                }
                        }
                    
            }
        } catch (Exception e) {}

        // Reached when there are no unused abilities, no matching attack component, or an
        // exception was swallowed by the catch above.
        return null;
    }

    private void ShowSelectionCircle(WizardController[] opponents)
    {
        // Clears existing circles through the first target's arenaManager, then shows a circle on
        // each non-null target.
        if (opponents != null && opponents.Length >= 1)
        {
            opponents[0].arenaManager.ClearSelectionCircleList();
            for (var i = 0; i < opponents.Length; i++)
            {
                if (opponents[i] != null)
                    opponents[i].arenaManager.ShowSelectionCircle(opponents[i]);
            }
        }
    }

    /// <summary>
    /// Loads a team-specific effect prefab and starts it at the world position of the opponent's
    /// head impact bone. If the opponent has no SkeletonAnimator or that bone, the spawned object
    /// is never started.
    /// </summary>
    private void StartEffect(WizardController opponent)
    {
        GameObject go = null;
        var bone = "ImpactHeadFx";
        if (opponent != null)
        {
            if (opponent.team == WizardController.Team.Left)
                go = Resources.Load("Prefabs/GamePlay/Ability/AbilityEffectOnHero") as GameObject;
            else
                go = Resources.Load("Prefabs/GamePlay/Ability/AbilityEffect") as GameObject;

            if (go == null)
                return;
            // The prefab is instantiated before the skeleton checks, so an instance exists even
            // when those checks fail.
            var pEffect = Instantiate(go).GetComponent<ParticleEffect>();
            if (opponent.GetComponent<Spine.Unity.SkeletonAnimator>() != null)
            {
                var boneTemp = opponent.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone(bone);
                if (boneTemp != null)
                {
                    // Spine bone coordinates are local to the skeleton, so they are transformed to
                    // world space before being used as the effect's start position.
                    var worldPos = opponent.transform.TransformPoint(new Vector3(boneTemp.WorldX, boneTemp.WorldY, 0));
                    Vector2 targetPos = new Vector2(worldPos.x, worldPos.y);

                    if (pEffect != null)
                    {
                        pEffect.StartPos = targetPos;
                        pEffect.StartEffect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Candidates must be alive, in base and on triggerTeam, and must not have a summoned wizard
    /// with non-zero health in front of them. If none remain, the attack timer is restarted for 0.8
    /// to 2.0 seconds and null is returned.
    /// </summary>
    public override WizardController GetRandomOpponent(WizardController.Team triggerTeam)
    {
        var wizards = WizardController.FindAll(WizardController.Team.Both);
        wizards = Array.FindAll(wizards, opp=>
        {
            var value = !opp.IsDead && opp.InBase && opp.team == triggerTeam;
            if (opp.summonWizard != null && opp.summonWizard.health != 0)
                value = false;
            return value;
        });

        if (wizards.Length == 0)
        {
            attackDelay.StartTimer(0.8f + Random.value * 1.2f);
            return null;
        }
        // The integer overload of Random.Range excludes its upper bound, so every index from 0 to
        // Length-1 is possible.
        return wizards[Random.Range(0, wizards.Length)];
    }

    /// <summary>
    /// Uses the same filter and empty-case timer restart as GetRandomOpponent, but returns every
    /// candidate instead of one.
    /// </summary>
    public override WizardController[] GetAllOpponents(WizardController.Team triggerTeam)
    {
        var wizards = WizardController.FindAll(WizardController.Team.Both);
        wizards = Array.FindAll(wizards, opp => {
            var value = !opp.IsDead && opp.InBase && opp.team == triggerTeam;
            if (opp.summonWizard != null && opp.summonWizard.health != 0)
                value = false;
            return value;
        });

        if (wizards.Length == 0)
        {
            attackDelay.StartTimer(0.8f + Random.value * 1.2f);
            return null;
        }

        return wizards;
    }

    /// <summary>
    /// Drives a retry loop: each failed attempt schedules itself again after 0.1 seconds until an
    /// attack is produced or the wizard dies. Invoke finds the method by its name, so renaming
    /// HandleAttack breaks the loop.
    /// </summary>
    public override void HandleAttack()
    {
        var aiCallback = ActuallyHandleAttack();
        if (!aiCallback && !wizard.IsDead)
            Invoke("HandleAttack", 0.1f);
    }

    /// <summary>
    /// Keeps the array length but replaces each opponent with null at a 50% chance, so callers must
    /// tolerate null entries.
    /// </summary>
    public override WizardController[] GetSomeOpponents(WizardController.Team triggerTeam)
    {
        var opponents = GetAllOpponents(triggerTeam);
        if (opponents == null || opponents.Length == 0)
            return new WizardController[0];

        // For example, three opponents could come back as [A, null, C].
        return opponents.Select(o => UnityEngine.Random.value < 0.5f ? o : null).ToArray();
    }
    
    /// <summary>
    /// Attacks only while the wizard is alive or a summon, no wave animation is playing and it is
    /// not stunned. Returns true only when GetIAttack produced an attack.
    /// </summary>
    public override bool ActuallyHandleAttack()
    {
        if (((wizard.IsSummon || !wizard.IsDead) && !wizard.arenaManager.isWaveAnimationShowing) && !wizard.IsStunning)
        {
            var attack = GetIAttack(true);
            // lastAttack is overwritten even with null, so it reflects the most recent attempt
            // rather than the most recent success.
            if (wizard != null && wizard.arenaManager != null)
                wizard.arenaManager.lastAttack = attack;
            
            if (attack != null)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first attack component whose first damage type matches. If an active ability
    /// with that code still has uses left, one use is spent first. The attack is returned even when
    /// no use could be spent.
    /// </summary>
    private IAttack GetActiveAbility(MonoBehaviour[] allAttacks, AttackDamage.DamageType damageType)
    {
        var shieldAttack = Array.Find(allAttacks, a => (a as IAttack).Damages[0].damageType == damageType);
        if (shieldAttack != null)
        {
            var ability = Array.Find(wizard.activeAbilites, a => a.remainingUsage != 0 && a.id == (shieldAttack as IAttack).AttackCode);
            if (ability != null)
            {
                ability.remainingUsage--;
                return shieldAttack as IAttack;
            }
        }
        return shieldAttack as IAttack;
    }

    /// <summary>
    /// Picks, in order, enough opponents for their combined health to reach the total damage.
    /// Sorting by health percentage happens only when performHealthFilter is set and the wizard is
    /// off the right team or the ability is non-gesture. The sort reorders the caller's array in
    /// place.
    /// </summary>
    public List<WizardController> GetTargets(AttackInfo info, WizardController[] opponents, bool performHealthFilter = false)
    {
        var performSort = (wizard.team != WizardController.Team.Right || info.isNonGestureAbility != 0);
        if (performSort)
        {
            if(performHealthFilter)
                Array.Sort(opponents, (a, b) => a.HealthPercentage.CompareTo(b.HealthPercentage));
        }

        var targets = new List<WizardController>();

        var damage = wizard.damageHandler.GetTotalDamage(info.Damages[0].damage, null);

        float total = 0;

        // With damage 100 and healths 30, 40, 50, the running totals are 30 (added, 30 is not over
        // 50), then 70 (added, over about 33, stop), giving two targets. A first health of 120
        // exceeds the damage, so it is added alone.
        for (int i = 0; i < opponents.Length; i++)
        {
            var wc = opponents[i];
            total += wc.health;
            if (total <= damage)
            {
                targets.Add(wc);
                if (i + 1 < opponents.Length && total > (damage / (targets.Count + 1)))
                    break;
            }
            else
            {
                targets.Add(wc);
                break;
            }
        }
        return targets;
    }

    /// <summary>
    /// Sorts in place and returns the same array instance.
    /// </summary>
    private WizardController[] SortWizards(WizardController[] opponents)
    {
        Array.Sort(opponents, OnComparison);
        return opponents;
    }

    /// <summary>
    /// Ranks each wizard by the lowest damage type among its abilities whose NoOfTurns is non-zero,
    /// breaking ties by health. If either side has no such ability, it returns 1, placing a after
    /// b.
    /// </summary>
    static int OnComparison(WizardController a, WizardController b)
    {
        var attackInfosA = Array.FindAll(a.abilitesInfo, at => at.NoOfTurns != 0);
        var attackInfosB = Array.FindAll(b.abilitesInfo, at => at.NoOfTurns != 0);
        Array.Sort(attackInfosA, (x, y) => x.Damages[0].damageType.CompareTo(y.Damages[0].damageType));
        Array.Sort(attackInfosB, (x, y) => x.Damages[0].damageType.CompareTo(y.Damages[0].damageType));

        if (attackInfosB.Length == 0 || attackInfosA.Length == 0)// No more attacks
            return 1;

        var headCompare = attackInfosA[0].Damages[0].damageType.CompareTo(attackInfosB[0].Damages[0].damageType);

        if (headCompare == 0)
            headCompare = a.health.CompareTo(b.health);

        return headCompare;
    }


    /// <summary>
    /// Scans abilities in the given order for the first Damage-type one that can kill at least one
    /// opponent and is usable. A usable ability is either normal or a non-gesture ability with
    /// remainingUsage not zero. When doAttack is set, the attack is started, and null is returned
    /// if nothing qualifies.
    /// </summary>
    private IAttack CheckForKillShot(AttackInfo[] attacks, WizardController[] opponents, MonoBehaviour[] allAttacks, bool doAttack)
    {
        IAttack attack = null;
        var killingOpponents = new WizardController[0];

        AttackInfo info = null;
        foreach (var o in attacks)
        {
            var infoTemp = o;
            // killingOpponents is recomputed on every pass, so after the break it holds the
            // opponents that the chosen ability can kill.
            killingOpponents = Array.FindAll(opponents, opponent =>
            {
                return opponent.health < wizard.damageHandler.GetTotalDamage(infoTemp.Damages[0].damage, null);
            });
            if (killingOpponents.Length > 0 && infoTemp.Damages[0].damageType == AttackDamage.DamageType.Damage)
            {
                if (infoTemp.isNonGestureAbility == 0 ||//if normal selected attack and if not already used
                    (infoTemp.isNonGestureAbility > 0 && infoTemp.remainingUsage != 0))////Check for limited ability uses
                {
                    attack = Array.Find(allAttacks, a => (a as IAttack).AttackCode == infoTemp.id) as IAttack;
                    info = infoTemp;
                    break;
                }
            }
        }
        if (doAttack && attack != null)
        {
            // AOE kill shots use the same mirrored fixed position as GetIAttack. Non-gesture ones
            // spend a use and mana, while normal AOE attacks cost neither.
            if (attack.AttackType == AttackType.AOE)
            {
                if (info.isNonGestureAbility != 0)
                {
                    if (info.remainingUsage != 0)
                    {
                        // Only positive counts are decremented, so a negative remainingUsage
                        // passes the usability check and is never reduced.
                        if (info.remainingUsage > 0)
                        {
                            if (doAttack)
                                info.remainingUsage--;
                        }

                        var position = new Vector2(3.5f, -0.5f);
                        if (wizard.team == WizardController.Team.Right)
                            position.x = -position.x;
                        if (doAttack)
                        {
                            attack.AttackAtPosition(position);
                            ReduceMojo(info.manaNeededToPerform);
                        }
                        return attack;
                    }
                }
                else
                {
                    var position = new Vector2(3.5f, -0.5f);
                    if (wizard.team == WizardController.Team.Right)
                        position.x = -position.x;
                    if (doAttack)
                        attack.AttackAtPosition(position);
                    return attack;
                }
            }
            else
            {
                // Non-AOE kill shots hit every killable opponent at once; mana is deducted only
                // for non-gesture abilities.
                attack.StartAttack(killingOpponents);
                if (info.isNonGestureAbility > 0)
                    ReduceMojo(info.manaNeededToPerform);
            }
        }
        return attack;
    }

    /// <summary>
    /// Left-team wizards draw from the hero counter; any other team draws from the enemy counter.
    /// </summary>
    public void ReduceMojo(int value)
    {
        if (wizard.team == WizardController.Team.Left)
        {
            wizard.arenaManager.ReduceHeroMojoCounter(value);
        }
        else
        {
            wizard.arenaManager.ReduceEnemyMojoCounter(value);
        }
    }
}
