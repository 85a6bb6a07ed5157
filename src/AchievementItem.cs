/*
 * Drives one row of the achievements list: it shows an achievement's name, a progress bar placed
 * by star stage, three star icons and the next unclaimed reward with its claim button. SetData
 * must be called first because every other method reads the stored _info. SetData starts two
 * coroutines, one sliding the progress bar and one filling the reward panel and, after two
 * seconds, animating the claim button in. Pressing claim grants the first unclaimed stage's
 * rewards to the session data, redraws the panel at once through SetRewardsUI, spawns a flying
 * reward per item and reports an analytics event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour
{

    public Text titleText;
    public Text AchievementBarText;
    public Transform progressTrans;
    public Image star1, star2, star3;
    public Button claimButton;

    public GameObject claimButtonObj;
    public GameObject rewardPanelObj;
    public GameObject reward1, reward2;
    public Text reward1Count, reward2Count;
    public Image reward1Icon, reward2Icon;

    public Text claimButtonText;
    public AudioSource audioSource;
    public AudioClip ac_ClaimButton;
    public AudioClip ac_rewardsReveal;

    /// <summary>
    /// Record shown by this row; its status string is comma-separated, one entry per reward stage,
    /// and the first "0" marks the stage to claim next.
    /// </summary>
    private AchievementInfo _info;

    /// <summary>
    /// rewardList is indexed by the star count, clamped to the last entry so a finished achievement
    /// still has a milestone: with three stages and starCollected 3 the index becomes 2, while
    /// SetProgress still receives the unclamped 3 and pins the bar at its end.
    /// </summary>
    public void SetData(AchievementInfo info)
    {
        _info = info;
        List<AchievementReward> rewardList = _info.achievementRewardsList;
        int starCollected = _info.starCollected;
        if (starCollected > rewardList.Count - 1)
        {
            starCollected = rewardList.Count - 1;
        }
        AchievementReward rewardInfo = rewardList[starCollected];
        titleText.text = info.name;
        StartCoroutine(SetProgress(_info.itemCount, rewardInfo.achievementMilestones, _info.starCollected));
        StartCoroutine(SetRewards());
        // Fonts are only swapped when Utility supplies one; otherwise the prefab's fonts stay.
        if (Utility.GetFont() != null)
        {
            titleText.font = Utility.GetFont();
            claimButtonText.font = Utility.GetFont();
        }
    }

    /// <summary>
    /// Waits one second, then slides progressTrans along x over half a second. Each stage maps its
    /// progress onto its own part of the x range, which runs from -600 to 0.
    /// </summary>
    private IEnumerator SetProgress(int count, int totalCount, int starCollected)
    {
        Color32 dimColor = new Color32(255, 255, 255, 100);
        // Float division: count 5 of 10 gives 0.5, so stage 0 moves the bar to -600 + 50 = -550
        // and stage 1 to -500 + 140 = -360.
        float percent = (float)((float)count / totalCount);
        float xPos = 0;
        // A star count outside 0 to 3 matches no case, leaving the star colours untouched and xPos
        // at 0.
        switch (starCollected)
        {
            case 0: //before 1st star collecting
                star1.color = dimColor;
                star2.color = dimColor;
                star3.color = dimColor;
                xPos = -600 + percent * 100;
                break;
            case 1: //before 2nd star collecting
                star1.color = Color.white;
                star2.color = dimColor;
                star3.color = dimColor;
                xPos = -500 + percent * 280;
                break;
            case 2: //before 3rd star collecting
                star1.color = Color.white;
                star2.color = Color.white;
                star3.color = dimColor;
                xPos = -220 + percent * 220;
                break;
            case 3: // after 3 stars collected
                star1.color = Color.white;
                star2.color = Color.white;
                star3.color = Color.white;
                xPos = 0;
                break;
        }

        // Counts above the milestone give a percent over 1 and would overshoot; stage 2 with 15 of
        // 10 gives -220 + 330 = 110, capped here to 0, the full position.
        if (xPos > 0)
        {
            xPos = 0;
        }

        AchievementBarText.text = count.ToString() + "/" + totalCount.ToString();
        float timeGap = (xPos - (-600)) / 100;
        yield return new WaitForSeconds(1);

        // Only the local x is animated, since islocal is set, with linear easing.
        iTween.MoveTo(progressTrans.gameObject, iTween.Hash("time", (0.5f), "islocal", true, "x", xPos, "easetype", iTween.EaseType.linear));
        yield return null;
    }

    /// <summary>
    /// Fills the panel for the first unclaimed stage, keeps it and the claim button hidden for two
    /// seconds, then animates them in or shows the panel alone. SetRewardsUI makes the same choices
    /// without waiting.
    /// </summary>
    IEnumerator SetRewards()
    {
        // Default x for two rewards; a single reward moves the panel to x 365 below.
        rewardPanelObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(315, -30);
        claimButtonText.text = LocalizationManager.Instance.GetText("claim");
        // Status "1,0,0" gives unCollectedIndex 1; with no "0" it stays -1 and the row is shown as
        // completed.
        string[] arrStatus = _info.status.Split(',');
        int unCollectedIndex = -1;
        for (int i = 0; i < arrStatus.Length; i++)
        {
            string s = arrStatus[i];
            if (s == "0")
            {
                unCollectedIndex = i;
                break;
            }
        }

        if (unCollectedIndex > -1)
        {
            List<AchievementReward> rewardList = _info.achievementRewardsList;
            AchievementReward rewardInfo = rewardList[unCollectedIndex];

            string[] arrRewards = rewardInfo.achievementRewards.Split(',');
            string[] arrRewardCount = rewardInfo.achievementRewardCount.Split(',');
            if (arrRewards.Length == 1)
            {
                reward2.SetActive(false);
                reward1Count.text = arrRewardCount[0];
                // Each reward entry is split on '-' and its second part is the object code, so
                // every entry needs a '-'.
                string code = arrRewards[0].Split('-')[1];
                // Code "o1069" takes its icon from "o436"; only the icon lookup changes, since
                // ClaimButtonAction splits the codes again for the grant.
                if (code == "o1069")
                {
                    code = "o" + 436;
                }
                reward1Icon.sprite = Utility.GetIconsImage(code + "_1");
                rewardPanelObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(365, -30);
            }
            else
            {
                reward2.SetActive(true);
                reward1Count.text = arrRewardCount[0];
                reward2Count.text = arrRewardCount[1];

                string code = arrRewards[0].Split('-')[1];
                if (code == "o1069")
                {
                    code = "o" + 436;
                }
                reward1Icon.sprite = Utility.GetIconsImage(code + "_1");
                string code2 = arrRewards[1].Split('-')[1];
                if (code2 == "o1069")
                {
                    code2 = "o" + 436;
                }
                reward2Icon.sprite = Utility.GetIconsImage(code2 + "_1");
            }

            // Both stay hidden through the two-second wait so they can appear afterwards.
            claimButtonObj.SetActive(false);
            rewardPanelObj.SetActive(false);
        }
        else
        {
            claimButtonObj.SetActive(true);
            claimButton.interactable = false;
            // Alpha 180/255 dims the label of the disabled button.
            claimButtonText.color = new Color(1, 1, 1, 180f / 255);
            rewardPanelObj.SetActive(false);
            claimButtonText.text = LocalizationManager.Instance.GetText("completed");
        }

        yield return new WaitForSeconds(2);

        if (unCollectedIndex > -1)
        {
            int starCollected = _info.starCollected;
            // The stage at unCollectedIndex is reached once starCollected exceeds it: with index
            // 1, two or more stars make it claimable and the button appears; fewer only preview
            // the reward without a button.
            if (starCollected >= unCollectedIndex + 1)
            {
                float posY = 2;
                float scaleStep = 2;
                // The y value posY runs 2, 4.5, … 57. The button grows on both axes until 34.5, then
                // the width alone steps from 37 to 42. It ends at scale (0.7, 0.6). Each step
                // waits at least one frame.
                while (posY < 60)
                {
                    rewardPanelObj.SetActive(true);
                    float x = rewardPanelObj.transform.GetComponent<RectTransform>().anchoredPosition.x;
                    rewardPanelObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, posY);
                    claimButton.interactable = true;
                    if (scaleStep < 36)
                    {
                        claimButton.transform.localScale = new Vector3(posY / 60f, scaleStep / 60f, 1);
                    }
                    else if (posY <= 42 && posY >= 36)
                    {
                        claimButton.transform.localScale = new Vector3(posY / 60f, 0.6f, 1);
                    }
                    claimButtonObj.SetActive(true);
                    yield return new WaitForSeconds(0.001f);
                    posY = posY + 2.5f;
                    scaleStep = scaleStep + 2.5f;
                }
            }
            else
            {
                claimButtonObj.SetActive(false);
                rewardPanelObj.SetActive(true);
            }
        }
        yield return null;
    }

    /// <summary>
    /// Runs right after a claim. Its loop finishes within one frame, so only the last values show:
    /// i and j run 1, 3, … 59, the scale last changes at i 41 to (41/60, 0.6) and the panel ends at
    /// y 59.
    /// </summary>
    void SetRewardsUI()
    {
        rewardPanelObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(315, -30);
        claimButtonText.text = LocalizationManager.Instance.GetText("claim");
        string[] arrStatus = _info.status.Split(',');
        int unCollectedIndex = -1;
        for (int i = 0; i < arrStatus.Length; i++)
        {
            string s = arrStatus[i];
            if (s == "0")
            {
                unCollectedIndex = i;
                break;
            }
        }

        if (unCollectedIndex > -1)
        {
            List<AchievementReward> rewardList = _info.achievementRewardsList;
            AchievementReward rewardInfo = rewardList[unCollectedIndex];
            int starCollected = _info.starCollected;

            string[] arrRewards = rewardInfo.achievementRewards.Split(',');
            string[] arrRewardCount = rewardInfo.achievementRewardCount.Split(',');
            if (arrRewards.Length == 1)
            {
                reward2.SetActive(false);
                reward1Count.text = arrRewardCount[0];
                string code = arrRewards[0].Split('-')[1];
                if (code == "o1069")
                {
                    code = "o" + 436;
                }
                reward1Icon.sprite = Utility.GetIconsImage(code + "_1");
                rewardPanelObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(365, -30);
            }
            else
            {
                reward2.SetActive(true);
                reward1Count.text = arrRewardCount[0];
                reward2Count.text = arrRewardCount[1];

                string code = arrRewards[0].Split('-')[1];
                if (code == "o1069")
                {
                    code = "o" + 436;
                }
                reward1Icon.sprite = Utility.GetIconsImage(code + "_1");
                string code2 = arrRewards[1].Split('-')[1];
                if (code2 == "o1069")
                {
                    code2 = "o" + 436;
                }
                reward2Icon.sprite = Utility.GetIconsImage(code2 + "_1");
            }

            claimButtonObj.SetActive(false);
            rewardPanelObj.SetActive(false);
            if (starCollected >= unCollectedIndex + 1)
            {
                // i drives the panel y and the scale width, j the scale height.
                int i = 1;
                int j = 1;
                while (i < 60)
                {
                    rewardPanelObj.SetActive(true);
                    float x = rewardPanelObj.transform.GetComponent<RectTransform>().anchoredPosition.x;
                    rewardPanelObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, i);
                    claimButton.interactable = true;
                    if (j < 36)
                    {
                        claimButton.transform.localScale = new Vector3(i / 60f, j / 60f, 1);
                    }
                    else if (i <= 42 && i >= 36)
                    {
                        claimButton.transform.localScale = new Vector3(i / 60f, 0.6f, 1);
                    }
                    claimButtonObj.SetActive(true);
                    i = i + 2;
                    j = j + 2;
                }
            }
            else
            {
                claimButtonObj.SetActive(false);
                rewardPanelObj.SetActive(true);
            }
        }
        else
        {
            claimButtonObj.SetActive(true);
            claimButton.interactable = false;
            claimButtonText.color = new Color(1, 1, 1, 180f / 255);
            rewardPanelObj.SetActive(false);
            claimButtonText.text = LocalizationManager.Instance.GetText("completed");
        }
    }

    /// <summary>
    /// Grants the first unclaimed stage. RewardCollect runs on both the session record and _info
    /// because _info can be a separate instance, as AchievementView passes entries from the game
    /// list; SetRewardsUI then redraws from _info.
    /// </summary>
    public void ClaimButtonAction()
    {
        ATSoundManager.Instance.PlaySound(audioSource, ac_ClaimButton, false, 0f);
        string[] arrStatus = _info.status.Split(',');
        for(int i=0; i< arrStatus.Length; i++)
        {
            string s = arrStatus[i];
            if(s=="0")
            {
                AchievementInfo sessionInfo = SessionDb.DB.GetAchievementById(_info.id);
                sessionInfo.RewardCollect(i);

                _info.RewardCollect(i);

                List<AchievementReward> rewardList = _info.achievementRewardsList;
                AchievementReward rewardInfo = rewardList[i];

                string[] arrRewards = rewardInfo.achievementRewards.Split(',');
                string[] arrRewardCount = rewardInfo.achievementRewardCount.Split(',');
                // Reward j pairs with count j, and int.Parse needs a numeric count. The first
                // reward flies from reward1Icon and every later one from reward2Icon.
                for (int j=0; j< arrRewards.Length; j++)
                {
                    
                    string[] objList= arrRewards[j].Split('-');
                    int count = int.Parse(arrRewardCount[j]);
                    if (j == 0)
                    {
                        AddRewardToSession(objList[1], count,reward1Icon);
                    }
                    else
                    {
                        AddRewardToSession(objList[1], count,reward2Icon);
                    }
                   
                }
                break;
            }
        }
        // Runs even when no "0" was found, in which case nothing was granted.
        SetRewardsUI();
        RewardsSession.Instance.AddAchievementCompleted(-1);

        Dictionary<string, object> eventValue = new Dictionary<string, object>();
        eventValue.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
        eventValue.Add("achivementName", _info.name);
        eventValue.Add("stageCount", _info.starCollected);
        // Bucket fields are added only when SessionDb.DB is present.
        if (SessionDb.DB != null)
        {
            eventValue.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            eventValue.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        }
        AnalyticsManager.FireAnalyticsEvent("Achievements_Claim", eventValue);
    }

    /// <summary>
    /// Maps the object code to its grant: "o1070" adds coins, "o1069" gems and "o1068" XP for
    /// character "o615"; any other code grants nothing and shows no animation.
    /// </summary>
    void AddRewardToSession(string objectCode, int count,Image rewardIcon)
    {
        switch (objectCode)
        {
            case "o1070":
                SessionDb.DB.currency.Add(CurrencyType.Coins, count);
                ShowAnimation(Destination.Coins, count, rewardIcon);
                break;
            case "o1069":
                SessionDb.DB.currency.Add(CurrencyType.Gems, count);
                ShowAnimation(Destination.Gems, count, rewardIcon);
                break;
            case "o1068":
                Utility.UpdateCharacterXp("o615", count, true, true);
                ShowAnimation(Destination.Xp, count, rewardIcon);
                break;
        }
    }

    /// <summary>
    /// Spawns a MovableReward prefab whose MoveRewardsOnCurve flies the icon toward destination,
    /// plays the reveal sound and schedules RemoveHUD two seconds later; each reward schedules its
    /// own call.
    /// </summary>
    void ShowAnimation(Destination destination, int count,Image rewardIcon)
    {
        GameObject prefabChild = Instantiate(Resources.Load("Prefabs/UI/DailyReward/MovableReward")) as GameObject;
        // Parent is the HUD's TopHUD child when a HUD exists, else the canvas child "Level" when
        // the canvas has children, moving Level to the top of the draw order, else the canvas
        // itself.
        if (UIManager.Instance.HudControllerInstance != null)
        {
            prefabChild.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform, false);
        }
        else if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject test = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            prefabChild.transform.SetParent(test.transform, false);
            test.transform.SetAsLastSibling();
        }
        else
        {
            prefabChild.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }
        // As first sibling it draws beneath the parent's other children; scale and position are
        // then forced to one and the parent's origin.
        prefabChild.transform.SetAsFirstSibling();
        prefabChild.transform.localScale = Vector3.one;
        prefabChild.transform.localPosition = Vector3.zero;
        prefabChild.GetComponent<MoveRewardsOnCurve>().Init(rewardIcon.sprite, rewardIcon.gameObject, destination, count, null, false);
        ATSoundManager.Instance.PlaySound(audioSource, ac_rewardsReveal, false, 0f);

        Invoke("RemoveHUD", 2);
    }

    /// <summary>
    /// Hides the top reward HUDs found by tag, skipping any tag with no object.
    /// </summary>
    void RemoveHUD()
    {
        if (GameObject.FindWithTag("RewardTopXp") != null)
        {
            GameObject.FindWithTag("RewardTopXp").GetComponent<RewardTopXp>().HideRewardTopXpHUD();
        }
        if (GameObject.FindWithTag("RewardTop") != null)
        {
            GameObject.FindWithTag("RewardTop").GetComponent<RewardTop>().HideRewardTopHUD();
        }
    }
}
