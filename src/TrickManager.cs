/*
 * Sets up the battle trick bar and carries out dropped tricks and hero abilities. Awake picks the
 * trick data, from Globals.Instance.battleTricks when non-empty or else from SessionDb. Start then
 * loads up to three TrickAttack prefabs under a "Tricks" holder and builds up to three UI items in
 * the arena's ability bar. A drop on a UI item reaches OnTrickPlaced, which hands off to
 * OnActiveAbilityAttack: it runs a hero's own IAttack or the matching TrickAttack, updates
 * SessionDb, restarts the hero's turn timer through ResumeTurn, sends analytics and hides the
 * gameplay HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class TrickManager : MonoBehaviour
{
    [HideInInspector] public List<TrickInfo> usedTricksData;
    public TrickInfo[] selectedTricksData;
    public List<TrickAttack> tricks;
    public RectTransform container;
    public RectTransform emptyRectTransform;
    public RectTransform expandRectTransform;
    public HorizontalLayoutGroup layoutGroup;
    public GameObject tricksCache;
    public Button trickMainObjBtn;
    public Image trickPlusImg;
    public AudioClip stunEffect;
    public AudioClip shieldEffect;
    public AudioClip healEffect;
    public AudioClip cooldownEffect;
    public AudioClip groupattackEffect;
    public AudioClip rageEffect;

    public bool isTricksAvailable = false;
    public int trickStatus = 0;
    public List<TrickItemUI> trickUIItems;
    /// <summary>
    /// Loaded in Start and needed by Poppulate, so the load must stay before that call.
    /// </summary>
    private GameObject trickItemPrefab;
    private ArenaManager arenaManager;

    public int limitingTricksUseCount;
    public int tricksUsageCount;
    public bool istrickLimited = false;
    public Text tricksServerText;
    public Text tricksText;

    void Awake()
    {
        // Cached here; OnActiveAbilityAttack looks it up again if it is still null.
        arenaManager = GameObject.FindObjectOfType<ArenaManager>();
        // Always a new empty holder, replacing any value set in the inspector; LoadTricks parents
        // every spawned TrickAttack to it.
        tricksCache = new GameObject("Tricks");
        if (Globals.Instance != null && Globals.Instance.battleTricks != null && Globals.Instance.battleTricks.Length > 0)
        {
            selectedTricksData = Globals.Instance.battleTricks;
        }
        else
        {
            // Keeps only entries that are non-null, have an id and have a count above zero, so a
            // player with no owned tricks gets an empty array and isTricksAvailable turns false.
            selectedTricksData = Array.FindAll(SessionDb.DB.GetAllTricks(), t => (t != null && !string.IsNullOrEmpty(t.id) && t.count > 0)).Clone() as TrickInfo[];
        }

        // Entries taken from Globals are not filtered, so null slots can still be present;
        // LoadTricks and Poppulate skip them.
        isTricksAvailable = selectedTricksData != null && selectedTricksData.Length > 0;
    }

    // Use this for initialization
    void Start()
    {
        trickItemPrefab = Resources.Load("Prefabs/GamePlay/AbilityItem") as GameObject;
        usedTricksData = new List<TrickInfo>();

        // Without GameDb master values the limit keeps its serialized value and the label is left
        // as it is.
        if (GameDb.DB != null && GameDb.DB.masterValues != null)
        {
            limitingTricksUseCount = GameDb.DB.masterValues.tricksUse;

            // Zero or less hides the limit label; otherwise it reads X plus the count, e.g.
            // tricksUse 3 shows X3.
            if (limitingTricksUseCount <= 0)
            {
                tricksServerText.enabled = false;
            }
            else if (limitingTricksUseCount > 0)
            {
                tricksServerText.enabled = true;
                string serverText = "X" + limitingTricksUseCount.ToString();
                tricksServerText.text = serverText;
            }

        }

        // With no tricks nothing is spawned and the container is only moved.
        if (isTricksAvailable)
        {
            LoadTricks();
            Poppulate();
        }
        else
        {
            container.anchoredPosition = new Vector2(-60f, 0f);
        }

        // These two screen shapes get fixed label positions; others keep their layout.
        if (Utility.AspectRatio == EAspectRatio.IPhoneX || Utility.AspectRatio == EAspectRatio.OnePlus6)
        {
            tricksServerText.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(211, -42);
            tricksText.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(136, -152);
        }
    }

    /// <summary>
    /// Spawns one TrickAttack per usable entry among the first three, loading the prefab named by
    /// the entry's id from Resources/Prefabs/GamePlay/Tricks. Entries that are null or have an
    /// empty id are skipped, so tricks can be shorter than the slot count and its indexes need not
    /// match selectedTricksData.
    /// </summary>
    private void LoadTricks()
    {
        if (tricks == null)
        {
            tricks = new List<TrickAttack>();
        }
        else
        {
            tricks.Clear();
        }

        GameObject _tempObj;
        TrickAttack _trick;

        for (int i = 0; i < selectedTricksData.Length && i < 3; i++)
        {
            if (selectedTricksData[i] != null && !string.IsNullOrEmpty(selectedTricksData[i].id))
            {
                _tempObj = Resources.Load("Prefabs/GamePlay/Tricks/" + selectedTricksData[i].id) as GameObject;
                _tempObj = Instantiate(_tempObj);
                _trick = _tempObj.GetComponent<TrickAttack>();
                tricks.Add(_trick);
                _tempObj.SetActive(true);
                // Assigning parent keeps the world position, the same as SetParent with
                // worldPositionStays true.
                _trick.transform.parent = tricksCache.transform;

                // GetTrickAttack matches on this field, so the model must be the same object later
                // passed to OnActiveAbilityAttack.
                _trick.trickModel = selectedTricksData[i];
            }
        }
    }

    /// <summary>
    /// Builds one TrickItemUI per non-null entry among the first three; unlike LoadTricks it does
    /// not check the id. Each item is wired to OnTrickPlaced and put under the arena's ability bar.
    /// </summary>
    private void Poppulate()
    {
        if (trickUIItems == null)
        {
            trickUIItems = new List<TrickItemUI>();
        }
        else
        {
            trickUIItems.Clear();
        }

        GameObject _tempObj;
        TrickItemUI trickItemUI;
        for (int i = 0; i < selectedTricksData.Length && i < 3; i++)
        {
            if (selectedTricksData[i] != null)
            {
                _tempObj = Instantiate(trickItemPrefab);
                trickItemUI = _tempObj.GetComponent<TrickItemUI>();
                trickItemUI.trickData = selectedTricksData[i];
                trickItemUI.Init();
                trickItemUI.OnTrickPlaced += OnTrickPlaced;
                _tempObj.transform.SetParent(arenaManager.abilityBars.transform, false);
                // Every new item moves to the front, so the order comes out reversed: entries 0,
                // 1, 2 end up as 2, 1, 0 ahead of the bar's other children.
                _tempObj.transform.SetAsFirstSibling();
                trickUIItems.Add(trickItemUI);
                _tempObj.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
        }

        // The empty placeholder shows only when at least one item was built.
        emptyRectTransform.gameObject.SetActive(trickUIItems.Count > 0);
        expandRectTransform.gameObject.SetActive(trickUIItems.Count > 3);
        // Keeps the expand element after all other siblings within its parent.
        expandRectTransform.SetAsLastSibling();
    }

    private float FullWidth
    {
        get
        {
            return (trickUIItems.Count * 120) + ((trickUIItems.Count - 1) * layoutGroup.spacing) + layoutGroup.padding.horizontal
                + ((trickUIItems.Count <= 3) ? 0 : expandRectTransform.rect.width + layoutGroup.spacing)
                + ((trickUIItems.Count <= 0) ? 0 : emptyRectTransform.rect.width + layoutGroup.spacing);
        }
    }

    private float ShortWidth
    {
        get
        {
            return (Mathf.Min(3, trickUIItems.Count) * 120) + (Mathf.Min(2, trickUIItems.Count - 1) * layoutGroup.spacing) + layoutGroup.padding.horizontal
                + ((trickUIItems.Count <= 3) ? 0 : expandRectTransform.rect.width + layoutGroup.spacing)
                + ((trickUIItems.Count <= 0) ? 0 : emptyRectTransform.rect.width + layoutGroup.spacing);
        }
    }

    public void ToggleTricks()
    {
    }

    public void ExpandTricks()
    {
    }

    /// <summary>
    /// Puts the item directly before the expand element, using the index read before the move: with
    /// expand at 5, an item at 0 goes to 4. With more than three items the empty element goes four
    /// places before expand, otherwise to the front.
    /// </summary>
    public void SetAsLastSibling(TrickItemUI trickItemUI)
    {
        trickItemUI.transform.SetSiblingIndex(expandRectTransform.GetSiblingIndex() - 1);
        if (trickUIItems.Count > 3)
        {
            emptyRectTransform.SetSiblingIndex(expandRectTransform.GetSiblingIndex() - 4);
        }
        else
        {
            emptyRectTransform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Asks each UI item to disable itself based on its own trickData; does nothing when there are
    /// no items.
    /// </summary>
    public void DisableTricks()
    {
        if (trickUIItems != null && trickUIItems.Count > 0)
        {
            foreach (TrickItemUI trickItem in trickUIItems)
            {
                trickItem.DisableTricksAfterUsageCountOver(trickItem.trickData);
            }
        }
    }

    /// <summary>
    /// The trick lookup happens first but only matters outside the AttackAbility branch. An
    /// AttackAbility needs selectedWizard and runs the hero's IAttack whose AttackCode equals
    /// model.id. Any other slot type needs a TrickAttack loaded for this exact model, otherwise
    /// only a log line is written. The HUD and availability checks at the end run on every path.
    /// </summary>
    public void OnActiveAbilityAttack(AbilitiesModel model, WizardController[] wizardControllers, Vector3 attackPoint, WizardController selectedWizard, TrickItemUI trickUI)
    {
        TrickAttack trick = GetTrickAttack(model);

        if (arenaManager == null)
        {
            arenaManager = GameObject.FindObjectOfType<ArenaManager>();
        }

        GameObject TrickTypeFX = null;

        if (model.slotType == CharacterInfo.AbilityType.AttackAbility)
        {
            if (selectedWizard != null)
            {
                arenaManager.ResetTutorial();

                if (wizardControllers != null && wizardControllers.Length > 0)
                {
                    // When the first target is idle the visual effect is started; when it is
                    // mid-attack its turn timer is restarted instead, using the attacker's
                    // matching IAttack cooldown, and it is marked ready.
                    if (!wizardControllers[0].attacking)
                    {
                        StartCoroutine(StartTrickEffectCoroutine(model, selectedWizard, wizardControllers));
                    }
                    else if (wizardControllers[0].TurnTimer != null)
                    {
                        IAttack[] attacks = selectedWizard.GetComponents<IAttack>();
                        IAttack _attack = Array.Find<IAttack>(attacks, a => a.AttackCode == model.id);

                        wizardControllers[0].StartTurnTimer(_attack.CooldownTime, null, true, WizardController.IdleState.State.Waiting);
                        wizardControllers[0].setAttackReady(wizardControllers[0]);
                    }
                }

                IAttack[] _attacks = selectedWizard.GetComponents<IAttack>();
                IAttack _selectedAttack = Array.Find<IAttack>(_attacks, a => a.AttackCode == model.id);
                
                selectedWizard.CancelBlock();

                //Non gesture ability. OnTurn finish.
                int isNonGestureAbility = (model as AttackInfo).isNonGestureAbility;
                // Value 2 plays the ability through a fresh TrickAttack on a new GameObject, ends
                // the turn at once and resumes it after the cooldown. Values of 1 or less use the
                // hero's own IAttack, but only when the hero is not attacking and an IAttack with
                // a matching code exists; other values do nothing here.
                if (isNonGestureAbility == 2)
                {
                    GameObject obj = new GameObject(model.name);
                    TrickAttack _trick = obj.AddComponent<TrickAttack>();
                    _trick.StartAttack(model, attackPoint, TrickTypeFX, wizardControllers, selectedWizard);
                    selectedWizard.TurnTimer.CurrentTime = 0;
                    TriggerAnalyticEvent(selectedWizard, model);
                    StartCoroutine(ResumeTurn(selectedWizard, model));
                }
                //On Gesture Ability, If its not non-gesture.
                else if (isNonGestureAbility <= 1 && !selectedWizard.attacking && _selectedAttack != null)
                {
                    // AOE attacks aim at the drop point, the rest at the passed wizards.
                    if (_selectedAttack.AttackType == AttackType.AOE)
                    {
                        _selectedAttack.AttackAtPosition(attackPoint);
                    }
                    else
                    {
                        _selectedAttack.StartAttack(wizardControllers);
                    }
                    selectedWizard.TurnTimer.CurrentTime = 0;
                    TriggerAnalyticEvent(selectedWizard, model);
                }
            }
        }
        else if (trick != null)
        {
            // Shared tricks update the stored trick in SessionDb; hero-owned tricks update the
            // hero's slot, found by reference in selectedWizard.tricks.
            if (model.slotType == CharacterInfo.AbilityType.Tricks)
            {
                SessionDb.DB.AddTrick(model.id, 1, -1);
            }
            else if (selectedWizard != null)
            {
                int index = Array.IndexOf(selectedWizard.tricks, model);
                if (index > -1)
                {
                    SessionDb.DB.AddTrickToCharacter(selectedWizard.id, model.id, 1, -1, index);

                    // The stored character copy decides the result: its remainingUsage is copied
                    // back, or the hero's slot is cleared when the stored entry is gone.
                    if (SessionDb.DB.GetCharacterById(selectedWizard.id).tricks[index] != null)
                    {
                        selectedWizard.tricks[index].remainingUsage = SessionDb.DB.GetCharacterById(selectedWizard.id).tricks[index].remainingUsage;
                    }

                    else
                    {
                        selectedWizard.tricks[index] = null;
                    }
                }
                // Only hero-owned tricks restart the hero's turn; shared tricks skip ResumeTurn.
                StartCoroutine(ResumeTurn(selectedWizard, model));
            }

            // Both trick kinds play the effect and send analytics after the stores are updated.
            trick.StartAttack(model, attackPoint, TrickTypeFX, wizardControllers, selectedWizard);
            TriggerAnalyticEvent(selectedWizard, model);
        }
        else
        {
            Debug.Log(model.name + " Trick is not working");
        }

        // Under auto play the HUD stays visible.
        if(arenaManager != null && !arenaManager.IsAutoPlayEnabled)
        {
            DisableGameplayUi();
        }
        
        // Tricks count as used up once the container has exactly two children left, e.g. a
        // childCount of 2 sets isTricksAvailable to false.
        if(container != null && container.transform.childCount - 2 == 0)
        {
            isTricksAvailable = false;
        }
    }

    /// <summary>
    /// Hides the side character panels, wave panel, ability bar, speed-up button and auto-play
    /// toggle; skipped when the arena or its UI is missing.
    /// </summary>
    public void DisableGameplayUi()
    {
        if (arenaManager != null && arenaManager.ArenaGameUI != null)
        {
            arenaManager.ArenaGameUI.leftCharacterDetails.SetActive(false);
            arenaManager.ArenaGameUI.rightCharacterDetails.SetActive(false);
            arenaManager.ArenaGameUI.wavePanel.SetActive(false);
            arenaManager.abilityBars.SetActive(false);
            arenaManager.animSpeedUpButton.gameObject.SetActive(false);
            arenaManager.ArenaGameUI.autoGame.SetActive(false);
        }
    }

    /// <summary>
    /// Hides only the three top panels; arenaManager and its ArenaGameUI must be set before this is
    /// called.
    /// </summary>
    public void DisableTopHud()
    {
        arenaManager.ArenaGameUI.leftCharacterDetails.SetActive(false);
        arenaManager.ArenaGameUI.rightCharacterDetails.SetActive(false);
        arenaManager.ArenaGameUI.wavePanel.SetActive(false);
    }

    public void OnTrickPlaced(AbilitiesModel model, WizardController[] wizardControllers, Vector3 attackPoint, TrickItemUI trickUI)
    {
        // The drop point is stored globally before the attack runs, and the UI item's
        // draggableWizard acts as the attacker.
        Globals.Instance.criticalAOEFXPos = attackPoint;
        OnActiveAbilityAttack(model, wizardControllers, attackPoint, trickUI.draggableWizard, trickUI);   
    }
    
    public void UpdateTrickContainer()
    {
    }

    public TrickItemUI GetTrickItem(AttackTrigger.TriggerType trigger)
    {
        if (trickUIItems != null)
        {
            // Returns the first non-null item whose trick has this trigger type, or null when none
            // matches or the list was never built.
            return trickUIItems.Find(delegate (TrickItemUI obj)
            {
                return obj != null && obj.trickData.triggerType == trigger;
            });
        }

        return null;
    }

    /// <summary>
    /// Matches with == against the trickModel set in LoadTricks and returns null when no loaded
    /// trick has this model.
    /// </summary>
    public TrickAttack GetTrickAttack(AbilitiesModel model)
    {
        return tricks.Find(delegate (TrickAttack trickController) {
            return (trickController.trickModel == model);
        });
    }

    /// <summary>
    /// Picks an effect prefab, an attach bone and a sound from the first damage type, then places
    /// the effect on the first opponent. Stun is skipped when that opponent already has a Shield
    /// entry or is stunning. Taunt and Heal spawn whenever their prefab loads; damage types without
    /// a case spawn nothing.
    /// </summary>
    IEnumerator StartTrickEffectCoroutine(AbilitiesModel trickModel, WizardController attacker, WizardController[] opponents)
    {
        float nextEffectTime = 0;

        ParticleEffect shieldEffect = null;
        GameObject shieldFX = null;
        string shieldAttachBoneName = string.Empty;
        AudioClip attackAudioClip = null;

        switch (trickModel.Damages[0].damageType)
        {
            case AttackDamage.DamageType.Stun:

                if (opponents != null && opponents.Length > 0)
                {
                    if (opponents[0].trickEffects.Find(e => e.Key == AttackDamage.DamageType.Shield).Key != AttackDamage.DamageType.Shield && !opponents[0].IsStunning)
                    {

                        shieldFX = Resources.Load("Prefabs/GamePlay/Ability/StunFX") as GameObject;

                        if (shieldFX != null)
                        {
                            shieldEffect = Instantiate(shieldFX).GetComponent<ParticleEffect>();
                            shieldAttachBoneName = "ImpactHeadFx";
                            attackAudioClip = stunEffect;
                        }
                    }
                }

                break;

            case AttackDamage.DamageType.Taunt:

                shieldFX = Resources.Load("Prefabs/GamePlay/Ability/TauntFX") as GameObject;

                if (shieldFX != null)
                {
                    shieldEffect = Instantiate(shieldFX).GetComponent<ParticleEffect>();
                    shieldAttachBoneName = "ImpactHeadFx";
                    attackAudioClip = rageEffect;
                }

                break;

            case AttackDamage.DamageType.Heal:
                shieldFX = Resources.Load("Prefabs/GamePlay/Ability/HealFX") as GameObject;

                if (shieldFX != null)
                {
                    shieldEffect = Instantiate(shieldFX).GetComponent<ParticleEffect>();
                    shieldAttachBoneName = "ImpactChestFx";
                    attackAudioClip = healEffect;
                }

                break;

            case AttackDamage.DamageType.Shield:

                if (trickModel != null)
                {
                    if (opponents != null && opponents.Length > 0)
                    {
                        // A shield is created only when the opponent's trickEffects holds no pair
                        // found for this damage type.
                        KeyValuePair<AttackDamage.DamageType, GameObject> _pair = opponents[0].trickEffects.Find(e => e.Key == trickModel.Damages[0].damageType);

                        if (!opponents[0].trickEffects.Contains(_pair))
                        {
                            shieldFX = Resources.Load("Prefabs/GamePlay/Ability/ShieldFX") as GameObject;

                            if (shieldFX != null)
                            {
                                shieldEffect = Instantiate(shieldFX).GetComponent<ParticleEffect>();
                                shieldAttachBoneName = "ImpactHeadFx";
                                attackAudioClip = this.shieldEffect;
                                Font tmpFont = Utility.GetFont();
                                if (tmpFont != null)
                                {
                                    Transform shieldText = shieldEffect.transform.Find("shield/Text/Shield");
                                    if (shieldText != null)
                                    {
                                        // Both text layers get the localized word and the font
                                        // from Utility.GetFont; both are left unchanged when no
                                        // font is returned.
                                        shieldText.GetComponent<TextMesh>().text = LocalizationManager.Instance.GetText("shield");
                                        shieldText.GetComponent<TextMesh>().font = tmpFont;
                                    }
                                    Transform shieldOutlineText = shieldEffect.transform.Find("shield/Text/ShieldOutline");
                                    if (shieldOutlineText != null)
                                    {
                                        shieldOutlineText.GetComponent<TextMesh>().text = LocalizationManager.Instance.GetText("shield");
                                        shieldOutlineText.GetComponent<TextMesh>().font = tmpFont;
                                    }
                                }

                            }
                        }
                    }
                }
                break;
        }

        if (opponents != null && opponents.Length > 0 && opponents[0].GetComponent<SkeletonAnimator>() != null)
        {
            // The bone's skeleton coordinates are turned into world space through the opponent's
            // transform and used as the effect's start point.
            Bone _attachBone = opponents[0].GetComponent<SkeletonAnimator>().skeleton.FindBone(shieldAttachBoneName);

            if (_attachBone != null)
            {
                Vector3 _bonePosition = opponents[0].transform.TransformPoint(new Vector3(_attachBone.WorldX, _attachBone.WorldY, 0));
                Vector2 _position2d = new Vector2(_bonePosition.x, _bonePosition.y);

                if (shieldEffect != null)
                {
                    shieldEffect.StartPos = _position2d;
                    shieldEffect.StartEffect();

                    if (attackAudioClip != null)
                    {
                        opponents[0].soundEffect.PlaySound(attackAudioClip, false);
                    }

                    // Recording the effect under its damage type is what the later Stun and Shield
                    // checks look for.
                    opponents[0].trickEffects.Add(new KeyValuePair<AttackDamage.DamageType, GameObject>(trickModel.Damages[0].damageType, shieldEffect.gameObject));
                }
            }
        }
        // All work is done before this single yield, so the effect starts in the same frame as
        // StartCoroutine.
        yield return null;
    }

    /// <summary>
    /// Ends the hero's attack, re-enables allies, waits 0.1 seconds, then restarts the hero's turn
    /// timer. The cooldown is the model's cooldownTime, but 3 seconds for a zero cooldown or any
    /// Tricks slot: an ability with cooldownTime 5 waits 5, a trick with 5 waits 3.
    /// </summary>
    IEnumerator ResumeTurn(WizardController selectedWizard, AbilitiesModel model)
    {
        selectedWizard.Attack(false);
        selectedWizard.EndAttack();
        arenaManager.TurnHadler.EnableAllies(selectedWizard);
        float cooldown = model.cooldownTime;
        if (cooldown == 0 || model.slotType == CharacterInfo.AbilityType.Tricks)
        {
            cooldown = 3;
        }
        //Add turn time
        yield return new WaitForSeconds(0.1f);
        // Taunt starts the timer in the Taunt idle state, everything else in Waiting.
        if (model.Damages[0].damageType == AttackDamage.DamageType.Taunt)
        {
            selectedWizard.StartTurnTimer(cooldown, null, true, WizardController.IdleState.State.Taunt);
        }
        else
        {
            selectedWizard.StartTurnTimer(cooldown, null, true, WizardController.IdleState.State.Waiting);
        }

    }

    /// <summary>
    /// Sends a usage event except in DirectCombat; it needs both a wizard and a model.
    /// </summary>
    private void TriggerAnalyticEvent(WizardController wizard, AbilitiesModel model)
    {
        if (wizard != null && model != null && GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
        {
            Dictionary<string, object> moderator_params = new Dictionary<string, object>();
            moderator_params.Add("currentEpisode", UILocalStatus.GetCurrentEpisodeCode());
            string battle = RewardsHandler.Instance.battleCode;
            if (string.IsNullOrEmpty(battle))
            {
                // -1 marks a missing battle code.
                moderator_params.Add("currentNode", -1);
            }
            else
            {
                moderator_params.Add("currentNode", RewardsHandler.Instance.battleCode);
            }

            moderator_params.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
            moderator_params.Add("heroName", wizard.id);
            moderator_params.Add("heroLevel", wizard.level);
            // The wave ID is zero-based, so the first wave is sent as 1.
            moderator_params.Add("waveNumber", (arenaManager.currentWaveID + 1));
            if (model.slotType == CharacterInfo.AbilityType.Tricks)
            {
                moderator_params.Add("trickName", model.name);
                moderator_params.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                moderator_params.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                // Trick use is sent on every call that reaches here.
                AnalyticsManager.FireAnalyticsEvent("Battle_Tricks_Usage", moderator_params);
            }
            else
            {
                moderator_params.Add("abilityName", model.Damages[0].damageType.ToString());
                moderator_params.Add("abilityType", "ActiveAbility");
                moderator_params.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                moderator_params.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                bool isCompleted = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                // Ability use is only sent while this story battle is not yet completed.
                if (!isCompleted)
                {
                    AnalyticsManager.FireAnalyticsEvent("Story_Battle_Hero_Abilities_Usage", moderator_params);
                }
            }
        }
    }
}
