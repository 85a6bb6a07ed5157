/*
 * Sets up one level button on a live-event map in one of three states: playable but not yet
 * played, locked, or played with one to three stars. A playable level schedules an unlock break
 * animation the first time and a flag animation afterwards, recording in the session which it has
 * played. A tap plays a sound, disables the button, and after short delays opens the battle detail
 * through the owning LiveEventItem and re-enables the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventLevelItem : MonoBehaviour
{

	public Image backgroundImage;
	public GameObject starPanel, flagPanel;
	public GameObject OneStarPanel, TwoStarPanel, ThreeStarPanel;

	public AudioSource audioSource;

	public AudioClip ac_LevelUnlock, ac_LevelTap;

	private LiveEventItem _episodeItem;
	private string _battleCode;
	private string _episodeCode;
	private bool _canPlay, _isLocked;

	public void SetData(bool isLocked, bool canPlay, int numberOfStars, LiveEventItem refObject, string objCode,string episodeCode)
	{
		_episodeItem = refObject;
		_battleCode = objCode;
		_episodeCode = episodeCode;
		_isLocked = isLocked;
		_canPlay = canPlay;
		// Locked plus canPlay is the newly reachable level; locked without canPlay is the locked
		// level; anything else is a played level.
		if (_isLocked && _canPlay)
		{
			backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/unlock");
			starPanel.SetActive(false);
			bool isPlayed = SessionDb.DB.GetUnlockAnimationPlayed(_episodeCode, _battleCode);
			float lastBreakTime = 0;
			// When an episode was just unlocked, level animations wait five more seconds, so the
			// break starts at 6.1 s instead of 1.1 s.
			if (!string.IsNullOrEmpty(SessionDb.DB.unlockedEpisodeCode))
			{
				lastBreakTime = 5;
			}
			if (isPlayed)
			{
				flagPanel.SetActive(true);
				Invoke("CallFlagAnimation", 0.3f + lastBreakTime);
			}
			else
			{
				Invoke("CallBreakAnimation", 1.1f + lastBreakTime);
				// Saved right away, so a later call for the same level goes to the flag branch
				// instead of repeating the break.
				SessionDb.DB.SetUnlockAnimationPlayed(_episodeCode, _battleCode, true);
			}
		}
		else if (_isLocked && !_canPlay)
		{
			backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/lock");
			flagPanel.SetActive(false);
			starPanel.SetActive(false);
			transform.SetSiblingIndex(1);
			GetComponent<Button>().interactable = false;
		}
		else
		{
			backgroundImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/unlock");
			flagPanel.SetActive(false);
			starPanel.SetActive(true);
			transform.SetSiblingIndex(1);
			// Only counts 1 to 3 set the star panels; any other count leaves them unchanged.
			switch (numberOfStars)
			{
				case 1:
					OneStarPanel.SetActive(true);
					TwoStarPanel.SetActive(false);
					ThreeStarPanel.SetActive(false);
					break;
				case 2:
					OneStarPanel.SetActive(false);
					TwoStarPanel.SetActive(true);
					ThreeStarPanel.SetActive(false);
					break;
				case 3:
					OneStarPanel.SetActive(false);
					TwoStarPanel.SetActive(false);
					ThreeStarPanel.SetActive(true);
					break;
			}
		}
	}

	public void OnClick()
	{
		
		ATSoundManager.Instance.PlaySound(audioSource, ac_LevelTap);
		GetComponent<Animator>().SetTrigger("Tap");
		if (_isLocked && _canPlay)
		{
			flagPanel.SetActive(true);
		}
		// The button stays disabled for the 0.5 s delay plus one second after the detail opens.
		GetComponent<Button>().enabled = false;

		Invoke("ShowCharacterSelection", 0.5f);
	}

	void ShowCharacterSelection()
	{
		if (_isLocked && _canPlay)
		{
			GetComponent<Animator>().SetTrigger("Flag");
		}
		_episodeItem.ShowBattleDetail(_battleCode,_episodeCode);
		UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);
		Invoke("EnableButton", 1.0f);
	}

	void EnableButton()
	{
		GetComponent<Button>().enabled = true;
	}

	void CallFlagAnimation()
	{
		GetComponent<Animator>().SetTrigger("Flag");
	}

	void CallBreakAnimation()
	{
		ATSoundManager.Instance.PlaySound(audioSource, ac_LevelUnlock);
		GetComponent<Animator>().SetTrigger("Break");
	}

	public void UnlockOver()
	{
		flagPanel.SetActive(true);
		GetComponent<Animator>().SetTrigger("Flag");
	}

	public void EnableAnimation()
	{
		if (_isLocked && _canPlay)
		{
			GetComponent<Animator>().SetTrigger("Flag");
		}
	}

}
