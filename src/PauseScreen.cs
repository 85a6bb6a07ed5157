/*
 * Drives the in-battle pause panel. On Start it copies the sound manager's volumes and mute flags
 * into two sliders, labels and background sprites, and while the tutorial is unfinished it hides
 * the quit button and moves the continue button. The mute buttons flip ATSoundManager's flags,
 * save them to PlayerPrefs and swap the sprite and slider state to match. Resume and quit both
 * save the slider values first. Quit then fires one analytics event, chosen by combat type, before
 * calling ArenaManager.Quit. The mute actions use sprites that Start loads, so Start must run
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class PauseScreen : MonoBehaviour
{
	public Image soundBG;
	public Image musicBG;
	public Slider soundSlider;
	public Slider musicSlider;
	public Text soundMuteText;
	public Text musicMuteText;
	public Text versionText;

	/// <summary>
	/// Looked up once in Start. ResumeAction checks it for null; QuitAction and the analytics
	/// helpers use it directly.
	/// </summary>
	private ArenaManager arenaManager;
	/// <summary>
	/// These four sprites are loaded in Start. Each gray one is shown while its channel is muted.
	/// </summary>
	private Sprite soundBGNormal;
	private Sprite soundBGGray;
	private Sprite musicBGNormal;
	private Sprite musicBGGray;

	public GameObject quitButton;
	public GameObject continueButton;

	#region UNITY_CALLBACKS
	void Start ()
	{
		soundBGNormal = Resources.Load<Sprite> ("Images/UI/soundBG");
		soundBGGray = Resources.Load<Sprite> ("Images/UI/soundBG_gray");
		musicBGNormal = Resources.Load<Sprite> ("Images/UI/musicBG");
		musicBGGray = Resources.Load<Sprite> ("Images/UI/musicBG_gray");
		arenaManager = FindObjectOfType<ArenaManager> ();
		soundSlider.value = ATSoundManager.Instance.SoundVol;
		musicSlider.value = ATSoundManager.Instance.MusicVol;
		// The label names what the button will do, so an unmuted channel shows the "muteOn" text.
		// A muted channel gets the gray sprite and a disabled slider, so its volume cannot be
		// dragged while silent.
		if (!ATSoundManager.Instance.SoundMute)
		{
			soundMuteText.text = LocalizationManager.Instance.GetText ("muteOn");
			soundBG.sprite = soundBGNormal;
			soundSlider.enabled = true;
		} 
		else
		{
			soundMuteText.text = LocalizationManager.Instance.GetText ("muteOff");
			soundBG.sprite = soundBGGray;
			soundSlider.enabled = false;
		}
		
		if (!ATSoundManager.Instance.MusicMute)
		{
			musicMuteText.text = LocalizationManager.Instance.GetText ("muteOn");
			musicBG.sprite = musicBGNormal;
			musicSlider.enabled = true;
		}
		else
		{
			musicMuteText.text = LocalizationManager.Instance.GetText ("muteOff");
			musicBG.sprite = musicBGGray;
			musicSlider.enabled = false;
		}

		// The font is applied only when Utility returns one; otherwise both labels keep the font
		// set on them in the scene.
		if (Utility.GetFont () != null)
		{
			musicMuteText.font = Utility.GetFont ();
			soundMuteText.font = Utility.GetFont ();
		}

		// The version label is optional on this panel, hence the null check.
		if (versionText != null) {
			versionText.text = GameManager.Instance.currentGameVersion;
		}

		if(!TutorialController.Instance.sessionInfo.IsTutorialCompleted){
			// For the tutorial user, we cannot give them an option to quit.
			// Also, the option to resume must be in the center to highlight it.
			quitButton.SetActive (false);
			// With quit hidden, continue is moved to x 0 and y -445, measured from its anchor.
			continueButton.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, -445f);
		}
	}
	#endregion

	#region PUBLIC_EVENTS
	/// <summary>
	/// Toggles from the current flag. The "Sound" pref stores 1 for muted and 0 for playing,
	/// matching the flag after the toggle. The tap sound is played before the flag changes.
	/// </summary>
	public void MuteSoundAction ()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);
		if (ATSoundManager.Instance.SoundMute)
		{
			soundMuteText.text = LocalizationManager.Instance.GetText ("muteOn");
			soundBG.sprite = soundBGNormal;
			ATSoundManager.Instance.SoundMute = false;
			PlayerPrefs.SetInt ("Sound", 0);
			soundSlider.enabled = true;
		} else
		{
			soundMuteText.text = LocalizationManager.Instance.GetText ("muteOff");
			soundBG.sprite = soundBGGray;
			ATSoundManager.Instance.SoundMute = true;
			PlayerPrefs.SetInt ("Sound", 1);
			soundSlider.enabled = false;
		}
	}

	/// <summary>
	/// Mirrors MuteSoundAction for music, using the "Music" pref with the same 1 for muted and 0
	/// for playing.
	/// </summary>
	public void MuteMusicAction ()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);
		if (ATSoundManager.Instance.MusicMute)
		{
			musicMuteText.text = LocalizationManager.Instance.GetText ("muteOn");
			musicBG.sprite = musicBGNormal;
			ATSoundManager.Instance.MusicMute = false;
			PlayerPrefs.SetInt ("Music", 0);
			musicSlider.enabled = true;
		} else
		{
			musicMuteText.text = LocalizationManager.Instance.GetText ("muteOff");
			musicBG.sprite = musicBGGray;
			ATSoundManager.Instance.MusicMute = true;
			PlayerPrefs.SetInt ("Music", 1); 
			musicSlider.enabled = false;
		}
		// This runs after either branch has set the new MusicMute value, so the manager acts on
		// the updated flag.
		ATSoundManager.Instance.MuteUnMuteMusic ();
	}

	/// <summary>
	/// Volumes reach PlayerPrefs only here and in QuitAction; the slider handlers change the live
	/// values without saving them.
	/// </summary>
	public void ResumeAction ()
	{
		PlayerPrefs.SetFloat("MusicVol", musicSlider.value);
		PlayerPrefs.SetFloat("SoundVol", soundSlider.value);
		if (arenaManager != null)
			arenaManager.PauseGame ();
	}

	public void QuitAction ()
	{
		// Hiding the button in Start is not relied on alone; this guard also stops any other
		// caller from quitting during the tutorial.
		if(!TutorialController.Instance.sessionInfo.IsTutorialCompleted){
			return;
		}
		PlayerPrefs.SetFloat("MusicVol", musicSlider.value);
		PlayerPrefs.SetFloat("SoundVol", soundSlider.value);
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_Close_Effect);
		// The asynchronous PvP branch logs before it clears the battle and revenge ids, so its
		// event reports a revenge as "PvPRevange".
		if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {
			LogArenaLiveEventAnlytics ();
			UILocalStatus.SetBattleId (string.Empty);
			UILocalStatus.SetRevengeId (string.Empty);
		}
		else if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat) {
			// Live event combat is logged by LogPVPAnalytics. Any other combat type that is not
			// asynchronous PvP is treated as a story battle.
			LogPVPAnalytics ();
		} else {
			NormalCombat ();
		}

		// Runs after the analytics call, so the loggers read the arena's counters and wave data
		// before it quits.
		arenaManager.Quit ();
	}
	#endregion

	/// <summary>
	/// Called as the slider moves and applies the value at once; it is saved later by resume or
	/// quit.
	/// </summary>
	public void ChangeSoundVolume ()
	{
		ATSoundManager.Instance.SoundVol = soundSlider.value;
	}

	public void ChangeMusicVolume ()
	{
		// The value is stored first, and MusicVolume is then called to apply it.
		ATSoundManager.Instance.MusicVol = musicSlider.value;
		ATSoundManager.Instance.MusicVolume ();
	}

	/// <summary>
	/// Builds the "Story_Battle_Quit" event from RewardsHandler's episode and battle codes and the
	/// arena's live counters.
	/// </summary>
	private void NormalCombat()
	{
		Dictionary<string,object> data = new Dictionary<string,object>();
		data.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
		string nodeCode = RewardsHandler.Instance.battleCode;

		// A null or empty battle code is reported as node -1, so the key is always present.
		if (string.IsNullOrEmpty (nodeCode))
		{
			data.Add("currentNode", -1);
		}
		else
		{
			data.Add ("currentNode", RewardsHandler.Instance.battleCode);
		}

		// Surviving heroes equal the team size minus the dead count; for example, 5 heroes with 2
		// dead gives 3.
		data.Add("numberOfHeros", arenaManager.combatInfo.heroes.characters.Length - arenaManager.heroDeadCount );
		data.Add("totalWaves", arenaManager.enemyWizards.Count);
		data.Add("failedWave",  arenaManager.currentWaveID);

		// A battle that is already completed is reported as a replay (1); a first attempt gives 0.
		bool isNode = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
		if (isNode) {
			data.Add("isReplayMode", 1);
		} else {
			data.Add("isReplayMode", 0);
		}
		// A star value below zero marks the user as unique (1); zero or more gives 0.
		int star = Utility.GetStoryModeBattleStar (RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
		if (star < 0) {
			data.Add ("UniqueUser", 1);
		} else {
			data.Add ("UniqueUser", 0);
		}
		data.Add("bucketName", SessionDb.DB.userInfo.bucketName);
		data.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);

		AnalyticsManager.FireAnalyticsEvent ("Story_Battle_Quit", data);
	}

	/// <summary>
	/// Builds the "Live_Episode_Battle_Quit" event. The whole body sits in a try with an empty
	/// catch, so any failed lookup drops the event and QuitAction still reaches arenaManager.Quit.
	/// </summary>
	private void LogPVPAnalytics()
	{
		try{
			LiveEventsInfo eventInfo= GameDb.DB.GetLiveEventById (RewardsHandler.Instance.episodeCode);
			int charPower = 0;
			int aliveCharCount = 0;
			int enemyPower = 0;
			Dictionary<string,object> data = new Dictionary<string, object> ();
			int estimatedLevel = Utility.GetCharacterLevel ("o615", true);
			int xp = Utility.GetCharacterLevelXp (estimatedLevel + 1) - Utility.GetCharacterXp ("o615", true);
			if (xp < 0) {
				xp = 1;
			}
			int indoCount = SessionDb.DB.GetCurrentEpisodeIndex();
			// The node number is the count of finished levels in the episode before the current
			// index, plus one. For example, index 3 with 4 finished levels gives "5".
			int nodeCount = SessionDb.DB.GetFinishedLevelsInEpisode(indoCount - 1) + 1;
			aliveCharCount = SessionDb.DB.SelectedHeroesCodes.Length - arenaManager.enemyDeadCountForWaveCompletion;

			for (int i = 0; i < SessionDb.DB.SelectedHeroesCodes.Length; i++) {
				if (!string.IsNullOrEmpty (SessionDb.DB.SelectedHeroesCodes [i])) {
					charPower += SessionDb.DB.GetCharacterById (SessionDb.DB.SelectedHeroesCodes [i]).Power;
				}
			}

			for (int i = 0; i < SessionDb.DB.enemies.Length; i++) {
				enemyPower += SessionDb.DB.enemies [i].Power;
			}

			data.Add("currentPlayerLevel", estimatedLevel.ToString());
			data.Add("currentEpisodeName", indoCount.ToString());
			data.Add("currentNode", nodeCount.ToString());
			data.Add("liveEventChapterName", RewardsHandler.Instance.episodeCode);
			data.Add("liveEventChapterNode", SessionDb.DB.liveEventBattleNode.ToString());
			data.Add("bucketName", SessionDb.DB.userInfo.bucketName);
			data.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
			// The event's name, start and duration are added only when the lookup found the live
			// event; the other keys are sent either way.
			if (eventInfo != null) {
				data.Add("liveEventName", eventInfo.name);
				data.Add("startDuration", eventInfo.eventStartDate);
				data.Add("eventDuration", eventInfo.timeForEvent);
			}
			float timeTaken = StopWatchManager.Instance.StopAndGetTime ("BattleTime");

			AnalyticsManager.FireAnalyticsEvent ("Live_Episode_Battle_Quit", data);
		}catch(System.Exception){

		}
	}

	/// <summary>
	/// Builds the PvP quit event for asynchronous arena battles. Like LogPVPAnalytics, its empty
	/// catch means any failure just skips the event.
	/// </summary>
	private void LogArenaLiveEventAnlytics()
	{
		try{
			ArenaInfo arenaInfo = SessionDb.DB.GetArenaById (RewardsHandler.Instance.episodeCode);
			Dictionary<string,object> data = new Dictionary<string, object> ();
			List<CharacterInfo> allChars = SessionDb.DB.GetAllCharacters ().ToList ();
			string[] charIds = arenaInfo.liveEventCharList.ToArray ();
			// An arena with an empty live-event character list falls back to the player's selected
			// heroes for the hero count and power.
			if (charIds != null && charIds.Length == 0) {
				charIds = SessionDb.DB.SelectedHeroesCodes;
			}
			// Keeps only the characters whose id is among charIds; duplicate ids in charIds do not
			// add extra entries.
			List<CharacterInfo> availableChars = allChars.Where (charInfo => charIds.Contains (charInfo.id)).ToList ();
			int estimatedLevel = Utility.GetCharacterLevel ("o615", true);
			int xp = Utility.GetCharacterLevelXp (estimatedLevel + 1) - Utility.GetCharacterXp ("o615", true);
			if (xp < 0) {
				xp = 1;
			}
				
			int diceAssignedToHero = SessionDb.DB.GetAllTreasureDice ().Count ();

			data.Add ("arenaLiveEventID", arenaInfo.id);
			data.Add ("arenaLiveEventName", arenaInfo.name);
			data.Add ("numberOfHeroes", charIds.Length);
			data.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());

			Dictionary<string, string> heroData = new Dictionary<string, string> ();
			for (int i = 0; i < availableChars.Count; i++) {
				heroData.Add ("name_" + availableChars [i].id, availableChars [i].name);
				heroData.Add ("level_" + availableChars [i].id, availableChars [i].Level.ToString ());
				if ((availableChars [i].tresureChest != null) && (availableChars [i].tresureChest.Count > 0)) {
					heroData.Add ("diceAssignedStatus_" + availableChars [i].id, "1");
					diceAssignedToHero++;
				} else {
					heroData.Add ("diceAssignedStatus_" + availableChars [i].id, "0");
				}
			}

			float timeTaken = StopWatchManager.Instance.StopAndGetTime ("BattleTime");
			data.Add("currentPlayerLevel", estimatedLevel.ToString());
			data.Add ("totalNumberOfHeroes", charIds.Length.ToString());

			CharacterInfo[] teamHeroes = new CharacterInfo[charIds.Length];
			float playerPower = 0;
			// Empty slots are skipped and leave a null in teamHeroes. For example, powers 100 and
			// 250 plus one empty slot give 350.
			for (int i = 0; i < charIds.Length; i++) {
				if (!string.IsNullOrEmpty (charIds [i])) {
					teamHeroes [i] = SessionDb.DB.GetCharacterById (charIds [i]);
					playerPower += teamHeroes [i].Power;
				}
			}
			if(SessionDb.DB != null){
				data.Add("bucketName", SessionDb.DB.userInfo.bucketName);
				data.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
			}
			data.Add ("playerPowerValue", playerPower.ToString());
			// An empty stored battle id reports the fight as "PvPAttack"; any stored id reports it
			// as "PvPRevange".
			if (string.IsNullOrEmpty (UILocalStatus.GetBattleId ())) {
				data.Add ("drivenType", "PvPAttack");
			} else {
				data.Add ("drivenType", "PvPRevange");
			}

			// The same data goes under one of two event names, chosen by RewardsHandler's
			// isArenaLive flag.
			if (RewardsHandler.Instance.isArenaLive) {
				AnalyticsManager.FireAnalyticsEvent ("PvP_Live_Battle_Quit", data);
			} else {
				AnalyticsManager.FireAnalyticsEvent ("PvP_Battle_Quit", data);
			}
		}catch(System.Exception){
			
		}
	}


}
