/*
 * Part of ArenaManager that handles the combat rules around the main battle loop and the analytics
 * and tutorial work tied to them. It picks forced targets when taunts are active, applies
 * synergies that two or more characters share, and lets the player block an enemy attack with one
 * tap, with a cooldown. It counts gestures, abilities and tricks and fires analytics events. It
 * cycles the animation speed-up, fast-forwards turn timers and runs the cooldown tutorial hints.
 * State is shared through ArenaManager fields. Update adds enemy mojo every frame, BlockReady must
 * arm isTapToBlockEnabled before TapToBlock acts, and StartDamage fills guids, which EndDamage
 * later reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
    public partial class ArenaManager : MonoBehaviour
    {
        /// <summary>
        /// Returns the wizards that the given wizard may target. If the wizard's own active taunt
        /// uses a Self trigger, the result is one random living taunter, and every remaining
        /// taunter loses its turns. Otherwise the method collects wizards on the other team that
        /// carry an active non-Self taunt. It prefers one of those that is also in opponents and
        /// falls back to any of them. When no taunter is found, opponents comes back unchanged.
        /// </summary>
        public static WizardController[] GetTauntWizards(WizardController[] opponents, WizardController wizard)
        {
            WizardController.Team team = wizard.team;
            WizardController[] tauntWizards = null;

            // Check for self taunt attack

            TauntAttack[] tauntAttacks = wizard.GetComponents<TauntAttack>();

            // Only the first TauntAttack with attackActive set is checked, so an active Self taunt
            // placed after an active non-Self one leads into the else branch.
            TauntAttack ta = Array.Find(tauntAttacks, t => t.attackActive);

            if (ta != null && ta.triggerType == AttackTrigger.TriggerType.Self)
            {
                // The filtered array is written back to the attack, so null or dead taunters are
                // dropped from its stored list for good. When none remain, tauntWizards stays null
                // and opponents is returned below.
                ta.TauntAttackers = Array.FindAll(ta.TauntAttackers, a => a != null && !a.IsDead);
                if (ta.TauntAttackers.Length > 0)
                {
                    // The integer overload of Random.Range excludes the upper bound. With three
                    // taunters the index is 0, 1 or 2.
                    WizardController taunter = ta.TauntAttackers[Random.Range(0, ta.TauntAttackers.Length)];
                    for (int i = 0; i < ta.TauntAttackers.Length; i++)
                    {
                        // Every surviving taunter, including the chosen one, loses its whole
                        // current turns count, with Taunt as the damage type.
                        ta.TauntAttackers[i].RemoveTurn(ta.TauntAttackers[i].turns, ta.TauntAttackers[i], AttackDamage.DamageType.Taunt);
                    }
                    return new WizardController[] { taunter };
                }
            }
            else
            {
                // The team test on the next line is the only filter applied to this list; liveness
                // is not checked here.
                WizardController[] alives = WizardController.FindAll(WizardController.Team.Both);
                alives = Array.FindAll(alives, w => w.team != team);

                tauntWizards = Array.FindAll(alives, w =>
                {
                    TauntAttack[] wizardTauntAttacks = w.GetComponents<TauntAttack>();
                    // Uses IsActive rather than attackActive, and skips Self triggers so that a
                    // wizard's self-taunt does not draw its enemies' attacks.
                    ta = Array.Find(wizardTauntAttacks, t => t != null && t.IsActive && t.triggerType != AttackTrigger.TriggerType.Self);
                    if (ta != null)
                    {
                        return true;
                    }
                    return false;
                });
            }

            // Also reached when the Self branch found no living taunters.
            if (tauntWizards == null || tauntWizards.Length == 0)
            {
                return opponents;
            }

            // Example: opponents {A, B, C} and taunters {B, D} give {B}, so B is returned.
            WizardController[] matchingWizards = Array.FindAll(opponents, w => tauntWizards.Contains(w));
            if (matchingWizards.Length > 0)
            {
                return new WizardController[] { matchingWizards[Random.Range(0, matchingWizards.Length)] };
            }

            // The fallback can return a taunter that is not in opponents.
            return new WizardController[] { tauntWizards[Random.Range(0, tauntWizards.Length)] };
        }


        /// <summary>
        /// Applies a synergy to the wizards in this list that share it. Character data is looked up
        /// by each wizard's id and duplicated. All synergy codes are flattened and grouped, and
        /// only codes that occur more than once are kept. Each kept code is then applied to every
        /// wizard whose own synergies list contains it. Example: A has {fire, ice} and B has
        /// {fire}, so fire is applied to both, while ice, which occurs once, is not.
        /// </summary>
        private void AddSynergies(List<WizardController> wizards)
        {
            List<CharacterInfo> info = new List<CharacterInfo>();

            wizards.ForEach((obj) =>
            {
                info.Add((CharacterInfo)GameDb.DB.GetCharacterById(obj.id).Duplicate());
            });
            if (info != null && info.Count > 0)
            {
                // Each character's synerGies list from the database is flattened into one list, so
                // a code listed twice by the same character also counts twice.
                var selectManyResult = (from parent in info
                                        from child in parent.synerGies
                                        select child).ToList();

                // Groups the codes by their own value and keeps each code that occurs at least
                // twice.
                var groupedResults = (from dup in selectManyResult
                                      group dup by dup into grouped
                                      where grouped.Count() > 1
                                      select grouped.Key).ToList();

                if (groupedResults != null && groupedResults.Count > 0)
                {
                    for (int i = 0; i < groupedResults.Count; i++)
                    {
                        var synergyCode = groupedResults[i];

                        if (!string.IsNullOrEmpty(synergyCode))
                        {
                            // The match uses the controller's synergies field, not the database
                            // lists that were counted above.
                            var foundWizards = wizards.FindAll(h => h.synergies.Contains(synergyCode));
                            foundWizards.ForEach((obj) =>
                            {
                                // A fresh duplicate is made for each wizard, so no two wizards
                                // share one SynergyInfo instance.
                                obj.ApplySynergy((SynergyInfo)GameDb.DB.GetSynergyById(synergyCode).Duplicate());
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shuffles in place by swapping from the end: each pass picks an index in [0, count) and
        /// swaps it with the last unshuffled slot. Example with three items: the first pass swaps a
        /// random index 0 to 2 into slot 2, and the second swaps index 0 or 1 into slot 1. Lists of
        /// zero or one item are left as they are.
        /// </summary>
        public void Shuffle<T>(List<T> list)
        {
            int count = list.Count;
            System.Random rng = new System.Random();
            while (count > 1)
            {
                // Next(0, count) already returns a value from 0 to count - 1, so the modulo leaves
                // it unchanged.
                int index = rng.Next(0, count) % count;
                count--;
                T temp = list[index];
                list[index] = list[count];
                list[count] = temp;
            }
        }

        #region Tutorial
        /// <summary>
        /// Waits until totalTime reaches TUTORIAL_RESET_TIME, then shows a hint for the selected
        /// wizard's basic attack. ResetTutorial sets totalTime back to zero, so any input that
        /// resets it during the wait restarts the count. The hint is skipped under auto-play, while
        /// a gesture tutorial is running, or when the current wave has no non-null enemy.
        /// </summary>
        private System.Collections.IEnumerator HelpTimerCoroutine()
        {
            while (totalTime < TUTORIAL_RESET_TIME)
            {
                totalTime += Time.deltaTime;
                yield return null;
            }

            if (isAutoPlayEnabled == false && totalTime >= TUTORIAL_RESET_TIME && !isGestureTutorial)
            {
                // Do not show hints if there is nothing to attack.
                if (Array.FindAll(enemyWizards[currentWaveID].Value.ToArray(), e => e != null).Length > 0)
                {
                    // Reads TurnHadler.selectedWizard, so a wizard must already be selected when
                    // the timer runs out.
                    IAttack basicAttack = TurnHadler.selectedWizard.GetBasicAttack();
                    AttackInfo basicInfo = Array.Find(TurnHadler.selectedWizard.abilitesInfo, a => a.id == basicAttack.AttackCode);
                    // Any nonzero isNonGestureAbility value counts as a non-gesture ability.
                    bool isNonGesture = basicInfo.isNonGestureAbility != 0 ? true : false;
                    GestureRecognizer.GestureType gestureType = GestureRecognizer.GestureType.None;
                    AttackTrigger.TriggerType ttype = AttackTrigger.TriggerType.None;
                    // Only gestureType is used from this call; ShowHelp takes its trigger type
                    // from basicAttack instead of ttype.
                    basicInfo.GetGestureTypeBasedOnInfo(out ttype, out gestureType);
                    if (isNonGesture)
                    {
                        // Non-gesture basic attacks show the ActiveAbilites hint type, and gesture
                        // attacks show the Characters type.
                        ShowHelp(gestureType, basicAttack.TriggerType, TutorialSession.TutorialType.ActiveAbilites, true);
                    }
                    else
                    {
                        ShowHelp(gestureType, basicAttack.TriggerType, TutorialSession.TutorialType.Characters, true);
                    }
                }
            }
        }
        #endregion
        #region Update has reset tutorial and analytics
        /// <summary>
        /// Resets any current active tutorial and resets the help timer.
        /// </summary>
        public void ResetTutorial(bool force = false)
        {
            // Does nothing during game over or pause, so totalTime keeps its value.
            if (isGameOver || isPaused)
                return;

            // If tutorial allows, do not hide it unless @force is true.
            if (isGestureTutorial && force == false)
            {
                // A gesture tutorial stays on screen until a caller passes force as true.
                return;
            }

            if (isGestureTutorial)
            {
                isGestureTutorial = false;
            }
            // Remove every ring from active character

            if (OnActivateRing != null)
                OnActivateRing(currentTutorialGesture);

            // Restarts the countdown that HelpTimerCoroutine checks before it shows a hint.
            totalTime = 0f;
            RemoveHelp();
        }

        /// <summary>
        /// Pause current running tutorial.
        /// </summary>
        public void PauseTutorial()
        {
            // Only hides the help; totalTime is left as it is, unlike in ResetTutorial.
            RemoveHelp();
        }

        public void DisableSelectedHeroAnim(WizardController selectedHero)
        {
        }
        public void EnableSelectedHeroAnim(WizardController selectedHero)
        {
        }
        private bool CheckTutorial()
        {
            return false;
        }
        #endregion
        #region LogPVPAnalytics
        /// <summary>
        /// Fires the named analytics event, but only in live-event, asynchronous PVP and PVP
        /// combat. It gathers the player's level and XP, currency, dice count, summed hero and
        /// enemy power, and PVP standing into one parameter dictionary. The keys are all distinct,
        /// so Dictionary.Add never meets a duplicate.
        /// </summary>
        private void LogPVPAnalytics(string eventName)
        {
            if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat || GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP || GameManager.Instance.CombatType == CombatGamePlayType.PVPCombat)
            {
                LiveEventsInfo _currentLiveEvent = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
                int playerPower = 0, noOfRemainingEnemies = 0, opponentPower = 0;
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                int playerLevel = Utility.GetCharacterLevel("o615", true);
                // XP still needed is the next level's XP minus the current XP, clamped to 1 when
                // negative. Example: 500 needed and 520 held gives -20, which is sent as 1.
                int levelUpXp = Utility.GetCharacterLevelXp(playerLevel + 1) - Utility.GetCharacterXp("o615", true);
                if (levelUpXp < 0)
                    levelUpXp = 1;
                int totalDiceCount = SessionDb.DB.GetAllTreasureDice().Count();

                string episodeCode = UILocalStatus.GetCurrentEpisodeCode();

                // Empty hero slots are skipped, so they add no power.
                for (int i = 0; i < SessionDb.DB.SelectedHeroesCodes.Length; i++)
                {
                    if (!String.IsNullOrEmpty(SessionDb.DB.SelectedHeroesCodes[i]))
                        playerPower += SessionDb.DB.GetCharacterById(SessionDb.DB.SelectedHeroesCodes[i]).Power;
                }
                for (int i = 0; i < SessionDb.DB.enemies.Length; i++)
                {
                    opponentPower += SessionDb.DB.enemies[i].Power;
                }
                // Computed as the number of selected hero codes minus
                // enemyDeadCountForWaveCompletion. Example: 5 codes and 2 deaths give 3.
                noOfRemainingEnemies = SessionDb.DB.SelectedHeroesCodes.Length - enemyDeadCountForWaveCompletion;
                parameters.Add("currentPlayerLevel", playerLevel.ToString());
                if (!string.IsNullOrEmpty(episodeCode))
                    parameters.Add("episodeCode", episodeCode);
                parameters.Add("numberOfHeroes", SessionDb.DB.SelectedHeroesCodes.Length);
                parameters.Add("totalEnemiesLeft", noOfRemainingEnemies);
                parameters.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins).ToString());
                // pvpID and pvpCost are sent only when a live event matches the episode code.
                if (_currentLiveEvent != null)
                {
                    parameters.Add("pvpID", _currentLiveEvent.id);
                    parameters.Add("pvpCost", _currentLiveEvent.cost);   
                }
                parameters.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems).ToString());
                parameters.Add("diceCount", totalDiceCount.ToString());
                parameters.Add("currentXP", Utility.GetCharacterXp("o615", true).ToString());
                parameters.Add("requiredXP", levelUpXp.ToString());
                parameters.Add("playerPowerValue", playerPower.ToString());
                parameters.Add("opponentPowerValue", opponentPower);
                parameters.Add("trophies", GameManager.Instance.pvpUserDetails.eventScore);
                parameters.Add("pvpRank", GameManager.Instance.pvpUserDetails.pvpRank);
                AnalyticsManager.FireAnalyticsEvent(eventName, parameters);
            }
        }
        #endregion
        public void TapToBlockCounter()
        {
            tapToBlockConuter++;
        }

        /// <summary>
        /// The first call for a gesture stores 0 and then sets it to 1, and later calls add 1.
        /// Three calls for Click leave a count of 3.
        /// </summary>
        public void AddGestureCounter(GestureRecognizer.GestureType gestureType)
        {
            int count = 0;
            if (!gestureCounter.ContainsKey(gestureType))
            {
                gestureCounter.Add(gestureType, count);
            }
            else
            {
                count = gestureCounter[gestureType];
            }
            gestureCounter[gestureType] = ++count;
        }

        /*
          * Analysis
          * */
        public void AddActiveAbilityCounter(AttackDamage.DamageType damageType)
        {
            // Same counting pattern as AddGestureCounter, keyed by damage type.
            int count = 0;
            if (!activeAbilityCounter.ContainsKey(damageType))
            {
                activeAbilityCounter.Add(damageType, count);
            }
            else
            {
                count = activeAbilityCounter[damageType];
            }
            activeAbilityCounter[damageType] = ++count;
        }

        /*
          * Analysis
          * */
        public void AddTricksCounter(string trickId)
        {
            // Same counting pattern, keyed by trick id. A null id throws, because Dictionary does
            // not accept null keys.
            int count = 0;
            if (!tricksCouner.ContainsKey(trickId))
            {
                tricksCouner.Add(trickId, count);
            }
            else
            {
                count = tricksCouner[trickId];
            }
            tricksCouner[trickId] = ++count;
        }
        /// <summary>
        /// Performs lose condition if you want to lose the battle instantly.
        /// </summary>
        [ContextMenu("LostBattle")]
        public void LostBattleInstantly()
        {
            // Deals a 10000-point Damage hit to every Left-team wizard. ContextMenu lets it be run
            // from the component menu in the Unity inspector.
            WizardController[] wizards = WizardController.FindAll(WizardController.Team.Both);
            WizardController[] leftWizards = Array.FindAll(wizards, a => a.team == WizardController.Team.Left);
            Array.ForEach(leftWizards, h =>
            {
                h.GetComponent<DamageHandler>().StartDamage(AttackDamage.DamageType.Damage, 10000, null, null);
            });
        }
        /// <summary>
        /// Performs win condition if you want to win the battle instantly.
        /// </summary>
        [ContextMenu("Finish Battle")]
        public void FinishBattleInstanstly()
        {
            // Deals the same 10000-point hit to every Right-team wizard.
            WizardController[] wizards = WizardController.FindAll(WizardController.Team.Both);
            WizardController[] rightWizards = Array.FindAll(wizards, a => a.team == WizardController.Team.Right);
            Array.ForEach(rightWizards, h =>
            {
                h.GetComponent<DamageHandler>().StartDamage(AttackDamage.DamageType.Damage, 10000, null, null);
            });
        }

        // call Lost or Win to get gameover screen
        public void Lost()
        {
            // Lost passes the Right team to GameOver, and Win passes the Left team.
            StartCoroutine(GameOver(WizardController.Team.Right));
        }

        public void Win()
        {
            StartCoroutine(GameOver(WizardController.Team.Left));
        }

        #region REGION TO CHEKC GAME OVER AND CHECK MOJO TIMER

        /// <summary>
        /// Runs each frame while the game is not paused, not showing the wave animation and not
        /// over. It adds one enemy mojo point whenever the timer passes four seconds, and then
        /// checks the countdown watch once the battle has started.
        /// </summary>
        private void Update()
        {
            if (isPaused == false && isWaveAnimationShowing == false && isGameOver == false)
            {
                // Setting this every frame overrides any other value the field holds, which fixes
                // the interval at 4 seconds.
                enemyMojoTime = 4;
                enemyMojoTimer += Time.deltaTime;

                if (heromojoTimer > heroMojoTime)
                {
                }
                if (enemyMojoTimer > enemyMojoTime)
                {
                    IncreaseEnemyMojoCounter(1);
                    // The timer resets to zero rather than subtracting 4, so overshoot is dropped.
                    // A frame that reaches 4.3 seconds adds one point and starts again from 0.
                    enemyMojoTimer = 0;
                }

                if (isBattleStarted)
                {
                    CheckAndShowCountdownWatch();
                }
            }
        }
        #endregion

        public void PauseTapToBlockTimer()
        {
        }

        public void ResumeTapToBlockTimer()
        {
        }

        /// <summary>
        /// In turn-based mode the block button is interactable unless forceDisablingBlockBtn is
        /// set. Outside turn-based mode it is always interactable.
        /// </summary>
        void OnEnableTapToBlock()
        {
            if (turnbasedSystem)
            {
                if (forceDisablingBlockBtn)
                    tapToBlockButton.interactable = false;
                else
                    tapToBlockButton.interactable = true;
            }
            else
                tapToBlockButton.interactable = true;
        }
        /// <summary>
        /// An enemy attack shows its tap-to-block prompt: while the block button is on (an enemy's turn), the next
        /// TapToBlock blocks it.
        /// </summary>
        public void BlockReady()
        {
            // Arms the block only when the button can be pressed, so a disabled or cooling-down
            // button ignores the prompt.
            if (tapToBlockButton.IsInteractable())
            {
                isTapToBlockEnabled = true;
            }
        }


        /// <summary>
        /// Sends a successful Tap_block analytics event. It then readies a combo when
        /// heroMojoCounter exactly equals a threshold: x1Blocks for x1, then the master values for
        /// x2 and x3. The checks run in that order, so equal thresholds give the earlier type, and
        /// a counter that skips past a threshold readies nothing. Only the x1 combo also enables
        /// tapToComboButton.
        /// </summary>
        void EnableCombo(WizardController wizard)
        {

            Dictionary<string, object> parameters = new Dictionary<string, object>();

			string episodeName = string.Empty;
			// Normal combat takes the name from the episode table. Other modes take it from the
			// live event, and the name stays empty when none is found.
			if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
			{
				episodeName = GameDb.DB.GetEpisodeById(RewardsHandler.Instance.episodeCode).name;
			}
			else
			{
				var liveEvent = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
				if (liveEvent != null)
				{
					episodeName = liveEvent.name;
				}
			}
            parameters.Add("episodeName", episodeName);
            parameters.Add("episodeNode", RewardsHandler.Instance.episodeNo);
            parameters.Add("waveNumber", currentWaveID + 1);
            parameters.Add("playerLevel", Utility.GetCharacterLevel("o615", true));
            parameters.Add("blockSuccess", "true");
            // blockTutorialAnalytics is set by TapToBlock during a gesture tutorial and cleared
            // below, so only the next block event reports it.
            parameters.Add("isTutorial", blockTutorialAnalytics ? "true" : "false");
            if (SessionDb.DB != null)
            {
                parameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                parameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            }
            AnalyticsManager.FireAnalyticsEvent("Tap_block", parameters);
            blockTutorialAnalytics = false;
            MasterValuesInfo mInfo = GameDb.DB.masterValues;

            if (heroMojoCounter == x1Blocks)
            {
                comboType = TapToBlockComboType.x1;

                tapToComboButton.interactable = true;
                tapToComboText.text = comboType.ToString();
                comboButton1.interactable = true;
                comboAnimator.SetTrigger("comboReady");
            }
            else if (heroMojoCounter == mInfo.noOfBlocksForAllHereosAttackCombo)
            {
                comboType = TapToBlockComboType.x2;

                tapToComboText.text = comboType.ToString();

                comboButton2.interactable = true;

                comboAnimator.SetTrigger("comboReady");
            }
            else if (heroMojoCounter == mInfo.noOfBlocksForBlastCombo)
            {
                comboType = TapToBlockComboType.x3;

                tapToComboText.text = comboType.ToString();


                comboButton3.interactable = true;


                comboAnimator.SetTrigger("comboReady");
            }
        }

        public void OnSuccessfulBlockAction(WizardController wizard)
        {
        }

        /// <summary>
        /// Sends the same Tap_block payload as EnableCombo, with blockSuccess set to false, and
        /// readies no combo.
        /// </summary>
        public void OnFailureBlockAction(WizardController wizard)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

			string episodeName = string.Empty;
			if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
			{
				episodeName = GameDb.DB.GetEpisodeById(RewardsHandler.Instance.episodeCode).name;
			}
			else
			{
				var liveEvent = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
				if (liveEvent != null)
				{
					episodeName = liveEvent.name;
				}
			}
            parameters.Add("episodeName", episodeName);
            parameters.Add("episodeNode", RewardsHandler.Instance.episodeNo);
            parameters.Add("waveNumber", currentWaveID + 1);
            parameters.Add("playerLevel", Utility.GetCharacterLevel("o615", true));
            parameters.Add("blockSuccess", "false");
            parameters.Add("isTutorial", blockTutorialAnalytics ? "true" : "false");
            if (SessionDb.DB != null)
            {
                parameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                parameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            }
            AnalyticsManager.FireAnalyticsEvent("Tap_block", parameters);
            blockTutorialAnalytics = false;
        }

        /// <summary>
        /// Handles a press of the block button. The button is disabled and the tap sound plays
        /// before any check, so an ignored tap still uses up the button. After the
        /// OnActivateTapToBlock event, either an earlier success flag starts the cooldown, or the
        /// weakest available hero blocks. The tutorial is updated at the end.
        /// </summary>
        public void TapToBlock()
        {
            tapToBlockButton.interactable = false;
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

            // The tap is ignored unless BlockReady armed it, or while a non-block gesture tutorial
            // or the wave animation is running.
            if (!isTapToBlockEnabled || (isGestureTutorial && !isTapToBlockTutorial) || isWaveAnimationShowing)
            {
                return;
            }

            // Disarms at once, so one prompt allows only one block.
            isTapToBlockEnabled = false;



            if (OnActivateTapToBlock != null)
                OnActivateTapToBlock(tapToBlockType);

            // isBlockSucessFul is not set in this method; it is cleared below so that the next tap
            // starts with it unset.
            if (isBlockSucessFul )
            {
            
				if (tapToBlockTimer != null)
				{
					tapToBlockTimer.StartTimer (tapToBlockCoolDown);
				}

                if (tapToBlockButton != null)
				{
                    tapToBlockButton.interactable = false;
				}
            }
            else
            {
                WizardController[] wizards = WizardController.FindAll(WizardController.Team.Left);
                wizards = Array.FindAll(wizards, opponent =>
                {
                    return opponent != null && !opponent.IsStunning && !opponent.IsDead;
                });

                // If no hero qualifies, no cooldown starts and the button stays disabled from the
                // first line of the method.
                if (wizards.Length > 0)
                {
                    // Sorts by ascending health percentage. Heroes at 80%, 25% and 60% put the 25%
                    // hero first, and that hero blocks.
                    Array.Sort(wizards, (a, b) => a.HealthPercentage.CompareTo(b.HealthPercentage));

                    wizards[0].Block();

					if (tapToBlockTimer != null)
					{
						tapToBlockTimer.StartTimer (tapToBlockCoolDown);
					}

                    if (tapToBlockButton != null)
					{
                        tapToBlockButton.interactable = false;
					}
                }
            }

            isBlockSucessFul = false;

            // In a gesture tutorial the tap counts as a Click gesture with the tutorial block
            // type, and the block tutorial stops.
            if (isGestureTutorial)
            {
                blockTutorialAnalytics = true;
                TutorialController.Instance.sessionInfo.IncreaseCountForGesture(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, Utility.GetTutorialBlockType());
                StopTapToBlockTutorial();
            }
								
        }

        public void ReduceHeroMojoCounter(int value)
        {
        }
        /// <summary>
        /// Adds to the enemy mojo counter, capped at 10. Example: 9 plus 3 is held at 10.
        /// </summary>
        public void IncreaseEnemyMojoCounter(int value)
        {
            enemyoMojoCounter += value;
            int maxMojoCounter = 10;
            if (enemyoMojoCounter > maxMojoCounter)
            {
                enemyoMojoCounter = maxMojoCounter;
            }
        }

        /// <summary>
        /// Subtracts from the enemy mojo counter, floored at 0. Example: 2 minus 5 is held at 0.
        /// </summary>
        public void ReduceEnemyMojoCounter(int value)
        {
            enemyoMojoCounter -= value;

            if (enemyoMojoCounter < 0)
            {
                enemyoMojoCounter = 0;
            }
        }

        /// <summary>
        /// Ends each damage run that StartDamage recorded in guids. Keys whose wizards compare
        /// equal to null in Unity are skipped, and no entries are removed here.
        /// </summary>
        void EndDamage()
        {
            foreach (WizardController key in guids.Keys)
            {
                if (key == null)
                {
                    continue;
                }

                key.GetComponent<DamageHandler>().EndDamage(guids[key]);
            }
        }


        /// <summary>
        /// Unsubscribes first, so each effect spawns one impact. The impact starts where the effect
        /// ended and is drawn on the Characters layer.
        /// </summary>
        void OnImpact(IEffect effect)
        {
            effect.OnEffectHitsTarget -= OnImpact;
            IEffect imapact = ((GameObject)Instantiate(rainImpactObj)).GetComponent<IEffect>();
            imapact.StartPos = effect.EndPos;
            (imapact as SpriteEffect).layerName = "Characters";

            (imapact as SpriteEffect).sortingOrder = (int)(100 - imapact.StartPos.y * 10);
            imapact.StartEffect();

        }

        /// <summary>
        /// Starts a Damage run of 30 / 3 = 10 on each non-null opponent and stores the returned
        /// value in guids under that wizard, which EndDamage uses. A wizard that gets hit again
        /// replaces its earlier entry.
        /// </summary>
        void StartDamage(WizardController[] opponents)
        {
            Array.ForEach(opponents, opponent =>
            {
                if (opponent == null)
                {
                    return;
                }

                if (opponent.InBase)
                {
                    // Only wizards in their base position play the hit reaction.
                    opponent.React("ReactMajor");
                }

                DamageHandler dmgHandler = opponent.GetComponent<DamageHandler>();
                float damage = 30f;

                damage /= 3;
                guids[opponent] = dmgHandler.StartDamage(AttackDamage.DamageType.Damage, damage, null, null, true, false);
            });
        }


        /// <summary>
        /// Spawns the blizzard effect at a fixed point. It then deals 30 Damage to each wizard that
        /// OpponentsInRadius returns for radius 10 around the origin with Team.Left. Wizards in
        /// base and not attacking also play a reaction.
        /// </summary>
        void DoBlast()
        {
            GameObject blizardImpact = Instantiate(BlizardImpact);
            IEffect blizard = blizardImpact.GetComponent<IEffect>();
            blizard.StartPos = new Vector3(3.5f, -0.5f, 0);
            blizard.StartEffect();

            WizardController[] wizards = WizardController.OpponentsInRadius(10f, WizardController.Team.Left, Vector2.zero);

            int count = wizards.Length;

            WizardController wizard = null;
            for (int index = 0; index < count; index++)
            {
                wizard = wizards[index];

                if (wizard != null)
                {
                    if (wizard.InBase && !wizard.attacking)
                        wizard.React("reactMajor");
                    DamageHandler dmgHandler = wizard.GetComponent<DamageHandler>();
                    dmgHandler.StartDamage(AttackDamage.DamageType.Damage, 30f, null, null);
                }
            }
        }
        #region MoveTrail
        /// <summary>
        /// Ends at once, so a coroutine started with it finishes in the same frame.
        /// </summary>
        public IEnumerator MoveTrail(WizardController wizard, bool isFromHit = false)
        {
            yield break;
        }
        #endregion

        /// <summary>
        /// Cycles the animation speed through 1x, 2x and 3x on each call. It tells every attack and
        /// effect component on all wizards to switch, and it updates the speed icon. Does nothing
        /// while Time.timeScale is 0. Starting from 0, successive calls give 1x, 2x, 3x and then 1x
        /// again.
        /// </summary>
        public void IncreaseTimeScaleValue()
        {
            if (Time.timeScale == 0)
                return;
            // The counter advances even when no wizard is found. The icon changes only inside the
            // loops, so it stays the same when no wizard has attack or effect components.
            timeScalecount++;

            WizardController[] wizards = WizardController.FindAll(WizardController.Team.Both);
            if (wizards != null)
            {
                foreach (WizardController wizard in wizards)
                {
                    IAttack[] attackScripts = wizard.GetComponents<IAttack>();
                    IEffect[] effectScripts = wizard.GetComponents<IEffect>();

                    if (attackScripts != null)
                    {
                        foreach (IAttack attackScript in attackScripts)
                        {
                            if (timeScalecount == 1)
                            {

                                animSpeedNumberImage.sprite = Resources.Load<Sprite>("Images/NewGamePlayUI/GamePlaySpeedUp/1x");
                                attackScript.DefaultSpeedUpAnimation();
                            }
                            else if (timeScalecount == 2)
                            {
                                animSpeedNumberImage.sprite = Resources.Load<Sprite>("Images/NewGamePlayUI/GamePlaySpeedUp/2x");
                                attackScript.DoubleSpeedUpAnimation();
                            }
                            else if (timeScalecount == 3)
                            {
                                animSpeedNumberImage.sprite = Resources.Load<Sprite>("Images/NewGamePlayUI/GamePlaySpeedUp/3x");
                                attackScript.TrippleSpeedUpAnimation();
                            }

                        }
                    }
                    if (effectScripts != null)
                    {
                        foreach (IEffect effectScript in effectScripts)
                        {
                            if (timeScalecount == 1)
                            {

                                animSpeedNumberImage.sprite = Resources.Load<Sprite>("Images/NewGamePlayUI/GamePlaySpeedUp/1x");
                                effectScript.DefaultSpeedUpAnimation();
                            }
                            else if (timeScalecount == 2)
                            {
                                animSpeedNumberImage.sprite = Resources.Load<Sprite>("Images/NewGamePlayUI/GamePlaySpeedUp/2x");
                                effectScript.DoubleSpeedUpAnimation();
                            }
                            else if (timeScalecount == 3)
                            {
                                animSpeedNumberImage.sprite = Resources.Load<Sprite>("Images/NewGamePlayUI/GamePlaySpeedUp/3x");
                                effectScript.TrippleSpeedUpAnimation();
                            }
                        }
                    }

                }
                // Resets after 3x, so the next call increments the counter back to 1.
                if (timeScalecount == 3)
                {
                    timeScalecount = 0;
                }
            }
        }
        #region tutorial battle start
        /// <summary>
        ///  asump tutorial process in battleArena on the battleStart.
        /// </summary>
        private void BattleStartTutorial()
        {
            // Runs only on episode index 1. Depending on which cooldown lessons can still be
            // learned, it subscribes handlers to the first hero's attack-ready and attack-end
            // events, so heroWizards must hold at least one hero.
            TutorialController tutorialController = TutorialController.Instance;
            GestureRecognizer.GestureType gestureType = GestureRecognizer.GestureType.None;
            AttackTrigger.TriggerType triggerType = AttackTrigger.TriggerType.None;
            if (SessionDb.DB.GetCurrentEpisodeIndex() == 1)
            {
                if (tutorialController.sessionInfo.CanLearnGesture(gestureType, triggerType, TutorialSession.TutorialType.CooldownFinished))
                {
                    heroWizards[0].OnAttackReady += OnHeroAttackReady;
                }
                if (tutorialController.sessionInfo.CanLearnGesture(gestureType, triggerType, TutorialSession.TutorialType.CooldownStart))
                {
                    heroWizards[0].OnAttackEnd += OnHeroAttackEnd;
                }
            }
        }

        /// <summary>
        /// Unsubscribes first so the hint appears once, records the CooldownStart lesson and shows
        /// the remaining cooldown. The text rounds up and the popup uses the raw value, so 4.2
        /// seconds shows "5" for 4.2 seconds.
        /// </summary>
        private void OnHeroAttackEnd()
        {
            TutorialController tutorialController = TutorialController.Instance;
            GestureRecognizer.GestureType gestureType = GestureRecognizer.GestureType.None;
            AttackTrigger.TriggerType triggerType = AttackTrigger.TriggerType.None;
            TutorialSession.TutorialType tutorialType = TutorialSession.TutorialType.CooldownStart;
            heroWizards[0].OnAttackEnd -= OnHeroAttackEnd;
            tutorialController.sessionInfo.IncreaseCountForGesture(gestureType, triggerType, tutorialType);
            string cooldownStarted = LocalizationManager.Instance.GetText("cooldownStarted").Replace("<<x>>", Mathf.CeilToInt(heroWizards[0].TurnTimer.RemainingTimeSecs).ToString());
            hintPopUp.Show(HintPopUpType.TopLeft, cooldownStarted, heroWizards[0].TurnTimer.RemainingTimeSecs);
        }

        /// <summary>
        /// Acts only once CooldownStart can no longer be learned, so the finished hint always
        /// follows the start hint. Until then the handler stays subscribed and checks again on the
        /// next ready event. The hint lasts 5 seconds.
        /// </summary>
        private void OnHeroAttackReady()
        {
            TutorialController tutorialController = TutorialController.Instance;
            GestureRecognizer.GestureType gestureType = GestureRecognizer.GestureType.None;
            AttackTrigger.TriggerType triggerType = AttackTrigger.TriggerType.None;
            TutorialSession.TutorialType tutorialType = TutorialSession.TutorialType.CooldownStart;
            if (!tutorialController.sessionInfo.CanLearnGesture(gestureType, triggerType, tutorialType))
            {
                tutorialType = TutorialSession.TutorialType.CooldownFinished;
                heroWizards[0].OnAttackReady -= OnHeroAttackReady;
                tutorialController.sessionInfo.IncreaseCountForGesture(gestureType, triggerType, tutorialType);
                hintPopUp.Show(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("cooldownFinished"), 5.0f);
            }
        }

        #endregion
        #region Fast Forward functionlity to push enemy to next turn and fill his timer
        /// <summary>
        /// Moves turn timers forward so the next wizard gets its turn at once. Summons, dead,
        /// treasure-chest and stunned wizards are excluded. Attacking or stunned wizards never
        /// receive time.
        /// </summary>
        public void FastForward()
        {
            WizardController[] wizards = WizardController.FindAll(WizardController.Team.Both);
            wizards = Array.FindAll(wizards, w => !w.IsSummon && !w.IsDead && !w.IsTreasureChest && !w.IsStunning);
            float leastWizardSeconds = 0f;
            WizardController leastWaitWizard = null;
            // First call: every eligible wizard gets the same absolute time, equal to the smallest
            // remaining time. Remaining times of 3, 5 and 8 seconds become 0, 2 and 5.
            if (firstTime)
            {
                Array.Sort(wizards, (x, y) => x.TurnTimer.RemainingTimeSecs.CompareTo(y.TurnTimer.RemainingTimeSecs));
                leastWizardSeconds = wizards[0].TurnTimer.RemainingTimeSecs;
                leastWaitWizard = wizards[0];
                if (leastWizardSeconds != 0)
                {
                    if (!leastWaitWizard.IsTreasureChest)
                        gameUI.upcomingWizard = leastWaitWizard;

                    // The time goes to gameUI.upcomingWizard, which the line above has just set to
                    // the soonest wizard.
                    if (gameUI.upcomingWizard.attacking == false && gameUI.upcomingWizard.IsStunning == false)
                        gameUI.upcomingWizard.TurnTimer.CurrentTime += leastWizardSeconds;
                    Array.ForEach(wizards, w =>
                    {
                        if ((w != gameUI.upcomingWizard) && (w.attacking == false && w.IsStunning == false))
                        {
                            w.TurnTimer.CurrentTime += leastWizardSeconds;
                        }
                    });
                }
                firstTime = false;
            }
            else
            {
                // Later calls sort by normalized time and take the last wizard, the one furthest
                // along.
                Array.Sort(wizards, (x, y) => x.TurnTimer.NormalizedTime.CompareTo(y.TurnTimer.NormalizedTime));

                // Selecting the fisrt wizard with time and setting to lowest timer..
                WizardController firstTimerWizard = Array.Find(wizards, obj => obj != null && obj.TurnTimer.CurrentTime > 0);
                firstTimerWizard = wizards.Last();
                if (firstTimerWizard == null) { return; }
                // The leader's remaining time as a percentage of its timeout. Example: 4 seconds
                // left of 10 gives 40.
                float percentageToFill = firstTimerWizard.TurnTimer.RemainingTimeSecs * 100 / firstTimerWizard.TurnTimer.Timeout;
                if (firstTimerWizard.TurnTimer.RemainingTimeSecs != 0)
                {
                    if (!firstTimerWizard.IsTreasureChest)
                        gameUI.upcomingWizard = firstTimerWizard;
                    if (gameUI.upcomingWizard.attacking == false && gameUI.upcomingWizard.IsStunning == false)
                        gameUI.upcomingWizard.TurnTimer.CurrentTime += firstTimerWizard.TurnTimer.RemainingTimeSecs;
                    if (percentageToFill != 0)
                    {
                        Array.ForEach(wizards, w =>
                        {
                            if ((w != gameUI.upcomingWizard) && (w.attacking == false && w.IsStunning == false))
                            {
                                // Other wizards advance by the same share of their own timeout. A
                                // 20-second timer at 40% gains 8 seconds, while the leader gains
                                // its full 4 remaining seconds.
                                var percentageFilled = (w.TurnTimer.Timeout * percentageToFill / 100);
                                w.TurnTimer.CurrentTime += percentageFilled;
                            }
                        });
                    }
                }
            }

        }

        #endregion
    }
