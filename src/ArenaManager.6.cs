using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Diagnostics;

public partial class ArenaManager : MonoBehaviour
{
    /// <summary>
    /// Shows the countdown watch on one hero only when auto play is off, no watch is already
    /// running, and no left-team hero is ready to attack or is attacking.
    /// </summary>
    public void CheckAndShowCountdownWatch()
    {
        if (!IsAutoPlayEnabled && !isWatchRunning)
        {
            WizardController[] heroes = WizardController.FindAll(WizardController.Team.Left);
            if (heroes != null)
            {
                // The watch is meant to nudge the player only while nobody can act yet, so any
                // ready or attacking hero cancels it.
                if (Array.FindAll(heroes, delegate (WizardController w)
                {
                    return w != null && (w.AttackReady || w.attacking);
                }).Length == 0)
                {
                    // Summons and dead heroes are dropped so the hint always lands on a living
                    // main hero.
                    heroes = Array.FindAll(heroes, delegate (WizardController w)
                    {
                        return !w.IsSummon && !w.IsDead;
                    });
                    if (heroes != null && heroes.Length > 0)
                    {
                        // The sort is ascending by turn progress, so the last element is the hero
                        // closest to its turn. Array.Sort is not stable, so on ties the chosen
                        // hero is arbitrary.
                        Array.Sort(heroes, delegate (WizardController x, WizardController y)
                        {
                            return x.TurnTimerProgress.CompareTo(y.TurnTimerProgress);
                        });
                        WizardController selectedCharacter = heroes[heroes.Length - 1];
                        var watch = selectedCharacter.gui.wizardBarsUI.watch;
                        if (watch != null)
                        {
                            // The flag takes whatever StartTimer returns and is cleared only by
                            // the completion callback, which stops a second watch from starting
                            // while one runs.
                            isWatchRunning = watch.StartTimer(() =>
                            {
                                isWatchRunning = false;
                            });
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the living, non-summon left-team hero with the highest turn timer progress, or null
    /// when there is none. It uses the same choice rule as the countdown watch, so both point at
    /// the same hero.
    /// </summary>
    public WizardController GetNextAttacker()
    {
        WizardController[] heroes = WizardController.FindAll(WizardController.Team.Left);
        if (heroes != null)
        {
            heroes = Array.FindAll(heroes, delegate (WizardController w)
            {
                return w != null && !w.IsSummon && !w.IsDead;
            });
            if (heroes != null && heroes.Length > 0)
            {
                Array.Sort(heroes, delegate (WizardController x, WizardController y)
                {
                    return x.TurnTimerProgress.CompareTo(y.TurnTimerProgress);
                });
                WizardController selectedCharacter = heroes[heroes.Length - 1];
                return selectedCharacter;
            }
        }
        return null;
    }

    #region Next Wave Handling

    /// <summary>
    /// Cycles the speed counter 0 → 2 → 1 → 0 and applies it each time. Any value other than 0, 1
    /// or 2 is left as it is and no speed change is applied.
    /// </summary>
    private void NextWaveWizardSpeed () {
		if (timeScalecount == 0) {
			timeScalecount = 2;
			IncreaseTimeScaleValue ();
		} else if (timeScalecount == 1) {
			timeScalecount = 0;
			IncreaseTimeScaleValue ();
		} else if (timeScalecount == 2) {
			timeScalecount = 1;
			IncreaseTimeScaleValue ();
		}
    }
  
    #endregion

    private void CallMoveToBase()
    {
        // Sends the enemies of the current wave back to base. If no entry matches currentWaveID,
        // Find returns a default pair whose list is null.
        CallMoveToBase(enemyWizards.Find((KeyValuePair<int, List<WizardController>> data) => data.Key == currentWaveID).Value);

        if (bip != null) bip();
    }

    private bool IsCurrentWave(KeyValuePair<int, List<WizardController>> data)
    {
        return data.Key == currentWaveID;
    }

    private bool IsCurrentWave2(KeyValuePair<int, List<WizardController>> data)
    {
        return data.Key == currentWaveID;
    }

    private static void SetWaveTeamRight(WaveInfo obj)
    {
        obj.team = WizardController.Team.Right;
    }

    private static bool HasVoiceOver(WizardController w)
    {
        return GameManager.Instance.CharacterCodeWithVOs.Contains(w.id);
    }

    private static bool HasVoiceOver2(WizardController w)
    {
        return GameManager.Instance.CharacterCodeWithVOs.Contains(w.id);
    }

    private static int CompareRendererHeight(WizardController a, WizardController b)
    {
        return a.GetComponent<Renderer>().bounds.size.y
            .CompareTo(b.GetComponent<Renderer>().bounds.size.y);
    }

    private static int CompareRendererHeight2(WizardController a, WizardController b)
    {
        return a.GetComponent<Renderer>().bounds.size.y
            .CompareTo(b.GetComponent<Renderer>().bounds.size.y);
    }

    private static bool IsNotNull(WizardController obj)
    {
        return obj != null;
    }

    private static bool IsNotNull2(WizardController obj)
    {
        return obj != null;
    }

    /// <summary>
    /// Sorts fighters with the largest base x first.
    /// </summary>
    private static int CompareBaseXDescending(WizardController x, WizardController y)
    {
        return y.CurrentBasePosition.x.CompareTo(x.CurrentBasePosition.x);
    }

    private static int CompareBaseXAscending(WizardController x, WizardController y)
    {
        return x.CurrentBasePosition.x.CompareTo(y.CurrentBasePosition.x);
    }

    private static int CompareSpawnPointY(Vector2 a, Vector2 b)
    {
        return a.y.CompareTo(b.y);
    }

    private static bool IsValidArtifact(ArtifactInfo a)
    {
        return a != null && !string.IsNullOrEmpty(a.id);
    }

    private static bool IsValidTrick(TrickInfo a)
    {
        return a != null && !string.IsNullOrEmpty(a.id);
    }

    private static int CompareAttackPriority(AttackInfo a, AttackInfo b)
    {
        return a.priority.CompareTo(b.priority);
    }

    private static int CompareAttackPriority2(AttackInfo a, AttackInfo b)
    {
        return a.priority.CompareTo(b.priority);
    }

    private static bool IsNotDirect(CombatCharacterInfo c)
    {
        return !c.isDirect;
    }

    private static bool IsNotDirect2(CombatCharacterInfo c)
    {
        return !c.isDirect;
    }

    private static void PauseTurnTimer(WizardController h)
    {
        if (h != null)
        {
            h.TurnTimer.Pause();
        }
    }

    private static bool IsNull(WizardController wiz)
    {
        return wiz == null;
    }

    /// <summary>
    /// Matches only characters flagged as repeatable.
    /// </summary>
    private static bool IsRepeatable(CombatCharacterInfo c)
    {
        bool val = true;

        return c.isRepetable == val;
    }

    private static bool IsAlive(WizardController obj)
    {
        return obj != null && !obj.IsDead;
    }

    /// <summary>
    /// Ends every running attack except shields, so shields stay up while the other attacks are cut
    /// off.
    /// </summary>
    private static void EndNonShieldAttack(MonoBehaviour att)
    {
        IAttack a = att as IAttack;
        if (a != null && !(att is Shield))
        {
            a.EndAttack();
        }
    }

    /// <summary>
    /// Walks the wizard 8 units to the right of where it stands now, keeping its height.
    /// </summary>
    private static void WalkForward(WizardController wizard)
    {
        wizard.nextBasePosition = new Vector2(wizard.transform.position.x + 8, wizard.transform.position.y);
        wizard.MoveToNextBase(WizardController.IdleState.State.Walk);
    }

    private static bool IsNotNull3(WizardController obj)
    {
        return obj != null;
    }

    private static int CompareRendererHeight3(WizardController a, WizardController b)
    {
        return a.GetComponent<Renderer>().bounds.size.y
            .CompareTo(b.GetComponent<Renderer>().bounds.size.y);
    }

    private static bool IsLeftTeam(WizardController w)
    {
        return w.team == WizardController.Team.Left;
    }

    private sealed class SpawnPointCollector
    {
        internal void AddSpawnPoint(SpriteRenderer pt)
        {
            spawnlist.Add(new Vector2(pt.transform.position.x, pt.transform.position.y));
        }
    }

    /// <summary>
    /// Places left-team fighters on lspawnpoint starting at counter and moving down one index per
    /// call. The counter must start at the last spawn index used, and the number of calls must not
    /// go past index 0.
    /// </summary>
    private sealed class LeftSpawnPlacer
    {
        internal int counter;

        internal void PlaceAtSpawnPoint(WizardController t)
        {
            // These aspect ratios get a larger scale. The factor multiplies the current scale, so
            // placing the same fighter twice compounds it: 1.5 × 1.5 = 2.25.
            if (Utility.AspectRatio == EAspectRatio.IPhoneX || Utility.AspectRatio == EAspectRatio.OnePlus6 || Utility.AspectRatio == EAspectRatio.MiNote5Pro)
            {
                t.transform.localScale = t.transform.localScale * 1.5f;
            }
            else
            {
                t.transform.localScale = t.transform.localScale * 1.2f;
            }
            Vector2 vector = lspawnpoint[this.counter];
            Vector2 vector2 = new Vector2(vector.x, lspawnpoint[this.counter].y);
            // A z of -1.5 draws fighters in front of the scenery; the base position is stored so
            // later moves can return here.
            t.transform.position = new Vector3(vector2.x, vector2.y, -1.5f);
            t.CurrentBasePosition = new Vector2(vector2.x, vector2.y);
            this.counter--;
        }
    }

    private sealed class AssetLoader
    {
        internal List<string> assetNames;

        internal string bundlecode;

        internal Dictionary<string, UnityEngine.Object> localDict;

        internal ArenaManager owner;

        internal void LoadAssets()
        {
            this.localDict = this.owner.GetAssets(this.assetNames, this.bundlecode);
        }

        internal void LoadAssets2()
        {
            this.localDict = this.owner.GetAssets(this.assetNames, this.bundlecode);
        }
    }

    private sealed class CharacterLookupScope
    {
        internal string characterId;

        internal ArenaManager owner;

        internal bool MatchesCharacter(CharacterLookup.CharacterData pdata)
        {
            return pdata.characterCode == this.characterId;
        }

        /// <summary>
        /// An empty artifact id returns null without a database lookup.
        /// </summary>
        internal ArtifactInfo GetArtifact(CombatArtifactInfo ar)
        {
            if (!string.IsNullOrEmpty(ar.id))
            {
                return this.owner.gameDb.GetArtifactById(ar.id);
            }
            return null;
        }

        internal TrickInfo GetTrick(CombatArtifactInfo ar)
        {
            if (!string.IsNullOrEmpty(ar.id))
            {
                return this.owner.gameDb.GetTrickById(ar.id);
            }
            return null;
        }
    }

    private sealed class AttackScope
    {
        internal IAttack attack;

        internal AttackInfo attackInfo;

        internal bool MatchesAttackInfo(AttackInfo item)
        {
            return item.id == this.attack.AttackCode;
        }

        internal bool MatchesSummonAttack(SummonAttack a)
        {
            return a.AttackCode == this.attackInfo.id;
        }

        internal bool MatchesTrigger(AttackTrigger trigger)
        {
            return trigger.attack == this.attack;
        }

        internal bool MatchesTrigger2(AttackTrigger trigger)
        {
            return trigger.attack == this.attack;
        }
    }

    /// <summary>
    /// A hand-written coroutine. State 0 waits for the delay, state 1 spawns the text and holds it
    /// for 1.2 s, and state 2 destroys it. Dispose sets the state to -1, so the next MoveNext
    /// returns false and the text is left undestroyed if it was already spawned.
    /// </summary>
    private sealed class ShowGameTextRoutine : IEnumerator, IDisposable, IEnumerator<object>
    {
        internal GameObject textObject;

        internal float delay;

        internal bool isBonusText;

        internal RectTransform rectTransform;

        internal Vector3 position;

        internal string type;

        internal WizardController.CharacterType Charactertype;

        internal Color color;

        internal ArenaManager owner;

        internal object current;

        internal bool disposing;

        internal int state;

        public bool MoveNext()
        {
            int step = this.state;
            this.state = -1;
            switch (step)
            {
                case 0:
                    this.textObject = null;
                    this.current = new WaitForSeconds(this.delay);
                    if (!this.disposing)
                    {
                        this.state = 1;
                    }
                    return true;
                case 1:
                    if (!this.isBonusText)
                    {
                        this.textObject = UnityEngine.Object.Instantiate(this.owner.gameText);
                    }
                    else
                    {
                        this.textObject = UnityEngine.Object.Instantiate(this.owner.bonusText);
                    }

                    this.textObject.transform.SetParent(this.owner.gameText.transform.parent, false);
                    // childCount - 2 puts the new text just below the last child of the canvas
                    // parent, so that child stays drawn on top.
                    this.textObject.transform.SetSiblingIndex(this.owner.gameText.transform.parent.childCount - 2);
                    this.textObject.SetActive(true);

                    // Enabling the Animator starts the rise-and-fade animation on the new copy.
                    this.textObject.GetComponent<Animator>().enabled = true;

                    this.rectTransform = this.textObject.GetComponent<RectTransform>();
                    // Converts the world hit point to canvas space so the text appears over the
                    // fighter.
                    this.rectTransform.anchoredPosition = this.owner.canvas.WorldToCanvas(this.position, null);
                    if (this.isBonusText)
                    {
                        Text bonusTextComponent = this.textObject.transform.Find("Text")
                            .GetComponent<Text>();

                        if (Utility.GetFont() != null)
                        {
                            bonusTextComponent.font = Utility.GetFont();
                        }

                        // Bonus text uses a larger size and tighter spacing for Japanese, Korean
                        // and Russian.
                        if (LocalizationManager.Instance.GetCurrentLanguage() == "ja" ||
                        LocalizationManager.Instance.GetCurrentLanguage() == "ko" ||
                        LocalizationManager.Instance.GetCurrentLanguage() == "ru")
                        {
                            bonusTextComponent.fontSize = 100;
                            bonusTextComponent.lineSpacing = 1f;
                        }

                        bonusTextComponent.text = this.type;
                        bonusTextComponent.color = this.owner.GetColorForType(this.Charactertype);
                    }
                    else
                    {
                        Text kaboomText = this.textObject.transform.Find("Text")
                            .GetComponent<Text>();

                        if (Utility.GetFont() != null)
                        {
                            kaboomText.font = Utility.GetFont();
                        }

                        // Plain battle text uses size 100 for Japanese and Korean and 80 for
                        // Russian; other languages keep the prefab size.
                        if (LocalizationManager.Instance.GetCurrentLanguage() == "ja" ||
                        LocalizationManager.Instance.GetCurrentLanguage() == "ko")
                        {
                            kaboomText.fontSize = 100;
                        }

                        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
                        {
                            kaboomText.fontSize = 80;
                        }

                        kaboomText.text = this.type;
                        kaboomText.color = this.color;
                    }

                    this.current = new WaitForSeconds(1.2f);
                    if (!this.disposing)
                    {
                        this.state = 2;
                    }
                    return true;
                case 2:
                    UnityEngine.Object.Destroy(this.textObject);
                    this.state = -1;
                    break;
            }
            return false;
        }

        object IEnumerator<object>.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        object IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        [DebuggerHidden]
        public void Dispose()
        {
            this.disposing = true;
            this.state = -1;
        }

        [DebuggerHidden]
        public void Reset()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A coroutine for the end of a battle. State 0 hides the combat UI and pauses sound, then
    /// waits 0.5 s. State 1 plays win reactions and sends analytics, then waits 2 s. State 2
    /// reports the winner.
    /// </summary>
    private sealed class GameEndRoutine : IEnumerator, IDisposable, IEnumerator<object>
    {
        internal WizardController.Team team;
        internal WizardController[] teamWizards;
        internal ArenaManager owner;
        internal object current;
        internal bool disposing;
        internal int state;
        private GameEndRoutine.WinReactor winReactor;

        public bool MoveNext()
        {
            int step = this.state;
            this.state = -1;
            switch (step)
            {
                case 0:
                    this.winReactor = new GameEndRoutine.WinReactor();
                    this.winReactor.routine = this;
                    this.winReactor.team = this.team;
                    this.owner.gameUI.ShowWaveUI(this.owner.currentWaveID + 1);
                    if (this.owner.tricksManager != null)
                    {
                        this.owner.tricksManager.DisableGameplayUi();
                    }
                    // Only living members of the winning team have their health bars hidden.
                    this.teamWizards = WizardController.FindAll(this.winReactor.team);
                    this.teamWizards = Array.FindAll(this.teamWizards, delegate (WizardController obj)
                    {
                        return obj != null && !obj.IsDead;
                    });
                    for (int i = 0; i < this.teamWizards.Length; i++)
                    {
                        this.teamWizards[i].gui.wizardBarsUI.gameObject.SetActive(false);
                    }
                    this.owner.DisableHighlightedObject();
                    if (this.owner.autoPlayAnimator != null)
                    {
                        this.owner.autoPlayAnimator.SetTrigger("Stop");
                    }
                    ATSoundManager.Instance.PauseAllSound();
                    this.current = new WaitForSeconds(0.5f);
                    if (!this.disposing)
                    {
                        this.state = 1;
                    }
                    return true;
                case 1:
                    this.owner.allWizards = WizardController.FindAll(WizardController.Team.Both);
                    // Only living members of the winning team stop their timers and play the win
                    // reaction.
                    Array.ForEach<WizardController>(this.owner.allWizards, new Action<WizardController>(this.winReactor.ReactToWin));
                    if (this.winReactor.team == WizardController.Team.Left)
                    {
                        float totalHealth = 0f;
                        this.owner.heroWizards.ForEach(delegate (WizardController wizard)
                        {
                            totalHealth += wizard.HealthPercentage;
                        });
                        // Gives the average hero health as a fraction: 80 and 60 percent give 140
                        // / 2 / 100 = 0.7.
                        this.owner.averageHealthPercentage = totalHealth / this.owner.heroWizards.Count / 100f;
                    }
                    // Direct combat sends no battle analytics.
                    if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat)
                    {

                        float battleDuration = StopWatchManager.Instance.StopAndGetTime("BattleTime");
                        Dictionary<string, object> battleData = new Dictionary<string, object>();
                        battleData.Add("battleMode", GameManager.Instance.CombatType.ToString());
                        battleData.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
                        string battleCode = RewardsHandler.Instance.battleCode;
                        if (string.IsNullOrEmpty(battleCode))
                        {
                            // Battles with no battle code report a node of -1.
                            battleData.Add("currentNode", -1);
                        }
                        else
                        {
                            battleData.Add("currentNode", RewardsHandler.Instance.battleCode);
                        }
                        battleData.Add("battleDuration", battleDuration);
                        if (this.winReactor.team == WizardController.Team.Left)
                        {
                            battleData.Add("battleStatus", "Win");
                        }
                        else
                        {
                            battleData.Add("battleStatus", "Lost");
                        }
                        battleData.Add("playerLevel", Utility.GetCharacterLevel("o615", true));
                        if (SessionDb.DB != null)
                        {
                            battleData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                            battleData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                        }
                        AnalyticsManager.FireAnalyticsEvent("GamePlay_Battle_Time_Spent", battleData);
                        Dictionary<string, object> battleSpecificData = new Dictionary<string, object>();
                        battleSpecificData.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
                        string battleCode2 = RewardsHandler.Instance.battleCode;
                        if (string.IsNullOrEmpty(battleCode2))
                        {
                            battleSpecificData.Add("currentNode", -1);
                        }
                        else
                        {
                            battleSpecificData.Add("currentNode", RewardsHandler.Instance.battleCode);
                        }
                        string eventName = string.Empty;
                        string customEvent = string.Empty;
                        if (this.winReactor.team == WizardController.Team.Left)
                        {
                            eventName = "Story_Battle_Victory";
                            // Heroes still alive equal the heroes who started minus those who
                            // died.
                            battleSpecificData.Add("numberOfHeros", this.owner.combatInfo.heroes.characters.Length - this.owner.heroDeadCount);
                            battleSpecificData.Add("heroAvgHealth", this.owner.averageHealthPercentage);
                            int currentEpisodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
                            // Finished levels plus one is the stage just cleared: with 3 finished
                            // levels, the stage is 4.
                            int completedStageIndex = SessionDb.DB.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
                            // Clearing stage 4 or stage 8 of the first episode also sends a
                            // tutorial milestone event with the same data.
                            if (currentEpisodeIndex == 1)
                            {
                                if (completedStageIndex == 4)
                                {
                                    customEvent = "Tutorial_mid";
                                }
                                else if (completedStageIndex == 8)
                                {
                                    customEvent = "Tutorial_finished";
                                }
                            }
                        }
                        else
                        {
                            eventName = "Story_Battle_Defeat";
                            battleSpecificData.Add("failedWave", this.owner.currentWaveID);
                            battleSpecificData.Add("numberOfEnemies", this.owner.combatInfo.enemies[this.owner.currentWaveID].characters.Length - this.owner.enemyDeadCountForWaveCompletion);
                            float totalHealthofEnemies = 0f;
                            this.owner.enemyWizards[this.owner.currentWaveID].Value.ForEach(delegate (WizardController wizard)
                            {
                                totalHealthofEnemies += wizard.HealthPercentage;
                            });
                            // The enemy average works like the hero average: the sum of
                            // percentages divided by the count, then by 100.
                            float enemyAvgHealthPerc = totalHealthofEnemies / this.owner.enemyWizards[this.owner.currentWaveID].Value.Count / 100f;
                            battleSpecificData.Add("enemiesAvgHealth", enemyAvgHealthPerc);
                        }
                        bool isReplay = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                        // A star value below 0 marks a first clear by this user and is sent as 1.
                        battleSpecificData.Add("UniqueUser", (Utility.GetStoryModeBattleStar(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode) < 0) ? 1 : 0);
                        battleSpecificData.Add("isReplayMode", (isReplay == true) ? 1 : 0);
                        battleSpecificData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                        battleSpecificData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                        AnalyticsManager.FireAnalyticsEvent(eventName, battleSpecificData);
                        if (customEvent == "Tutorial_mid" || customEvent == "Tutorial_finished")
                        {
                            AnalyticsManager.FireAnalyticsEvent(customEvent, battleSpecificData);
                            customEvent = string.Empty;
                        }
                    }
                    // The hint popup is destroyed here, so nothing may use hintPopUp after the
                    // game ends.
                    UnityEngine.Object.Destroy(this.owner.hintPopUp.gameObject);
                    this.current = new WaitForSeconds(2f);
                    if (!this.disposing)
                    {
                        this.state = 2;
                    }
                    return true;
                case 2:
                    // The winner is recorded every time, but the end callback fires at most once
                    // because isGameOver is checked first.
                    this.owner.winningTeam = this.winReactor.team;
                    if (this.owner.bim != null && !this.owner.isGameOver)
                    {
                        this.owner.isGameOver = true;
                        this.owner.bim(this.winReactor.team);
                    }
                    this.state = -1;
                    break;
            }
            return false;
        }

        object IEnumerator<object>.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        object IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        [DebuggerHidden]
        public void Dispose()
        {
            this.disposing = true;
            this.state = -1;
        }

        [DebuggerHidden]
        public void Reset()
        {
            throw new NotSupportedException();
        }

        private sealed class WinReactor
        {
            internal WizardController.Team team;
            internal GameEndRoutine routine;

            internal void ReactToWin(WizardController wiz)
            {
                if (wiz.team == this.team && !wiz.IsDead)
                {
                    wiz.StopTurnTimer();
                    wiz.React("Win", true, true);
                }
            }
        }
    }

    /// <summary>
    /// Yields null once and then finishes, so waiting on it delays the caller by exactly one frame.
    /// </summary>
    private sealed class NextFrameRoutine : IEnumerator, IDisposable, IEnumerator<object>
    {
        internal object current;

        internal bool disposing;

        internal int state;

        public bool MoveNext()
        {
            int step = this.state;
            this.state = -1;
            switch (step)
            {
                case 0:
                    this.current = null;
                    if (!this.disposing)
                    {
                        this.state = 1;
                    }
                    return true;
                case 1:
                    this.state = -1;
                    break;
            }
            return false;
        }

        object IEnumerator<object>.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        object IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        [DebuggerHidden]
        public void Dispose()
        {
            this.disposing = true;
            this.state = -1;
        }

        [DebuggerHidden]
        public void Reset()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Like the left placer, but with no scaling. heroCounter must start at the last hero spawn
    /// index and counts down one per hero.
    /// </summary>
    private sealed class HeroSpawnPlacer
    {
        internal int heroCounter;

        internal void PlaceAtSpawnPoint(WizardController t)
        {
            Vector2 vector = heroSpawnPoint[this.heroCounter];
            Vector2 vector2 = new Vector2(vector.x, heroSpawnPoint[this.heroCounter].y);
            t.transform.position = new Vector3(vector2.x, vector2.y, -1.5f);
            t.CurrentBasePosition = new Vector2(vector2.x, vector2.y);
            this.heroCounter--;
        }
    }

    private sealed partial class RainAttackRoutine : IEnumerator, IDisposable, IEnumerator<object>
    {
        internal float timer;

        internal float waitTimer;

        internal float delay;

        internal ArenaManager owner;

        internal object current;

        internal bool disposing;

        internal int state;

        /// <summary>
        /// Rain lasts 3 s of frame time. Damage starts on the left team within radius 10 of the
        /// origin when the rain begins, and ends once the 3 s are up.
        /// </summary>
        public bool MoveNext()
        {
            int step = this.state;
            this.state = -1;
            if (step == 0)
            {
                this.timer = 0f;
                this.waitTimer = 0f;
                this.delay = 0f;
                bro = new Vector2(0f, 0.1f);
                this.owner.StartDamage(WizardController.OpponentsInRadius(10f, WizardController.Team.Left, Vector2.zero, null, false));
            }
            else if (step != 1)
            {
                return false;
            }

            if (this.timer < 3f)
            {
                // Each drop waits a random 0 to 0.1 s. The first frame has a wait time and delay
                // of 0, which is not greater, so the first drop falls on the second frame.
                if (this.waitTimer > this.delay)
                {
                    this.waitTimer = 0f;
                    this.delay = UnityEngine.Random.Range(bro.x, bro.y);
                    GameObject rainObject = UnityEngine.Object.Instantiate(this.owner.rainAttackObj);
                    IEffect effect = rainObject.GetComponent<IEffect>();
                    effect.StartPos = new Vector2(UnityEngine.Random.Range(-0.4f, 0.4f), 6.9f);
                    effect.StartEffect();
                    // The int overload of Random.Range excludes the upper bound, so the offsets
                    // run from -5 to 4. Scaled by 0.5, the target x runs from 1.0 to 5.5 and y
                    // from -3.0 to 1.5.
                    int offsetX = UnityEngine.Random.Range(-5, 5);
                    int offsetY = UnityEngine.Random.Range(-5, 5);
                    effect.EndPos = new Vector2(3.5f, -0.5f) + 0.5f * new Vector2(offsetX, offsetY);
                    effect.OnEffectHitsTarget += this.owner.OnImpact;
                    effect.StartEffect();
                }
                this.waitTimer += Time.deltaTime;
                this.timer += Time.deltaTime;
                this.current = null;
                if (!this.disposing)
                {
                    this.state = 1;
                }
                return true;
            }

            this.owner.EndDamage();
            this.state = -1;
            return false;
        }

        object IEnumerator<object>.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        object IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }
    }

    private sealed class TrickSelectionScope
    {
        internal TrickInfo selectedAttackInfo;

        internal ArenaManager owner;

        internal bool MatchesTrickItem(TrickItemUI a)
        {
            return a.trickData != null && a.trickData.id == this.selectedAttackInfo.id;
        }

        internal bool IsNotSelectedWizard(WizardController wiz)
        {
            return wiz != this.owner.turnBasedHandler.selectedWizard;
        }
    }

    /// <summary>
    /// Toggles one hero between player control and the combat AI. Summons and heroes without the AI
    /// component are skipped.
    /// </summary>
    private sealed class AutoPlayToggleScope
    {
        internal WizardController selectedHeroInAutoMode;

        internal ArenaManager owner;

        internal void ApplyAutoPlay(WizardController h)
        {
            CombatAILevel2 component = h.GetComponent<CombatAILevel2>();
            if (component != null && !h.IsSummon)
            {
                // When isAutoPlayEnabled is true, the AI component is turned off and the tutorial
                // is reset. The selected hero gets its highlight back and is remembered.
                if (this.owner.isAutoPlayEnabled)
                {
                    if (h.GetComponent<SelectionTrigger>().selected)
                    {
                        this.owner.EnableSelectedHeroAnim(h);
                        this.selectedHeroInAutoMode = h;
                    }
                    component.DisableCombatAI();
                    this.owner.ResetTutorial(false);
                    component.enabled = false;
                    return;
                }
                if (h.GetComponent<SelectionTrigger>().selected)
                {
                    this.owner.DisableSelectedHeroAnim(h);
                }
                // Otherwise the AI takes over: the highlight is removed, the tutorial pauses, all
                // wizard timers resume, and gesture targets are cleared so no manual target stays
                // active.
                component.enabled = true;
                component.EnableCombatAI();
                this.owner.PauseTutorial();
                bool runTimer = true;
                this.owner.turnBasedHandler.ResumeAllWizardTimers(null, runTimer);
                this.owner.gestureTargets.UpdateTargets(new WizardController[0].ToList<WizardController>());
            }
        }
    }
}
