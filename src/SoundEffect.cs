/*
 * Chooses a clip for a character event from clips assigned in the inspector, and plays it through
 * the shared sound manager on the AudioSource found on the same GameObject in Awake. Intro events
 * pick a random clip from an array; every other mapped type uses a single clip. Any type with no
 * mapping yields no sound and a null return.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour 
{
	public enum SoundType
	{
		None,
		Intro,
        EnergyLow,
		ReactMinor,
		ReactMajor,
		KnockDown,
		Death,
		Taunt,
		SelectedCharacter,
		Victory,
        Stun,
        AttackReady,
        Dance,
        EffectStart,
        EffectLoop,
        Impact

    };
	public AudioSource audioSource;

	[SerializeField]
	public string soundPath;

	// sound clips
	public AudioClip[] intro;
	public AudioClip energyLow;

	public AudioClip reactMajor;
	public AudioClip reactMinor;
	public AudioClip knockDown;
	public AudioClip death;
	public AudioClip taunt;
	public AudioClip victory;
	public AudioClip dance;
    public AudioClip attackReady;
    public AudioClip stun;
    public AudioClip targetLock;

    void Awake() 
    {
        // Replaces any inspector-assigned source with the one on this GameObject, so a source must
        // be present there before anything plays.
        audioSource = GetComponent<AudioSource>();   
    }

	public AudioSource PlaySound(AudioClip audioClip, bool loop = false)
    {
		if (audioClip != null)
        {
            return ATSoundManager.Instance.PlaySound(audioSource, audioClip, loop, 0);
		}
        return null;
	}

    /// <summary>
    /// Every branch plays once, with no loop and no delay. The return is null when the type has no
    /// clip.
    /// </summary>
    public AudioSource PlaySound(SoundType soundType)
    {
		AudioClip soundClip = GetAudioClip( soundType);
		if (soundClip != null)
        {
            if (soundType == SoundType.ReactMajor || soundType == SoundType.ReactMinor || soundType == SoundType.KnockDown)
            {
                return ATSoundManager.Instance.PlaySound(audioSource, soundClip, false, 0);
            }
            else
            {
               return ATSoundManager.Instance.PlaySound(audioSource, soundClip, false, 0);
            }
		}
        return null;
    }

    /// <summary>
    /// Stops the first looped sound or music source the manager tracks with this clip; a sound that
    /// plays once cannot be found this way.
    /// </summary>
    public void StopSound(AudioClip audioClip)
    {
        if (audioSource != null){
            ATSoundManager.Instance.Stop(audioClip);
        }
    }

	AudioClip GetAudioClip (SoundType soundType)
    {
        AudioClip audioClip = null;
        switch (soundType)
        {
            case SoundType.Intro:
                if (intro.Length > 0) {
                    // Random.Range with integers excludes the upper bound, so three intro clips
                    // give index 0, 1 or 2.
                    audioClip = intro[Random.Range(0, intro.Length)];
                }else{
                    audioClip = null;
                }
                break;
            case SoundType.EnergyLow:
                 audioClip = energyLow;
                break;
            case SoundType.AttackReady:
                audioClip = attackReady;
                break;
            case SoundType.Death:
                audioClip = death;
                break;
            case SoundType.KnockDown:
                audioClip = knockDown;
                break;
            case SoundType.ReactMajor:
                audioClip = reactMajor;
                break;
            case SoundType.ReactMinor:
                audioClip = reactMinor;
                break;
            case SoundType.Taunt:
                audioClip = taunt;
                break;
            case SoundType.Victory:
                 audioClip = victory;
                break;
            case SoundType.Dance:
                 audioClip = dance;
                break;
            // None, SelectedCharacter, Stun, EffectStart, EffectLoop and Impact all land here and
            // return null.
            default:
                audioClip = null;
                break;
        }
        return audioClip;
	}
}
