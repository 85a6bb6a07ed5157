/*
 * Plays game sound effects and music on Unity AudioSources, loading clips from Resources under a
 * fixed folder and optionally caching them by key. It is a lazily created singleton that reads
 * mute flags and volumes from PlayerPrefs when it is created. Looped sounds and music are recorded
 * in tracking lists, so later mute, volume, pause, stop and resume calls can find them by clip or
 * clip name. Destroyed sources are pruned from those lists before each lookup. The property
 * setters only change fields, so a mute or volume change reaches sources that are already playing
 * only through the MuteUnMute or MusicVolume methods.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/*
 * Sound manager handler class
 * Plays all the sound of the game*/
public class ATSoundManager
{
    #region Singleton
    /// <summary>
    /// Holds the one instance, which the Instance getter creates the first time it is read.
    /// </summary>
    private static ATSoundManager gSoundManager;			//for sigleton
    /// <summary>
    /// Prefix for Resources paths, so a key such as "Hit" loads "Sounds/Hit".
    /// </summary>
    private const string Path = "Sounds/";
    /// <summary>
    /// Cache of loaded clips by key, searched linearly. A missing key yields a default pair whose
    /// Value is null, which the play methods treat as a cache miss.
    /// </summary>
    private List<KeyValuePair<string, AudioClip>> soundList;				//list contains all sound type
    private List<AudioSource> loopedSoundSource;
    private List<AudioSource> loopedMusicSource;
    /// <summary>
    /// Holds every looped sound source and every music source, and is searched by Pause, Stop and
    /// Resume. One-shot sounds are never added, so those lookups cannot reach them.
    /// </summary>
    private List<AudioSource> aggrigatedAudioSource;
    /// <summary>
    /// Sources paused by PauseAllSound, which ResumeAllSound replays and then clears.
    /// </summary>
    private List<AudioSource> pausedAudioSources;

    private bool soundMute;
    private bool musicMute;
    private float musicVol;
    private float soundVol;


    //This function initializes manager. Protected from getting instanciated outside.
    private ATSoundManager ()
    {
		soundList = new List<KeyValuePair<string, AudioClip>>();
		loopedSoundSource = new List<AudioSource>();
		loopedMusicSource = new List<AudioSource>();
        aggrigatedAudioSource = new List<AudioSource>();
        pausedAudioSources = new List<AudioSource>();

        // Seeds defaults so the reads below always find a key. On first run, neither sound nor
        // music is muted, sound volume is 0.9 and music volume is 0.45.
        if (!PlayerPrefs.HasKey("Sound"))
        {
           PlayerPrefs.SetInt("Sound", 0);
		}

		if (!PlayerPrefs.HasKey("Music"))
        {
			PlayerPrefs.SetInt("Music", 0);
		}

		if(!PlayerPrefs.HasKey("SoundVol"))
        {
			PlayerPrefs.SetFloat("SoundVol", 0.9f);
		}

		if(!PlayerPrefs.HasKey("MusicVol"))
        {
			PlayerPrefs.SetFloat("MusicVol", 0.45f);
		}

        // Only a stored 1 counts as muted; any other value leaves the sound on.
        soundMute = (PlayerPrefs.GetInt("Sound") == 1) ? true : false;
        musicMute = (PlayerPrefs.GetInt("Music") == 1) ? true : false;
        soundVol = PlayerPrefs.GetFloat("SoundVol");
        musicVol = PlayerPrefs.GetFloat("MusicVol");
	}

	// This is call whenever you refer to SoundManager.
	// it always return same instance of the SoundManager
	public static ATSoundManager Instance
    {
        get
        {
            if (gSoundManager == null)
            {
                gSoundManager = new ATSoundManager();
            }

            return gSoundManager;
        }
    }
	#endregion

	#region Getter and Setter
    /// <summary>
    /// The setter only stores the flag and writes nothing to PlayerPrefs. Call MuteUnMuteSound
    /// afterwards to apply it to looped sounds that are already playing.
    /// </summary>
    public bool SoundMute
    {
        set
        {
            soundMute = value;
        }
        get
        {
            return soundMute;
        }
    }
    public bool MusicMute
    {
        set
        {
            musicMute = value;
        }
        get
        {
            return musicMute;
        }
    }
    /// <summary>
    /// Call MusicVolume after setting this so tracked music sources pick up the new value.
    /// </summary>
    public float MusicVol
    {
        set {
            musicVol = value;
        }
        get {
            return musicVol;
        }
    }
    /// <summary>
    /// Only sounds started after the change use the new value; no method here applies it to sources
    /// that are already playing.
    /// </summary>
    public float SoundVol{
        set {
            soundVol = value;
        }
        get {
            return soundVol;
        }
    }
	#endregion

