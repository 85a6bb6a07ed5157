/*
 * Fills the detail panel for a regular arena: info, attack and defence tabs, the player's trophy
 * progress, and the characters offered as special rewards. SetData stores the arena and player
 * data and lays out the description and reward texts per language. It then adds one character cell
 * per special reward, builds the battle lists, and finally shows the trophy count. Battle lists
 * come from arrays cached on GameManager, or from a coroutine fetch whose callback fills that
 * cache and builds the list from a hidden template cell. OnClickNextAction marks the arena as not
 * live in RewardsHandler and opens the arena character selection screen after a short delay.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ArenaTrophiesDetail : MonoBehaviour {

    /// <summary>
    /// AttackCell, DefenceCell and characterCell are cloned as templates and hidden after use;
    /// rewardCell is only hidden here.
    /// </summary>
    public GameObject InfoPanel, AttackPanel, DefencePanel, AttackCell, DefenceCell, characterCell, rewardCell;
    public Image InfoTabColor, AttackTabColor, DefenceTabColor, TrophyIcon;
    public GameObject noDefenceText, noAttackText;
    public Text playerTrophies, specialRewardText, eventDescription;
    public PVPUser pvpEventUserDetails;
    public Button nextButton;


    ArenaInfo arenaItemInfo;

    List<CombatReward> rewardList;

    /// <summary>
    /// Battles for this arena only, filtered by arenaId out of GameManager's shared arrays; null
    /// until SetData or a fetch callback assigns them.
    /// </summary>
    PVPBattleInfo[] defenceBattleInfo, attackBattleInfo;

    /// <summary>
    /// Matching is case-sensitive ("info" lowercase, "Attack" and "Defence" capitalised). An
    /// unknown string leaves all panels hidden and all tabs dimmed, but still plays the tap sound.
    /// </summary>
    public void SetPanel(string type) {
        InfoPanel.SetActive(false);
        AttackPanel.SetActive(false);
        DefencePanel.SetActive(false);

        // All tabs start at half alpha; the chosen case brings its own tab back to opaque white.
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
    /// Only the description is laid out here; the reward text is handled in SetData. Japanese sets
    /// the description font size to 1 along with its spacing, and other languages leave the size
    /// unchanged.
    /// </summary>
    void SetEventDescriptionText() {
        if (Utility.GetFont() != null) {
            eventDescription.font = Utility.GetFont();
        }

        eventDescription.text = arenaItemInfo.description;

        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru") {
            eventDescription.lineSpacing = 0.9f;
        } else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko") {
            eventDescription.lineSpacing = 1.3f;
        } else if (LocalizationManager.Instance.GetCurrentLanguage() == "ja") {
            eventDescription.lineSpacing = 1.1f;
            eventDescription.fontSize = 1;
        } else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr") {
            eventDescription.lineSpacing = 0.7f;
        } else {
            eventDescription.lineSpacing = 0.6f;
        }
    }

    /// <summary>
    /// ownPvpData must not be null, because SetTrophiesCount reads its eventScore. The cached
    /// arrays are filtered before GetAttackAndDefenceBattleInfo, whose cached branch relies on
    /// these filtered fields. levelNo and aItem are not read.
    /// </summary>
    public void SetData(ArenaInfo aData, int levelNo, ArenaItem aItem, PVPUser ownPvpData) {
        pvpEventUserDetails = ownPvpData;

        arenaItemInfo = aData;

        SetEventDescriptionText();


        if (GameManager.Instance.defenceBattleInfo != null) {
            defenceBattleInfo = Array.FindAll(GameManager.Instance.defenceBattleInfo, dl => dl.arenaId == aData.id);
        }
        if (GameManager.Instance.attackBattleInfo != null) {
            attackBattleInfo = Array.FindAll(GameManager.Instance.attackBattleInfo, al => al.arenaId == aData.id);
        }

        // Korean and Japanese also enable alignByGeometry. The spacing follows the same language
        // split as the description, but with its own values.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru") {
            specialRewardText.lineSpacing = 0.7f;
        } else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja") {
            specialRewardText.lineSpacing = 1f;
            specialRewardText.alignByGeometry = true;
        } else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr") {
            specialRewardText.lineSpacing = 0.7f;
        } else {
            specialRewardText.lineSpacing = 0.6f;
        }

        // The min and max sizes apply when best fit is enabled on the text. Japanese keeps the
        // text between 75 and 120, while other languages let it shrink down to 0.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ja") {
            specialRewardText.resizeTextMinSize = 75;
            specialRewardText.resizeTextMaxSize = 120;
        } else {
            specialRewardText.resizeTextMinSize = 0;
            specialRewardText.resizeTextMaxSize = 120;
        }

        if (Utility.GetFont() != null) {
            specialRewardText.font = Utility.GetFont();
        }


        // Each reward id is looked up as a character id, so every special reward with UnlockStyle
        // 0 is shown as a character cell rather than a reward cell.
        CombatReward[] specialCombatReward = Array.FindAll(aData.rewards, r => (r.specialReward == 1 && r.UnlockStyle == 0));
        SetSpecialRewardPanel(specialCombatReward);

        GetAttackAndDefenceBattleInfo();

        SetTrophiesCount();
    }

    /// <summary>
    /// Copies this player's data into GameManager.pvpUserDetails, where other code can reach it.
    /// The text shows the score over the arena maximum: eventScore 450 and maxTrophiesRange 1000
    /// give "450/1000". The big trophy image is chosen by the range the score falls in, and the
    /// image is then resized to the sprite's native size.
    /// </summary>
    void SetTrophiesCount() {
        GameManager.Instance.pvpUserDetails = pvpEventUserDetails;

        string trophies = arenaItemInfo.maxTrophiesRange.ToString();
        playerTrophies.text = pvpEventUserDetails.eventScore.ToString() + "/" + trophies;

        TrophyIcon.sprite = Utility.GetImageFromPath("Images/LiveEvent/Trophies/trophies big/" + arenaItemInfo.GetTrophyRangeId(pvpEventUserDetails.eventScore) + "_1");
        TrophyIcon.SetNativeSize();
    }

    void SetSpecialRewardPanel(CombatReward[] rewards) {
        for (int i = 0; i < rewards.Length; i++) {
            GameObject gb = Instantiate(characterCell);
            ArenaCharacterCell cell = gb.GetComponent<ArenaCharacterCell>();
            cell.transform.SetParent(characterCell.transform.parent, false);
            cell.SetData(GameDb.DB.GetCharacterById(rewards[i].id));
            cell.gameObject.SetActive(true);
        }

        characterCell.SetActive(false);
        rewardCell.SetActive(false);
    }


    /// <summary>
    /// Each list is built at once if GameManager already caches its array. Otherwise a log request
    /// covering from 172800 below ServerTimeStamp is started, differing only by the 2 (defence) or
    /// 1 (attack) argument. Its callback stores the result in the cache, filters it to this arena
    /// and builds the list. Both coroutines run on GameManager, not on this panel.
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
        // Each clone becomes the first sibling, reversing the array order on screen: [A, B, C] is
        // listed as C, B, A.
        if (attackBattleInfo != null && attackBattleInfo.Length > 0) {
            noAttackText.SetActive(false);
            for (int i = 0; i < attackBattleInfo.Length; i++) {
                GameObject gb = Instantiate(AttackCell);
                AttackBattleItem aItem = gb.GetComponent<AttackBattleItem>();
                aItem.transform.SetParent(AttackCell.transform.parent, false);
                aItem.gameObject.SetActive(true);

				// Rebuilds the opponent's team info from the comma-joined team array when one
				// exists.
				if (attackBattleInfo [i].opponent.myTeam != null) {
					attackBattleInfo [i].opponent.myTeamInfo = Utility.GetTeamFromProtocol (string.Join (",", attackBattleInfo [i].opponent.myTeam));
				}

                // All attack battles are saved with status 0; the saved status record is passed to
                // the cell only for wins, and null otherwise.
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

                // Defence results are saved as 0 for a win and 1 for anything else, with the time
                // played; only wins read the saved status back for the cell.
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
    /// Resets the stored revenge and battle ids, sets this arena as the episode, and locks the
    /// button against repeated taps.
    /// </summary>
    public void OnClickNextAction() {
        UILocalStatus.SetRevengeId(string.Empty);
        UILocalStatus.SetBattleId(string.Empty);

        UIManager.Instance.SceneLoading(true);

        RewardsHandler.Instance.episodeCode = arenaItemInfo.id;

        nextButton.interactable = false;

        // Marks the upcoming battle as a regular arena, not a live event.
        RewardsHandler.Instance.isArenaLive = false;

        // Invoke resolves LoadCharacterSelection by name, so a rename fails silently. The arena
        // character selection screen opens 0.3 seconds after the loading overlay starts.
        Invoke("LoadCharacterSelection", 0.3f);
    }

    void LoadCharacterSelection() {
        UIManager.Instance.CreateScreen("CharacterSelection/CharacterSelectionArena", true, true);
    }
}
