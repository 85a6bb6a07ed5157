/*
 * Runs the post-battle reward screen. It splits the battle's rewards into instant rewards, which
 * are credited and animated one at a time, and chest rewards, which are handed to a dice panel at
 * the end. SetData filters and sorts the rewards, and SetRewards credits the head of the instant
 * queue and starts its animation. TapAction, tapped or auto-invoked, plays the claim step and
 * drops that head, then EndAnimationOver cleans up and calls SetRewards again until the queue is
 * empty. LaunchChest then opens the dice panel or moves on to dialogues and the map, and destroys
 * this object. tempInstantRewards holds the rewards not yet credited, so Cancel and
 * QuittingApplication credit only what is left.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Events;


/// <summary>
/// tapButton, cancelButtton, rewardPanel and rewardcellcache are used without null checks, so they
/// must be assigned in the Inspector before SetData or the skip buttons run.
/// </summary>
public class BattleRewards : MonoBehaviour{

	public Button tapButton;

    /// <summary>
    /// Rewards whose instantReward is 0. They are passed to the dice panel in LaunchChest, or to
    /// GiveChestRewards on quit, and the list is cleared once handed over so they are not given
    /// again.
    /// </summary>
    List<CombatReward> chestRewardsList;
    /// <summary>
    /// Queue of instant rewards still to be shown. Index 0 is the reward on screen, and TapAction
    /// removes it only after its claim step has started, so SetRewards and TapAction both read the
    /// same head.
    /// </summary>
    List<CombatReward> instantRewardsList;
    /// <summary>
    /// The same rewards as instantRewardsList, but SetRewards removes the head as soon as it
    /// credits it. Whatever remains has not been credited yet, which is what GiveInstantRewards
    /// pays out on Cancel or quit.
    /// </summary>
    List<CombatReward> tempInstantRewards;
    /// <summary>
    /// Snapshot of every instant reward, never shortened, used only to fill the skip panel with the
    /// full list.
    /// </summary>
    List<CombatReward> skipInstantRewards;

    /// <summary>
    /// Start-animation instance for the current reward. The moving, level and end steps all reach
    /// it through this field, and EndAnimationOver destroys it and sets it back to null.
    /// </summary>
    GameObject battleRewardAnimation;
    /// <summary>
    /// dest, _rewardCode, _rewardCategory and _rewardCount describe the reward being shown.
    /// SetRewards sets them and the animation methods read them later, so they must not change
    /// between those calls, except that ShowMovingAnimation caps _rewardCount at 5.
    /// </summary>
    Destination dest;
    string _rewardCode;
    string _rewardCategory;
    int _rewardCount;

    /// <summary>
    /// Prefabs loaded in SetData; the animation methods instantiate them, so SetData must run
    /// before any reward is shown.
    /// </summary>
    GameObject battleAnimationItem;
    /// <summary>
    /// The *Object fields hold the live card animation instances, which EndAnimationOver destroys.
    /// </summary>
    GameObject cardUnlockAnimationItem, cardUnlockAnimationObject;
    GameObject cardRankAnimationItem, cardRankAnimationObject;

    public GameObject cancelButtton;
    public GameObject rewardPanel;
    public GameObject rewardcellcache;
    public GameObject skipButton;
    /// <summary>
    /// These two flags pick TapAction's branch. They are set when a card unlock or rank animation
    /// starts and cleared by the matching end-animation method.
    /// </summary>
    bool isCardUnlockAnimation = false;
    bool isCardRankAnimation = false;

    /// <summary>
    /// True when the screen opens for a level-up instead of a battle. It switches the tap step to
    /// ShowLevelMovingAnimation, stops token-given records, names dice after the level, and ends in
    /// ContinueTheFlow instead of dialogues.
    /// </summary>
    bool _isFromLevelUp = false;
    public AudioSource audioSource;
    /// <summary>
    /// Chosen per category in SetRewards. Branches that set no clip, such as oc78 and oc86, keep
    /// the clips of the previous reward.
    /// </summary>
    private AudioClip ac_RewardReveal, ac_RewardClaim;

    ArenaManager arenaManager;
    /// <summary>
    /// True between the unlock animation starting and the first tap. That first tap zooms the card,
    /// and the next tap ends the unlock.
    /// </summary>
    bool showCardZoom = false;
    /// <summary>
    /// Set once by SkipButtonClick. From then on TapAction does nothing, and most SetRewards
    /// branches credit without animating.
    /// </summary>
    bool isSkipButtonClick = false;

    /// <summary>
    /// SetData may run before Start, because Unity calls Start just before the first Update, so
    /// SetData repeats this lookup when the field is still null.
    /// </summary>
    void Start()
	{
		arenaManager = FindObjectOfType<ArenaManager>();
	}

	/// <summary>
	/// Builds the reward queues from RewardsHandler.Instance.BattleReward and starts the first
	/// step. Pass isFromLevelUp as true when opened for a level-up.
	/// </summary>
	public void SetData(bool isFromLevelUp = false)
	{
        // The button stays disabled until an animation calls enableButtonAction, so taps during
        // the reveal are ignored.
        tapButton.interactable = false;
        battleAnimationItem = Resources.Load("Prefabs/UI/BattleOver/XP Anim") as GameObject;
        cardUnlockAnimationItem = Resources.Load("Prefabs/UI/CharacterGallery/CharacterUnlockV2") as GameObject;
        cardRankAnimationItem = Resources.Load("Prefabs/UI/CharacterGallery/CharacterRankUpCards") as GameObject;
        _isFromLevelUp = isFromLevelUp;
        chestRewardsList = new List<CombatReward>();
        instantRewardsList = new List<CombatReward>();
        // Each reward goes through these checks in order. Difficulty and chest-index filters drop
        // it, then instantReward sorts it into one of the two lists, and oc88 rewards get a token
        // id.
        for (int i = 0; i < RewardsHandler.Instance.BattleReward.Count; i ++)
		{
            // Work is done on what Duplicate returns; id changes below are made on that object,
            // which is the one stored in the lists.
            CombatReward reward = RewardsHandler.Instance.BattleReward[i].Duplicate();
            // Rewards marked as hard-mode only are dropped on Normal difficulty.
            if (GameManager.Instance.combatDifficulty == CombatDifficulty.Normal && reward.hardModeReward == 1)
            {
                continue;
            }
            // When no ArenaManager exists in the scene this stays null and the chest-index filter
            // below is skipped, so every reward passes it.
            if (arenaManager == null)
			{
				arenaManager = FindObjectOfType<ArenaManager>();
			}
            // A chestindex of 0 always passes. Any other value passes only if ArenaManager's
            // chestIndexs holds it, so chestindex 3 is dropped unless 3 is listed.
            if (arenaManager != null && reward.chestindex != 0 && !arenaManager.chestIndexs.Contains (reward.chestindex))
			{
				continue;
			}
			int isInstant = reward.instantReward;
			if (isInstant == 0)
			{
				chestRewardsList.Add(reward);
			}
			else
			{
				// An oc88 reward with no id gets a random token code here, before it enters the
				// queue, so SetRewards and AddRewardToSession see a real code.
				if (reward.categoryCode == "oc88" && string.IsNullOrEmpty(reward.id))
				{
					reward.id = Utility.GetRandomTokenCode();
				}
				instantRewardsList.Add(reward);
			}
            // This block runs for chest and instant oc88 rewards alike. Only for a normal-combat
            // battle does it record the token as given in this episode and battle, also covering a
            // chest oc88 that has no id yet.
            if (!_isFromLevelUp && GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat && reward.categoryCode == "oc88")
            {
                if (string.IsNullOrEmpty(reward.id))
                {
                    reward.id = Utility.GetRandomTokenCode();
                }
                SessionDb.DB.SetTokenGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, reward.id);
            }
        }
        // Both are new lists over the same reward objects. Removing items from one does not
        // shorten the others.
        tempInstantRewards = new List<CombatReward>(instantRewardsList);
        skipInstantRewards = new List<CombatReward>(instantRewardsList);
        // An asynchronous PVP battle outside a live arena first shows the PvP victory screen. The
        // rewards start only from that screen's callback, which also clears the stored battle and
        // revenge ids.
        if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP && !_isFromLevelUp && !RewardsHandler.Instance.isArenaLive)
        {
            GameObject battleOver = Instantiate(Resources.Load("Prefabs/UI/StoryModes/PvPBattleVictory")) as GameObject;
            battleOver.transform.SetParent(transform, false);
            battleOver.GetComponent<PvPBattleOver>().SetData("victory", () => {
                ShowRemainingRewards();
                UILocalStatus.SetBattleId(string.Empty);
                UILocalStatus.SetRevengeId(string.Empty);
            });
        }
        else
        {
            // With no instant rewards the chest step follows at once; otherwise the first instant
            // reward is shown.
            if (instantRewardsList.Count <= 0)
            {
                LaunchChest();
            }
            else
            {
                SetRewards();
            }
        }
	}

    /// <summary>
    /// Called by the PvP victory screen when it closes; it takes the same choice SetData takes for
    /// other battles.
    /// </summary>
    void ShowRemainingRewards()
    {
        if (instantRewardsList.Count <= 0)
        {
            LaunchChest();
        }
        else
        {
            SetRewards();
        }
    }

    /// <summary>
    /// Credits the reward at the head of instantRewardsList and starts its reveal. The head stays
    /// in that list for TapAction, but it is removed from tempInstantRewards now, so Cancel or quit
    /// will not credit it again.
    /// </summary>
    void SetRewards()
    {
        if (instantRewardsList.Count > 0)
        {
            CombatReward reward = instantRewardsList[0];
            tempInstantRewards.RemoveAt(0);
            _rewardCategory = reward.categoryCode;
            switch (_rewardCategory)
            {
                // Category oc58 is split by reward id into the coin, gem and XP paths, which
                // differ in destination, sounds and offer multiplier.
                case "oc58":
				switch(reward.id)
				{
				case "o1070":
				    dest = Destination.CoinsCenter;
					_rewardCode = reward.id;
					// When the coin offer is bought, the count is multiplied by coinsCount; for
					// example 50 with a coinsCount of 2 credits and shows 100.
					if(SessionDb.DB.isCoinOfferPurchased == false)
					{
						_rewardCount = reward.rewardCount;
					}
					else{
						_rewardCount = reward.rewardCount * (int)SessionDb.DB.coinsCount;
					}
					// While skip is active no animation starts, so no TapAction is scheduled, but
					// the coins are still credited below.
					if(!isSkipButtonClick)
                    ShowStartAnimation();
					AddRewardToSession(reward.categoryCode,reward.id,1,_rewardCount);
                    ac_RewardReveal = Resources.Load("Sounds/UI/ui_battle rewards_coins_gems") as AudioClip;
                    ac_RewardClaim = Resources.Load("Sounds/UI/dice_collect to HUD") as AudioClip;
                    break;
				case "o1069":
				    dest = Destination.GemsCenter;
					_rewardCode = reward.id;
					_rewardCount = reward.rewardCount;
					// The gem path starts its animation even after skip; it has no skip check.
					ShowStartAnimation();
					AddRewardToSession(reward.categoryCode,reward.id,1,reward.rewardCount);
                    ac_RewardReveal = Resources.Load("Sounds/UI/ui_battle rewards_coins_gems") as AudioClip;
                    ac_RewardClaim = Resources.Load("Sounds/UI/dice_collect to HUD") as AudioClip;
                    break;
				// The XP path mirrors the coin path, with isXpOfferPurchased and xpCount as the
				// multiplier.
				case "o1068":
                        ac_RewardReveal = Resources.Load("Sounds/UI/battle rewards_reveal_xp") as AudioClip;
                        ac_RewardClaim = Resources.Load("Sounds/UI/battle rewards_collect xp") as AudioClip;
                        dest = Destination.XpCenter;
					_rewardCode = reward.id;
					if(SessionDb.DB.isXpOfferPurchased == false)
					{
						_rewardCount = reward.rewardCount;
					}
					else{
						_rewardCount = reward.rewardCount * (int)SessionDb.DB.xpCount;
					}
					if(!isSkipButtonClick)
					ShowStartAnimation();
					AddRewardToSession(reward.categoryCode,reward.id,1,_rewardCount);
                        break;
				}
                    break;
                // Categories oc50 and oc52 share one path to the inventory destination, with the
                // count as given.
                case "oc50":
                case "oc52":
                    ac_RewardReveal = Resources.Load("Sounds/UI/ui_battle rewards_tricks-artifact") as AudioClip;
                    ac_RewardClaim = Resources.Load("Sounds/UI/dice_collect to inventory") as AudioClip;
                    dest = Destination.Inventory;
                    _rewardCode = reward.id;
                    _rewardCount = reward.rewardCount;
                    if (!isSkipButtonClick)
                        ShowStartAnimation();
					AddRewardToSession(reward.categoryCode,reward.id,1,reward.rewardCount);
                    break;
                // oc78 rewards become treasure dice in AddRewardToSession, one die per call
                // whatever the count; the animation starts even after skip.
                case "oc78":
                    dest = Destination.Rewards;
                    _rewardCode = reward.id;
                    _rewardCount = reward.rewardCount;
                    ShowStartAnimation ();
                    AddRewardToSession(reward.categoryCode,reward.id,1,reward.rewardCount);
                    break;
                // oc86 only sets up the animation; nothing is added to the session in this branch.
                case "oc86":
                    dest = Destination.Characters;
                    _rewardCode = reward.id;
                    _rewardCount = reward.rewardCount;
                    if (!isSkipButtonClick)
                        ShowStartAnimation();
                    break;
                // A card reward for a named character. An owned character just gets the cards.
                // Otherwise the cards count toward unlocking it, and either the unlock or the rank
                // animation follows.
                case "oc24":
                    ac_RewardReveal = Resources.Load("Sounds/UI/ui_battle rewards_hero unlock") as AudioClip;
                    ac_RewardClaim = Resources.Load("Sounds/UI/dice_collect to inventory") as AudioClip;
                    // The card animations show this reward's count.
                    _rewardCode = reward.id;
                    _rewardCount = reward.rewardCount;

                    // If the character is already in the session, only cards are added and no card
                    // animation starts, so TapAction takes its plain moving branch.
                    CharacterInfo info = SessionDb.DB.GetCharacterById(reward.id);
                    if (info != null)
                    {
                        Utility.AddCardToCharacter(info, reward.rewardCount, "Battle");
                    }
                    else
                    {
                        // For a character not owned yet, the game-data record is used, and any
                        // locked record already in the session supplies the cards collected so
                        // far.
                        info = GameDb.DB.GetCharacterById(reward.id);
                        if(info != null)
                        {
                            List<CharacterInfo> ULCharacters = SessionDb.DB.GetAllLockedCharacters().ToList();
                            if (ULCharacters != null && ULCharacters.Count > 0)
                            {
                                CharacterInfo overLapChar = ULCharacters.Find(obj => obj.id == info.id);
                                if (overLapChar != null)
                                {
                                    info.collectedCardCount = overLapChar.collectedCardCount;
                                    ULCharacters.Remove(overLapChar);
                                }
                            }
                            bool isAdded = false;
                            // The tier string must contain a '-', since the part after the first
                            // dash is the tier id; without one, indexing [1] throws.
                            string tierCode = info.tier.Split('-')[1];
                            TierInfo charTier = GameDb.DB.GetTierById(tierCode);
                            if (charTier != null)
                            {
                                // The first tier requirement's card count is the unlock threshold.
                                // A null or empty requirement list gives -1, and then no cards are
                                // added and the character is stored as locked.
                                int tierCardReq = charTier.tiersRequirements == null ? -1 : 
                                                  charTier.tiersRequirements.Count <= 0 ? -1 : charTier.tiersRequirements[0].cardCount;
                                if (tierCardReq > 0)
                                {
                                    Utility.AddCardToCharacter(info, reward.rewardCount, "Battle");
                                    // With a threshold of 10 and a collected count of 12 after the
                                    // add, the character unlocks, is reloaded from the session and
                                    // keeps the 2 extra cards.
                                    if (info.collectedCardCount >= tierCardReq)
                                    {
                                        Utility.UnlockCharacter(info);
                                        info = SessionDb.DB.GetCharacterById(reward.id);
                                        info.collectedCardCount = info.collectedCardCount - tierCardReq;
                                        isAdded = true;
                                        ShowCharacterUnlockAnimation(info);
                                    }
                                    else
                                    {
                                        // Below the threshold the character stays locked and the
                                        // rank animation shows progress toward unlocking.
                                        reward.id = info.id;
                                        ShowCharacterRankAnimation(info);
                                        isAdded = false;
                                    }
                                }
                            }
                            // A character that did not unlock is saved to the session's locked
                            // list with its updated card count, so the next reward continues from
                            // it.
                            if(!isAdded)
                            {
                                ULCharacters.Add(info);
                                SessionDb.DB.AddLockedCharacter(info);
                            }
                        }
                    }
                    break;
                // A random card reward from a tier. GetCharacterReward picks the character and
                // count, and the result then goes through the same unlock-or-rank logic as oc24.
                case "oc71":
                    ac_RewardReveal = Resources.Load("Sounds/UI/ui_battle rewards_hero unlock") as AudioClip;
                    ac_RewardClaim = Resources.Load("Sounds/UI/dice_collect to inventory") as AudioClip;
                    // GetCharacterReward returns a new reward whose id is the rolled character.
                    // The character lookup just below uses that rolled id.
                    CombatReward rewardReference = GetCharacterReward(reward);
                    if (rewardReference != null)
                    {
                        _rewardCode = rewardReference.id;
                        _rewardCount = rewardReference.rewardCount;
                        // The character is searched in order: owned in the session, then locked in
                        // the session, then the game data's locked list. The first match supplies
                        // the card count the unlock check starts from.
                        CharacterInfo charInfo = SessionDb.DB.GetCharacterById(rewardReference.id);
                        if (charInfo == null)
                        {
                            charInfo = SessionDb.DB.GetLockedCharacterById(rewardReference.id);
                            if (charInfo == null)
                            {
                                charInfo = GameDb.DB.GetAllLockedCharacters().Find(obj=>obj != null && obj.id == rewardReference.id);
                            }
                            if (charInfo != null)
                            {
                                string tierCode = charInfo.tier.Split('-')[1];
                                TierInfo charTier = GameDb.DB.GetTierById(tierCode);
                                if (charTier != null)
                                {
                                    List<CharacterInfo> ULCharacters = SessionDb.DB.GetAllLockedCharacters().ToList();
                                    if (ULCharacters != null && ULCharacters.Count > 0)
                                    {
                                        CharacterInfo overLapChar = ULCharacters.Find(obj => obj.id == charInfo.id);
                                        if (overLapChar != null)
                                        {
                                            charInfo.collectedCardCount = overLapChar.collectedCardCount;
                                            ULCharacters.Remove(overLapChar);
                                        }
                                    }
                                    bool isAdded = false;
                                    int tierCardReq = charTier.tiersRequirements == null ? -1 :
                                                      charTier.tiersRequirements.Count <= 0 ? -1 : charTier.tiersRequirements[0].cardCount;
                                    if (tierCardReq > 0)
                                    {
                                        Utility.AddCardToCharacter(charInfo, rewardReference.rewardCount, "Battle");
                                        if (charInfo.collectedCardCount >= tierCardReq)
                                        {
                                            Utility.UnlockCharacter(charInfo);
                                            charInfo = SessionDb.DB.GetCharacterById(rewardReference.id);
                                            charInfo.collectedCardCount = charInfo.collectedCardCount - tierCardReq;
                                            isAdded = true;
                                            ShowCharacterUnlockAnimation(charInfo);
                                        }
                                        else
                                        {
                                            rewardReference.id = charInfo.id;
                                            ShowCharacterRankAnimation(charInfo);
                                        }
                                    }
                                    if (!isAdded)
                                    {
                                        ULCharacters.Add(charInfo);
                                        SessionDb.DB.AddLockedCharacter(charInfo);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An owned character only gets the cards, then the rank animation.
                            rewardReference.id = charInfo.id;
                            Utility.AddCardToCharacter(charInfo, rewardReference.rewardCount, "Battle");
                            ShowCharacterRankAnimation(charInfo);
                        }
                    }
                    // The category is switched to oc24 after the branch, so the animations and
                    // later steps treat the rolled reward as a plain card reward.
                    _rewardCategory = "oc24";
                    break;
				// Token rewards go to the inventory with the XP sounds; the id was filled in by
				// SetData when it was empty.
				case "oc88":
                        ac_RewardReveal = Resources.Load("Sounds/UI/battle rewards_reveal_xp") as AudioClip;
                        ac_RewardClaim = Resources.Load("Sounds/UI/battle rewards_collect xp") as AudioClip;
                        dest = Destination.Inventory;
					_rewardCode = reward.id;
					_rewardCount = reward.rewardCount;
					if(!isSkipButtonClick)
					ShowStartAnimation();
					AddRewardToSession(reward.categoryCode,reward.id,1,reward.rewardCount);
					break;
            }
            // The reveal sound plays once per reward. If a branch set no clip, the previous
            // reward's clip plays again.
            if (ac_RewardReveal != null)
            {
                ATSoundManager.Instance.PlaySound(audioSource, ac_RewardReveal);
            }
        }
    }

    /// <summary>
    /// Maps a character type to one of the five codes that AddRewardToSession credits as tokens;
    /// any type not listed gets the same code as Fire.
    /// </summary>
    string getCharacterTypeCode(WizardController.CharacterType characterType)
    {
        switch (characterType)
        {
            case WizardController.CharacterType.Dark:
                return "o1445";
            case WizardController.CharacterType.Fire:
                return "o1444";
            case WizardController.CharacterType.Magic:
                return "o1442";
            case WizardController.CharacterType.Might:
                return "o1441";
            case WizardController.CharacterType.Science:
                return "o1443";
            default:
                return "o1444";
        }
    }

    /// <summary>
    /// Second stage of an unlock: it clears showCardZoom so the next tap ends the unlock. It then
    /// hooks TapAction to the unlock animation's end event and waits 3 seconds before enabling the
    /// tap button.
    /// </summary>
    void ShowCharacterUnlockCardZoom()
    {
        showCardZoom = false;
        cardUnlockAnimationObject.GetComponent<CharacterUnlockAnimation>().ShowUnlockAnimation();
        // The subscription is removed only in OnDestroy, so after the zoom the end event calls
        // TapAction until this object is destroyed.
        SessionDb.DB.EndCharacterUnlockAnim += TapAction;
        Invoke("enableButtonAction", 3f);
    }

    /// <summary>
    /// Called through Invoke by name string, so renaming this method silently stops the button from
    /// being re-enabled.
    /// </summary>
    void enableButtonAction()
    {
        tapButton.interactable = true;
    }

    /// <summary>
    /// Shows the card progress animation for a locked or owned character. It adds a quest count
    /// when the unlockrankupcard activity is active, enables taps after 0.5 seconds and plays the
    /// reveal sound.
    /// </summary>
    void ShowCharacterRankAnimation(CharacterInfo info)
    {
        isCardRankAnimation = true;
        if (QuestController.Instance.CheckQuestActivity(QuestActivity.unlockrankupcard, "oc24", string.Empty))
        {
            QuestController.Instance.AddCountForType(QuestActivity.unlockrankupcard, 1, "oc24", string.Empty);
        }
        cardRankAnimationObject = Instantiate(cardRankAnimationItem);
        // When the canvas has children, a child named Level must exist, or Find returns null and
        // the next line throws. Moving Level to last sibling draws it above the other UI.
        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject canvas = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            cardRankAnimationObject.transform.SetParent(canvas.transform, false);
            canvas.transform.SetAsLastSibling();
        }
        else
        {
            cardRankAnimationObject.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }
        // The animation shows _rewardCount, which is why the oc24 and oc71 branches set it before
        // calling here.
        cardRankAnimationObject.GetComponent<CharacterCardAnimation>().SetData(info, _rewardCount);
        Invoke("enableButtonAction", 0.5f);
        ATSoundManager.Instance.PlaySound(audioSource, ac_RewardReveal);
    }

    /// <summary>
    /// Runs on the tap after a rank animation. It ends the card animation, shows the characters HUD
    /// strip, and calls EndAnimationOver after 2 seconds to go on to the next reward.
    /// </summary>
    void ShowCharacterRankEndAnimation()
    {
        isCardRankAnimation = false;
        cardRankAnimationObject.GetComponent<CharacterCardAnimation>().EndAnimation();
        GameObject rewardObj = (Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardsBottom")) as GameObject);

        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject canvas = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            rewardObj.transform.SetParent(canvas.transform, false);
            canvas.transform.SetAsLastSibling();
        }
        else
        {
            rewardObj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        rewardObj.transform.localScale = Vector3.one;
        rewardObj.transform.localPosition = Vector3.zero;
        // The strip is placed 150 units above its anchor; OnDestroy removes objects tagged
        // RewardsBottom when this screen closes.
        rewardObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150);
        rewardObj.GetComponent<RewardsBottom>().SetRewardBottomHUDImages(Destination.Characters);
        Invoke("EndAnimationOver", 2f);
    }

    /// <summary>
    /// Claim step for the head reward, run by a tap, by the 1.5-second Invoke from
    /// ShowStartAnimation, or by the unlock end event. It picks the end animation by the card flags
    /// and removes the head from instantRewardsList.
    /// </summary>
    public void TapAction()
	{
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        // Cancels a pending auto-tap, so a manual tap and the scheduled one do not claim two
        // rewards.
        CancelInvoke("TapAction");
        // After Skip, taps do nothing. CancleButtonClic credits the rewards not yet started and
        // leads to the chest.
        if (isSkipButtonClick)
        {
            return;
        }
        // Guards against a late auto-tap or unlock event after the queue has emptied.
        if (instantRewardsList.Count <= 0)
        {
            return;
        }
        TutorialController.Instance.RemoveUIHand();
		tapButton.interactable = false;
		// The top reward HUD, when present, is updated by a coroutine on this object, so it stops
		// if this object is destroyed.
		if(GameObject.FindWithTag("RewardTop")!=null)
		{
			StartCoroutine(GameObject.FindWithTag("RewardTop").GetComponent<RewardTop>().UpdateValue());
		}
        if (instantRewardsList.Count > 0)
        {
            // For an unlock, the first tap only zooms the card and keeps the head; the second tap
            // ends the unlock and removes it. Rank and plain rewards are removed on their single
            // tap.
            if (isCardUnlockAnimation)
            {

                if (isCardUnlockAnimation && showCardZoom)
                {
                    ShowCharacterUnlockCardZoom();
                }
                else if (isCardUnlockAnimation)
                {
                    ShowCharacterUnlockEndAnimation();
                    instantRewardsList.RemoveAt(0);
                }
            }
            else if (isCardRankAnimation)
            {
                ShowCharacterRankEndAnimation();
                instantRewardsList.RemoveAt(0);
            }
            else
            {
                if (_isFromLevelUp)
                    ShowLevelMovingAnimation();
                else
                    ShowMovingAnimation();

                instantRewardsList.RemoveAt(0);
            }
        }
        else
        {
            LaunchChest();
        }

        // The claim clip is the one SetRewards chose for the current reward.
        if (ac_RewardClaim != null)
        {
            ATSoundManager.Instance.PlaySound(audioSource, ac_RewardClaim);
        }
    }

	/// <summary>
	/// Shows the tutorial hand, spawns the start animation for the current reward under this
	/// object, and schedules TapAction after 1.5 seconds so the screen moves on without a tap.
	/// </summary>
	void ShowStartAnimation()
	{
		ShowHand ();
		battleRewardAnimation = Instantiate(battleAnimationItem) as GameObject;
		battleRewardAnimation.transform.SetParent(transform);
		battleRewardAnimation.transform.localScale = Vector3.one;
		battleRewardAnimation.transform.localPosition = Vector3.zero;
		battleRewardAnimation.GetComponent<BattleRewardAnimation>().SetStartAnimation(_rewardCode, _rewardCategory, _rewardCount, this, dest, _isFromLevelUp);
		// The auto-tap is not scheduled when a branch skips this method, which is how skip stops
		// the reward loop.
		Invoke("TapAction", 1.5f);
	}

	/// <summary>
	/// Claim animation. Currency rewards use one split animation, while other rewards send up to
	/// five icons with staggered delays. It schedules MovingAnimationOver when the last icon starts
	/// and EndAnimationOver one second later.
	/// </summary>
	void ShowMovingAnimation()
	{
		float duration = 0.1f;
		float finalDelay = 0f;

		if(_rewardCount > 5)
		{
			duration = 0.12f;
		}
		// Coins, gems and XP use the split animation and leave finalDelay at 0.
		// MovingAnimationOver then runs on the next frame and EndAnimationOver after 1 second, and
		// the split object is destroyed after 1.1 seconds.
		if(dest == Destination.XpCenter || dest == Destination.GemsCenter || dest == Destination.CoinsCenter)
		{
            GameObject battleAnimationItem1 = Resources.Load("Prefabs/UI/BattleOver/XPClaim") as GameObject;
			GameObject obj = Instantiate(battleAnimationItem1) as GameObject;
			obj.transform.SetParent(transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.GetComponent<BattleRewardSplitAnimation>().SetAnimation(dest, _rewardCategory, _rewardCode, _rewardCount);


			// The Animator trigger depends on the aspect ratio; the prefab's Animator must define
			// Iphone, Android and Gem.
			if(Utility.AspectRatio == EAspectRatio.IPhone5)
			{
				obj.GetComponent<Animator>().SetTrigger("Iphone");
			}
			else if(Utility.AspectRatio == EAspectRatio.Android)
			{
				obj.GetComponent<Animator>().SetTrigger("Android");
			}
			else
			{
				obj.GetComponent<Animator>().SetTrigger("Gem");
			}
			GameManager.Instance.GetDelayed(1.1f,()=>
			{
				Destroy(obj);
			});
		}
		else
		{
			// The count is capped at 5 in the shared field, so any later reader of _rewardCount
			// for this reward sees 5.
			if(_rewardCount > 5)
			{
				_rewardCount = 5;
			}
			for(int i = 0; i<_rewardCount; i++)
			{
				GameObject obj = Instantiate(battleAnimationItem) as GameObject;
				obj.transform.SetParent(transform);
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
				
				obj.GetComponent<BattleRewardAnimation>().SetData(_rewardCode, _rewardCategory, this, dest, finalDelay);
				if(battleRewardAnimation != null)
				{
					// Each icon tells the start animation to count down at the same delay the icon
					// is sent.
					battleRewardAnimation.GetComponent<BattleRewardAnimation>().DecreaseRewardCounter(finalDelay, _rewardCount);
				}
				finalDelay = finalDelay + duration;
			}
			// For 8 items: duration 0.12, capped to 5 icons at 0, 0.12, 0.24, 0.36 and 0.48
			// seconds, finalDelay 0.6, and the end step at 1.6. For 3 items finalDelay would be
			// 0.3, so it is raised to 0.5.
			if(finalDelay <= 0.5f)
				finalDelay = 0.5f;
		}
		Invoke("MovingAnimationOver", finalDelay);
		Invoke("EndAnimationOver", finalDelay+1f);
	}

	/// <summary>
	/// In the level-up flow the claim step only ends the start animation and moves on after 0.5
	/// seconds.
	/// </summary>
	void ShowLevelMovingAnimation()
	{
        if (battleRewardAnimation != null)
            battleRewardAnimation.GetComponent<BattleRewardAnimation>().EndAnimation(_isFromLevelUp);

        Invoke("EndAnimationOver", 0.5f);
	}

	public void StartAnimationOver()
	{
		
    }

	/// <summary>
	/// Ends the start animation when the last icon of ShowMovingAnimation has been sent.
	/// </summary>
	public void MovingAnimationOver()
	{
		if(battleRewardAnimation != null)
        battleRewardAnimation.GetComponent<BattleRewardAnimation>().EndAnimation(_isFromLevelUp);
	}

	/// <summary>
	/// Finishes the current reward. It destroys whichever animation objects exist and hides the top
	/// HUDs, then shows the next instant reward or launches the chest step.
	/// </summary>
	public void EndAnimationOver()
	{
        if (battleRewardAnimation != null)
        {
            battleRewardAnimation.GetComponent<BattleRewardAnimation>().ResetValue();
            Destroy(battleRewardAnimation);
            battleRewardAnimation = null;
        }

        if (cardUnlockAnimationObject != null)
        {
            Destroy(cardUnlockAnimationObject);
            cardUnlockAnimationObject = null;
        }

        if (cardRankAnimationObject != null)
        {
            Destroy(cardRankAnimationObject);
            cardRankAnimationObject = null;
        }

        if (GameObject.FindWithTag("RewardTopXp") != null)
        {
            GameObject.FindWithTag("RewardTopXp").GetComponent<RewardTopXp>().HideRewardTopXpHUD();
        }
        if (GameObject.FindWithTag("RewardTop") != null)
        {
            GameObject.FindWithTag("RewardTop").GetComponent<RewardTop>().HideRewardTopHUD();
        }

        // This is the loop back into SetRewards; the head was already removed in TapAction, so the
        // next reward is shown.
        if (instantRewardsList.Count > 0)
        {
            SetRewards();
            Invoke("StartAnimationOver", 0.5f);
        }
        else
        {
            LaunchChest();
        }
        if(SessionDb.DB != null)
        {
		    // When the live reward was claimed and nothing is left in the queue, the main HUD is
		    // shown again.
		    if (SessionDb.DB.isLiveRewardClaimed && instantRewardsList.Count <= 0 && UIManager.Instance != null && UIManager.Instance.HudControllerInstance != null)
		    {
			    UIManager.Instance.HudControllerInstance.transform.gameObject.SetActive (true);
		    }
        }

        //Added for Auto Win Check.

        if (GameManager.Instance.isAutoWin)
        {
            // An auto-won battle needs TopHUD shown again; the flag is cleared so this runs once.
            UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform.gameObject.SetActive(true);
            GameManager.Instance.isAutoWin = false;
        }
    }

    /// <summary>
    /// Ends the reward screen. It picks an eligible hero, opens the dice panel for the chest
    /// rewards or continues the flow when there are none, sends the analytics event and destroys
    /// this object.
    /// </summary>
    void LaunchChest()
	{
        if(TutorialController.Instance.IsDynamicTutorialRunning)
        {
            TutorialController.Instance.SetTutorialStepCompleted();
        }

        List<string> availableHeroForDiceReward = new List<string> ();

		if(SessionDb.DB.SelectedHeroesCodes!=null)
		{
			// Every selected hero code must exist in the game data, since characterInfo is used
			// without a null check.
			for(int heroCount=0;heroCount<(SessionDb.DB.SelectedHeroesCodes.Length);heroCount++)
			{
				string hero=SessionDb.DB.SelectedHeroesCodes[heroCount];

                CharacterInfo characterInfo = GameDb.DB.GetCharacterById(hero);
                // Custom characters are never candidates for the chest.
                if (characterInfo.IsCustomCharacter)
                    continue;

                CharacterInfo charInfo = SessionDb.DB.GetCharacterById(hero);
				// Only heroes in the session with no chest in progress can receive one.
				if(charInfo != null && charInfo.tresureChest.Count == 0)
				{
					availableHeroForDiceReward.Add (hero);
				}
			}
		}

		string charId = string.Empty;
		if(availableHeroForDiceReward.Count > 0)
		{
			int index = UnityEngine.Random.Range(0,availableHeroForDiceReward.Count);
			charId = availableHeroForDiceReward[index];

		}
		string liveEventId = RewardsHandler.Instance.liveEventId;
		// With an eligible hero and no live event, the chests go to that hero and the battle is
		// marked as having given its chest, under the hard or normal flag by difficulty. A live
		// event with an eligible hero matches none of the three branches.
		if(charId != string.Empty && chestRewardsList.Count > 0 && liveEventId == string.Empty)
		{
			GameObject battleRewardPanelObj = Instantiate(Resources.Load("Prefabs/UI/BattleOver/BattleRewardPanel")) as GameObject;
			
			if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject canvas = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
				battleRewardPanelObj.transform.SetParent(canvas.transform, false);
				canvas.transform.SetAsLastSibling();
			}
			else
			{
				battleRewardPanelObj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			}
			battleRewardPanelObj.transform.localScale = Vector3.one;
			battleRewardPanelObj.transform.localPosition = Vector3.zero;
		
			GameObject diceController = battleRewardPanelObj.transform.Find("BattleRewardDice").gameObject;
			diceController.GetComponent<BattleRewardDice>().SetDataForChestToCharacter(chestRewardsList, charId, _isFromLevelUp);

            //Saving the chest diceReward given state
            if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
            {
                SessionDb.DB.SetHardChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, true);
            }
            else
            {
                SessionDb.DB.SetChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, true);
            }
            chestRewardsList.Clear();
		}
		else if(charId == string.Empty && chestRewardsList.Count > 0 && liveEventId == string.Empty)
		{
			// With no eligible hero, the panel lets the player choose among the selected heroes,
			// and the PvP attack status is set to 2.
			GameObject battleRewardPanelObj = Instantiate(Resources.Load("Prefabs/UI/BattleOver/BattleRewardPanel")) as GameObject;
			
			if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject canvas = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
				battleRewardPanelObj.transform.SetParent(canvas.transform, false);
				canvas.transform.SetAsLastSibling();
			}
			else
			{
				battleRewardPanelObj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			}
			battleRewardPanelObj.transform.localScale = Vector3.one;
			battleRewardPanelObj.transform.localPosition = Vector3.zero;
		
			GameObject diceController = battleRewardPanelObj.transform.Find("BattleRewardDice").gameObject;
			diceController.GetComponent<BattleRewardDice>().SetDataForNoChest(SessionDb.DB.SelectedHeroesCodes);
            chestRewardsList.Clear();
            SessionDb.DB.UpdatePvPAttackStatusInfo(RewardsHandler.Instance.pvpAttackId, 2);
		}
		else if(charId == string.Empty && chestRewardsList.Count > 0 && liveEventId != string.Empty)
		{
			// During a live event the panel offers the event's hero team; GetLiveEventById must
			// find the event, since liveEvent is used without a check.
			LiveEventsInfo liveEvent = SessionDb.DB.GetLiveEventById(liveEventId);

			GameObject battleRewardPanelObj = Instantiate(Resources.Load("Prefabs/UI/BattleOver/BattleRewardPanel")) as GameObject;
			
			if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject canvas = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
				battleRewardPanelObj.transform.SetParent(canvas.transform, false);
				canvas.transform.SetAsLastSibling();
			}
			else
			{
				battleRewardPanelObj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			}
			battleRewardPanelObj.transform.localScale = Vector3.one;
			battleRewardPanelObj.transform.localPosition = Vector3.zero;
		
			GameObject diceController = battleRewardPanelObj.transform.Find("BattleRewardDice").gameObject;
			diceController.GetComponent<BattleRewardDice>().SetDataForNoChest(liveEvent.heroTeam.ToArray());
			chestRewardsList.Clear();
			SessionDb.DB.UpdatePvPAttackStatusInfo(RewardsHandler.Instance.pvpAttackId, 2);
		}
        else if (_isFromLevelUp)
        {
            // With no chest panel, a level-up goes straight to ContinueTheFlow and a battle first
            // plays its dialogues.
            ContinueTheFlow();
        }
        else
        {
            ShowDialogues();
        }

        // The event is sent on every call, with NotGiven when no hero was picked.
        Dictionary<string, object> customParams = new Dictionary<string, object>();
        if(!string.IsNullOrEmpty(charId))
        {
            customParams.Add("diceAssignedHero", charId);
        }
        else
        {
            customParams.Add("diceAssignedHero", "NotGiven");
        }
        customParams.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
        customParams.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
        customParams.Add("bucketName", SessionDb.DB.userInfo.bucketName);
        customParams.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        AnalyticsManager.FireAnalyticsEvent("Battle_Rewards", customParams);

        // Unity destroys the object at the end of the frame, so a caller such as EndAnimationOver
        // still runs its remaining lines.
        Destroy(this.gameObject);
	}

	/// <summary>
	/// Plays the dialogues set for after the victory screen, with ContinueTheFlow hooked to the
	/// last dialogue's removal; without dialogues it continues at once.
	/// </summary>
	void ShowDialogues()
	{
		List<DialogueData> dialogDatas = Utility.IsDialogueAvailable(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, DialogueData.DialogueTime.AfterVctoryUI);
		if(dialogDatas != null && dialogDatas.Count > 0)
		{
			UIManager.Instance.DialogueControllerInstance.AddDialougedata(dialogDatas);
			UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += ContinueTheFlow;
			UIManager.Instance.DialogueControllerInstance.ShowDialogue();
		}
		else 
		{
			ContinueTheFlow();
		}
	}
	/// <summary>
	/// After the rewards: a pending level-up screen comes first. Otherwise, outside the main menu,
	/// it goes home, saves, updates the rate and ad counters, and shows the ad screen or the map,
	/// then stores the screen path to return to.
	/// </summary>
	void ContinueTheFlow()
	{
		// The handler is removed first so it runs once per ShowDialogues subscription and is not
		// left on the dialogue controller.
		UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= ContinueTheFlow;
        if (SessionDb.DB.isCCleveledUp)
        {
            Transform canvasTransform = null;
            if (UIManager.Instance.HudControllerInstance == null)
            {
                canvasTransform = MainCanvas.MainCanvasInstance.transform;
            }
            else
            {
                canvasTransform = UIManager.Instance.HudControllerInstance.transform.parent;
            }
            GameObject levelUpPrefab = Instantiate(Resources.Load("Prefabs/UI/StoryModes/CCLevelUp")) as GameObject;
            levelUpPrefab.transform.SetParent(canvasTransform, false);
            // The level-up screen calls this method again through next, so isCCleveledUp is
            // checked again each time it closes.
            levelUpPrefab.GetComponent<CCLevelUp>().next = ContinueTheFlow;
        }
        else
        {
            if (GameManager.Instance.sceneController.CurrentScene != Scenes.MainMenu)
            {
                UIManager.Instance.NavigationControllerInstance.GoToHomeScreen();
                // The save state tells a finished episode apart from a finished battle.
                if(Utility.IsEpisodeCompleted(RewardsHandler.Instance.episodeCode))
                {
                    GameManager.Instance.SaveGame(GameSavingStates.EpisodeFinish);
                }
                else
                {
                    GameManager.Instance.SaveGame(GameSavingStates.BattleFinish);
                }

                // rateScreen[0] and [1] must be numeric strings, or int.Parse throws.
                int rateCnt = GameDb.DB.masterValues.rateScreenRepeat;
                int startEp = int.Parse(GameDb.DB.masterValues.rateScreen[0]);
                int startLvl = int.Parse(GameDb.DB.masterValues.rateScreen[1]);

                SessionDb iSession = SessionDb.DB;
                int currentEpisodeIndex = iSession.GetCurrentEpisodeIndex();
                // levels is the finished level count of the entry before the current episode
                // index, plus one.
                int levels = iSession.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
                // Counting starts once either the episode or the level passes the threshold. With
                // rateCnt 3, the third counted battle enables the rate prompt and resets the
                // counter.
                if (currentEpisodeIndex > startEp || levels >= startLvl)
                {
                    if (!iSession.isRateEnabled)
                    {
                        iSession.battleCountForRate += 1;
                        if (iSession.battleCountForRate >= rateCnt)
                        {
                            iSession.isRateEnabled = true;
                            iSession.battleCountForRate = 0;
                        }
                    }
                }

                // Ad counting is on only when adsStartEpisode and adsStartLevel are both above
                // zero.
                int resetCnt = GameDb.DB.masterValues.adsResartAfterIap;
                int startEpisode = GameDb.DB.masterValues.adsStartEpisode;
                int startLevel = GameDb.DB.masterValues.adsStartLevel;

                // For example, with start episode 2 and level 3, an episode index of 1 never
                // counts. Index 2 counts from level 3, and index 3 counts at any level.
                bool isAdEntry = startEpisode > 0 && startLevel > 0;

                if (isAdEntry)
                {
                    if (currentEpisodeIndex >= startEpisode)
                    {
                        if (currentEpisodeIndex > startEpisode || levels >= startLevel)
                        {
                            if (!iSession.isAdsEnabled)
                            {
                                iSession.battleCountForAds += 1;
                                if (iSession.battleCountForAds >= resetCnt)
                                {
                                    iSession.isAdsEnabled = true;
                                    iSession.battleCountForAds = 0;
                                }
                            }
                        }
                    }
                    // The ad is shown only when ads are enabled, the level condition holds, and
                    // this is a normal combat that is not a replay.
                    isAdEntry = ((currentEpisodeIndex > startEpisode || levels >= startLevel)
                  && iSession.isAdsEnabled && !GameManager.Instance.isReplayMode && GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat);
                }
                // The ad prefab is parented to the object named Canvas found in the scene.
                if (isAdEntry)
                {
                    GameObject prefabLoaded = Resources.Load("Prefabs/UI/AdRewards/BattleVictoryAd") as GameObject;
                    GameObject adsScreen = Instantiate(prefabLoaded);
                    adsScreen.transform.SetParent(UnityEngine.GameObject.Find("Canvas").transform, false);
                }
                else
                {
                    UIManager.Instance.SwitchToMap();
                }

                // The screen path decides which panel opens later for each combat type; other
                // combat types leave it unchanged.
                if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
                {
                    UILocalStatus.SetScreenPath("LiveEvents/LiveEventsPanel");
                }
                else if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
                {
                    UILocalStatus.SetScreenPath("StoryModes/EpisodePanel");
                }
                else if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat)
                {
                    UILocalStatus.SetScreenPath("LiveEvents/NewLiveEvent/LiveEventsPanelNew");
                }

                // A running dynamic tutorial other than DiceReward is advanced one step.
                if (TutorialController.Instance.IsDynamicTutorialRunning && TutorialController.Instance.DynamicTutorialName != "DiceReward")
                {
                    TutorialController.Instance.SetTutorialStepCompleted();
                }
            }
        }
    }

	/// <summary>
	/// Lets UI elements call the UIManager switch through this object.
	/// </summary>
	public void SwitchToMap()
	{	
		UIManager.Instance.SwitchToMap();
    }

	/// <summary>
	/// Credits one reward to the session. oc78 adds a treasure die and returns early; other
	/// categories are credited by object code as coins, gems, XP on o615, tokens or collectibles.
	/// </summary>
	void AddRewardToSession(string categoryCode, string objectCode, int level, int count)
	{
        if(categoryCode == "oc78")
        {
            TreasureDiceInfo diceInfo = new TreasureDiceInfo();
            // The die's end time is the current server timestamp; a die from a level-up is named
            // after the level text and the o615 level.
            diceInfo.endTime = ServerTimer.Instance.TimeStamp;
            diceInfo.tresureCode = objectCode;
            if(_isFromLevelUp)
            {
                diceInfo.name = LocalizationManager.Instance.GetText("level") + " " + Utility.GetCharacterLevel("o615");
            }

            SessionDb.DB.AddTreasureDice(diceInfo);
            if(GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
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
            // Each call adds one die and counts it once for the combat type; count and level are
            // not used in this path.
            return;
        }
        // The same five codes that getCharacterTypeCode returns are credited as tokens and marked
        // unseen.
        switch (objectCode)
        {
            case "o1070":
                SessionDb.DB.currency.Add(CurrencyType.Coins, count);
                break;
            case "o1069":
                SessionDb.DB.currency.Add(CurrencyType.Gems, count);
                break;
            case "o1068":
                Utility.UpdateCharacterXp("o615", count);
                break;
            // The token is recorded as given in this battle only for normal combat outside a
            // level-up, as SetData does for oc88 rewards.
            case "o1445":
            case "o1444":
            case "o1442":
            case "o1441":
            case "o1443":
                SessionDb.DB.AddToken(objectCode, count);
                if (!_isFromLevelUp && GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
                {
                    SessionDb.DB.SetTokenGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, objectCode);
                }
                UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode);
                break;
            // Every other code goes to CollectibleManager with the given level and count, and is
            // marked unseen.
            default:
                CollectibleManager.Instance.UpdateReward(categoryCode, objectCode, level, count);
                UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode);
                break;
        }
    }

    /// <summary>
    /// Starts the unlock animation for a newly unlocked character. It shows the tutorial hand, arms
    /// the two-tap unlock, and lets the animation's own button trigger the zoom; taps are enabled
    /// after 0.5 seconds.
    /// </summary>
    void ShowCharacterUnlockAnimation(CharacterInfo info)
    {
        ShowHand();
        isCardUnlockAnimation = true;
        showCardZoom = true;
        cardUnlockAnimationObject = Instantiate(cardUnlockAnimationItem);
        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject canvas = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            cardUnlockAnimationObject.transform.SetParent(canvas.transform, false);
            canvas.transform.SetAsLastSibling();
        }
        else
        {
            cardUnlockAnimationObject.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }
        cardUnlockAnimationObject.GetComponent<CharacterUnlockAnimation>().SetData(info, null, this);
        // The animation's first child Button, if any, also triggers the zoom, so tapping the card
        // or the tap button both lead to ShowCharacterUnlockCardZoom.
        if(cardUnlockAnimationObject.GetComponentInChildren<Button>() != null)
        {
            cardUnlockAnimationObject.GetComponentInChildren<Button>().onClick.AddListener(() => 
            {
                ShowCharacterUnlockCardZoom();
            });
        }
        Invoke("enableButtonAction", 0.5f);
    }

    /// <summary>
    /// Final tap of an unlock: it ends the animation, shows the characters HUD strip and calls
    /// EndAnimationOver after 2 seconds, as the rank end step does.
    /// </summary>
    void ShowCharacterUnlockEndAnimation()
    {
        isCardUnlockAnimation = false;
        cardUnlockAnimationObject.GetComponent<CharacterUnlockAnimation>().EndAnimation();
        GameObject rewardObj = (Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardsBottom")) as GameObject);

        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject canvas = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            rewardObj.transform.SetParent(canvas.transform, false);
            canvas.transform.SetAsLastSibling();
        }
        else
        {
            rewardObj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        rewardObj.transform.localScale = Vector3.one;
        rewardObj.transform.localPosition = Vector3.zero;
        rewardObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150);
        rewardObj.GetComponent<RewardsBottom>().SetRewardBottomHUDImages(Destination.Characters);
        Invoke("EndAnimationOver", 2f);
    }

    /// <summary>
    /// Rolls the character for an oc71 reward. It compares the tier's characters in game data with
    /// those in the session, then picks by UnlockStyle. It returns a new oc24 reward with the
    /// rolled count; an unknown style leaves the id unset.
    /// </summary>
    CombatReward GetCharacterReward(CombatReward reward)
    {
        CombatReward modifiedReward = new CombatReward();
        // The count is rolled once between minAmount and maxAmount, whichever character is picked.
        int rewardCnt = (int)UnityEngine.Random.Range(reward.minAmount, reward.maxAmount);
        int rewardStyle = reward.UnlockStyle;
        List<CharacterInfo> tierCharacters = GameDb.DB.GetCharactersByTier("oc71-" + reward.id);
        List<CharacterInfo> ULTierCharacters = SessionDb.DB.GetCharactersByTier("oc71-" + reward.id);
        List<CharacterInfo> tierULCharacters = new List<CharacterInfo>();
        List<CharacterInfo> ULCharacters = SessionDb.DB.GetAllCharacters().ToList();
        List<CharacterInfo> charAllULCharacters = GameDb.DB.GetAllLockedCharacters();

        // tierULCharacters collects the tier's characters that have no session entry.
        foreach(CharacterInfo info in tierCharacters)
        {
            CharacterInfo charInfo = ULTierCharacters.Find(obj => obj.id == info.id);
            if(charInfo == null)
            {
                tierULCharacters.Add(info);
            }
        }
        switch(rewardStyle)
        {
            // Style 0 prefers a character not yet in the session, picked at random, and falls back
            // to a random session character. The loop runs again here, so each one not in the
            // session appears twice in the list, which keeps the odds equal.
            case 0:
                foreach (CharacterInfo info in tierCharacters)
                {
                    CharacterInfo charInfo = ULTierCharacters.Find(obj => obj.id == info.id);
                    if (charInfo == null)
                    {
                        tierULCharacters.Add(info);
                    }
                }
                if (tierULCharacters != null && tierULCharacters.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, tierULCharacters.Count);
                    modifiedReward.id = tierULCharacters[index].id;
                }
                else if(ULTierCharacters != null && ULTierCharacters.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, ULTierCharacters.Count);
                    modifiedReward.id = ULTierCharacters[index].id;
                }
                break;
            // Style 1 prefers session characters, picking the one with the fewest cards in the
            // first band that has any, and a random one if none do. Without session characters it
            // does the same over those not yet held.
            case 1:
                if (ULTierCharacters != null && ULTierCharacters.Count > 0)
                {
                    // The bands are under 50 cards with level from 1 and rank up to 7, then under
                    // 100 with 8 to 15, then under 250 with 15 to 30.
                    CharacterInfo charInfo = GetCharacterInfo(ULTierCharacters, 50, 1, 7);
                    if (charInfo == null)
                        charInfo = GetCharacterInfo(ULTierCharacters, 100, 8, 15);
                    if (charInfo == null)
                        charInfo = GetCharacterInfo(ULTierCharacters, 250, 15, 30);
                    if (charInfo == null)
                    {
                        int index = UnityEngine.Random.Range(0, ULTierCharacters.Count);
                        modifiedReward.id = ULTierCharacters[index].id;
                    }
                    else
                    {
                        modifiedReward.id = charInfo.id;
                    }
                }
                else if(tierULCharacters != null && tierULCharacters.Count > 0)
                {
                    CharacterInfo charInfo = GetCharacterInfo(tierULCharacters, 50, 1, 7);
                    if (charInfo == null)
                        charInfo = GetCharacterInfo(tierULCharacters, 100, 8, 15);
                    if (charInfo == null)
                        charInfo = GetCharacterInfo(tierULCharacters, 250, 15, 30);
                    if (charInfo == null)
                    {
                        int index = UnityEngine.Random.Range(0, tierULCharacters.Count);
                        modifiedReward.id = tierULCharacters[index].id;
                    }
                    else
                    {
                        modifiedReward.id = charInfo.id;
                    }
                }
                break;
            // Style 2 picks any character of the tier at random, owned or not.
            case 2:
                if (tierCharacters != null && tierCharacters.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, tierCharacters.Count);
                    modifiedReward.id = tierCharacters[index].id;
                }
                break;
        }
        // The result always has category oc24, so callers process it as a named card reward.
        modifiedReward.categoryCode = "oc24";
        modifiedReward.rewardCount = rewardCnt;

        return modifiedReward;
    }

    /// <summary>
    /// Returns the character with the fewest collected cards among those under value cards, at
    /// level levelStartValue or more and rank levelEndValue or less, excluding o615, or null if
    /// none match.
    /// </summary>
    CharacterInfo GetCharacterInfo(List<CharacterInfo> ULCharacters, int value, int levelStartValue, int levelEndValue)
    {
        List<CharacterInfo> inMidLevels = ULCharacters.FindAll(obj => obj.collectedCardCount < value && 
                                                                      obj.level >= levelStartValue && 
                                                                      obj.rank <= levelEndValue
                                                                      && obj.id != "o615");
        if (inMidLevels != null && inMidLevels.Count > 0)
        {
            // Sorted ascending by cards, so for counts 20 and 40 under a limit of 50 the character
            // with 20 is returned.
            inMidLevels.Sort(delegate (CharacterInfo x, CharacterInfo y){
                return x.collectedCardCount.CompareTo(y.collectedCardCount);
            });
            var entry = inMidLevels.FirstOrDefault();
            if(entry != null)
            {
                return entry;
            }
        }
        return null;
    }

	#region TUTORIAL SECTION
	/// <summary>
	/// Places the tutorial hand for the battle-reward tutorial, or else for the level-up tutorial,
	/// reusing the shared hand object when one exists.
	/// </summary>
	void ShowHand()
	{
		TutorialController tController = TutorialController.Instance;
		if (!tController.sessionInfo.isBattleRewardTutorialCompleted)
		{
			TutorialStep currentStep = tController.GetDynamicStepForName("BattleReward");
			// The hand position comes from the named dynamic tutorial step; GetDynamicStepForName
			// must return it, since currentStep is used unchecked.
			Vector2 handPos = Utility.GetPositionForPoints(currentStep.position);
			GameObject tHand = Globals.Instance.tutorialHandObject;
			if(tHand == null)
			{
				tHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
			}
			tHand.SetActive(true);
			if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject canvas = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
				tHand.transform.SetParent(canvas.transform, false);
				canvas.transform.SetAsLastSibling();
			}
			else
			{
				tHand.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			}
			tHand.transform.SetAsLastSibling();
			tHand.transform.GetComponent<RectTransform>().anchoredPosition = handPos;

			// Only the battle-reward case marks the dynamic tutorial as running. LaunchChest then
			// completes that step, and ContinueTheFlow advances it again.
			tController.IsDynamicTutorialRunning = true;
			tController.DynamicTutorialName = "BattleReward";
		}
        else if (!tController.sessionInfo.isLevelUpTutorialCompleted)
        {
            // The level-up case places the hand but does not mark a dynamic tutorial as running.
            TutorialStep currentStep = tController.GetDynamicStepForName("LevelUp");
            Vector2 handPos = Utility.GetPositionForPoints(currentStep.position);
            GameObject tHand = Globals.Instance.tutorialHandObject;
            if (tHand == null)
            {
                tHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
            }
            tHand.SetActive(true);
            if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                GameObject canvas = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                tHand.transform.SetParent(canvas.transform, false);
                canvas.transform.SetAsLastSibling();
            }
            else
            {
                tHand.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }
            tHand.transform.SetAsLastSibling();
            tHand.transform.GetComponent<RectTransform>().anchoredPosition = handPos;
        }		
	}
	#endregion TUTORIAL SECTION

	/// <summary>
	/// Removes objects tagged RewardsBottom left by the end animations and unhooks TapAction from
	/// the unlock end event.
	/// </summary>
	void OnDestroy ()
	{
		GameObject[] rewards = GameObject.FindGameObjectsWithTag("RewardsBottom");

		if(rewards != null && rewards.Length > 0)
		{
			for(int i=0; i<rewards.Length; i++)
			{
				Destroy(rewards[i]);
			}
		}

        // The null check keeps the removal from running when nothing is subscribed.
        if(SessionDb.DB.EndCharacterUnlockAnim != null)
        {
            SessionDb.DB.EndCharacterUnlockAnim -= TapAction;
        }
	}

    /**
     * When the game quits and the rewards are remaining to be opened, they will be added to Session, So that
     * In next time when the user opens the app he will get his rewards, Iff there any pending reward
     */

    public void QuittingApplication()
    {
        // Credits what the player would lose by quitting: chests not yet handed to a panel and
        // instant rewards not yet credited by SetRewards.
        if (chestRewardsList.Count > 0)
        {
            GiveChestRewards();
        }
        if (tempInstantRewards.Count > 0)
        {
            GiveInstantRewards();
        }
    }

    /// <summary>
    /// Gives the chests without the panel. It picks a random eligible hero as LaunchChest does and
    /// stores the chests on that hero with a dice timer. It also counts the die, sets the
    /// chest-given flag and sends the same analytics event.
    /// </summary>
    private void GiveChestRewards()
    {
        List<string> availableHeroForDiceReward = new List<string>();

        if (SessionDb.DB.SelectedHeroesCodes != null)
        {
            for (int heroCount = 0; heroCount < (SessionDb.DB.SelectedHeroesCodes.Length); heroCount++)
            {
                string hero = SessionDb.DB.SelectedHeroesCodes[heroCount];

                CharacterInfo characterInfo = GameDb.DB.GetCharacterById(hero);
                if (characterInfo.IsCustomCharacter)
                    continue;

                CharacterInfo charInfo = SessionDb.DB.GetCharacterById(hero);
                if (charInfo != null && charInfo.tresureChest.Count == 0)
                {
                    availableHeroForDiceReward.Add(hero);
                }
            }
        }

        string charId = string.Empty;
        if (availableHeroForDiceReward.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, availableHeroForDiceReward.Count);
            charId = availableHeroForDiceReward[index];
        }


        if (charId != string.Empty && chestRewardsList.Count > 0)
        {
            CharacterInfo charInfo = SessionDb.DB.GetCharacterById(charId);
            // For asynchronous PVP the episode code is stored as both battle id and episode id;
            // otherwise the battle code is the battle id.
            if(GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
            {
                charInfo.battleId = RewardsHandler.Instance.episodeCode;
                charInfo.episodeId = RewardsHandler.Instance.episodeCode;
            }
            else
            {
                charInfo.battleId = RewardsHandler.Instance.battleCode;
                charInfo.episodeId = RewardsHandler.Instance.episodeCode;
            }

            CombatInfo combatInfo = GameDb.DB.GetCombatById (RewardsHandler.Instance.battleCode);
            // The timer and the gem rate come from the combat's diceTimer and GemsFactor. Before
            // the dice tutorial is done the timer is 1, so the die finishes almost at once.
            int diceStartTimer = 0;
            float gemPerSec = 0f;
            if(combatInfo!=null)
            {
                diceStartTimer = combatInfo.diceTimer; 
                if(combatInfo.diceTimer > 0)
                {
                    gemPerSec = GameDb.DB.masterValues.GemsFactor;
                }
                if(!TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted)
                {
                    diceStartTimer = 1;
                    gemPerSec = GameDb.DB.masterValues.GemsFactor;
                }
            }

            // With no combat timer, the tier's data for the hero's level gives the duration, and
            // gemPerSec is duration over speed-up cost; for example 3600 over 60 is 60.
            if(diceStartTimer <= 0)
            {
                TierInfo tier = GameDb.DB.GetTierById (charInfo.tier.Split ('-') [1]);
                diceStartTimer = tier.LevelRequirements(charInfo.level).levelDiceDuration;
                gemPerSec = (float)tier.LevelRequirements(charInfo.level).levelDiceDuration / (float)tier.LevelRequirements(charInfo.level).levelSpeedUpCost;
            }

            // The relative timer becomes an absolute end time by adding the server timestamp.
            diceStartTimer += ServerTimer.Instance.ServerTimeStamp;

            int isFromPvP = 0;

            if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
            {
                isFromPvP = 1;
            }
            // isFromPvP is 1 only for asynchronous PVP, passed with the PvP attack id.
            Utility.AddTreasureToCharacter (charId, chestRewardsList, diceStartTimer, gemPerSec ,RewardsHandler.Instance.pvpAttackId, isFromPvP);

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

            //Saving the chest diceReward given state
            if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
            {
                SessionDb.DB.SetHardChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, true);
            }
            else
            {
                SessionDb.DB.SetChestGivenInBattle(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, true);
            }
        }

        Dictionary<string, object> customParams = new Dictionary<string, object>();
        if (!string.IsNullOrEmpty(charId))
        {
            customParams.Add("diceAssignedHero", charId);
        }
        else
        {
            customParams.Add("diceAssignedHero", "NotGiven");
        }
        customParams.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
        customParams.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
        customParams.Add("bucketName", SessionDb.DB.userInfo.bucketName);
        customParams.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        AnalyticsManager.FireAnalyticsEvent("Battle_Rewards", customParams);
    }

    /// <summary>
    /// Credits each reward left in tempInstantRewards without the reveal animations, using the same
    /// per-category logic as SetRewards. The caller must clear the list afterwards, as
    /// CancleButtonClic does, or a later call credits the same rewards again.
    /// </summary>
    private void GiveInstantRewards()
    {
        for (int i = 0; i < tempInstantRewards.Count; i++)
        {
            CombatReward reward = tempInstantRewards[i];
            switch (reward.categoryCode)
            {
                // These categories go straight to AddRewardToSession; categories not listed here
                // are not credited.
                case "oc58":
                case "oc50":
                case "oc52":
                case "oc78":
                case "oc88":
                    AddRewardToSession(reward.categoryCode, reward.id, 1, reward.rewardCount);
                    break;
                case "oc24":
                    CharacterInfo info = SessionDb.DB.GetCharacterById(reward.id);
                    if (info != null)
                    {
                        Utility.AddCardToCharacter(info, reward.rewardCount, "Battle");
                    }
                    else
                    {
                        info = GameDb.DB.GetCharacterById(reward.id);
                        if (info != null)
                        {
                            List<CharacterInfo> ULCharacters = SessionDb.DB.GetAllLockedCharacters().ToList();
                            if (ULCharacters != null && ULCharacters.Count > 0)
                            {
                                CharacterInfo overLapChar = ULCharacters.Find(obj => obj.id == info.id);
                                if (overLapChar != null)
                                {
                                    info.collectedCardCount = overLapChar.collectedCardCount;
                                    ULCharacters.Remove(overLapChar);
                                }
                            }
                            bool isAdded = false;
                            string tierCode = info.tier.Split('-')[1];
                            TierInfo charTier = GameDb.DB.GetTierById(tierCode);
                            if (charTier != null)
                            {
                                int tierCardReq = charTier.tiersRequirements == null ? -1 :
                                                  charTier.tiersRequirements.Count <= 0 ? -1 : charTier.tiersRequirements[0].cardCount;
                                if (tierCardReq > 0)
                                {
                                    Utility.AddCardToCharacter(info, reward.rewardCount, "Battle");
                                    if (info.collectedCardCount >= tierCardReq)
                                    {
                                        Utility.UnlockCharacter(info);
                                        info = SessionDb.DB.GetCharacterById(reward.id);
                                        info.collectedCardCount = info.collectedCardCount - tierCardReq;
                                        isAdded = true;
                                        // Here only the flags are set in place of the animations,
                                        // so no card screen opens during Cancel or quit.
                                        isCardUnlockAnimation = true;
                                    }
                                    else
                                    {
                                        reward.id = info.id;
                                        isCardRankAnimation = true;
                                        isAdded = false;
                                    }
                                }
                            }
                            if (!isAdded)
                            {
                                ULCharacters.Add(info);
                                SessionDb.DB.AddLockedCharacter(info);
                            }
                        }
                    }
                    break;
                // oc71 rolls its character again here with GetCharacterReward, since SetRewards
                // never saw this reward. Unlike oc24, its rank path still opens the rank
                // animation.
                case "oc71":
                    CombatReward rewardReference = GetCharacterReward(reward);
                    if (rewardReference != null)
                    {
                        CharacterInfo charInfo = SessionDb.DB.GetCharacterById(rewardReference.id);
                        if (charInfo == null)
                        {
                            charInfo = SessionDb.DB.GetLockedCharacterById(rewardReference.id);
                            if (charInfo == null)
                            {
                                charInfo = GameDb.DB.GetAllLockedCharacters().Find(obj => obj != null && obj.id == rewardReference.id);
                            }
                            if (charInfo != null)
                            {
                                string tierCode = charInfo.tier.Split('-')[1];
                                TierInfo charTier = GameDb.DB.GetTierById(tierCode);
                                if (charTier != null)
                                {
                                    List<CharacterInfo> ULCharacters = SessionDb.DB.GetAllLockedCharacters().ToList();
                                    if (ULCharacters != null && ULCharacters.Count > 0)
                                    {
                                        CharacterInfo overLapChar = ULCharacters.Find(obj => obj.id == charInfo.id);
                                        if (overLapChar != null)
                                        {
                                            charInfo.collectedCardCount = overLapChar.collectedCardCount;
                                            ULCharacters.Remove(overLapChar);
                                        }
                                    }
                                    bool isAdded = false;
                                    int tierCardReq = charTier.tiersRequirements == null ? -1 :
                                                      charTier.tiersRequirements.Count <= 0 ? -1 : charTier.tiersRequirements[0].cardCount;
                                    if (tierCardReq > 0)
                                    {
                                        Utility.AddCardToCharacter(charInfo, rewardReference.rewardCount, "Battle");
                                        if (charInfo.collectedCardCount >= tierCardReq)
                                        {
                                            Utility.UnlockCharacter(charInfo);
                                            charInfo = SessionDb.DB.GetCharacterById(rewardReference.id);
                                            charInfo.collectedCardCount = charInfo.collectedCardCount - tierCardReq;
                                            isAdded = true;
                                        }
                                        else
                                        {
                                            rewardReference.id = charInfo.id;
                                            ShowCharacterRankAnimation(charInfo);
                                        }
                                    }
                                    if (!isAdded)
                                    {
                                        ULCharacters.Add(charInfo);
                                        SessionDb.DB.AddLockedCharacter(charInfo);
                                    }
                                }
                            }
                        }
                        else
                        {
                            rewardReference.id = charInfo.id;
                            Utility.AddCardToCharacter(charInfo, rewardReference.rewardCount, "Battle");
                            ShowCharacterRankAnimation(charInfo);
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Opens the skip panel once. It shows the cancel button and lists every instant reward, then
    /// sets the skip flag so TapAction and most reveals stop.
    /// </summary>
    public void SkipButtonClick()
    {
        if(isSkipButtonClick == false)
        {
            cancelButtton.SetActive(true);
            rewardPanel.SetActive(true);
            isSkipButtonClick = true;
            for (int i = 0; i < skipInstantRewards.Count; i++)
            {
                // rewardcellcache is a template: each reward gets a copy under the same parent,
                // and the template itself is hidden afterwards.
                TSRewardCell rewardcell = Instantiate(rewardcellcache).GetComponent<TSRewardCell>();
                rewardcell.transform.SetParent(rewardcellcache.transform.parent, false);
                rewardcell.Init(skipInstantRewards[i], false);
            }
            rewardcellcache.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the skip panel: it credits the rewards not yet credited and goes to the chest step,
    /// which destroys this object.
    /// </summary>
    public void CancleButtonClic()
    {
        if (tempInstantRewards.Count > 0)
        {
            GiveInstantRewards();
            // Clearing the list keeps QuittingApplication or a second call from crediting the same
            // rewards again.
            tempInstantRewards.Clear();
        }
        LaunchChest();
    }
}
