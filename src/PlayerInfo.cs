/*
 * Profile popup that fills its fields once in Start: the XP bar and level, story-mode, live-event
 * and PvP win ratios, and the profile picture and name. The story-mode ratio uses GameDb and
 * SessionDb. The live-event and PvP ratios use SessionDb. The PvP rank comes later from an
 * AsyncPVPController coroutine whose callback reveals the rank container that Awake hid. The popup
 * slides in through the Animator "Slide" trigger with a pop-up sound. closeButtonClick plays
 * "SlideBack", and Remove and ShowLeaderIcons destroy the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

public class PlayerInfo : MonoBehaviour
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

	public Transform XPBarTransform;
    public Text playerName;

    // Use this for initialization
    void Awake()
    {
        playerRank.transform.parent.gameObject.SetActive(false);
    }

    void Start()
    {
        setPlayerData();
        setStoryModeData();
        setLiveEventData();
        setPVPData();
        setPVPBattlesData();
        // The picture and the profile name are both applied only when profilePic is non-empty.
        if (SessionDb.DB.profilePic != string.Empty)
        {
            this.playerIcon.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);
            this.playerName.text = SessionDb.DB.ProfileName;
        }

        this.GetComponent<Animator>().SetTrigger("Slide");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
    }

    private void setPlayerData()
    {
        int playerLevel = Utility.GetCharacterLevel("o615", true);
        int currentLevelXp = Utility.GetCharacterXp("o615", true);
        int levelXpThreshold = Utility.GetCharacterLevelXp(playerLevel + 1);

        // The fill is the fraction of the next level's XP reached, or 0 when the threshold is 0.
        // For example, 150 of 300 gives 0.5.
        float fillAmount = levelXpThreshold != 0 ? (float)currentLevelXp / (float)levelXpThreshold : levelXpThreshold;

		if (fillAmount >= 1)
		{
			// A fill of 1 or more pins the bar at its full position.
			this.XPBarTransform.localPosition = Vector3.zero;
			
		}
		else
		{
			// The bar slides from -492 (empty) to 0 (full), so a fill of 0.5 places it at -246.
			this.XPBarTransform.localPosition = new Vector3(-492 + (fillAmount * 492), 0, 0);
		}

		this.playerLevelText.text = playerLevel.ToString();
		
		this.xpCountText.text = currentLevelXp + "/" + levelXpThreshold;


    }

    private void setStoryModeData()
    {
        int totalBattles = GameDb.DB.combats.Count;

        // Normal and hard episode wins are added together and compared against every combat in
        // GameDb.
        int wonBattlesCount = SessionDb.DB.GetEpisodeWonBattlesCount() + SessionDb.DB.GetEpisodeHardBattlesCount();

        // CeilToInt rounds up, so 1 win of 3 battles shows 34.
        int percentage = Mathf.CeilToInt((float)wonBattlesCount / totalBattles * 100);

        storymodeTotalBattles.text = wonBattlesCount + "/" + totalBattles;

        storyModePercentage.text = percentage.ToString();

    }

    private void setLiveEventData()
    {
        List<LiveEventsInfo> data = SessionDb.DB.GetAllLiveEvents().Where(entity => entity.arenaType == "o1040").ToList();

        int totalbattles =0;
        int winbattles = 0;

        int percentage = 0;

        if (data != null && data.Count > 0)
        {
            // A battle counts when its stars are 0 or more, and each event's own eventStar adds
            // one more. Wins use the same sources but need stars above 0.
            totalbattles = data.Where(entity => entity.BattleStat != null).Select(entity => entity.BattleStat.Where(data1 => data1.stars >= 0).ToList().Count).ToList().Sum();

            totalbattles = totalbattles + data.Where(entity => entity.eventStar >= 0).ToList().Count;

            if (totalbattles > 0)
            {
                winbattles = data.Where(entity => entity.BattleStat != null).Select(entity => entity.BattleStat.Where(data1 => data1.stars > 0).ToList().Count).ToList().Sum();

                winbattles = winbattles + data.Where(entity => entity.eventStar > 0).ToList().Count;
            }
        }

        percentage = Mathf.CeilToInt((float)winbattles / totalbattles * 100);
        if (percentage< 0)
        {
            percentage = 0;
        }
        liveEventTotalBattles.text = winbattles + "/" + totalbattles;

        liveEventPercentage.text = percentage.ToString();


    }

    private void setPVPData()
    {
        List<LiveEventsInfo> data = SessionDb.DB.GetAllLiveEvents().Where(entity => entity.arenaType == "o1038").ToList();

        int totalbattles = 0;
        int winbattles = 0;

        int percentage = 0;
        if (data != null && data.Count > 0)
        {
            // PvP totals sum totalPlayedCount and totalWonCount over all arena events of this
            // type. Wins are read only when something was played.
            totalbattles = totalbattles + data.Select(entity => entity.totalPlayedCount).ToList().Sum();

            if (totalbattles > 0)
            {
                winbattles = winbattles + data.Select(entity => entity.totalWonCount).ToList().Sum();
            }
        }

        percentage = Mathf.CeilToInt((float)winbattles / totalbattles * 100);
        if (percentage < 0)
        {
            percentage = 0;
        }
        pvpmodeTotalBattles.text = winbattles + "/" + totalbattles;

        pvpModePercentage.text = percentage.ToString();

    }

	void setPVPBattlesData()
	{
        AsyncPVPController apvpController =  GameManager.Instance.GetComponent<AsyncPVPController>();

        // The coroutine runs on this component, and the callback fires after Start has finished. A
        // null user changes nothing.
        StartCoroutine(apvpController.GetPvPUserDetails(SKApiHandler.Instance.Username,null,(user) => {
            if (user != null)
            {
                int totalbattles =user.lossBattle +user.winBattles;
                
                int percentage = totalbattles != 0 ? Mathf.CeilToInt((float)user.winBattles / totalbattles * 100) : 0;
                if (percentage < 0)
                {
                    percentage = 0;
                }
		        // The rank container appears only for a positive rank, but the "#" text is set in
		        // every case.
		        if (user.pvpRank > 0)
		        {
		            playerRank.transform.parent.gameObject.SetActive(true);					
		        }
		        playerRank.text = "#" +user.pvpRank;				
                
            }
        }));

	}

    public void closeButtonClick()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        this.GetComponent<Animator>().SetTrigger("SlideBack");
    }

    /// <summary>
    /// Shows the profile-name alert, then destroys this popup immediately, with no slide-back
    /// animation.
    /// </summary>
    public void ShowLeaderIcons()
    {
        GameManager.Instance.alertController.ShowProfileNameAlert();
        Destroy(this.gameObject);
    }
    private void Remove()
    {
        Destroy(this.gameObject);
    }
}
