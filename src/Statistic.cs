/*
 * Fills a profile statistics panel: player level and XP bar, story-mode wins, live-event stars,
 * PVP win rate, a list of recent PVP battles and the player's PVP rank. Init must be called before
 * Start, because Start builds the battle list from the array Init stores. Start fills each section
 * synchronously, then plays the slide-in animation and a pop-up sound. The rank arrives later from
 * an async request and its container stays hidden until then. Closing plays the slide-back
 * animation and destroys the panel half a second later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Statistic : MonoBehaviour
{
    public Image playerIcon;
    public Text playerRank;
    public Text playerLevelText;

    public Text storymodeTotalBattles;
    public Text storyModePercentage;

    public Text pvpmodeTotalBattles;
    public Text pvpModePercentage;

    public Text liveEventTotalBattles;
    public Text liveEventPercentage;

    public Text xpCountText;

    public GameObject battleCellCache;
    public Transform XPBarTransform;
    public Text playerName;
    
    PVPBattleInfo[] _battlesInfo;

    private void Awake()
    {
        // Rank container starts hidden; the PVP user callback shows it only for a positive rank.
        playerRank.transform.parent.gameObject.SetActive(false);
    }

    public void Init(PVPBattleInfo[] _info)
    {
        _battlesInfo = _info;
    }
    // Use this for initialization
    void Start()
    {
        setPlayerData();
        setStoryModeData();
        setLiveEventData();
        setPVPData();
        setPVPBattlesData();
        if (SessionDb.DB.profilePic != string.Empty)
        {
            playerIcon.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);
            playerName.text = SessionDb.DB.ProfileName;
        }
        GetComponent<Animator>().SetTrigger("Slide");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
    }

    void setPlayerData()
    {
        int lvl = Utility.GetCharacterLevel("o615", true);
        int xpCount = Utility.GetCharacterXp("o615", true);
        int xpNext = Utility.GetCharacterLevelXp(lvl + 1);

        // With no XP needed for the next level, the ternary yields xpNext itself, which is 0.
        // Otherwise, e.g. 300 of 1200 gives 0.25.
        float xpPercentage = (xpNext != 0) ? (float)xpCount / (float)xpNext : xpNext;
        if (xpPercentage >= 1)
        {
            XPBarTransform.localPosition = Vector3.zero;
        }
        else
        {
            // Slides the bar left of its full position by the missing fraction of 492 units: 0.25
            // gives -492 + 123 = -369, and 1 or more pins it at zero.
            XPBarTransform.localPosition = new Vector3((-492 + ((xpPercentage) * 492)), 0, 0);
        }
        playerLevelText.text = lvl.ToString();
        xpCountText.text = xpCount + "/" + xpNext;
    }

    void setStoryModeData()
    {
        int totalBattlesCount = GameDb.DB.combats.Count;
        int wonBattles = SessionDb.DB.GetEpisodeWonBattlesCount() + SessionDb.DB.GetEpisodeHardBattlesCount();
        // CeilToInt rounds up, so 1 win out of 3 combats shows 34, not 33.
        int percentage = Mathf.CeilToInt((wonBattles * 1.0f / totalBattlesCount * 1.0f) * 100);

        storymodeTotalBattles.text = wonBattles + ("/" + totalBattlesCount);
        storyModePercentage.text = percentage.ToString();
    }

    void setLiveEventData()
    {
        List<LiveEventsInfo> lstLiveEvents = SessionDb.DB.GetAllLiveEvents().Where(entity => entity.arenaType == "o1040").ToList();

        int totalLevelCount = 0;
        int totalStarCount = 0;
        int percentage = 0;

        if (lstLiveEvents != null && lstLiveEvents.Count > 0)
        {
            // A live-event "level" is every battle stat with stars of 0 or more plus every event
            // whose eventStar is 0 or more; negative values are left out of both counts.
            totalLevelCount = lstLiveEvents.Where(entity => entity.BattleStat != null).Select(entity => (entity.BattleStat.ToList<CombatStat>().Where(data => data.stars >= 0)).Count()).Sum();
            totalLevelCount = totalLevelCount + (lstLiveEvents.Where(entity => entity.eventStar >= 0).ToList().Count);
            if (totalLevelCount > 0)
            {
                // Only strictly positive stars count as earned. Example: two events each with
                // stats {0, 2, -1}, one eventStar 1 and one 0, give levels 2+2+2 = 6 and stars
                // 1+1+1 = 3, i.e. 50.
                totalStarCount = lstLiveEvents.Where(entity => entity.BattleStat != null).Select(entity => (entity.BattleStat.ToList<CombatStat>().Where(data => data.stars > 0)).Count()).Sum();
                totalStarCount = totalStarCount + (lstLiveEvents.Where(entity => entity.eventStar > 0).ToList().Count);
            }
        }

        percentage = Mathf.CeilToInt((totalStarCount * 1.0f / totalLevelCount * 1.0f) * 100);
        if (percentage < 0) { percentage = 0; }

        liveEventTotalBattles.text = totalStarCount + ("/" + totalLevelCount);
        liveEventPercentage.text = percentage.ToString();
    }

    void setPVPData()
    {
        // Same aggregation as live events but over a different arena type, summing each event's
        // played and won counters.
        List<LiveEventsInfo> lstLiveEvents = SessionDb.DB.GetAllLiveEvents().Where(entity => entity.arenaType == "o1038").ToList();

        int totalPlayedCount = 0;
        int totalWonCount = 0;
        int percentage = 0;

        if (lstLiveEvents != null && lstLiveEvents.Count > 0)
        {
            totalPlayedCount = lstLiveEvents.Select(entity => entity.totalPlayedCount).Sum();
            if (totalPlayedCount > 0)
            {
                totalWonCount = lstLiveEvents.Select(entity => entity.totalWonCount).Sum();
            }
        }

        percentage = Mathf.CeilToInt((totalWonCount * 1.0f / totalPlayedCount * 1.0f) * 100);
        if (percentage < 0) { percentage = 0; }

        pvpmodeTotalBattles.text = totalWonCount + ("/" + totalPlayedCount);
        pvpModePercentage.text = percentage.ToString();
    }

    void setPVPBattlesData()
    {
        AsyncPVPController pvpController = GameManager.Instance.GetComponent<AsyncPVPController>();
        // The template cell stays hidden and serves only as the source for clones placed under the
        // same parent.
        battleCellCache.SetActive(false);
        for (int i = 0; i < _battlesInfo.Length; i++)
        {
            StatisticBattleItem statisticCell = Instantiate(battleCellCache).GetComponent<StatisticBattleItem>();
            statisticCell.transform.SetParent(battleCellCache.transform.parent, false);
            statisticCell.gameObject.SetActive(true);

            if (_battlesInfo[i].opponent.myTeam == null)
            {
            }
            else
            {
                // Opponent team codes are joined with commas and parsed into myTeamInfo before the
                // cell reads the battle info.
                _battlesInfo[i].opponent.myTeamInfo = Utility.GetTeamFromProtocol(string.Join(",", _battlesInfo[i].opponent.myTeam));
            }
            statisticCell.Init(_battlesInfo[i]);
        }

        StartCoroutine(pvpController.GetPvPUserDetails(SKApiHandler.Instance.Username, null, (PVPUser user) =>
        {
            if (user != null)
            {
                int total = user.lossBattle + user.winBattles;
                int percentage = total == 0 ? 0 : Mathf.CeilToInt((user.winBattles * 1.0f / total * 1.0f) * 100);
                if (percentage < 0) { percentage = 0; }
                if (user.pvpRank > 0)
                {
                    playerRank.transform.parent.gameObject.SetActive(true);
                }
                // Rank text is always written, but it is only visible when the rank is above zero.
                playerRank.text = "#" + user.pvpRank;
            }
        }));
    }

    public void closeButtonClick()
    {
        GetComponent<Animator>().SetTrigger("SlideBack");
        // Invoke finds Remove by its name string, so renaming that method stops the panel from
        // being destroyed.
        Invoke("Remove", 0.5f);
    }
    public void ShowLeaderIcons()
    {
        GameManager.Instance.alertController.ShowProfileNameAlert();
        Destroy(this.gameObject);
    }
    void Remove()
    {
        Destroy(this.gameObject);
    }
}