	#region Private Method
    /// <summary>
    /// Returns the source that actually plays. If the given source is busy or a loop is requested,
    /// a new GameObject with its own AudioSource is used instead, so the caller's sound is not cut
    /// off. A null clip returns the given source untouched.
    /// </summary>
    public AudioSource PlaySound(AudioSource audioSource, AudioClip audioClip, bool isLoop = false, float delay = 0)
    {
        GameObject go = null;
        if (audioClip == null)
            return audioSource;
        // The given source is read here whenever the clip is non-null, so it must not be null.
        if (audioSource.isPlaying || isLoop == true)
        {
            go = new GameObject("Audio: " + audioClip.name);
            audioSource = go.AddComponent<AudioSource>();
        }

        audioSource.clip = audioClip;
        if (isLoop)
        {
            loopedSoundSource.Add(audioSource);
            aggrigatedAudioSource.Add(audioSource);
        }

        audioSource.loop = isLoop;
        audioSource.volume = soundVol;
        audioSource.mute = soundMute;
        if (delay == 0)
        {
            audioSource.Play();
            // Only temporary one-shot objects are destroyed when the clip ends. For example, a 2 s
            // clip played on a busy source is removed after 2 s, and the caller's own source is
            // never destroyed.
            if (go != null && !audioSource.loop)
                GameObject.Destroy(go, audioClip.length);
        }
        else
        {
            audioSource.PlayDelayed(delay);
            // In this branch a temporary one-shot object is destroyed after length + delay. Looped
            // ones stay until stopped and destroyed elsewhere.
            if (go != null && !audioSource.loop)
                GameObject.Destroy(go, audioClip.length + delay);
        }
        return audioSource;
    }

    /// <summary>
    /// On a cache hit the cached clip is used. On a miss with cacheClip set, the clip is loaded
    /// into the cache first; otherwise it is loaded without caching. A key with no clip ends in the
    /// clip overload, which returns early.
    /// </summary>
    public void PlaySound(AudioSource audioSource, string key, bool cacheClip = false, bool isLoop = false)
    {
        KeyValuePair<string, AudioClip> tempData = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
        if(tempData.Value == null)
        {
            AudioClip clip;
            if (cacheClip)
            {
                LoadAudioClipToList(key);
                tempData = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
                clip = tempData.Value;
            }
            else {
                clip = Resources.Load<AudioClip>(Path + key);
            }
            // The fourth argument of the clip overload is the delay, so no delay is passed and the
            // sound plays at once.
            PlaySound(audioSource, clip, isLoop);
        }
        else
        {
            PlaySound(audioSource, tempData.Value, isLoop);
        }
    }

    /// <summary>
    /// Same lookup as the overload above, but passes the delay through so the sound starts later.
    /// </summary>
    public void PlaySound(AudioSource audioSource, string key, float delay, bool cacheClip = false, bool isLoop = false)
    {
        KeyValuePair<string, AudioClip> tempData = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
        if (tempData.Value == null)
        {
            AudioClip clip;
            if (cacheClip)
            {
                LoadAudioClipToList(key);
                tempData = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
                clip = tempData.Value;
            }
            else
            {
                clip = Resources.Load<AudioClip>(Path + key);
            }
            PlaySound(audioSource, clip, isLoop, delay);
        }
        else
        {
            PlaySound(audioSource, tempData.Value, isLoop, delay);
        }
    }

    /// <summary>
    /// Resolves the key exactly as the PlaySound overloads do, then starts it as music.
    /// </summary>
    public void PlayMusic(AudioSource audioSource, string key, bool cacheClip = false)
    {
        KeyValuePair<string, AudioClip> tempData = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
        if (tempData.Value == null)
        {
            AudioClip clip;
            if (cacheClip)
            {
                LoadAudioClipToList(key);
                tempData = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
                clip = tempData.Value;
            }
            else
            {
                clip = Resources.Load<AudioClip>(Path + key);
            }
            PlayMusic(audioSource, clip);
        }
        else
        {
            PlayMusic(audioSource, tempData.Value);
        }
    }

    /// <summary>
    /// Music always loops on the caller's source and uses the music volume and mute. Each call adds
    /// the source to both tracking lists again, and the lists are not deduplicated.
    /// </summary>
    public void PlayMusic(AudioSource audioSource, AudioClip audioClip)
    {
        if(audioClip != null)
        {
            audioSource.clip = audioClip;
            audioSource.loop = true;
            loopedMusicSource.Add(audioSource);
            aggrigatedAudioSource.Add(audioSource);
            audioSource.volume = this.musicVol;
            audioSource.mute = musicMute;
            audioSource.Play();
        }
    }

