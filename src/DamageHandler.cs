/*
 * Applies incoming damage, heals, cooldown changes, stuns and taunts to the wizard it sits on. It
 * also plays critical-hit effects and tracks type matchups. A caller starts a session with
 * StartDamage, StartActiveAbilityDamage or StartArtifactDamage. Each session adds a GUID to
 * coroutineRunning and runs a coroutine that calls TakeDamage every frame until EndDamage removes
 * that GUID. TakeDamage drops hits on summoned, out-of-base or dead wizards; Damage then subtracts
 * shield resistance and changes health, timers or quest counts. The attacker's GetTotalDamage
 * supplies the amount from character damage, an optional critical type bonus, buff and debuff
 * values and chest reduction.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
/// <summary>
/// Needs WizardController, EffectManager and SelectionTrigger on the same GameObject and an
/// ArenaManager in the scene, all looked up once in Awake.
/// </summary>
public class DamageHandler : MonoBehaviour
{
    private WizardController wizardController;
    private EffectManager effectManager;
    private ArenaManager arenaManger;
    private InGameRewardHandler inGameRewardHandler;
    public GameObject criticalEffectPrefab;
    private SelectionTrigger selectionTrigger;
    private float currentDeltaTime;
    /// <summary>
    /// Set by the first hit that lands while the wizard is out of base, so the miss event fires
    /// once; single hits clear it again through ResetMiss after 0.75 seconds.
    /// </summary>
    private bool miss;
    public bool isBlockAvailable;
    /// <summary>
    /// Set back to false on the attacker's handler after each Damage-type session ends.
    /// </summary>
    public bool isDamageMojoGiven = false;

    /// <summary>
    /// Raised at the end of every StartDamageCoroutine session, after rewards and dispatches;
    /// artifact sessions do not raise it.
    /// </summary>
    public event Action OnDamageEnded;

    /// <summary>
    /// GUIDs of active damage sessions; a session loop keeps applying damage while its GUID is
    /// present, so EndDamage is what stops it.
    /// </summary>
    private HashSet<string> coroutineRunning = new HashSet<string>();
    /// <summary>
    /// Critical effects started by this handler; StopCriticalEffect removes them, and
    /// Wizard_OnDeath removes them all at death.
    /// </summary>
    private List<IEffect> runningEffects = new List<IEffect> ();
    /// <summary>
    /// Keyed by the opponent's uniqueId, so each opponent is recorded at most once between
    /// StartFavoriteAttack and EndFavoriteAttack.
    /// </summary>
    private Dictionary<string, WizardController.CharacterType> advantages = new Dictionary<string, WizardController.CharacterType>();
    private Dictionary<string, WizardController.CharacterType> disadvantages = new Dictionary<string, WizardController.CharacterType>();
    /// <summary>
    /// ArenaManager must already exist when this runs, because its inGameRewardHandler is read
    /// straight away.
    /// </summary>
    void Awake()
    {
        wizardController = GetComponent<WizardController>();
        effectManager = GetComponent<EffectManager>();
        arenaManger = FindObjectOfType<ArenaManager>();
        inGameRewardHandler = arenaManger.inGameRewardHandler;
        selectionTrigger = GetComponent<SelectionTrigger>();
        wizardController.OnLateDeathUpdate += Wizard_OnDeath;
    }

    public void Init() {

    }

    /// <summary>
    /// Iterates over a copy of runningEffects so that entries can be removed from the live list
    /// during the pass.
    /// </summary>
    private void Wizard_OnDeath(WizardController wizard) {
        new List<IEffect>(runningEffects).ForEach(delegate(IEffect effect) {
            if (effect != null)
            {
                runningEffects.Remove(effect);
            }
        });
    }

    /// <summary>
    /// Scales an ability's base damage by the wizard's characterDamage; e.g. 20 with
    /// characterDamage 1.5 gives 30.
    /// </summary>
    public float GetNormalDamage(float abilityDamage)
    {
        return abilityDamage * wizardController.characterDamage;
    }

    /// <summary>
    /// Sums the Health-type values of every artifact whose trigger matches; two matching artifacts
    /// giving 10 and 5 return 15. With no artifact array the result is 0.
    /// </summary>
    public float GetHealthArtifactBonus(WizardController wizard, ArtifactInfo.ArtifactTriggerType artifactTriggerType) {
        float attackerArtifactBonus = 0;
        if (wizard.artifacts != null)
        {
            Array.ForEach(wizard.artifacts, delegate(ArtifactInfo artifact) {
                if (artifact != null && artifact.artifactTriggerType == artifactTriggerType)
                {
                    Array.ForEach(artifact.artifactDamages, delegate (ArtifactInfo.ArtifactDamage damage) {
                        if (damage.type == ArtifactInfo.ArtifactDamage.ArtifactType.Health)
                            attackerArtifactBonus += damage.value;
                    });
                }
            });

        }
        return attackerArtifactBonus;
    }
    /// <summary>
    /// Same sum for Timer-type entries, but a null wizard also returns 0, which lets
    /// StartDamageCoroutine pass a null attacker.
    /// </summary>
    public float GetCooldownArtifactBonus(WizardController wizard, ArtifactInfo.ArtifactTriggerType artifactTriggerType)
    {
        float attackerArtifactBonus = 0;
        if (wizard != null)
        {
            if (wizard.artifacts != null)
            {
                Array.ForEach(wizard.artifacts, delegate (ArtifactInfo artifact) {
                    if (artifact != null && artifact.artifactTriggerType == artifactTriggerType)
                    {
                        Array.ForEach(artifact.artifactDamages, delegate (ArtifactInfo.ArtifactDamage damage) {
                            if (damage.type == ArtifactInfo.ArtifactDamage.ArtifactType.Timer)
                                attackerArtifactBonus += damage.value;
                        });
                    }
                });

            }
        }
        return attackerArtifactBonus;
    }

    /// <summary>
    /// Same sum for Damage-type entries; unlike the cooldown variant, it reads wizard.artifacts
    /// without checking the wizard for null.
    /// </summary>
    public float GetAttackAtifactBonus(WizardController wizard, ArtifactInfo.ArtifactTriggerType artifactTriggerType)
    {
        float attackerArtifactBonus = 0;
        if (wizard.artifacts != null)
        {
            Array.ForEach(wizard.artifacts, delegate (ArtifactInfo artifact) {
                if (artifact != null && artifact.artifactTriggerType == artifactTriggerType)
                {
                    Array.ForEach(artifact.artifactDamages, delegate (ArtifactInfo.ArtifactDamage damage) {
                        if (damage.type == ArtifactInfo.ArtifactDamage.ArtifactType.Damage)
                            attackerArtifactBonus += damage.value;
                    });
                }
            });

        }
        return attackerArtifactBonus;
    }

    /// <summary>
    /// Turns the type matchup between wizard and opponent into extra damage; the math itself is
    /// done by WizardController.FavoriteBonus and GetBonusDamageValue.
    /// </summary>
    public float GetCharacterTypeBonus(WizardController wizard, WizardController opponent, float damage) {
        return wizard.GetBonusDamageValue(WizardController.FavoriteBonus(wizard.characterType, opponent.characterType, 0f), damage);
    }
	
    /// <summary>
    /// Computes the damage this wizard deals, before the target's shields apply. A summon hands off
    /// to its parent's handler, so summons hit with the parent's stats and critical roll.
    /// </summary>
    public float GetTotalDamage(float abilityDamage, WizardController opponent = null)
    {
        if (wizardController.IsSummon) {
            return wizardController.summonParent.GetComponent<DamageHandler> ().GetTotalDamage (abilityDamage, opponent);
        }
        float totalDamage = 0;
        float normalDamage = GetNormalDamage(abilityDamage);

        totalDamage += normalDamage;

        float bonusDamage = 0;
        if (opponent != null)
        {
            DamageHandler opponentDamageHandler = opponent.GetComponent<DamageHandler>();
            // This rolls the critical flag on this handler, which IsCriticalAvailable below reads.
            CheckIfCriticalAvailable(this);
            if (IsCriticalAvailable)
            {
                // A critical adds the type bonus worked out on characterDamage, not on the scaled
                // ability damage.
                bonusDamage = wizardController.GetBonusDamageValue(WizardController.FavoriteBonus(wizardController.characterType, opponent.characterType, 0f), wizardController.characterDamage);
            }

            totalDamage += bonusDamage;
        }

        float attackArtifactValue = 0;
        if (wizardController != null)
        {
            // attackBuffValue is used as a magnitude: after the sign checks it is never negative,
            // so it can only raise damage.
            attackArtifactValue = wizardController.attackBuffValue;
            if (attackArtifactValue > 0)
            {
                attackArtifactValue *= 1;
            }
            else if (attackArtifactValue < 0)
            {
                attackArtifactValue *= -1;
            }
        }
        float debuffArtifactValue = 0;
        if (wizardController != null)
        {
            // attackDebuffValue ends up zero or negative whatever sign it had, so it can only
            // lower damage.
            debuffArtifactValue = wizardController.attackDebuffValue;

            if (debuffArtifactValue < 0)
            {
                debuffArtifactValue *= 1;
            }
            else if (debuffArtifactValue > 0)
            {
                debuffArtifactValue *= -1;
            }
        }
        float defenceArtifactValue = 0;
        float neutralArtifactValue = 0;
        if (opponent != null)
        {
            // Both of the opponent's defence values are negated before use, so a positive value
            // lowers the damage.
            defenceArtifactValue = opponent.defenseUpValue;
            defenceArtifactValue *= -1;
            neutralArtifactValue = opponent.defenseDownValue;
            neutralArtifactValue *= -1;
        }

        // All four modifiers are fractions of the same running total and are added in one step, so
        // none compounds on another; e.g. total 100, buff 0.2, debuff 0.1, defenseUpValue 0.3 and
        // defenseDownValue 0 give 100 + 20 − 10 − 30 = 80.
        totalDamage += (attackArtifactValue * totalDamage) + (debuffArtifactValue * totalDamage) + (defenceArtifactValue * totalDamage) + (neutralArtifactValue * totalDamage);

        //ChestDamageReduction
        if (wizardController != null && opponent != null && opponent.IsTreasureChest && wizardController.characterType != opponent.characterType)
        {
            if (GameDb.DB != null && GameDb.DB.masterValues != null)
            {
                // Only a treasure-chest target of a different character type gets this cut, and
                // the reduction is a whole percent; e.g. 80 with chestDamageReduction 25 becomes
                // 60.
                int damageReduction = GameDb.DB.masterValues.chestDamageReduction;
                if (damageReduction > 0)
                {
                    totalDamage = totalDamage - ((totalDamage * damageReduction) / 100);
                }
            }
        }

        return totalDamage;
    }

    /// <summary>
    /// Invoked 0.75 seconds after a single-hit miss, so the next out-of-base hit can dispatch
    /// another miss.
    /// </summary>
    public void ResetMiss()
    {
        miss = false;
    }

    /// <summary>
    /// Handles one hit, or one frame of damage over time, and returns the amount applied, or 0 when
    /// the hit is ignored. A wizard with a summonWizard set takes nothing; a wizard outside its
    /// base registers a miss; a dead wizard is skipped.
    /// </summary>
    private float TakeDamage(AttackDamage.DamageType damageType, float totalDamage, WizardController attacker, IAttack iAttack,
        float attackDuration = 0, bool damageOverTime = false, bool allowMultiHitForMana = false)
    {
        Shield[] shield = this.GetComponents<Shield>();
        if (wizardController.summonWizard != null)
        {
            return 0;
        }
        else
        {
            if (!wizardController.InBase)
            {
                // Out of base, only the first hit dispatches a miss, and only when no Shield has
                // its attack active; later hits return 0 until miss is cleared. Damage over time
                // does not schedule the reset.
                if (!miss)
                {
                    miss = true;
                    if (!damageOverTime)
                        Invoke("ResetMiss", 0.75f);

                    // Code to dispatch miss
                    bool isShieldActive = false;
                    foreach (Shield shieldComponent in shield)
                    {
                        if (shieldComponent.attackActive == true)
                        {
                            isShieldActive = true;
                            break;
                        }
                    }
                    if (!isShieldActive)
                        wizardController.DispatchAttackMiss();

                }
                return 0;
            }

            else if (wizardController.IsDead)
            {
                return 0;
            }

            else
            {
                // A negative Shield or Resistance amount is settled by the first Shield component
                // alone. If its attack is active, the hit is absorbed and an AOE attack breaks it.
                // Otherwise the amount goes to Damage with the attack duration and no multi-hit
                // flag.
                if (damageType == AttackDamage.DamageType.Shield || damageType == AttackDamage.DamageType.Resistance) {
                    if (totalDamage < 0) {
                        foreach (Shield shieldComponent in shield)
                        {
                            if (shieldComponent.attackActive == true)
                            {
                                if(iAttack.AttackType == AttackType.AOE) {
                                    shieldComponent.BreakShield();
                                }
                                return 0;
                            }
                            else
                                return Damage(damageType, totalDamage, attacker, shield, attackDuration);
                        }
                    }
                }
                // Positive Shield and Resistance amounts, and all other types, reach this point;
                // Taunt passes its own amount in the duration slot.
                if (damageType == AttackDamage.DamageType.Taunt)
                    return Damage(damageType, totalDamage, attacker, shield, totalDamage, allowMultiHitForMana);
                else
                    return Damage(damageType, totalDamage, attacker, shield, attackDuration, allowMultiHitForMana);
            }
        }
    }

    /// <summary>
    /// Applies an amount that is already computed and returns what is left after resistance,
    /// floored at zero. With takeDamage false, cooldown and stun still take effect, but health is
    /// not changed and the wizard cannot die.
    /// </summary>
    public float Damage(AttackDamage.DamageType damageType, float totalDamage, WizardController attacker, Shield[] shields, float attackDuration, bool allowMultiHirForMana = false, bool takeDamage = true)
    {
        //Compare with resistance
        if (damageType != AttackDamage.DamageType.Heal)
        {
            // Every shield's resistance to this damage type is summed and subtracted; heals skip
            // this step, so shields never reduce healing.
            float resistanceTo = 0;
            for (int i = 0; i < shields.Length; i++)
            {
                Shield shield = shields[i];
                resistanceTo += shield.ResistanceDamage(totalDamage, damageType);
            }
            totalDamage -= resistanceTo;
        }

        // Negative or tiny remainders become 0, so resistance larger than the hit cannot turn
        // damage into healing.
        if (totalDamage < 0.00001f)
        {
            totalDamage = 0f;
        }
        if (damageType == AttackDamage.DamageType.Damage)
        {
            if (takeDamage)
                wizardController.health -= totalDamage;
        }
        else if (damageType == AttackDamage.DamageType.Cooldown)
        {
            // Cooldown amounts are percentages of the current timeout, and the sign flips when a
            // teammate causes them; e.g. timeout 10 s with 20 from an enemy gives 12 s, and from
            // an ally 8 s.
            if (attacker != null && attacker.team == wizardController.team)
                totalDamage *= -1;

            wizardController.TurnTimer.SetNewTimeout(wizardController.TurnTimer.Timeout + (wizardController.TurnTimer.Timeout * (totalDamage / 100)));
            arenaManger.ArenaGameUI.CharacterUpdate();
        }
        else if (damageType == AttackDamage.DamageType.AttackBuffs)
        {
        }
        else if (damageType == AttackDamage.DamageType.Heal)
        {
            if (QuestController.Instance.CheckQuestActivity(QuestActivity.Heal, "oc24", string.Empty)) {
                QuestController.Instance.AddCountForType (QuestActivity.Heal, 1, "oc24", string.Empty);
            }
            // A heal stops at full health; health a synergy lifted above it stays.
            float healthBefore = wizardController.health;
            if (takeDamage)
                wizardController.health += wizardController.initialHealth * (totalDamage / 100);
            // E.g. with maximum 400 and 390 before a heal of 25, the 490 is cut to 400; with 450
            // before, the result stays at 450.
            if (wizardController.health > wizardController.initialHealth)
                wizardController.health = Mathf.Max(wizardController.initialHealth, healthBefore);
        }
        else if (damageType == AttackDamage.DamageType.Stun)
        {
            // A stun pauses the turn timer for the given amount, but only while the wizard is not
            // attacking; the stun quest counts only Right-team targets.
            if (!wizardController.attacking) {
                if (wizardController.team == WizardController.Team.Right && QuestController.Instance.CheckQuestActivity(QuestActivity.Stun, "oc24", string.Empty)) {
                    QuestController.Instance.AddCountForType (QuestActivity.Stun, 1, "oc24", string.Empty);
                }
                wizardController.PauseTurnTimer(totalDamage);
            }
        } else if (damageType == AttackDamage.DamageType.Taunt) {
            // A taunt changes no stats here; only the quest count is updated, and only for a
            // Left-team target that is not attacking.
            if (takeDamage && wizardController.team == WizardController.Team.Left && !wizardController.attacking && QuestController.Instance.CheckQuestActivity(QuestActivity.Taunt, "oc24", string.Empty)) {
                QuestController.Instance.AddCountForType (QuestActivity.Taunt, 1, "oc24", string.Empty);
            }
        }

        // A remaining health of 0.1 or less also counts as death.
        if (takeDamage && wizardController.health <= 0.1f)
        {
            wizardController.Die();
        }
        // The health label is refreshed on every call, including heals, stuns and zero amounts.
        wizardController.gui.characterHealthDisplay.text = (wizardController.HealthPercentage) + " %";
        return totalDamage;
    }

    /// <summary>
    /// Reuses the first TauntAttack on the target or adds one, then resets it to a self-triggered
    /// attack with no damages. It lasts noOfTurns turns, with the fraction dropped, and has the
    /// given attacker as its only TauntAttackers entry; it is then started on the target itself.
    /// </summary>
    public void DoTheTaunt(WizardController wizardController, WizardController attacker, AttackDamage.DamageType damageType, float totalDamage, float noOfTurns) {
        TauntAttack tauntAttack = Array.Find<TauntAttack>(wizardController.GetComponents<TauntAttack>(), (TauntAttack w) => {
            return w != null;
        });
        if (tauntAttack == null) {
            tauntAttack = wizardController.gameObject.AddComponent<TauntAttack>();
        }
        tauntAttack.NoOfTurns = (int)noOfTurns;
        tauntAttack.AttackId = "GenericShield";
        tauntAttack.Damages = new AttackDamage[0];
        tauntAttack.CooldownTime = 0f;
        tauntAttack.tauntEffect = null;
        tauntAttack.attackDuration = 1;
        tauntAttack.AttackTrigger = string.Empty;
        tauntAttack.attackRadius = 1;
        tauntAttack.TauntAttackers = new WizardController[] {attacker};
        tauntAttack.triggerType = AttackTrigger.TriggerType.Self;
        tauntAttack.StartAttack (new WizardController[]{ wizardController });
    }

    /// <summary>
    /// Runs one damage session for a GUID. Each frame it applies the rate, scaled by deltaTime for
    /// damage over time, and adds up what landed; once EndDamage runs, it handles rewards,
    /// artifacts and dispatches. For a single hit the loop body runs once, because the caller ends
    /// the GUID right after the first yield.
    /// </summary>
    private IEnumerator StartDamageCoroutine(AttackDamage.DamageType damageType, float rate, WizardController attacker, IAttack iAttack, string guid, bool damageOverTime, float attackDuration = 0, bool allowMultiHitForMana = false)
    {
        float totalDamge = 0;
        float saveBonus = 0;
        // An OnHit Health artifact on the target takes a share of incoming Damage; e.g. rate 100
        // with bonus 20 applies 80, and saveBonus holds 20.
        float ArtifactBonus = GetHealthArtifactBonus(wizardController, ArtifactInfo.ArtifactTriggerType.OnHit);
        if (ArtifactBonus > 0 && damageType == AttackDamage.DamageType.Damage)
        {
            saveBonus = (rate* (ArtifactBonus* 0.01f));
            rate -= rate * (ArtifactBonus * 0.01f);
        }
        currentDeltaTime = Time.time - selectionTrigger.selectionTimeStamp;
        float randomVal = 0;

        while (coroutineRunning.Contains(guid))
        {
            if (!wizardController.isBlockActive)
            {
                totalDamge += TakeDamage(damageType, rate * (!damageOverTime ? 1F : Time.deltaTime), attacker, iAttack, attackDuration, damageOverTime, allowMultiHitForMana);
                yield return null;
            }
            else
            {
                // While blocking, each tick is cut by a random fraction between minBlockValue and
                // maxBlockValue percent; with 30 and 50, a 100 hit lands between 50 and 70.
                float min = (float)GameDb.DB.masterValues.minBlockValue /  100;
                float max = (float)GameDb.DB.masterValues.maxBlockValue/ 100;
                randomVal =  UnityEngine.Random.Range(min, max);
                totalDamge += TakeDamage(damageType, ((rate * (!damageOverTime ? 1F : Time.deltaTime)) * (1 - randomVal)), attacker, iAttack, attackDuration, damageOverTime, allowMultiHitForMana);
                yield return null;
            }
        }
        // Rewards spawn only when something landed, and collectables only for Left-team attackers.
        if (totalDamge > 0)
        {
            inGameRewardHandler.StartCoroutine( inGameRewardHandler.SpawnReward(wizardController));
            if (attacker != null && attacker.team == WizardController.Team.Left) {
                inGameRewardHandler.SpwanCollectables (wizardController, attacker);
            }
        }
        if (damageType == AttackDamage.DamageType.Damage)
        {
            if (ArtifactBonus > 0)
            {
                ArtifactInfo artifact = Array.Find(wizardController.artifacts, delegate (ArtifactInfo a) {
                    return a != null && a.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnHit && a.artifactDamages[0].type == ArtifactInfo.ArtifactDamage.ArtifactType.Health;
                });
                // The reported total is scaled up by the artifact percent; e.g. 80 landed with
                // bonus 20 is reported as 96.
                totalDamge += (totalDamge* (ArtifactBonus* 0.01f));
                wizardController.DispatchArtifactDamage(artifact, saveBonus);
            }

            // A blocked hit also dispatches the last tick's block fraction as a percent; the
            // attacker's combo type is reset after each dispatch.
            if (!wizardController.isBlockActive)
            {
                if (attacker != null)
                {
                    wizardController.DispatchTakeDamage(totalDamge, attacker.IsComboAttack, damageType);
                    attacker.IsComboAttack = TapToBlockComboType.None;
                }
            }
            else if (attacker != null)
            {
                // Code to dispatchBlock
                wizardController.DispatchTakeDamage(totalDamge,  attacker.IsComboAttack, damageType, randomVal*100);
                attacker.IsComboAttack = TapToBlockComboType.None;
            }

            if (attacker != null)
            {
                attacker.damageHandler.isDamageMojoGiven = false;
            }

            // An attacker's OnHit Timer artifact can pause this wizard's turn timer; with Chance
            // 0.3, a roll below 0.3 pauses it for that entry's value.
            float cooldownArtifactAmount = GetCooldownArtifactBonus(attacker, ArtifactInfo.ArtifactTriggerType.OnHit);
            if (cooldownArtifactAmount > 0)
            {
                ArtifactInfo artifact = Array.Find(attacker.artifacts, delegate (ArtifactInfo a) {
                    return a != null && a.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnHit && Array.FindAll(a.artifactDamages, delegate (ArtifactInfo.ArtifactDamage ad) {
                        return ad.type == ArtifactInfo.ArtifactDamage.ArtifactType.Timer;
                    }).Length > 0;
                });

                float chance = UnityEngine.Random.Range(0f, 1f);

                if (chance < artifact.Chance)
                {
                    ArtifactInfo.ArtifactDamage artifactDamage = Array.Find(artifact.artifactDamages, delegate (ArtifactInfo.ArtifactDamage d) {
                        return d.type == ArtifactInfo.ArtifactDamage.ArtifactType.Timer;
                    });
                    wizardController.PauseTurnTimer(artifactDamage.value);
                    wizardController.DispatchArtifactDamage(artifact, 0f);
                }
            }
        }
        else if (attacker != null)
        {
            // Non-damage types dispatch with a block percent of 0 and the rate as it was passed
            // in.
            wizardController.DispatchTakeDamage(totalDamge, attacker.IsComboAttack, damageType, 0, rate);
            attacker.IsComboAttack = TapToBlockComboType.None;
        }

        if (OnDamageEnded != null) {
            OnDamageEnded ();
        }
    }

    /// <summary>
    /// Keeps non-combo critical coroutines from overlapping; it stays set across the five-second
    /// effect wait.
    /// </summary>
    private bool isCriticalRunning;
    private bool isComboRunning;

    /// <summary>
    /// Entry point for an attack hit; it returns the GUID the caller passes to EndDamage for damage
    /// over time. It first counts the attack on the attacker's handler. If the attacker's last roll
    /// was critical and this wizard is alive in base with no active Shield, it also starts the
    /// critical effect with rate × critBonusDamage as the amount.
    /// </summary>
    public string StartDamage(AttackDamage.DamageType damageType, float rate, WizardController attacker, IAttack iAttack = null, bool damageOverTime = false, bool allowMultiHitForMana = false)
    {
        if (attacker != null) {
            DamageHandler damageHandlerAttacker = attacker.GetComponent<DamageHandler> ();
            damageHandlerAttacker.UpdateCurrentAttackCount (1);
            if (damageHandlerAttacker.IsCriticalAvailable && (wizardController.InBase && !wizardController.IsDead)) {

                Shield[] shield = this.GetComponents<Shield>();
                Shield[] activeShield  = Array.FindAll (shield, delegate (Shield s) {
                    bool x = true;

                    return s.IsActive == x;
                });

                if (activeShield.Length == 0) {
                    this.StartCoroutine (StartCriticalCoroutine (1, attacker, rate * damageHandlerAttacker.critBonusDamage, false, iAttack));
                }
            }
        }
        string guid = Guid.NewGuid().ToString();
        coroutineRunning.Add(guid);
        StartCoroutine(StartDamageCoroutine(damageType, rate, attacker, iAttack, guid, damageOverTime, 0, allowMultiHitForMana));
        // A single hit is ended straight away: StartCoroutine has already run the first tick up to
        // its yield, so the loop exits on the next frame.
        if (!damageOverTime)
            EndDamage(guid);
        return guid;
    }

    /// <summary>
    /// Same session, but with no critical handling and no iAttack; it is always a single hit that
    /// carries attackDuration.
    /// </summary>
    public string StartActiveAbilityDamage(AttackDamage.DamageType damageType, float rate, WizardController attacker, float attackDuration)
    {
        string guid = Guid.NewGuid().ToString();
        coroutineRunning.Add(guid);
        StartCoroutine(StartDamageCoroutine(damageType, rate, attacker, null, guid, false, attackDuration));
        EndDamage(guid);
        return guid;
    }

    /// <summary>
    /// Works like StartDamageCoroutine without blocking, rewards or events; if anything landed, it
    /// reports the attacker's first OnHit artifact whose first entry is of type Damage.
    /// </summary>
    private IEnumerator StartArtifactDamageCoroutine(AttackDamage.DamageType damageType, float rate, WizardController attacker, string guid, bool damageOverTime){

        float totalDamge = 0;
        while (coroutineRunning.Contains(guid))
        {
            totalDamge += TakeDamage(damageType, rate * (!damageOverTime ? 1F : Time.deltaTime), attacker, null);
            yield return null;
        }
        if (totalDamge > 0)
        {
            ArtifactInfo artifact = Array.Find(attacker.artifacts, delegate (ArtifactInfo a) {
                return a != null && a.artifactTriggerType == ArtifactInfo.ArtifactTriggerType.OnHit && a.artifactDamages[0].type == ArtifactInfo.ArtifactDamage.ArtifactType.Damage;
            });
            wizardController.DispatchArtifactDamage(artifact, totalDamge);
        }
    }

    /// <summary>
    /// Unlike StartDamage, this never ends the session itself, so damage keeps applying until the
    /// caller calls EndDamage with the returned GUID.
    /// </summary>
    public string StartArtifactDamage(AttackDamage.DamageType damageType, float rate, WizardController attacker, bool damageOverTime = false)
    {
        string guid = Guid.NewGuid().ToString();
        coroutineRunning.Add(guid);
        StartCoroutine(StartArtifactDamageCoroutine(damageType, rate, attacker, guid, damageOverTime));
        return guid;
    }

    /// <summary>
    /// Removing an unknown GUID does nothing; a loop whose GUID is removed stops on its next frame.
    /// </summary>
    public void EndDamage(string guid)
    {
        coroutineRunning.Remove(guid);
    }

    /// <summary>
    /// The critical amount that StartCombo passes for combo criticals.
    /// </summary>
    const float criticalBonus = 1f;
    private float currentAttack;
    /// <summary>
    /// A percent from 0 to 100, divided by 100 before it is compared with a roll from 0 to 1.
    /// </summary>
    public float criticalChance;
    /// <summary>
    /// Multiplies the hit rate to give the critical amount dispatched by StartDamage.
    /// </summary>
    public float critBonusDamage;
    /// <summary>
    /// Set for five seconds while a critical effect is pinned, which blocks new critical rolls and
    /// attack counting.
    /// </summary>
    private bool isDisabledCritical;
    private bool isCriticalAvailable;

    public void UpdateCurrentAttackCount(int increnent) {
        if (!isDisabledCritical)
            currentAttack++;
    }

    public bool IsCriticalAvailable {
        get { return isCriticalAvailable;} }
    /// <summary>
    /// Clears this handler's flag and then rolls; with criticalChance 25, a roll below 0.25 sets
    /// the flag on the handler passed in. GetTotalDamage passes this handler itself.
    /// </summary>
    public void CheckIfCriticalAvailable(DamageHandler wizardDamagehandler = null)
    {
        isCriticalAvailable = false;
        if (!isDisabledCritical) {
            float chance = UnityEngine.Random.Range (0f, 1f);
            if (chance < criticalChance / 100.0f) {
                wizardDamagehandler.isCriticalAvailable = true;
            }
        }
    }

    /// <summary>
    /// True while a General, WeaponSlash or AOE critical effect plays; StopCriticalEffect clears
    /// it.
    /// </summary>
    public bool isCriticalAttack;

    /// <summary>
    /// Plays a critical hit on this wizard. It spawns the attacker's critical effect and dispatches
    /// the critical amount. For General, WeaponSlash or AOE effect types, it pins the effect to an
    /// impact point and disables further criticals for five seconds. Combo calls skip the running
    /// check and create no effect.
    /// </summary>
    private IEnumerator StartCriticalCoroutine(float rate, WizardController attacker, float criticalDamage, bool combo = false, IAttack iAttack = null)
    {
        if (isCriticalRunning && !combo) {
            yield break;
        }
        isCriticalRunning = true;
        IEffect currentEffect = null;
        if (!combo && iAttack != null && attacker != null) {
            criticalEffectPrefab = GetCriticalEffectPrefab (iAttack, attacker);
            currentEffect = PlayCriticalEffect (criticalEffectPrefab, transform.position, attacker, Constants.Shake.Big);
            runningEffects.Add (currentEffect);
        }
        if (wizardController != null && attacker != null) {
            wizardController.DispatchCriticalDamage(attacker.characterType, criticalDamage);
        }

        if (iAttack != null && currentEffect != null && wizardController != null && !wizardController.IsDead && wizardController.InBase) {
            if (iAttack.CriticalFxType == Constants.CriticalFxType.GeneralType || iAttack.CriticalFxType == Constants.CriticalFxType.WeaponSlashType) {
                isCriticalAttack = true;

                isDisabledCritical = true;
                string guid = string.Empty;
                guid = Guid.NewGuid ().ToString ();
                coroutineRunning.Add (guid);
                // Bone coordinates are local to the skeleton; TransformPoint brings them into
                // world space, and their offset from the wizard's transform is added to its base
                // position.
                Bone leg = wizardController.GetComponent<SkeletonAnimator> ().skeleton.FindBone ("ImpactLegFx");
                Vector3 finalLegPostition = wizardController.transform.TransformPoint (new Vector3 (leg.WorldX, leg.WorldY, 0));
                if (currentEffect != null) {
                    currentEffect.StartPos = wizardController.CurrentBasePosition + new Vector2 (finalLegPostition.x, finalLegPostition.y) -  new Vector2 (wizardController.transform.position.x, wizardController.transform.position.y);
                }
                yield return new WaitForSeconds (5);
                EndDamage (guid);
                isDisabledCritical = false;
            } else if (iAttack.CriticalFxType == Constants.CriticalFxType.AOEType) {
                isCriticalAttack = true;

                isDisabledCritical = true;
                string guid = string.Empty;
                guid = Guid.NewGuid ().ToString ();
                coroutineRunning.Add (guid);
                Bone chest = null;
                if(GetComponent<SkeletonAnimator> () != null) {
                    chest = wizardController.GetComponent<SkeletonAnimator> ().skeleton.FindBone ("ImpactChestFx");
                }
                // If there is no SkeletonAnimator or the ImpactChestFx bone is not found, the
                // effect starts at the wizard; otherwise it starts at the shared criticalAOEFXPos.
                currentEffect.StartPos = chest ==  null ? wizardController.transform.position : Globals.Instance.criticalAOEFXPos;
                yield return new WaitForSeconds (5);
                EndDamage (guid);
                isDisabledCritical = false;
            }
        }
        // Other effect types reach this point at once, so the running flag is only held during the
        // five-second wait.
        isCriticalRunning = false;

        if (currentEffect != null)
            StopCriticalEffect (currentEffect);  
    }

    /// <summary>
    /// Returns null when there is no prefab, which is why callers check the effect; otherwise the
    /// EffectManager creates it at the given position with the attacker as its wizard and starts
    /// it.
    /// </summary>
    IEffect PlayCriticalEffect(GameObject effectReference, Vector3 effectPosition, WizardController attacker, Constants.Shake shakeType) {
        IEffect effect = null;
        if (effectReference != null)
        {
            effect = effectManager.AddEffect(effectReference, shakeType);
            effect.StartPos = effectPosition;
            effect.Wizard = attacker;
            effect.StartEffect();
        }
        return effect;
    }

    /// <summary>
    /// Only clears isCriticalAttack and removes the effect from runningEffects; nothing here ends
    /// the effect itself.
    /// </summary>
    void StopCriticalEffect(IEffect effect) {
        isCriticalAttack = false;
        if (effect != null)
        {
            runningEffects.Remove(effect);
        }
    }

    /// <summary>
    /// Runs a five-second combo: it passes criticalBonus and combo true, so StartCriticalCoroutine
    /// skips its running guard; the null prefab means no effect is created.
    /// </summary>
    private IEnumerator StartCombo(float rate, WizardController attacker) {
        IEffect effect = PlayCriticalEffect (null, Vector3.zero, attacker, Constants.Shake.None);
        isComboRunning = true;
        this.StartCoroutine (StartCriticalCoroutine (rate, attacker, criticalBonus, true));
        yield return new WaitForSeconds (5);
        isComboRunning = false;
        StopCriticalEffect (effect);
    }

    /// <summary>
    /// Builds a Resources path from the attack's critical effect type and the attacker's character
    /// type. GeneralType also picks one of four folders at random, since Range(0, 4) gives 0 to 3.
    /// Any other effect type returns null.
    /// </summary>
    private GameObject GetCriticalEffectPrefab(IAttack type, WizardController attacker)
    {
        string path = "Effects/CriticalEffects/";
        GameObject criticalEffect = null;
        if (type.CriticalFxType == Constants.CriticalFxType.WeaponSlashType)
        {
            path += "ComboSlash/";
            switch (attacker.characterType)
            {
                case WizardController.CharacterType.Dark: path += "ComboSlashPurple"; break;
                case WizardController.CharacterType.Fire: path += "ComboSlashPink"; break;
                case WizardController.CharacterType.Magic: path += "ComboSlashBlue"; break;
                case WizardController.CharacterType.Might: path += "ComboSlashYellow"; break;
                case WizardController.CharacterType.Science: path += "ComboSlashGreen"; break;
                default: path += "ComboSlashWhite"; break;
            }
            criticalEffect = Resources.Load(path, typeof(GameObject)) as GameObject;
        }
        else if (type.CriticalFxType == Constants.CriticalFxType.GeneralType)
        {
            int randomValue = UnityEngine.Random.Range(0, 4);
            path += (randomValue == 0 ? "Impact1/" : randomValue == 1 ? "Impact2/" : randomValue == 2 ? "ComboPunchFX1/" : "ComboPunchFX2/");
            switch (attacker.characterType)
            {
                case WizardController.CharacterType.Dark: path += "ImpactPurple"; break;
                case WizardController.CharacterType.Fire: path += "ImpactPink"; break;
                case WizardController.CharacterType.Magic: path += "ImpactBlue"; break;
                case WizardController.CharacterType.Might: path += "ImpactYellow"; break;
                case WizardController.CharacterType.Science: path += "ImpactGreen"; break;
                default: path += "ImpactWhite"; break;
            }
            criticalEffect = Resources.Load(path, typeof(GameObject)) as GameObject;
        }
        else if (type.CriticalFxType == Constants.CriticalFxType.AOEType)
        {
            path += "ComboAOEImpact/";
            switch (attacker.characterType)
            {
                case WizardController.CharacterType.Dark: path += "ComboAOEImpactPurple"; break;
                case WizardController.CharacterType.Fire: path += "ComboAOEImpactGreen"; break;
                case WizardController.CharacterType.Magic: path += "ComboAOEImpactBlue"; break;
                case WizardController.CharacterType.Might: path += "ComboAOEImpactYellow"; break;
                case WizardController.CharacterType.Science: path += "ComboAOEImpactGreen"; break;
                default: path += "ComboAOEImpactWhite"; break;
            }
            criticalEffect = Resources.Load(path, typeof(GameObject)) as GameObject;
        }
        return criticalEffect;
    }

    public void StartFavoriteAttack(WizardController opponent) {
        // The sign of the type bonus decides the map; a zero bonus records nothing, and an
        // opponent already present is not added again.
        if (!advantages.ContainsKey(opponent.uniqueId) && WizardController.FavoriteBonus(wizardController.characterType, opponent.characterType, 0) > 0)
            advantages.Add(opponent.uniqueId, opponent.characterType);
        if (!disadvantages.ContainsKey(opponent.uniqueId) && WizardController.FavoriteBonus(wizardController.characterType, opponent.characterType, 0) < 0)
            disadvantages.Add(opponent.uniqueId, opponent.characterType);
    }

    /// <summary>
    /// Adds up the boost of each recorded matchup, clears both maps, then feeds the boost of that
    /// sum to ShowFavorite as haste for this wizard's turn timer.
    /// </summary>
    public void EndFavoriteAttack(float cooldown)
    {
        WizardController[] wizards = WizardController.FindAll(WizardController.Team.Both);
        wizards = Array.FindAll<WizardController>(wizards, delegate (WizardController w) {
            return w.team == wizardController.team;
        });
        float oldCooldown = 0;
        foreach(KeyValuePair<string, WizardController.CharacterType> pair in advantages) {
            float favoriteBonus = WizardController.FavoriteBonus(wizardController.characterType, pair.Value, 0);
            if (favoriteBonus != 0) {
                oldCooldown += GetFavoriteBoost(wizardController, wizardController.GetFavoriteDamageValue(favoriteBonus, 1));
            }
        }
        advantages.Clear();
        foreach (KeyValuePair<string, WizardController.CharacterType> pair in disadvantages) {
            float favoriteBonus = WizardController.FavoriteBonus (wizardController.characterType, pair.Value, 0);
            if (favoriteBonus != 0) {
                oldCooldown += GetFavoriteBoost(wizardController, wizardController.GetFavoriteDamageValue(favoriteBonus, 1));
            }
        }
        disadvantages.Clear();
        ShowFavorite(wizardController, oldCooldown, GetFavoriteBoost(wizardController, oldCooldown));
    }

    /// <summary>
    /// Returns early when no type bonus applies between the two character types.
    /// </summary>
    public void ApplyFavoriteDamage(WizardController attacker, WizardController opponent, float damage) {
        if (!WizardController.IsCharacterTypeBonusAvailable(attacker.characterType, opponent.characterType)) {
            return;
        }
        float x = WizardController.FavoriteBonus(attacker.characterType, opponent.characterType, 0.0f);
        float y = attacker.GetFavoriteDamageValue(x, 1f);
        // Random.Range(0, 100) gives 0 to 99, so typeBonusChance 30 passes 31 of 100 values; the
        // attacker's favorite value must also be zero or less. Left-team attackers get energy
        // points only once, until isbonusAlreadyGiven is cleared.
        if (UnityEngine.Random.Range(0, 100)  <=  GameDb.DB.masterValues.typeBonusChance  &&  (!attacker.isbonusAlreadyGiven) && y <= 0) {
            if (attacker.team == WizardController.Team.Left) {
                attacker.isbonusAlreadyGiven = true;
                arenaManger.inGameRewardHandler.SpawnEnergyPoints(opponent, attacker, y);
            }
            else {
                arenaManger.inGameRewardHandler.SpawnEnergyPoints(opponent, attacker, y);
            }
        }
    }

    /// <summary>
    /// Returns 0 while the wizard is attacking or its attack is ready, so a timer that has already
    /// filled gets no boost.
    /// </summary>
    private float GetFavoriteBoost(WizardController damageOn, float favoriteDamage)
    {
        if (damageOn.attacking || damageOn.AttackReady)
        {
            return 0;
        }
        return WizardController.GetFavoriteDamage(favoriteDamage, 1);
    }

    private void ShowFavorite(WizardController damageOn, float favoriteDamage, float haste)
    {
        // Moves the timer's current time by haste times the timeout, floored at 0; e.g. timeout
        // 10, current 4 and haste 0.2 give 6.
        float newHasteTimeRemaining = damageOn.TurnTimer.CurrentTime + (damageOn.TurnTimer.Timeout * haste);
        newHasteTimeRemaining = newHasteTimeRemaining > 0 ? newHasteTimeRemaining : 0;
        damageOn.TurnTimer.CurrentTime = newHasteTimeRemaining;
    }
}
