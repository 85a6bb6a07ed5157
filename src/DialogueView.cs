/*
 * Shows one dialogue entry in the UI and, when a victory dialogue is closed, turns the finished
 * battle into saved progress and rewards. SetView fills the icon, name and text from a
 * DialogueData and keeps it in _data. QuittingApplication later reads _data.dialogueTime, so
 * SetView has to run first. On a victory, QuittingApplication records stars or PVP status by
 * combat type, then splits the battle's rewards into instant ones, handled by GiveInstantRewards
 * and AddRewardToSession, and chest ones, attached to one selected hero by GiveChestRewards. The
 * completion flags it captures are read later in the same call and by SetNextEpisodeCode, which
 * unlocks the following episode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class DialogueView : MonoBehaviour
{
    public Image characterIcon;
    public Image popUpIcon;
    public Text descriptionText;
    public Text titleText;
    public Text nameText;
    public AudioSource audioSource;
    public Sprite speechBubble;
    public RectTransform rect;
    public RectTransform buttonRect;
    public RectTransform bubbleRect;
    public Animator _animator;
    /// <summary>
    /// Set by SetView and read by QuittingApplication to decide whether victory handling runs; it
    /// stays null until SetView has been called at least once.
    /// </summary>
    DialogueData _data;
    /// <summary>
    /// Cached once in Start and read by the chest-index filter in QuittingApplication, which skips
    /// that filter when this is null.
    /// </summary>
    ArenaManager arenaManager;


    void Start()
    {
        // FindObjectOfType returns null when no ArenaManager exists in the scene, and the reward
        // loop checks for that before reading chestIndexs.
        arenaManager = FindObjectOfType<ArenaManager>();
    }

    public void SetView(DialogueData data)
    {
        _data = data;
        // The portrait path encodes the character code and the expression as an integer; for
        // example, code "abc" with expression value 3 gives "Images/UI/Dialogue/abc_3_1".
        string filePath = "Images/UI/Dialogue/" + data.CharacterCode + "_" + ((int)data.characterExpression) + "_1";
        characterIcon.sprite = Utility.GetImageFromPath(filePath);

        // Falls back to the expression-1 portrait when no sprite exists for the requested
        // expression, so "abc_3_1" becomes "abc_1_1".
        if (characterIcon.sprite == null)
        {
            filePath = "Images/UI/Dialogue/" + data.CharacterCode + "_1_1";
            characterIcon.sprite = Utility.GetImageFromPath(filePath);
        }

        // When neither portrait loads, the icon is hidden and the speaker is identified by text
        // instead. This only happens when a nameText is assigned.
        if (characterIcon.sprite == null)
        {
            characterIcon.gameObject.SetActive(false);
            if (nameText != null)
            {
                nameText.gameObject.SetActive(true);
                // Prefers the display name from GameDb and shows the raw character code when the
                // character is not in GameDb.
                var heroDB = GameDb.DB.GetCharacterById(data.CharacterCode);
                if (heroDB != null)
                {
                    nameText.text = heroDB.name;
                }
                else
                {
                    nameText.text = data.CharacterCode;
                }
            }
        }

        // Runs even when the icon was hidden above, so it resizes the icon to whatever sprite it
        // holds.
        characterIcon.SetNativeSize();

        descriptionText.text = data.Description;
        // The font is replaced only when Utility supplies one; otherwise the font set on the
        // component stays.
        if (Utility.GetFont() != null)
        {
            descriptionText.font = Utility.GetFont();
        }
        // Line spacing per language: Russian and Turkish use 0.7, Korean and Japanese use 1.0, and
        // every other language uses 0.6.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
        {
            descriptionText.lineSpacing = 0.7f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            descriptionText.lineSpacing = 1.0f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr")
        {
            descriptionText.lineSpacing = 0.7f;
        }
        else
        {
            descriptionText.lineSpacing = 0.6f;
        }
        // Japanese keeps a best-fit minimum of 85 so its glyphs do not shrink past that size.
        // Other languages allow shrinking down to 0, and both share the 170 maximum. These bounds
        // only take effect when best fit is enabled on the Text.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            descriptionText.resizeTextMaxSize = 170;
            descriptionText.resizeTextMinSize = 85;
        }
        else
        {
            descriptionText.resizeTextMinSize = 0;
            descriptionText.resizeTextMaxSize = 170;
        }
        titleText.text = data.Title;
        // Plays the clip already assigned to this view's AudioSource each time a new dialogue is
        // set.
        ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip, false);
    }

    /// <summary>
    /// Sizes the popup from the text's preferred size. The width is capped at 800. A height above
    /// 300 becomes a fixed 500, and any smaller height gets 150 added. For example, 320 gives 500
    /// and 200 gives 350. The text rect itself is always 1400 wide.
    /// </summary>
    void SetPopUpSize()
    {
        float width = descriptionText.preferredWidth;
        float height = descriptionText.preferredHeight;

        if (width > 800)
            width = 800;
        if (height > 300)
            height = 500;
        else
            height += 150;
        descriptionText.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(1400f, height);
        rect.sizeDelta = new Vector2(width, height);
    }

    

    /// <summary>
    /// Closes the dialogue through the shared DialogueController and plays the pop sound.
    /// NextButtonClick below plays the same sound but asks the controller for the next entry
    /// instead.
    /// </summary>
    public void SkipButtonClick()
    {
        UIManager.Instance.DialogueControllerInstance.RemoveDialogue();
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Dialogue_Pop);
    }

    public void NextButtonClick()
    {
        UIManager.Instance.DialogueControllerInstance.ShowDialogue();
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Dialogue_Pop);
    }

    /// <summary>
    /// Runs victory bookkeeping for the dialogue shown by SetView. The mode-specific branch records
    /// progress first, then a shared gate decides whether rewards are handed out. Reward handling
    /// can add to RewardsHandler.Instance.BattleReward, through doSynergyCalculation, before that
    /// list is read.
    /// </summary>
    public void QuittingApplication()
    {
        // Every dialogue time other than AfterBattleVictory leaves this method without any effect.
        if (_data.dialogueTime == DialogueData.DialogueTime.AfterBattleVictory)
        {
            if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP || GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat)
            {
                //Live Event Rewards
                if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat)
                {
                    // Captured before the battle is saved below, so the reward gate later in this
                    // call sees whether the battle had been completed before this win.
                    isAlreadyOver = Utility.IsliveEventBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);

                    int newStars = 0;
                    CombatInfo battleCombatInfo = GameDb.DB.GetCombatById(RewardsHandler.Instance.battleCode);
                    string victoryCondition = battleCombatInfo.victoryStarCondition;
                    ArenaManager arenaManager = FindObjectOfType<ArenaManager>();

                    // Stars are computed from the combat's victory condition and the number of
                    // dead heroes, then scored against the hero count and average health
                    // percentage left in the arena.
                    CalculateWinStars winStar = new CalculateWinStars(victoryCondition, arenaManager.heroDeadCount);

                    newStars = winStar.CalculateStars(arenaManager.heroWizards.Count, arenaManager.averageHealthPercentage);

                    int totalStars = Utility.GetStoryModeBattleStar(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                    // Keeps the better of the stored and new star counts. With 2 stored and 1
                    // earned, 2 is saved; with 1 stored and 3 earned, 3 is saved.
                    newStars = (totalStars <= newStars) ? newStars : totalStars;
                    //Save World Stars in session Db
                    Utility.AddUpdateCompletedLiveEventBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, newStars);
                }

                //PVP Status and Rewards
                else if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
                {
                    // Status 1 is the win case in updatePVPBattleStatus; any other value takes the
                    // loss trophies.
                    updatePVPBattleStatus(1);

                }
            }
            else if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
            {
                // These four flags are snapshots taken before AddUpdateCompletedStoryModeBattle
                // runs. The reward gate below and SetNextEpisodeCode both rely on the state from
                // before this win.
                isAlreadyOver = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                isHardModeAlreadyOver = Utility.IsStoryModeBattleHardModeCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                isChestGiven = SessionDb.DB.GetChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                isHardChestGiven = SessionDb.DB.GetHardChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);

                //-----------------------------------Save war-star when story mode battle win ---------------------------//
                int newStars = 0;

                CombatInfo battleCombatInfo = GameDb.DB.GetCombatById(RewardsHandler.Instance.battleCode);
                string victoryCondition = battleCombatInfo.victoryStarCondition;
                ArenaManager arenaManager = FindObjectOfType<ArenaManager>();

                CalculateWinStars winStar = new CalculateWinStars(victoryCondition, arenaManager.heroDeadCount);

                newStars = winStar.CalculateStars(arenaManager.heroWizards.Count, arenaManager.averageHealthPercentage);

                int totalStars = Utility.GetStoryModeBattleStar(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                // Stars never go down. With 3 stored and 2 earned, 3 is saved again.
                newStars = (totalStars <= newStars) ? newStars : totalStars;

                int totalHardStars = Utility.GetStoryModeBattleHardStar(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                // A Hard win always saves a hard star of 1; any other difficulty writes back the
                // hard star value already stored.
                int hardStar = GameManager.Instance.combatDifficulty == CombatDifficulty.Hard ? 1 : totalHardStars;
                //Save World Stars in session Db
                Utility.AddUpdateCompletedStoryModeBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, newStars, hardStar);

                //-----------------------------------Save war-star when story mode battle win ---------------------------//

                //update battle completed attempts count
                SessionDb.DB.IncreaseCombatTries(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
                // Each flag is set once, when the finished battle matches the third (or, below,
                // the second) battle of the first episode in GameDb. After it is true the check is
                // skipped. Indexing requires that episode to list at least three battles.
                if (!SessionDb.DB.IsThirdBattleOver)
                {
                    var battle1 = GameDb.DB.episodes[0];
                    var battle3Id = battle1.battles[2].id;
                    if (RewardsHandler.Instance.battleCode == battle3Id)
                    {
                        SessionDb.DB.IsThirdBattleOver = true;
                    }
                }

                if (!SessionDb.DB.IsSecondBattleOver)
                {
                    var battle1 = GameDb.DB.episodes[0];
                    var battle2Id = battle1.battles[1].id;
                    if (RewardsHandler.Instance.battleCode == battle2Id)
                    {
                        SessionDb.DB.IsSecondBattleOver = true;
                    }
                }

                // Called after the battle is saved and the tries count is raised. It reads
                // isAlreadyOver, which was set above, to act only on a first clear.
                SetNextEpisodeCode();

                // Analytics payload for the win, including how many tries this battle took after
                // the increment above.
                var tempDic = new Dictionary<string, object>();
                tempDic.Add("episodeCode", RewardsHandler.Instance.episodeCode);
                tempDic.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
                tempDic.Add("episodeNode", RewardsHandler.Instance.battleCode);
                tempDic.Add("noOfTries", SessionDb.DB.GetCombatTries(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode));
                tempDic.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
                if (SessionDb.DB != null)
                {
                    tempDic.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                    tempDic.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                }
                AnalyticsManager.FireAnalyticsEvent("Story_Battle_Success_Tries", tempDic);
            }


            // DirectCombat never gives rewards here, and neither does a null BattleReward list.
            // Every other combat type, including those with no branch above, can reach the reward
            // code.
            if (GameManager.Instance.CombatType != CombatGamePlayType.DirectCombat && RewardsHandler.Instance.BattleReward != null)
            {
                if (RewardsHandler.Instance.BattleReward.Count != 0)
                {
                    // For any mode other than NormalCombat this test always passes. For story
                    // battles it fails only when the battle and the hard mode were both already
                    // completed and both chests were already given. In PVP modes the flags keep
                    // whatever values an earlier call on this view left in them.
                    if (!isAlreadyOver || GameManager.Instance.CombatType != CombatGamePlayType.NormalCombat || !isChestGiven || !isHardModeAlreadyOver || !isHardChestGiven)
                    {
                        // Synergy rewards are appended to BattleReward only on a first clear. They
                        // are appended before the loop below, so they are sorted into the instant
                        // list in this same pass.
                        if (!isAlreadyOver)
                        {
                            doSynergyCalculation();
                        }
                        if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
                        {
                            // The story-win achievement counts every NormalCombat win that passed
                            // the gate, whether or not the battle was cleared before.
                            AchievementsController.Instance.AddCountForType(Achievements_Type.SPBattle, Achievements_SubType.Win, 1);

                            // Quest progress is skipped when, for the current difficulty, the
                            // battle was already completed and its chest already given. Otherwise
                            // a Normal win counts toward WinBattle and a Hard win toward
                            // WinHardBattle.
                            if ((GameManager.Instance.combatDifficulty == CombatDifficulty.Normal && isAlreadyOver && isChestGiven) || (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard && isHardModeAlreadyOver && isHardChestGiven))
                            { }
                            else
                            {
                                if (GameManager.Instance.combatDifficulty == CombatDifficulty.Normal)
                                {
                                    if (QuestController.Instance.CheckQuestActivity(QuestActivity.WinBattle, "oc25", RewardsHandler.Instance.episodeCode))
                                    {
                                        QuestController.Instance.AddCountForType(QuestActivity.WinBattle, 1, "oc25", RewardsHandler.Instance.episodeCode);
                                    }
                                }
                                else
                                {
                                    if (QuestController.Instance.CheckQuestActivity(QuestActivity.WinHardBattle, "oc25", RewardsHandler.Instance.episodeCode))
                                    {
                                        QuestController.Instance.AddCountForType(QuestActivity.WinHardBattle, 1, "oc25", RewardsHandler.Instance.episodeCode);
                                    }
                                }
                            }
                        }


                        // Rewards are split by instantReward: 0 goes to a hero's chest, and any
                        // other value is granted immediately.
                        List<CombatReward> chestRewardsList = new List<CombatReward>();
                        List<CombatReward> instantRewardsList = new List<CombatReward>();
                        for (int i = 0; i < RewardsHandler.Instance.BattleReward.Count; i++)
                        {
                            CombatReward reward = RewardsHandler.Instance.BattleReward[i].Duplicate();
                            // Hard-mode-only rewards are dropped in Normal difficulty; Hard
                            // difficulty keeps both kinds.
                            if (GameManager.Instance.combatDifficulty == CombatDifficulty.Normal && reward.hardModeReward == 1)
                                continue;

                            // A reward tied to a chest index is kept only if the arena recorded
                            // that index in chestIndexs. Index 0 means the reward is not tied to a
                            // chest and is always kept.
                            if (arenaManager != null && reward.chestindex != 0 && !arenaManager.chestIndexs.Contains(reward.chestindex))
                            {
                                continue;
                            }

                            int instantReward = reward.instantReward;

                            if (instantReward == 0)
                            {
                                chestRewardsList.Add(reward);
                            }
                            else
                            {
                                // Instant "oc88" rewards without an id get a random token code, so
                                // AddRewardToSession receives a concrete object code.
                                if (reward.categoryCode == "oc88" && string.IsNullOrEmpty(reward.id))
                                {
                                    reward.id = Utility.GetRandomTokenCode();
                                }
                                instantRewardsList.Add(reward);
                            }
                            // In story battles every "oc88" reward, chest or instant, is recorded
                            // as given for this battle. An id is generated first if the reward
                            // still has none.
                            if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat && reward.categoryCode == "oc88")
                            {
                                if (string.IsNullOrEmpty(reward.id))
                                {
                                    reward.id = Utility.GetRandomTokenCode();
                                }
                                SessionDb.DB.SetTokenGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, reward.id);
                            }
                        }

                        // Chest rewards are assigned before instant rewards are granted; each list
                        // is handled only when it is non-empty.
                        if (chestRewardsList.Count > 0)
                        {
                            GiveChestRewards(chestRewardsList);
                        }

                        if (instantRewardsList.Count > 0)
                        {
                            GiveInstantRewards(instantRewardsList);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grants each instant reward by category code. Currency-like and token categories go through
    /// AddRewardToSession. Character cards ("oc24") are added to an owned character or move a
    /// locked one toward unlocking. "oc71" first resolves a random character through
    /// GetCharacterReward. Codes not listed in the switch are ignored.
    /// </summary>
    void GiveInstantRewards(List<CombatReward> instantRewardsList)
    {
        for (int i = 0; i < instantRewardsList.Count; i++)
        {
            CombatReward rewardItem = instantRewardsList[i];
            switch (rewardItem.categoryCode)
            {
                case "oc58":
                case "oc50":
                case "oc52":
                case "oc78":
                case "oc88":
                    AddRewardToSession(rewardItem.categoryCode, rewardItem.id, 1, rewardItem.rewardCount);
                    break;
                case "oc24":
                    // A character already in the session just receives the cards; the locked path
                    // below runs only when it is absent.
                    CharacterInfo charSess = SessionDb.DB.GetCharacterById(rewardItem.id);
                    if (charSess != null)
                    {
                        Utility.AddCardToCharacter(charSess, rewardItem.rewardCount, "DialogueView");
                    }
                    else
                    {
                        CharacterInfo charData = GameDb.DB.GetCharacterById(rewardItem.id);
                        if (charData != null)
                        {
                            // Works on a list copy of the locked characters and carries the saved
                            // card count from the locked entry onto the GameDb record before
                            // adding the new cards.
                            var unlCharList = SessionDb.DB.GetAllLockedCharacters().ToList();
                            if (unlCharList != null && unlCharList.Count > 0)
                            {
                                var lockedChar = unlCharList.Find(obj => obj.id == charData.id);
                                if (lockedChar != null)
                                {
                                    charData.collectedCardCount = lockedChar.collectedCardCount;
                                    unlCharList.Remove(lockedChar);
                                }
                            }
                            bool isCharacterUnlock = false;
                            // The tier id is the part after the first '-' in the character's tier
                            // string, so the tier must contain a dash.
                            TierInfo charTier = GameDb.DB.GetTierById(charData.tier.Split('-')[1]);
                            if (charTier != null)
                            {
                                // The unlock threshold is the card count of the tier's first
                                // requirement. It is -1 when there are no requirements, and in
                                // that case no cards are added at all.
                                int cardSlab = charTier.tiersRequirements == null ? -1 : charTier.tiersRequirements.Count > 0 ? charTier.tiersRequirements[0].cardCount : -1;
                                if (cardSlab > 0)
                                {
                                    Utility.AddCardToCharacter(charData, rewardItem.rewardCount, "Battle");
                                    // Example: 7 saved cards plus a reward of 5 with a threshold
                                    // of 10 reaches 12. If AddCardToCharacter adds the reward to
                                    // the count, the character unlocks and keeps the 2 extra
                                    // cards.
                                    if (charData.collectedCardCount >= cardSlab)
                                    {
                                        Utility.UnlockCharacter(charData);
                                        charData = SessionDb.DB.GetCharacterById(rewardItem.id);
                                        // Re-reads the character from the session after unlocking,
                                        // so the threshold is subtracted from the session's record
                                        // and not from the GameDb one.
                                        charData.collectedCardCount = charData.collectedCardCount - cardSlab;
                                        isCharacterUnlock = true;
                                    }
                                    else
                                    {
                                        rewardItem.id = charData.id;
                                        isCharacterUnlock = false;
                                    }
                                }
                            }

                            // Characters that stay locked are saved again through
                            // AddLockedCharacter with the updated card count.
                            if (!isCharacterUnlock)
                            {
                                unlCharList.Add(charData);
                                SessionDb.DB.AddLockedCharacter(charData);
                            }
                        }
                    }
                    break;
                case "oc71":
                    // Turns the "oc71" reward into a concrete "oc24" reward with a chosen
                    // character id and a random card count.
                    CombatReward characterReward = GetCharacterReward(rewardItem);
                    if (characterReward != null)
                    {
                        CharacterInfo charInfo = SessionDb.DB.GetCharacterById(characterReward.id);
                        // Looks the character up in order: owned session characters, then the
                        // session's locked characters, then GameDb's locked list. An owned
                        // character skips straight to the card grant in the else branch.
                        if (charInfo == null)
                        {
                            charInfo = SessionDb.DB.GetLockedCharacterById(characterReward.id);
                            if (charInfo == null)
                            {
                                charInfo = GameDb.DB.GetAllLockedCharacters().Find(obj => obj != null && obj.id == characterReward.id);
                            }
                            if (charInfo != null)
                            {
                                TierInfo charTier = GameDb.DB.GetTierById(charInfo.tier.Split('-')[1]);
                                if (charTier != null)
                                {
                                    var unlCharList = SessionDb.DB.GetAllLockedCharacters().ToList();
                                    if (unlCharList != null && unlCharList.Count > 0)
                                    {
                                        var lockedChar = unlCharList.Find(obj => obj.id == charInfo.id);
                                        if (lockedChar != null)
                                        {
                                            charInfo.collectedCardCount = lockedChar.collectedCardCount;
                                            unlCharList.Remove(lockedChar);
                                        }
                                    }
                                    bool isCharacterUnlock = false;
                                    // Uses the same threshold rule as the "oc24" case. Once
                                    // reached, the character is unlocked and the leftover cards
                                    // stay on its session record; otherwise it is saved back as
                                    // locked.
                                    int cardSlab = charTier.tiersRequirements == null ? -1 : charTier.tiersRequirements.Count > 0 ? charTier.tiersRequirements[0].cardCount : -1;
                                    if (cardSlab > 0)
                                    {
                                        Utility.AddCardToCharacter(charInfo, characterReward.rewardCount, "DialogueView");
                                        if (charInfo.collectedCardCount >= cardSlab)
                                        {
                                            Utility.UnlockCharacter(charInfo);
                                            charInfo = SessionDb.DB.GetCharacterById(characterReward.id);
                                            charInfo.collectedCardCount = charInfo.collectedCardCount - cardSlab;
                                            isCharacterUnlock = true;
                                        }
                                        else
                                        {
                                            characterReward.id = charInfo.id;
                                        }
                                    }
                                    if (!isCharacterUnlock)
                                    {
                                        unlCharList.Add(charInfo);
                                        SessionDb.DB.AddLockedCharacter(charInfo);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An owned character only gains cards; no unlock check is needed.
                            characterReward.id = charInfo.id;
                            Utility.AddCardToCharacter(charInfo, characterReward.rewardCount, "DialogueView");
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Picks a character id for a tier-based reward and returns it as an "oc24" card reward. The
    /// tier is "oc71-" plus reward.id. The id is left unset when no list offers a candidate, so the
    /// card grant in the caller finds no character.
    /// </summary>
    CombatReward GetCharacterReward(CombatReward reward)
    {
        CombatReward charReward = new CombatReward();
        // The card count is a random value between minAmount and maxAmount, truncated to an int.
        int count = (int)UnityEngine.Random.Range(reward.minAmount, reward.maxAmount);

        //0 -> new char only
        //1 -> ual char only
        //2 -> rare char only

        int UnlockStyle = reward.UnlockStyle;

        //GetCharacters from Rarity
        List<CharacterInfo> rarityCharacters = GameDb.DB.GetCharactersByTier("oc71-" + reward.id);

        //User locked Characters
        List<CharacterInfo> ULCharacters = SessionDb.DB.GetCharactersByTier("oc71-" + reward.id);

        List<CharacterInfo> newCharacters = new List<CharacterInfo>();

        List<CharacterInfo> allCharacters = SessionDb.DB.GetAllCharacters().ToList();
        List<CharacterInfo> allLockedCharacters = GameDb.DB.GetAllLockedCharacters();
        //Filter new characters
        foreach (var chr in rarityCharacters)
        {
            // Characters of the tier that the session does not list under that tier count as new.
            var character = ULCharacters.Find(obj => obj.id == chr.id);
            if (character == null)
            {
                newCharacters.Add(chr);
            }
        }

        //Get list of all character ucollected
        switch (UnlockStyle)
        {
            // Style 0 prefers a random new character and falls back to a random one the session
            // already has in that tier.
            case 0:
                //GetAllNew Characters
                foreach (var chr in rarityCharacters)
                {
                    var character = ULCharacters.Find(obj => obj.id == chr.id);
                    if (character == null)
                    {
                        newCharacters.Add(chr);
                    }
                }



                //Take a new chharacter if available
                if (newCharacters != null && newCharacters.Count > 0)
                {
                    // Random.Range with int bounds excludes the upper bound, so the index stays
                    // inside the list.
                    int randomIndex = UnityEngine.Random.Range(0, newCharacters.Count);
                    charReward.id = newCharacters[randomIndex].id;
                }
                else
                {   //Take any character
                    if (ULCharacters != null && ULCharacters.Count > 0)
                    {
                        int randomIndex = UnityEngine.Random.Range(0, ULCharacters.Count);
                        charReward.id = ULCharacters[randomIndex].id;
                    }
                }

                break;
            // Style 1 favours characters the session already has in the tier and uses new ones
            // only when it has none. Within a list it tries three bands in order, card count below
            // 50, 100 and 250 with widening level and rank limits, and takes a random entry when
            // no band matches.
            case 1:
                //GetAllNew Characters
                if (ULCharacters != null && ULCharacters.Count > 0)
                {
                    CharacterInfo targetChar = GetCharacterInfo(ULCharacters, 50, 1, 7);
                    if (targetChar == null)
                    {
                        targetChar = GetCharacterInfo(ULCharacters, 100, 8, 15);
                    }
                    if (targetChar == null)
                    {
                        targetChar = GetCharacterInfo(ULCharacters, 250, 15, 30);
                    }

                    if (targetChar == null)
                    {
                        int randomIndex = UnityEngine.Random.Range(0, ULCharacters.Count);
                        charReward.id = ULCharacters[randomIndex].id;
                    }
                    else
                    {
                        charReward.id = targetChar.id;
                    }
                }
                else
                {   //Take any character
                    if (newCharacters != null && newCharacters.Count > 0)
                    {
                        CharacterInfo targetChar = GetCharacterInfo(newCharacters, 50, 1, 7);
                        if (targetChar == null)
                        {
                            targetChar = GetCharacterInfo(newCharacters, 100, 8, 15);
                        }
                        if (targetChar == null)
                        {
                            targetChar = GetCharacterInfo(newCharacters, 250, 15, 30);
                        }

                        if (targetChar == null)
                        {
                            int randomIndex = UnityEngine.Random.Range(0, newCharacters.Count);
                            charReward.id = newCharacters[randomIndex].id;
                        }
                        else
                        {
                            charReward.id = targetChar.id;
                        }
                    }
                }
                break;
            // Style 2 takes any character of the tier at random, owned or not. Any other style
            // value leaves the id unset.
            case 2:
                //GetAll rare Characters
                if (rarityCharacters != null && rarityCharacters.Count > 0)
                {
                    int randomIndex = UnityEngine.Random.Range(0, rarityCharacters.Count);
                    charReward.id = rarityCharacters[randomIndex].id;
                }
                break;
            default:
                break;
        }
        // The chosen character is always granted as card category "oc24" with the random count.
        charReward.categoryCode = "oc24";
        charReward.rewardCount = count;

        return charReward;
    }

    /// <summary>
    /// Returns the character with the fewest collected cards among those below the given card
    /// count, with level at least levelStartValue and rank at most levelEndValue, never "o615".
    /// Example: eligible counts 30, 10 and 45 under a limit of 50 return the one with 10. It
    /// returns null when nothing matches.
    /// </summary>
    CharacterInfo GetCharacterInfo(List<CharacterInfo> ULCharacters, int value, int levelStartValue, int levelEndValue)
    {
        var chrList = ULCharacters.FindAll(obj => obj.collectedCardCount < value && obj.level >= levelStartValue && obj.rank <= levelEndValue && obj.id != "o615");
        if (chrList != null && chrList.Count > 0)
        {
            // Ascending sort by card count, so the first entry has the fewest cards; ties have no
            // guaranteed order.
            chrList.Sort((x, y) => x.collectedCardCount.CompareTo(y.collectedCardCount));
            CharacterInfo targetChar = chrList.FirstOrDefault();
            if (targetChar != null)
            {
                return targetChar;
            }
        }

        return null;
    }

    /// <summary>
    /// Applies one instant reward to the session. "oc78" creates a treasure dice. Every other
    /// category is dispatched by object code to currency, player XP, tokens or the collectible
    /// manager. The level argument is only used by the collectible path.
    /// </summary>
    void AddRewardToSession(string categoryCode, string objectCode, int level, int count)
    {
        if (categoryCode == "oc78")
        {
            TreasureDiceInfo tDiceInfo = new TreasureDiceInfo();
            // The dice's endTime is set to the current server time stamp.
            tDiceInfo.endTime = ServerTimer.Instance.TimeStamp;
            tDiceInfo.tresureCode = objectCode;

            SessionDb.DB.AddTreasureDice(tDiceInfo);
            // The dice counter is raised only for Story, PVP, AsyncPVP and Live combat types; any
            // other type adds the dice without counting it.
            if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
            {
                RewardsSession.Instance.AddTreasureDiceCount(1, "Story");
            }
            else if (GameManager.Instance.CombatType == CombatGamePlayType.PVPCombat)
            {
                RewardsSession.Instance.AddTreasureDiceCount(1, "PVP");
            }
            else if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
            {
                RewardsSession.Instance.AddTreasureDiceCount(1, "AsyncPVP");
            }
            else if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat)
            {
                RewardsSession.Instance.AddTreasureDiceCount(1, "Live");
            }
        }
        else
        {
            // These object codes each map to one kind of store; an unlisted code goes to
            // CollectibleManager with the category code, level and count.
            switch (objectCode)
            {
                case "o1070":
                    SessionDb.DB.currency.Add(CurrencyType.Coins, count);
                    break;
                case "o1069":
                    SessionDb.DB.currency.Add(CurrencyType.Gems, count);
                    break;
                case "o1068":
                    Utility.UpdateCharacterXp("o615", count, true, false);
                    break;
                case "o1445":
                case "o1444":
                case "o1442":
                case "o1441":
                case "o1443":
                    // Token rewards are stored, marked as given for this battle in story mode, and
                    // flagged as unseen for the player.
                    SessionDb.DB.AddToken(objectCode, count);
                    if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
                    {
                        SessionDb.DB.SetTokenGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, objectCode);
                    }
                    UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode);
                    break;
                default:
                    CollectibleManager.Instance.UpdateReward(categoryCode, objectCode, level, count);
                    UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode);
                    break;
            };
        }
    }

    /// <summary>
    /// Attaches the whole chest list to one randomly chosen eligible hero with a timer and a gem
    /// factor. Then it marks the chest as given for the current difficulty and fires a
    /// Battle_Rewards analytics event, which also fires when no hero was eligible.
    /// </summary>
    void GiveChestRewards(List<CombatReward> chestRewardsList)
    {
        // Eligible heroes are selected, not custom characters according to GameDb, present in the
        // session, and carrying no treasure chest yet.
        List<string> selectedHeroList = new List<string>();
        if (SessionDb.DB.SelectedHeroesCodes != null)
        {
            for (int i = 0; i < SessionDb.DB.SelectedHeroesCodes.Length; i++)
            {
                string heroCode = SessionDb.DB.SelectedHeroesCodes[i];
                var charInfoDb = GameDb.DB.GetCharacterById(heroCode);

                if (!charInfoDb.IsCustomCharacter)
                {
                    var charInfo = SessionDb.DB.GetCharacterById(heroCode);
                    // Only heroes with a session entry and no chest in progress are eligible.
                    if (charInfo != null && charInfo.tresureChest.Count == 0)
                    {
                        selectedHeroList.Add(heroCode);
                    }
                }
            }
        }

        string chestGiveToChar = string.Empty;
        if (selectedHeroList.Count > 0)
        {
            // Random.Range with int bounds excludes the count, so r is always a valid index.
            int r = UnityEngine.Random.Range(0, selectedHeroList.Count);
            chestGiveToChar = selectedHeroList[r];
        }
        if (chestGiveToChar != string.Empty && chestRewardsList.Count > 0)
        {
            var charInfos = SessionDb.DB.GetCharacterById(chestGiveToChar);

            {
                // Async PVP stores the episode code as the hero's battle id; other modes store the
                // battle code.
                if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
                {
                    charInfos.battleId = RewardsHandler.Instance.episodeCode;

                    charInfos.episodeId = RewardsHandler.Instance.episodeCode;
                }
                else
                {
                    charInfos.battleId = RewardsHandler.Instance.battleCode;

                    charInfos.episodeId = RewardsHandler.Instance.episodeCode;
                }


                //Get battle related assigned time
                CombatInfo battleCombatInfo = GameDb.DB.GetCombatById(RewardsHandler.Instance.battleCode);
                int diceTime = 0;
                float gems = 0;
                // The combat's own diceTimer is used when positive, together with GemsFactor.
                // Until the dice tutorial is done the timer is forced to 1 second, so the first
                // chest opens almost at once.
                if (battleCombatInfo != null)
                {
                    diceTime = battleCombatInfo.diceTimer;
                    if (battleCombatInfo.diceTimer > 0)
                    {
                        gems = GameDb.DB.masterValues.GemsFactor;
                    }
                    if (!TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted)
                    {
                        diceTime = 1;
                        gems = GameDb.DB.masterValues.GemsFactor;
                    }
                }

                // With no positive combat timer, the chest duration comes from the hero's tier
                // level requirements. Gems are duration divided by speed-up cost; for example 3600
                // / 60 gives 60.
                if (diceTime <= 0)
                {
                    TierInfo charTier = GameDb.DB.GetTierById(charInfos.tier.Split('-')[1]);
                    diceTime = charTier.LevelRequirements(charInfos.level).levelDiceDuration;
                    gems = (float)charTier.LevelRequirements(charInfos.level).levelDiceDuration / (float)charTier.LevelRequirements(charInfos.level).levelSpeedUpCost;
                }

                    // Converts the duration into an absolute expiry by adding the current server
                    // time stamp.
                    diceTime = diceTime + ServerTimer.Instance.ServerTimeStamp;
                    bool isPVPDice = false;
                    if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
                    {
                        isPVPDice = true;
                    }

                    // The final argument flags a PVP dice as 1 only for AsynchronousPVP.
                    Utility.AddTreasureToCharacter(chestGiveToChar, chestRewardsList, diceTime, gems, RewardsHandler.Instance.pvpAttackId, isPVPDice ? 1 : 0);
                    if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
                    {
                        RewardsSession.Instance.AddTreasureDiceCount(1, "Story");
                    }
                    else if (GameManager.Instance.CombatType == CombatGamePlayType.PVPCombat)
                    {
                        RewardsSession.Instance.AddTreasureDiceCount(1, "PVP");
                    }
                    else if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
                    {
                        RewardsSession.Instance.AddTreasureDiceCount(1, "AsyncPVP");
                    }
                    else if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat)
                    {
                        RewardsSession.Instance.AddTreasureDiceCount(1, "Live");
                    }

                    // The chest-given flag is stored per difficulty, which the reward gate in
                    // QuittingApplication reads on later wins.
                    if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
                    {
                        SessionDb.DB.SetHardChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, true);
                    }
                    else
                    {
                        SessionDb.DB.SetChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, true);
                    }
            }
        }

        // Records which hero got the dice, or "NotGiven" when none was eligible.
        var tempDic = new Dictionary<string, object>();
        if (!string.IsNullOrEmpty(chestGiveToChar))
        {
            tempDic.Add("diceAssignedHero", chestGiveToChar);
        }
        else
        {
            tempDic.Add("diceAssignedHero", "NotGiven");
        }
        tempDic.Add("currentEpisode", RewardsHandler.Instance.episodeCode);
        tempDic.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
        if (SessionDb.DB != null)
        {
            tempDic.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            tempDic.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        }
        AnalyticsManager.FireAnalyticsEvent("Battle_Rewards", tempDic);
    }

    /// <summary>
    /// Finds synergies shared by two or more of the selected heroes. Each shared synergy gains
    /// synergy XP and is appended to BattleReward as an instant reward of count 1. It is called
    /// before the reward split, so these entries are granted in the same pass.
    /// </summary>
    void doSynergyCalculation()
    {
        List<CharacterInfo> winnerHeroes = SessionDb.DB.SelectedHeroesCodes.Select((enity) => GameDb.DB.GetCharacterById(enity)).ToList();
        if (winnerHeroes != null && winnerHeroes.Count > 0)
        {
            // Flattens the synergy lists of all selected heroes into one list, keeping duplicates.
            List<string> allSynargies = winnerHeroes.Select((parent) => parent).SelectMany((p) => p.synerGies, (p, child) => child).ToList();
            // Keeps synergy ids that appear more than once. Example: hero A has s1 and s2, hero B
            // has s1 and hero C has s3, which leaves only s1.
            List<string> matchedSynargies = allSynargies.GroupBy((dup) => dup).Where((grouped) => grouped.Count() > 1).Select((grouped) => grouped.Key).ToList();

            if (matchedSynargies != null && matchedSynargies.Count > 0)
            {
                for (int i = 0; i < matchedSynargies.Count; i++)
                {
                    if (!string.IsNullOrEmpty(matchedSynargies[i]))
                    {
                        // XP goes to the session's synergy record before the reward entry is built
                        // from GameDb's synergy data.
                        SessionDb.DB.UpdateSynergyXP(matchedSynargies[i], GameDb.DB.masterValues.synergyXp);
                        CombatReward combatSynergy = new CombatReward();

                        var synergyData = GameDb.DB.GetSynergyById(matchedSynargies[i]);
                        combatSynergy.categoryCode = synergyData.categoryCode;
                        combatSynergy.id = synergyData.id;
                        combatSynergy.rewardCount = 1;
                        combatSynergy.instantReward = 1;

                        // The appended reward has instantReward 1, so the split sends it to
                        // GiveInstantRewards. There it is granted only if its category code
                        // matches one of that switch's cases.
                        RewardsHandler.Instance.BattleReward.Add(combatSynergy);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports an async PVP result to the server, with status 1 for a win. It works out the
    /// trophies gained and lost from the arena data, packs both teams into a JSON payload, and
    /// updates PVP quest counts on a win.
    /// </summary>
    void updatePVPBattleStatus(int status)
    {
        AsyncPVPController pvpController = GameManager.Instance.GetComponent<AsyncPVPController>();

        ArenaInfo arenaData = GameDb.DB.GetArenaById(RewardsHandler.Instance.episodeCode);
        int trophyGiven = 0;
        int trophyLost = 0;
        if (status == 1)
        {
            // The win counter cycles: with a delay of 3 it goes 1, 2, 3 and then resets to 0 on
            // the fourth win.
            SessionDb.DB.pvpBattleWinCounter++;
            if (SessionDb.DB.pvpBattleWinCounter > GameDb.DB.masterValues.pvpRewardDelayCounter)
            {
                SessionDb.DB.pvpBattleWinCounter = 0;
            }
            if (arenaData != null)
            {
                trophyGiven = arenaData.attackWinTrophies;

                // Defence-side trophies are included only when UILocalStatus holds no battle id.
                if (string.IsNullOrEmpty(UILocalStatus.GetBattleId()))
                {
                    trophyLost = arenaData.defenceLostTrophies;
                }
            }
        }
        else
        {
            if (arenaData != null)
            {
                trophyGiven = arenaData.attackLostTrophies;

                if (string.IsNullOrEmpty(UILocalStatus.GetBattleId()))
                {
                    trophyLost = arenaData.defenceWinTrophies;
                }
            }
        }
        string enemyTeamProtocol = Utility.GetTeamProtocol(SessionDb.DB.enemies);
        string heroTeamProtocol = Utility.GetTeamProtocol(SessionDb.DB.Heroes);

        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        // With a battle id the enemy team is sent as "aT" and the heroes as "oT"; without one the
        // roles are swapped.
        if (!string.IsNullOrEmpty(UILocalStatus.GetBattleId()))
        {
            data.AddField("aT", enemyTeamProtocol);
            data.AddField("oT", heroTeamProtocol);
        }
        else
        {
            data.AddField("oT", enemyTeamProtocol);
            data.AddField("aT", heroTeamProtocol);
        }

        string myEventProtocol = data.Print(false);
        
        // The coroutine runs on GameManager, so it keeps running if this view is destroyed before
        // the server responds.
        GameManager.Instance.StartCoroutine(pvpController.UpdateBattleStatus(SKApiHandler.Instance.Username,
                                            pvpController.opponentUdid,
                                            RewardsHandler.Instance.episodeCode,
                                            trophyGiven,
                                            trophyLost,
                                            UILocalStatus.GetBattleId(),
                                            status,
                                            myEventProtocol,
                                            RewardsHandler.Instance.episodeCode,
                                            (success, pvpBattleInfo) => {
                                                Debug.Log("success " + success);
                                                // On completion the hero team is cleared from the
                                                // session and the returned battle id is kept as the
                                                // PVP attack id, which GiveChestRewards passes to
                                                // the chest.
                                                SessionDb.DB.Heroes = null;
                                                RewardsHandler.Instance.pvpAttackId = pvpBattleInfo.battleId;
                                                SessionDb.DB.AddPvPAttackStatusInfo(pvpBattleInfo.battleId);
                                            }));
        // A win with a revenge id counts toward PVPRevenge; any other win counts toward PVPAttack.
        if (status == 1)
        {
            if(!string.IsNullOrEmpty(UILocalStatus.GetRevengeId()))
            {
                if (QuestController.Instance.CheckQuestActivity(QuestActivity.PVPRevenge, "oc92", RewardsHandler.Instance.episodeCode))
                {
                    QuestController.Instance.AddCountForType(QuestActivity.PVPRevenge, 1, "oc92", RewardsHandler.Instance.episodeCode);
                }
            }
            else if (QuestController.Instance.CheckQuestActivity(QuestActivity.PVPAttack, "oc92", RewardsHandler.Instance.episodeCode))
            {
                QuestController.Instance.AddCountForType(QuestActivity.PVPAttack, 1, "oc92", RewardsHandler.Instance.episodeCode);
            }
        }
    }

    /// <summary>
    /// Completion snapshots shared between QuittingApplication and SetNextEpisodeCode. They are set
    /// only in the story branch, and isAlreadyOver also in the live event branch, and keep their
    /// values between calls on this view.
    /// </summary>
    private bool isAlreadyOver = false,isHardModeAlreadyOver = false, isChestGiven = false, isHardChestGiven = false;

    // checking if episode has completly finished and unblock next one
    void SetNextEpisodeCode()
    {
        // Acts only on the first clear of a battle whose episode now counts as completed, so
        // replays of a finished episode do not unlock again.
        if (Utility.IsEpisodeCompleted(RewardsHandler.Instance.episodeCode) && !isAlreadyOver)
        {
            var episodes = GameDb.DB.GetAllEpisodes();

            string nextEpisodeCode = string.Empty;
            bool isFound = false;

            // Takes the episode listed right after the current one. Example: with episodes E1, E2
            // and E3 and E2 just completed, the result is E3. Completing the last episode leaves
            // the code empty and nothing is unlocked.
            foreach (var episode in episodes)
            {
                string eCode = episode.id;
                if (isFound)
                {
                    nextEpisodeCode = eCode;
                    break;
                }

                if (eCode == RewardsHandler.Instance.episodeCode)
                {
                    isFound = true;
                }
            }

            if (nextEpisodeCode != string.Empty)
            {
                // Episode complete analytics 
                var tempDic = new Dictionary<string, object>();
                // The reported episode code comes from UILocalStatus before SetCurrentEpisode
                // moves it forward below.
                tempDic.Add("episodeCode", UILocalStatus.GetCurrentEpisodeCode());
                tempDic.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
                tempDic.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                tempDic.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                AnalyticsManager.FireAnalyticsEvent("Episode_Complete", tempDic);

                // Quest progress for finishing an episode is looked up and counted under the next
                // episode's code.
                if (QuestController.Instance.CheckQuestActivity(QuestActivity.FinishEpisode, "oc67", nextEpisodeCode))
                {
                    QuestController.Instance.AddCountForType(QuestActivity.FinishEpisode, 1, "oc67", nextEpisodeCode);
                }

                AchievementsController.Instance.AddCountForType(Achievements_Type.Episode, Achievements_SubType.Win, 1);
                // Both the local UI status and the session's unlocked episode move to the next
                // episode.
                UILocalStatus.SetCurrentEpisode( nextEpisodeCode);
                SessionDb.DB.unlockedEpisodeCode = nextEpisodeCode;
            }
        }
    }
}