    /// <summary>
    /// Plays straight on the given source without tracking it, waits one clip length, then calls
    /// the handler. If no clip is found, the coroutine ends and the handler is never called. With
    /// isLoop set, the handler still fires after the first pass.
    /// </summary>
    IEnumerator PlaySoundCallBack(AudioSource audioSource, string key, Action completionHandler, bool cacheClip = false, bool isLoop = false)
    {
        KeyValuePair<string, AudioClip> Data = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
        if (cacheClip)
        {
            if (Data.Value == null)
            {
                this.LoadAudioClipToList(key);
                Data = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
            }
            if (Data.Value != null)
            {
                audioSource.clip = Data.Value;
                audioSource.loop = isLoop;
                audioSource.volume = this.soundVol;
                audioSource.mute = soundMute;
                audioSource.Play();
                // WaitForSeconds uses scaled time, so a time scale of 0 holds the handler back.
                yield return new WaitForSeconds(Data.Value.length);
                if (completionHandler != null)
                {
                    completionHandler();
                }
                yield break;
            }
        }
        else
        {
            AudioClip clip;
            if (Data.Value == null)
            {
                clip = Resources.Load<AudioClip>(Path + key);
            }
            else
            {
                clip = Data.Value;
            }
            if (clip != null)
            {
                audioSource.clip = clip;
                audioSource.loop = isLoop;
                audioSource.volume = this.soundVol;
                audioSource.mute = soundMute;
                audioSource.Play();
                yield return new WaitForSeconds(clip.length);
                if (completionHandler != null)
                {
                    completionHandler();
                }
                yield break;
            }
        }

    }

    /// <summary>
    /// Runs loopCount + 1 plays. For example, loopCount 2 runs i = 0, 1, 2, giving three plays and
    /// a wait of three clip lengths before the handler runs.
    /// </summary>
    IEnumerator PlaySoundInLoop(AudioSource audioSource, string key, int loopCount, bool cacheClip = false, Action completionHandler = null)
    {
        KeyValuePair<string, AudioClip> Data = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
        AudioClip clip = null;
        if (cacheClip)
        {
            if (Data.Value == null)
            {
                LoadAudioClipToList(key);
                Data = soundList.Find((KeyValuePair<string, AudioClip> pData) => pData.Key == key);
            }
            clip = Data.Value;
        }
        else if (Data.Value == null && clip == null)
        {
            clip = Resources.Load<AudioClip>(Path + key);
        }
        else
        {
            clip = Data.Value;
        }
        audioSource.clip = clip;
        audioSource.volume = this.soundVol;
        for (int i = 0; i <= loopCount; i++)
        {
            // The mute flag is re-read before each pass, so a change takes effect on the next
            // repeat. The volume is set only once, above.
            audioSource.mute = soundMute;
            audioSource.Play();
            yield return new WaitForSeconds(clip.length);
        }

        if (completionHandler != null)
        {
            completionHandler();
        }
    }

	#endregion

	#region Audio Manipulation

	#region Mute & Volume
    public void MuteUnMuteSound()
    {
        // Destroyed Unity objects compare equal to null, so this drops sources whose objects are
        // gone. Sounds that play once keep the mute they started with.
        this.loopedSoundSource.RemoveAll((AudioSource pSource) => pSource == null);
        foreach (AudioSource sound in this.loopedSoundSource)
        {
            sound.mute = this.soundMute;
        }
    }

    public void MuteUnMuteMusic()
    {
        this.loopedMusicSource.RemoveAll((AudioSource pSource) => pSource == null);
        foreach (AudioSource music in this.loopedMusicSource)
        {
            music.mute = this.musicMute;
        }
    }

    /// <summary>
    /// Applies musicVol to every live music source.
    /// </summary>
    public void MusicVolume()
    {
        this.loopedMusicSource.RemoveAll((AudioSource pSource) => pSource == null);
        foreach (AudioSource music in this.loopedMusicSource)
        {
            music.volume = this.musicVol;
        }
    }

	#endregion

    #region Pause,Resume & Stop

    /// <summary>
    /// Only the first tracked source whose clip has this name is paused.
    /// </summary>
    public void Pause(string clipName)
    {
        aggrigatedAudioSource.RemoveAll((AudioSource pSource) => pSource == null);

        // Find returns null when no tracked source has that clip name, and Pause(AudioSource) then
        // does nothing. A tracked source with no clip still throws inside the lambda.
        Pause(aggrigatedAudioSource.Find((AudioSource pdata) => pdata.clip.name == clipName));
    }
    /// <summary>
    /// Matches by clip reference and pauses the first tracked source found.
    /// </summary>
    public void Pause(AudioClip clip)
    {
        aggrigatedAudioSource.RemoveAll((AudioSource pSource) => pSource == null);

        AudioSource source = aggrigatedAudioSource.Find((AudioSource pdata) => pdata.clip == clip);
        Pause(source);
    }

