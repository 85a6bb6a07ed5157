/*
 * Builds the live-event defence log popup. Init takes every defence battle, moves the arenas that
 * have logs to the front of the arena list and selects the first one. For the selected arena it
 * lists one tab per arena, the player's owned event characters, one DefenceBattleItem per battle
 * and the player's trophy count. SetData switches arenas from a tab by clearing the old log rows
 * and deck cells and rebuilding them. Each battle's reward status is registered in SessionDb
 * before its row is initialised, since the row reads that status.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class LiveEventBattleLogNotification : MonoBehaviour
{


    public GameObject DefenceCell, PlayerDeckCell, closeObject;
    public Image trophyIcon;
    public GameObject noDefenceText;
    /// <summary>
    /// All arenas from GameDb, reordered by Init; its first entry is the arena shown when the popup
    /// opens.
    /// </summary>
    public List<ArenaInfo> arenaInfoDict;
    public GameObject content, LiveEventCell, PlayerDeckContent;
    public Text playerTrophies;

    public PVPUser pvpEventUserDetails;

    ArenaInfo arenaInfo;
    string arenaId;
    /// <summary>
    /// Every defence battle passed to Init, across all arenas; each view filters it by arenaId.
    /// </summary>
    PVPBattleInfo[] defenceBattleInfo;
    PVPBattleInfo[] arenaBattleLogs;
    public void Init(PVPBattleInfo[] logs)
    {
        defenceBattleInfo = logs;
        arenaInfoDict = GameDb.DB.GetAllArenaInfo();
        // Each arena with at least one log moves to the front, and later ones end up ahead: logs
        // for A and C in A,B,C give C,A,B. Moving entry i to index 0 only shifts already visited
        // entries, so none is skipped.
        for (int i = 0; i < arenaInfoDict.Count; i++)
        {
            arenaBattleLogs = null;
            string arena_id = arenaInfoDict[i].id;
            arenaBattleLogs = System.Array.FindAll(defenceBattleInfo, (PVPBattleInfo dl) => dl.arenaId == arena_id);
            if (arenaBattleLogs != null && arenaBattleLogs.Length > 0)
            {
                ArenaInfo tempInfo = arenaInfoDict[i];
                arenaInfoDict.RemoveAt(i);
                arenaInfoDict.Insert(0, tempInfo);
            }
        }

        // Needs at least one arena; after the reorder the first arena is the one selected.
        arenaId = arenaInfoDict[0].id;
        arenaInfo = GameDb.DB.GetArenaById(arenaId);
        SetLiveEventData();
        SetDefenceLogData();
        SetTrophiesCount();
    }


    /// <summary>
    /// Only the first tab starts highlighted and toggled on. The deck shows each event character
    /// the player owns; ids not found in SessionDb are skipped.
    /// </summary>
    private void SetLiveEventData()
    {
        int i = 0;
        foreach (ArenaInfo info in arenaInfoDict)
        {

            LiveEventCell cellPanel = Instantiate(LiveEventCell).GetComponent<LiveEventCell>();
            cellPanel.transform.SetParent(LiveEventCell.transform.parent, false);
            cellPanel.gameObject.SetActive(true);
            cellPanel.SetData(info.id, info.name);
            if (i == 0)
            {
                cellPanel.glowObject.SetActive(true);
                cellPanel.aToggle.isOn = true;
            }
            i++;
        }

        LiveEventCell.SetActive(false);

        if (arenaInfo.liveEventCharList != null && arenaInfo.liveEventCharList.Count > 0)
        {
            for (int j = 0; j < arenaInfo.liveEventCharList.Count; j++)
            {
                CharacterInfo character = SessionDb.DB.GetCharacterById(arenaInfo.liveEventCharList[j].ToString());
                if (character != null)
                {

                    OpponentCharacterCell characterCell = Instantiate(PlayerDeckCell).GetComponent<OpponentCharacterCell>();
                    characterCell.transform.SetParent(PlayerDeckCell.transform.parent, false);
                    characterCell.SetData(character);
                    characterCell.gameObject.SetActive(true);
                }

            }
        }

        PlayerDeckCell.SetActive(false);
    }

    public void SetData(string EventId, ArenaInfo info)
    {
        // Choosing the arena already shown does nothing.
        if (arenaId == EventId)
        {
            return;
        }

        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // through the loop; the last child is kept.
        for (int i = 0; i < content.transform.childCount - 1; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }

        arenaId = EventId;
        arenaInfo = info;
        SetDefenceLogData();
        SetPlayerDeck();
        SetTrophiesCount();
    }
    private void SetPlayerDeck()
    {
        // Starts at index 1, so the first child of the deck stays while every other cell is
        // destroyed.
        for (int j = 1; j < PlayerDeckContent.transform.childCount; j++)
        {
            Destroy(PlayerDeckContent.transform.GetChild(j).gameObject);
        }

        if (arenaInfo.liveEventCharList != null && arenaInfo.liveEventCharList.Count > 0)
        {
            for (int j = 0; j < arenaInfo.liveEventCharList.Count; j++)
            {
                CharacterInfo character = SessionDb.DB.GetCharacterById(arenaInfo.liveEventCharList[j].ToString());
                if (character != null)
                {

                    OpponentCharacterCell characterCell = Instantiate(PlayerDeckCell).GetComponent<OpponentCharacterCell>();
                    characterCell.transform.SetParent(PlayerDeckCell.transform.parent, false);
                    characterCell.SetData(character);
                    characterCell.gameObject.SetActive(true);
                }

            }
        }

    }
    /// <summary>
    /// Adds one DefenceBattleItem per battle of the selected arena, each moved to the top of its
    /// parent so later logs sit above earlier ones; with none, the empty-state text shows instead.
    /// </summary>
    private void SetDefenceLogData()
    {
        arenaBattleLogs = null;
        arenaBattleLogs = System.Array.FindAll(defenceBattleInfo, (PVPBattleInfo dl) => dl.arenaId == arenaId);


        if (arenaBattleLogs != null && arenaBattleLogs.Length > 0)
        {
            noDefenceText.SetActive(false);
            for (int i = 0; i < arenaBattleLogs.Length; i++)
            {
                DefenceBattleItem cellPanel = Instantiate(DefenceCell).GetComponent<DefenceBattleItem>();
                cellPanel.transform.SetParent(DefenceCell.transform.parent, false);
                cellPanel.gameObject.SetActive(true);
                // An opponent team given as codes is joined with commas and parsed into characters
                // before the row needs them; a row still left without team info rebuilds it from
                // replay data.
                if (arenaBattleLogs[i].opponent.myTeam != null)
                    arenaBattleLogs[i].opponent.myTeamInfo = Utility.GetTeamFromProtocol(string.Join(",", arenaBattleLogs[i].opponent.myTeam));
                // Registers a won battle as unclaimed (0) and a lost one as claimed (1), keeping any
                // stored status, so a revenge won later is not claimed again. Only wins look their
                // status up, so losses pass null and show the lost panel.
                SessionDb.DB.AddPvPDefenceStatusInfo(arenaBattleLogs[i].battleId,
                                                     arenaBattleLogs[i].battleWinStatus == BattleStatus.Win ? 0 : 1, arenaBattleLogs[i].playedTimeStamp);
                PvPBattleRewardStatus statusInfo = null;
                if (arenaBattleLogs[i].battleWinStatus == BattleStatus.Win)
                {
                    statusInfo = SessionDb.DB.GetPVPDefenceStatusForBattleId(arenaBattleLogs[i].battleId);
                }

                // Rows get the arena's revenge rewards and the Notification type, which shifts
                // their trophy label.
                cellPanel.Init(arenaBattleLogs[i], arenaInfo.id, arenaInfo.revengeRewards, "Notification", statusInfo);
                cellPanel.transform.SetAsFirstSibling();
            }
        }
        else
        {

            noDefenceText.SetActive(true);
        }

        DefenceCell.SetActive(false);
    }

    /// <summary>
    /// Uses the PvP details cached on GameManager when present; otherwise fetches them for this
    /// arena and caches them for later calls. The trophy icon comes from the arena's trophy range
    /// for the score.
    /// </summary>
    void SetTrophiesCount()
    {
        GameManager gameManager = GameManager.Instance;

        if (gameManager.pvpUserDetails != null)
        {
            playerTrophies.text = gameManager.pvpUserDetails.eventScore.ToString();
            trophyIcon.sprite = Utility.GetImageFromPath("Images/LiveEvent/Trophies/trophies big/" + arenaInfo.GetTrophyRangeId(gameManager.pvpUserDetails.eventScore) + "_1");
        }
        else
        {
            AsyncPVPController asyncPVPController = gameManager.AsyncPVPControllerInstance;
            // The coroutine runs on GameManager, so destroying this popup does not stop the
            // request.
            gameManager.StartCoroutine(asyncPVPController.GetPvPUserDetails(SKApiHandler.Instance.Username, arenaInfo.id, (PVPUser user) =>
            {
                gameManager.pvpUserDetails = user;
                pvpEventUserDetails = user;
                playerTrophies.text = user.eventScore.ToString();
                trophyIcon.sprite = Utility.GetImageFromPath("Images/LiveEvent/Trophies/trophies big/" + arenaInfo.GetTrophyRangeId(user.eventScore) + "_1");
            }));
        }
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
