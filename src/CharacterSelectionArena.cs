/*
 * Drives the arena (async PvP) squad-selection screen: it filters and power-sorts the player's
 * characters, builds the draggable roster and four squad slots, shows the entry cost, trophies and
 * reward cells, then starts matchmaking or a revenge battle. Init must run setData before setUI
 * and the reward setup, because both read arenaEventInfo and the filtered roster that setData
 * builds. Selection changes flow through OnHeroSelection, OnHeroDeselection and SetSelectedHero,
 * which write selectedHeroesCodes and rebuild the roster cells, then refresh the battle button and
 * the power total. ContinueButtonClick compacts the chosen codes and hands them to PVPClick, which
 * either opens the revenge opponent screen or starts a delayed search with a request from
 * GetMatchUserAPIModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Arena variant of the selection screen; it reuses the base class's roster and slot templates,
/// selectedHeroesCodes and availableCharactersInfo.
/// </summary>
public class CharacterSelectionArena : CharacterSelectionNewV2
{
    public Text trophiesCountText;

    public GameObject PowerUpObject;
    public GameObject CharacterCell;

    public Image rewardCharacterIcon;
    public Image bgCard;
    public Image crownImage;

    public RectTransform rewardScrollTrans;

    public Text characterChance;
    public Text upperDescription;
    public Text lowerDescription;

    /// <summary>
    /// Rank bounds from RewardsHandler that limit the roster; a max of 0 is read as 100 in setData.
    /// </summary>
    int rank_Min, rank_Max;
    /// <summary>
    /// Race filter from RewardsHandler; None means every race is allowed.
    /// </summary>
    WizardController.CharacterType selectedRace;
    /// <summary>
    /// Label under PowerUpObject, found in OnEnable and written by CalculatePower and
    /// DestroyCharacterSelection.
    /// </summary>
    Text PowerUpText;

    /// <summary>
    /// Arena definition for the current episode code; it supplies the cost, rewards, trophy range
    /// and matchmaking ranges.
    /// </summary>
    private ArenaInfo arenaEventInfo;
    /// <summary>
    /// Every character the player owns, unfiltered, so heroes outside the rank or race filter can
    /// still be looked up by id.
    /// </summary>
    private List<CharacterInfo> allCharacterInfo;

    /// <summary>
    /// Sum of the selected heroes' Power, recomputed by CalculatePower and sent with the start
    /// analytics.
    /// </summary>
    private float heroesPower;
    /// <summary>
    /// Rewards shown for this battle and handed to RewardsHandler when the battle starts.
    /// </summary>
    private List<CombatReward> arenaRewards;
    /// <summary>
    /// The four squad slot cells, in creation order; OnHeroSelection scans them in this order.
    /// </summary>
    private CSCharacterCell[] heroSquadCells;

    // Use this for initialization
    void Start()
    {
        // Init builds everything before the loading overlay is hidden, so the screen is complete
        // when it shows.
        Init();
        UIManager.Instance.SceneLoading(false);
        if (Utility.GetFont() != null)
        {
            // A shared font, when one exists, replaces the description label's font.
            upperDescription.font = Utility.GetFont();
        }


    }
    /// <summary>
    /// Unity calls OnEnable before Start, so PowerUpText is already found by the time Init's chain
    /// can reach CalculatePower.
    /// </summary>
    private void OnEnable()
    {
        // Syncs the button's animator state with its current interactable flag each time the
        // screen is enabled.
        if (BattleButton.interactable == true)
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        else
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");

        PowerUpText = PowerUpObject.transform.Find("Text").GetComponent<Text>();


    }

    void OnDestroy()
    {

        // Unsubscribes from unlock events so the database never calls back into a destroyed
        // screen.
        if(SessionDb.DB != null)
        {
            SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;
        }


        AsyncPVPController controller = GameManager.Instance.AsyncPVPControllerInstance;
        if(controller != null)
        {
            // Clears the stored revenge opponent so a later arena visit starts without one.
            controller.revangeUser = null;
        }
    }


    public void Init()
    {
        // Set first: setData sizes selectedHeroesCodes and setCharactersUI sizes heroSquadCells
        // from this count.
        selectedHeroCount = 4;
        setData();
        setUI();
         // A stored revenge id equal to the current episode code switches the screen to the
         // revenge reward layout.
         if(UILocalStatus.GetRevengeId() == RewardsHandler.Instance.episodeCode)
            setRevengeRewards();
        else
            setRewards();


        // Subscribed last; newly unlocked characters then join the roster through
        // AddUnlockedCharacter.
        SessionDb.DB.OnCharacterUnlock += AddUnlockedCharacter;
    }

    /// <summary>
    /// Revenge layout: it shows only the non-special revenge rewards and hides the special
    /// character card, the chance text and both descriptions.
    /// </summary>
    void setRevengeRewards()
    {
            arenaRewards = System.Array.FindAll(arenaEventInfo.revengeRewards, it => it.specialReward == 0).ToList();

        for (int i = 0; i < arenaRewards.Count; i++)
        {
            // Each reward gets a clone of the template cell placed under the same parent, and the
            // template is hidden afterwards.
            TSRewardCell arenaRewardCell = Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
            arenaRewardCell.transform.SetParent(RewardCellCache.transform.parent, false);
            arenaRewardCell.Init(arenaRewards[i], false, false, false);
        }

        RewardCellCache.SetActive(false);
        CharacterCell.SetActive(false);
        characterChance.text = string.Empty;
        // Fixed position with vertical scrolling off, since this layout has no character card
        // beside the rewards.
        rewardScrollTrans.anchoredPosition = new Vector2(-27f, 108f);
        rewardScrollTrans.GetComponent<ScrollRect>().vertical = false;
        upperDescription.enabled = false;
        lowerDescription.enabled = false;
    }

    /// <summary>
    /// Normal layout: it shows the non-special rewards, then picks one special character reward to
    /// show on the card.
    /// </summary>
    void setRewards()
    {

        arenaRewards = System.Array.FindAll(arenaEventInfo.rewards, it => it.specialReward == 0).ToList();

        for (int i = 0; i < arenaRewards.Count; i++)
        {
            TSRewardCell arenaRewardCell = Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
            arenaRewardCell.transform.SetParent(RewardCellCache.transform.parent, false);
            arenaRewardCell.Init(arenaRewards[i], false, false, false);
        }

        RewardCellCache.SetActive(false);


        //Irrespective of other rewards, this logic for the special reward
        CombatReward[] specialNewCharacterRewards = System.Array.FindAll(arenaEventInfo.rewards, it => it.specialReward == 1 && it.UnlockStyle == 0);
        CombatReward[] specialEpicCharacterRewards = System.Array.FindAll(arenaEventInfo.rewards, it => it.specialReward == 1 && it.UnlockStyle == 1);

        List<CharacterInfo> allInfo = SessionDb.DB.GetAllNonCustomCharacters();
        List<CombatReward> rewardList = new List<CombatReward>();


        // Keeps only the new-character rewards whose id is not among the player's non-custom
        // characters.
        for (int j = 0; j < specialNewCharacterRewards.Length; j++)
        {
            CharacterInfo character = allInfo.Find(obj => obj.id == specialNewCharacterRewards[j].id);
            if (character == null)
            {
                rewardList.Add(specialNewCharacterRewards[j]);
            }
        }


        CombatReward specialReward;
        // Preference order: a random not-yet-owned new character, else a random epic reward, else
        // a random entry from the new-character list. For example, if every new character is owned
        // and two epic rewards exist, one of the two is picked.
        if (rewardList.Count == 0)
        {
            //If rewarType is unlocked then show epic heroes
            if (specialEpicCharacterRewards.Length > 0)
            {
                // Random.Range with int bounds excludes the max, so every index from 0 to Length-1
                // can be drawn.
                int epicIndex = UnityEngine.Random.Range(0, specialEpicCharacterRewards.Length);
                specialReward = specialEpicCharacterRewards[epicIndex];
            }
            else
            {
                int randIndex = UnityEngine.Random.Range(0, specialNewCharacterRewards.Length);
                specialReward = specialNewCharacterRewards[randIndex];
            }
        }
        else
        {
            int randIndex = UnityEngine.Random.Range(0, rewardList.Count);
            specialReward = rewardList[randIndex];
        }



        string characterCode = specialReward.id;

        // The player's own copy decides the label: a missing character is shown as a possible new
        // hero, an owned one as a possible rank-up.
        CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(characterCode);
        if (characterInfo == null)
            upperDescription.text = LocalizationManager.Instance.GetText("possible_hero");
        else
            upperDescription.text = LocalizationManager.Instance.GetText("possibleRankup_card");

        CharacterInfo characteInfo1 = GameDb.DB.GetCharacterById(characterCode);
        // The tier is split on '-' and its second part picks the crown sprite; a tier "a-b" loads
        // "CS_b_1".
        string[] strTemp = characteInfo1.tier.Split('-');

        rewardCharacterIcon.sprite = Utility.GetImageFromPath("UI/Icons/" + characterCode + "_1");
        bgCard.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_card_" + (int)characteInfo1.characterType);
        crownImage.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_" + strTemp[1] + "_1");
        if (Utility.GetFont() != null)
            characterChance.font = Utility.GetFont();


        // The special reward joins the battle rewards only when the win counter exactly equals the
        // delay value from the master values.
        if (SessionDb.DB.pvpBattleWinCounter == GameDb.DB.masterValues.pvpRewardDelayCounter)
        {
            arenaRewards.Add(specialReward);
        }


    }


    /// <summary>
    /// Builds the roster from rank and race filters and loads the arena definition.
    /// </summary>
    void setData()
    {
        rank_Max = RewardsHandler.Instance.max_Rank;
        rank_Min = RewardsHandler.Instance.min_Rank;
        selectedRace = RewardsHandler.Instance.raceType;
        if (rank_Max == 0)
        {
            rank_Max = 100;
        }


        selectedHeroesCodes = new string[selectedHeroCount];
        allCharacterInfo = SessionDb.DB.GetAllCharacters().ToList();

        if (selectedRace != WizardController.CharacterType.None)
        {
            // Both bounds are inclusive; with min 5 and max 0 (read as 100), ranks 5 through 100
            // pass.
            availableCharactersInfo = allCharacterInfo.Where(info => info.characterType == selectedRace)
                    .Where(info => info.rank >= rank_Min && info.rank <= rank_Max).ToList();
        }
        else
        {
            availableCharactersInfo = allCharacterInfo.Where(info => info.rank >= rank_Min && info.rank <= rank_Max).ToList();
        }

        // Sorts in descending order of Power by comparing y to x; powers 50 and 80 list 80 first.
        availableCharactersInfo.Sort((x, y) => y.Power.CompareTo(x.Power));

        arenaEventInfo = GameDb.DB.GetArenaById(RewardsHandler.Instance.episodeCode);

    }


    /// <summary>
    /// Builds the roster and squad cells, then fills the cost and trophy labels.
    /// </summary>
    void setUI()
    {
        string CustomCharacterCode = Utility.GetActiveCustomCharacter();
        setCharactersUI(CustomCharacterCode);

        // Cost text is written only for a positive cost, so a free arena keeps the label's
        // existing text.
        if (arenaEventInfo.entryCost > 0)
            CostText.text = arenaEventInfo.entryCost.ToString();

        string trophyRange = arenaEventInfo.maxTrophiesRange.ToString();
        // Shown as current event score over the arena's max trophy range, for example "340/500".
        trophiesCountText.text = GameManager.Instance.pvpUserDetails.eventScore.ToString() + "/" + trophyRange;
    }


    /// <summary>
    /// First build of the roster; the template is still active here, so the clones start active.
    /// </summary>
    void setCharactersUI(string selectedCustomCharactercode)
    {
        foreach (CharacterInfo info in availableCharactersInfo)
        {
            string selectedCharacterCode = info.id;
            // An entry with id "o615" is compared as the active custom character code, so that
            // entry is always skipped, as is any entry whose id equals that code.
            if (info.id == "o615")
                selectedCharacterCode = selectedCustomCharactercode;
            if (selectedCharacterCode == selectedCustomCharactercode) continue;
            CSCharacterCell availableCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();
            availableCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            availableCharacterCell.InIt(info.id, info, this, false, false);
        }
        // The template is hidden and moved last; later rebuilds destroy every child except the
        // last one, which is this template.
        AvailableCharacterCellCache.SetActive(false);
        AvailableCharacterCellCache.transform.SetAsLastSibling();
        // Slot clones are appended after the slot template; the code maps a slot's sibling index
        // minus one to its selectedHeroesCodes entry.
        heroSquadCells = new CSCharacterCell[selectedHeroCount];
        for (int i = 0; i < selectedHeroCount; i++)
        {
            CSCharacterCell tempHeroCharCell = Instantiate(SelectedHeroCellCache).GetComponent<CSCharacterCell>();
            tempHeroCharCell.transform.SetParent(SelectedHeroCellCache.transform.parent, false);
            heroSquadCells[i] = tempHeroCharCell;
            tempHeroCharCell.HeroSquadCell=true;
            tempHeroCharCell.transform.SetAsLastSibling();
        }
        SelectedHeroCellCache.SetActive(false);
    }


    /// <summary>
    /// Adds a newly unlocked character to the roster and rebuilds the roster cells.
    /// </summary>
    void AddUnlockedCharacter(string code)
    {
        CharacterInfo info = SessionDb.DB.GetCharacterById(code);
        // Skipped when the character is unknown or the template is already gone.
        if (info != null && AvailableCharacterCellCache != null)
        {
            availableCharactersInfo.Add(info);


            availableCharactersInfo.Sort((x, y) => y.Power.CompareTo(x.Power));
            // Unity defers Destroy to the end of the frame, so childCount stays fixed during the
            // loop, and stopping at childCount-1 spares the template.
            for (int i = 0; i < AvailableCharacterCellCache.transform.parent.childCount - 1; i++)
                Destroy(AvailableCharacterCellCache.transform.parent.GetChild(i).gameObject);

            string CustomCharacterCode = Utility.GetActiveCustomCharacter();
            LoadAvailableCharacters(CustomCharacterCode);
        }
    }




    /// <summary>
    /// Tears the screen back to its templates: it destroys every clone, reactivates the templates,
    /// disables the button, zeroes the power label and unsubscribes from unlocks.
    /// </summary>
    public void DestroyCharacterSelection()
    {
        foreach (Transform tTransform in SelectedHeroCellCache.transform.parent)
        {
            if (tTransform.gameObject != SelectedHeroCellCache)
                Destroy(tTransform.gameObject);
        }
        SelectedHeroCellCache.gameObject.SetActive(true);

        foreach (Transform tTransform in AvailableCharacterCellCache.transform.parent)
        {
            if (tTransform.gameObject != AvailableCharacterCellCache)
                Destroy(tTransform.gameObject);
        }
        AvailableCharacterCellCache.SetActive(true);

        BattleButton.interactable = false;
        BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
        PowerUpText.text = "0";

        SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;
    } //DestroyCharacterSelection



    /// <summary>
    /// Drop handler: it places the dragged hero in the slot under the pointer when the slot's type
    /// is Any or matches the hero's type.
    /// </summary>
    public override void SetSelectedHero(GameObject detectedObject, string characterCode, CharacterInfo data, CSCharacterCell newCharacterCell)
    {
        CSCharacterCell newHeroCell = detectedObject.GetComponent<CSCharacterCell>();
        if (newHeroCell != null)
        {
            if (newHeroCell.sCharacterType == WizardController.CharacterType.Any || newHeroCell.sCharacterType == data.characterType)
            {
                // The code of the hero already in the slot is read before InIt overwrites it, so
                // that hero can be returned to the roster.
                string previousCode = newHeroCell.CharacterCode;
                newHeroCell.InIt(characterCode, data, this, true, false);
                newHeroCell.slotFilled = true;
                // Passes the dropped hero and the slot's former hero; List.Find gives null when no
                // owned character has the previous code, as with an empty slot.
                SwapDroppedHeroInAvailable(data, allCharacterInfo.Find(c => c.id == previousCode));
                int characterIndex = newHeroCell.transform.GetSiblingIndex();
                // Sibling index minus one gives the slot number; a slot at sibling index 3 writes
                // entry 2.
                selectedHeroesCodes[characterIndex - 1] = characterCode;
                // The cell returned here is shown again, and the roster cell that was dragged is
                // hidden.
                CSCharacterCell PreviousCharacter = newHeroCell.setGetPreviousAvailableCharacter(newCharacterCell);
                if (PreviousCharacter != null)
                    PreviousCharacter.gameObject.SetActive(true);
                if (newCharacterCell != null && newCharacterCell.gameObject.activeSelf)
                {
                    newCharacterCell.gameObject.SetActive(false);
                }

            }
            else
            {
                // A type mismatch only shows floating text and leaves the slot unchanged.
                StartCoroutine(GenerateGameText("Drag and drop " + newHeroCell.characterType + " type", Vector3.zero, Color.white, 0.1f));
            }
        }
        // During the CharacterDrag tutorial, while its count is below 2, any drop completes the
        // tutorial step.
        if (TutorialController.Instance.DynamicTutorialName == "CharacterDrag"
            && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
        {
            TutorialController.Instance.RemoveUIHand();
            TutorialController.Instance.SetTutorialStepCompleted(null);
        }

        // This only enables the button; emptying slots is handled by CheckForBattleButton in the
        // deselection path.
        if (selectedHeroesCodes.Any(entity => !string.IsNullOrEmpty(entity)))
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }

        CalculatePower();
    }


    /// <summary>
    /// Called after the coin check in ContinueButtonClick; it starts a revenge fight or a delayed
    /// opponent search.
    /// </summary>
    void PVPClick()
    {
        if (arenaEventInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= arenaEventInfo.entryCost)
        {
            if(UILocalStatus.GetRevengeId() == RewardsHandler.Instance.episodeCode)
            {
                // Revenge path: it opens the opponent screen on top of the HUD and destroys this
                // screen once the opponent is set up.
                AsyncPVPOpponentSelect revengeArenaPrefab = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/AsyncPVP/PVPOpponentSelect"))).GetComponent<AsyncPVPOpponentSelect>();
                revengeArenaPrefab.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
                revengeArenaPrefab.transform.SetAsLastSibling();

                AsyncPVPController controller = GameManager.Instance.GetComponent<AsyncPVPController>();

                PVPUser user = controller.revangeUser;
                if(user != null)
                {
                    // A revenge user with no team gets a random one, stored as "id|Level" strings
                    // so it can be parsed like a received team.
                    if(user.myTeam == null)
                    {
                        // Range(1, 100) yields 1 to 99, so the value is 1 for 10 of 99 outcomes, 2
                        // for 20 and 3 for the remaining 69.
                        int rndNumber = UnityEngine.Random.Range(1, 100);
                        int value;
                        if (rndNumber <= 10)
                        {
                            value = 1;
                        }
                        else if (rndNumber <= 30)
                        {
                            value = 2;
                        }
                        else
                        {
                            value = 3;
                        }

                        SessionDb.DB.enemies = Utility.GetRandomCharactersForArena(value);

                        user.myTeam = new string[SessionDb.DB.enemies.Length];
                        for (int i = 0; i < SessionDb.DB.enemies.Length; i++)
                        {
                            user.myTeam[i] = SessionDb.DB.enemies[i].id + "|" + SessionDb.DB.enemies[i].Level;
                        }

                    }

                    // The team strings are joined with commas and parsed back into character data,
                    // which also becomes the session's enemies.
                    user.myTeamInfo = Utility.GetTeamFromProtocol(string.Join(",", user.myTeam));
                    SessionDb.DB.enemies = user.myTeamInfo;

                    revengeArenaPrefab.Init(user, null, user.myTeam);
                    Destroy(gameObject);

                    controller.opponentUdid = user.udid;
                }

            }
            else
            {

                // The coroutine is started by name and opens the search screen after one second.
                StartCoroutine("Delay");
            }

            // The rewards are handed over on both paths, so the result screen shows what this
            // screen listed.
            RewardsHandler.Instance.BattleReward = arenaRewards;
        }
        else
        {
            // Shortfall shown in the alert: a cost of 500 with 320 coins asks for 180.
            int coins = ((int)arenaEventInfo.entryCost - SessionDb.DB.currency.Get(CurrencyType.Coins));
            GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"), string.Empty, LocalizationManager.Instance.GetText("moreCoins"), AlertType.NotEnough, CurrencyType.Coins, coins, 0);
        }
    }

    /// <summary>
    /// Waits one second, then opens the search screen and starts the search with the request from
    /// GetMatchUserAPIModel.
    /// </summary>
    IEnumerator Delay()
    {
        yield return new WaitForSeconds(1);
        GameObject PvpSearch = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/AsyncPVP/PVPSearching")));
        PvpSearch.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
        PvpSearch.transform.SetAsLastSibling();
        PvpSearch.GetComponent<PVPSearching>().Search(GetMatchUserAPIModel());
    }


    /// <summary>
    /// Flies coin icons for the spent entry cost, parented to the HUD's TopHUD if a HUD exists,
    /// else to the canvas's "Level" child when the canvas has children, else to the canvas itself.
    /// </summary>
    void ShowCoinsAnimation(int count)
    {
        GameObject rewardIconTransform = Instantiate(Resources.Load("Prefabs/UI/DailyReward/MovableReward")) as GameObject;
        if (UIManager.Instance.HudControllerInstance != null)
        {
            rewardIconTransform.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform, false);
        }
        else
        {
            if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                GameObject Parent = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                rewardIconTransform.transform.SetParent(Parent.transform, false);
                // The "Level" container is moved last so the animation draws above its siblings.
                Parent.transform.SetAsLastSibling();

            }
            else
            {
                rewardIconTransform.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }
        }
        // The icon goes first inside its parent, and its scale and position are reset after
        // reparenting.
        rewardIconTransform.transform.SetAsFirstSibling();
        rewardIconTransform.transform.localScale = Vector3.one;
        rewardIconTransform.transform.localPosition = Vector3.zero;
        rewardIconTransform.GetComponent<MoveRewardsOnCurve>().Init(rewardIcon.sprite, rewardIcon.gameObject, Destination.Coins, count, null, true);
    }


    /// <summary>
    /// Battle button handler: it checks the connection and coins, records the squad, starts the
    /// battle flow and sends the start analytics event.
    /// </summary>
    public void ContinueButtonClick()
    {
        if (Utility.IsInternetAvailable())
        {
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Battle_Effect);
            if (arenaEventInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= arenaEventInfo.entryCost)
            {
                // Made non-interactable before any work, so further taps do nothing while the
                // battle starts.
                BattleButton.interactable = false;
                SaveCharacters();
                GameManager.Instance.CombatType = CombatGamePlayType.AsynchronousPVP;
                // Empty slots are removed before PVPClick, so matchmaking sees only real heroes;
                // slots [a, null, b, null] become [a, b] with a hero count of 2.
                selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                SessionDb.DB.SelectedHeroesCodes = selectedHeroesCodes;
                arenaEventInfo.liveEventCharList.Clear();
                for (int i = 0; i < selectedHeroesCodes.Length; i++)
                {
                    if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
                        arenaEventInfo.liveEventCharList.Add(selectedHeroesCodes[i].ToString());
                }

                // The coin animation plays before PVPClick checks coins again with the same
                // comparison.
                ShowCoinsAnimation((int)arenaEventInfo.entryCost);

                TutorialController.Instance.CheckAndSetUpGestureList(SessionDb.DB.SelectedHeroesCodes);
                TutorialController.Instance.CheckAndSetUpTrickGesture(SessionDb.DB.SelectedTricksData);

                PVPClick();


                Dictionary<string, object> analyticsValues = new Dictionary<string, object>();
                // allCharacterInfo is used so that selected heroes outside the roster filter are
                // still reported.
                List<CharacterInfo> seletedHeroes = allCharacterInfo.Where(info => selectedHeroesCodes.Contains(info.id)).ToList();
                int currentLevel = Utility.GetCharacterLevel("o615", true);
                int xpRequiredInNextLevel = Utility.GetCharacterLevelXp((currentLevel + 1)) - Utility.GetCharacterXp("o615", true);
                if (xpRequiredInNextLevel < 0)
                    xpRequiredInNextLevel = 1;

                int DiceAssignedHeroes = SessionDb.DB.GetAllTreasureDice().Count();

                string episoGetCurrentEpisodeCodede = UILocalStatus.GetCurrentEpisodeCode();

                analyticsValues.Add("numberOfHeroes", selectedHeroesCodes.Length);

                Dictionary<string, string> HeroParameters = new Dictionary<string, string>();

                for (int i = 0; i < seletedHeroes.Count; i++)
                {
                    // Keys are suffixed with the hero id, so each hero's name, level and dice
                    // status stays separate.
                    HeroParameters.Add("name_" + seletedHeroes[i].id, seletedHeroes[i].name);
                    HeroParameters.Add("level_" + seletedHeroes[i].id, seletedHeroes[i].Level.ToString());
                    if (seletedHeroes[i].tresureChest != null && seletedHeroes[i].tresureChest.Count > 0)
                    {
                        HeroParameters.Add("diceAssignedStatus_" + seletedHeroes[i].id, "1");
                        DiceAssignedHeroes++;
                    }
                    else
                        HeroParameters.Add("diceAssignedStatus_" + seletedHeroes[i].id, "0");
                }

                analyticsValues.Add("currentPlayerLevel", currentLevel.ToString());

                analyticsValues.Add("totalNumberOfHeroes", selectedHeroesCodes.Length.ToString());
                analyticsValues.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins).ToString());
                analyticsValues.Add("pvpID", arenaEventInfo.id);
                analyticsValues.Add("playerPowerValue", heroesPower.ToString());
                analyticsValues.Add("trophies", GameManager.Instance.pvpUserDetails.eventScore);

                // Bucket fields are added only when the session database exists.
                if (SessionDb.DB != null)
                {
                    analyticsValues.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                    analyticsValues.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                }


                AnalyticsManager.FireAnalyticsEvent("PvP_Battle_Start", analyticsValues);




            }
            else
            {
                // Same shortfall alert as in PVPClick, with the missing coins computed from the
                // cost.
                int coins = ((int)arenaEventInfo.entryCost - SessionDb.DB.currency.Get(CurrencyType.Coins));
                GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"), string.Empty, LocalizationManager.Instance.GetText("moreCoins"), AlertType.NotEnough, CurrencyType.Coins, coins, 0);
            }
        }
        else
        {
            // Without a connection it steps back twice through the HUD when a HUD exists, then
            // shows the no-internet alert.
            if (UIManager.Instance.HudControllerInstance != null)
            {
                UIManager.Instance.HudControllerInstance.BackClick();
                UIManager.Instance.HudControllerInstance.BackClick();
            }
            GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
        }
    }

    /// <summary>
    /// Rebuilds the arena's live character list from the filled slots only, in slot order.
    /// </summary>
    void SaveCharacters()
    {
        arenaEventInfo.liveEventCharList.Clear();
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
                arenaEventInfo.liveEventCharList.Add(selectedHeroesCodes[i].ToString());
        }
    }


    /// <summary>
    /// Sums the Power of each filled slot and shows it; empty slots add nothing, so slots of 120
    /// and 95 with two empty slots show 215.
    /// </summary>
    public void CalculatePower()
    {
        CharacterInfo[] characterInfos = new CharacterInfo[selectedHeroesCodes.Length];
        heroesPower = 0;
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                characterInfos[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                heroesPower = heroesPower + characterInfos[i].Power;
            }
        }
        PowerUpText.text = heroesPower.ToString();
    }

    /// <summary>
    /// Builds the matchmaking request from the player's score and level, the arena's min and max
    /// ranges, and the summed power, health and damage of the chosen heroes.
    /// </summary>
    private PVPSearchAPIModel GetMatchUserAPIModel()
    {
        // Taken after ContinueButtonClick has compacted the array, so the count matches the filled
        // slots.
        int heroesCount = selectedHeroesCodes.Length;
        int playerLevel = Utility.GetCharacterLevel("o615", true);

        PVPSearchAPIModel matchRequest = new PVPSearchAPIModel();
        matchRequest.udid = SKApiHandler.Instance.Username;
        matchRequest.eventScore = GameManager.Instance.pvpUserDetails.eventScore;
        matchRequest.eventId = RewardsHandler.Instance.episodeCode;
        ArenaInfo arenaInfo = GameDb.DB.GetArenaById(RewardsHandler.Instance.episodeCode);
        matchRequest.minEventScoreRange = arenaInfo.minEventScoreRange;
        matchRequest.maxEventScoreRange = arenaInfo.maxEventScoreRange;
        matchRequest.minPowerRange = arenaInfo.minPowerRange;
        matchRequest.maxPowerRange = arenaInfo.maxPowerRange;
        matchRequest.minHealthRange = arenaInfo.minHealthRange;
        matchRequest.maxHealthRange = arenaInfo.maxHealthRange;
        matchRequest.minDamageRange = arenaInfo.minDamageRange;
        matchRequest.maxDamageRange = arenaInfo.maxDamageRange;
        matchRequest.minPlayerLevelRange = arenaInfo.minPlayerLevelRange;
        matchRequest.maxPlayerLevelRange = arenaInfo.maxPlayerLevelRange;
        matchRequest.usersList = 1;
        matchRequest.heroesCount = heroesCount;
        // The min and max hero counts are written into the request through ref parameters, based
        // on the squad size.
        Utility.GetMinAndMaxWizardsCountForBot(heroesCount, ref matchRequest.minHeroesCountRange, ref matchRequest.maxHeroesCountRange);
        matchRequest.pvpXP = GameManager.Instance.pvpUserDetails.eventScore;
        matchRequest.playerLevel = playerLevel;
        for (int i = 0; i < heroesCount; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                CharacterInfo tempCharacter = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                matchRequest.power += tempCharacter.Power;
                matchRequest.health += tempCharacter.Health;
                matchRequest.damage += tempCharacter.Damage;
            }
        }

        // Heroes is cleared just before HeroesInfo builds the team protocol from the selected
        // codes.
        SessionDb.DB.Heroes = null;
        matchRequest.myTeam = Utility.GetTeamProtocol(SessionDb.DB.HeroesInfo(selectedHeroesCodes));

        return matchRequest;
    }


    /// <summary>
    /// Tap selection: the hero goes to the first free, enabled slot of its own type, or, failing
    /// that, to the first free, enabled Any slot. For a Fire hero and slots [Water, Any, Fire], the
    /// Fire slot wins even though Any comes first.
    /// </summary>
    public override void OnHeroSelection(CharacterInfo info)
    {

        bool isAssigned = false;
        for (int i = 0; i < heroSquadCells.Length; i++)
        {
            if (heroSquadCells[i].isDisabled == false && heroSquadCells[i].slotFilled == false
                && heroSquadCells[i].sCharacterType == info.characterType)
            {
                CharacterInfo data = info;
                heroSquadCells[i].InIt(data.id, data, this, true, false);
                heroSquadCells[i].slotFilled = true;
                heroSquadCells[i].GetComponent<Button>().interactable = true;

                // The hero leaves the roster list before the cells are rebuilt, and the rebuild
                // also skips its id.
                availableCharactersInfo.Remove(info);
                for (int j = 0; j < AvailableCharacterCellCache.transform.parent.childCount - 1; j++)
                    Destroy(AvailableCharacterCellCache.transform.parent.GetChild(j).gameObject);
                int characterIndex = heroSquadCells[i].transform.GetSiblingIndex();
                selectedHeroesCodes[characterIndex - 1] = data.id;

                string CustomCharacterCode = Utility.GetActiveCustomCharacter();
                LoadAvailableCharacters(CustomCharacterCode, data.id);
                isAssigned = true;
                break;
            }
        }

        // The Any pass runs only when no slot of the hero's own type was free; if neither pass
        // finds a slot, nothing is placed but the button and power still refresh.
        if (isAssigned == false)
        {
            for (int i = 0; i < heroSquadCells.Length; i++)
            {
                if (heroSquadCells[i].isDisabled == false && heroSquadCells[i].slotFilled == false
                && heroSquadCells[i].sCharacterType == WizardController.CharacterType.Any)
                {
                    CharacterInfo data = info;
                    heroSquadCells[i].InIt(data.id, data, this, true, false);
                    heroSquadCells[i].slotFilled = true;
                    heroSquadCells[i].GetComponent<Button>().interactable = true;

                    availableCharactersInfo.Remove(info);
                    for (int j = 0; j < AvailableCharacterCellCache.transform.parent.childCount - 1; j++)
                        Destroy(AvailableCharacterCellCache.transform.parent.GetChild(j).gameObject);
                    int characterIndex = heroSquadCells[i].transform.GetSiblingIndex();
                    selectedHeroesCodes[characterIndex - 1] = data.id;

                    string CustomCharacterCode = Utility.GetActiveCustomCharacter();
                    LoadAvailableCharacters(CustomCharacterCode, data.id);
                    break;
                }

            }
        }

        CheckForBattleButton();
        CalculatePower();
    }

    /// <summary>
    /// Returns a hero to the roster and resets its slot to the empty look; a null info changes
    /// nothing.
    /// </summary>
    public override void OnHeroDeselection(CharacterInfo info)
    {
        if (info != null)
        {
            availableCharactersInfo.Add(info);


            for (int i = 0; i < heroSquadCells.Length; i++)
            {
                // Only the first slot holding this id is cleared.
                if (heroSquadCells[i].CharacterCode == info.id)
                {
                    CSCharacterCell Cell = heroSquadCells[i];
                    Cell.slotFilled = false;
                    Cell.bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/EnabledCell");
                    Cell.CharacterCode = string.Empty;
                    Cell.characterType = WizardController.CharacterType.None;
                    Cell.isCharacterSelectedCell = false;
                    Cell.rankText.transform.parent.gameObject.SetActive(false);
                    Cell.bgLevelIcon.gameObject.SetActive(false);
                    Cell.CharacterIcon.gameObject.SetActive(false);
                    Cell.crownImage.gameObject.SetActive(false);
                    Cell.dragText.transform.parent.gameObject.SetActive(false);
                    Cell.GetComponent<Button>().interactable = false;
                    Cell.name = "EnabledCell";
                    int characterIndex = Cell.transform.GetSiblingIndex();
                    // The slot's entry becomes null, which CalculatePower, CheckForBattleButton
                    // and the compaction all treat as empty.
                    selectedHeroesCodes[characterIndex - 1] = null;

                    for (int j = 0; j < Cell.starImages.Length; j++)
                    {
                        Cell.starImages[j].transform.parent.gameObject.SetActive(false);
                    }
                    break;
                }
            }

            for (int i = 0; i < AvailableCharacterCellCache.transform.parent.childCount - 1; i++)
                Destroy(AvailableCharacterCellCache.transform.parent.GetChild(i).gameObject);
            string CustomCharacterCode = Utility.GetActiveCustomCharacter();
            LoadAvailableCharacters(CustomCharacterCode);


            CheckForBattleButton();
            CalculatePower();
        }

    }

    /// <summary>
    /// Rebuilds roster cells from availableCharactersInfo in Power order, skipping the custom
    /// character's entries and CurrentCharacterCode when it is given.
    /// </summary>
    public override void LoadAvailableCharacters(string SelectedCustomCharactercode, string CurrentCharacterCode = null)
    {
        availableCharactersInfo.Sort((x, y) => y.Power.CompareTo(x.Power));
        foreach (CharacterInfo info in availableCharactersInfo)
        {
            string selectedCharacterCode = info.id;
            if (info.id == "o615")
                selectedCharacterCode = SelectedCustomCharactercode;
            if (selectedCharacterCode == SelectedCustomCharactercode || (CurrentCharacterCode != null && selectedCharacterCode == CurrentCharacterCode)) continue;
            CSCharacterCell availableCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();
            availableCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            availableCharacterCell.InIt(info.id, info, this, false, false);
            // Needed because the template is hidden by now, and Instantiate copies its inactive
            // state to each clone.
            availableCharacterCell.gameObject.SetActive(true);
        }
        AvailableCharacterCellCache.SetActive(false);
        AvailableCharacterCellCache.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Enables the button when any slot holds a code and disables it when all are empty.
    /// </summary>
    private void CheckForBattleButton()
    {
        if (selectedHeroesCodes.Any(entity => !string.IsNullOrEmpty(entity)))
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }
        else
        {
            BattleButton.interactable = false;
        }
    }
}
