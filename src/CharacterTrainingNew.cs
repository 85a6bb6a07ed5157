/*
 * Builds a hero's training panel and carries out its three upgrades: level (train), rank and tier.
 * Init reads the tier's requirements from GameDb and the balances from SessionDb into private
 * fields through setLevelData, setRankData and SetTierData. setUI then renders those fields and
 * sets the buttons, so the data methods must run before it. Each button action checks the cached
 * requirements, deducts the cost and plays an upgrade prefab. It then advances the hero's value,
 * persists it, reloads the data, refreshes the UI and saves. XP from all upgrades is summed in
 * three counters and credited once in OnDestroy. The three progress bars are moved by the
 * SetProgress coroutine with iTween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Needs characterInfo and all the UI references assigned before Start, because Init dereferences
/// them without null checks apart from the LevelStatus group.
/// </summary>
public class CharacterTrainingNew : MonoBehaviour
{
    public Animator cardAnimator;
    public Animator coinAnimator;
    public GameObject barGlow;
    public GameObject maxUpgradeObject;
    public GameObject maxTrainObject, maxTierObject;
    /// <summary>
    /// Widgets of the level section that setUI hides once the hero's level has caught up with the
    /// player level, with LevelUpBlock shown instead.
    /// </summary>
    public GameObject LevelStatus, LevelProgressBar, LevelBedge, LevelUpBlock;

    public Text CharacterLevelText;
    public Text CharacterRankText, characterTierText;
    public Text CoinsText, TokensText, tokenForLevel, tokenForRank;
    public RectTransform barRect, rankBarRect, tierBarRect;

    public CharacterInformationNew characterInfo;

    public Text NextLevelCardText;
    public Text TotalCardText;
    public Text NextRankCardText;
    public Text LockedText;
    public Button trainButton;
    public Button upgradeButton;
    public Button tierUpButton;
    int characterTotalLevels;
    int characterTotalRanks;
    /// <summary>
    /// Costs of the next level and rank step, loaded by setLevelData and setRankData. Each holds -1
    /// when no further step exists, and setUI treats any value of zero or below as nothing to show.
    /// rankUpTokens is compared with, and deducted from, the coin or gem balance.
    /// </summary>
    int levelUpCoins, levelUpTockens, rankUpTokens;
    int nextRankCardCount;
    /// <summary>
    /// Default caps, used only when no tier is found. setLevelData and setRankData overwrite the
    /// level and rank caps, and SetTierData overwrites the tier cap when the next tier exists.
    /// </summary>
    int characterMaxLevelsUp = 7;
    int characterMaxRankUp = 7;
    int characterMaxTierUp = 5;

    TierInfo tierInfo;
    /// <summary>
    /// XP earned by upgrades in this panel's lifetime. Each accumulates across repeated upgrades
    /// and is passed cumulatively to the animation prefabs.
    /// </summary>
    int levelUpXp, rankUpXP, tierUpXp;
    int totalTokenCount;
    int totalGemsCount, totalCoinsCount;
    /// <summary>
    /// Currency ids taken from the tier's card conversion lists. Wherever they are used, "o1070"
    /// selects CurrencyType.Coins and any other id selects Gems.
    /// </summary>
    string RankUpCurrencyType, LevelUpCurrencyType;

    public Image tokenImage, levelTokenImage, levelCoinsImage;
    public GameObject levelUpAlert;
    public Sprite cardIcon, tokenIcon, coinsIcon;

    public Text CharacterLevelStatus;
    public Text CharacterRankupStatus;
    public Text characterTierUpStatus;

    /// <summary>
    /// Cards and coins for the next tier, both -1 at the top tier or when the next tier lists no
    /// requirement.
    /// </summary>
    int requiredCardsForTierUp;
    int requiredCoinsFortierUp;
    public Text cardsTexForTierUp;
    public Text coinsTextForTierUp;

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Sums the XP from every upgrade made while the panel was open and credits it in one call to
    /// the "o615" character, skipping the call when nothing was earned. The alert is destroyed
    /// explicitly because Init parents it to HudCanvas rather than to this object.
    /// </summary>
    void OnDestroy()
    {
        int totalXP = levelUpXp + rankUpXP + tierUpXp;
        if (totalXP > 0)
        {
            Utility.UpdateCharacterXp("o615", totalXP, true, true);
        }

        Destroy(levelUpAlert);
    }

    /// <summary>
    /// The tier id is the part of the tier string after the '-'. Session info is tried first, and
    /// requirement data is loaded only when the hero's level is above zero. tierInfo stays null
    /// otherwise, leaving the requirement fields unset and the default caps in place.
    /// </summary>
    void Init()
    {

        if (characterInfo.characterSessionInfo != null
            && string.IsNullOrEmpty(characterInfo.characterSessionInfo.tier.Split('-')[1]) == false
            && characterInfo.characterCurrentLevel > 0)
        {
            tierInfo = GameDb.DB.GetTierById(characterInfo.characterSessionInfo.tier.Split('-')[1]);
            if (tierInfo != null)
            {
                setLevelData();
                setRankData();
                SetTierData();
            }
        }

        // Fallback to the static hero info's tier when the session lookup produced no tier.
        // SetTierData still reads the session tier, so it does nothing here when session info is
        // null.
        if (tierInfo == null &&
            string.IsNullOrEmpty(characterInfo.characterSKInfo.tier.Split('-')[1]) == false
            && characterInfo.characterCurrentLevel > 0)
        {
            tierInfo = GameDb.DB.GetTierById(characterInfo.characterSKInfo.tier.Split('-')[1]);
            if (tierInfo != null)
            {
                setLevelData();
                setRankData();
                SetTierData();
            }
        }

        // One alert per panel, placed last among HudCanvas's children so it draws above its
        // siblings. It stays hidden until a button action fills it and shows it.
        levelUpAlert = Instantiate(Resources.Load("Prefabs/UI/Tutorial/LevelUpDialogueAlert")) as GameObject;
        var targetCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
        levelUpAlert.transform.SetParent(targetCanvas.transform, false);
        levelUpAlert.transform.SetAsLastSibling();
        levelUpAlert.SetActive(false);

        // With no session info the hero is not owned, so only the background and the lock overlay
        // stay visible. The tier lookups above skip characterSessionInfo when it is null.
        if (characterInfo.characterSessionInfo == null)
        {
            foreach (Transform item in transform)
            {

                if (item.gameObject.name == "bg")
                {
                    item.gameObject.SetActive(true);
                }

                else if (item.gameObject.name == "Locked")
                {
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
        else if (characterInfo.characterSessionInfo != null)
        {
            setUI();
            LockedText.gameObject.SetActive(false);
        }

        // The bars start animating whether or not the hero is owned. With no tier data they divide
        // by the default caps of 7, 7 and 5.
        StartCoroutine(SetProgress(characterInfo.characterCurrentLevel, characterMaxLevelsUp, barRect));
        StartCoroutine(SetProgress(characterInfo.characterCurrentRank, characterMaxRankUp, rankBarRect));
        StartCoroutine(SetProgress(characterInfo.characterTier, characterMaxTierUp, tierBarRect));
    }

    /// <summary>
    /// Reads the hero's own token balance and the level cap, which equals the number of level
    /// requirements. The requirement looked up is the one at the current level. With 6
    /// requirements, level 6 still gets an entry, while level 7 gets -1 for both tokens and cost.
    /// </summary>
    void setLevelData()
    {
        totalTokenCount = SessionDb.DB.GetTokenCount(characterInfo.characterSKInfo.GetTokenID());
        characterMaxLevelsUp = tierInfo.levelsRequirements.Count;

        if (characterInfo.characterCurrentLevel <= tierInfo.levelsRequirements.Count)
        {
            levelUpTockens = tierInfo.LevelRequirements(characterInfo.characterCurrentLevel).tokenCount;
            levelUpCoins = tierInfo.LevelRequirements(characterInfo.characterCurrentLevel).cost;
        }
        else
        {
            levelUpTockens = -1;
            levelUpCoins = -1;
        }
    }

    /// <summary>
    /// The rank cap is one more than the number of rank requirements, so 6 requirements give a cap
    /// of 7. Both currency ids come from the first entry of their conversion lists, which must be
    /// non-empty. A rank past the last requirement gets -1 for cards and tokens.
    /// </summary>
    void setRankData()
    {
        totalGemsCount = SessionDb.DB.currency.Get(CurrencyType.Gems);
        totalCoinsCount = SessionDb.DB.currency.Get(CurrencyType.Coins);
        characterMaxRankUp = tierInfo.ranksRequirements.Count + 1;
        RankUpCurrencyType = tierInfo.cardConversions[0].currencyId;
        LevelUpCurrencyType = tierInfo.levelUpCardConversions[0].currencyId;
        if (characterInfo.characterCurrentRank <= tierInfo.ranksRequirements.Count)
        {
            nextRankCardCount = tierInfo.RankRequirements(characterInfo.characterCurrentRank).cardCount;
            rankUpTokens = tierInfo.RankRequirements(characterInfo.characterCurrentRank).tokenCount;
        }
        else
        {
            nextRankCardCount = -1;
            rankUpTokens = -1;
        }
    }

    /// <summary>
    /// Looks up the tier that follows the current one and takes its first tier requirement as the
    /// cost of moving up. The cap is the total number of tiers in GameDb. This also overwrites both
    /// currency ids with the next tier's, so the ids left in place depend on whether setRankData
    /// runs before or after this.
    /// </summary>
    void SetTierData()
    {
        if (characterInfo.characterSessionInfo != null
            && string.IsNullOrEmpty(characterInfo.characterSessionInfo.tier.Split('-')[1]) == false
            && characterInfo.characterCurrentLevel > 0)
        {
            string nextTier = GetNextTier(characterInfo.characterSessionInfo.tier.Split('-')[1]);
            var tierInfoNext = GameDb.DB.GetTierById(nextTier.Split('-')[1]);
            if (tierInfoNext != null)
            {
                totalGemsCount = SessionDb.DB.currency.Get(CurrencyType.Gems);
                totalCoinsCount = SessionDb.DB.currency.Get(CurrencyType.Coins);
                characterMaxTierUp = GameDb.DB.GetAllTiers().Count;
                RankUpCurrencyType = tierInfoNext.cardConversions[0].currencyId;
                LevelUpCurrencyType = tierInfoNext.levelUpCardConversions[0].currencyId;

                if (characterInfo.characterTier >= characterMaxTierUp)
                {
                    requiredCardsForTierUp = -1;
                    requiredCoinsFortierUp = -1;
                }
                else
                {
                    requiredCardsForTierUp = tierInfoNext.tiersRequirements != null
                                             && tierInfoNext.tiersRequirements.Count > 0
                        ? tierInfoNext.tiersRequirements[0].cardCount
                        : -1;
                    requiredCoinsFortierUp = tierInfoNext.tiersRequirements != null
                                             && tierInfoNext.tiersRequirements.Count > 0
                        ? tierInfoNext.tiersRequirements[0].coinsCount
                        : -1;
                }
            }
        }
    }

    /// <summary>
    /// Maps a bare tier id to the full "oc71-" string of the following tier in a fixed chain of
    /// five ids, so callers split it again. The last id maps to itself. An id outside the chain, or
    /// an empty one, is returned unchanged.
    /// </summary>
    string GetNextTier(string tier)
    {
        string nextTier = tier;
        if (string.IsNullOrEmpty(nextTier) == false)
        {
            switch (nextTier)
            {
                case "o1012":
                    nextTier = "oc71-o1013";
                    break;

                case "o1013":
                    nextTier = "oc71-o1014";
                    break;

                case "o1014":
                    nextTier = "oc71-o1015";
                    break;

                case "o1015":
                    nextTier = "oc71-o2321";
                    break;

                case "o2321":
                    nextTier = "oc71-o2321";
                    break;
            }
        }

        return nextTier;
    }

    /// <summary>
    /// Writes the counters and icons, then decides each button's state in stages, with later checks
    /// overriding earlier ones. For the train button, every assignment before enableTrainngBtn is
    /// applied further down is provisional. It must run after the data methods, because it reads
    /// only the cached fields.
    /// </summary>
    void setUI()
    {
        CharacterLevelStatus.text = characterInfo.characterCurrentLevel.ToString() + "/" +
                                    characterMaxLevelsUp.ToString();
        CharacterRankupStatus.text = characterInfo.characterCurrentRank.ToString() + "/" +
                                     characterMaxRankUp.ToString();
        characterTierUpStatus.text = characterInfo.characterTier.ToString() + "/" +
                                     characterMaxTierUp.ToString();
        tokenImage.sprite = Utility.GetIconsImage(RankUpCurrencyType + "_1");
        levelCoinsImage.sprite = Utility.GetIconsImage(LevelUpCurrencyType + "_1");

        // Training tokens are compared with this hero's own token count, as the rank section
        // displays it.
        if (levelUpTockens > totalTokenCount)
        {
            tokenForLevel.color = new Color(1, 0, 0, 1);
            trainButton.interactable = false;
        }
        else
        {
            tokenForLevel.color = new Color(0, 1, 0, 1);
            trainButton.interactable = true;
        }

        // The -1 sentinel, or any requirement of zero or less, blanks the level cost texts and
        // disables training.
        if (levelUpTockens > 0)
        {
            NextLevelCardText.text = "/" + levelUpTockens.ToString();
            tokenForLevel.text = totalTokenCount.ToString();
            CoinsText.text = levelUpCoins.ToString();
        }
        else
        {
            NextLevelCardText.text = string.Empty;
            CoinsText.text = string.Empty;
            tokenForLevel.text = string.Empty;
            if (trainButton.interactable)
            {
                trainButton.interactable = false;
            }
        }

        // At or above the level cap the max marker shows and the cost texts are cleared again,
        // whatever the branch above wrote.
        if (characterInfo.characterCurrentLevel >= characterMaxLevelsUp)
        {
            trainButton.interactable = false;
            maxTrainObject.SetActive(true);
            NextLevelCardText.text = string.Empty;
            tokenForLevel.text = string.Empty;
            CoinsText.text = string.Empty;
        }

        // Starts from the token check alone. The player level gate below can only switch it off.
        var enableTrainngBtn = false;
        if (totalTokenCount >= levelUpTockens)
        {
            enableTrainngBtn = true;
        }

        // The level read for "o615" is used as the player level that caps hero training. Below it,
        // only reaching the level cap blocks training. At or above it, training is blocked and the
        // level widgets are swapped for a message naming the next player level. With hero 5 and
        // player 5 the message asks for level 6, and with hero 6 and player 5 it asks for 7.
        var levelDepedandLevel = Utility.GetCharacterLevel("o615", true);

        if (characterInfo.characterCurrentLevel < levelDepedandLevel)
        {
            if (characterInfo.characterCurrentLevel >= characterMaxLevelsUp)
            {
                enableTrainngBtn = false;
            }
        }
        else if (characterInfo.characterCurrentLevel >= levelDepedandLevel)
        {

            enableTrainngBtn = false;

            if (LevelStatus != null && LevelStatus.activeSelf)
            {
                LevelStatus.SetActive(false);
            }

            if (LevelProgressBar != null && LevelProgressBar.activeSelf)
            {
                LevelProgressBar.SetActive(false);
            }

            if (LevelBedge != null && LevelBedge.activeSelf)
            {
                LevelBedge.SetActive(false);
            }

            // Fills and shows the block only while it is inactive, so a repeated setUI leaves an
            // already shown message as it is.
            if (LevelUpBlock != null && !LevelUpBlock.activeSelf)
            {
                var nextPlayerLevel = 0;
                if (characterInfo.characterCurrentLevel > levelDepedandLevel)
                {
                    nextPlayerLevel = characterInfo.characterCurrentLevel + 1;
                }
                else if (characterInfo.characterCurrentLevel == levelDepedandLevel)
                {
                    nextPlayerLevel = levelDepedandLevel + 1;
                }

                LevelUpBlock.GetComponent<Text>().text =
                    "TRAIN again at Player Level " + nextPlayerLevel.ToString();
                LevelUpBlock.SetActive(true);
            }
        }

        // Marks the cost red only when the tokens are enough but the wallet, in the currency
        // chosen by LevelUpCurrencyType, cannot cover levelUpCoins. Otherwise the cost stays
        // white.
        if (totalTokenCount >= levelUpTockens && levelUpCoins > 0 &&
            !SessionDb.DB.currency.Contains(
                LevelUpCurrencyType == "o1070"
                    ? CurrencyType.Coins
                    : CurrencyType.Gems, levelUpCoins, false, string.Empty, string.Empty))
        {
            CoinsText.color = new Color(1, 0, 0, 1);
        }
        else
        {
            CoinsText.color = new Color(1, 1, 1, 1);
        }

        trainButton.interactable = enableTrainngBtn;
        levelTokenImage.sprite =
            Utility.GetIconsImage(characterInfo.characterSKInfo.GetTokenID() + "_1");
        TotalCardText.text = characterInfo.characterSessionInfo.collectedCardCount.ToString();
        CharacterLevelText.text = characterInfo.characterCurrentLevel.ToString();
        CharacterRankText.text = characterInfo.characterCurrentRank.ToString();
        characterTierText.text = characterInfo.characterTier.ToString();

        // Only switches the rank button on. When the balance is short, the button keeps its
        // previous state unless the checks below switch it off.
        if ((RankUpCurrencyType == "o1070" &&
            totalCoinsCount >= rankUpTokens) ||
            (RankUpCurrencyType != "o1070" && totalGemsCount >= rankUpTokens))
        {
            upgradeButton.interactable = true;
        }

        // The -1 sentinel for rankUpTokens blanks the rank cost texts and disables the button.
        if (rankUpTokens > 0)
        {
            tokenForRank.text = totalTokenCount.ToString();
            TokensText.text = rankUpTokens.ToString();
        }
        else
        {
            TokensText.text = string.Empty;
            tokenForRank.text = string.Empty;
            if (upgradeButton.interactable)
            {
                upgradeButton.interactable = false;
            }
        }

        // Local position zero is the full position of a bar in SetProgress, so this shows a full
        // bar at the rank cap.
        if (characterInfo.characterCurrentRank >= characterMaxRankUp)
        {
            rankBarRect.localPosition = Vector3.zero;
            upgradeButton.interactable = false;
            maxUpgradeObject.SetActive(true);
        }

        // Compares the next tier's card need with the cards collected. A -1 requirement passes
        // here and is switched off by the following check.
        if (requiredCardsForTierUp > characterInfo.characterSessionInfo.collectedCardCount)
        {
            TotalCardText.color = new Color(1, 0, 0, 1);
            tierUpButton.interactable = false;
        }
        else
        {
            TotalCardText.color = new Color(0, 1, 0, 1);
            tierUpButton.interactable = true;
        }

        if (requiredCardsForTierUp > 0)
        {
            cardsTexForTierUp.text = "/" + requiredCardsForTierUp.ToString();
            coinsTextForTierUp.text = requiredCoinsFortierUp.ToString();
        }
        else
        {
            cardsTexForTierUp.text = string.Empty;
            coinsTextForTierUp.text = string.Empty;
            if (tierUpButton.interactable)
            {
                tierUpButton.interactable = false;
            }
        }

        // At the top tier the bar is shown full, the button is disabled and the collected card
        // count is hidden.
        if (characterInfo.characterTier >= characterMaxTierUp)
        {
            tierBarRect.localPosition = Vector3.zero;
            tierUpButton.interactable = false;
            maxTierObject.SetActive(true);
            TotalCardText.text = string.Empty;
        }

        SetAnimation();
    }

    /// <summary>
    /// Called at the end of every setUI.
    /// </summary>
    public void SetAnimation()
    {
    }

    /// <summary>
    /// Common attributes are the episode, player level, hero name and drive type. For "Tier_Up" the
    /// count is recorded as cardCount together with the hero's tier string, and for every other
    /// event it is recorded as tokenCount. "Characters_Upgrade" adds the hero's level, and
    /// "Characters_Rankup" adds the current rank, so callers must update the rank before calling.
    /// </summary>
    void Analytics(int tokenCount, int coinsUsed, string eventName, bool isTutorial = false)
    {
        Dictionary<string, object> attribs = new Dictionary<string, object>();
        attribs.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
        attribs.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
        attribs.Add("heroName", characterInfo.characterSessionInfo.name);
        if (eventName == "Characters_Upgrade")
        {
            attribs.Add("heroLevel", characterInfo.characterSessionInfo.Level);
        }

        var characterType = characterInfo.characterSessionInfo.characterType;
        if (eventName.Equals("Tier_Up"))
        {
            attribs.Add("cardCount", tokenCount);
            attribs.Add("heroUpgradedTier", characterInfo.characterSessionInfo.tier);
        }
        else
        {
            attribs.Add("tokenCount", tokenCount);
        }
        
        attribs.Add("drivenType", UIManager.Instance.NavigationControllerInstance.CharacterInfoDrivenType);
        attribs.Add("isTutorial", isTutorial.ToString());
        if (eventName == "Characters_Rankup")
        {
            attribs.Add("rankValue", characterInfo.characterCurrentRank.ToString());
        }

        AnalyticsManager.FireAnalyticsEvent(eventName, attribs);
    }

    /// <summary>
    /// Runs before LevelUpButtonAction increments the level, so it uses current level + 1 for the
    /// bar and for the next cost. The in-process flag set here is cleared only by the prefab's
    /// completion callback.
    /// </summary>
    void ShowLevelUpAnimation()
    {
        UIManager.Instance.isCharacterUpgradeInProcess = true;

        // Quest level up count
        if (QuestController.Instance.CheckQuestActivity(QuestActivity.LevelUpCharacter, "oc24", characterInfo.characterSessionInfo.id))
        {
            QuestController.Instance.AddCountForType(QuestActivity.LevelUpCharacter, 1, "oc24", characterInfo.characterSessionInfo.id);
        }

        // Achievement count
        if (characterInfo.characterCurrentLevel == 1)
        {
            AchievementsController.Instance.AddCountForType(Achievements_Type.AnyCharacter, Achievements_SubType.LevelUp, 1);
        }

        StartCoroutine(SetProgress(characterInfo.characterCurrentLevel + 1, characterMaxLevelsUp, barRect));

        GameObject upAnim = null;
        // Below one level short of rankUpEnableLevel the prefab without the rank part is used.
        // With rankUpEnableLevel 5, level 3 gets that prefab and level 4 gets the full one.
        if (characterInfo.characterCurrentLevel < GameDb.DB.masterValues.rankUpEnableLevel - 1)
        {
            upAnim = Instantiate(Resources.Load("Prefabs/UI/Characters/CharacterLevelUpWithOutRank")) as GameObject;
        }
        else
        {
            upAnim = Instantiate(Resources.Load("Prefabs/UI/Characters/CharacterLevelUp")) as GameObject;
        }

        upAnim.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
        upAnim.transform.localScale = Vector3.one;
        upAnim.transform.localPosition = Vector3.zero;

        int newTokenCost = -1;
        // The next cost exists only while more level requirements remain than the current level,
        // and stays -1 otherwise.
        if (tierInfo.levelsRequirements.Count > characterInfo.characterCurrentLevel)
        {
            newTokenCost = tierInfo.LevelRequirements(characterInfo.characterCurrentLevel + 1).tokenCount;
        }

        upAnim.transform.GetComponent<CharacterLevelUpAnimation>()
            .SetData(levelUpXp, characterInfo, characterInfo.characterSessionInfo, levelUpTockens, newTokenCost,
            levelUpCoins,
                LevelUpCurrencyType,
                () =>
                {
                    characterInfo.SetArtifacts();
                    UIManager.Instance.isCharacterUpgradeInProcess = false;
                });
    }

    /// <summary>
    /// While a dynamic tutorial other than "CharacterRankUp" is running, the tap is ignored. At the
    /// rank cap it shows the alert. When affordable it counts the quest, deducts rankUpTokens,
    /// starts the animation with the pre-increment values, then raises the rank and persists,
    /// reloads and saves. Otherwise it opens the currency alert with the shortfall.
    /// </summary>
    public void RankUpButtonAction()
    {
        var tutorialAttribs = false;
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
        Utility.RemoveTutorialDialogue();
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            if (TutorialController.Instance.DynamicTutorialName == "CharacterRankUp")
            {
                tutorialAttribs = true;
                TutorialController.Instance.SetTutorialStepCompleted();
                if (GameObject.FindGameObjectWithTag("TutorialHand") != null)
                {
                    Destroy(GameObject.FindGameObjectWithTag("TutorialHand"));
                }
            }
            else
            {
                return;
            }
        }

        // Read before anything changes, so the animation receives the card count as it was when
        // tapped.
        var cardCount = characterInfo.characterSessionInfo.collectedCardCount;
        if (characterInfo.characterCurrentRank >= characterMaxRankUp)
        {
            string errString = characterInfo.CharacterNameText.text + " " +
                               LocalizationManager.Instance.GetText("reached_max_rank");
            levelUpAlert.transform.GetComponent<LevelUpAlertView>()
                .InIt(characterInfo.CharacterImage.sprite, errString, true);
            levelUpAlert.SetActive(true);
        }
        else if ((RankUpCurrencyType == "o1070" &&
                  totalCoinsCount >= rankUpTokens) ||
                 (RankUpCurrencyType != "o1070" && totalGemsCount >= rankUpTokens))
        {
            if (QuestController.Instance.CheckQuestActivity(QuestActivity.RankUpCharacter, "oc24", characterInfo.characterSessionInfo.id))
            {
                QuestController.Instance.AddCountForType(QuestActivity.RankUpCharacter, 1, "oc24", characterInfo.characterSessionInfo.id);
            }

            SessionDb.DB.currency.Deduct(
                RankUpCurrencyType == "o1070"
                    ? CurrencyType.Coins
                    : CurrencyType.Gems,
                rankUpTokens, "upgrade");

            GameObject upAnim = Instantiate(Resources.Load("Prefabs/UI/Characters/CharacterRankUp")) as GameObject;
            upAnim.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
            upAnim.transform.localScale = Vector3.one;
            upAnim.transform.localPosition = Vector3.zero;

            // The following rank's cost is computed before the rank is incremented, from current
            // rank + 1.
            int newTokenCost = -1;
            if (tierInfo.ranksRequirements.Count > characterInfo.characterCurrentRank)
            {
                newTokenCost = tierInfo.RankRequirements(characterInfo.characterCurrentRank + 1).tokenCount;
            }

            // The XP comes from the requirement of the rank being left, and must be read before
            // the increment below.
            rankUpXP += tierInfo.RankRequirements(characterInfo.characterCurrentRank).xpValue;
            StartCoroutine(SetProgress(characterInfo.characterCurrentRank + 1, characterMaxRankUp, rankBarRect));

            UIManager.Instance.isCharacterUpgradeInProcess = true;

            upAnim.transform.GetComponent<CharacterRankUpAnimation>()
                .SetData(rankUpXP, characterInfo, characterInfo.characterSessionInfo, cardCount,
                nextRankCardCount,
                rankUpTokens, RankUpCurrencyType,
                    () =>
                    {
                        var abilityInfos = characterInfo.characterSKInfo.baseAttackInfo;
                        characterInfo.SetArtifacts();
                        if (abilityInfos.Length > 0)
                        {
                            var abilityUpAnim =
                                Instantiate(Resources.Load("Prefabs/UI/Characters/abilityLevelUp")) as GameObject;
                            abilityUpAnim.transform.SetParent(UIManager.Instance.HudControllerInstance.transform,
                                false);
                            var anim = abilityUpAnim.GetComponent<AbilityCellAnimation>();

                            anim.Init(abilityInfos, characterInfo.characterSessionInfo.rank,
                                characterInfo.characterSessionInfo,
                                () =>
                                {
                                    Debug.Log("Enter Rank Up");
                                    characterInfo.AbilityTabClick(true);
                                });
                        }
                        else
                        {
                            UIManager.Instance.isCharacterUpgradeInProcess = false;
                        }
                    });

            // Incremented after the animation was given its data. setRankData then loads the new
            // rank's cost and reloads both balances, which by now reflect the deduction.
            characterInfo.characterCurrentRank += 1;
            Utility.UpdateCharacterRank(characterInfo.characterCode, characterInfo.characterCurrentRank);
            characterInfo.UpdateLevelUpStats();
            setRankData();

            Analytics(RankUpCurrencyType == "o1070"
                ? totalCoinsCount
                : totalGemsCount, levelUpCoins, "Characters_Rankup",
                tutorialAttribs);
            setUI();

            GameManager.Instance.SaveGame(GameSavingStates.CharacterUpgrades);
        }
        else
        {
            if (RankUpCurrencyType == "o1070")
            {
                // Shortfall is the requirement minus the live balance. Needing 500 with 320 coins
                // asks for 180.
                GameManager.Instance.alertController.ShowCurrencyAlert(
                LocalizationManager.Instance.GetText("alertTitle"),
                string.Empty,
                LocalizationManager.Instance.GetText("moreCoins"),
                AlertType.NotEnough, CurrencyType.Coins,
                rankUpTokens - SessionDb.DB.currency.Get(CurrencyType.Coins));
            }
            else
            {
                GameManager.Instance.alertController.ShowCurrencyAlert(
                LocalizationManager.Instance.GetText("alertTitle"),
                string.Empty,
                LocalizationManager.Instance.GetText("moreGems"),
                AlertType.NotEnough, CurrencyType.Gems,
                rankUpTokens - SessionDb.DB.currency.Get(CurrencyType.Gems));
            }
        }
    }

    /// <summary>
    /// Uses the same tutorial gate as rank-up. Payment needs the coin or gem balance, chosen by
    /// RankUpCurrencyType, to cover requiredCoinsFortierUp and the collected cards to cover
    /// requiredCardsForTierUp. On failure, missing cards are reported before missing currency.
    /// </summary>
    public void TierUpButtonAction()
    {

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
        Utility.RemoveTutorialDialogue();
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            if (TutorialController.Instance.DynamicTutorialName == "CharacterRankUp")
            {
                TutorialController.Instance.SetTutorialStepCompleted();
                if (GameObject.FindGameObjectWithTag("TutorialHand") != null)
                {
                    Destroy(GameObject.FindGameObjectWithTag("TutorialHand"));
                }
            }
            else
            {
                return;
            }
        }

        // Read before the cards are deducted, so the animation receives the pre-upgrade count.
        var cardCount = characterInfo.characterSessionInfo.collectedCardCount;
        if (characterInfo.characterTier >= characterMaxTierUp)
        {
            string errString = characterInfo.CharacterNameText.text + "  reached max tier";
            levelUpAlert.transform.GetComponent<LevelUpAlertView>()
                .InIt(characterInfo.CharacterImage.sprite, errString, true);
            levelUpAlert.SetActive(true);
        }
        else if (((RankUpCurrencyType == "o1070" &&
                   totalCoinsCount >= requiredCoinsFortierUp) ||
                 (RankUpCurrencyType != "o1070" &&
                 totalGemsCount >= requiredCoinsFortierUp)) &&
                 cardCount >= requiredCardsForTierUp)
        {
            SessionDb.DB.currency.Deduct(
                RankUpCurrencyType == "o1070"
                    ? CurrencyType.Coins
                    : CurrencyType.Gems,
                requiredCoinsFortierUp, "TierUp");

            GameObject tierUpAnim =
                Instantiate(Resources.Load("Prefabs/UI/Characters/CharacterTierUp")) as GameObject;
            tierUpAnim.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
            tierUpAnim.transform.localScale = Vector3.one;
            tierUpAnim.transform.localPosition = Vector3.zero;

            // Finds the tier being entered again, only to add its first requirement's XP, or
            // nothing when it lists none.
            string nextTier = GetNextTier(characterInfo.characterSessionInfo.tier.Split('-')[1]);
            var tierInfoNext = GameDb.DB.GetTierById(nextTier.Split('-')[1]);
            tierUpXp += tierInfoNext.tiersRequirements != null && tierInfoNext.tiersRequirements.Count > 0
                ? tierInfoNext.tiersRequirements[0].xpValue
                : 0;
            StartCoroutine(SetProgress(characterInfo.characterTier + 1, characterMaxTierUp, tierBarRect));

            UIManager.Instance.isCharacterTierUpInProcess = true;
            tierUpAnim.transform.GetComponent<CharacterTierUpAnimation>()
                .SetData(tierUpXp, characterInfo, characterInfo.characterSessionInfo, cardCount,
                requiredCardsForTierUp,
                requiredCoinsFortierUp,
                    RankUpCurrencyType,
                    () => { UIManager.Instance.isCharacterTierUpInProcess = false; });

            // The cards are removed, then setCharacterTier advances the tier string and number
            // before they are persisted. Reloading in this order makes setRankData run last, so
            // the currency ids come from the newly entered tier rather than from the one after it.
            var cardUsedForUpgrade = requiredCardsForTierUp;
            characterInfo.characterSessionInfo.collectedCardCount -= cardUsedForUpgrade;
            setCharacterTier();
            Utility.UpdateCharacterTier(characterInfo.characterCode, characterInfo.characterSessionInfo.tier);
            characterInfo.UpdateBasicStatsAfterTierUp();
            SetTierData();
            setLevelData();
            setRankData();
            setUI();

            GameManager.Instance.SaveGame(GameSavingStates.CharacterUpgrades);

            // Runs after the reload, so the requirement fields passed here already hold the values
            // for the following tier.
            Analytics(requiredCardsForTierUp, requiredCoinsFortierUp, "Tier_Up", false);
        }
        else if (cardCount < requiredCardsForTierUp)
        {
            // With 10 cards needed and 9 held, need is 1 and the singular text is used.
            var need = requiredCardsForTierUp - cardCount;
            string cardsText = need <= 1
                ? LocalizationManager.Instance.GetText("moreCard")
                : LocalizationManager.Instance.GetText("moreCards");
            string errString = LocalizationManager.Instance.GetText("youNeed") + " " + need + " " +
                               cardsText;
            levelUpAlert.transform.GetComponent<LevelUpAlertView>().InIt(cardIcon, errString, false);
            levelUpAlert.SetActive(true);
        }
        else
        {
            var currencyType = "Coins"; 

            // The shortfall shown is the coin requirement minus the balance, as in the currency
            // alert below.
            string errString = LocalizationManager.Instance.GetText("youNeed") + " " +
                               (requiredCoinsFortierUp - totalCoinsCount) + " " +
                               currencyType;
            levelUpAlert.transform.GetComponent<LevelUpAlertView>().InIt(coinsIcon, errString, false);
            levelUpAlert.SetActive(true);

            // The in-panel alert above and this currency alert are both shown for the same
            // shortfall.
            if (RankUpCurrencyType == "o1070")
            {
                GameManager.Instance.alertController.ShowCurrencyAlert(
            LocalizationManager.Instance.GetText("alertTitle"),
            string.Empty,
            LocalizationManager.Instance.GetText("moreCoins"),
            AlertType.NotEnough, CurrencyType.Coins,
            requiredCoinsFortierUp - SessionDb.DB.currency.Get(CurrencyType.Coins));
            }
            else
            {
                GameManager.Instance.alertController.ShowCurrencyAlert(
                LocalizationManager.Instance.GetText("alertTitle"),
                string.Empty,
                LocalizationManager.Instance.GetText("moreGems"),
                AlertType.NotEnough, CurrencyType.Gems,
                requiredCoinsFortierUp - SessionDb.DB.currency.Get(CurrencyType.Gems));
            }
        }
    }

    /// <summary>
    /// Advances the session tier one step along the same chain as GetNextTier and sets the numeric
    /// tier from 2 to 5. The last id stays put at tier 5, and an id outside the chain leaves both
    /// values unchanged.
    /// </summary>
    void setCharacterTier()
    {
        switch (characterInfo.characterSessionInfo.tier.Split('-')[1])
        {
            case "o1012":
                characterInfo.characterSessionInfo.tier = "oc71" + "-" + "o1013";
                characterInfo.characterTier = 2;
                break;
            case "o1013":
                characterInfo.characterSessionInfo.tier = "oc71" + "-" + "o1014";
                characterInfo.characterTier = 3;
                break;
            case "o1014":
                characterInfo.characterSessionInfo.tier = "oc71" + "-" + "o1015";
                characterInfo.characterTier = 4;
                break;
            case "o1015":
                characterInfo.characterSessionInfo.tier = "oc71" + "-" + "o2321";
                characterInfo.characterTier = 5;
                break;
            case "o2321":
                characterInfo.characterSessionInfo.tier = "oc71" + "-" + "o2321";
                characterInfo.characterTier = 5;
                break;
        }
    }

    void OpenAbilityTab()
    {
        characterInfo.AbilityTabClick(true);
    }

    /// <summary>
    /// While a dynamic tutorial other than "CharacterUpgrade" is running, the tap is ignored. When
    /// it is that tutorial, the step is completed and a tap event is sent first. Training needs a
    /// positive cost, a wallet holding that cost and enough of the hero's tokens. Shortfalls are
    /// reported as tokens first, then coins or gems.
    /// </summary>
    public void LevelUpButtonAction()
    {
        var tutorialAttribs = false;
        Utility.RemoveTutorialDialogue();
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            if (TutorialController.Instance.DynamicTutorialName == "CharacterUpgrade")
            {
                tutorialAttribs = true;
                TutorialController.Instance.SetTutorialStepCompleted();
                TutorialController.Instance.RemoveUIHand();

                var attribs = new Dictionary<string, object>();
                attribs.Add("Battle_Code",
                    (!string.IsNullOrEmpty(RewardsHandler.Instance.episodeCode)
                        ? RewardsHandler.Instance.episodeCode
                        : string.Empty));
                // The episode attribute is fixed at 1, and the battle is the number of finished
                // levels in episode 0 plus one.
                attribs.Add("Current_Episode", 1);
                attribs.Add("Current_Battle", SessionDb.DB.GetFinishedLevelsInEpisode(0) + 1);
                attribs.Add("Current_Coins", SessionDb.DB.currency.Get(CurrencyType.Coins));
                attribs.Add("Panel_Name", "CharacterInfo");
                if (characterInfo != null && characterInfo.characterSessionInfo != null &&
                    characterInfo.characterSessionInfo.name != string.Empty)
                {
                    attribs.Add("Hero_Name", characterInfo.characterSessionInfo.name);
                }

                AnalyticsManager.FireAnalyticsEvent("Tap_On_Hero_Train", attribs);
            }
            else
            {
                return;
            }
        }

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
        if (levelUpCoins > 0 && SessionDb.DB.currency.Contains(
                LevelUpCurrencyType == "o1070"
                    ? CurrencyType.Coins
                    : CurrencyType.Gems,
                levelUpCoins) &&
            SessionDb.DB.GetTokenCount(characterInfo.characterSKInfo.GetTokenID()) >= levelUpTockens)
        {
            // The XP is read for the level being left, and the animation is set up before the
            // deduction and the increment, so both see the pre-upgrade values.
            levelUpXp += tierInfo.LevelRequirements(characterInfo.characterCurrentLevel).xpValue;
            ShowLevelUpAnimation();
            SessionDb.DB.currency.Deduct(
                LevelUpCurrencyType == "o1070"
                    ? CurrencyType.Coins
                    : CurrencyType.Gems,
                levelUpCoins, "CharacterUpgrade");
            totalGemsCount = SessionDb.DB.currency.Get(CurrencyType.Gems);
            totalCoinsCount = SessionDb.DB.currency.Get(CurrencyType.Coins);
            characterInfo.characterCurrentLevel += 1;
            // Tokens are removed by adding a negative amount, and the balance is then re-read so
            // setUI shows the new count.
            SessionDb.DB.AddToken(characterInfo.characterSKInfo.GetTokenID(), -levelUpTockens);
            totalTokenCount = SessionDb.DB.GetTokenCount(characterInfo.characterSKInfo.GetTokenID());
            Utility.UpdateCharacterLevel(characterInfo.characterCode, characterInfo.characterCurrentLevel, false);
            characterInfo.UpdateLevelUpStats();

            // When tier data exists the level cap equals the requirement count, so reaching the
            // last level gives -1 even though that level still has an entry.
            if (characterInfo.characterCurrentLevel <= tierInfo.levelsRequirements.Count &&
                characterInfo.characterCurrentLevel < characterMaxLevelsUp)
            {
                levelUpTockens = tierInfo.LevelRequirements(characterInfo.characterCurrentLevel).tokenCount;
                levelUpCoins = tierInfo.LevelRequirements(characterInfo.characterCurrentLevel).cost;
            }
            else
            {
                levelUpTockens = -1;
                levelUpCoins = -1;
            }

            // Sends the token balance after the deduction.
            Analytics(totalTokenCount, levelUpCoins, "Characters_Upgrade", tutorialAttribs);
            setUI();

            GameManager.Instance.SaveGame(GameSavingStates.CharacterUpgrades);
        }
        else
        {
            if (SessionDb.DB.GetTokenCount(characterInfo.characterSKInfo.GetTokenID()) < levelUpTockens)
            {
                // The shortfall is in this hero's own tokens. With 3 needed and 1 held, tokenLeft
                // is 2 and the plural text is used.
                int tokenLeft = levelUpTockens - SessionDb.DB.GetTokenCount(characterInfo.characterSKInfo.GetTokenID());
                string tokenText = tokenLeft <= 1
                    ? LocalizationManager.Instance.GetText("moreToken")
                    : LocalizationManager.Instance.GetText("moreTokens");
                string errString = LocalizationManager.Instance.GetText("youNeed") + " " + tokenLeft + " " +
                                   tokenText;
                levelUpAlert.transform.GetComponent<LevelUpAlertView>().InIt(tokenIcon, errString, false);
                levelUpAlert.SetActive(true);
            }
            else if (LevelUpCurrencyType == "o1070")
            {
                // Shortfall is the level cost minus the live balance. With a cost of 300 and 250
                // coins held, the alert asks for 50.
                GameManager.Instance.alertController.ShowCurrencyAlert(
            LocalizationManager.Instance.GetText("alertTitle"),
            string.Empty,
            LocalizationManager.Instance.GetText("moreCoins"),
            AlertType.NotEnough, CurrencyType.Coins,
            levelUpCoins - SessionDb.DB.currency.Get(CurrencyType.Coins));
            }
            else
            {
                GameManager.Instance.alertController.ShowCurrencyAlert(
            LocalizationManager.Instance.GetText("alertTitle"),
            string.Empty,
            LocalizationManager.Instance.GetText("moreGems"),
            AlertType.NotEnough, CurrencyType.Gems,
            levelUpCoins - SessionDb.DB.currency.Get(CurrencyType.Gems));
            }
        }
    }

    /// <summary>
    /// Holds each bar's anchored offset length as first measured. Later calls on a bar that iTween
    /// has already moved still use the original length.
    /// </summary>
    Dictionary<RectTransform, float> barLengths = new Dictionary<RectTransform, float>();

    /// <summary>
    /// Fills a bar from count over totalCount, capped at 1. It waits 1.2 seconds and then slides
    /// the bar's local x linearly over 0.5 seconds to the target.
    /// </summary>
    IEnumerator SetProgress(int count, int totalCount, RectTransform progress)
    {
        float percent = (float)count / (float)totalCount;
        if (percent > 1.0f)
        {
            percent = 1.0f;
        }

        // Target local x is -m + m*percent, where m is the bar's anchored offset length as first
        // measured for this bar.
        // With m = 200 and percent 0.5 the bar moves to x = -100, and at percent 1 it moves to 0.
        float length;
        if (!barLengths.TryGetValue(progress, out length))
        {
            length = progress.anchoredPosition.magnitude;
            barLengths[progress] = length;
        }

        float targetX = -length +
                         length * percent;
        // The delay lets the panel or upgrade prefab appear before the bar moves. A later call on
        // the same bar starts its own tween after its own delay.
        yield return new WaitForSeconds(1.2f);
        iTween.MoveTo(progress.gameObject,
            iTween.Hash("time", 0.5f, "islocal", true, "x", targetX, "easetype",
                iTween.EaseType.linear));
    }
}
