/*
 * Shows a single live event: its chapters, its rewards, its claim and play buttons and a
 * countdown. OnEnable loads the player's record of the event from SessionDb, falling back to
 * GameDb, and the event definition from GameDb. It then clones one ChapterCell per chapter and one
 * reward cell per arena reward from template objects, and hides the templates. A repeating
 * one-second timer counts down first to the event start and then to its end. When the end passes,
 * the timer sets a status and may destroy this object. OnClickClaim marks the reward as collected
 * and opens the victory rewards screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class LiveEventChapters : MonoBehaviour
{
	public Text title;

	public Text timerText;

	public GameObject chapterItems;

	public GameObject claimbutton;

	public GameObject infoButton;

	public GameObject playButton;

	/// <summary>
	/// info holds the player's progress (won battles, collected flag); gameInfo holds the event
	/// definition (rewards, dates).
	/// </summary>
	private LiveEventsInfo info;

	private LiveEventsInfo gameInfo;

	private bool isContainsLeaderboard;

	private double leftTime;

	public Image eventIcon;

	private EventStatus eventStatus;

	/// <summary>
	/// Running count of battles in the chapters built so far. Each chapter cell receives the value
	/// from before its own battles were added.
	/// </summary>
	private int totalStars;

	/// <summary>
	/// Running count of won battles, including those of the chapter being built.
	/// </summary>
	private int gettingStars;

	private int battleCount = 0;

	public GameObject RewardCellCache;

	/// <summary>
	/// Seconds until the event starts. leftTime holds the seconds until it ends.
	/// </summary>
	private double leftTime1;

	private bool isStart;
	private void OnEnable ()
	{

		info = SessionDb.DB.GetLiveEventById (RewardsHandler.Instance.episodeCode);
		gameInfo = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
		if (info == null) {
			info = GameDb.DB.GetLiveEventById (RewardsHandler.Instance.episodeCode);
		}
		timerText.text = info.eventStartDate;
		RewardsHandler.Instance.battleCode = string.Empty;
		// Chapters must be built in list order, because the star counts passed to each cell are
		// cumulative.
		for (int i = 0; i < info.chapterStatsList.Count; i++) {
			InitializeLevels (info.chapterStatsList [i].chapterBattlesList, info.id, info.chapterStatsList [i].chapterName.ToString ());
		}
		//Show Rewards
		SetRewards (gameInfo.arenaRewards.ToArray());
		if (info != null && info.isRewardCollected) {
			claimbutton.transform.GetComponent<Button>().interactable = false;
		}

		SetButtonStatus (info);
		chapterItems.SetActive (false);
		UIManager.Instance.SceneLoading (false);

		string time1 = gameInfo.eventStartDate;
		string time2 = gameInfo.timeForEvent;
		setTimerNew (time1, time2);

		//set banner for event
		if (info.id == "o1110") {
			eventIcon.sprite = Utility.GetIconsImage (info.id+"_1");
			eventIcon.transform.gameObject.SetActive (true);
			eventIcon.SetNativeSize ();
		}
	}

	/// <summary>
	/// Both buttons are hidden first. Claim appears when the reward was collected (disabled) or
	/// when every battle is won; play appears whenever that final-stage case does not apply. For
	/// example, 5 of 5 won and not collected shows claim only, while 3 of 5 won shows play only.
	/// </summary>
	private void SetButtonStatus(LiveEventsInfo sessionInfo)
	{
		claimbutton.SetActive (false);
		playButton.SetActive (false);
		bool finalStage = false;

		if (sessionInfo != null)
		{
			if (sessionInfo.isRewardCollected) {
				claimbutton.SetActive (true);
				claimbutton.transform.GetComponent<Button> ().interactable = false;
			} else if (sessionInfo.totalWonCount == sessionInfo.BattleStat.Count) {
				claimbutton.SetActive (true);
				finalStage = true;
			}
			if (!finalStage) {
				if ((sessionInfo.totalWonCount != sessionInfo.BattleStat.Count) && (sessionInfo.heroTeam != null && sessionInfo.heroTeam.Count > 0)) {
					playButton.SetActive (true);
				} else {
					playButton.SetActive (true);
				}
			}
		} else {
			playButton.SetActive (true);
		}
	}

	/// <summary>
	/// For example, chapters of 3 and 4 battles with 2 and 1 won: the first cell gets total 0 and
	/// earned 2, and the second gets total 3 and earned 3. battleCount increases for every chapter
	/// from the first one with an earned star onward.
	/// </summary>
	private void InitializeLevels(List<string> chaptersList, string id, string name)
	{
		bool isLock = false;
		gettingStars += ChapterStars (chaptersList);
		if (gettingStars > 0) {
			battleCount++;
		}
		ChapterCell cell = Instantiate (chapterItems).GetComponent<ChapterCell> ();
		cell.transform.SetParent (chapterItems.transform.parent, false);
		cell.InIt (chaptersList, id, name, isLock, totalStars,gettingStars);
		totalStars += chaptersList.Count;
	}

	/// <summary>
	/// Counts each battle with a positive star value as one, however many stars it has.
	/// </summary>
	private int ChapterStars(List<string> battleIds)
	{
		int totalStars = 0;
		for (int i = 0; i < battleIds.Count; i++) {
			CombatStat temp = info.BattleStat.Find (a => a.id == battleIds [i]);
			int stars = 0;
			if (temp.stars > 0) {
				stars = 1;
			} else if (stars == -1) {
				stars = 0;
			}
			totalStars += stars;
		}
		return totalStars;
	}

	void SetRewards(CombatReward[] rewardArray)
	{
		for (int i= 0; i < rewardArray.Length; i++) {
			TSRewardCell cell = (GameObject.Instantiate (RewardCellCache) as GameObject).GetComponent<TSRewardCell>();
			cell.transform.SetParent (RewardCellCache.transform.parent, false);
			cell.Init (rewardArray[i], false, false, false);
		}
		RewardCellCache.SetActive (false);
	}

	public void PlayBattle()
	{
		UIManager.Instance.CreateScreen ("LiveEvents/NewLiveEvent/LiveEventCharacterSelection2", true, true);
	}

	/// <summary>
	/// Every reward gets instantReward set to 1 and the event is marked collected before the
	/// rewards and the event id are handed to RewardsHandler. The rewards screen goes under the
	/// canvas's "Level" child when the canvas has children, and the HUD is hidden.
	/// </summary>
	public void OnClickClaim()
	{
		CombatReward[] rewardArray = gameInfo.arenaRewards.ToArray ();
		for (int i = 0; i < rewardArray.Length; i++) {
			rewardArray [i].instantReward = 1;
		}
		info.isRewardCollected = true;
		claimbutton.transform.GetComponent<Button>().interactable = false;
		RewardsHandler.Instance.BattleReward = rewardArray.ToList();
		RewardsHandler.Instance.liveEventId = gameInfo.id;
		GameObject landingPrefab = GameObject.Instantiate(Resources.Load("Prefabs/UI/BattleOver/BattleVictoryRewards")) as GameObject;
		if (UIManager.Instance.CanvasInstance.transform.childCount > 0) {
			GameObject temp = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
			landingPrefab.transform.SetParent (temp.transform, false);
			temp.transform.SetAsLastSibling ();
		} else
			landingPrefab.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
		landingPrefab.transform.localScale = Vector3.one;
		landingPrefab.transform.localPosition = Vector3.zero;
		landingPrefab.transform.GetComponent<BattleRewards>().SetData(false);
		UIManager.Instance.HudControllerInstance.transform.gameObject.SetActive (false);
		SessionDb.DB.isLiveRewardClaimed = true;
	}

	/// <summary>
	/// A positive time to start means the start countdown is shown first. The text is updated at
	/// once, then every second.
	/// </summary>
	private void setTimerNew(string timeForEvent, string timeForEndEvent)
	{
		leftTime1 = TimeCalculation.GetTotalRemainingSeconds(timeForEvent);
		if(leftTime1 > 0)
		{
			isStart = true;
		}
		else
		{
			isStart = false;
		}
		leftTime = TimeCalculation.GetTotalRemainingSeconds(timeForEndEvent);
		updateTimerText();
		InvokeRepeating("updateTimerText", 1f , 1f);
	}

	/// <summary>
	/// Counts of one day or more show only whole days. For example, 90061 s shows "1 Day" and 3725
	/// s shows "01:02:05".
	/// </summary>
	void updateTimerText()
	{
		TimeSpan t;
		if(isStart)
		{
			t = TimeSpan.FromSeconds(leftTime1);
		}
		else
		{
			t = TimeSpan.FromSeconds(leftTime);
		}
		int day = t.Days;

		string hours = t.Hours.ToString();
		string minutes = t.Minutes.ToString();
		string seconds = t.Seconds.ToString();

		string timerString =string.Empty;

		bool isExpired = false;

		if (hours.Length == 1)
			hours =  "0" + hours;
		if (minutes.Length == 1)
			minutes =  "0" + minutes;
		if (seconds.Length == 1)
			seconds =  "0" + seconds;
		if(day > 0)
		{
			if(day == 1)
			{
				timerString = "1 Day";
			}
			else
			{
				timerString =  day.ToString() + " Days";
			}
		}
		else
		{
			timerString =  hours + ":" + minutes + ":" + seconds;
		}
		// Less than one second left on the end countdown marks the event as expired.
		if (leftTime < 1) {
			isExpired = true;
		}

		// Both counters count down; once the start is reached the end countdown is shown.
		leftTime--;
		leftTime1--;
		if (isStart && leftTime1 <= 0) {
			isStart = false;
		}
		// On expiry the status becomes CompletedExpired, NotCompletedExpired or RewardClaimed. The
		// object is destroyed unless the reward was claimed, and the timer stops either way.
		if (isExpired) {
			#region Expired
			if (Utility.IsLiveEventCompleted(info.id)) {
				eventStatus = EventStatus.CompletedExpired;
			} else {
				eventStatus = EventStatus.NotCompletedExpired;
			}

			timerText.text = LocalizationManager.Instance.GetText ("expired");
			if (!Utility.IsLiveEventCompleted (info.id)) {
				eventStatus = EventStatus.NotCompletedExpired;
			}
			else if (Utility.IsLiveEventRewardCollected (info.id)) {
				eventStatus = EventStatus.RewardClaimed;
				timerText.text = LocalizationManager.Instance.GetText ("expired");
			}
			else {
				eventStatus = EventStatus.CompletedExpired;
				timerText.text = LocalizationManager.Instance.GetText ("expired");
			}

			if (eventStatus == EventStatus.NotCompletedExpired) {
				Destroy (gameObject);
			}
			else if (eventStatus == EventStatus.CompletedExpired) {
				Destroy (gameObject);
			}
			CancelInvoke ("updateTimerText");
			#endregion
		}else if(leftTime < 0){
			CancelInvoke ("updateTimerText");
			timerText.gameObject.SetActive (false);
			timerText.transform.parent.gameObject.SetActive (false);

		} else {
			eventStatus = EventStatus.Running;
			// While running, the label reads start time before the start and end time after it.
			if(isStart)
			{
				timerText.text = LocalizationManager.Instance.GetText ("startTime")+ ": " + timerString;
			}
			else
			{
				timerText.text = LocalizationManager.Instance.GetText ("endTime")+ ": " + timerString;
			}
		}
	}

	private enum EventStatus{
		Running,		
		NotCompletedExpired,
		CompletedExpired,
		RewardClaimed,
	}
}
