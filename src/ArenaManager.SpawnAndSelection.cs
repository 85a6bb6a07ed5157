/*
 * Builds the fighters for one combat wave and runs the target-selection and floating-text visuals
 * during a fight. SpawnCharacters resolves each wave entry through GetCharacterInfo and configures
 * the WizardController found on the character's prefab. On the first scene it also calls
 * LoadIAttack to bind rank abilities, cooldowns and trick prefabs. Heroes are kept in heroWizards,
 * and enemies are grouped by wave ID in enemyWizards. The selection methods share
 * touchController's circle objects and each wizard's isSelected flag. The coroutines spawn
 * short-lived text under the same parent as the gameText template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

#pragma warning restore 649

public partial class
	ArenaManager : MonoBehaviour
{
	// all characters from a wave are spawned and stored in the

	public void SpawnCharacters(WaveInfo data, int waveID, Dictionary<string, Dictionary<string, UnityEngine.Object>> dict = null)
	{
		// Handles one team's wave. Each entry of data.characters is resolved, configured and
		// placed at the spawn point with the same index, so an entry skipped by continue leaves
		// its point unused. Enemy wizards are collected in the local list and stored as one wave
		// entry after the loop.
		WizardController wizardScript;
		CharacterInfo characterInfo;

		List<WizardController> wizards = new List<WizardController>();

		List<Vector2> spawnPositions = null;
		// The layout is picked by head count: 3 characters use heroSpawnPoints[2], and an empty
		// wave would index -1. List.Sort reorders the stored list in place by ascending y, so
		// entry i always receives the i-th lowest point. Both teams use this layout; enemies
		// mirror it below.
		spawnPositions = heroSpawnPoints [data.characters.Length - 1];
		spawnPositions.Sort (delegate(Vector2 a, Vector2 b) {
			return a.y.CompareTo (b.y);
		});             

		for (int index = 0; index < data.characters.Length; index++) {
			CombatCharacterInfo combatCharacterInfo = data.characters [index];

			characterInfo = GetCharacterInfo (combatCharacterInfo.id, combatCharacterInfo, data.team);
		
			// Treasure chests are left out of replays unless the entry is marked repeatable.
			if (characterInfo.IsTreasureChest () && GameManager.Instance.isReplayMode && !combatCharacterInfo.isRepetable) {
				continue;
			}

			// Stats are copied from the resolved CharacterInfo. initialHealth and health start
			// equal, and later steps (hard mode, health modifier) raise initialHealth and then
			// resync health.
			wizardScript = characterInfo.GetPrefab().GetComponent<WizardController>();
			wizardScript.id = characterInfo.id;
			wizardScript.level = characterInfo.level;
			wizardScript.rank = characterInfo.rank;
			wizardScript.characterType = characterInfo.characterType;					 
			wizardScript.health = characterInfo.Health;
			wizardScript.synergies = characterInfo.synerGies;
			wizardScript.initialHealth = characterInfo.Health;
            wizardScript.characterDamage = characterInfo.Damage;
            wizardScript.uniqueId = combatCharacterInfo.uniqueId;
			wizardScript.characterBuild = characterInfo.characterBuild;
			wizardScript.IsTreasureChest = characterInfo.IsTreasureChest ();
			// Abilities are bound only on the first scene and never for chests. The entry's
			// cooldownTime is passed as an override, and LoadIAttack treats 0 as no override.
			if (GameManager.Instance.isFirstScene && (!characterInfo.IsTreasureChest ())) 
			{
				LoadIAttack (wizardScript, characterInfo, combatCharacterInfo.cooldownTime);
			}


			//if character is not a chest then setting the animations. Chest do not have animations.
			if (!wizardScript.IsTreasureChest) {
				// Chests have no animations, so only real characters get their dictionary data,
				// are activated and have their skeleton animator initialised.
				getDataFromCharacterDict (wizardScript, dict);
				wizardScript.gameObject.SetActive (true);
				wizardScript.skAnimator.Initialize (true);
			}
				
			if (wizardScript.IsTreasureChest) {
				// Chests remember their enemyIndex and are also tracked in chestWizs.
				wizardScript.ChestIndex = combatCharacterInfo.enemyIndex;
				chestWizs.Add (wizardScript);
			}


			// Hard mode boosts only the right-hand team. For example, 1000 health with
			// hardModeHealthPercentage 25 becomes 1000 + 1000 * 0.25 = 1250.
			if ((data.team == WizardController.Team.Right) && (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)) {
				wizardScript.initialHealth += (wizardScript.initialHealth *  (GameDb.DB.masterValues.hardModeHealthPercentage / 100f));
				wizardScript.health = wizardScript.initialHealth;
			}

			if (GameManager.Instance.isFirstScene) {
				//Added for artifacts
				if (characterInfo.artifacts != null) {
					// The artifact array is cloned only if at least one slot holds an artifact
					// with a non-empty id. Otherwise the wizard keeps whatever artifacts value the
					// prefab already had.
					if (Array.FindAll (characterInfo.artifacts,((ArtifactInfo a) => (a != null && !String.IsNullOrEmpty (a.id))  )).Length > 0) {
						wizardScript.artifacts = (ArtifactInfo[])characterInfo.artifacts.Clone ();
					}

					// For every non-null slot, the IsArtifactUsed check runs before
					// AddArtifactToCharacter records the artifact with its slot index i. The quest
					// count, regular quest trigger and unseen reward therefore fire only for
					// artifacts the session already marks as used.
					for (int i = 0; i < characterInfo.artifacts.Length; i++) {
						if (characterInfo.artifacts [i] != null) {
							if (sessionDb.IsArtifactUsed (characterInfo.id, characterInfo.artifacts [i].id)) {
								if (QuestController.Instance.CheckQuestActivity (QuestActivity.Use, "oc52", characterInfo.artifacts [i].id)) {
									QuestController.Instance.AddCountForType (QuestActivity.Use, 1, "oc52", characterInfo.artifacts [i].id);
								}
								RegularQuestTrigger (characterInfo.artifacts [i].id);
								UnseenRewardSession.Instance.AddUnseenReward ("oc52", -1, characterInfo.artifacts [i].id);
							}
							sessionDb.AddArtifactToCharacter (characterInfo.id, characterInfo.artifacts [i].id, 1, -1, i);
						}
					
									
					}
				}
				
				// add trick to the tricks array
				if (characterInfo.tricks != null) {

					// Tricks are cloned under the same rule as artifacts: at least one slot with a
					// non-empty id.
					if (Array.FindAll (characterInfo.tricks,((TrickInfo a) => (a != null && !String.IsNullOrEmpty (a.id)) )).Length > 0) {
						wizardScript.tricks = (TrickInfo[])characterInfo.tricks.Clone ();
					}

					// The shared selectedTricksData grows by the full tricks length, including
					// empty slots, and each trick is written at its offset. With 2 existing
					// entries and 3 tricks, the length becomes 5 and trick i lands at 2 + i. Slots
					// for null or empty-id tricks keep their default value.
					int originalID = tricksManager.selectedTricksData.Length;
					Array.Resize (ref tricksManager.selectedTricksData, originalID + characterInfo.tricks.Length);
					for (int i = 0; i < characterInfo.tricks.Length; i++) {
						
						if (characterInfo.tricks [i] != null && !String.IsNullOrEmpty (characterInfo.tricks [i].id)) { 
							
							tricksManager.selectedTricksData [originalID + i] = characterInfo.tricks [i];

							// Each valid trick is loaded by id from the Tricks prefab folder. The
							// instance is registered in tricksManager.tricks, activated, parented
							// under tricksCache and given its TrickInfo as trickModel.
							GameObject trickGO = UnityEngine.Object.Instantiate (Resources.Load ("Prefabs/GamePlay/Tricks/" + characterInfo.tricks [i].id)) as GameObject;
						
							TrickAttack trick = trickGO.GetComponent<TrickAttack> ();
							tricksManager.tricks.Add (trick);
						
							trickGO.SetActive (true);
							trickGO.transform.parent = tricksManager.tricksCache.transform;
						
							trick.trickModel = characterInfo.tricks [i];
						}
					}
				}
			}

			// This setup applies to both teams. OnWizardDeath is attached to both
			// OnLateDeathUpdate and OnDeath.
			wizardScript.transform.SetParent (transform);
			wizardScript.team = data.team;
			wizardScript.OnDeathFadeOut += WizardOnDeathAnimationComplete;
			wizardScript.OnLateDeathUpdate += OnWizardDeath;
			wizardScript.OnDeath += OnWizardDeath;
			wizardScript.OnAttackMiss += WizardOnAttackMiss;

			SelectionTrigger selectionTrigger = wizardScript.GetComponent<SelectionTrigger>();
			selectionTrigger.OnSelected += gameUI.OnCharacterSelected;

			// Heroes stand exactly on their spawn point at z -1.5 and have CombatAI disabled. Only
			// heroes report death-animation completion to the character info panel.
			if (data.team == WizardController.Team.Left) {
				wizardScript.OnDeathAnimationComplete += characterInfoPanel.OnWizardDeath;

				var basePosition = spawnPositions [index];

				var vec2 = new Vector2 (basePosition.x, spawnPositions [index].y);
				wizardScript.transform.position = new Vector3 (vec2.x, vec2.y, -1.5f);
				wizardScript.name = characterInfo.name + ".Left";
			
				wizardScript.GetComponent<CombatAI> ().enabled = false;

				wizardScript.nextBasePosition = vec2;
				heroWizards.Add (wizardScript);
			} else {
				Vector2 vec2;
				// Enemies mirror the hero layout on x. With parallax, they are also shifted 8
				// units per wave: base x 2 in wave 1 gives -2 + 8 = 6. Without parallax, x 2 gives
				// (2 - 0.15) * -1 = -1.85.
				if (isParallax) {
					var basePosition = spawnPositions [index];

					vec2 = new Vector2 (basePosition.x * -1f + (8f * waveID), spawnPositions [index].y);
				} else {
					var basePosition = spawnPositions [index];
					vec2 = new Vector2 ((basePosition.x - 0.15f) * -1f, spawnPositions [index].y);
				}
				// Wave 0 enemies appear in place. Later waves are created inactive, and without
				// parallax they are also pushed 8 units right (-1.85 becomes 6.15), while
				// nextBasePosition keeps the unshifted -1.85.
				if (waveID == 0) {
					wizardScript.transform.position = new Vector3 (vec2.x, vec2.y, -1.5f);
				} else {	
					if (isParallax) {
						wizardScript.transform.position = new Vector3 (vec2.x, vec2.y, -1.5f);
					} else {
						wizardScript.transform.position = new Vector3 (vec2.x + 8f, vec2.y, -1.5f);
					}
					wizardScript.gameObject.SetActive (false);
				}
				wizardScript.name = characterInfo.name + ".Right";

				// Enemies cannot be picked through SelectionTrigger or fire gesture
				// AttackTriggers. Their sprite is flipped by negating localScale.x.
				wizardScript.GetComponent<SelectionTrigger> ().enabled = false;
				foreach (AttackTrigger item in wizardScript.GetComponents<AttackTrigger>()) {
					item.enabled = false;
				}

				wizardScript.transform.localScale = new Vector3 (wizardScript.transform.localScale.x * -1, wizardScript.transform.localScale.y, wizardScript.transform.localScale.z);

				wizardScript.nextBasePosition = vec2;
				wizards.Add (wizardScript);
			}

			// Init runs after team, position, events and stats are set. The crit values and
			// per-entry modifiers are applied after it.
			wizardScript.Init ();

			// sets crit data based on character info
			wizardScript.damageHandler.criticalChance = characterInfo.CriticalPercentageForLevel (characterInfo.level);
			// The bonus is stored as a fraction: BonusDamage 50 gives critBonusDamage 0.5.
			wizardScript.damageHandler.critBonusDamage = characterInfo.BonusDamage (characterInfo.level) / 100f;
			// A modifier of 0 means unchanged; any other value multiplies, and this applies to
			// either team. A 1250-health hard-mode enemy with enemyHealthModifier 2 ends at 2500.
			if (combatCharacterInfo.enemyHealthModifier != 0) {
				wizardScript.initialHealth *= combatCharacterInfo.enemyHealthModifier;
				wizardScript.health = wizardScript.initialHealth;
			}

			if (combatCharacterInfo.enemyDamageModifier != 0) {
				wizardScript.characterDamage *= combatCharacterInfo.enemyDamageModifier;
			}
		}

		// Only right-team waves are appended, as (waveID, wizards). TotalWaves then equals the
		// number of enemy waves stored so far.
		if (data.team == WizardController.Team.Right) {
			KeyValuePair<int, List<WizardController>> waveWizards = new KeyValuePair<int, List<WizardController>> (waveID, wizards);
			enemyWizards.Add (waveWizards);
		}

		if (enemyWizards != null && enemyWizards.Count > 0) {
			gameUI.TotalWaves = enemyWizards.Count;
		}
	}

	/// <summary>
	/// Takes the segment after the first hyphen of tier and maps five known codes to 1 through 5.
	/// Any other segment, including an empty one, returns 1. The tier must contain a hyphen,
	/// because Split without one yields a single element and [1] throws.
	/// </summary>
	int GetCharacterTierValue(CharacterInfo characterInfo)
	{
		string tierValue = characterInfo.tier.Split ('-')[1];
		int valueToBeRetrun = 1;

		if (!string.IsNullOrEmpty (tierValue) && tierValue != null) {
			switch (tierValue) {
				case "o1012" :
					valueToBeRetrun = 1;
					break;
				case "o1013" :
					valueToBeRetrun = 2;
					break;
				case "o1014" :
					valueToBeRetrun = 3;
					break;
				case "o1015" :
					valueToBeRetrun = 4;
					break;
				case "o2321" :
					valueToBeRetrun = 5;
					break;

			}
		}

		return valueToBeRetrun;
	}

	public CharacterInfo GetCharacterInfo(string characterId, CombatCharacterInfo combatCharacterInfo, WizardController.Team team)
	{
		// The session record is preferred, and GetCharacterById is called twice for it. If
		// sessionDb has none, the gameDb record is used. Whichever is found goes through Duplicate
		// before the fields below are overwritten.
		CharacterInfo characterInfo = (sessionDb.GetCharacterById (characterId) == null ? null : (CharacterInfo)sessionDb.GetCharacterById (characterId).Duplicate ());
		if (characterInfo == null) {
			characterInfo = (CharacterInfo)gameDb.GetCharacterById (characterId).Duplicate ();
		}

		// The display name comes from the lookup table when a matching characterCode exists;
		// otherwise the record's name is kept.
		CharacterLookup.CharacterData character = gameDb.CharacterLookupData.charactersList.Find (pdata => pdata.characterCode == characterId);
		if (character != null) {
			characterInfo.name = character.characterName;
		}
		// Level and rank always come from the combat entry, not from the stored character.
		characterInfo.level = combatCharacterInfo.level;
		characterInfo.rank = combatCharacterInfo.rank;
		if (combatCharacterInfo.artifacts != null) {
			// Functional.Map keeps positions, so slot i of the combat entry becomes slot i of
			// characterInfo.artifacts. An empty id yields a null slot, which SpawnCharacters later
			// skips.
			characterInfo.artifacts = Functional.Map (
				combatCharacterInfo.artifacts,
				(CombatArtifactInfo ar) => {
					if (!String.IsNullOrEmpty (ar.id)) {
						return gameDb.GetArtifactById (ar.id);
					}
					return null;
				}
			);
		}
		if (combatCharacterInfo.tricks != null) {
			// Tricks are mapped the same way, from CombatArtifactInfo entries to gameDb tricks.
			characterInfo.tricks = Functional.Map (combatCharacterInfo.tricks, (CombatArtifactInfo ar) => {
				if (!String.IsNullOrEmpty (ar.id)) {
					return gameDb.GetTrickById (ar.id);
				}
				return null;
			});
		}
		return characterInfo;
	}

	/// <summary>
	/// Binds each IAttack component on the wizard to the AttackInfo with the same id at the
	/// character's rank, then builds the ability arrays. A null characterInfo does nothing.
	/// </summary>
	public void LoadIAttack (WizardController characterGo, CharacterInfo characterInfo, int enemycoolDown = 0)
	{
		if (characterInfo == null)
			return;

		// The name label is created only when replacedCharacterName is set, and then shows that
		// text.
		if (!string.IsNullOrEmpty(characterInfo.replacedCharacterName))
		{
			// The label sits 1.3 units above the top of the BoxCollider2D in local space and draws
			// at sorting order 900. It is moved under the WizardUI child when one exists, keeping
			// its world position.
			GameObject characterNameText = Instantiate(characterNameCache);
		
			Transform wizardUIContainer = characterGo.transform.Find("WizardUI");
			characterNameText.transform.SetParent(characterGo.transform, true);

			var characterBoxCollider = characterGo.GetComponent<BoxCollider2D>();
			characterNameText.transform.localPosition = new Vector3(0, characterBoxCollider.size.y + 1.3f, 0);

			characterNameText.GetComponent<MeshRenderer>().sortingOrder = 900;
			characterNameText.GetComponent<TextMesh>().text = characterInfo.replacedCharacterName;

			if (wizardUIContainer != null) {
				characterNameText.transform.SetParent (wizardUIContainer, true);
			}
		}

		// check if the player is during early game
		// if so, give more time before cooldown
		int finishedLevels = SessionDb.DB.GetFinishedLevelsInEpisode(0);

		// finishedLevels counts finished levels in episode 0 and decides the early-game cooldown
		// and cycle rules below.
		IAttack[] attacks = characterGo.gameObject.GetComponents<IAttack>();
		AttackInfo[] abilitesInfo = characterInfo.GetRankAbilities(characterInfo.rank);

		// In direct combat after the tutorial, the wizard's rank is raised to maxrank and the
		// abilities are reloaded for that rank. characterInfo.rank itself is left unchanged.
		if (GameManager.Instance.CombatType == CombatGamePlayType.DirectCombat && TutorialController.Instance.sessionInfo.IsTutorialCompleted) {
			characterGo.rank = characterInfo.maxrank;
			abilitesInfo = characterInfo.GetRankAbilities(characterGo.rank);
		}

		for(int index = 0; index < attacks.Length; index++)
		{
			IAttack attack = attacks[index];
			// Attacks are matched by AttackCode. An attack with no entry at this rank is disabled
			// together with its trigger in the else branch.
			AttackInfo attackInfo = Array.Find(abilitesInfo, (AttackInfo item) => item.id == attack.AttackCode);
			if(attackInfo != null)
			{
				AttackDamage[] damages = attackInfo.Damages;
				attack.Damages = damages;
				attack.ReactTriggerName = GetReactTriggerName(ref damages, attack, characterGo);
				attack.ShakeType = attackInfo.shakeType;

				// In the early game, heroes all get coolDownDuration, and enemies get the entry
				// override if it is non-zero, else their own cooldown. Afterwards, only enemies
				// use a non-zero override. Example: coolDownLevel 3 and 1 finished level gives a
				// hero coolDownDuration.
				if(finishedLevels < GameDb.DB.masterValues.coolDownLevel)
				{
					if(characterGo.team == WizardController.Team.Left)
					{
						attack.CooldownTime = GameDb.DB.masterValues.coolDownDuration;
					}else{
						if(enemycoolDown != 0)
						{
							attack.CooldownTime = enemycoolDown;
						}else{
							attack.CooldownTime = attackInfo.cooldownTime;
						}
					}
				}
				else{
					if(enemycoolDown != 0 && characterGo.team == WizardController.Team.Right)
					{
						attack.CooldownTime = enemycoolDown;
					}else{
						attack.CooldownTime = attackInfo.cooldownTime;
					}
				}
				attack.AttackType = attackInfo.attackType;
				attack.GestureType = attackInfo.gestureType;
				attack.AttackDuration = attackInfo.AttackDuration;
				// This reads Damages[0], so every matched attack needs at least one damage. A
				// first damage of type Stun swaps in the stun animation duration.
				if(attack.Damages[0].damageType == AttackDamage.DamageType.Stun)
				{
					attack.AttackDuration = attackInfo.stunAttackAnimationDuration;
				}
				attack.TriggerAtHealh = attackInfo.triggerAtHealthPercentage;
				// In normal combat, episode 0 with fewer than 2 finished levels limits every
				// attack to one cycle.
				if(GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
				{
					if(GameDb.DB.GetEpisodeNo(RewardsHandler.Instance.episodeCode) == 0 && finishedLevels < 2)
					{
						attack.AttackCycles = 1;
					}else{
						attack.AttackCycles = attackInfo.repeatCycle;
					}

				}else{
					attack.AttackCycles = attackInfo.repeatCycle;
				}
				attack.NoOfTurns = attackInfo.NoOfTurns;

				if(attackInfo.summonHealth > 0)
				{
					// The summon's health is copied to the SummonAttack component that has the
					// same attack code.
					SummonAttack summonAttask =  (SummonAttack)Array.Find(characterGo.GetComponents<SummonAttack>(), (SummonAttack a) => a.AttackCode == attackInfo.id);
					if(summonAttask!= null)
					{
						summonAttask.summonHealth = attackInfo.summonHealth;
					}
				}

				AttackTrigger[] triggers = characterGo.GetComponents<AttackTrigger>();
				// A trigger is paired to its attack by reference. isNonGestureAbility 2 disables
				// both the trigger and the attack, because value-2 abilities get a separate
				// component below. Any non-zero value flags the trigger as a non-gesture ability.
				AttackTrigger trigger = Array.Find(triggers, (AttackTrigger matchTrigger) => matchTrigger.attack == attack);
				if(trigger != null)
				{	
					trigger.team = attackInfo.team;
					if(attackInfo.isNonGestureAbility == 2)
					{
						trigger.enabled = false;
						(attack as MonoBehaviour).enabled = false;
					}else{
						trigger.enabled = true;
					}
					trigger.IsNonGestureAbility = attackInfo.isNonGestureAbility != 0;
				}

				


			}else{
				AttackTrigger[] triggers = characterGo.GetComponents<AttackTrigger>();
				AttackTrigger trigger = Array.Find(triggers, (AttackTrigger matchTrigger) => matchTrigger.attack == attack);
				(attack as MonoBehaviour).enabled = false;
				if(trigger != null)
				{
				trigger.enabled = false;
				}
			}
		}

		//ACTIVE ABILITIES
		List<AttackInfo> abilitesToAdd = new List<AttackInfo> ();
		// Every rank ability is duplicated into abilitesInfo. Those with isNonGestureAbility of 2
		// or less also become active abilities, with remainingUsage reset to MaxUsage.
		List<AttackInfo> activeAbilites = new List<AttackInfo>();
		//Instantiate clones of each of the attacks
		foreach (var item in abilitesInfo) {
			AttackInfo cloneAttack = (AttackInfo)item.Duplicate ();
			if (cloneAttack.isNonGestureAbility <= 2 ) {
				activeAbilites.Add (cloneAttack);
				cloneAttack.remainingUsage = cloneAttack.MaxUsage;
				//active attacs abilites attachment is managed oneByone
				if (cloneAttack.isNonGestureAbility == 2) {
					// Each value-2 ability gets a new ActiveAbilitesAttack component, so running
					// this method twice on one wizard adds a second component. Init is called
					// last, after all fields are set.
					ActiveAbilitesAttack NonGestureAttack = characterGo.gameObject.AddComponent<ActiveAbilitesAttack> ();
					NonGestureAttack.AttackCode = cloneAttack.id;
					NonGestureAttack.AttackCycles = cloneAttack.repeatCycle;
					NonGestureAttack.AttackDuration = cloneAttack.AttackDuration;
					NonGestureAttack.AttackId = cloneAttack.name;
					NonGestureAttack.AttackType = AttackType.Single;
					NonGestureAttack.CooldownTime = cloneAttack.cooldownTime;
					NonGestureAttack.Damages = cloneAttack.Damages;
					NonGestureAttack.GestureType = cloneAttack.gestureType;
					NonGestureAttack.NoOfTurns = cloneAttack.NoOfTurns;
					NonGestureAttack.ReactTriggerName = cloneAttack.reactTrigger;
					NonGestureAttack.TriggerAtHealh = cloneAttack.triggerAtHealthPercentage;
					NonGestureAttack.TriggerTeam = characterGo.team;
					NonGestureAttack.Init (tricksManager, cloneAttack, characterGo);
				}
			}
			abilitesToAdd.Add (cloneAttack);
		}
		characterGo.abilitesInfo = abilitesToAdd.ToArray (); 
		//Added for active abilites
		characterGo.activeAbilites = activeAbilites.ToArray ();
		// Both arrays are ordered by ascending priority. Array.Sort is not stable, so abilities
		// with equal priority may come out in any order.
		Array.Sort (characterGo.activeAbilites, delegate(AttackInfo a, AttackInfo b) { return a.priority.CompareTo (b.priority); });
		Array.Sort (characterGo.abilitesInfo, delegate(AttackInfo a, AttackInfo b) {return a.priority.CompareTo(b.priority);});

		// Outside the first scene, trick prefabs are created here instead of in SpawnCharacters.
		// The loop is bounded by the active-ability count, so with 2 active abilities and 3 tricks
		// only tricks 0 and 1 are loaded.
		for (int i = 0; i < activeAbilites.Count; i++) {
			if (!GameManager.Instance.isFirstScene && characterInfo.tricks != null && i < characterInfo.tricks.Length && characterInfo.tricks [i] != null && !String.IsNullOrEmpty (characterInfo.tricks [i].id)) { 
				
				GameObject trickGO = UnityEngine.Object.Instantiate (Resources.Load ("Prefabs/GamePlay/Tricks/" + characterInfo.tricks [i].id)) as GameObject;

				TrickAttack trick = trickGO.GetComponent<TrickAttack> ();
				tricksManager.tricks.Add (trick);

				trickGO.SetActive (true);
				trickGO.transform.parent = tricksManager.tricksCache.transform;

				trick.trickModel = characterInfo.tricks [i];
			}
		}
	}

	public void WizardOnAttackMiss (WizardController obj)
	{
		// The miss marker is placed at the wizard's base position with z 0.
		var attackMissTemp = Instantiate (attackMiss);
		attackMissTemp.transform.position = new Vector3 (obj.CurrentBasePosition.x, obj.CurrentBasePosition.y);
		if (obj.team == WizardController.Team.Left)
		{
			// Only hero misses count. When the count reaches missCountforMojo (for example the
			// third miss with a threshold of 3), OnSuccessfulBlockAction runs and the counter
			// restarts at 0.
			missCount ++;

			if (missCount == GameDb.DB.masterValues.missCountforMojo)
			{
				OnSuccessfulBlockAction(obj);
				missCount = 0;
			}
		}
	}



	public void GestureRecognised (GestureRecognizer.GestureType type)
	{
		
	}

	public IEnumerator GenerateGameText (string type, Vector3 position, Color color, float delay = 0f, bool isBonusText = false, WizardController.CharacterType Charactertype = WizardController.CharacterType.None, bool isHealthBonus = true)
	{
		GameObject placeHolderBubble = null;
		// Waits delay seconds, shows the text bubble for 1.2 seconds, then destroys it.
		yield return new WaitForSeconds (delay);

		placeHolderBubble = Instantiate (gameText, position, Quaternion.identity) as GameObject;
		string str = "";
		// In English, the label reads "Reduced Damage!" when isHealthBonus is true and "Reduced
		// Health!" when it is false. Other languages use the single localized "Reduced" text.
		if (LocalizationManager.Instance.GetCurrentLanguage() == "en")
		{
			if (isHealthBonus)
			{
				str = "Reduced " + LocalizationManager.Instance.GetText("Damage") + "!";	
			} else {
				str = "Reduced " + LocalizationManager.Instance.GetText("Health") + "!";	
			}
		} else {
			str = LocalizationManager.Instance.GetText("Reduced");
		}

		placeHolderBubble.transform.SetParent (gameText.transform.parent, false);

		// After reparenting, childCount includes the new bubble, so childCount - 2 places it just
		// before whatever was the last child.
		placeHolderBubble.transform.SetSiblingIndex (gameText.transform.parent.childCount - 2);
		// The prefab must have a Text child whose child 0 holds the Text component and child 1
		// holds the Outline.
		GameObject text = placeHolderBubble.transform.Find("Text").GetChild(0).gameObject;
		Text gameTextComponent = text.GetComponent<Text>();
		if (Application.platform == RuntimePlatform.Android)
		{
			var font = Resources.Load("Fonts/NeutraText") as Font;
			gameTextComponent.font = font;
		}
		gameTextComponent.color = color;
		// For type "Tier2(Clone)", non-bonus text shows FightText3 and bonus text shows "+20%
		// Tier2(Clone)". For other types, non-bonus text shows str, and bonus text shows "+20% "
		// plus the type only when Charactertype is None, otherwise an empty string.
		gameTextComponent.text = (type == "Tier2(Clone)" ? (isBonusText == false ? LocalizationManager.Instance.GetText ("FightText3") : "+20% " + type) : (isBonusText == false ? str: (Charactertype == WizardController.CharacterType.None ? "+20% " + type : "")));
		Outline outline = placeHolderBubble.transform.Find("Text").GetChild(1).GetComponent<Outline>();
		outline.effectColor = color;
		outline.effectDistance = new Vector2 (2f, 2f);
		outline.useGraphicAlpha = true;
		// Each character type sets GameText.typeColor from 0–255 components divided by 255. None
		// keeps the prefab's colour.
		switch (Charactertype)
		{
		case WizardController.CharacterType.Might:
			placeHolderBubble.transform.GetComponent<GameText> ().typeColor = new Color (141f / 255f, 90f / 255f, 42f / 255f);
			break;
		case WizardController.CharacterType.Dark:
			placeHolderBubble.transform.GetComponent<GameText> ().typeColor = new Color (137f / 255f, 156f / 255f, 156f / 255f);
			break;
		case WizardController.CharacterType.Fire:
			placeHolderBubble.transform.GetComponent<GameText>().typeColor = new Color(11f/255f, 107f/255f, 149f/255f);
			break;
		case WizardController.CharacterType.Magic:
			placeHolderBubble.transform.GetComponent<GameText>().typeColor = new Color(251f/255f, 7f/255f, 1f/255f);
			break;
		case WizardController.CharacterType.Science:
			placeHolderBubble.transform.GetComponent<GameText>().typeColor = new Color(94f/255f, 164f/255f, 28f/255f);
			break;
		}
		placeHolderBubble.SetActive (true);
		yield return new WaitForSeconds (1.2f);
		Destroy (placeHolderBubble);
	}

	public Color GetColorForType(WizardController.CharacterType type)
	{
		// Returns a fixed colour per character type, with components divided by 256. None and any
		// other value get the default colour.
		switch (type) 
		{
		case WizardController.CharacterType.Might:
			{
				return new Color(142f/256f, 90f/256f, 42f/256f);
			}
		case WizardController.CharacterType.Dark:
			{
				return new Color(137f/256f, 156f/256f, 156f/256f);
			}
		case WizardController.CharacterType.Fire:
			{
				return new Color(11f/256f, 107f/256f, 149f/256f);
			}
		case WizardController.CharacterType.Magic:
			{
				return new Color(251f/256f, 7f/256f, 1f/256f);
			}
		case WizardController.CharacterType.Science:
			{
				return new Color(94f/256f, 165f/256f, 28f/256f);
			}
		default:
			{
				return new Color(0f/256f, 202f/256f, 255f/256f);
			}
		}
	}

	// Character Not Ready Text
	public IEnumerator GenerateCharacterText (string type, Vector3 position, Color color, string wizardCode, float delay = 0f)
	{
		GameObject text = null;
		yield return new WaitForSeconds(delay);
		
		// The notReady instance goes under the gameText parent, second-to-last, just like
		// GenerateGameText.
		text = Instantiate (notReady);
		text.transform.SetParent(gameText.transform.parent, false);
		text.transform.SetSiblingIndex (gameText.transform.parent.childCount - 2);
		text.SetActive(true);

		Text textComponent = text.transform.Find("Text").GetComponent<Text>();
		// Line spacing is tuned per language code: 0.7 for ru and tr, 1 for ko and ja, and 0.6
		// otherwise.
		if(LocalizationManager.Instance.GetCurrentLanguage() == "ru"){
			textComponent.lineSpacing = 0.7f;
		}else if(LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja"){
			textComponent.lineSpacing = 1f;
		}else if(LocalizationManager.Instance.GetCurrentLanguage() == "tr"){
			textComponent.lineSpacing = 0.7f;
		}else{
			textComponent.lineSpacing = 0.6f;
		}
		
		// The message is built from three localized strings with rich-text size tags.
		// gameUI.timeLeftForCharacterToReady is read after the delay, not when the coroutine
		// starts.
		textComponent.text = "<size=200>" + LocalizationManager.Instance.GetText("readyIn1") +"</size>"+ "\n" + LocalizationManager.Instance.GetText("readyIn2") + "\n<size=180>" + gameUI.timeLeftForCharacterToReady + "</size> "+ LocalizationManager.Instance.GetText("secs");
		// The font is replaced only when Utility.GetFont returns one; it is called a second time
		// to assign it.
		if(Utility.GetFont() != null){
			textComponent.font = Utility.GetFont();
		}
		yield return new WaitForSeconds(1.2f);
		Destroy(text);
	}

	//Show Wait A Bit Thig Symbol
	public void WaitABitDude (WizardController wizard, string str)
	{
		// "WaitABitDude" creates a marker bound to the wizard, and "Ready" creates a Ready marker.
		// Any other string does nothing.
		if (str == "WaitABitDude") {
			GameObject waitABitDudeInstance = Instantiate (waitABitDudePrefab);
			WaitABitDude waitABitDude = waitABitDudeInstance.GetComponent<WaitABitDude> ();
			waitABitDude.Wizard = wizard;
		} else if (str == "Ready") {
			if (wizard != null &&  wizard.gui !=  null && wizard.gui.wizardBarsUI !=  null) {
				// A Ready marker is skipped if the wizard's bars UI already has a child named
				// Ready(Clone), so it never stacks.
				if (wizard.gui.wizardBarsUI.transform.Find ("Ready(Clone)") !=  null) {
					return;
				}
				GameObject readyTextIns = Instantiate (readyprefab);
				if (readyTextIns != null && readyTextIns.GetComponent<Ready> () != null) {
					Ready readyText = readyTextIns.GetComponent<Ready> ();
					readyText.Wizard = wizard;
				}
			}
		}
	}

	public void ShowHighlightedCircle(WizardController wizard)
	{
		// Reuses the touch controller's single highlight circle and moves it onto the wizard. The
		// animator on its first child gets HighlightBlue for the left team and HighlightRed
		// otherwise.
		var highlightedObject = touchController.GethighlightedSelectionCircleObject();
		highlightedObject.transform.position = wizard.transform.position;
		highlightedObject.SetActive(true);
		var instance = (highlightedObject.transform.GetChild(0) != null)?highlightedObject.transform.GetChild(0).gameObject : null;
		var animator = (instance != null)?instance.GetComponent<Animator>():null;
		if(animator != null)
		{
			if (wizard.team == WizardController.Team.Left) {
				animator.SetTrigger ("HighlightBlue");
			} else {
				animator.SetTrigger ("HighlightRed");
			}
		}
	}

	public void ShowSelectionCircle(WizardController wizard)
	{
		if (wizard != null) {
			// Each call creates a new circle with the red sprite. Each one is tracked in
			// selectionCircleList so ClearSelectionCircleList can destroy it.
			GameObject selectedObject = Instantiate (Resources.Load<GameObject>("Images/NewGamePlayUI/SelectionCircleImages/SelectionCircle_New"));

			selectedObject.transform.position = wizard.transform.position;
			GameObject instance = (selectedObject.transform.GetChild (0) != null) ? selectedObject.transform.GetChild (0).gameObject : null;
			Sprite redSprite = Resources.Load<Sprite> ("Images/NewGamePlayUI/SelectionCircleImages/RedCircle");
			var spriteRenderer = (instance != null) ? instance.GetComponent<SpriteRenderer> () : null;
			if (spriteRenderer != null) {
				spriteRenderer.sprite = redSprite;
			}
			selectionCircleList.Add (selectedObject);
		}
	}

	public void ClearSelectionCircleList()
	{
		// Every tracked circle is destroyed, then the list is emptied so later calls start fresh.
		if (selectionCircleList != null && selectionCircleList.Count > 0) {
			for (int i = 0; i < selectionCircleList.Count; i++) {
				GameObject selectedObject = selectionCircleList [i];
				Destroy (selectedObject);
			}
			selectionCircleList.Clear ();
		}
	}

	public void SelectEnemyToAttack(WizardController.Team team)
	{
		WizardController[] wizards = WizardController.FindAll(team);
		if (wizards == null || wizards.Length <= 0) {
			return;
		}
		// An already-selected wizard is kept even if it is dead, and then gets no circle.
		WizardController selectedWizard = Array.Find (wizards, (WizardController w) => w != null && w.isSelected == true);
		if (selectedWizard == null) {
			// With no selection, the wizards are sorted by ascending health and the first living
			// one is chosen. For healths 80, 0 (dead) and 40, the order becomes 0, 40, 80 and the
			// 40-health wizard is marked selected.
			Array.Sort (wizards, delegate(WizardController a, WizardController b) {
				return a.health.CompareTo (b.health);
			});
			selectedWizard = Array.Find (wizards, (WizardController w) => w != null && w.IsDead == false);
			if (selectedWizard != null) {
				touchController.targetSelectionObject = touchController.GetSelectionCircleObject ();
				if (!touchController.targetSelectionObject.activeSelf)
					touchController.targetSelectionObject.SetActive (true);
				
				touchController.targetSelectionObject.transform.position = selectedWizard.transform.position;
				GameObject instance = (touchController.targetSelectionObject.transform.GetChild (0) != null) ? touchController.targetSelectionObject.transform.GetChild (0).gameObject : null;
				Sprite redSprite = Resources.Load<Sprite> ("Images/NewGamePlayUI/SelectionCircleImages/RedCircle");
				var spriteRenderer = (instance != null) ? instance.GetComponent<SpriteRenderer> () : null;
				if (spriteRenderer != null) {
					spriteRenderer.sprite = redSprite;
				}
				selectedWizard.isSelected = true;

			}
		}

		// Any living selection, whether kept or newly picked, moves the shared target circle onto
		// it and sets the circle sprite to red.
		if (selectedWizard != null && selectedWizard.IsDead == false) {
			touchController.targetSelectionObject = touchController.GetSelectionCircleObject ();
			touchController.targetSelectionObject.SetActive (true);
			touchController.targetSelectionObject.transform.position = selectedWizard.transform.position;
			GameObject instance = (touchController.targetSelectionObject.transform.GetChild (0) != null) ? touchController.targetSelectionObject.transform.GetChild (0).gameObject : null;
			Sprite redSprite = Resources.Load<Sprite> ("Images/NewGamePlayUI/SelectionCircleImages/RedCircle");
			var spriteRenderer = (instance != null) ? instance.GetComponent<SpriteRenderer> () : null;
			if (spriteRenderer != null) {
				spriteRenderer.sprite = redSprite;
			}

		}
	}

	public void DisableTargetSelectedObject()
	{
		// Hides the shared target circle and destroys any extra circles from ShowSelectionCircle.
		touchController.targetSelectionObject.SetActive (false);
		ClearSelectionCircleList ();
	}

	public void DisableHighlightedObject()
	{
		touchController.highlightedSelectionCircle.SetActive (false);
	}

	public void ChangeSelectionCircleAnimation()
	{
		// Only resets the first child of the shared selection circle to the red sprite; no
		// animator is touched.
		var selectionObject = touchController.GetSelectionCircleObject ();
		GameObject instance = (selectionObject.transform.GetChild (0) != null) ? selectionObject.transform.GetChild (0).gameObject : null;
		Sprite redSprite = Resources.Load<Sprite> ("Images/NewGamePlayUI/SelectionCircleImages/RedCircle");
		var spriteRenderer = (instance != null) ? instance.GetComponent<SpriteRenderer> () : null;
		if (spriteRenderer != null) {
			spriteRenderer.sprite = redSprite;
		}
	}


	public WizardController GetSelectedWizard(WizardController.Team team)
	{
		WizardController[] wizards = WizardController.FindAll(team);
		// Returns the first living wizard on the team with isSelected set, or null when there is
		// none.
		WizardController selectedWizard = Array.Find(wizards, (WizardController w) => w != null && w.IsDead == false && w.isSelected == true);
		return selectedWizard;
	}
}
