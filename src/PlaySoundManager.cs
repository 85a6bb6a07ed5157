/*
 * Plays the game's sound effects and switches the background music between scenes. Callers pass a
 * Sound_Effect value to PlaySoundsForType, which maps it to an inspector-assigned clip and plays
 * it on the effects source through ATSoundManager. Music uses a separate source and changes only
 * when the door transition reports a full open: AddDoorOpenObserver subscribes
 * DoorAnimationFinished to that event, so it must run after GameManager has its uiManager and door
 * manager, and OnDestroy removes the subscription. The instance is found on the GameManager
 * object, and the component is added there if it is missing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

///<summary>
/// PlaySoundManager manages the Background music and Sound effects in the game.
///</summary>
public class PlaySoundManager : MonoBehaviour
{
	/// <summary>
	/// Every value has a matching case in PlaySoundsForType; a new value needs its own case and
	/// clip field, or it plays nothing.
	/// </summary>
	public enum Sound_Effect
	{
		Button_Tap_Effect,
		Green_Button_Effect,
		Select_Squad_Effect,
		Tap_Battle_Effect,
		Tap_Close_Effect,
		Tap_General_Effect,
		Tap_Play_Effect,
		Door_Close_Effect,
		Door_Open_Effect,
		Episode_Open_Effect,
		Map_Open_Effect,
		Map_Flip_Effect,
		Pop_Up_Effect,
		Item_Drop_Effect,
		Item_Pick_Effect,
		Win_Cheer,
		Tricks_Drop_Effect,
		Tap_Play_Settings,
		Tap_Play_Keypad,
		Rewards_Full,
		Character_Scroll,
		Inventory_Loop,
		Collect_Rewards,
		Dialogue_Pop,
		Rewards_Timer,
		Selelct_Player,
		Tutorial_Swipe,
		Mojo_Fill,
		Collect_To_Inventory,
		BlueDice_Reward,
		Combat_Lose,
		Age_Select,
		Energy_Used
	}

	#region PlayClipSlots
	/// <summary>
	/// Effects source passed to ATSoundManager for every Sound_Effect value.
	/// </summary>
	public AudioSource audioSource;
	public AudioClip buttonTap;
	public AudioClip greenButton;
	public AudioClip selectSquad;
	public AudioClip tapBattle;
	public AudioClip tapClose;
	public AudioClip tapGeneral;
	public AudioClip tapPlay;
	public AudioClip doorClose;
	public AudioClip doorOpen;
	public AudioClip episodeWindowOpen;
	public AudioClip mapOpen;
	public AudioClip mapFlip;
	public AudioClip popUp;
	public AudioClip itemDrop;
	public AudioClip itemPick;
	public AudioClip tapSettings;
	public AudioClip tapKeypad;
	public AudioClip rewardsFull;
	public AudioClip characterIconScroll;
	public AudioClip inventoryLoop;
	public AudioClip collectRewards;
	public AudioClip dialoguePop;
	public AudioClip rewardsTimer;
	public AudioClip selectPlayer;
	public AudioClip tutorialSwipe;
	public AudioClip mojoFill;
	public AudioClip collectToInventory;
	public AudioClip blueDiceReward;
	public AudioClip combatLose;
	public AudioClip ageSelect;
	public AudioClip energyUsed;
	#endregion

	#region Background Music
	/// <summary>
	/// Separate music source; DoorAnimationFinished stops and restarts only this one.
	/// </summary>
	public AudioSource bgAudioSource;
	public AudioClip backgroundMainMenuMusic;
	/// <summary>
	/// Combat tracks are picked in rotation by SessionDb.DB.bgMusicCounter; the array must hold at
	/// least one clip, because the index is taken modulo its length.
	/// </summary>
	public AudioClip[] backgroundGamePlayMusic;
	#endregion

	#region Win And lose Effects
	public AudioClip winCheer;
	public AudioClip trickDropEffect;
	#endregion

	/// <summary>
	/// Public static, so it can also be set directly; the Instance getter fills it only when it is
	/// null.
	/// </summary>
	public static PlaySoundManager m_Instance;
    /// <summary>
    /// Cached on the first AddDoorOpenObserver call; OnDestroy uses it to unsubscribe, so it stays
    /// null if that method was never called.
    /// </summary>
    private UIManager uiManager;
    public static PlaySoundManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject GMInstance = GameObject.Find("GameManager");
				m_Instance = GMInstance.transform.GetComponent<PlaySoundManager>();
				if (m_Instance == null)
				{
					// A component added at runtime has no clips or sources assigned, so effects
					// have nothing to play until these are set.
					m_Instance = GMInstance.AddComponent<PlaySoundManager>();
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Each call adds another subscription, so calling it twice makes DoorAnimationFinished run
	/// twice per door opening. Does nothing while the door manager is absent.
	/// </summary>
	public void AddDoorOpenObserver()
	{
        if (uiManager == null)
        {
            uiManager = GameManager.Instance.uiManager;
        }
		if (uiManager.DoorManagerInstance != null)
		{
			uiManager.DoorManagerInstance.OnFullDoorOpened += DoorAnimationFinished;
		}
	}

	/// <summary>
	/// Maps the requested effect to its clip field and hands both to ATSoundManager; an integer
	/// cast outside the enum matches no case and plays nothing.
	/// </summary>
	public void PlaySoundsForType(Sound_Effect effectType)
	{
		switch (effectType)
		{
			#region SFX Play
			case Sound_Effect.Button_Tap_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.buttonTap);
					break;
			case Sound_Effect.Door_Close_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.doorClose);
				break;
			case Sound_Effect.Door_Open_Effect:
				ATSoundManager.Instance.PlaySound (this.audioSource, this.doorOpen);
				break;
			case Sound_Effect.Episode_Open_Effect:
				ATSoundManager.Instance.PlaySound (this.audioSource, this.episodeWindowOpen);
				break;
			case Sound_Effect.Green_Button_Effect:
				ATSoundManager.Instance.PlaySound (this.audioSource, this.greenButton);
				break;
			case Sound_Effect.Item_Drop_Effect:
				ATSoundManager.Instance.PlaySound (this.audioSource, this.itemDrop);
				break;
			case Sound_Effect.Item_Pick_Effect:
				ATSoundManager.Instance.PlaySound (this.audioSource, this.itemPick);
				break;
			case Sound_Effect.Map_Flip_Effect:
				ATSoundManager.Instance.PlaySound (this.audioSource, this.mapFlip);
				break;
			case Sound_Effect.Map_Open_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.mapOpen);
				break;
			case Sound_Effect.Pop_Up_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.popUp);
				break;
			case Sound_Effect.Select_Squad_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.selectSquad);
				break;
			case Sound_Effect.Tap_Battle_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.tapBattle);
				break;
			case Sound_Effect.Tap_Close_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.tapClose);
				break;
			case Sound_Effect.Tap_General_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.tapGeneral);
				break;
			case Sound_Effect.Tap_Play_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.tapPlay);
				break;
			case Sound_Effect.Win_Cheer:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.winCheer);
				break;
			case Sound_Effect.Tricks_Drop_Effect:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.trickDropEffect);
				break;
			case Sound_Effect.Tap_Play_Settings:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.tapSettings);
				break;
			case Sound_Effect.Tap_Play_Keypad:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.tapKeypad);
				break;
			case Sound_Effect.Rewards_Full:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.rewardsFull);
				break;
			case Sound_Effect.Character_Scroll:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.characterIconScroll);
				break;
			case Sound_Effect.Inventory_Loop:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.inventoryLoop);
				break;
			case Sound_Effect.Collect_Rewards:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.collectRewards);
				break;
			case Sound_Effect.Dialogue_Pop:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.dialoguePop);
				break;
			case Sound_Effect.Rewards_Timer:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.rewardsTimer);
				break;
			case Sound_Effect.Selelct_Player:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.selectPlayer);
				break;
			case Sound_Effect.Tutorial_Swipe:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.tutorialSwipe);
				break;
			case Sound_Effect.Mojo_Fill:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.mojoFill);
				break;
			case Sound_Effect.Collect_To_Inventory:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.collectToInventory);
				break;

			case Sound_Effect.BlueDice_Reward:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.blueDiceReward);
				break;

			case Sound_Effect.Combat_Lose:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.combatLose);
				break;	
		
			case Sound_Effect.Age_Select:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.ageSelect);
				break;

			case Sound_Effect.Energy_Used:
				ATSoundManager.Instance.PlaySound(this.audioSource, this.energyUsed);
				break;		
			#endregion
		}
	}

	/// <summary>
	/// Runs when the door transition finishes opening and receives the scene being entered.
	/// </summary>
	private void DoorAnimationFinished(Scenes sceneId)
	{
		// Replays whatever clip is set at this moment on the first AudioSource of this object.
		AudioSource src = this.GetComponent<AudioSource>();
		ATSoundManager.Instance.PlaySound(src, src.clip);

		// Only the main menu and combat scenes change the music; any other scene keeps the current
		// track.
		if (sceneId == Scenes.MainMenu)
		{
			this.bgAudioSource.Stop();
			ATSoundManager.Instance.PlayMusic(this.bgAudioSource, this.backgroundMainMenuMusic);
		}
		else if (sceneId == Scenes.Combat)
		{
			this.bgAudioSource.Stop();
			
            // Example: with three combat tracks and a counter of 4, track 4 % 3 = 1 plays and the
            // counter becomes 5, so the next combat uses track 2.
            int musicTrackNumber = (SessionDb.DB.bgMusicCounter % this.backgroundGamePlayMusic.Length);
            ATSoundManager.Instance.PlayMusic(this.bgAudioSource, this.backgroundGamePlayMusic[musicTrackNumber]);
			SessionDb.DB.bgMusicCounter++;
		}
	}

	void OnDestroy()
	{
        // Removes the handler added in AddDoorOpenObserver so the door manager no longer holds a
        // reference to this destroyed component.
        if (this.uiManager != null && this.uiManager.DoorManagerInstance != null && this.uiManager.DoorManagerInstance != null)
		{
            uiManager.DoorManagerInstance.OnFullDoorOpened -= this.DoorAnimationFinished;
		}
	}
}
