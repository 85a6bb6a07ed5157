/*
 * Drives the live-event trophies screen: an info tab showing the player's trophies, a countdown to
 * the next daily claim, one rewards row per trophy range and a basic rewards row, plus attack and
 * defence battle-log tabs. SetData is the entry point: it stores the event and player data, picks
 * the battle rewards, filters cached logs, fills the info panel, loads the logs and primes
 * RewardsHandler. The server timer's OnCurrentTime event drives ClaimIsReady, which updates the
 * countdown and, once the claim window has passed, pushes the trophy count to the linked daily
 * rows and unsubscribes. A claim restarts the window; PlayButton passes rewards and restrictions
 * to RewardsHandler before opening character selection.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using DG.Tweening;

public class LiveEventTrophiesDetail : MonoBehaviour
{
	public GameObject InfoPanel;
	public GameObject AttackPanel;
	public GameObject DefencePanel;
	public GameObject AttackCell;
	public GameObject DefenceCell;
	public Image InfoTabColor;
	public Image AttackTabColor;
	public Image DefenceTabColor;

	public Image TrophyIcon;

	private LiveEventsInfo liveEventInfo;
	private string LevelCode;
	private LiveEventItem _episodeItem;
	private List<CombatReward> rewardList;
	/// <summary>
	/// Daily rows built by UpdateDailyRewards; SetTrophiesCount links their range checks to
	/// OnTrophiesCountUpdate.
	/// </summary>
	private List<LiveEventRewardsCell> dailyRewards = new List<LiveEventRewardsCell>();

	private PVPBattleInfo[] defenceBattleInfo;
	private PVPBattleInfo[] attackBattleInfo;
	public GameObject noDefenceText;
	public GameObject noAttackText;
	public Text playerTrophies;
	public Text hours;
	public Text mins;
	public Text secs;

	public Transform dailyRewardsContent;
	public LiveEventRewardsCell dailyRewardsCellCache;
	public LiveEventRewardsCell basicRewardsCell;

	public PVPUser pvpEventUserDetails;

	/// <summary>
	/// Invoked with trophies, current time and claim duration; each handler is one daily row's
	/// CheckForDailyRewardCliam.
	/// </summary>
	Action<int, int, int> OnTrophiesCountUpdate;

	ServerTimer serverTimerInstance;
	/// <summary>
	/// Server time of the last daily claim, read from the session's copy of the event when one
	/// exists.
	/// </summary>
	int rewardClaimedTimeStamp;

	/// <summary>
	/// Dims all three tabs to half alpha and hides their panels, then shows the one named by type.
	/// The match is case-sensitive with "info" in lower case; any other string leaves every panel
	/// hidden.
	/// </summary>
	public void SetPanel(string type)
	{
		InfoPanel.SetActive(false);
		AttackPanel.SetActive(false);
		DefencePanel.SetActive(false);
		InfoTabColor.color = new Color(1f, 1f, 1f, 0.5f);
		AttackTabColor.color = new Color(1f, 1f, 1f, 0.5f);
		DefenceTabColor.color = new Color(1f, 1f, 1f, 0.5f);

		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
		switch (type)
		{
			case "Attack":
				AttackPanel.SetActive(true);
				AttackTabColor.color = Color.white;
				break;
			case "Defence":
				DefencePanel.SetActive(true);
				DefenceTabColor.color = Color.white;
				break;
			case "info":
				InfoPanel.SetActive(true);
				InfoTabColor.color = Color.white;
				break;
		}
	}

	public void SetData(LiveEventsInfo cData, int levelNo, LiveEventItem item, bool isReplay, string levelCode, PVPUser ownPvpData)
	{
		pvpEventUserDetails = ownPvpData;
		serverTimerInstance = ServerTimer.Instance;

		liveEventInfo = cData;

		LiveEventsInfo liveEv = SessionDb.DB.GetLiveEventById(liveEventInfo.id);

		if (liveEv != null)
		{
			rewardClaimedTimeStamp = liveEv.rewardClaimedTime;
		}

		// For this arena type the rewards come from BattleReward at the current character level;
		// otherwise they are the arena rewards whose battleId matches levelCode, each used as a
		// CombatReward.
		if (cData.arenaType == "o1038")
		{
			int level = Utility.GetCharacterLevel("o615", true);

			rewardList = cData.BattleReward(level).ToList();
		}
		else
		{
			rewardList = (cData.arenaRewards.Where(entiy => entiy.battleId == levelCode).Select<ArenaRewards, CombatReward>(entiy => entiy)).ToList();
		}

		// Logs are filtered from whatever GameManager holds now; if those arrays are still null at
		// this point, these fields stay null until the later fetch fills them.
		defenceBattleInfo = GameManager.Instance.defenceBattleInfo == null ? null : Array.FindAll(GameManager.Instance.defenceBattleInfo, dl => dl.eventId == cData.id);
		attackBattleInfo = GameManager.Instance.attackBattleInfo == null ? null : Array.FindAll(GameManager.Instance.attackBattleInfo, al => al.eventId == cData.id);
		LevelCode = levelCode;

		_episodeItem = item;

		// Must follow the assignments above, since SetTrophiesCount reads liveEventInfo and
		// pvpEventUserDetails and the basic row reads rewardList.
		SetInfoPanel();
		GetAttackAndDefenceBattleInfo();

		RewardsHandler.Instance.noHeros = liveEventInfo.heroCount;
		RewardsHandler.Instance.battleCode = LevelCode;
		RewardsHandler.Instance.episodeCode = liveEventInfo.id;
	}

	/// <summary>
	/// Subscribes the countdown, shows the score and trophy icon, builds the daily rows, then links
	/// them to OnTrophiesCountUpdate. The ClaimIsReady call just below runs before any row is
	/// linked, so it only draws the timer. If the window has already passed, rows are linked only
	/// after a fresh fetch of user data, so the check uses the updated eventScore; a null user
	/// leaves the rows unlinked and locked.
	/// </summary>
	void SetTrophiesCount()
	{
		serverTimerInstance.OnCurrentTime += ClaimIsReady;
		ClaimIsReady(serverTimerInstance.TimeStamp);

		var game = GameManager.Instance;

		game.pvpUserDetails = pvpEventUserDetails;

		playerTrophies.text = pvpEventUserDetails.eventScore.ToString();

		TrophyIcon.sprite = Utility.GetImageFromPath("Images/LiveEvent/Trophies/trophies big/" + liveEventInfo.GetTrophyRangeId(pvpEventUserDetails.eventScore) + "_1");
		TrophyIcon.SetNativeSize();

		UpdateDailyRewards();

		// remainingTime is duration minus time since the last claim; for example a duration of
		// 86400 with a claim 90000 s ago gives -3600, a passed window.
		var remainingTime = ClaimTime(serverTimerInstance.TimeStamp);

		if (remainingTime < 0)
		{
			AsyncPVPController aPVPController = GameManager.Instance.GetComponent<AsyncPVPController>();

			game.StartCoroutine(aPVPController.GetPvPUserDetails(SKApiHandler.Instance.Username, liveEventInfo.id, (user) =>
			{
				if (user != null)
				{
					game.pvpUserDetails = user;

					pvpEventUserDetails = user;

					playerTrophies.text = user.eventScore.ToString();

					foreach (var cell in dailyRewards)
					{
						OnTrophiesCountUpdate += cell.CheckForDailyRewardCliam;
					}
				}
			}));
		}
		else
		{
			foreach (var cell in dailyRewards)
			{
				OnTrophiesCountUpdate += cell.CheckForDailyRewardCliam;
			}
		}
	}

	void SetInfoPanel()
	{
		SetTrophiesCount();

		// A range of 0 and 0 leaves this row's label empty, and no trophy count can unlock it.
		basicRewardsCell.Initialize(rewardList.ToArray(), -1, 0, 0, 5);
	}

	/// <summary>
	/// One cell per trophyRewards entry, cloned from the template and placed beside it, with each
	/// cell's claim routed to OnClaimedAction. The template is hidden afterwards so only the clones
	/// show.
	/// </summary>
	void UpdateDailyRewards()
	{
		LiveEventRewardsCell cell;
		TrophiesReward trophyReward = null;

		for (int i = 0; i < liveEventInfo.trophyRewards.Length; i++)
		{
			trophyReward = liveEventInfo.trophyRewards[i];

			cell = (Instantiate(dailyRewardsCellCache.gameObject)).GetComponent<LiveEventRewardsCell>();

			cell.Initialize(trophyReward.rewards, rewardClaimedTimeStamp, trophyReward.MinTrophies, trophyReward.MaxTrophies, trophyReward.trophyRangeId);
			cell.transform.SetParent(dailyRewardsCellCache.transform.parent, false);

			cell.OnClaimedAction += OnClaimedAction;

			dailyRewards.Add(cell);
		}

		dailyRewardsCellCache.gameObject.SetActive(false);
	}

	IEnumerator UpdateDailyRewardsCorotine()
	{
		TrophiesReward trophyReward = null;

		for (int i = 0; i < liveEventInfo.trophyRewards.Length; i++)
		{
			trophyReward = liveEventInfo.trophyRewards[i];

			LiveEventRewardsCell cell = Instantiate(dailyRewardsCellCache.gameObject).GetComponent<LiveEventRewardsCell>();
			cell.Initialize(trophyReward.rewards, rewardClaimedTimeStamp, trophyReward.MinTrophies, trophyReward.MaxTrophies, trophyReward.trophyRangeId);
			cell.transform.SetParent(dailyRewardsCellCache.transform.parent, false);

			OnTrophiesCountUpdate += cell.CheckForDailyRewardCliam;

			cell.OnClaimedAction += OnClaimedAction;
		}

		dailyRewardsCellCache.gameObject.SetActive(false);

		yield return null;
	}

	/// <summary>
	/// Each log kind is fetched only when GameManager holds no cached array; the request covers the
	/// last 172800 seconds (48 hours) of server time, passing 2 for defence and 1 for attack. Each
	/// callback caches the full array in GameManager, filters it to this event and renders its tab.
	/// </summary>
	void GetAttackAndDefenceBattleInfo()
	{
		var gameManager = GameManager.Instance;

		AsyncPVPController aPVPController = GameManager.Instance.GetComponent<AsyncPVPController>();

		if (gameManager.defenceBattleInfo == null)
		{
			gameManager.StartCoroutine(aPVPController.GetPvPUserLogs(SKApiHandler.Instance.Username, null, null, 0, ServerTimer.Instance.ServerTimeStamp - 172800, 2, (PVPBattleInfo[] dBattlesInfo) =>
			{
				gameManager.defenceBattleInfo = dBattlesInfo;
				defenceBattleInfo = Array.FindAll(dBattlesInfo, dl => dl.eventId == liveEventInfo.id);

				SetDefenceLogData();
			}));
		}
		else
		{
			SetDefenceLogData();
		}

		if (gameManager.attackBattleInfo == null)
		{
			gameManager.StartCoroutine(aPVPController.GetPvPUserLogs(SKApiHandler.Instance.Username, null, null, 0, ServerTimer.Instance.ServerTimeStamp - 172800, 1, (PVPBattleInfo[] aBattlesInfo) =>
			{
				gameManager.attackBattleInfo = aBattlesInfo;
				attackBattleInfo = Array.FindAll(aBattlesInfo, al => al.eventId == liveEventInfo.id);

				SetAttackLogData();
			}));
		}
		else
		{
			SetAttackLogData();
		}
	}

	/// <summary>
	/// Builds one row per attack log of this event from the AttackCell template; each new row moves
	/// to the front, so the last log in the array ends up on top.
	/// </summary>
	void SetAttackLogData()
	{
		if (attackBattleInfo != null && attackBattleInfo.Length > 0)
		{
			noAttackText.SetActive(false);

			for (int i = 0; i < attackBattleInfo.Length; i++)
			{
				AttackBattleItem item = Instantiate(AttackCell).GetComponent<AttackBattleItem>();
				item.transform.SetParent(AttackCell.transform.parent, false);
				item.gameObject.SetActive(true);

				// The opponent's team list is joined with commas and parsed into myTeamInfo before
				// the row is initialized.
				if (attackBattleInfo[i].opponent.myTeam != null)
				{
					attackBattleInfo[i].opponent.myTeamInfo = Utility.GetTeamFromProtocol(string.Join(",", attackBattleInfo[i].opponent.myTeam));
				}

				// A status of 0 is recorded for every attack; the stored status is read back only
				// for wins and stays null otherwise.
				SessionDb.DB.AddPvPAttackStatusInfo(attackBattleInfo[i].battleId, 0);

				PvPBattleRewardStatus battleRewardStaus = null;

				if (attackBattleInfo[i].battleWinStatus == BattleStatus.Win)
				{
					battleRewardStaus = SessionDb.DB.GetPVPAttackStatusForBattleId(attackBattleInfo[i].battleId);
				}

				item.Init(attackBattleInfo[i], battleRewardStaus);
				item.transform.SetAsFirstSibling();
			}
		}
		else
		{
			noAttackText.SetActive(true);
		}

		// The template is hidden in both branches, so it never shows as an extra row.
		AttackCell.SetActive(false);
	}

	void SetDefenceLogData()
	{
		if (defenceBattleInfo != null && defenceBattleInfo.Length > 0)
		{
			noDefenceText.SetActive(false);

			for (int i = 0; i < defenceBattleInfo.Length; i++)
			{
				DefenceBattleItem item = Instantiate(DefenceCell).GetComponent<DefenceBattleItem>();
				item.transform.SetParent(DefenceCell.transform.parent, false);
				item.gameObject.SetActive(true);

				if (defenceBattleInfo[i].opponent.myTeam != null)
				{
					defenceBattleInfo[i].opponent.myTeamInfo = Utility.GetTeamFromProtocol(string.Join(",", defenceBattleInfo[i].opponent.myTeam));
				}

				// Defence status stores 0 for a win and 1 otherwise, together with the time the
				// battle was played.
				SessionDb.DB.AddPvPDefenceStatusInfo(defenceBattleInfo[i].battleId, defenceBattleInfo[i].battleWinStatus == BattleStatus.Win ? 0 : 1, defenceBattleInfo[i].playedTimeStamp);

				PvPBattleRewardStatus battleRewardStaus = null;

				if (defenceBattleInfo[i].battleWinStatus == BattleStatus.Win)
				{
					battleRewardStaus = SessionDb.DB.GetPVPDefenceStatusForBattleId(defenceBattleInfo[i].battleId);
				}

				// Revenge rewards depend only on the current character level, so every defence row
				// gets the same set.
				var rewards = liveEventInfo.RevengeReward(Utility.GetCharacterLevel("o615", true));

				item.Init(defenceBattleInfo[i], string.Empty, rewards, "PvP_Arena", battleRewardStaus);
				item.transform.SetAsFirstSibling();
			}
		}
		else
		{
			noDefenceText.SetActive(true);
		}

		DefenceCell.SetActive(false);
	}

	public void PlayButton()
	{
		RewardsHandler.Instance.noHeros = liveEventInfo.heroCount;
		RewardsHandler.Instance.battleCode = LevelCode;
		RewardsHandler.Instance.episodeCode = liveEventInfo.id;

		// Rewards with id o1068 get instantReward set to 1 before the list goes to RewardsHandler.
		if (rewardList != null)
		{
			for (int i = 0; i < rewardList.Count; i++)
			{
				if (rewardList[i].id == "o1068")
				{
					rewardList[i].instantReward = 1;
				}
			}
		}

		RewardsHandler.Instance.BattleReward = rewardList;

		// Each restriction sets one RewardsHandler field by its type; a later entry of the same
		// type overwrites an earlier one, and unlisted types are ignored.
		for (int i = 0; i < liveEventInfo.arenaRestriction.Count; i++)
		{
			switch (liveEventInfo.arenaRestriction[i].type)
			{
				case ArenaRestriction.ArenaRestrictionTypes.Race:
					RewardsHandler.Instance.raceType = liveEventInfo.arenaRestriction[i].raceCondition;
					break;
				case ArenaRestriction.ArenaRestrictionTypes.StartRank:
					RewardsHandler.Instance.min_Rank = liveEventInfo.arenaRestriction[i].rankCondition;
					break;
				case ArenaRestriction.ArenaRestrictionTypes.EndRank:
					RewardsHandler.Instance.max_Rank = liveEventInfo.arenaRestriction[i].rankCondition;
					break;
			}
		}

		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Play_Effect);
		_episodeItem.EnableCharacterSelection(null);
	}

	/// <summary>
	/// Handles a claim from any daily row: stamps the claim time on the session's event and on this
	/// screen, subscribes the countdown again so it times the new window, and sends analytics with
	/// the event's character list when one exists.
	/// </summary>
	void OnClaimedAction()
	{
		LiveEventsInfo liveEv = SessionDb.DB.GetLiveEventById(liveEventInfo.id);

		if (liveEv != null)
		{
			liveEv.rewardClaimedTime = serverTimerInstance.TimeStamp;
		}

		rewardClaimedTimeStamp = serverTimerInstance.TimeStamp;

		serverTimerInstance.OnCurrentTime += ClaimIsReady;
		ClaimIsReady(serverTimerInstance.TimeStamp);

		string[] eventCharlist = null;

		if (liveEv != null && liveEv.liveEventCharList != null)
		{
			eventCharlist = liveEv.liveEventCharList.ToArray();
		}

		GameManager.Instance.AsyncPVPControllerInstance.PvPDailyRewardClaimAnalytics("InfoScreen", liveEventInfo.id, eventCharlist);
	}

	void ClaimIsReady(int currentTimeStamp)
	{
		int claimTime = ClaimTime(currentTimeStamp);

		// A passed window shows 00:00:00; once rows are linked and user data exists, it runs each
		// row's range check and stops listening to the timer, so the check fires once per window.
		// Until then it keeps listening.
		if (claimTime < 0)
		{
			claimTime = 0;

			if (OnTrophiesCountUpdate != null && pvpEventUserDetails != null)
			{
				OnTrophiesCountUpdate(pvpEventUserDetails.eventScore, currentTimeStamp, liveEventInfo.dailyRewardClaimDuration);
				ServerTimer.Instance.OnCurrentTime -= ClaimIsReady;
			}
		}

		// Example: 3725 s gives 62 min 5 s; since 62 exceeds 59 this becomes 1 h 2 min, shown as
		// 01:02:05. Hours are not capped, so 100 h prints as 100.
		int minutes = claimTime / 60;
		int seconds = claimTime % 60;

		int hourCount = 0;

		if (minutes > 59)
		{
			hourCount = minutes / 60;
			minutes = minutes % 60;
		}

		hours.text = hourCount.ToString("00");
		mins.text = minutes.ToString("00");
		secs.text = seconds.ToString("00");
	}

	/// <summary>
	/// Unsubscribes from the server timer so it stops calling into a destroyed screen.
	/// </summary>
	void OnDestroy()
	{
		if (serverTimerInstance != null)
		{
			serverTimerInstance.OnCurrentTime -= ClaimIsReady;
		}
	}

	/// <summary>
	/// Seconds left in the claim window; negative once dailyRewardClaimDuration has passed since
	/// rewardClaimedTimeStamp.
	/// </summary>
	int ClaimTime(int currentTimeStamp)
	{
		return (liveEventInfo.dailyRewardClaimDuration - (currentTimeStamp - rewardClaimedTimeStamp));
	}
}
