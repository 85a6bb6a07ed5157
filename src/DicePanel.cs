/*
 * Builds and runs a horizontally scrolling dice panel: it fills a content container with store
 * dice offers, claimable or timed hero dice and loot dice, and hands the player on to a rewards
 * panel or an info alert. SetData must be called first, because it loads the item prefabs that
 * SetTreasureDiceContent instantiates, then builds the list and may start a purchase tutorial.
 * While the panel is open, Update refreshes item timers once a second. Claiming or buying slides
 * the panel out and opens the follow-up UI after a half-second delay; closing it may show a
 * tutorial hand or an offer pack. Session flags in SessionDb and TutorialController decide which
 * tutorial hands, scroll locks and offers appear.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;

/// <summary>
/// A MonoBehaviour that owns the content rows. The dice items it creates receive a reference to it
/// and call back into ShowDiceRewardsPanel or ShowDiceInfoAlert.
/// </summary>
public class DicePanel : MonoBehaviour
{
    #region Actions

    /// <summary>
    /// Adding any method or function to this event will call it when Close button of the panel is clicked.
    /// </summary>
    public event Action CloseButtonActionEvent;

    #endregion
    /// <summary>
    /// Parent of every row. It holds three named info objects (BuyMoreDice, FreeDice,
    /// FreeCharacterDice) that survive rebuilds, plus the generated store and dice items.
    /// </summary>
    public Transform content;
    public GameObject buyMoreItem;
    public GameObject freeDiceItem;
    public GameObject freeHeroDice;
    #region Declaration

    /// <summary>
    /// Passed unchanged to every DiceItem, DiceNoCharacterItem and to the DiceRewardsPanel.
    /// </summary>
    private string _drivenType;//For Analytics Reporting

    /// <summary>
    /// Prefabs loaded in SetData. They stay null until SetData runs, so SetTreasureDiceContent
    /// depends on that call having happened first.
    /// </summary>
    private GameObject diceItem;
    private GameObject diceNoCharacterItem;
    private GameObject storeItem;
    /// <summary>
    /// Seconds accumulated since the last timer refresh in Update.
    /// </summary>
    private float tick;
    /// <summary>
    /// Set by ShowDiceRewardsPanel. ShowRewards reads it to decide whether the daily free dice
    /// reward goes first or last in the rewards list.
    /// </summary>
    private bool isDailyDiceClaimed;
    public ScrollRect scrollRect;


    /// <summary>
    /// Filled by SortDiceArray with the characters whose dice end time has already passed.
    /// SetTreasureDiceContent reads it right after sorting.
    /// </summary>
    private List<CharacterInfo> claimDiceList;

    /// <summary>
    /// Child count of content at the moment the item to scroll to was added, so it is the 1-based
    /// position of that item. 0 means scroll to the start.
    /// </summary>
    private int scrollPosition;
    private GameObject diceTutorialhand;
    /// <summary>
    /// True once the dice purchase tutorial hand is shown. It locks closing, limits store buttons
    /// on a rebuild and suppresses the dynamic dice tutorial.
    /// </summary>
    private bool isDiceTutorialRunning;
    /// <summary>
    /// Store offer picked by a dice item, kept until the delayed ShowDiceRewards passes it to the
    /// info alert.
    /// </summary>
    private StoreInfo _storeInfo;
    #endregion

    #region MonoBehaviour and UI callBacks

    /// <summary>
    /// Use this method to initialize your variables, components and other stuffs
    /// </summary>
    public void SetData(string drivenType)
    {
        // Stored before SetTreasureDiceContent runs, because the items it creates receive this
        // value.
        _drivenType = drivenType;

        // During the dynamic tutorial or the battle defeat tutorial, the buy-more and free hero
        // dice entries are hidden. Otherwise both are shown.
        if(TutorialController.Instance.IsDynamicTutorialRunning || SessionDb.DB.isBattleDefeatTutorial)
        {
            buyMoreItem.SetActive(false);
            freeHeroDice.SetActive(false);
        }
        else
        {
            buyMoreItem.SetActive(true);
            freeHeroDice.SetActive(true);
        }

        // The free daily dice entry stays hidden in each of these cases: the player level is below
        // the unlock level, the dynamic tutorial is running, the dice tutorial is not finished, or
        // today's dice reward was already given. Nothing here re-enables it.
        var level = Utility.GetCharacterLevel("o615", true);
        if(level < GameDb.DB.masterValues.dailySpinUnlockLevel || TutorialController.Instance.IsDynamicTutorialRunning || !TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted || SessionDb.DB.GetDailySpinInfo().diceRewardGiven)
        {
            freeDiceItem.SetActive(false);
        }

        // These loads must come before SetTreasureDiceContent, which instantiates these prefabs.
        diceItem = Resources.Load("Prefabs/UI/DailyReward/DiceItem") as GameObject;
        diceNoCharacterItem = Resources.Load("Prefabs/UI/DailyReward/DiceNoCharacterItem") as GameObject;
        storeItem = Resources.Load("Prefabs/UI/DailyReward/StoreDiceItem") as GameObject;

        SetTreasureDiceContent();
        // The purchase tutorial runs after the content is built, because its hand position depends
        // on how many content children are active.
        if(!TutorialController.Instance.IsDynamicTutorialRunning)
        {
            ShowDicePurchaseTutorial();
        }
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
    }

    /// <summary>
    /// Rebuilds the content rows in this order: store offers, at most one claimable stack (a hero
    /// dice or else a loot dice), then each hero dice still on a timer. It tracks the first item in
    /// claim state, or failing that the first in timer state, so the scroll can move to it.
    /// </summary>
    public void SetTreasureDiceContent()
    {
        // Object.Destroy is deferred until the end of the frame, so the removed children still
        // count in content.childCount for the rest of this call.
        foreach (Transform childItem in content)
        {
            //Making sure we do not destroy any info objects
            if (childItem.name != "BuyMoreDice" && childItem.name != "FreeDice" && childItem.name != "FreeCharacterDice")
            {
                Destroy(childItem.gameObject);
            }
        }

        // Store offers are added first, so they sit right after the kept info objects.
        SetStoreDice();

        // claimable wins over timer: once a Claim_State item is recorded, later items no longer
        // move scrollPosition. A Claim_State item found after a Timer_State one overrides it.
        bool claimable = false, timer = false;

        //We add these remaining items to the bottom of the content list.
        List<TreasureDiceInfo> lootDice = SessionDb.DB.GetAllTreasureDice();
        CharacterInfo[] characterList = SessionDb.DB.GetAllCharacters();
        bool isBoxClaimable = false;

        List<CharacterInfo> treasureChestCharacters = SessionDb.DB.GetAllTreasureCharacters();

        //No characters in the Session DB. No need to populate the list!!
        if (characterList != null)
        {
            // Besides returning the not-yet-expired characters, SortDiceArray rebuilds
            // claimDiceList, which the loop below reads.
            characterList = SortDiceArray(characterList);



            //Populate the list with ready to claim(greyed out) dice.
            for (int i = 0; i < claimDiceList.Count; i++)
            {
                string characterID = claimDiceList[i].id;
                List<CombatReward> tresureChestArray1 = claimDiceList[i].tresureChest;

                if (tresureChestArray1 != null && tresureChestArray1.Count > 0)
                {
                    isBoxClaimable = true;
                    //We have a greyed out claimable box. Populate that one !
                    string endTime = claimDiceList[i].diceEndTime;
                    float speedFactor = claimDiceList[i].speedUpFactor;
                    // The counter counts treasure characters whose end time is at or before the
                    // server timestamp, plus every loot dice. For example, 2 elapsed characters
                    // and 3 loot dice show "5".
                    var characterListItemcount = treasureChestCharacters.Where(entity => ServerTimer.Instance.ServerTimeStamp - int.Parse(entity.diceEndTime) >= 0).ToList().Count;
                    GameObject diceItemObj = Instantiate(diceItem);
                    diceItemObj.transform.SetParent(content, false);
                    diceItemObj.transform.localPosition = Vector3.zero;
                    diceItemObj.GetComponent<DiceItem>().SetData(tresureChestArray1, endTime, characterID, this, speedFactor, _drivenType);
                    diceItemObj.GetComponent<DiceItem>().countText.text = (characterListItemcount + lootDice.Count).ToString();
                    diceItemObj.GetComponent<DiceItem>().countText.transform.parent.gameObject.SetActive(true);

                    if (claimable == false)
                    {
                        DiceState state = diceItemObj.GetComponent<DiceItem>().diceState;
                        if (state == DiceState.Claim_State)
                        {
                            claimable = true;
                            timer = false;
                            // The new item is already parented, so childCount includes it. For
                            // example, with three kept info objects and two store items, this
                            // first dice tile records 6.
                            scrollPosition = content.childCount;
                        }
                    }
                    if (timer == false && claimable == false)
                    {
                        DiceState state = diceItemObj.GetComponent<DiceItem>().diceState;
                        if (state == DiceState.Timer_State)
                        {
                            timer = true;
                            scrollPosition = content.childCount;
                        }
                    }
                    break;
                }
            }

            //Add a custom loot dice no item.
            if (!isBoxClaimable)
            {
                if(lootDice.Count!= 0)
                {
                    for (int i = 0; i < lootDice.Count; i++)
                    {
                        TreasureDiceInfo treasureDiceInfo = lootDice[i];
                        GameObject diceItemObj = Instantiate(diceNoCharacterItem);
                        diceItemObj.transform.SetParent(content, false);
                        diceItemObj.transform.localPosition = Vector3.zero;
                        diceItemObj.GetComponent<DiceNoCharacterItem>().SetData(treasureDiceInfo.endTime, treasureDiceInfo.tresureCode, treasureDiceInfo, this, _drivenType);
                        diceItemObj.GetComponent<DiceNoCharacterItem>().countText.text = lootDice.Count.ToString();
                        diceItemObj.GetComponent<DiceNoCharacterItem>().countText.transform.parent.gameObject.SetActive(true);


                        if (claimable == false)
                        {
                            DiceState state = diceItemObj.GetComponent<DiceNoCharacterItem>().diceState;
                            if (state == DiceState.Claim_State)
                            {
                                claimable = true;
                                timer = false;
                                scrollPosition = content.childCount;
                            }
                        }
                        if (timer == false && claimable == false)
                        {
                            DiceState state = diceItemObj.GetComponent<DiceNoCharacterItem>().diceState;
                            if (state == DiceState.Timer_State)
                            {
                                timer = true;
                                scrollPosition = content.childCount;
                            }
                        }
                        break;
                    }
                }
                
            }
            

            //Add the remaning boxes to the bottom of the list.
            var remaningBoxes = treasureChestCharacters.Where(entity => ServerTimer.Instance.ServerTimeStamp - int.Parse(entity.diceEndTime) <= 0).ToList().ToArray();

            foreach (CharacterInfo characterInfo in remaningBoxes)
            {
                string characterID = characterInfo.id;
                List<CombatReward> tresureChestArray1 = characterInfo.tresureChest;
                if (tresureChestArray1 != null && tresureChestArray1.Count > 0)
                {
                    string endTime = characterInfo.diceEndTime;
                    float speedFactor = characterInfo.speedUpFactor;
                    GameObject diceItemObj = Instantiate(diceItem);
                    diceItemObj.transform.SetParent(content, false);
                    diceItemObj.transform.localPosition = Vector3.zero;
                    diceItemObj.GetComponent<DiceItem>().SetData(tresureChestArray1, endTime, characterID, this, speedFactor, _drivenType);

                    if (claimable == false)
                    {
                        DiceState state = diceItemObj.GetComponent<DiceItem>().diceState;
                        if (state == DiceState.Claim_State)
                        {
                            claimable = true;
                            timer = false;
                            scrollPosition = content.childCount;
                        }
                    }
                    if (timer == false && claimable == false)
                    {
                        DiceState state = diceItemObj.GetComponent<DiceItem>().diceState;
                        if (state == DiceState.Timer_State)
                        {
                            timer = true;

                            scrollPosition = content.childCount;
                        }
                    }
                }
            }
        }


        // The purchase tutorial takes priority. It turns the dynamic tutorial off and resets the
        // scroll target to the start.
        if (isDiceTutorialRunning)
        {
            TutorialController.Instance.IsDynamicTutorialRunning = false;
            scrollPosition = 0;
        }
        else
        {
            CheckDynamicTutorial();
        }

        // The dynamic tutorial hand waits 0.7 s so that the scroll tween has moved the content
        // before ShowHand reads the claim button position.
        if (TutorialController.Instance.IsDynamicTutorialRunning && !isDiceTutorialRunning)
        {
            Invoke("ShowHand", 0.7f);
        }

        // Scrolling is enabled for the tween. DisableScroll runs one second later, after the
        // tween's one-second duration, and locks it again only while a tutorial runs.
        scrollRect.horizontal = true;
        SetScroll(claimable, timer);
        Invoke("DisableScroll", 1);

        if (content.childCount > 4)
        {
            var rt = content.GetComponent<RectTransform>();
            var ap = rt.anchoredPosition;
            // Integer arithmetic. For example, 7 children give 7 * 420 / 2 = 1470 as the new x
            // offset. Lists of 4 or fewer keep their position.
            ap.x = content.childCount * 420 / 2;
            content.GetComponent<RectTransform>().anchoredPosition = new Vector2(ap.x, ap.y);
        }
    }

    private void DisableScroll()
    {
        if (TutorialController.Instance.IsDynamicTutorialRunning || isDiceTutorialRunning)
        {
            scrollRect.horizontal = false;
        }
    }

    /// <summary>
    /// Moves each character whose chest list is non-null, whose end time is non-empty and whose end
    /// time is strictly earlier than ServerTimer.TimeStamp into claimDiceList. The rest are
    /// returned in their original order. For example, timestamp 1000 and end 900 give 100 &gt; 0,
    /// so it is claimed; end 1000 gives 0, so it stays.
    /// </summary>
    private CharacterInfo[] SortDiceArray(CharacterInfo[] infoArray)
    {
        //UnsortedArray
        List<CharacterInfo> unSortedArray = infoArray.ToList();

        // Reset on every call, so claimDiceList reflects only the latest sort.
        claimDiceList = new List<CharacterInfo>();

        for (int i = 0; i < infoArray.Length; i++)
        {
            if (infoArray[i] != null)
            {
                string _BoxIteminfo = infoArray[i].diceEndTime;
                int castingItemTime = 0;
                if (infoArray[i].tresureChest != null && !string.IsNullOrEmpty(_BoxIteminfo))
                {
                    // diceEndTime must parse as an int, or int.Parse throws.
                    castingItemTime = int.Parse(infoArray[i].diceEndTime);
                    int _TimeLeft = (ServerTimer.Instance.TimeStamp - castingItemTime);

                    if (_TimeLeft > 0)
                    {
                        // IndexOf finds the element by equality in the shrinking list, so removal
                        // keeps the remaining order intact.
                        int indx = unSortedArray.IndexOf(infoArray[i]);

                        if (indx < infoArray.Length)
                        {
                            unSortedArray.RemoveAt(indx);
                            claimDiceList.Add(infoArray[i]);
                        }
                    }
                }
            }
        }

        return unSortedArray.ToArray();
    }

    /// <summary>
    /// Tweens the horizontal normalized scroll from 0 over one second. If fewer than 4 children
    /// follow the recorded item, it scrolls fully to the end (1); otherwise to scrollPosition /
    /// childCount. For example, 10 children with scrollPosition 3 leave 7 after it, so the tween
    /// goes to 0.3. With neither flag set, it jumps to 0.
    /// </summary>
    private void SetScroll(bool isClaim, bool isTimer)
    {
        float toMove = scrollPosition;
        // Number of children placed after the recorded item.
        int timerBoxes = content.childCount - scrollPosition;

        if (isClaim)
        {
            float start = scrollRect.horizontalNormalizedPosition;
            if (timerBoxes < 4)
            {
                DOVirtual.Float(0, 1, 1, amount =>
                {
                    scrollRect.horizontalNormalizedPosition = amount;
                });
            }
            else
            {
                DOVirtual.Float(0, (toMove / content.childCount), 1, amount =>
                {
                    scrollRect.horizontalNormalizedPosition = amount;
                });
            }
        }
        else if (isTimer)
        {
            float start = scrollRect.horizontalNormalizedPosition;
            if (timerBoxes < 4)
            {
                DOVirtual.Float(0, 1, 1, amount =>
                {
                    scrollRect.horizontalNormalizedPosition = amount;
                });
            }
            else
            {
                DOVirtual.Float(0, (toMove / content.childCount), 1, amount =>
                {
                    scrollRect.horizontalNormalizedPosition = amount;
                });
            }
        }
        else
        {
            scrollRect.horizontalNormalizedPosition = 0;
        }
    }

    /// <summary>
    /// Adds up to two store dice offers: one from the list named diamondDices and one from
    /// bananasDices. The entry with a positive USD cost is dropped first, since the fixed
    /// BuyMoreDice object covers it.
    /// </summary>
    private void SetStoreDice()
    {
        SessionDb sessionDb = SessionDb.DB;
        int episodeIndex = sessionDb.GetCurrentEpisodeIndex();
        // levelIndex is the finished level count of episode (episodeIndex - 1) plus one. The same
        // formula is used in CloseButtonAction, ShowDiceRewards and ShowOfferPack.
        int levelIndex = sessionDb.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;

        List<StoreInfo> storeDiceInfo = GameDb.DB.GetAllStoresForProductType("oc78");
        storeDiceInfo.Sort((x, y) => { return x.order.CompareTo(y.order); });
        //BuyMoreDice
        int buyMoreIndex = storeDiceInfo.FindIndex(obj => obj.costUsd > 0);
        storeDiceInfo.RemoveAt(buyMoreIndex);

        List<StoreInfo> selectedStoreOffers = new List<StoreInfo>();

        // Each productCostType must contain at least one '-', since index 1 of the split is read.
        List<StoreInfo> diamondDices = storeDiceInfo.FindAll(obj => obj.productCostType.Split('-')[0] == "oc58" && obj.productCostType.Split('-')[1] == "o1070");
        List<StoreInfo> bananasDices = storeDiceInfo.FindAll(obj => obj.productCostType.Split('-')[0] == "oc58" && obj.productCostType.Split('-')[1] == "o1069");
        int randomIndex;

        // Early players in episode 1, at level 5 or below, who have not done the loot dice
        // tutorial, always get the diamond offer with cost 100. If none matches, Find returns null
        // and that null is added.
        if (!sessionDb.isLootDiceTutorial && episodeIndex == 1 && levelIndex <= 5)
            selectedStoreOffers.Add(diamondDices.Find(obj => obj.cost == 100));
        else
        {
            // Random.Range with int bounds excludes the upper bound, so the index stays within the
            // list. An empty list yields 0 but is skipped by the count check.
            randomIndex = UnityEngine.Random.Range(0, diamondDices.Count);
            if (diamondDices != null && diamondDices.Count > 0)
                selectedStoreOffers.Add(diamondDices[randomIndex]);
        }

        //Randomizing Banana dice offers
        randomIndex = UnityEngine.Random.Range(0, bananasDices.Count);
        if (bananasDices != null && bananasDices.Count > 0)
            selectedStoreOffers.Add(bananasDices[randomIndex]);


        for (int i = 0; i < selectedStoreOffers.Count; i++)
        {
            GameObject diceItemObj = Instantiate(storeItem);
            diceItemObj.transform.SetParent(content, false);
            diceItemObj.transform.localPosition = Vector3.zero;
            diceItemObj.GetComponent<DiceStoreItem>().SetData(selectedStoreOffers[i], this, "Store");
            // On a rebuild during the purchase tutorial, only the first store offer stays
            // clickable.
            if (isDiceTutorialRunning && i > 0)
                diceItemObj.GetComponent<DiceStoreItem>().diceButton.interactable = false;
        }
    }

    /// <summary>
    /// All four must hold: the main tutorial is complete, at least 3 levels are finished in episode
    /// 0, the character gallery tutorial is still pending, and some character can be upgraded.
    /// </summary>
    private bool CanShowCharacterGalleryTutorial()
    {
        int totalAchivedGoals = SessionDb.DB.GetFinishedLevelsInEpisode(0);

        var isTutorialCompleted = TutorialController.Instance.sessionInfo.IsTutorialCompleted;
        var isGoalsAchieved = totalAchivedGoals >= 3;
        var showCharacterGalleryTutorial = !TutorialController.Instance.sessionInfo.isCharacterGalleryTutorialCompleted;
        var isAnyCharacterAvailableToUpgrade = IsAnyCharacterAvailableToUpgrade();

        return isTutorialCompleted && isGoalsAchieved && showCharacterGalleryTutorial && isAnyCharacterAvailableToUpgrade;
    }

    /// <summary>
    /// Returns true at the first non-custom character that has a positive token cap, holds at least
    /// that many tokens, and is below the player character's level. For example, cap 10, tokens 12,
    /// level 3 and player level 5 give true.
    /// </summary>
    private bool IsAnyCharacterAvailableToUpgrade()
    {
        List<CharacterInfo> allCharacters = SessionDb.DB.GetAllCharacters().ToList();
        int pcLevel = Utility.GetCharacterLevel("o615", true);

        for (int i = 0; i < allCharacters.Count; i++)
        {
            // Each character is fetched again by id, and a null result is skipped.
            CharacterInfo entity = SessionDb.DB.GetCharacterById(allCharacters[i].id);
            //safety check
            if (entity == null)
            {
                continue;
            }

            if(entity.IsCustomCharacter)
            {
                continue;
            }

            string tokenID = entity.GetTokenID();
            int tokenCount = SessionDb.DB.GetTokenCount(tokenID);

            if (entity.LevelTokenMaxCount > 0 && tokenCount >= entity.LevelTokenMaxCount && entity.Level < pcLevel)
            {
                return true;
            }
        }

        return false;
    }

    public void CloseButtonAction()
    {
        // Closing is ignored while either tutorial is running, so the player cannot leave
        // mid-step.
        if (TutorialController.Instance.IsDynamicTutorialRunning || isDiceTutorialRunning)
        {
            return;
        }
        GetComponent<Animator>().SetTrigger("SlideBack");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        if (CloseButtonActionEvent != null)
        {
            // Subscribers run before the offer pack and tutorial checks below.
            CloseButtonActionEvent();
        }

        SessionDb sessionDb = SessionDb.DB;
        int episodeIndex = sessionDb.GetCurrentEpisodeIndex();
        int levelIndex = sessionDb.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;

        // An offer pack is only considered from level 5 of the first episode, or in any later
        // episode.
        if (episodeIndex > 1 || levelIndex >= 5)
        {
            ShowOfferPack(true);
        }

        // The gallery tutorial hand appears only when the battle defeat flag is set, the HUD is
        // missing or its back button is active, and CanShowCharacterGalleryTutorial passes.
        // Otherwise the flag is cleared.
        if (SessionDb.DB.isBattleDefeatTutorial && (UIManager.Instance.HudControllerInstance == null || UIManager.Instance.HudControllerInstance.BackButton.transform.gameObject.activeInHierarchy) && CanShowCharacterGalleryTutorial())
        {
            GameObject obj = Globals.Instance.tutorialHandObject;
            if (obj == null)
            {
                obj = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
            }

            obj.SetActive(true);
            if (UIManager.Instance.HudControllerInstance != null)
            {
                obj.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
            }
            else if(UIManager.Instance.CanvasInstance.transform.childCount>0)
            {                
                // The canvas is expected to contain a child named Level whenever it has any
                // children. Find returns null otherwise, and .gameObject would throw.
                GameObject canvasObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                obj.transform.SetParent(canvasObj.transform, false);
                //Setting the hud canvas as last sibling for the game object to be visible.
                canvasObj.transform.SetAsLastSibling();
            }
            else
            {
                obj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }
            //Showing the object in front. Since it is inside the transition canvas object, showing it last is how i found.
            obj.transform.SetAsLastSibling();

            // Fixed anchored position for the hand, lowered to y 510 on iPad aspect ratios.
            Vector2 pos = new Vector2(884, 575);
            if (Utility.AspectRatio == EAspectRatio.IPad)
            {
                pos = new Vector2(884, 510);
            }

            obj.transform.GetComponent<RectTransform>().anchoredPosition = pos;
            obj.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");
            // After 10 seconds the hand is removed and the flag cleared, but only if no active
            // object named StoreDiceAlert exists. ShowDicePurchaseTutorialHand gives the tutorial
            // hand that same name.
            GameManager.Instance.GetDelayed(10f, () => {
                if (SessionDb.DB.isBattleDefeatTutorial && GameObject.Find("StoreDiceAlert") == null)
                {
                    TutorialController.Instance.RemoveUIHand();
                    SessionDb.DB.isBattleDefeatTutorial = false;
                }
            });
        }
        else
        {
            SessionDb.DB.isBattleDefeatTutorial = false;            
        }
    }

    /// <summary>
    /// Destroy is deferred, so both SessionDb callbacks still run while this panel exists. Each
    /// runs only if assigned.
    /// </summary>
    private void Remove()
    {
        Destroy(gameObject);
        if (SessionDb.DB.CheckDragTutorial != null)
            SessionDb.DB.CheckDragTutorial();

        if (SessionDb.DB.dicePanelTutorial != null)
            SessionDb.DB.dicePanelTutorial();
    }

    private void Update()
    {

        // The timer resets to 0 instead of subtracting 1, so any fraction above one second is
        // dropped. Refreshes happen at most once per second.
        tick += Time.deltaTime;
        if (tick >= 1)
        {
            tick = 0;
            // The loop starts at index 2, so the first two children are never refreshed. Children
            // without either item component are skipped.
            for (int i = 2; i < content.childCount; i++)
            {
                if (content.GetChild(i).GetComponent<DiceItem>())
                {
                    content.GetChild(i).GetComponent<DiceItem>().UpdateTimer();
                }
                else if (content.GetChild(i).GetComponent<DiceNoCharacterItem>())
                {
                    content.GetChild(i).GetComponent<DiceNoCharacterItem>().UpdateTimer();
                }
            }
        }
    }

    /// <summary>
    /// Runs 0.5 s after ShowDiceInfoAlert. It opens the store dice info alert for _storeInfo, may
    /// reposition the tutorial hand, and then destroys this panel.
    /// </summary>
    private void ShowDiceRewards()
    {
        GameObject alert = Resources.Load("Prefabs/UI/DailyReward/StoreDiceInfoAlert") as GameObject;
        GameObject storeAlert = Instantiate(alert);
        GameObject canvasObj;
        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            canvasObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            storeAlert.transform.SetParent(canvasObj.transform, false);
            //Setting the hud canvas as last sibling for the game object to be visible.
            canvasObj.transform.SetAsLastSibling();
        }
        else
        {
            storeAlert.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }
        storeAlert.transform.localPosition = Vector3.zero;
        storeAlert.GetComponent<StoreDiceInfoAlert>().SetData(_storeInfo, this);
        // Adding this event's delegate copies its current invocation list into the alert. The
        // alert's subscribers therefore survive OnDestroy clearing this panel's event.
        storeAlert.GetComponent<StoreDiceInfoAlert>().CloseButtonActionEvent += this.CloseButtonActionEvent;

        int episodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
        int levelIndex = SessionDb.DB.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;
        if (isDiceTutorialRunning)
        {
            if (diceTutorialhand == null)
            {
                diceTutorialhand = Globals.Instance.tutorialHandObject;
            }

            // During the purchase tutorial, the hand moves to (100, -393). This happens if the
            // loot dice tutorial is not done, or if the simple loot dice tutorial is not done and
            // the player is in episode 2 at level 2 or later.
            if (!SessionDb.DB.isLootDiceTutorial)
            {
                diceTutorialhand.SetActive(true);
                diceTutorialhand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(100f, -393);
            }
            else if (!SessionDb.DB.isSimpleLootDiceTutorial && episodeIndex == 2 && levelIndex >= 2)
            {
                diceTutorialhand.SetActive(true);
                diceTutorialhand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(100f, -393);
            }
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs 0.5 s after ShowDiceRewardsPanel. It gathers every claimable reward into a list of
    /// dictionaries, opens the rewards panel with it, and destroys this panel.
    /// </summary>
    private void ShowRewards()
    {
        List<object> rewards = new List<object>();

        List<CharacterInfo> characterList = SessionDb.DB.GetAllTreasureCharacters();
        // Elapsed hero dice produce entries with "CharacterCode" and "Rewards". Loot dice below
        // produce "TreasureDiceInfo" and "Rewards".
        List<CharacterInfo> treasureChestCharacters = characterList.Where(entity => ServerTimer.Instance.ServerTimeStamp - int.Parse(entity.diceEndTime) >= 0).ToList();

        for (int i = 0; i < treasureChestCharacters.Count; i++)
        {
            Dictionary<string, object> chestReward = new Dictionary<string, object>();
            List<CombatReward> arraySt = treasureChestCharacters[i].tresureChest;
            string characterID = treasureChestCharacters[i].id;

            chestReward.Add("CharacterCode", characterID);
            chestReward.Add("Rewards", arraySt);

            rewards.Add(chestReward);
        }

        List<TreasureDiceInfo> lootDice = SessionDb.DB.GetAllTreasureDice();

        for (int i = 0; i < lootDice.Count; i++)
        {
            Dictionary<string, object> chestReward = new Dictionary<string, object>();
            string dice_Key = lootDice[i].tresureCode;
            // GetDiceById must find each loot dice code, or diceInfo.diceRewards throws.
            DiceInfo diceInfo = GameDb.DB.GetDiceById(dice_Key);
            List<CombatReward> arraySt = diceInfo.diceRewards.ToList();
            TreasureDiceInfo treasureDiceInfo = lootDice[i];

            chestReward.Add("TreasureDiceInfo", treasureDiceInfo);
            chestReward.Add("Rewards", arraySt);

            rewards.Add(chestReward);
        }
        int playerLevel = Utility.GetCharacterLevel("o615", true);
        // The daily free dice is added only under the same unlock conditions SetData uses, and
        // only while freeDiceCount is above 0.
        if (playerLevel >= GameDb.DB.masterValues.dailySpinUnlockLevel && !TutorialController.Instance.IsDynamicTutorialRunning && TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted)
        {
            if (SessionDb.DB.GetDailySpinInfo().freeDiceCount > 0)
            {
                Dictionary<string, object> freeDiceReward = new Dictionary<string, object>();
                // The dice code is the part after the first '-' of dailyFreeDieCode, so that value
                // must contain a '-'.
                DiceInfo diceInfo = GameDb.DB.GetDiceById(GameDb.DB.masterValues.dailyFreeDieCode.Split('-')[1]);
                List<CombatReward> arraySt = diceInfo.diceRewards.ToList();
                TreasureDiceInfo treasureDiceInfo = new TreasureDiceInfo();
                treasureDiceInfo.battleCode = string.Empty;
                treasureDiceInfo.isDailyDice = true;
                treasureDiceInfo.name = LocalizationManager.Instance.GetText("free_dice");
                treasureDiceInfo.tresureCode = GameDb.DB.masterValues.dailyFreeDieCode.Split('-')[1];

                freeDiceReward.Add("TreasureDiceInfo", treasureDiceInfo);
                freeDiceReward.Add("Rewards", arraySt);

                // When the claim came from the free dice button, its reward goes first. Otherwise
                // it goes last.
                if (isDailyDiceClaimed)
                {
                    rewards.Insert(0, freeDiceReward);
                }
                else
                {
                    rewards.Add(freeDiceReward);
                }
            }
        }

        // The HUD is created first if it is missing, since the rewards flow expects it to exist.
        if (UIManager.Instance.HudControllerInstance == null)
        {
            LoadHud();
        }

        // The shared panel from Globals is reused when present. Otherwise a new one is loaded from
        // Resources.
        GameObject obj = Globals.Instance.diceRewardPanelObject;
        if (obj == null)
        {
            obj = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DiceRewardsPanel")) as GameObject;
        }

        obj.SetActive(true);
        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject canvasObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            obj.transform.SetParent(canvasObj.transform, false);
            //Setting the hud canvas as last sibling for the game object to be visible.
            canvasObj.transform.SetAsLastSibling();
        }
        else
        {
            obj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.GetComponent<DiceRewardsPanel>().SetData(rewards, _drivenType, string.Empty);
        // As in ShowDiceRewards, this copies the current subscribers before this panel is
        // destroyed.
        obj.GetComponent<DiceRewardsPanel>().CloseButtonActionEvent += CloseButtonActionEvent;
        
        Destroy(gameObject);
    }

    /// <summary>
    /// Instantiates the HUD canvas and names it HudCanvas, which is the name ShowHand looks up with
    /// GameObject.Find.
    /// </summary>
    public void LoadHud()
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/HudCanvas")) as GameObject;
        obj.name = "HudCanvas";
    }

    #endregion

    public void ShowDiceInfoAlert(StoreInfo storeInfo)
    {
        _storeInfo = storeInfo;
        // The half-second delay lets the SlideBack animation play before the alert opens and this
        // panel is destroyed.
        Invoke("ShowDiceRewards", 0.5f);
        GetComponent<Animator>().SetTrigger("SlideBack");
    }

    /// <summary>
    /// Locks every dice tile, completes the dynamic tutorial step if one is running, and opens the
    /// rewards panel after the slide-out animation has had 0.5 s to play.
    /// </summary>
    public void ShowDiceRewardsPanel(bool isFromFreeDice = false)
    {
        // This skips the same first two children that Update skips.
        for (int i = 2; i < content.childCount; i++)
        {
            if (content.GetChild(i).GetComponent<DiceItem>())
            {
                content.GetChild(i).GetComponent<DiceItem>().DisableButton();
            }
            else if (content.GetChild(i).GetComponent<DiceNoCharacterItem>())
            {
                content.GetChild(i).GetComponent<DiceNoCharacterItem>().DisableButton();
            }
        }

        isDailyDiceClaimed = isFromFreeDice;

        if(TutorialController.Instance.IsDynamicTutorialRunning)
        {
            TutorialController.Instance.SetTutorialStepCompleted();
            TutorialController.Instance.RemoveUIHand();
            Utility.RemoveTutorialDialogue();
        }

        Invoke("ShowRewards", 0.5f);
        GetComponent<Animator>().SetTrigger("SlideBack");       
    }

    void OnDestroy()
    {
        // Clearing the event stops this panel from holding its subscribers after it is destroyed.
        // Panels that already copied the list keep their copy.
        CloseButtonActionEvent = null;
    }





    #region Dynamic Tutorial

    /// <summary>
    /// Only before the dice tutorial is completed: it starts the DiceReward dynamic tutorial if any
    /// character has a non-empty chest or any loot dice exists. Otherwise it changes nothing.
    /// </summary>
    private void CheckDynamicTutorial()
    {
        if (TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted == false)
        {

            bool claimable = false;
            //We add these remaining items to the bottom of the content list.
            CharacterInfo[] characterList = SessionDb.DB.GetAllCharacters();
            if (characterList != null)
            {
                foreach (CharacterInfo entity in characterList)
                {
                    if (entity.tresureChest != null && entity.tresureChest.Count > 0)
                    {
                        claimable = true;
                        break;
                    }
                }
            }

            List<TreasureDiceInfo> lootDice = SessionDb.DB.GetAllTreasureDice();
            if (lootDice.Count != 0)
            {
                claimable = true;
            }

            if (claimable)
            {
                TutorialController.Instance.IsDynamicTutorialRunning = true;
                TutorialController.Instance.DynamicTutorialName = "DiceReward";
            }
        }
    }

    /// <summary>
    /// Places the tutorial hand on the scroll target's claim button, or at the step's configured
    /// position, and may show a hint popup. It acts only at tutorial step 1 of a running,
    /// unfinished dice tutorial, and marks that step completed.
    /// </summary>
    private void ShowHand()
    {
        //Loot Dice
        bool claimable = (SessionDb.DB.GetAllTreasureDice().Count != 0);

        if (!claimable)
        {
            //Hero Dice
            claimable = (SessionDb.DB.GetClaimableDiceCount() != 0);
        }

        if (TutorialController.Instance != null && TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted == false && TutorialController.Instance.IsDynamicTutorialRunning)
        {
            int tutorialstep = TutorialController.Instance.GetTutorialCurrentStep();
            if (tutorialstep == 1)
            {
                if (UIManager.Instance.HudControllerInstance == null)
                {
                    LoadHud();
                }

                // This requires an active object named HudCanvas. LoadHud creates one if the HUD
                // is missing.
                Canvas hudCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
                GameObject obj = Globals.Instance.tutorialHandObject;
                if (obj == null)
                {
                    obj = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
                }
                obj.SetActive(true);
                obj.transform.SetParent(hudCanvas.transform, false);

                TutorialStep stepInfo = TutorialController.Instance.GetDynamicStepForName("DiceReward");

                // The step position is an "x,y" string parsed with the invariant culture, so a
                // decimal point always means '.'.
                float xPos = float.Parse(stepInfo.position.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture);
                float yPos = float.Parse(stepInfo.position.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture);

                Vector2 posOffset = new Vector2(xPos, yPos);
                // scrollPosition is 1-based, so child scrollPosition - 1 is the recorded tile. Its
                // ClaimButton position is converted into root-local space and offset by (+110,
                // -70).
                if (content.childCount > 2 && scrollPosition > 0 && content.childCount > scrollPosition - 1)
                {
                    var pos = content.root.InverseTransformPoint(content.GetChild(scrollPosition - 1).Find("ClaimButton").position);
                    posOffset = new Vector2(pos.x + 110, pos.y - 70);
                }

                obj.transform.GetComponent<RectTransform>().anchoredPosition = posOffset;
                obj.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");

                string diceText = "rollDice";
                int playerLevel = Utility.GetCharacterLevel("o615", true);

                bool isChestFull = SessionDb.DB.IsChestSlotsFull();
                // The text switches to the level-up unlock message only when the chest slots are
                // full and loot dice exist. The popup appears when the slots are full or the
                // player is at level 1 or below.
                if (isChestFull && SessionDb.DB.GetAllTreasureDice().Count > 0)
                {
                    diceText = "levelUpDiceUnlock";
                }

                if (isChestFull || playerLevel <= 1)
                {
                    TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText(diceText), false, false, true, false, false, 0f, 0.5f);
                }

                TutorialController.Instance.SetTutorialStepCompleted();
            }
        }
    }

    #endregion

    #region DICE TUTORIAL

    /// <summary>
    /// When Utility allows the golden dice tutorial, this shows the purchase hand and locks
    /// horizontal scrolling one second later, after the initial scroll tween.
    /// </summary>
    private void ShowDicePurchaseTutorial()
    {
        if (Utility.canShowGolderDiceTutorial())
        {
            ShowDicePurchaseTutorialHand();
            GameManager.Instance.GetDelayed(1f, () =>
            {
                scrollRect.horizontal = false;
            });
        }
    }

    /// <summary>
    /// Starts the purchase tutorial: it sets isDiceTutorialRunning, hides the three info entries,
    /// sets the battle defeat flag that CloseButtonAction later reads, and points the shared hand
    /// at the store offers.
    /// </summary>
    private void ShowDicePurchaseTutorialHand()
    {
        isDiceTutorialRunning = true;
        GameObject obj = Globals.Instance.tutorialHandObject;
        if (obj == null)
        {
            obj = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
        }

        obj.SetActive(true);
        buyMoreItem.SetActive(false);
        freeDiceItem.SetActive(false);
        freeHeroDice.SetActive(false);


        SessionDb.DB.isBattleDefeatTutorial = true;
        if (UIManager.Instance.HudControllerInstance != null)
        {
            obj.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
        }
        else if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject canvasObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            obj.transform.SetParent(canvasObj.transform, false);
            //Setting the hud canvas as last sibling for the game object to be visible.
            canvasObj.transform.SetAsLastSibling();
        }
        else
        {
            obj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }
        // The renamed hand is the object CloseButtonAction's delayed cleanup looks for by name.
        obj.name = "StoreDiceAlert";
        //Showing the object in front. Since it is inside the transition canvas object, showing it last is how i found.
        obj.transform.SetAsLastSibling();

        var pos = new Vector2(-100, -485);
        int content_count = 0;
        // This counts active children after the info entries were hidden, so only generated items
        // count. With more than 2, the hand shifts left to (-315, -485).
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i).transform.gameObject.activeInHierarchy)
            {
                content_count += 1;
            }

        }

        if (content_count > 2)
        {
            pos = new Vector2(-315, -485);
        }

        obj.transform.GetComponent<RectTransform>().anchoredPosition = pos;
        obj.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");

        if (UIManager.Instance.HudControllerInstance != null)
        {
            // Blocks HUD input while the purchase tutorial runs.
            UIManager.Instance.HudControllerInstance._hudBloker.SetActive(true);
        }
    }

    /// <summary>
    /// May open one offer pack. It returns early if a database is missing, the dynamic tutorial
    /// runs, an offer pack is already on screen, or the daily rewards panel is open. Once one is
    /// shown, isQuitPackOfferShown stops any further one.
    /// </summary>
    private void ShowOfferPack(bool isShown)
    {
        if (GameDb.DB == null || SessionDb.DB == null || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }

        if(GameObject.Find("OfferPack(Clone)") != null || GameObject.Find("PrincessBubbleGumOfferPack(Clone)") != null)
        {
            return;
        }

        if (isShown && GameObject.Find("DailyRewardsPanel(Clone)") == null)
        {
            SessionDb sessionDb = SessionDb.DB;
            int episodeIndex = sessionDb.GetCurrentEpisodeIndex();
            int levelIndex = sessionDb.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;
            List<StoreInfo> storeList = GameManager.Instance.gameDb.stores;

            // Of the two candidate offers, only those whose parent is not showing and that are
            // valid are kept. i-- re-checks the index after each removal.
            List<StoreInfo> activeOffers = storeList.FindAll(obj => obj.id == "o1920" || obj.id == "o1924");

            for (int i = 0; i < activeOffers.Count; i++)
            {
                if (!Utility.IsParentShowing(activeOffers[i]) && Utility.IsValid(activeOffers[i]))
                    continue;
                activeOffers.RemoveAt(i);
                i--;
            }

            int offerLevel = (int)sessionDb.showOfferLevel;
            int episodeLevel = (int)sessionDb.showEpisodeIndex;

            int randomIndex = UnityEngine.Random.Range(0, activeOffers.Count);
            StoreInfo offerInfo = activeOffers.Count > 0 ? activeOffers[randomIndex] : null;
            
            // The first time, offer o1920 is forced regardless of the random pick, and the
            // one-time flag is set.
            if (!sessionDb.isPackOfferShown)
            {
                offerInfo = storeList.Find(obj => obj.id == "o1920");
                sessionDb.isPackOfferShown = true;
            }


            // The stored level and episode are refreshed only when the episode has advanced.
            // offerLevel was read before this update, so the comparison below uses the older
            // value.
            if (episodeLevel < episodeIndex)
            {
                sessionDb.showOfferLevel = levelIndex;
                sessionDb.showEpisodeIndex = episodeIndex;
            }

            if (offerInfo != null && !Utility.IsParentShowing(offerInfo) && Utility.IsValid(offerInfo) && !sessionDb.isQuitPackOfferShown)
            {
                // This passes in episode 1 once levelIndex reaches the stored offer level, and at
                // any level after 4 or in later episodes. For example, episode 1, level 3 and
                // stored level 3 pass.
                if ((episodeIndex >= 1 && levelIndex >= offerLevel) || (episodeIndex > 1 || levelIndex > 4))
                {
                    GameObject obj = null;

                    var assets = LoadOfferPackAssetFromBundle.Instance.GetOfferBannerAssets();

                    obj = Instantiate(Resources.Load("Prefabs/UI/Store/OfferPack")) as GameObject;
                    obj.GetComponent<StarterPack>().SetData(offerInfo, assets);
                    // This requires the HUD controller to exist, since the pack is parented to its
                    // parent.
                    obj.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
                    sessionDb.isQuitPackOfferShown = true;
                }
            }
        }
    }
    #endregion

}
