/*
 * Handles the main screen's reward buttons: treasure dice, daily quests, daily rewards, spin
 * wheel, achievements and social. The click handlers that take isScroll first select the main page
 * and animate the bottom HUD, then call their action method 0.5 seconds later; otherwise the
 * action runs at once, except daily rewards, which is always delayed. An action method applies its
 * gates, disables its button, fires the "Blast" trigger and plays a sound, and 0.45 seconds later
 * a Show method puts a panel under the canvas and turns the button back on. Daily reward and spin
 * gates compare the character level with unlock levels from GameDb master values, and
 * CheckRewardStatus uses the same comparisons to pick locked or unlocked icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainPanelRewards : MonoBehaviour
{
    /// <summary>
    /// Each animator is set by trigger name, "Bubble" on enable and "Blast" on click, so its
    /// controller needs parameters with exactly those names.
    /// </summary>
    public Animator treasureAnimator, dailyQuestAnimator, dailyRewardAnimator, spinAnimator, achievementAnimator, socialAnimator;

    public Button treasureButton, dailyQuestButton, dailyRewardButton, spinButton, achievementButton, socialButton;

    /// <summary>
    /// Used only to switch back to the main page and animate the bottom HUD before a delayed action
    /// when a click arrives with isScroll set.
    /// </summary>
    public MainScreenScroll mainPanel;

    /// <summary>
    /// One shared source whose own clip is played for every button, so all six buttons sound the
    /// same.
    /// </summary>
    public AudioSource audioSource;

    /// <summary>
    /// The three icons that CheckRewardStatus swaps between their locked and unlocked sprites.
    /// </summary>
    public Image _dailyQuestsIcon, _rewardsIcon, _spinWheelIcon;

    #region COMPLEMENTS

    /// <summary>
    /// The bubble triggers wait for the GameManager delayed callback, but the icons refresh right
    /// away, so the lock state is recomputed each time this object is enabled.
    /// </summary>
    void OnEnable()
    {
        GameManager.Instance.GetDelayed(1,
            () =>
            {
                treasureAnimator.SetTrigger("Bubble");
                dailyQuestAnimator.SetTrigger("Bubble");
                dailyRewardAnimator.SetTrigger("Bubble");
                spinAnimator.SetTrigger("Bubble");
                achievementAnimator.SetTrigger("Bubble");
                socialAnimator.SetTrigger("Bubble");
            });
        CheckRewardStatus();
    }

    /// <summary>
    /// Each icon is locked only while the level is strictly below its threshold; for example, with
    /// dailySpinUnlockLevel 5, level 4 shows spin_locked and level 5 shows spin. The quest
    /// threshold comes from the MasteryLevel enum value and the other two come from master values.
    /// </summary>
    public void CheckRewardStatus()
    {
        int charLevel = Utility.GetCharacterLevel("o615", true);

        if(charLevel<(int)MasteryLevel.unlockQuest)
        {
            _dailyQuestsIcon.sprite = Utility.GetIconsImage("Locked/dailyQuest_locked");
        }
        else
        {
            _dailyQuestsIcon.sprite = Utility.GetIconsImage("Locked/dailyQuest");
        }

        if(charLevel < GameDb.DB.masterValues.dailySpinUnlockLevel)
        {
            _spinWheelIcon.sprite = Utility.GetIconsImage("Locked/spin_locked");
        }
        else
        {
            _spinWheelIcon.sprite = Utility.GetIconsImage("Locked/spin");
        }

        if(charLevel < GameDb.DB.masterValues.dailyRewardUnlockLevel)
        {
            _rewardsIcon.sprite = Utility.GetIconsImage("Locked/dailyRewards_locked");
        }
        else
        {
            _rewardsIcon.sprite = Utility.GetIconsImage("Locked/dailyRewards");
        }

        // Resizing after every swap makes each RectTransform match the sprite that was chosen,
        // since the locked and unlocked sprites come from separate image paths.
        _dailyQuestsIcon.SetNativeSize();
        _spinWheelIcon.SetNativeSize();
        _rewardsIcon.SetNativeSize();
    }

    #endregion COMPLEMENTS

    #region ONCLICK

    /// <summary>
    /// With isScroll set and at least one free die, the dice rewards panel opens immediately, with
    /// no page change, button animation or sound. Otherwise the normal treasure path runs, delayed
    /// by 0.5 seconds after the page change, or at once when isScroll is false.
    /// </summary>
    public void OnClickTreasures(bool isScroll)
    {
        if(isScroll)
        {
            if(SessionDb.DB.GetDailySpinInfo().freeDiceCount > 0)//if my dice exist then open reawards panel dfor my dices
            {
                ShowMyDice();
            }
            else
            {
                mainPanel.OnPageSelect((int)BottomHUDscreen.MainPanel);
                mainPanel.bottomHUD.Animate((int)BottomHUDscreen.MainPanel);

                // Invoke finds the method by its string name at run time, so renaming
                // TreasuresAction would break this call without any compile error; the same
                // applies to every other Invoke in this class.
                Invoke("TreasuresAction", 0.5f);
            }
        }
        else
        {
            TreasuresAction();
        }
    }

    /// <summary>
    /// Builds the argument list DiceRewardsPanel.SetData expects: one dictionary holding a
    /// TreasureDiceInfo marked as the daily dice and the dice's reward list.
    /// </summary>
    void ShowMyDice()
    {
        List<object> args = new List<object>();

        // The dice id is the second hyphen-separated segment of dailyFreeDieCode, so "a-b" gives
        // "b"; the code must contain a hyphen or the [1] index throws.
        DiceInfo dice = GameDb.DB.GetDiceById(GameDb.DB.masterValues.dailyFreeDieCode.Split('-')[1]);

        List<CombatReward> rewards = null;

        rewards = dice.diceRewards.ToList();

        Dictionary<string, object> data = new Dictionary<string, object>
        {
            { "TreasureDiceInfo", new TreasureDiceInfo() { battleCode = string.Empty, isDailyDice = true, name = LocalizationManager.Instance.GetText("daily_dice"), tresureCode = GameDb.DB.masterValues.dailyFreeDieCode.Split('-')[1] } },
            { "Rewards", rewards }
        };

        args.Add(data);

        // Reuses the panel cached in Globals when one exists and loads a new one from Resources
        // only when that reference is null.
        GameObject go = Globals.Instance.diceRewardPanelObject;

        if(go == null)
        {
            go = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DiceRewardsPanel")) as GameObject;
        }

        go.SetActive(true);
        
        // When the canvas has any children, the panel goes under the child named "Level", and that
        // child is moved to the end so it draws above its siblings. A canvas with children but
        // none named "Level" makes Find return null and the .gameObject access throw. The same
        // placement is repeated in every Show method.
        if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject go2 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            go.transform.SetParent(go2.transform, false);
            go2.transform.SetAsLastSibling();
        }
        else
        {
            go.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        // SetParent with worldPositionStays false keeps the prefab's local values, so scale and
        // position are reset explicitly to sit centred at unit size.
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        go.GetComponent<DiceRewardsPanel>().SetData(args, "MainPanel", string.Empty);
    }
    
    /// <summary>
    /// Unlike the other actions, this has no tutorial gate, and it removes the tutorial hand
    /// pointer. The button stays disabled until ShowTreasures runs 0.45 seconds later, which blocks
    /// repeated taps while "Blast" plays.
    /// </summary>
    void TreasuresAction()
    {
        TutorialController.Instance.RemoveUIHand();

        treasureButton.interactable = false;

        treasureAnimator.SetTrigger("Blast");
        ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip, false);

        Invoke("ShowTreasures", 0.45f);
    }

    void ShowTreasures()
    {
        // FindWithTag sees only active objects, so a second dice panel is created only when no
        // active "DicePanel" is showing; the button is re-enabled in either case.
        if(GameObject.FindWithTag("DicePanel") == null)
        {
            GameObject go = Globals.Instance.dicePanelObject;

            if(go == null)
            {
                go = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
            }

            go.SetActive(true);

            if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                GameObject go2 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                go.transform.SetParent(go2.transform, false);
                go2.transform.SetAsLastSibling();
            }
            else
            {
                go.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }

            go.transform.localScale = Vector3.one;

            go.GetComponent<DicePanel>().SetData("Rewards");
        }
        treasureButton.interactable = true;
    }

    /// <summary>
    /// Same shape as OnClickTreasures without the free-dice branch: either scroll to the main page
    /// and wait 0.5 seconds, or act at once.
    /// </summary>
    public void OnClickDailyQuest(bool isScroll)
    {
        if(isScroll)
        {
            mainPanel.OnPageSelect((int)BottomHUDscreen.MainPanel);
            mainPanel.bottomHUD.Animate((int)BottomHUDscreen.MainPanel);

            Invoke("DailyquestAction", 0.5f);
        }
        else
        {
            DailyquestAction();
        }
    }

    /// <summary>
    /// While the tutorial is incomplete or a dynamic tutorial is running, the click does nothing:
    /// no sound, no animation, and the button stays enabled. No level comparison is made here, so
    /// the locked quest icon does not block opening the panel.
    /// </summary>
    void DailyquestAction()
    {
        if(!SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }

        dailyQuestButton.interactable = false;

        dailyQuestAnimator.SetTrigger("Blast");
        ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip);

        Invoke("ShowDailyQuest", 0.45f);
    }

    void ShowDailyQuest()
    {
        // No cached instance is checked, so each successful click creates a fresh QuestPanel.
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/Quest/QuestPanel")) as GameObject;

        if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject go2 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            go.transform.SetParent(go2.transform, false);
            go2.transform.SetAsLastSibling();
        }
        else
        {
            go.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        // Moves the new panel to the end of its parent's children so it draws above everything
        // else under the same parent.
        go.transform.SetAsLastSibling();

        dailyQuestButton.interactable = true;
    }

    /// <summary>
    /// Both branches wait 0.5 seconds before DailyRewardAction, and only the scroll branch changes
    /// the page.
    /// </summary>
    public void OnClickDailyReward(bool isScroll)
    {
        if(isScroll)
        {
            mainPanel.OnPageSelect((int)BottomHUDscreen.MainPanel);
            mainPanel.bottomHUD.Animate((int)BottomHUDscreen.MainPanel);

            Invoke("DailyRewardAction", 0.5f);
        }
        else
        {
            Invoke("DailyRewardAction", 0.5f);
        }
    }

    /// <summary>
    /// Below the unlock level, a LockedItem alert replaces the panel, and the method returns before
    /// the button is disabled. For example, with dailyRewardUnlockLevel 3, the description is the
    /// localized "unlocksAtLevel" text followed by " 3".
    /// </summary>
    void DailyRewardAction()
    {
        if(!SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }

        int charLevel = Utility.GetCharacterLevel("o615", true);

        if(charLevel < GameDb.DB.masterValues.dailyRewardUnlockLevel)
        {
            GameObject go2 = Instantiate(Resources.Load("Prefabs/UI/Alerts/LockedItem")) as GameObject;
            if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                GameObject go3 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                go2.transform.SetParent(go3.transform, false);
                go3.transform.SetAsLastSibling();
            }
            else
            {
                go2.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }

            go2.transform.GetComponent<LockedItemUI>().description.text = LocalizationManager.Instance.GetText("unlocksAtLevel") + " " + GameDb.DB.masterValues.dailyRewardUnlockLevel;
            go2.transform.GetComponent<LockedItemUI>().title.text = LocalizationManager.Instance.GetText("rewardsDailyReward");
            go2.transform.GetComponent<LockedItemUI>().Icon.sprite = Utility.GetIconsImage("Locked/dailyRewards_locked");
            go2.transform.GetComponent<LockedItemUI>().Icon.SetNativeSize();
            go2.transform.SetAsLastSibling();

            return;
        }

        dailyRewardButton.interactable = false;

        dailyRewardAnimator.SetTrigger("Blast");
        ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip);

        Invoke("ShowDailyRewards", 0.45f);
    }

    /// <summary>
    /// Repeats the level gate 0.45 seconds after the action, so the same locked alert is shown if
    /// the level check fails at this point.
    /// </summary>
    void ShowDailyRewards()
    {
        int charLevel = Utility.GetCharacterLevel("o615", true);

        if(charLevel < GameDb.DB.masterValues.dailyRewardUnlockLevel)
        {
            GameObject go2 = Instantiate(Resources.Load("Prefabs/UI/Alerts/LockedItem")) as GameObject;
            if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                GameObject go3 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                go2.transform.SetParent(go3.transform, false);
                go3.transform.SetAsLastSibling();
            }
            else
            {
                go2.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }

            go2.transform.GetComponent<LockedItemUI>().description.text = LocalizationManager.Instance.GetText("unlocksAtLevel") + " " + GameDb.DB.masterValues.dailyRewardUnlockLevel;
            go2.transform.GetComponent<LockedItemUI>().title.text = LocalizationManager.Instance.GetText("rewardsDailyReward");
            go2.transform.GetComponent<LockedItemUI>().Icon.sprite = Utility.GetIconsImage("Locked/dailyRewards_locked");
            go2.transform.GetComponent<LockedItemUI>().Icon.SetNativeSize();
            go2.transform.SetAsLastSibling();

            return;
        }

        GameObject go = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DailyRewardsPanel")) as GameObject;

        if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject go2 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            go.transform.SetParent(go2.transform, false);
            go2.transform.SetAsLastSibling();
        }
        else
        {
            go.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        go.transform.SetAsLastSibling();

        dailyRewardButton.interactable = true;
    }

    /// <summary>
    /// isScroll defaults to false, so a call with no argument runs SpinAction immediately.
    /// </summary>
    public void OnClickSpin(bool isScroll = false)
    {
        if(isScroll)
        {
            mainPanel.OnPageSelect((int)BottomHUDscreen.MainPanel);
            mainPanel.bottomHUD.Animate((int)BottomHUDscreen.MainPanel);

            Invoke("SpinAction", 0.5f);
        }
        else
        {
            SpinAction();
        }
    }

    /// <summary>
    /// Same gates as DailyRewardAction: tutorial first, then dailySpinUnlockLevel, with a locked
    /// alert titled by "rewardsSpin" when the level is too low.
    /// </summary>
    void SpinAction()
    {
        if(!SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }

        int charLevel = Utility.GetCharacterLevel("o615", true);

        if(charLevel < GameDb.DB.masterValues.dailySpinUnlockLevel)
        {
            GameObject go2 = Instantiate(Resources.Load("Prefabs/UI/Alerts/LockedItem")) as GameObject;
            if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                GameObject go3 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                go2.transform.SetParent(go3.transform, false);
                go3.transform.SetAsLastSibling();
            }
            else
            {
                go2.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }

            go2.transform.GetComponent<LockedItemUI>().description.text = LocalizationManager.Instance.GetText("unlocksAtLevel") + " " + GameDb.DB.masterValues.dailySpinUnlockLevel;
            go2.transform.GetComponent<LockedItemUI>().title.text = LocalizationManager.Instance.GetText("rewardsSpin");
            go2.transform.GetComponent<LockedItemUI>().Icon.sprite = Utility.GetIconsImage("Locked/spin_locked");
            go2.transform.GetComponent<LockedItemUI>().Icon.SetNativeSize();
            go2.transform.SetAsLastSibling();

            return;
        }

        spinButton.interactable = false;

        spinAnimator.SetTrigger("Blast");
        ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip);

        Invoke("ShowSpin", 0.45f);
    }

    /// <summary>
    /// Checks the spin unlock level again, then picks one wheel configuration for the player's
    /// level and opens the spin wheel panel with it.
    /// </summary>
    void ShowSpin()
    {
        int charLevel = Utility.GetCharacterLevel("o615", true);

        if(charLevel < GameDb.DB.masterValues.dailySpinUnlockLevel)
        {
            GameObject go2 = Instantiate(Resources.Load("Prefabs/UI/Alerts/LockedItem")) as GameObject;
            if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                GameObject go3 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                go2.transform.SetParent(go3.transform, false);
                go3.transform.SetAsLastSibling();
            }
            else
            {
                go2.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }

            go2.transform.GetComponent<LockedItemUI>().description.text = LocalizationManager.Instance.GetText("unlocksAtLevel") + " " + GameDb.DB.masterValues.dailySpinUnlockLevel;
            go2.transform.GetComponent<LockedItemUI>().title.text = LocalizationManager.Instance.GetText("rewardsSpin");
            go2.transform.GetComponent<LockedItemUI>().Icon.sprite = Utility.GetIconsImage("Locked/spin_locked");
            go2.transform.GetComponent<LockedItemUI>().Icon.SetNativeSize();
            go2.transform.SetAsLastSibling();

            return;
        }

        //Check user level and spin wheel level for sectors 
        List<SpinWheelInfo> spinInfosAll = GameDb.DB.GetSpinWheelByLevel(charLevel);

        //if user level more than limit level spin sector will be limited
        if(spinInfosAll.Count == 0)
        {
            // A level with no wheel entries falls back to the entries for generalMasteryCap. That
            // fallback list must not be empty, or the random index below has nothing to select.
            spinInfosAll = GameDb.DB.GetSpinWheelByLevel((int)MasteryLevel.generalMasteryCap);
        }
        else
        {
            spinInfosAll = GameDb.DB.GetSpinWheelByLevel(charLevel);
        }

        // The integer Random.Range excludes its upper bound, so with three entries the index is 0,
        // 1 or 2.
        int index = UnityEngine.Random.Range(0, spinInfosAll.Count);

        SpinWheelInfo spinInfo = spinInfosAll[index];

        GameObject go = Instantiate(Resources.Load("Prefabs/UI/SpinWheel/SpinWheelPanel")) as GameObject;

        if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject go2 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            go.transform.SetParent(go2.transform, false);
            go2.transform.SetAsLastSibling();
        }
        else
        {
            go.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        // The chosen configuration's sectors are copied into a CombatReward list, which the
        // SpinWheel component uses as its wheel segments.
        go.GetComponent<SpinWheel>().SpinWheelForCode(spinInfo.sectors.ToList<CombatReward>(), true);

        spinButton.interactable = true;
    }

    /// <summary>
    /// Only the tutorial gate applies here, with no level check. After it passes, the sound and the
    /// "Achievements_Tap" analytics event fire before the button is disabled and the panel is
    /// scheduled.
    /// </summary>
    public void OnClickAchievement()
    {
        if(!SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }

        //send analytics event on achievement panel opened
        ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip);

        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));

        // The bucket keys are added only when SessionDb.DB is non-null, so the event can carry
        // just the player level.
        if(SessionDb.DB != null)
        {
            data.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            data.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        }

        AnalyticsManager.FireAnalyticsEvent("Achievements_Tap", data);

        achievementButton.interactable = false;

        achievementAnimator.SetTrigger("Blast");

        Invoke("ShowAchievement", 0.45f);
    }

    void ShowAchievement()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/Achievements/AchievementPanel")) as GameObject;

        if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject go2 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            go.transform.SetParent(go2.transform, false);
            go2.transform.SetAsLastSibling();
        }
        else
        {
            go.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        // Unlike the other panels, this one is moved to the start of its parent's children, so
        // later siblings draw over it.
        go.transform.SetAsFirstSibling();

        achievementButton.interactable = true;
    }

    /// <summary>
    /// The click sound plays before the tutorial gate, so it is heard even when the click is then
    /// ignored.
    /// </summary>
    public void OnCLickSocial()
    {
        //play Sound
        ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip);

        if(!SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }

        socialButton.interactable = false;

        socialAnimator.SetTrigger("Blast");

        Invoke("ShowSocial", 0.45f);
    }

    /// <summary>
    /// Scale and position are not reset here, so the social panel keeps whatever local transform
    /// values its prefab defines.
    /// </summary>
    void ShowSocial()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/Settings/SocialPanel")) as GameObject;

        if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject go2 = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            go.transform.SetParent(go2.transform, false);
            go2.transform.SetAsLastSibling();
        }
        else
        {
            go.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        socialButton.interactable = true;
    }

    #endregion
}
