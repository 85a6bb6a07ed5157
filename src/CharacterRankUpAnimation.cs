/*
 * Drives a rank-up popup: SetData fills the icons and the rank and token labels from the character
 * data and plays the opening sound, and the other public methods then update that same view step
 * by step. SetData must run first, because ChangeRank, PlayGemsBounceAnim, UpdateCards and both
 * bar methods read the audio source, character records and token counts that it stores.
 * AnimationOver ends the sequence by running the stored callback and destroying the popup.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CharacterRankUpAnimation : MonoBehaviour
{
    public Image characterIcon;
    public Image tokenIcon;
    public Image CurrencyIcon;
    public Text characterLevelText1;
    public Text characterLevelText2;
    public Text tokenCountText;
    public Text maxTokenText;
    
    CharacterInfo infoNew;
    /// <summary>
    /// Token maximum for the next rank; ChangeRank treats -1 as meaning there is no further maximum
    /// to show.
    /// </summary>
    int _nextMaxRankCount;
    int totalGems;
    /// <summary>
    /// tokens and maxTokens are the current and target counts that both progress bars are filled
    /// from.
    /// </summary>
    int tokens;
    int maxTokens;
    System.Action OnAnimationComplete;

    AudioSource mAudio;
	public AudioClip RankUpXpClip;
    public Text gemsCount;
    public Text currentRank;
    public Text maxRank;
    public RectTransform whiteBar;
    public RectTransform flashBar;
    public CharacterInformationNew characterInfo;
    // Use this for initialization
    public void SetData(int rankUpXp, CharacterInformationNew newInfo, CharacterInfo info, int maxTokenCount, int nextMaxTokenCount, int gemsTotalCount, string RankUpCurrency=null, System.Action OnAnimationComplete=null)
    {
        this.OnAnimationComplete = OnAnimationComplete;
        infoNew = info;
        characterInfo = newInfo;
        _nextMaxRankCount = nextMaxTokenCount;
        characterIcon.sprite = Utility.GetImageFromPath("Images/UI/Icons/"
                                                        + infoNew.id + "_10");
        CurrencyIcon.sprite = Utility.GetIconsImage(RankUpCurrency + "_1");
        characterIcon.SetNativeSize();
        gemsCount.text = gemsTotalCount.ToString();
        string tokenInfo = info.GetTokenID();
        characterLevelText1.text = infoNew.rank.ToString();
        characterLevelText2.text = infoNew.rank.ToString();
        tokenCountText.text = infoNew.RankTokenMaxCount.ToString() + "/";
        maxTokenText.text = maxTokenCount.ToString();
        tokens = maxTokenCount;
        maxTokens = nextMaxTokenCount;
        mAudio = GetComponent<AudioSource>();
        // Uses the clip already assigned to the AudioSource; PlayGemsBounceAnim plays RankUpXpClip
        // through the same source.
        ATSoundManager.Instance.PlaySound(mAudio, mAudio.clip, false);

		totalGems = gemsTotalCount;
        currentRank.text = infoNew.rank.ToString() + "/";
        maxRank.text = "5";
        tokenCountText.text = maxTokenCount.ToString() + "/";
        maxTokenText.text = nextMaxTokenCount.ToString();
    }
    public void ChangeRank()
    {
        characterLevelText1.text = infoNew.rank.ToString();
        characterLevelText2.text = infoNew.rank.ToString();
        // A next maximum of -1 replaces the count with the localized max-rank text and blanks the
        // denominator.
        if (_nextMaxRankCount == -1)
        {
            tokenCountText.text = LocalizationManager.Instance.GetText("max_rank");
            maxTokenText.text = string.Empty;
        }
        else
        {
            maxTokenText.text = _nextMaxRankCount.ToString();
        }
        currentRank.text = infoNew.Rank.ToString() + "/";
        maxRank.text = "5";
    }

    public void AnimationOver()
    {
        if (OnAnimationComplete != null)
        {
            OnAnimationComplete();
        }
        // Destroy removes the whole popup object, so none of these methods should be called after
        // the callback has run.
        Destroy(this.gameObject);
    }

    public void PlayGemsBounceAnim()
    {
        ATSoundManager.Instance.PlaySound(mAudio, RankUpXpClip, false);

        if (UIManager.Instance.HudControllerInstance != null)
        {
            UIManager.Instance.HudControllerInstance.BouceXpPanel();
        }

        // The tier id is the second segment of the tier string split on '-', so a string without a
        // dash throws here; the label then shows the token count required at the character's
        // current rank.
        TierInfo info = GameDb.DB.GetTierById(characterInfo.characterSKInfo.tier.Split('-')[1]);
        if (info != null)
            gemsCount.text = info.RankRequirements(characterInfo.characterCurrentRank).tokenCount.ToString();
    }

    public void UpdateCards()
    {
        // Shows the session's collected card count over the next maximum stored by SetData.
        int value = characterInfo.characterSessionInfo.collectedCardCount;
        tokenCountText.text = value.ToString() + "/";

        maxTokenText.text = maxTokens.ToString();
    }

    
    public void WhiteBarProgress()
    {
        StartCoroutine(SetProgress(tokens, maxTokens, whiteBar));
    }

    public void FlashBarProgress()
    {
        StartCoroutine(SetProgress(tokens, maxTokens, flashBar));
    }

    IEnumerator SetProgress(int count, int totalCount, RectTransform progress)
    {
        // The ratio is clamped to 1, so a count above the target fills the bar completely and no
        // further.
        float xp = (float)count / (float)totalCount;
        if (xp > 1f)
        {
            xp = 1f;
        }
        // Target x is -m * (1 - ratio), where m is the bar's anchored distance: with m = 200 and 3
        // of 4 tokens, the ratio 0.75 gives x = -50, and a full bar gives 0.
        float xpOffSet = -progress.anchoredPosition.magnitude + (progress.anchoredPosition.magnitude * xp);
        // Slides the bar along local x, linearly over half a second.
        iTween.MoveTo(progress.gameObject, iTween.Hash("time", .5f, "islocal", true, "x", xpOffSet, "easetype", iTween.EaseType.linear));

        yield return new WaitForSeconds(1.2f);
    }
}
