/*
 * Fills a detail panel for a live-event arena and lets the player switch between its info, attack
 * and defence tabs. SetData is the entry point. It stores the arena and player data, applies
 * language-dependent text layout and lays out the special rewards. It then builds the attack and
 * defence battle lists, either from battle arrays cached on GameManager or after a coroutine fetch
 * whose callback fills that cache. Each list entry is a clone of a hidden template cell.
 * OnClickNextAction marks the arena as live in RewardsHandler and opens the live-event character
 * selection screen after a short delay.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ArenaLiveEventDetail : MonoBehaviour {

    /// <summary>
    /// AttackCell, DefenceCell, characterCell and rewardCell act as templates: clones are parented
    /// next to them, and the templates are hidden once their lists are built.
    /// </summary>
    public GameObject InfoPanel, AttackPanel, DefencePanel, AttackCell, DefenceCell, characterCell, rewardCell;
    public Image InfoTabColor, AttackTabColor, DefenceTabColor, TrophyIcon;
    public GameObject noDefenceText, noAttackText;
    public Text playerTrophies, specialRewardText, eventDescription;
    public PVPUser pvpEventUserDetails;
    public Button nextButton;
    public RectTransform rewardBg;


    ArenaInfo arenaItemInfo;

    List<CombatReward> rewardList;

    /// <summary>
    /// Battles for this arena only, filtered by arenaId from GameManager's shared arrays; null
    /// until SetData or a fetch callback assigns them.
    /// </summary>
    PVPBattleInfo[] defenceBattleInfo, attackBattleInfo;

    /// <summary>
    /// The match is case-sensitive: "info" is lowercase while "Attack" and "Defence" are
    /// capitalised. Any other string leaves every panel hidden and every tab dimmed, though the tap
    /// sound still plays.
    /// </summary>
    public void SetPanel(string type) {
        InfoPanel.SetActive(false);
        AttackPanel.SetActive(false);
        DefencePanel.SetActive(false);

        // Unselected tabs are drawn at half alpha; the matching case below restores the selected
        // tab to full white.
        InfoTabColor.color = new Color(1f, 1f, 1f, 0.5f);
        AttackTabColor.color = new Color(1f, 1f, 1f, 0.5f);
        DefenceTabColor.color = new Color(1f, 1f, 1f, 0.5f);

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

        switch (type) {
            case "info":
                InfoPanel.SetActive(true);
                InfoTabColor.color = Color.white;
                break;
            case "Attack":
                AttackPanel.SetActive(true);
                AttackTabColor.color = Color.white;
                break;
            case "Defence":
                DefencePanel.SetActive(true);
                DefenceTabColor.color = Color.white;
                break;
        } 
    }

    Action<int, int, int> OnTrophiesCountUpdate;

    /// <summary>
    /// Japanese also shrinks both texts to size 7, and Korean and Japanese change the reward text
    /// spacing too. Other languages change only the description spacing, so the reward text keeps
    /// whatever spacing it already had.
    /// </summary>
    void SetEventDescriptionText() {
        if (Utility.GetFont() != null) {
            eventDescription.font = Utility.GetFont();
            specialRewardText.font = Utility.GetFont();
        }

        eventDescription.text = arenaItemInfo.eventDescription;

        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru") {
            eventDescription.lineSpacing = 0.7f;
        } else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko") {
            eventDescription.lineSpacing = 1.2f;
            specialRewardText.lineSpacing = 1.3f;
        } else if (LocalizationManager.Instance.GetCurrentLanguage() == "ja") {
            eventDescription.lineSpacing = 1.3f;
            eventDescription.fontSize = 7;
            specialRewardText.lineSpacing = 1.3f;
            specialRewardText.fontSize = 7;
        } else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr") {
            eventDescription.lineSpacing = 0.7f;
        } else {
            eventDescription.lineSpacing = 0.6f;
        }
    }

    /// <summary>
    /// Order matters here: the cached battle arrays are filtered before
    /// GetAttackAndDefenceBattleInfo runs, because its cached branch builds the lists from these
    /// fields without filtering again. levelNo and aItem are not read.
    /// </summary>
    public void SetData(ArenaInfo aData, int levelNo, ArenaItemLiveEvent aItem, PVPUser ownPvpData) {
        pvpEventUserDetails = ownPvpData;

        arenaItemInfo = aData;

        SetEventDescriptionText();


        if (GameManager.Instance.defenceBattleInfo != null) {
            defenceBattleInfo = Array.FindAll(GameManager.Instance.defenceBattleInfo, dl => dl.arenaId == aData.id);
        }
        if (GameManager.Instance.attackBattleInfo != null) {
            attackBattleInfo = Array.FindAll(GameManager.Instance.attackBattleInfo, al => al.arenaId == aData.id);
        }

        // With no reward description, the reward background is moved to (165, 17) and resized to
        // 550 x 467 instead of leaving room for the text.
        if (arenaItemInfo.rewardDescription != String.Empty) {
            specialRewardText.text = arenaItemInfo.rewardDescription;
        } else {
            specialRewardText.text = String.Empty;
            rewardBg.anchoredPosition3D = new Vector3(165, 17, 0);
            rewardBg.sizeDelta = new Vector2(550, 467);
        }

        // Only rewards with specialReward == 1 and UnlockStyle 0 become cells; an empty result
        // just hides the templates.
        CombatReward[] specialCombatReward = Array.FindAll(aData.rewards, r => (r.specialReward == 1 && r.UnlockStyle == 0));
        SetSpecialRewardPanel(specialCombatReward);

        GetAttackAndDefenceBattleInfo();

        SetTrophiesCount();
    }

    /// <summary>
    /// Only the first reward with specialReward == 0 is used, because the loop breaks after one
    /// pass. Whatever its iconDisplay, the sprite name is the id followed by "_1" (id "t3" gives
    /// "t3_1"). With no such reward the icon keeps its current sprite.
    /// </summary>
    void SetTrophiesCount() {
        CombatReward[] iconReward = Array.FindAll(arenaItemInfo.rewards, it => it.specialReward == 0);

        for (int i = 0; i < iconReward.Length; i++) {
            if (iconReward[i].iconDisplay == 1)
                TrophyIcon.sprite = Utility.GetIconsImage(iconReward[i].id + "_1");
            else
                TrophyIcon.sprite = Utility.GetIconsImage(iconReward[i].id + "_1");
            break;
        }
    }

    void SetSpecialRewardPanel(CombatReward[] rewards) {
        for (int i = 0; i < rewards.Length; i++) {
            GameObject gb = Instantiate(rewardCell);
            TSRewardCell cell = gb.GetComponent<TSRewardCell>();
            cell.transform.SetParent(rewardCell.transform.parent, false);
            cell.Init(rewards[i], false, false, false);
        }

        characterCell.SetActive(false);
        rewardCell.SetActive(false);
    }


    /// <summary>
    /// Defence and attack are handled independently. Each list is built at once when GameManager
    /// already holds its array. Otherwise a log request starts with a window beginning 172800 below
    /// ServerTimeStamp, and its callback fills the cache, filters it by arena and builds the list.
    /// The two requests differ only in the 2 or 1 argument and the callback. The coroutines run on
    /// GameManager, so they follow its lifetime rather than this panel's.
    /// </summary>
    void GetAttackAndDefenceBattleInfo() {
        GameManager gameManager = GameManager.Instance;
        AsyncPVPController pvpController = GameManager.Instance.GetComponent<AsyncPVPController>();
        if (gameManager.defenceBattleInfo == null) {
            gameManager.StartCoroutine(
                pvpController.GetPvPUserLogs(
                    SKApiHandler.Instance.Username, null, arenaItemInfo.id, 0,
                    ServerTimer.Instance.ServerTimeStamp - 172800, 2,
                    dBattlesInfo => {
                        gameManager.defenceBattleInfo = dBattlesInfo;
                        defenceBattleInfo = Array.FindAll(GameManager.Instance.defenceBattleInfo, dl => dl.arenaId == arenaItemInfo.id);
                        SetDefenceLogData();
                    })
            );
        } else {
            SetDefenceLogData();
        }

        if (gameManager.attackBattleInfo == null) {
            gameManager.StartCoroutine(
                pvpController.GetPvPUserLogs(
                    SKApiHandler.Instance.Username, null, arenaItemInfo.id, 0,
                    ServerTimer.Instance.ServerTimeStamp - 172800, 1,
                    aBattlesInfo => {
                        gameManager.attackBattleInfo = aBattlesInfo;
                        attackBattleInfo = Array.FindAll(GameManager.Instance.attackBattleInfo, al => al.arenaId == arenaItemInfo.id);
                        SetAttackLogData();
                    })
            );
        } else {
            SetAttackLogData();
        }
    }

    void SetAttackLogData() {
        // Each clone is moved to first sibling, so display order is the reverse of the array:
        // battles [A, B, C] appear as C, B, A, above the template.
        if (attackBattleInfo != null && attackBattleInfo.Length > 0) {
            noAttackText.SetActive(false);
            for (int i = 0; i < attackBattleInfo.Length; i++) {
                GameObject gb = Instantiate(AttackCell);
                AttackBattleItem aItem = gb.GetComponent<AttackBattleItem>();
                aItem.transform.SetParent(AttackCell.transform.parent, false);
                aItem.gameObject.SetActive(true);

				// The opponent's team array is joined with commas and parsed into myTeamInfo for
				// the cell; this is skipped when no team is present.
				if (attackBattleInfo [i].opponent.myTeam != null) {
					attackBattleInfo [i].opponent.myTeamInfo = Utility.GetTeamFromProtocol (string.Join (",", attackBattleInfo [i].opponent.myTeam));
				}

                // Every attack battle is recorded with status 0, but the stored status is read
                // back and passed to the cell only for wins; other battles pass null.
                SessionDb.DB.AddPvPAttackStatusInfo(attackBattleInfo[i].battleId, 0);
                PvPBattleRewardStatus cl = null;
                if (attackBattleInfo[i].battleWinStatus == BattleStatus.Win) {
                    cl = SessionDb.DB.GetPVPAttackStatusForBattleId(attackBattleInfo[i].battleId);
                }
                aItem.Init(attackBattleInfo[i], cl);
                aItem.transform.SetAsFirstSibling();
            }
        } else {
            noAttackText.SetActive(true);
        }

        AttackCell.SetActive(false);
    }

    void SetDefenceLogData() {
        if (defenceBattleInfo != null && defenceBattleInfo.Length > 0) {
            noDefenceText.SetActive(false);
            for (int i = 0; i < defenceBattleInfo.Length; i++) {
                GameObject gb = Instantiate(DefenceCell);
                DefenceBattleItem dItem = gb.GetComponent<DefenceBattleItem>();
                dItem.transform.SetParent(DefenceCell.transform.parent, false);
                dItem.gameObject.SetActive(true);

				if (defenceBattleInfo [i].opponent.myTeam != null) {
					defenceBattleInfo [i].opponent.myTeamInfo = Utility.GetTeamFromProtocol (string.Join (",", defenceBattleInfo [i].opponent.myTeam));
				}

                // Defence battles are recorded with 0 for a win and 1 otherwise, plus the time
                // played; as with attacks, only wins fetch the stored status for the cell.
                SessionDb.DB.AddPvPDefenceStatusInfo(defenceBattleInfo[i].battleId, defenceBattleInfo[i].battleWinStatus == BattleStatus.Win ? 0 : 1, defenceBattleInfo[i].playedTimeStamp);
                PvPBattleRewardStatus cl = null;
                if (defenceBattleInfo[i].battleWinStatus == BattleStatus.Win) {
                    cl = SessionDb.DB.GetPVPDefenceStatusForBattleId(defenceBattleInfo[i].battleId);
                }
                dItem.Init(defenceBattleInfo[i], arenaItemInfo.id, arenaItemInfo.revengeRewards, "PvP_Arena", cl);
                dItem.transform.SetAsFirstSibling();
            }
        } else {
            noDefenceText.SetActive(true);
        }

        DefenceCell.SetActive(false);
    }

    /// <summary>
    /// Clears the stored revenge and battle ids, records this arena as the episode with isArenaLive
    /// set, and disables the button so further taps cannot queue more loads.
    /// </summary>
    public void OnClickNextAction() {
        UILocalStatus.SetRevengeId(string.Empty);
        UILocalStatus.SetBattleId(string.Empty);

        UIManager.Instance.SceneLoading(true);

        RewardsHandler.Instance.episodeCode = arenaItemInfo.id;
        RewardsHandler.Instance.isArenaLive = true;

        nextButton.interactable = false;

        // Invoke finds the method by its name string, so renaming LoadCharacterSelection breaks
        // this call without a compile error. The screen opens 0.3 seconds after the loading
        // overlay is switched on.
        Invoke("LoadCharacterSelection", 0.3f);
    }

    void LoadCharacterSelection() {
        UIManager.Instance.CreateScreen("CharacterSelection/CharacterSelectionArenaLiveEvent", true, true);
    }
}
