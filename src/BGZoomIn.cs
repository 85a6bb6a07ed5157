/*
 * Configures the main and background cameras for the device's aspect ratio, chooses the background
 * bundle codes a battle uses, and paints four sprite renderers from those bundles or from built-in
 * Resources sprites. Start sets backgroundBundleName from the combat type and, when a battle code
 * exists, fills bgList with one code per wave. UpdateBackground then reads the entry for
 * arenaManager.currentWaveID, so Start must have run before any reload. Wave completion drives
 * StartZoomOut and a black fade. The animator is paused and resumed around the start and game-over
 * dialogues, and camera shakes return both cameras to the positions captured in StartTheGame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.EventSystems;

public class BGZoomIn : MonoBehaviour {

	public Camera mainCamera;
	public Camera bgCamera;
	public Animator bgAnimator;
	/// <summary>
	/// Found in Start, so it is still null during Awake and in anything Awake calls.
	/// </summary>
	ArenaManager arenaManager;
	public SpriteRenderer BGSprite;
	public SpriteRenderer BGInSprite;
	public SpriteRenderer DarkSprite;
	public SpriteRenderer ArenaBGSprite;
	public SpriteRenderer BackDropSprite;
	/// <summary>
	/// Current background code; Start sets it, and GetAllBGsforBattle and ShowGameOverDialogues
	/// overwrite it with each new pick.
	/// </summary>
	public string backgroundBundleName;
	/// <summary>
	/// Pool for random picks; it needs at least one entry whenever a pick is taken from it, or
	/// there is nothing to index.
	/// </summary>
	public string[] bgNamesForPvp;
	public Image blackScreenForWave;
	GameManager gameManager;
	/// <summary>
	/// Background code per wave, indexed by wave ID; it stays empty when no battle code is known,
	/// and UpdateBackground then uses backgroundBundleName.
	/// </summary>
	List<string> bgList = new List<string> ();
	private bool isShaking;
	/// <summary>
	/// Captured in StartTheGame; a finished shake tweens the cameras back to these positions.
	/// </summary>
	private Vector3 originalMainCameraPosition = Vector3.zero;
	private Vector3 originalBGCameraPosition = Vector3.zero;

	void Awake () {
		bgAnimator = GetComponent<Animator>();
		bgAnimator.enabled = false;
		// iPhone 4/5 and Android get identical camera values; every other ratio gets wider views
		// (16 and 7.15) and a lower main camera (y 9 instead of 11).
		if (Utility.AspectRatio == EAspectRatio.IPhone5 || Utility.AspectRatio == EAspectRatio.IPhone4) {
			mainCamera.orthographicSize = 12.77f;
			mainCamera.transform.localPosition = new Vector3 (0.0f, 11.0f, -10.0f);
			bgCamera.orthographicSize = 5.15f;
			bgCamera.transform.localPosition = new Vector3 (0.05f, -1.8f, -10.0f);
			bgAnimator.enabled = true;
			bgAnimator.Play ("iPhoneIdle", 0);
		} else if (Utility.AspectRatio == EAspectRatio.Android) {
			mainCamera.orthographicSize = 12.77f;
			mainCamera.transform.localPosition = new Vector3 (0.0f, 11.0f, -10.0f);
			bgCamera.orthographicSize = 5.15f;
			bgCamera.transform.localPosition = new Vector3 (0.05f, -1.8f, -10.0f);
			bgAnimator.enabled = true;
			bgAnimator.Play ("iPhoneIdle", 0);
		} else {
			mainCamera.orthographicSize = 16.0f;
			mainCamera.transform.localPosition = new Vector3 (0.0f, 9.0f, -10.0f);
			bgCamera.orthographicSize = 7.15f;
			bgCamera.transform.localPosition = new Vector3 (0.05f, -1.8f, -10.0f);
			bgAnimator.enabled = true;
			bgAnimator.Play ("iPadIdle", 0);
		}
		// Outside the first scene the door-finished handling runs at once, playing the sound and
		// setting the aspect trigger, instead of waiting for the door event hooked in Start.
		if (!GameManager.Instance.isFirstScene) {
			DoorAnimationFinished (Scenes.Combat);
		}
	}

	void Start () {
		gameManager = GameManager.Instance;
		arenaManager = FindObjectOfType<ArenaManager> ();
		arenaManager.OnWaveCompleted += ArenaManager_OnWaveCompleted;
		// Normal combat takes the first configured background code and falls back to a random pool
		// entry when combatInfo lists none.
		if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat) {
			bool seltDefaultValue = true;
			if (arenaManager.combatInfo != null && arenaManager.combatInfo.backgroundCodes != null && arenaManager.combatInfo.backgroundCodes.Length > 0) {
				backgroundBundleName = arenaManager.combatInfo.backgroundCodes [0];
				seltDefaultValue = false;
			}
			if (seltDefaultValue) {
				backgroundBundleName = bgNamesForPvp [Random.Range (0, bgNamesForPvp.Length)];
			}
		} else if (GameManager.Instance.CombatType == CombatGamePlayType.DirectCombat) {
			// The session code is consumed and cleared so that a later battle does not pick it up
			// again.
			backgroundBundleName = SessionDb.DB.BGCode;
			SessionDb.DB.BGCode = null;
		} else if (GameManager.Instance.CombatType == CombatGamePlayType.PVPCombat || GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat || GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {
			backgroundBundleName = bgNamesForPvp [Random.Range (0, bgNamesForPvp.Length)];
		}
		bgList.Clear ();
		// With a known battle code, bgList gets the current code for the first wave plus one pick
		// per further enemy entry, so 3 enemies give 3 codes. Each pick comes from
		// GetAllBGsforBattle, differs from the previous one when another code exists, and leaves
		// backgroundBundleName at the last wave's code.
		if (GameDb.DB != null && RewardsHandler.Instance != null && !string.IsNullOrEmpty (RewardsHandler.Instance.battleCode)) {
			CombatInfo combatDetails = GameDb.DB.GetCombatById (RewardsHandler.Instance.battleCode).Duplicate () as CombatInfo;
			bgList.Add (backgroundBundleName);
			for (int i = 0; i < combatDetails.enemies.Length - 1; i++) {
				string bgCode = GetAllBGsforBattle ();
				bgList.Add (bgCode);
			}
		}
		// Elsewhere only StartZoomOut and ShowGameOverDialogues start UpdateBackground.
		if (GameManager.Instance.isFirstScene) {
			StartCoroutine (UpdateBackground ());
		}
		UIManager.Instance.DoorManagerInstance.OnFullDoorOpened += DoorAnimationFinished;
	}

	/// <summary>
	/// Skips the zoom-out and fade on the last wave; with 3 enemy entries and currentWaveID 2, 2 +
	/// 1 equals 3 and nothing runs.
	/// </summary>
	private void ArenaManager_OnWaveCompleted (int waveID) {
		if (arenaManager.currentWaveID + 1 != arenaManager.combatInfo.enemies.Length) {
			StartZoomOut ();
			StartCoroutine (BlackScreenFadeInOut ());
		}
	}

	IEnumerator UpdateBackground () {
		// Starts from the fallback code when no name is set, then the per-wave entry overrides it;
		// bgList must then hold an entry for currentWaveID.
		string bgCode = !string.IsNullOrEmpty (backgroundBundleName) ? backgroundBundleName : "o122";
		string[] assetNames = new string[] { "Arena", "BG", "Overlay", "BackDrop" };
		if (arenaManager != null && bgList != null && bgList.Count > 0) {
			bgCode = bgList [arenaManager.currentWaveID];
		}
		// Bundle textures are used only when the bundle is both cached and loaded; every other
		// case falls back to the Resources sprites.
		if (Assets.Instance != null) {
			if (Assets.Instance.IsBundleCached (bgCode)) {
				if (Assets.Instance.IsBundleLoaded (bgCode)) {
					GetAssets (assetNames, bgCode, bgList);
				} else {
					setDefaultTexturesToGameplayBg ();
				}
			} else {
				setDefaultTexturesToGameplayBg ();
			}
		} else {
			setDefaultTexturesToGameplayBg ();
		}
		// Yields once at the end, after all the work has already happened synchronously.
		yield return null;
	}

	/// <summary>
	/// Loads the four layers from Resources under BGScenes/code/layer name, with the same
	/// layer-to-renderer mapping as setBackground.
	/// </summary>
	void setDefaultTexturesToGameplayBg () {
		string bundleCode = "o122";
		ArenaBGSprite.sprite = TryAndLoadSprite ("BGScenes/" + bundleCode + "/Arena");
		BGInSprite.sprite = TryAndLoadSprite ("BGScenes/" + bundleCode + "/BG");
		BGSprite.sprite = TryAndLoadSprite ("BGScenes/" + bundleCode + "/Overlay");
		BackDropSprite.sprite = TryAndLoadSprite ("BGScenes/" + bundleCode + "/BackDrop");
	}

	/// <summary>
	/// Builds one texture array per code in BattleBgList, or a single array for bgCode when the
	/// list is empty, with slots ordered like data; a missing asset or one that is not a Texture2D
	/// leaves a null slot.
	/// </summary>
	void GetAssets (string[] data, string bgCode, List<string> BattleBgList) {
		List<Texture2D[]> tex2dList = new List<Texture2D[]> ();
		if (BattleBgList != null && BattleBgList.Count > 0) {
			for (int i = 0; i < BattleBgList.Count; i++) {
				Texture2D[] tex2d = new Texture2D[data.Length];
				for (int j = 0; j < data.Length; j++) {
					tex2d [j] = Assets.Instance.GetAssetFromBundle (BattleBgList [i], data [j]) as Texture2D;
				}
				tex2dList.Add (tex2d);
			}
		} else {
			Texture2D[] tex2d = new Texture2D[data.Length];
			for (int j = 0; j < data.Length; j++) {
				tex2d [j] = Assets.Instance.GetAssetFromBundle (bgCode, data [j]) as Texture2D;
			}
			tex2dList.Add (tex2d);
		}
		if (arenaManager != null) {
			// Indexed by the current wave; with no per-wave list the single entry is used.
			setBackground (tex2dList [Mathf.Min (arenaManager.currentWaveID, tex2dList.Count - 1)]);
		}
		// After the game ends, every per-wave bundle, or the single bundle when there is no
		// per-wave list, is unloaded once the current background has been applied.
		if (arenaManager.isGameOver) {
			if (BattleBgList != null && BattleBgList.Count > 0) {
				for (int i = 0; i < BattleBgList.Count; i++) {
					Assets.Instance.UnloadBundle (BattleBgList [i]);
				}
			} else {
				Assets.Instance.UnloadBundle (bgCode);
			}
		}
	}

	/// <summary>
	/// Routes each texture by its asset name, not its slot: Arena, BG, Overlay and BackDrop go to
	/// ArenaBGSprite, BGInSprite, BGSprite and BackDropSprite. Null or unmatched entries leave the
	/// renderer's current sprite, and each new sprite covers the whole texture with a centred pivot
	/// at 100 pixels per unit.
	/// </summary>
	void setBackground (Texture2D[] obj = null) {
		if (obj != null && obj.Length > 0) {
			for (int i = 0; i < obj.Length; i++) {
				if (obj [i] != null) {
					string targetName = obj [i].name;
					switch (targetName) {
					case "Arena":
						ArenaBGSprite.sprite = Sprite.Create (obj [i], new Rect (0, 0, obj [i].width, obj [i].height), Vector2.one * 0.5f, 100.0f);
						break;

					case "BG":
						BGInSprite.sprite = Sprite.Create (obj [i], new Rect (0, 0, obj [i].width, obj [i].height), Vector2.one * 0.5f, 100.0f);
						break;

					case "Overlay":
						BGSprite.sprite = Sprite.Create (obj [i], new Rect (0, 0, obj [i].width, obj [i].height), Vector2.one * 0.5f, 100.0f);
						break;

					case "BackDrop":
						BackDropSprite.sprite = Sprite.Create (obj [i], new Rect (0, 0, obj [i].width, obj [i].height), Vector2.one * 0.5f, 100.0f);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Tries the same Resources load twice, logging each miss, and returns null after the second so
	/// the caller clears that renderer's sprite.
	/// </summary>
	Sprite TryAndLoadSprite (string path) {
		Sprite sprite = Resources.Load<Sprite> (path);
		if (sprite != null) {
			return sprite;
		}
		Debug.LogFormat ("<BGZoomIn> TryAndLoadSprite : Sprite not loaded ({0})", path);
		sprite = Resources.Load<Sprite> (path);
		if (sprite != null) {
			return sprite;
		}
		Debug.LogFormat ("<BGZoomIn> TryAndLoadSprite : Sprite again not loaded ({0})", path);
		return null;
	}

	/// <summary>
	/// Plays this object's AudioSource clip for any scene; only Combat also sets an animator
	/// trigger.
	/// </summary>
	public void DoorAnimationFinished (Scenes sceneId = Scenes.Combat) {
		AudioSource source = GetComponent<AudioSource> ();
		ATSoundManager.Instance.PlaySound (source, source.clip);
		if (sceneId == Scenes.Combat) {
			if (Utility.AspectRatio == EAspectRatio.IPhone5 || Utility.AspectRatio == EAspectRatio.IPhone4) {
				bgAnimator.SetTrigger ("iPhone");
			} else if (Utility.AspectRatio == EAspectRatio.Android) {
				bgAnimator.SetTrigger ("iPhone");
			} else if (Utility.AspectRatio == EAspectRatio.IPad) {
				bgAnimator.SetTrigger ("iPad");
			} else {
				// Remaining ratios get the iPhoneX trigger only for screens wider than 2000 pixels
				// or the listed ratios; otherwise no trigger is set.
				if (Screen.width > 2000 || Utility.AspectRatio == EAspectRatio.IPhoneX	|| Utility.AspectRatio == EAspectRatio.OnePlus6 || Utility.AspectRatio == EAspectRatio.MiNote5Pro) {
					bgAnimator.SetTrigger ("iPhoneX");
				}
			}
		}
	}

	/// <summary>
	/// Only wave 0 starts the arena. Positions are captured after the animator stops, so later
	/// shakes return to where the intro left the cameras.
	/// </summary>
	public void StartTheGame () {
		if (arenaManager.currentWaveID == 0) {
			arenaManager.StartGame ();
		}
		bgAnimator.enabled = false;
		originalMainCameraPosition = mainCamera.transform.localPosition;
		originalBGCameraPosition = bgCamera.transform.localPosition;
	}

	/// <summary>
	/// Pauses the background animator while battle-start dialogues play;
	/// OnFinishedBattleStartDialogues resumes it and removes itself from LastDialogueRemoved.
	/// </summary>
	public void ShowDialogue () {
		if (!string.IsNullOrEmpty (RewardsHandler.Instance.battleCode)) {
			List<DialogueData> dicDialogs = Utility.IsDialogueAvailable (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, DialogueData.DialogueTime.BattleStart);
			if (dicDialogs != null && dicDialogs.Count > 0) {
				UIManager.Instance.DialogueControllerInstance.AddDialougedata (dicDialogs);
				bgAnimator.enabled = false;
				UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += OnFinishedBattleStartDialogues;
				UIManager.Instance.DialogueControllerInstance.ShowDialogue ();
				arenaManager.isDialougVisible = true;
			}
		}
	}

	/// <summary>
	/// Reloads the background for the current wave before triggering the ZoomOut animation.
	/// </summary>
	public void StartZoomOut () {
		StartCoroutine (UpdateBackground ());
		bgAnimator.enabled = true;
		bgAnimator.SetTrigger ("ZoomOut");
	}

	public void ShowGameOverDialogues () {
		if (arenaManager.isGameOver) {
			// A Right-team win counts as a defeat. With no dialogue for that moment, GameplayUI is
			// told at once that the zoom finished; otherwise it is told after the last dialogue.
			DialogueData.DialogueTime dialogueTime = DialogueData.DialogueTime.AfterBattleVictory;
			if (arenaManager.winningTeam == WizardController.Team.Right) {
				dialogueTime = DialogueData.DialogueTime.AfterBattleDefeat;
			}
			List<DialogueData> dicDialogs = Utility.IsDialogueAvailable (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, dialogueTime);
			if (dicDialogs != null && dicDialogs.Count > 0) {
				UIManager.Instance.DialogueControllerInstance.AddDialougedata (dicDialogs);
				UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += OnFinishedBattleOverDialogues;
				UIManager.Instance.DialogueControllerInstance.ShowDialogue ();
				arenaManager.isDialougVisible = true;
			} else {
				FindObjectOfType<GameplayUI> ().OnZoomFinished ();
			}
		} else {
			// Between waves a new wave is created and a background other than the current one is
			// drawn; when no code is configured or every code equals the current one, the code and
			// sprites stay unchanged.
			arenaManager.NewWaveCreated ();
			string[] bgList = System.Array.FindAll<string> (arenaManager.combatInfo.backgroundCodes ?? new string[0], (string bg) => {
				return bg != backgroundBundleName;
			});
			if (bgList != null && bgList.Length > 0) {
				backgroundBundleName = bgList [Random.Range (0, bgList.Length)];
				StartCoroutine (UpdateBackground ());
			}
		}
	}

	/// <summary>
	/// Picks a random configured code other than the current one and stores it as the new current
	/// code, so while an alternative exists no code repeats back-to-back. With codes A and B and
	/// current A the result is B; with only A configured, A is returned.
	/// </summary>
	string GetAllBGsforBattle () {
		string[] bgList = System.Array.FindAll<string> (arenaManager.combatInfo.backgroundCodes ?? new string[0], (string bg) => {
			return bg != backgroundBundleName;
		});
		if (bgList != null && bgList.Length > 0) {
			backgroundBundleName = bgList [Random.Range (0, bgList.Length)];
		}
		return backgroundBundleName;
	}

	void OnFinishedBattleStartDialogues () {
		bgAnimator.enabled = true;
		UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinishedBattleStartDialogues;
		arenaManager.isDialougVisible = false;
	}

	/// <summary>
	/// Mirrors OnFinishedBattleStartDialogues, then reports the zoom as finished to GameplayUI.
	/// </summary>
	void OnFinishedBattleOverDialogues () {
		bgAnimator.enabled = true;
		UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinishedBattleOverDialogues;
		arenaManager.isDialougVisible = false;
		FindObjectOfType<GameplayUI> ().OnZoomFinished ();
	}

	/// <summary>
	/// Color.Lerp clamps its factor to 0..1, so the overlay fades in over the first second and out
	/// over the next: half black at 0.5 s, fully black at 1.0 s when fading out begins, half black
	/// again at 1.5 s, and hidden after 2 s.
	/// </summary>
	IEnumerator BlackScreenFadeInOut () {
		float time = 2.0f;
		float currentTime = 0.0f;
		blackScreenForWave.gameObject.SetActive (true);
		while (currentTime < time) {
			currentTime += Time.deltaTime;
			if (currentTime < time / 2) {
				blackScreenForWave.color = Color.Lerp (Color.clear, Color.black, currentTime);
			} else {
				blackScreenForWave.color = Color.Lerp (Color.black, Color.clear, currentTime - 1.0f);
			}
			yield return null;
		}
		blackScreenForWave.gameObject.SetActive (false);
	}

	public void DisableAnimator () {
		bgAnimator.enabled = false;
	}

	void OnDestroy () {
		if (gameManager != null) {
		}
		// Detaches the battle-over and door handlers so the singletons no longer call into this
		// destroyed object.
		if (UIManager.Instance != null) {
			UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinishedBattleOverDialogues;
			UIManager.Instance.DoorManagerInstance.OnFullDoorOpened -= DoorAnimationFinished;
		}
	}

	public void ShakeCamera (Constants.Shake shakeType) {
		shakeType = Constants.Shake.None;
		if (shakeType == Constants.Shake.None || isShaking) {
			return;
		}
		// A big shake lasts 0.75 s with strength 0.75, any other 0.375 s with strength 0.375, both
		// with vibrato 15 and no randomness.
		Sequence s = DOTween.Sequence ();
		if (shakeType == Constants.Shake.Big) {
			s.Append (mainCamera.DOShakePosition (0.75f, 0.75f, 15, 0f));
		} else {
			s.Append (mainCamera.DOShakePosition (0.375f, 0.375f, 15, 0f));
		}
		// While shaking, the background camera is parented to the main camera so both move
		// together, and isShaking blocks overlapping shakes.
		s.OnStart (() => {
			isShaking = true;
			bgCamera.transform.SetParent (mainCamera.transform);
		});
		// The background camera returns to this object, then both cameras tween back in turn,
		// 0.125 s each, to the positions from StartTheGame; SetUpdate(true) makes both sequences
		// ignore the time scale, and isShaking clears only after the return.
		s.OnComplete (() => {
			bgCamera.transform.SetParent (transform, true);
			Sequence s2 = DOTween.Sequence ();
			s2.Append (mainCamera.transform.DOLocalMove (originalMainCameraPosition, 0.125f, false));
			s2.Append (bgCamera.transform.DOLocalMove (originalBGCameraPosition, 0.125f, false));
			s2.SetEase (Ease.Linear).SetUpdate (true).Play ();
			s2.OnComplete (() => {
				isShaking = false;
			});
		});
		s.SetUpdate (true).Play ();

	}
}
