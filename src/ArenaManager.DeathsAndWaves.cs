/*
 * Runs the arena's side of a wizard's death, moving between enemy waves, treasure-chest enemies
 * and the end of the battle. Death events arrive in two stages: OnWizardDeath runs when a wizard
 * dies and locks input once the last member of a side is down. WizardOnDeathAnimationComplete runs
 * after the fade-out and decides between game over, the next wave and spawning a chest. A new wave
 * goes StartNextWave, then LoadEnemiesForNextWave and CallJumpToBase, then JumpCompleted,
 * NewWaveCreated and finally WaveTextFadeOut, which restarts turn timers and input. These steps
 * share currentWaveID, the per-wave death counters, chestWizs, the blocker object and the gesture
 * recognizer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using Spine.Unity;


public partial class ArenaManager : MonoBehaviour
{
        /// <summary>
        /// Bound to both OnDeath and OnLateDeathUpdate, as well as to enemy and chest wizards. For
        /// heroes it compares against heroDeadCount, which counts only finished fade-outs, so the
        /// wizard dying now is added by hand. For enemies it counts at death time, before any
        /// fade-out.
        /// </summary>
        private void  OnWizardDeath  ( WizardController   wizard )
		{
			if (wizard.team == WizardController.Team.Left)
			{
				// If the hero who dies is the one the turn handler has selected, the gesture
				// tutorial is ended and reset, so it never points at a dead wizard.
				if (wizard == turnBasedHandler.selectedWizard)
				{
					isGestureTutorial = false;

					ResetTutorial(true);
				}

				HardPauseResumeWizards(false);
				
                // Example: with 3 heroes and 2 already faded out, 2 + 1 == 3, so this death is the
                // last one. Input is then locked before the later game-over path runs.
                if(heroDeadCount+1 == combatInfo.heroes.characters.Length)
				{
					blocker.SetActive(true);
					gestureRecognizer.IsGestureSystemEnabled = false;

                    // Tricks still on screen could otherwise still be used after the battle is
                    // decided.
                    FindAndDestroyAnyTricksOrAbilities();
				}
			}
			else if(wizard.team == WizardController.Team.Right && !wizard.IsTreasureChest)
			{				
                // This counter is separate from enemyDeadCountForWaveCompletion. It moves at death
                // time, so the fade-out handler can use it to know that no more chests should
                // appear.
                enemyDeadCountForChestDestruction++;

                // Characters flagged isDirect are left out, so only the other enemies of the wave
                // must die to clear it.
                int enemyCount = Array.FindAll(combatInfo.enemies[currentWaveID].characters, c => c.isDirect == false).Length;

                // When the last counted enemy dies, input is locked and every chest still standing
                // is removed. This happens at once, before that enemy's fade-out finishes.
                if (enemyDeadCountForChestDestruction == enemyCount)
                {
                    blocker.SetActive(true);
                    gestureRecognizer.IsGestureSystemEnabled = false;

                    isWaveAnimationShowing = true;

                    DestroyChestsOnGameOver();
                    FindAndDestroyAnyTricksOrAbilities();
                }		
		    }

			// Deregister for late update event 
			wizard.OnLateDeathUpdate -= OnWizardDeath;
			// Both death events point at this handler. Removing both after the first call stops a
			// second event for the same wizard from counting the death twice.
			wizard.OnDeath -= OnWizardDeath;
			wizard.OnAttackMiss -= WizardOnAttackMiss;
		}

        /// <summary>
        /// Finds every active TrickItemUI in the scene and force-resets each one. Null entries are
        /// skipped.
        /// </summary>
        private void FindAndDestroyAnyTricksOrAbilities()
        {
            var tricks = FindObjectsOfType<TrickItemUI>();

            if (tricks != null && tricks.Length > 0)
            {
                foreach (var trick in tricks)
                {
                    if (trick != null)
                    {
                        trick.ForceFullyDestroyAndReset();
                    }

                }
            }
        }

        /// <summary>
        /// Lifts the input blocker that a death may have raised.
        /// </summary>
        public void OnResurrect(WizardController wizard)
        {
            if (blocker.activeSelf)
                blocker.SetActive(false);

            // A resurrected enemy that was the current target gets its selection marker back.
            if (wizard.isSelected && wizard.team == WizardController.Team.Right)
            {
                touchController.targetSelectionObject.SetActive(true);
            }

            var leftWizards = WizardController.FindAll(WizardController.Team.Left);

            // Looks for another hero, not the resurrected one, that is ready to attack. If one
            // exists, an enemy target is chosen at once and the character details are shown again.
            WizardController readyWizard = Array.Find<WizardController>(leftWizards, obj => obj != wizard && obj.AttackReady);

            bool anyReadyWizard = readyWizard != null ? true : false;

            if (anyReadyWizard)
            {
                SelectEnemyToAttack(WizardController.Team.Right);
                ArenaGameUI.ShowCharacterDetails();
            }
        }

		/// <summary>
		/// Runs after a wizard's fade-out, and is where deaths actually count toward the outcome. A
		/// hero's fade-out can end the battle as a loss. An enemy's fade-out can end the battle as
		/// a win, start the next wave, or spawn a chest. A chest's fade-out only updates the chest
		/// bookkeeping.
		/// </summary>
		private void  WizardOnDeathAnimationComplete  ( WizardController   wizard )
		{
			if (wizard.team == WizardController.Team.Left)
			{
				// This is the only place heroDeadCount grows. OnWizardDeath relies on it lagging
				// by one.
				heroDeadCount++;
				
                // Check if all the heroes are dead
				if(heroDeadCount == combatInfo.heroes.characters.Length) //Changing to count for resurrection mojo trick
				{
					
					StartCoroutine(GameOver(WizardController.Team.Right));
				
					PauseTutorial();	
					GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Combat_Lose);
					blocker.SetActive(true);
					gestureRecognizer.IsGestureSystemEnabled = false;
				}
			}
			else if(wizard.team == WizardController.Team.Right && !wizard.IsTreasureChest)
			{
                
                enemyDeadCountForWaveCompletion++;

                // Resets the touch-and-hold tutorial step, which may have been aimed at the enemy
                // that just died.
                if (tutorial != null && tutorialManager != null)
                {
                    tutorialManager.ResetForTouchAndHold();
                }

                // Uses the same count as OnWizardDeath, so both handlers agree on when a wave is
                // cleared.
                int enemyCount = Array.FindAll(combatInfo.enemies[currentWaveID].characters, c => c.isDirect == false).Length;

                // Check if all the enemies are dead
                if (enemyDeadCountForWaveCompletion == enemyCount)
                {
                    // Check if final wave is finished
                    if (currentWaveID + 1 == combatInfo.enemies.Length)
                    {
                        // Example: with 3 waves, the win comes when currentWaveID is 2, because 2
                        // + 1 == 3.
                        StartCoroutine(GameOver(WizardController.Team.Left));

                        ResetTutorial(true);
                        PauseTutorial();		
                        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Win_Cheer);
                    }
                    else
                    {
                        helpScreenUI.DisableTouches(); // Disable help screen until next wave is ready
                        // Hero turn timers are paused so no hero becomes ready while the next wave
                        // is moving in. WaveTextFadeOut restarts them.
                        heroWizards.ForEach(h => { if (h != null) h.TurnTimer.Pause(); });
                        // Invoke finds the method by its name as a string, so renaming
                        // StartNextWave would silently stop waves from advancing.
                        Invoke("StartNextWave", 0.1f);

                        ResetTutorial(true);

                        // The attack counter and the copied gesture targets are cleared only in
                        // manual play that is not turn-based. This also requires all four objects
                        // to exist.
                        if (gameUI != null && gameUI.attackCounter != null && gestureTargets != null && gestureTargets.copyOfWizards != null && !IsAutoPlayEnabled && !turnbasedSystem)
                        {
                            gameUI.attackCounter.changeCounterValue(0, true, false, false, false, false, false);
                            gestureTargets.copyOfWizards.Clear();
                        }

                    }

                    // Subscribers receive the 1-based number of the wave that just ended. For
                    // example, the first wave reports 1.
                    if (OnWaveCompleted != null)
                    {
                        OnWaveCompleted(currentWaveID + 1);
                    }

                    // Input stays locked here on both the win path and the next-wave path.
                    // WaveTextFadeOut unlocks it for a new wave.
                    blocker.SetActive(true);
                    gestureRecognizer.IsGestureSystemEnabled = false;
                }
                else if (enemyDeadCountForChestDestruction < enemyCount)
                {
                    // A chest appears where the enemy stood, but only while some counted enemy is
                    // still alive. It needs at least one chest left in the wave, as
                    // CheckAndCreateChest checks.
                    CheckAndCreateChest(wizard.CurrentBasePosition);
                }
			}
			else if(wizard.team == WizardController.Team.Right && wizard.IsTreasureChest)
			{
				// A chest index of 0 is not recorded.
				if(wizard.ChestIndex != 0)
					chestIndexs.Add(wizard.ChestIndex);

				// Dead chests leave chestWizs so DestroyChestsOnGameOver skips them.
				if(chestWizs.Contains(wizard))
					chestWizs.Remove(wizard);
			}

			// Deregister for late update event 
			wizard.OnDeathFadeOut -= WizardOnDeathAnimationComplete;
		}


        /// <summary>
        /// Removes the chests that are still standing when the last enemy dies. Inactive and dead
        /// chests are skipped, and each removed chest plays the disappear effect at its position.
        /// </summary>
        private void DestroyChestsOnGameOver()
        {
            foreach (var wiz in chestWizs)
            {
                if (wiz != null)
                {
                    if (wiz.gameObject.activeSelf == false)
                        continue;

                    if (wiz.IsDead == false)
                    {
                        var effect = Instantiate(chestDissepearEffectPrefab);
                        effect.GetComponent<ParticleEffect>().StartPos = wiz.transform.position;
                        effect.GetComponent<ParticleEffect>().StartEffect();

                        Destroy(wiz.gameObject);
                    }
                }


            }

            // Drops entries that already compare equal to null under Unity's object comparison.
            chestWizs.RemoveAll(wiz => wiz == null);
        }

		/// <summary>
		/// Spawns the wave's next unused chest as an enemy wizard at pos. It uses the same death,
		/// miss and selection wiring as other enemies, so chests also flow through the death
		/// handlers above.
		/// </summary>
		public void CheckAndCreateChest(Vector3 pos)
		{

            // In replay mode, chests that cannot repeat are removed from the wave data itself. The
            // filter therefore stays in effect for the rest of the battle.
            if(GameManager.Instance.isReplayMode == true)
            {
                combatInfo.enemies[currentWaveID].chests = Array.FindAll(combatInfo.enemies[currentWaveID].chests, c => c.isRepetable == true);
            }
			// An empty chest list means nothing spawns, and no effect or sound is played.
			if(combatInfo.enemies[currentWaveID].chests.Length > 0)
			{
				var effect = Instantiate(chestEffectPrefab);
				effect.GetComponent<ParticleEffect>().StartPos = pos;
				effect.GetComponent<ParticleEffect>().StartEffect();
				ATSoundManager.Instance.PlaySound(PlaySoundManager.Instance.audioSource, chestappearEffect, false);
				WizardController wizard;
				
				// Chests are used in array order; the first remaining entry is always taken.
				CombatCharacterInfo chest = combatInfo.enemies[currentWaveID].chests[0];
				
				CharacterInfo chestWizardInfo = GetCharacterInfo(chest.id, chest, combatInfo.enemies[currentWaveID].team);
								
				wizard = chestWizardInfo.GetPrefab().GetComponent<WizardController>();
				wizard.id = chestWizardInfo.id;
				wizard.level = chestWizardInfo.level;
				wizard.rank = chestWizardInfo.rank;
				wizard.characterType = chestWizardInfo.characterType;
				wizard.health = chestWizardInfo.Health;
                wizard.synergies = chestWizardInfo.synerGies;
                wizard.initialHealth = chestWizardInfo.Health;
				wizard.characterDamage = chestWizardInfo.Damage;
				wizard.uniqueId = chest.uniqueId;
								
				// IsTreasureChest keeps this wizard out of the death counts in both death
				// handlers.
				wizard.IsTreasureChest = chestWizardInfo.IsTreasureChest();
				wizard.ChestIndex = chest.enemyIndex;
								
				wizard.transform.SetParent(transform);   
				wizard.team = combatInfo.enemies[currentWaveID].team;
				
				// Same four subscriptions as other enemies. The death handlers remove their own
				// subscriptions after they run.
				wizard.OnDeathFadeOut += WizardOnDeathAnimationComplete;
				wizard.OnLateDeathUpdate += OnWizardDeath; // Callback is called in late update
				wizard.OnDeath += OnWizardDeath; // Callback is called in death update
				wizard.OnAttackMiss += WizardOnAttackMiss;
				
				// Register for select call back
				var selectable = wizard.GetComponent<SelectionTrigger>();
				selectable.OnSelected += gameUI.OnCharacterSelected;
				
				wizard.CurrentBasePosition = pos;
				
				wizard.transform.position = pos;

				wizard.gameObject.SetActive(true);
				// The x scale is negated to mirror the chest, and the bar fills below start from
				// the right to match the enemy side.
				wizard.transform.localScale = new Vector3((wizard.transform.localScale.x * -1), wizard.transform.localScale.y, wizard.transform.localScale.z);
				wizard.nextBasePosition = pos;

				wizard.gui.wizardBarsUI.SetPosition(wizard, 1.5f);
				wizard.gui.wizardBarsUI.TimerMaskTransform1.fillOrigin = (int) Image.Origin360.Right;
				wizard.gui.wizardBarsUI.HealthMaskTransform.fillOrigin = (int) Image.Origin360.Right;

				wizard.gui.wizardBarsUI.gameObject.SetActive(true);

				// Only living, non-null heroes are compared, so the bars line up with a visible
				// hero.
				var leftwizards = WizardController.FindAll(WizardController.Team.Left);
				leftwizards = Array.FindAll(leftwizards, obj => obj != null && !obj.IsDead);
				if (leftwizards != null && leftwizards.Length>0)
				{
					for (int i = 0; i < leftwizards.Length; i++)
					{
						float chestDelta;
						if(leftwizards[i].transform.position.y > wizard.transform.position.y)
						{
							chestDelta = leftwizards[i].transform.position.y - wizard.transform.position.y;
						}
						else
						{
							chestDelta = wizard.transform.position.y - leftwizards[i].transform.position.y;
						}
						
						// Example: a hero at y 1.2 and a chest at y 1.5 give a delta of 0.3. That
						// is within 0.5, so the chest's bar takes that hero's bar height. Only the
						// first matching hero is used.
						if(chestDelta <= 0.5f)
						{
							wizard.gui.wizardBarsUI.gameObject.transform.position = new Vector3(wizard.gui.wizardBarsUI.gameObject.transform.position.x, leftwizards[i].gui.wizardBarsUI.gameObject.transform.position.y, wizard.gui.wizardBarsUI.gameObject.transform.position.z);
							break;
						}
					}
				}


                {



                    List<WizardController> wc = new List<WizardController>();
                    wc.Add(wizard);
                    // The grass patch is created hidden because showInstant defaults to false.
                    AddGrassPatchToWizards(wc);


                    // A modifier of 0 means no change. Otherwise it multiplies the base value, for
                    // example 200 health × 1.5 = 300, and current health is reset to the new
                    // maximum.
                    if (chest.enemyHealthModifier != 0)
                    {
                        wizard.initialHealth *= chest.enemyHealthModifier;
                        wizard.health = wizard.initialHealth;
                    }

                    if (chest.enemyDamageModifier != 0)
                    {
                        wizard.characterDamage *= chest.enemyDamageModifier;
                    }

                    // Stats are modified before InitAtStart, so the initialised wizard starts from
                    // the final values.
                    wizard.InitAtStart();
                    wizard.SetUIActive(true, false);


                    // remove from the wave that this wizard has spawned
                    var newArray = combatInfo.enemies[currentWaveID].chests.ToList();
                    // Removing the used entry lets the next enemy death spawn the following chest.
                    // The number of chests per wave is limited to the length of this array.
                    newArray.Remove(combatInfo.enemies[currentWaveID].chests[0]);
                    combatInfo.enemies[currentWaveID].chests = newArray.ToArray();

                    // Tracked so DestroyChestsOnGameOver can remove the chest when the wave ends.
                    chestWizs.Add(wizard);
                }
			
		}
    }
		
		/// <summary>
		/// Freezes game time at 0 and pauses all sound.
		/// </summary>
		public void ShowNetworkError()  
		{
			Time.timeScale = 0f;
            ATSoundManager.Instance.PauseAllSound();
			
			// Every right-team wizard gets its CombatAI component enabled. Time is frozen, so
			// anything driven by scaled time stays still until timeScale changes.
			var enemies = Array.FindAll(WizardController.FindAll(WizardController.Team.Both), w => w.team == WizardController.Team.Right);
			Array.ForEach(enemies, w => w.GetComponent<CombatAI>().enabled = true);
		}
		
		/// <summary>
		/// Ends the battle: hides the combat UI and the winners' bars and pauses the sound, then the
		/// living winners play their win reaction, the average hero health (read by the stars) and the
		/// battle analytics are recorded, and after 2 s the winner is reported once through OnGameOver.
		/// Team Left means the player won and Right means the player lost.
		/// </summary>
		IEnumerator GameOver(WizardController.Team team)
		{
			gameUI.ShowWaveUI(currentWaveID + 1);
			if (tricksManager != null)
			{
				tricksManager.DisableGameplayUi();
			}
			// Only winners that are still alive have their bars hidden.
			WizardController[] teamWizards = Array.FindAll(WizardController.FindAll(team), obj => obj != null && !obj.IsDead);
			for (int i = 0; i < teamWizards.Length; i++)
			{
				teamWizards[i].gui.wizardBarsUI.gameObject.SetActive(false);
			}
			DisableHighlightedObject();
			if (autoPlayAnimator != null)
			{
				autoPlayAnimator.SetTrigger("Stop");
			}
			ATSoundManager.Instance.PauseAllSound();
			// This wait uses scaled time, so the coroutine stalls if timeScale is 0.
			yield return new WaitForSeconds(0.5f);

			allWizards = WizardController.FindAll(WizardController.Team.Both);
			Array.ForEach(allWizards, wiz =>
			{
				if (wiz.team == team && !wiz.IsDead)
				{
					wiz.StopTurnTimer();
					wiz.React("Win", true, true);
				}
			});
			if (team == WizardController.Team.Left)
			{
				float totalHealth = 0f;
				heroWizards.ForEach(wizard => totalHealth += wizard.HealthPercentage);
				// Stored as a fraction. Example: heroes at 80 and 60 percent give 140 / 2 / 100 =
				// 0.7.
				averageHealthPercentage = totalHealth / heroWizards.Count / 100f;
			}
			if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
			{
				float battleDuration = StopWatchManager.Instance.StopAndGetTime("BattleTime");
				// The node is the battle code, or the boxed integer -1 when there is no code.
				object currentNode = string.IsNullOrEmpty(RewardsHandler.Instance.battleCode) ? (object)(-1) : RewardsHandler.Instance.battleCode;
				Dictionary<string, object> battleData = new Dictionary<string, object>();
				battleData.Add("battleMode", GameManager.Instance.CombatType.ToString());
				battleData.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
				battleData.Add("currentNode", currentNode);
				battleData.Add("battleDuration", battleDuration);
				battleData.Add("battleStatus", team == WizardController.Team.Left ? "Win" : "Lost");
				battleData.Add("playerLevel", Utility.GetCharacterLevel("o615", true));
				if (SessionDb.DB != null)
				{
					battleData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
					battleData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				}
				AnalyticsManager.FireAnalyticsEvent("GamePlay_Battle_Time_Spent", battleData);
				Dictionary<string, object> battleSpecificData = new Dictionary<string, object>();
				battleSpecificData.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
				battleSpecificData.Add("currentNode", currentNode);
				string eventName;
				string customEvent = string.Empty;
				if (team == WizardController.Team.Left)
				{
					eventName = "Story_Battle_Victory";
					// Surviving heroes are the lineup size minus the count of finished fade-outs.
					battleSpecificData.Add("numberOfHeros", combatInfo.heroes.characters.Length - heroDeadCount);
					battleSpecificData.Add("heroAvgHealth", averageHealthPercentage);
					int currentEpisodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
					// Example: with 3 levels finished in the episode at index currentEpisodeIndex
					// - 1, the stage just cleared counts as 4.
					int completedStageIndex = SessionDb.DB.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
					// Clearing stage 4 or stage 8 of the first episode also sends a tutorial milestone event.
					if (currentEpisodeIndex == 1 && completedStageIndex == 4)
					{
						customEvent = "Tutorial_mid";
					}
					else if (currentEpisodeIndex == 1 && completedStageIndex == 8)
					{
						customEvent = "Tutorial_finished";
					}
				}
				else
				{
					eventName = "Story_Battle_Defeat";
					battleSpecificData.Add("failedWave", currentWaveID);
					// This subtracts from the wave's full character list, including isDirect
					// entries, unlike the wave-clear checks.
					battleSpecificData.Add("numberOfEnemies", combatInfo.enemies[currentWaveID].characters.Length - enemyDeadCountForWaveCompletion);
					float totalHealthofEnemies = 0f;
					enemyWizards[currentWaveID].Value.ForEach(wizard => totalHealthofEnemies += wizard.HealthPercentage);
					// Average enemy health of the failed wave, as a fraction like the hero value.
					battleSpecificData.Add("enemiesAvgHealth", totalHealthofEnemies / enemyWizards[currentWaveID].Value.Count / 100f);
				}
				bool isReplay = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
				// UniqueUser is 1 while the stored star count for this battle is below 0.
				battleSpecificData.Add("UniqueUser", (Utility.GetStoryModeBattleStar(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode) < 0) ? 1 : 0);
				battleSpecificData.Add("isReplayMode", isReplay ? 1 : 0);
				battleSpecificData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
				battleSpecificData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				AnalyticsManager.FireAnalyticsEvent(eventName, battleSpecificData);
				if (customEvent.Length > 0)
				{
					AnalyticsManager.FireAnalyticsEvent(customEvent, battleSpecificData);
				}
			}
			// The hint popup is destroyed before the final 2 s wait.
			Destroy(hintPopUp.gameObject);
			yield return new WaitForSeconds(2f);

			// The winner is recorded every time, but the end is reported at most once.
			winningTeam = team;
			if (OnGameOver != null && !isGameOver)
			{
				isGameOver = true;
				OnGameOver(team);
			}
		}
	
	/// <summary>
	/// Begins the move to the next wave. This is called by name through Invoke after a wave is
	/// cleared.
	/// </summary>
	void StartNextWave()
	{
		allWizards = WizardController.FindAll(WizardController.Team.Both);
        if (OnWizardStartMoving != null)
            OnWizardStartMoving();

		// Every component that implements IAttack, except Shield, has its current attack ended, so
		// no attack carries over into the new wave.
		Array.ForEach(FindObjectsOfType<MonoBehaviour>(), att =>
        {
            var attack = att as IAttack;
            if (attack != null && !(att is Shield))
            {
                attack.EndAttack();
            }
        });

        // Parallax mode walks all wizards and the camera 8 units right. The wave counter advances
        // when the camera starts moving, and the new enemies walk to their bases when it stops.
        if (isParallax)
		{
			Array.ForEach(allWizards, wizard =>
			{
				wizard.nextBasePosition = new Vector2(wizard.transform.position.x + 8, wizard.transform.position.y);
				wizard.MoveToNextBase(WizardController.IdleState.State.Walk);
			});
			
			Camera.main.GetComponent<TestParallax>().OnMoveStarted += LoadEnemiesForNextWave;
			Camera.main.GetComponent<TestParallax>().OnMoveEnd += () =>
			{
				CallMoveToBase(enemyWizards.Find(data => data.Key == currentWaveID).Value);
                 if (OnWizardEndsMoving != null)
                     OnWizardEndsMoving();
			};
			
			Camera.main.GetComponent<TestParallax>().MoveToBase(new Vector2(Camera.main.transform.position.x + 8, Camera.main.transform.position.y));
		}
		else
		{
            if (tricksManager != null)
            {
                tricksManager.DisableGameplayUi();
            }

			// Disable highlight when enemy is about to jump
			DisableHighlightedObject();
			// The wave id must advance first, because the lookups that follow use currentWaveID to
			// find the new wave's enemies.
			LoadEnemiesForNextWave();
			// Places the new enemies and rearranges the surviving heroes. It also triggers
			// NewWaveCreated directly for wave 0.
			CallJumpToBase(enemyWizards.Find(data => data.Key == currentWaveID).Value);
            // Heroes that are taunting keep taunting across the wave change.
            checkAndAddTauntAttackersToNewEnemies(enemyWizards.Find(data => data.Key == currentWaveID).Value);
			NextWaveWizardSpeed();
			// Reset so JumpCompleted can schedule NewWaveCreated once for this wave.
			isJumpCompleted = false;
		}
    }

    /// <summary>
    /// Collects the living heroes that hold a taunt turn. If there are any, each new enemy gets a
    /// TauntAttack whose attackers are those heroes. It fires on self with no cooldown and no
    /// radius, and starts active.
    /// </summary>
    private void checkAndAddTauntAttackersToNewEnemies(List<WizardController> currentWaveEnemies)
    {
        WizardController[] playerWizards = heroWizards.ToArray();
        playerWizards = Array.FindAll(playerWizards, obj => obj != null && obj.IsDead == false);

        List<WizardController> tauntingWizards = new List<WizardController>();
        
        // find all wizards that are taunting
        for (int i=0; i < playerWizards.Length; i++)
        {
            // A hero is added once for each taunt turn it holds.
            for (int j = 0; j < playerWizards[i].turns.Count; j++)
            {
                TurnObject turn = playerWizards[i].turns[j];
                if (turn.damageType == AttackDamage.DamageType.Taunt)
                {
                    tauntingWizards.Add(playerWizards[i]);
                }
            }
        }

        if (tauntingWizards != null && tauntingWizards.Count > 0)
        {

            // Every enemy in the list is given the component. Nothing is added when no hero is
            // taunting.
            for (int i = 0; i < currentWaveEnemies.Count; i++)
            {
                // add tauntattack to the new enemy
                      currentWaveEnemies[i].gameObject.AddComponent<TauntAttack>();
                    TauntAttack ta = currentWaveEnemies[i].GetComponent<TauntAttack>();

                    ta.AttackId = "GenericShield";
                    ta.CooldownTime = 0;
                    ta.tauntEffect = null;
                    ta.AttackTrigger = string.Empty;
                    ta.attackRadius = 0;
                    ta.triggerType = AttackTrigger.TriggerType.Self;
                    ta.TauntAttackers = tauntingWizards.ToArray();
                    ta.attackActive = true;
            }
        }

    }
    
	/// <summary>
	/// Gives each wizard a grass patch at its current base position. The wizard and the
	/// CharacterBase are linked both ways. The patch stays hidden unless showInstant is true.
	/// </summary>
	public void AddGrassPatchToWizards(List<WizardController> wizards, bool showInstant = false)
	{
		foreach(var wizard in wizards)
		{
			var grass = Instantiate(grassPatchPrefab);
			grass.transform.position = wizard.CurrentBasePosition;
			grass.SetActive(showInstant);
			var charBase = grass.GetComponent<CharacterBase>();
			charBase.Wizard = wizard;
			wizard.characterBase = charBase;
		}
	}
	
	/// <summary>
	/// Plays the intro voice line of one wizard chosen at random. Random.Range with ints excludes
	/// the upper bound, so rand is a valid index whenever the list is non-empty.
	/// </summary>
	public void PlayVO() 
	{
		int rand = UnityEngine.Random.Range(0,wizardsWithIntroVOs.Count);
		if(wizardsWithIntroVOs.Count > 0)
		    wizardsWithIntroVOs[rand].soundEffect.PlaySound(SoundEffect.SoundType.Intro);
    }
	
	/// <summary>
	/// Finishes the new-wave transition: shows the characters, resets turn timing and re-enables
	/// input. For wave 0 it only does the common steps after the wave block.
	/// </summary>
	public void WaveTextFadeOut()
	{
        if (OnWizardEndsMoving != null)
            OnWizardEndsMoving();

        isWaveAnimationShowing = false;
		ShowHideCharacters(true);
		
		// Only later waves need new grass, intro voices and staggered ready times for the enemies
		// that just arrived.
		if(currentWaveID > 0)
		{
			var data = enemyWizards.Find(data2 => data2.Key == currentWaveID);
			AddGrassPatchToWizards(data.Value, false);
			wizardsWithIntroVOs.Clear();
			wizardsWithIntroVOs.AddRange(enemyWizards.Find(data2 => data2.Key == currentWaveID).Value.FindAll(w => GameManager.Instance.CharacterCodeWithVOs.Contains(w.id)));
			PlayVO();
			var wizards = enemyWizards.Find(data2 => data2.Key == currentWaveID).Value;
			var delayBettweenInitialWizards =  GameDb.DB.masterValues.delayBetweenInitialHeroesCooldown;
			for(var i=0; i < wizards.Count; i++)
			{
				// Enemies ready one after another. Example with a delay of 2: the enemies start at
				// 2, 4 and 6 seconds.
				wizards[i].initialReadyTime = 1f + delayBettweenInitialWizards/2 + (i*delayBettweenInitialWizards);
				wizards[i].InitAtStart();
				wizards[i].StopTurnTimer();
			}
			
			float prevInitialReadyTime = 0.0f;
			// Heroes already ready to attack get a ready time of 1 s. Heroes not ready whose time
			// is exactly 1 are spread out by index, for example index 2 with a delay of 2 gives 5.
			for(var i=0; i < heroWizards.Count; i++)
			{
                if (heroWizards[i] != null)
                {
                    if (heroWizards[i].AttackReady)
                    {
                        if (heroWizards[i].initialReadyTime.Equals(1f) == false)
                        {
                            prevInitialReadyTime = heroWizards[i].initialReadyTime;
                            heroWizards[i].initialReadyTime = 1f;
                        }
                    }
                    else
                    {
                        if(heroWizards[i].initialReadyTime.Equals(1f))
                        {
                            if (i == 0)
                            {
                                if(prevInitialReadyTime.Equals(0.0f))
                                    heroWizards[i].initialReadyTime = 1f + delayBettweenInitialWizards;
                                else
                                    heroWizards[i].initialReadyTime = 1f + prevInitialReadyTime * delayBettweenInitialWizards;
                            }
                            else
                                heroWizards[i].initialReadyTime = 1f + i * delayBettweenInitialWizards;
                        }
                    }
                }
            }
			
			heroWizards.ForEach(w => 
				{
                    if (w != null)
                    {
                        if (w.selectionTrigger.selected)
                        {
                            w.selectionTrigger.selected = false;
                        }
                        // Each hero is deselected and reset for the wave, and its timer is stopped
                        // before all timers are restarted below.
                        w.ResetForWave();
                        w.StopTurnTimer();
                    }
				}
			);

			gameUI.OnCharacterDeSelected();
			
			// de - select the wizard which was asked to die from tutorial
			// this is used when admin triggers end battle, wich will kill the wizard but will not trigger de-selection
            TurnHadler.selectedWizard = null;
			
			TurnHadler.attackReadyWizards.Clear();
			TurnHadler.IsPaused = false;

			firstTime = true;
			
			SetWizardBarPosition();

            // Heroes destroyed since the last wave are skipped, as in the loops above; only
            // CallJumpToBase removes them from heroWizards, and the parallax path does not call it.
            heroWizards.ForEach(h => { if (h != null) h.TurnTimer.StartTimer(h.initialReadyTime); });
			// Enemy timers start from the staggered times set above.
			wizards.ForEach(w => 
				{
				         w.TurnTimer.StartTimer(w.initialReadyTime);
				}
			);
		}
       
		// Paired with DisableTouches on the next-wave path in WizardOnDeathAnimationComplete.
		helpScreenUI.EnableTouches(); // enable help screen touches if they were disabled
		StopWatchManager.Instance.CreateStopWatch("WaveTime");

        isBattleStarted = true;

        gameUI.UpdateWizardAbilitiesIcons();
      
        // The door animation is finished only for waves after the first.
        if(currentWaveID > 0)
            GameObject.FindObjectOfType<BGZoomIn>().DoorAnimationFinished(Scenes.Combat);

		// Lifts the input lock that the death handlers set when the previous wave was cleared.
		blocker.SetActive(false);
		gestureRecognizer.IsGestureSystemEnabled = true;

        ArenaGameUI.GetComponent<Animator>().enabled = false;

    }
	
	/// <summary>
	/// Moves to the next wave and resets both death counters, because they count deaths within one
	/// wave only.
	/// </summary>
	public void LoadEnemiesForNextWave()
	{
		currentWaveID++;
		enemyDeadCountForWaveCompletion = 0;
        enemyDeadCountForChestDestruction = 0;
	}
	
	/// <summary>
	/// Reports the 0-based id of the new wave.
	/// </summary>
	public void NewWaveCreated()
	{	
        if (OnNewWaveCreated != null)
        {
            OnNewWaveCreated(currentWaveID);
       
        
        // Wave setup runs only when OnNewWaveCreated is set, 3 seconds after the count starts.
        Invoke("WaveTextFadeOut", 3);
        }

    }

    IEnumerator LoadCharactersCoroutine(WaveInfo data, CharacterInfo info, int i)
    {
        yield return null;
    }
    /// <summary>
    /// Finds the asset dictionary whose key matches the wizard's id, after one id is remapped. It
    /// then applies that dictionary through setDataToCharacter. If no key matches, the wizard is
    /// left unchanged.
    /// </summary>
    private void getDataFromCharacterDict(WizardController characterWizard, Dictionary<string, Dictionary<string, UnityEngine.Object>> characterDataDict)
    {
        string id = characterWizard.id;
        if (id.Equals("o1348"))
        {
            id = "o961";
        }

        Dictionary<string, UnityEngine.Object> charDict = new Dictionary<string, UnityEngine.Object>();
        // A linear scan that stops at the first matching key.
        foreach (var dic in characterDataDict)
        {
            if (dic.Key.Equals(id))
            {
                charDict = dic.Value;
                setDataToCharacter(characterWizard,charDict);
                break;
            }
        }
    }
    /// <summary>
    /// Loads the Spine skeleton, atlas textures and animator controller from the asset dictionary.
    /// Keys are built from the id: id + "_SkeletonData", id + "_Controller" and id for the texture.
    /// Some ids are first replaced by another lookup name.
    /// </summary>
    private void setDataToCharacter(WizardController characterWizard, Dictionary<string, UnityEngine.Object> characterDataDict)
    {
        if (characterWizard != null && characterDataDict != null)
        {
            var skeletonAnim = characterWizard.GetComponent<SkeletonAnimator>();

            string charWiz = characterWizard.id;
            /**
             * Special cases where we have loaded a characters data with a different de on mobile (spine ann :- o31234) but not on desktop (spine ann :- o136"
            */
            if (charWiz.Equals("o1348"))
            {
                charWiz = "o961";
            }
            else if (charWiz.Equals("o1160"))      //Cinammon
            {
                charWiz = "Cinnamon";
            }
            else if (charWiz.Equals("o1314"))      //Sulfer
            {
                charWiz = "o1160";
            }
            else if (charWiz.Equals("o1187"))
            {
                charWiz = "Fire Count";
            }
            else if (charWiz.Equals("o1206"))
            {
                charWiz = "Hunson Abadeer";
            }
            else if (charWiz.Equals("o1233"))
            {
                charWiz = "Rattleball Character0023";
            }
      
            // The skeleton uses the remapped name when that key exists, and falls back to the
            // wizard's own id otherwise.
            if (characterDataDict.ContainsKey(charWiz + "_SkeletonData"))
            {
                skeletonAnim.skeletonDataAsset = characterDataDict[charWiz + "_SkeletonData"] as SkeletonDataAsset;
            }
            else
            {
                // The dictionary indexer throws KeyNotFoundException if this key is also missing.
                skeletonAnim.skeletonDataAsset = characterDataDict[characterWizard.id + "_SkeletonData"] as SkeletonDataAsset;
            }

            // A new material is built on the Spine/Skeleton shader on every call, copying the
            // properties of the shared CharacterMaterial resource.
            var charMaterial = Resources.Load<Material>("Materials/CharacterMaterial");
            var material = new Material(Shader.Find("Spine/Skeleton"));
            material.CopyPropertiesFromMaterial(charMaterial);

            // This writes into the skeleton data's first atlas asset, so every user of that asset
            // sees the new materials.
            var atlAsset = skeletonAnim.skeletonDataAsset.atlasAssets[0];
            // These two ids use a two-page atlas. The second texture is stored under the id plus
            // "2".
            if (characterWizard.id.Equals("o1093") || characterWizard.id.Equals("o1230"))
            {
                var material2 = new Material(Shader.Find("Spine/Skeleton"));
                material2.CopyPropertiesFromMaterial(charMaterial);
                atlAsset.materials[0] = material;
                atlAsset.materials[0].mainTexture = (characterDataDict[characterWizard.id]) as Texture;
                atlAsset.materials[1] = material2;
                atlAsset.materials[1].mainTexture = (characterDataDict[characterWizard.id + "2"]) as Texture;
            }
            else
            {
                atlAsset.materials[0] = material;
                atlAsset.materials[0].mainTexture = (characterDataDict[charWiz]) as Texture;
            }

            Animator anim = characterWizard.GetComponent<Animator>();
            // There is no fallback for the controller; the key built from the remapped name must
            // exist.
            anim.runtimeAnimatorController = (characterDataDict[charWiz + "_Controller"]) as RuntimeAnimatorController;
           
            if (characterWizard.id.Equals("o1348"))
            {
                skeletonAnim.initialSkinName = "Crystal Guardian 2";
            }
        }
    }

	/// <summary>
	/// Reactivates each inactive wizard, then walks it to its next base.
	/// </summary>
	public void  CallMoveToBase  ( List <WizardController >  wizardList  )
	{
		foreach(var w in wizardList)
		{
			if(w.gameObject != null && w.gameObject.activeSelf == false)
			{
				w.gameObject.SetActive(true);
			}
			w.MoveToNextBase(WizardController.IdleState.State.Walk);
		}
	}	
	
	/// <summary>
	/// Places the new enemies on mirrored hero spawn points, then removes destroyed heroes and
	/// places the survivors again. heroSpawnPoints holds one list of points for each team size.
	/// </summary>
	public void  CallJumpToBase  ( List <WizardController >  wizardList  )
	{
        HideWizards(wizardList);
            int sizeOfWizardList = wizardList.Count - 1;

            // Example with 3 enemies: the list for size 3 is used. Enemy 0 takes point 2, enemy 1
            // point 1 and enemy 2 point 0, each with x negated and z set to -1.5.
            List<Vector2> heroSpawnPoint = heroSpawnPoints[wizardList.Count - 1];
            for (var i = 0; i < wizardList.Count; i++)
            {
                var wizard = wizardList[i];

                // Activate wizard if in-active
                if (wizard != null && wizard.gameObject.activeSelf == false)
                {
                    wizard.gameObject.SetActive(true);
                }

                wizard.JumpToNextBase();
                var heroPos = heroSpawnPoint[sizeOfWizardList];
                var enemyPosition = new Vector2(heroPos.x * -1, heroSpawnPoint[sizeOfWizardList].y);
                wizard.transform.position = new Vector3(enemyPosition.x, enemyPosition.y, -1.5f);
                wizard.CurrentBasePosition = new Vector2(enemyPosition.x, enemyPosition.y);
                sizeOfWizardList--;
            }
            WizardController[] heroList = heroWizards.ToArray();

            heroList = Array.FindAll(heroList, obj => obj != null);
            heroWizards = heroList.ToList<WizardController>();

            // Heroes are sorted by renderer height, shortest first. The counter then runs down, so
            // the shortest hero takes the last spawn point.
            heroWizards.Sort(delegate (WizardController a, WizardController b) { return a.GetComponent<Renderer>().bounds.size.y.CompareTo(b.GetComponent<Renderer>().bounds.size.y); });
            // This needs at least one surviving hero, because a count of 0 would index -1.
            List<Vector2> heroSpawnPoint1 = heroSpawnPoints[heroWizards.Count - 1];
            int heroCounter = heroWizards.Count - 1;
            heroWizards.ForEach(hero =>
            {
                var heroPos = heroSpawnPoint1[heroCounter];
                var enemyPosition = new Vector2(heroPos.x, heroSpawnPoint1[heroCounter].y);
                hero.transform.position = new Vector3(enemyPosition.x, enemyPosition.y, -1.5f);
                hero.CurrentBasePosition = new Vector2(enemyPosition.x, enemyPosition.y);
                heroCounter--;
            });
            // Wave 0 has no jump to wait for, so the wave start is triggered right away. Later
            // waves wait for JumpCompleted.
            if (currentWaveID == 0)
                NewWaveCreated();
    

    }

    /// <summary>
    /// Runs after a wave's jump. The isJumpCompleted flag makes repeated calls within one wave
    /// schedule NewWaveCreated only once, 0.25 s later.
    /// </summary>
    public void JumpCompleted()
	{
		if(currentWaveID > 0 && isJumpCompleted == false)
		{
            
			Invoke("NewWaveCreated", 0.25f);
			isJumpCompleted = true;
		}
	}
	
	/// <summary>
	/// Shows or hides the heroes together with the enemies of the current wave.
	/// </summary>
	public void  ShowHideCharacters  ( bool   show   )
	{
        var wizardList = enemyWizards.Find(data => data.Key == currentWaveID).Value;
		HideWizards(heroWizards, show);
		HideWizards(wizardList, show);
	}
	
	public bool  IsChestTutorialAvailable  (  )             //used for all different types of chests
	{
        return false;
	}
	
	public bool  isMojoTutorialAvailable  ()        //used for all mojo items
	{
		// Only while the mojo tutorial is the one showing: nothing in this version shows it or marks it learned, and
		// the turn-based gesture check it raises drops the targets of every gesture of the hero's turn.
		if (currentTutorialType != TutorialSession.TutorialType.Mojo)
			return false;
		//tutorial available after completing arena 2
		if(TutorialController.Instance.sessionInfo.CanLearnGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Mojo)) //MAIN CONDITION TO SHOW TUTORIAL
		{
			int episode = SessionDb.DB.GetCurrentEpisodeIndex();                                                                               //CODE FOR CODE ARENA LOGIC
			int lastWonLevel = SessionDb.DB.GetFinishedLevelsInEpisode(episode-1)+1;	
			
			// Example: one finished level gives 1 + 1 = 2, which passes this check. No finished
			// levels give 1, which fails it.
			if(lastWonLevel >= 2)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}
	
	public bool  isMojoDropTutorialAvailable  ()        
	{
       return false;
	}
	
	/// <summary>
	/// Reports true only when all four conditions hold. The auto-gesture tutorial can be learned,
	/// the left team's auto-gesture target is on, at least one gesture target exists, and the
	/// gesture tutorial is not running.
	/// </summary>
	public bool  isAutoGesturedAttackTutorialAvailable  ()
	{
		if(TutorialController.Instance.sessionInfo.CanLearnGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.AutoGesturedAttack) && //MAIN CONDITION TO SHOW TUTORIAL
			gestureTargets.IsAutoGestureTargetEnabled(WizardController.Team.Left) &&
			gestureTargets.Targets().Count > 0 &&
            isGestureTutorial == false
		)
		{
			return true;
        }
		else
		{
			return false;
		}		
	}

}