    public void Pause(AudioSource source)
    {
        if (source != null) {
            source.Pause();
        }
    }

    /// <summary>
    /// Acts on every active AudioSource in the scene, tracked or not, and remembers those that were
    /// playing for ResumeAllSound.
    /// </summary>
    public void PauseAllSound()
    {
        AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
        foreach (AudioSource source in sources.ToList())
        {
            if (source.isPlaying) {
                Pause(source);
                pausedAudioSources.Add(source);
            }
        }
    }

    /// <summary>
    /// Stops the first tracked source whose clip has this name, if there is one.
    /// </summary>
    public void Stop(string clipName)
    {
        aggrigatedAudioSource.RemoveAll((AudioSource pSource) => pSource == null);

        Stop(aggrigatedAudioSource.Find((AudioSource pdata) => pdata.clip.name == clipName));
    }

    public void Stop(AudioClip clip)
    {
        if (clip != null)
        {
            aggrigatedAudioSource.RemoveAll((AudioSource pSource) => pSource == null);

            AudioSource source = aggrigatedAudioSource.Find((AudioSource pdata) => pdata.clip == clip);
            Stop(source);
        }
    }

    public void Stop(AudioSource source)
    {
        if (source != null) {
            source.Stop();
        }
    }

    /// <summary>
    /// Stops every active scene source but destroys none of them, and leaves pausedAudioSources as
    /// it is. A later ResumeAllSound therefore still replays sources paused before this call.
    /// </summary>
    public void StopAllSound()
    {
        AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
        foreach (AudioSource source in sources.ToList())
        {
            Stop(source);
        }
    }

    public void Resume(string clipName)
    {
        aggrigatedAudioSource.RemoveAll((AudioSource pSource) => pSource == null);

        Resume(aggrigatedAudioSource.Find((AudioSource pdata) => pdata.clip.name == clipName));
    }
    public void Resume(AudioClip clip)
    {

        aggrigatedAudioSource.RemoveAll((AudioSource pSource) => pSource == null);

        AudioSource source = aggrigatedAudioSource.Find((AudioSource pdata) => pdata.clip == clip);
        Resume(source);
    }

    public void Resume(AudioSource source)
    {
        if (source != null)
        {
            source.Play();
        }
    }
    /// <summary>
    /// Destroyed sources in the list compare equal to null and are skipped by Resume.
    /// </summary>
    public void ResumeAllSound()
    {
        foreach (AudioSource source in pausedAudioSources)
        {
            Resume(source);
        }
        pausedAudioSources.Clear();
    }
    #endregion

	#endregion

	#region Misc methods

    /// <summary>
    /// Ignores null or empty keys and keys already cached, so the cache never holds duplicates. A
    /// key whose resource is missing is not cached, so a later call tries again.
    /// </summary>
    public void LoadAudioClipToList(string key)
    {
        if (!string.IsNullOrEmpty(key))
        {
            int nIndex = soundList.FindIndex((KeyValuePair<string, AudioClip> pdata) => pdata.Key == key);
            if (nIndex == -1)
            {
                AudioClip clip = Resources.Load<AudioClip>(Path + key);
                if (clip != null)
                {
                    soundList.Add(new KeyValuePair<string, AudioClip>(key, clip));
                }
            }
        }
    }

    /// <summary>
    /// Empty keys are skipped here as well as in the single-key overload.
    /// </summary>
    public void LoadAudioClipToList(List<string> keyList)
    {
        foreach (string key in keyList)
        {
            if (!string.IsNullOrEmpty(key))
            {
                LoadAudioClipToList(key);
            }
        }
    }

	public void LoadAudioClipToList(string []keyArray)
    {
        for (int i = 0; i < keyArray.Length; i++)
        {
            if (!string.IsNullOrEmpty(keyArray[i]))
            {
                LoadAudioClipToList(keyArray[i]);
            }
        }
    }

    /// <summary>
    /// Drops only the cache entry. Sources already playing that clip carry on.
    /// </summary>
    public void RemoveAudioClipFromList(string key)
    {
        if (!string.IsNullOrEmpty(key))
        {
            int nIndex = soundList.FindIndex((KeyValuePair<string, AudioClip> pdata) => pdata.Key == key);
            if (nIndex != -1)
            {
                soundList.RemoveAt(nIndex);
            }
        }
    }

    public void RemoveAudioClipFromList(List<string> keyList)
    {
        foreach (string key in keyList)
        {
            RemoveAudioClipFromList(key);
        }
    }

    public void RemoveAudioClipFromList(string[] keyArray)
    {
        for (int i = 0; i < keyArray.Length; i++)
        {
            RemoveAudioClipFromList(keyArray[i]);
        }
    }
	#endregion

}
