/*
 * Sets up an arena battle and then starts it. LoadGame runs first. It picks turn-based or
 * real-time play, loads each side's character assets from asset bundles and spawns the heroes and
 * every enemy wave. It then staggers their first ready times, scales and places them, and lines up
 * their bars. Bundles that are not yet loaded are fetched in a coroutine and handed to the spawned
 * fighters later through SetLateBundleAssets. StartGame then shows the UI, resets and restarts the
 * turn timers through StopResumeWizardTimers, and raises OnGameStart, while HardPauseResumeWizards
 * freezes or resumes those timers; heroWizards and the wave lists in enemyWizards are shared by
 * all of these and are reordered during loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Spine;

public partial class ArenaManager : MonoBehaviour
{
    /// <summary>
    /// When CheckTutorial returns true, nothing beyond hiding ScreenDarkening happens. Otherwise
    /// the timings line up: the wave text fades at 3 s, StopResumeWizardTimers starts the turn
    /// timers after 2.75 s, and semi-auto play begins at 3 s.
    /// </summary>
    public void StartGame()
    {
        if (ScreenDarkening != null)
        {
            if (ScreenDarkening.activeSelf)
            {
                ScreenDarkening.SetActive(false);
            }
        }
        if (!CheckTutorial())
        {
            gameUI.ShowUI();

            Invoke("WaveTextFadeOut", 3f);
            StartCoroutine(gameUI.GameStartTimer());
            StartCoroutine(StopResumeWizardTimers(false));

            if (OnGameStart != null)
            {
                OnGameStart();
            }
            
            StopWatchManager.Instance.CreateStopWatch("BattleTime");
            AddGrassPatchToWizards(heroWizards);
            // Only the first entry of enemyWizards gets grass patches here, so LoadGame must have
            // spawned at least one wave before this runs.
            AddGrassPatchToWizards(enemyWizards[0].Value);

            if (autoGamePlayType == AutoGamePlayType.SemiAutoPlayWithoutGesture) {
                GameManager.Instance.GetDelayed (3f, () => {
                    AutoPlay ();
                });
            }
        }
    }

    /// <summary>
    /// Works on the heroes and the wave whose key is 0. Each inactive wizard is switched on. With
    /// pauseValue false it is first reset by InitAtStart, and in both cases its turn timer is then
    /// stopped, so no timer runs during the 2.75 s wait. After the wait the intro voice line plays
    /// and, unless pausing, every timer is started with InitTimer.
    /// </summary>
    IEnumerator StopResumeWizardTimers(bool pauseValue)
    {
        foreach (WizardController wizard in heroWizards) {
            if (wizard.gameObject != null && !wizard.gameObject.activeSelf) {
                wizard.gameObject.SetActive (true);
            }
            if (pauseValue) {
                wizard.StopTurnTimer ();
            } else {
                wizard.InitAtStart ();
            }
            wizard.StopTurnTimer();
        }

        List<WizardController> enemies = new List<WizardController>();
        // Find returns the pair whose key is 0, and the list built on the line above is replaced
        // by that pair's Value.
        enemies = enemyWizards.Find((pdata) => { return pdata.Key == 0; }).Value;

        foreach (WizardController enemy in enemies) {
            if (enemy.gameObject != null && !enemy.gameObject.activeSelf) {
                enemy.gameObject.SetActive (true);
            }
            if (pauseValue) {
                enemy.StopTurnTimer ();
            } else {
                enemy.InitAtStart ();
            }
            enemy.StopTurnTimer();
        }

        yield return new WaitForSeconds(2.75f);

        PlayVO ();

        if (!pauseValue) {
            firstTime = true;
            foreach (WizardController wizard in heroWizards) {
                wizard.InitTimer ();
            }

            foreach (WizardController enemy in enemies) {
                enemy.InitTimer ();
            }
        }
    }

    /// <summary>
    /// Unlike StopResumeWizardTimers, this takes the wave whose key equals currentWaveID, so it
    /// acts on the wave that is fighting now, calling HardPause or HardResume on each fighter's
    /// TurnTimer.
    /// </summary>
    public void HardPauseResumeWizards(bool pause)
    {
        List<WizardController> enemies = new List<WizardController>();
        enemies = enemyWizards.Find((pdata) => { return pdata.Key == currentWaveID; }).Value;

        if (pause)
        {
            foreach (WizardController wizard in heroWizards)
            {
                if (wizard != null)
                {
                    wizard.TurnTimer.HardPause();
                }
            }
            foreach (WizardController enemy in enemies)
            {
                if (enemy != null)
                {
                    enemy.TurnTimer.HardPause();
                }
            }
        }
        else
        {
            foreach (WizardController wizard in heroWizards)
            {
                wizard.TurnTimer.HardResume();
            }
            foreach (WizardController enemy in enemies)
            {
                if (enemy != null)
                {
                    enemy.TurnTimer.HardResume();
                }
            }

        }
    }

    /// <summary>
    /// Must run before StartGame, since it fills heroWizards and enemyWizards, which StartGame and
    /// the timer methods read. Heroes are spawned with index 0 and each enemy wave with its own
    /// array index, each with the asset map LoadDataFromAssetBundle returns for it.
    /// </summary>
    public void LoadGame(CombatInfo combatInfo)
    {
        // Only RealMode turns turn-based play off; every other combat mode turns it on.
        if (combatInfo.combatMode == CombatMode.RealMode) {
            TurnHadler.IsTurnBaseEnabled = false;
        } else {
            TurnHadler.IsTurnBaseEnabled = true;
        }

        characterInfoPanel = FindObjectOfType<CharacterInfoPanel>();
        this.combatInfo = combatInfo;
        inGameRewardHandler.Init(combatInfo);
        TUTORIAL_RESET_TIME = 4;
        combatInfo.heroes.team = WizardController.Team.Left;
        Array.ForEach(combatInfo.enemies, (obj) => obj.team = WizardController.Team.Right);
        attackMiss = Resources.Load("Prefabs/GamePlay/Miss") as GameObject;
        gameText.SetActive(false);
        bonusText.SetActive(false);
        Dictionary<string, Dictionary<string, UnityEngine.Object>> heroWizardControllersAssets = LoadDataFromAssetBundle(combatInfo.heroes);
        SpawnCharacters(combatInfo.heroes, 0, heroWizardControllersAssets);
        for (int i = 0; i < combatInfo.enemies.Length; i++)
        {
            Dictionary<string, Dictionary<string, UnityEngine.Object>> enemyWizardControllersAssets = LoadDataFromAssetBundle(combatInfo.enemies[i]);
            SpawnCharacters(combatInfo.enemies[i], i, enemyWizardControllersAssets);
        }
        CalculateWinStars.ATTACK_MOVES = 0;


        // First ready times are staggered by this master value. With delay 0.5, three heroes get
        // 1, 1.5 and 2 s in list order. This runs before the height sort below, so the order is
        // spawn order, not height order.
        float delay = GameDb.DB.masterValues.delayBetweenInitialHeroesCooldown;

        for (int i=0; i< heroWizards.Count; i++)
        {
            heroWizards[i].initialReadyTime = 1f + i * delay;
        }

        wizardsWithIntroVOs = heroWizards.FindAll ((WizardController w) => {
            return GameManager.Instance.CharacterCodeWithVOs.Contains(w.id);
        });

        int episodeId = SessionDb.DB.GetCurrentEpisodeIndex();
        // The finished-level count is read for episodeId - 1 and one is added, so
        // finishedLevelCount is 1 exactly when that call returns 0.
        int finishedLevelCount = SessionDb.DB.GetFinishedLevelsInEpisode(episodeId - 1) + 1;

        for (int i = 0; i < enemyWizards.Count; i++)
        {
            List<WizardController> enemyWizardControllers = enemyWizards[i].Value;
            for (int index = 0; index < enemyWizardControllers.Count; index++)
            {
                // In that case, with episode 1 and a count of 1, every enemy gets 1 + delay.
                // Otherwise enemies start half a delay after the matching hero: with delay 0.5,
                // indexes 0, 1 and 2 get 1.25, 1.75 and 2.25 s.
                if(episodeId == 1 && finishedLevelCount == 1) {
                    enemyWizardControllers[index].initialReadyTime = 1f + delay;
                }
                else {
                    enemyWizardControllers[index].initialReadyTime = 1f + (delay / 2) + (((float) index) * delay);
                }

                // The index 0 check makes each wave add its voiced enemies to wizardsWithIntroVOs
                // once; a wave with no fighters adds none.
                if (index == 0) {
                    wizardsWithIntroVOs.AddRange(enemyWizardControllers.FindAll ((WizardController w) => {
                        return GameManager.Instance.CharacterCodeWithVOs.Contains(w.id);
                    }));
                }
            }
        }

        // Heroes are sorted by renderer height, shortest first. The spawn point list is chosen by
        // hero count, so at least one hero must exist and heroSpawnPoints needs a list for that
        // count. The counter runs backwards, giving the shortest hero the last point in the list
        // and the tallest the first.
        heroWizards.Sort((a, b) => a.GetComponent<Renderer>().bounds.size.y.CompareTo(b.GetComponent<Renderer>().bounds.size.y));
        int counter = heroWizards.Count - 1;
        List<Vector2> lspawnpoint = heroSpawnPoints[heroWizards.Count - 1];

        heroWizards.ForEach((t) =>
        {
            // The three listed aspect ratios enlarge fighters by 1.5 and every other ratio by 1.2;
            // enemies below follow the same rule.
            if (Utility.AspectRatio == EAspectRatio.IPhoneX ||
                Utility.AspectRatio == EAspectRatio.OnePlus6 ||
                Utility.AspectRatio == EAspectRatio.MiNote5Pro)
            {
                t.transform.localScale *= 1.5f;
            }
            else
            {
                t.transform.localScale *= 1.2f;
            }

            Vector2 spawnpoint = lspawnpoint[counter];
            spawnpoint = new Vector2(spawnpoint.x, lspawnpoint[counter].y);
            // Fighters sit at z -1.5, and CurrentBasePosition stores the same point, which
            // SetWizardBarPosition later reads and adjusts.
            t.transform.position = new Vector3(spawnpoint.x, spawnpoint.y, -1.5f);

            t.CurrentBasePosition = new Vector2(spawnpoint.x, spawnpoint.y);
            counter--;
        });

        for (int i = 0; i < enemyWizards.Count; i++)
        {
            List<WizardController> enemyWizardControllers = enemyWizards[i].Value;
            // Each wave is sorted in place by height. Its spawn points also come from
            // heroSpawnPoints, chosen by the wave's size, with x negated to mirror them to the
            // other side.
            enemyWizardControllers.Sort((a, b) => a.GetComponent<Renderer>().bounds.size.y.CompareTo(b.GetComponent<Renderer>().bounds.size.y));
            counter = enemyWizardControllers.Count - 1;
            for (int index = 0; index < enemyWizardControllers.Count; index++)
            {
                lspawnpoint = heroSpawnPoints[enemyWizardControllers.Count - 1];
                if (Utility.AspectRatio == EAspectRatio.IPhoneX ||
                    Utility.AspectRatio == EAspectRatio.OnePlus6 ||
                    Utility.AspectRatio == EAspectRatio.MiNote5Pro)
                {
                    enemyWizardControllers[index].transform.localScale *= 1.5f;
                }
                else
                {
                    enemyWizardControllers[index].transform.localScale *= 1.2f;
                }
                // Every enemy in every wave gets a collider width of 2.6, with its height and y
                // offset scaled by 1.8.
                BoxCollider2D col = enemyWizardControllers[index].GetComponent<BoxCollider2D>();
                col.size = new Vector2(2.6f, col.size.y * 1.8f);
                col.offset = new Vector2(0f, col.offset.y * 1.8f);

                // Only wave 0 is positioned here; fighters of later waves get the scaling and
                // collider changes but keep their spawned positions.
                if (i == 0)
                {
                    Vector2 spawnpoint = lspawnpoint[counter];
                    spawnpoint = new Vector2(spawnpoint.x * -1, lspawnpoint[counter].y);
                    enemyWizardControllers[index].transform.position = new Vector3(spawnpoint.x, spawnpoint.y, -1.5f);

                    enemyWizardControllers[index].CurrentBasePosition = new Vector2(spawnpoint.x, spawnpoint.y);
                    counter -= 1;
                }
            }
        }

        // Synergies are added for heroes only. Bar placement comes next and can still move
        // fighters vertically.
        AddSynergies(heroWizards);
        SetWizardBarPosition();
        if (ArenaGameUI != null)
        {
            ArenaGameUI.InitializeAbilities();
        }
    }

    /// <summary>
    /// Works on the heroes and on the wave at position currentWaveID in enemyWizards, taken by list
    /// index rather than by key. Each fighter gets its bar placed and is pushed down if its head
    /// sits above the bar. Both sides are then sorted by x, and facing pairs have their heights
    /// evened out. At the end each CurrentBasePosition is copied from the final transform position.
    /// </summary>
    void SetWizardBarPosition()
    {
        if (enemyWizards != null && enemyWizards.Count > 0)
        {
            List<WizardController> enemies;
            enemies = enemyWizards[currentWaveID].Value;

            foreach (WizardController enemy in enemies)
            {
                if (enemy != null)
                {
                    enemy.gui.wizardBarsUI.SetPosition(enemy);

					// The ImpactHeadFx bone gives the head height: its skeleton position is turned
					// into world space and raised by 0.75. If that is above the bar, the fighter
					// moves down by the gap: a bone at 3.2 gives 3.95, and with the bar at 3.5 the
					// fighter drops 0.45 and its base y follows.
					Bone bone = enemy.GetComponent<Spine.Unity.SkeletonAnimator> ().skeleton.FindBone ("ImpactHeadFx");
					var globalFxPos = enemy.transform.TransformPoint(new Vector3 (bone.WorldX, bone.WorldY, 0));
					float skeletonBoneY = globalFxPos.y;
					skeletonBoneY += .75f;

					float healthBPos = enemy.gui.wizardBarsUI.transform.position.y;
					if (skeletonBoneY > healthBPos) {
						float diffVal = skeletonBoneY - healthBPos;
						enemy.transform.position = new Vector3 (enemy.CurrentBasePosition.x, enemy.transform.position.y - diffVal, enemy.transform.position.z);
						enemy.CurrentBasePosition = new Vector2 (enemy.CurrentBasePosition.x, enemy.transform.position.y);
					}

                    // Only enemy bars have their timer and health mask fillOrigin set to 1; hero
                    // bars keep theirs.
                    enemy.gui.wizardBarsUI.TimerMaskTransform1.fillOrigin = 1;
                    enemy.gui.wizardBarsUI.HealthMaskTransform.fillOrigin = 1;
                    enemy.gui.wizardBarsUI.gameObject.SetActive(true);
                }
            }

            foreach (WizardController hero in heroWizards)
            {
                if (hero != null)
                {
                    hero.gui.wizardBarsUI.SetPosition(hero);

					Bone bone = hero.GetComponent<Spine.Unity.SkeletonAnimator> ().skeleton.FindBone ("ImpactHeadFx");
					var globalFxPos = hero.transform.TransformPoint (new Vector3(bone.WorldX, bone.WorldY, 0));
					float skeletonBoneY = globalFxPos.y;
					skeletonBoneY += .75f;

					float healthBPos = hero.gui.wizardBarsUI.transform.position.y;
					if (skeletonBoneY > healthBPos) {
						float diffVal = skeletonBoneY - healthBPos;
						hero.transform.position = new Vector3 (hero.CurrentBasePosition.x, hero.transform.position.y - diffVal, hero.transform.position.z);
						hero.CurrentBasePosition = new Vector2 (hero.CurrentBasePosition.x, hero.transform.position.y);
					}

                    hero.gui.wizardBarsUI.gameObject.SetActive(true);
                }
            }

			// Null entries are dropped, heroes are sorted by x descending and enemies by x
			// ascending. heroWizards is replaced by the sorted list, but enemies is only a local
			// list, so the wave's own list in enemyWizards keeps its earlier order.
			var heroWizardControllers = heroWizards.ToArray ();
			var enemyWizardControllers = enemies.ToArray ();

			heroWizardControllers = Array.FindAll (heroWizardControllers, (obj) => {
				return obj != null;
			});

			enemyWizardControllers = Array.FindAll (enemyWizardControllers, (obj) => {
				return obj != null;
			});

			Array.Sort (heroWizardControllers, (x, y) => y.CurrentBasePosition.x.CompareTo (x.CurrentBasePosition.x));
			Array.Sort (enemyWizardControllers, (x, y) => x.CurrentBasePosition.x.CompareTo (y.CurrentBasePosition.x));

			heroWizards = heroWizardControllers.ToList ();
			enemies = enemyWizardControllers.ToList ();

			WizardController[] wizardC1;
			WizardController[] wizardC2;

			// wizardC1 is the larger side, heroes on a tie, and wizardC2 the smaller; pairs are
			// matched by index up to the smaller count.
			if (heroWizardControllers.Length >= enemyWizardControllers.Length) {
				wizardC1 = heroWizardControllers;
				wizardC2 = enemyWizardControllers;
			} else {
				wizardC1 = enemyWizardControllers;
				wizardC2 = heroWizardControllers;
			}

			// Height matching is skipped when the smaller side has one fighter or fewer, and when
			// the smaller side has exactly 3 and the larger exactly 4.
			if (wizardC2.Length > 1) {
				if (wizardC2.Length != 3 || wizardC1.Length != 4) {
					for (int i = 0; i < wizardC2.Length; i++) {
						float j = wizardC1 [i].CurrentBasePosition.y;
						float k = wizardC2 [i].CurrentBasePosition.y;
						float diff = 0;
						// When both y values are positive and differ by at most 0.65, both
						// fighters move to the lower one: j 1.2 and k 0.8 give diff 0.4, so both
						// go to 0.8. x comes from CurrentBasePosition and z is kept.
						if (j > 0 && k > 0) {
							//both heroes and enemies are up positioned
							diff = j - k;
							if (diff < 0) {
								diff *= -1;
							}
						
							if (diff >= 0 && diff <= .65) {
								float minVal = j > k ? k : j;
								wizardC2 [i].transform.position = new Vector3 (wizardC2 [i].CurrentBasePosition.x, minVal, wizardC2 [i].transform.position.z);
								wizardC1 [i].transform.position = new Vector3(wizardC1 [i].CurrentBasePosition.x, minVal, wizardC1 [i].transform.position.z);
							}
						} else if (j < 0 && k > 0) {
							diff = k + j;
							if (diff >= 0 && diff <= .65) {
								wizardC2 [i].transform.position = new Vector3 (wizardC2 [i].CurrentBasePosition.x, j, wizardC2 [i].transform.position.z);
								
							}
						} else if (j > 0 && k < 0) {
							diff = j + k;
							if (diff >= 0 && diff <= .65) {
								wizardC1 [i].transform.position = new Vector3 (wizardC1 [i].CurrentBasePosition.x, k, wizardC1 [i].transform.position.z);
							}
						} else if (j < 0 && k < 0) {
							//both heroes and enemies are down positioned
						
							diff = k - j;
							if (diff < 0) {
								diff *= -1;
							}
							if (diff >= 0 && diff <= .65) {
								float minVal = k < j ? k : j;
								wizardC2 [i].transform.position = new Vector3 (wizardC2 [i].CurrentBasePosition.x, minVal, wizardC2 [i].transform.position.z);
								wizardC1 [i].transform.position = new Vector3(wizardC1[i].CurrentBasePosition.x, minVal, wizardC1 [i].transform.position.z);
							}
						}
					}
				}
			}

			// Base positions are refreshed from the transforms, so the moves above become the
			// fighters' new base positions.
			foreach (WizardController hero in heroWizards) {
				if(hero != null)
					hero.CurrentBasePosition = new Vector2 (hero.transform.position.x, hero.transform.position.y);
			}

			foreach (WizardController enemy in enemies) {
				if(enemy != null)
					enemy.CurrentBasePosition = new Vector2 (enemy.transform.position.x, enemy.transform.position.y);
			}
        }
    }

	/// <summary>
	/// Returns true only for more than two fighters whose base y values change by the same step
	/// between each pair of neighbours, compared with exact float equality; null, two or fewer, or
	/// any uneven step give false. For y 2, 1, 0 both steps are 1, so true; for 2, 1, 0.5 the
	/// second step is 0.5 and it returns false at once.
	/// </summary>
	bool CheckWidthSpace(WizardController[] wizardControllers)
	{
		if (wizardControllers != null) {
			if (wizardControllers.Length > 2) {
				float diff = 0;
				bool sameVal = false;

				for (int i = 0; i < wizardControllers.Length; i++) {
					if (i + 1 < wizardControllers.Length) {
						float currentDiff = wizardControllers [i].CurrentBasePosition.y - wizardControllers [i + 1].CurrentBasePosition.y;

						if (i == 0) {
							diff = currentDiff;
							if (i + 1 == wizardControllers.Length) {
								sameVal = true;
							}
							continue;
						} else {
							
							if (currentDiff == diff) {
								sameVal = true;
								diff = currentDiff;
							} else {
								return false;
							}
						}
					} else {
						return sameVal;
					}
				}
			}
		}

		return false;
	}

    /// <summary>
    /// Builds a map from bundle code to that bundle's assets, with one entry per distinct code
    /// whose bundle is already loaded. o1348 changes both the asset name and the bundle code to
    /// o961, while the other listed ids change only the asset name, so their bundle code stays the
    /// id.
    /// </summary>
    Dictionary<string, Dictionary<string, UnityEngine.Object>> 
    LoadDataFromAssetBundle(WaveInfo data)
    {
        Dictionary<string, Dictionary<string, UnityEngine.Object>> wizardControllersAssets = new Dictionary<string, Dictionary<string, UnityEngine.Object>>();
        if (data.characters != null && data.characters.Length > 0)
        {
            for (int i = 0; i < data.characters.Length; i++)
            {
                string assetName = data.characters[i].id;
                string bundlecode = data.characters[i].id;

                if (bundlecode.Equals("o1348")) {
                    assetName = "o961";
                    bundlecode = "o961";
                }
                else if (bundlecode.Equals("o1160")) {
                    assetName = "Cinnamon";
                }else if (bundlecode.Equals("o1314")) {
                    assetName = "o1160";
                } else if (bundlecode.Equals("o1187")) {
                    assetName = "Fire Count";
                } else if (bundlecode.Equals("o1206")) {
                    assetName = "Hunson Abadeer";
                } else if (bundlecode.Equals("o1233")) {
                    assetName = "Rattleball Character0023";
                }

                // Seven asset names are built from assetName: the bare name plus six fixed
                // suffixes.
                List<string> assetNames = new List<string>();
                assetNames.Add(assetName);
                assetNames.Add(assetName + ".atlas");
                assetNames.Add(assetName + ".skel");
                assetNames.Add(assetName + "_SkeletonData");
                assetNames.Add(assetName + "_Controller");
                assetNames.Add(assetName + "_Material");
                assetNames.Add(assetName + "_Atlas");

                // For o1093 and o1230 the _Material name is swapped for three other names, giving
                // nine in all.
                if (bundlecode.Equals("o1093") || bundlecode.Equals("o1230")) {
                    assetNames.Remove (assetName + "_Material");
                    assetNames.Add (assetName + "_" + assetName);
                    assetNames.Add (assetName + "2");
                    assetNames.Add (assetName + "_" + assetName + "2");
                }

                Dictionary<string, UnityEngine.Object> localDict = new Dictionary<string, UnityEngine.Object>();

                // Whether the bundle is cached or not, a loaded bundle is read now and an unloaded
                // one is loaded in a coroutine and left out of the returned map. Each unloaded
                // character starts its own load, so two characters with the same code start two
                // loads.
                if (Assets.Instance.IsBundleCached(bundlecode))
                {
                    if (Assets.Instance.IsBundleLoaded(bundlecode))
                    {
                        localDict = GetAssets(assetNames, bundlecode);
                    }
                    else
                    {
                        // The bundle loads asynchronously, after the fighters are spawned, so
                        // nothing is stored for it here; once it has loaded, its assets are given
                        // to the spawned fighters of this id.
                        StartCoroutine(Assets.Instance.LoadBundle(bundlecode, () =>
                        {
                            SetLateBundleAssets(bundlecode, GetAssets(assetNames, bundlecode));
                        }));
                        continue;
                    }
                }
                else
                {
                    if (Assets.Instance.IsBundleLoaded(bundlecode))
                    {
                        localDict = GetAssets(assetNames, bundlecode);
                    }
                    else
                    {
                        StartCoroutine(Assets.Instance.LoadBundle(bundlecode, () =>
                        {
                            SetLateBundleAssets(bundlecode, GetAssets(assetNames, bundlecode));
                        }));
                        continue;
                    }
                }

                // For a repeated bundle code only the first character's assets are kept.
                if (!wizardControllersAssets.ContainsKey(bundlecode))
                {
                    wizardControllersAssets.Add(bundlecode, localDict);
                }
            }
        }
        return wizardControllersAssets;
    }

    /// <summary>
    /// Gives a bundle that finished loading after spawning to the fighters already spawned from
    /// it, as SpawnCharacters does for a bundle that was loaded in time.
    /// </summary>
    void SetLateBundleAssets(string bundlecode, Dictionary<string, UnityEngine.Object> assets)
    {
        if (assets == null)
            return;
        // Passing true also finds inactive fighters under this object. o1348 is mapped to o961 as
        // in LoadDataFromAssetBundle, the only remap there that changes the bundle code. Treasure
        // chests are skipped, and the animator is initialized again once the data is set.
        foreach (WizardController fighter in GetComponentsInChildren<WizardController>(true))
        {
            string id = fighter.id == "o1348" ? "o961" : fighter.id;
            if (id == bundlecode && !fighter.IsTreasureChest)
            {
                setDataToCharacter(fighter, assets);
                fighter.skAnimator.Initialize(true);
            }
        }
    }

    /// <summary>
    /// Looks up each name in the bundle and stores the result under that name, null results
    /// included. Dictionary.Add throws on a repeated key, so the names in data must be distinct.
    /// </summary>
    Dictionary<string, UnityEngine.Object> GetAssets(List<string> data, string id)
    {
        Dictionary<string, UnityEngine.Object> localDict = new Dictionary<string, UnityEngine.Object>();
        for (int j = 0; j < data.Count; j++)
        {
            UnityEngine.Object obj = Assets.Instance.GetAssetFromBundle(id, data[j]);
            localDict.Add(data[j], obj);
        }
        if (localDict.Count == data.Count)
        {
            return localDict;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Adds one Use count to each regular quest whose category is oc52 and whose object id matches
    /// id. When several quests match, each gets one count, and a null quest list does nothing.
    /// </summary>
    private void RegularQuestTrigger(string id) {
        List<DailyQuestActivity> questsActivities = SessionDb.DB.questsActivities;
        if (questsActivities != null) {
            List<DailyQuestActivity> itemQuests = questsActivities.FindAll((DailyQuestActivity al) => {
                return al.questObjectCategory == "oc52";
            });
            if (itemQuests != null) {
                for (int i = 0; i < itemQuests.Count; i++) {
                    DailyQuestActivity item = itemQuests[i];
                    if (item.questObjectId == id) {
                        QuestController.Instance.AddCountForTypeRegular (QuestActivity.Use,
                            1, "oc52", item.id);
                    }
                }
            }
        }
    }
}
