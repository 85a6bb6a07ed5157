/*
 * Drives a tier-up popup with the same sequence as the rank-up popup, but the level labels show a
 * tier number from GetCharacterTierValue instead of a rank. SetData stores the character records,
 * token counts, audio source and completion callback, then fills the labels and plays the opening
 * sound. The later public methods rely on those stored values: ChangeRank refreshes the labels,
 * PlayGemsBounceAnim plays the second clip and shows a coin requirement, UpdateCards shows
 * collected cards, and the bar methods animate fill. AnimationOver runs the callback and destroys
 * the popup.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CharacterTierUpAnimation : MonoBehaviour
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
    /// Next token maximum; -1 makes ChangeRank show the localized max-rank text instead of a
    /// number.
    /// </summary>
    int _nextMaxRankCount;
    int totalGems;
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
        // Both level labels show the tier as a number from 1 to 5, parsed from infoNew.tier.
        characterLevelText1.text = GetCharacterTierValue(infoNew.tier).ToString();
        characterLevelText2.text = GetCharacterTierValue(infoNew.tier).ToString();
        tokens = maxTokenCount;
        maxTokens = nextMaxTokenCount;
        mAudio = GetComponent<AudioSource>();
        // Plays the AudioSource's own assigned clip; RankUpXpClip is saved for PlayGemsBounceAnim.
        ATSoundManager.Instance.PlaySound(mAudio, mAudio.clip, false);

		totalGems = gemsTotalCount;
        currentRank.text = GetCharacterTierValue(infoNew.tier).ToString() + "/";
        maxRank.text = "5";
        tokenCountText.text = maxTokenCount.ToString() + "/";
        maxTokenText.text = nextMaxTokenCount.ToString();
    }
    public void ChangeRank()
    {
        characterLevelText1.text = GetCharacterTierValue(infoNew.tier).ToString();
        characterLevelText2.text = GetCharacterTierValue(infoNew.tier).ToString();
        // A next maximum of -1 swaps the count for the max-rank text and empties the denominator
        // label.
        if (_nextMaxRankCount == -1)
        {
            tokenCountText.text = LocalizationManager.Instance.GetText("max_rank");
            maxTokenText.text = string.Empty;
        }
        else
        {
            maxTokenText.text = _nextMaxRankCount.ToString();
        }
        currentRank.text = GetCharacterTierValue(infoNew.tier).ToString() + "/";
        maxRank.text = "5";
    }

    public void AnimationOver()
    {
        if (OnAnimationComplete != null)
        {
            OnAnimationComplete();
        }
        // The callback runs first, then the whole popup object is destroyed.
        Destroy(this.gameObject);
    }

    public void PlayGemsBounceAnim()
    {
        ATSoundManager.Instance.PlaySound(mAudio, RankUpXpClip, false);

        if (UIManager.Instance.HudControllerInstance != null)
        {
            UIManager.Instance.HudControllerInstance.BouceXpPanel();
        }

        // Looks up the tier by the segment after the first '-' in the session tier string, and
        // shows the coin count of that tier's first requirement; a missing tier leaves the label
        // as SetData set it.
        TierInfo info = GameDb.DB.GetTierById(characterInfo.characterSessionInfo.tier.Split('-')[1]);
        if(info!=null)
            gemsCount.text = info.tiersRequirements[0].coinsCount.ToString();
    }
    public void UpdateCards()
    {
        // Shows the collected card count over the next maximum stored by SetData.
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
        // Fill ratio is count over target, clamped to 1.
        float xp = (float)count / (float)totalCount;
        if (xp > 1f)
        {
            xp = 1f;
        }
        // With an anchored distance of 200 and a ratio of 0.5, the bar moves to x = -100; a full
        // ratio moves it to 0.
        float xpOffSet = -progress.anchoredPosition.magnitude + (progress.anchoredPosition.magnitude * xp);
        iTween.MoveTo(progress.gameObject, iTween.Hash("time", .5f, "islocal", true, "x", xpOffSet, "easetype", iTween.EaseType.linear));

        yield return new WaitForSeconds(1.2f);
    }

    /// <summary>
    /// The tier string must contain a '-', otherwise indexing the split throws; the second segment
    /// is the tier id.
    /// </summary>
    int GetCharacterTierValue(string tier) {
        string tierInfo = tier.Split('-')[1];

        // Starts at 1, so an empty id or any id not listed below yields tier 1.
        int tierValue = 1;
        if (!string.IsNullOrEmpty (tierInfo)) {
            // Each of the five listed ids maps to a tier value from 1 to 5.
            switch (tierInfo) {

            case "o1012":
                    tierValue = 1;
                    break;

            case "o1013":
                    tierValue = 2;
                    break;

            case "o1014":
                    tierValue = 3;
                    break;

            case "o1015":
                    tierValue = 4;
                    break;

            case "o2321":
                    tierValue = 5;
                    break;
            }

        }

        return tierValue;
        }
}
