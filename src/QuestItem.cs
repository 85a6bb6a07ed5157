/*
 * Shows one daily quest row, with its title, icon, reward amounts, progress bar and claim button,
 * and handles claiming its rewards. SetData stores the quest and fills the row, then SetRewards
 * decides which reward panels show and whether the button can be pressed. Claiming grants each
 * reward through AddRewardToSession, which starts a fly-to-HUD animation per reward. It then marks
 * the quest collected both in the session database and in the local copy, and reruns SetRewards so
 * the row switches to its completed state. The stored _info is shared by all these methods, so
 * SetData must be called before any of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestItem : MonoBehaviour
{
    public Text titleText;

    public Button claimButton;

    public GameObject rewardPanelObj;

    public GameObject gemsPanel, xpPanel, coinsPanel;

    public Text gemsCount, xpCount, coinsCount;

    public Text claimButtonText, countText;

    public Image gemsIcon, xpIcon, coinIcon;

    public Image questIcon;

    public Transform progressTrans;

    public AudioSource audioSource;

    public AudioClip ac_ClaimButton, ac_rewardsReveal;
    private DailyQuestActivity _info;
    private AlertView alertView;

    public void SetData(DailyQuestActivity info)
    {
        _info = info;
        titleText.text = _info.title;
        // Icons are looked up by the numeric value of questActivity, and sprite 3 in the same
        // folder is used when no matching sprite exists.
        questIcon.sprite = Resources.Load<Sprite>("UI/Icons/QuestIcon/" + ((int)info.questActivity));
        if(questIcon.sprite == null)
        {
            questIcon.sprite = Resources.Load<Sprite>("UI/Icons/QuestIcon/3");
        }

        if (Utility.GetFont() != null)
        {
            titleText.font = Utility.GetFont();
            claimButtonText.font = Utility.GetFont();
        }

        SetRewards();

        // The bar animates toward itemCount out of activityCount. For a collected quest SetRewards
        // has already started its own bar coroutine, so two of them run side by side.
        StartCoroutine(SetProgeressBar(_info.itemCount, _info.activityCount));
    }

    private void SetRewards()
    {
        bool isRewardCollected = _info.isRewardCollected;
        // All three panels are hidden first, so a reward with an unlisted id or a count of zero
        // leaves its panel hidden. If an id appears twice, the later entry's count is the one
        // shown.
        xpPanel.SetActive(false);
        gemsPanel.SetActive(false);
        coinsPanel.SetActive(false);
        claimButtonText.text = LocalizationManager.Instance.GetText("claim");
        if (!isRewardCollected)
        {
            for (int i = 0; i < _info.rewards.Count; i++)
            {
                CombatReward reward = _info.rewards[i];
                switch(reward.id)
                {
                    case "o1069":
                        if(reward.rewardCount > 0)
                        {
                            gemsCount.text = reward.rewardCount.ToString();
                            gemsPanel.SetActive(true);
                        }
                        break;
                    case "o1068":
                        {
                            if (reward.rewardCount > 0)
                            {
                                xpCount.text = reward.rewardCount.ToString();
                                xpPanel.SetActive(true);
                            }
                            break;
                        }
                    case "o1070":
                        {
                            if (reward.rewardCount > 0)
                            {
                                coinsCount.text = reward.rewardCount.ToString();
                                coinsPanel.SetActive(true);
                            }
                            break;
                        }
                }
            }

            // Claiming is enabled once progress reaches the target. For example, 5 of 5 enables
            // the button, while 4 of 5 leaves it disabled with dimmed text.
            if (_info.itemCount >= _info.activityCount)
            {
                claimButton.interactable = true;
                claimButtonText.color = new Color(1, 1, 1, 1);
            }
            else
            {
                claimButton.interactable = false;
                claimButtonText.color = new Color(1, 1, 1, 0.7058824f);
            }

        }
        else
        {
            claimButton.interactable = false;
            claimButtonText.color = new Color(1, 1, 1, 0.7058824f);
            // For a collected quest the whole reward panel is hidden, and the bar is forced to
            // full whatever itemCount holds.
            rewardPanelObj.SetActive(false);
            StartCoroutine(SetProgeressBar(_info.activityCount, _info.activityCount));
            claimButtonText.text = LocalizationManager.Instance.GetText("completed");
        }
    }

    public void ClaimButtonAction()
    {
        ATSoundManager.Instance.PlaySound(audioSource, ac_ClaimButton, false);
        // Every reward with a known id is granted, including one with a count of zero, even though
        // SetRewards hid that reward's panel.
        for(int i = 0; i < _info.rewards.Count; i++)
        {
            CombatReward reward = _info.rewards[i];
            switch (reward.id)
            {
                case "o1068":
                    {
                        AddRewardToSession("o1068", reward.rewardCount, xpIcon);
                        break;
                    }
                case "o1069":
                    {
                        AddRewardToSession("o1069", reward.rewardCount, gemsIcon);
                        break;
                    }
                case "o1070":
                    {
                        AddRewardToSession("o1070", reward.rewardCount, coinIcon);
                        break;
                    }
            }
        }

        // The collected flag is set on the session database's copy of the quest, found by category
        // and id, and also on _info. SetRewards then reads _info and shows the completed state.
        DailyQuestActivity info = SessionDb.DB.GetQuestByCode(_info.questObjectCategory, _info.id);
        if(info != null)
        {
            info.RewardCollected();
        }
        claimButton.interactable = false;
        _info.RewardCollected();
        SetRewards();
        RewardsSession.Instance.AddQuestCompleted();

        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
        eventParams.Add("questName", _info.title);
        if (SessionDb.DB != null)
        {
            eventParams.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            eventParams.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        }
        AnalyticsManager.FireAnalyticsEvent("Daily_Quests_Claim", eventParams);
    }

    void AddRewardToSession(string objectCode, int count, Image rewardIcon)
    {
        switch(objectCode)
        {
            case "o1070":
                // Coins and gems are added to the currency before their animation starts. XP
                // starts its animation first and is then applied through
                // Utility.UpdateCharacterXp.
                SessionDb.DB.currency.Add(CurrencyType.Coins, count);
                ShowAnimation(Destination.Coins, count, rewardIcon);
                break;
            case "o1069": //gems
                SessionDb.DB.currency.Add(CurrencyType.Gems, count);
                ShowAnimation(Destination.Gems, count, rewardIcon);
                break;
            case "o1068": //xp
                ShowAnimation(Destination.Xp, count, rewardIcon);
                Utility.UpdateCharacterXp("o615", count);
                break;
        }
    }

    void ShowAnimation(Destination destination, int count, Image rewardIcon)
    {
        GameObject movingObject = Instantiate(Resources.Load("Prefabs/UI/DailyReward/MovableReward")) as GameObject;
        // The animated icon is placed under the HUD's TopHUD child when a HUD exists. Otherwise it
        // goes under the canvas's Level child, which is moved to draw last, or under the canvas
        // itself when the canvas has no children.
        if (UIManager.Instance.HudControllerInstance != null)
        {
            movingObject.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform, false);
        }
        else if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject canvasLevel = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            movingObject.transform.SetParent(canvasLevel.transform, false);
            canvasLevel.transform.SetAsLastSibling();
        }
        else
        {
            movingObject.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        // As first sibling it draws behind the other children of its new parent.
        movingObject.transform.SetAsFirstSibling();
        movingObject.transform.localScale = Vector3.one;
        movingObject.transform.localPosition = Vector3.zero;

        movingObject.GetComponent<MoveRewardsOnCurve>().Init(rewardIcon.sprite, rewardIcon.gameObject, destination, count);
        // Each granted reward schedules its own RemoveHUD call, so claiming three rewards hides
        // the top HUD three times, two seconds after each animation starts.
        Invoke("RemoveHUD", 2f);
    }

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
    
    /// <summary>
    /// The bar slides in local x from -600 (empty) to 0 (full). For example, 3 of 5 gives 0.6 and
    /// moves it to -600 + 360 = -240. With totalCount 0 the float division does not throw but
    /// yields infinity or NaN.
    /// </summary>
    IEnumerator SetProgeressBar(int count, int totalCount)
    {
        float percent = (float)count / (float)totalCount;

        float xPos = -600 + (percent * 600 );
        countText.text = count + "/" + totalCount;
        // The counter text updates at once, while the bar waits 0.6 seconds before a 0.8-second
        // linear move.
        yield return new WaitForSeconds(0.6f);
        iTween.MoveTo(progressTrans.gameObject, iTween.Hash("time", 0.8f, "islocal", true, "x", xPos, "easetype", iTween.EaseType.linear));
        yield return null;

    }
}
