/*
 * Shows one defence battle in a live-event log and lets the player claim its rewards or take
 * revenge. Init stores the battle, the opponent's team and the stored reward status, then fills
 * the result visuals, one cell per opponent character and one cell per reward. SetStatusUI picks
 * the win, claimed, expired or lost panel from that status, and status 0 also starts a countdown
 * that repeats through Invoke once per second and stores status 2 when it reaches zero. Claiming
 * stores status 1, credits each reward, flies its icon to the HUD and re-reads the status half a
 * second later. A lost battle instead offers revenge, which writes the opponent and ids into
 * shared PvP state and opens character selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DefenceBattleItem : MonoBehaviour
{

    public Text opponentText, nameText, statusText, trophiesCountText, TimerText;
    public Image bg;
    public Sprite greenBgSprite;
    bool isWon;
    PVPBattleInfo battleInfo;
    public GameObject winPanel, lostPanel, Expired;
    CharacterInfo[] enemyInfo;
    public GameObject cell;
    public Image profilePic;
    /// <summary>
    /// Seconds left to claim a won battle's reward; set once in Init and then decremented by the
    /// countdown itself, not re-read from the server clock.
    /// </summary>
    double timeForEvent;
    public Transform trophiesTrans;
    string Type;
	CombatReward[] battleRewards;
	public GameObject claimedObj;

	/// <summary>
	/// Stored claim state for this battle as read by SetStatusUI: null shows the lost panel, 0
	/// claimable, 1 claimed, 2 expired.
	/// </summary>
	PvPBattleRewardStatus statusInfo;
    public GameObject notificationPanel;

	ServerTimer serverTimerInstance;
	string _arenaId;
	float trophiesX;

	public Transform rewardItemCache;
	public Transform content;

    /// <summary>
    /// Call once after instantiating the row; everything is assigned before setUI and SetRewards
    /// run because both read these fields.
    /// </summary>
    public void Init(PVPBattleInfo info, string arenaId, CombatReward[] arenaRewards, string drivenType, PvPBattleRewardStatus _statusInfo)
    {
		battleRewards = arenaRewards; _arenaId = arenaId;
		serverTimerInstance = ServerTimer.Instance;
        isWon = true;
		enemyInfo = info.opponent.myTeamInfo;
        // With no parsed team on the opponent, the team is rebuilt from the battle's own replay
        // data instead.
        if(enemyInfo == null)
        {
            PvPReplayInfo replayInfo = new PvPReplayInfo(info.battleInfo);
            enemyInfo = replayInfo.opponent;
        }
        Type = drivenType;
        statusInfo = _statusInfo;
        if(info.battleWinStatus == BattleStatus.Win)
        {
            isWon = true;
        }
        else
        {
            isWon = false;
           
        }
        battleInfo = info;
		// A missing opponent picture falls back to a fixed default icon.
		if(info.opponent.profilePic != null)
		profilePic.sprite = Utility.GetIconsImage(info.opponent.profilePic);
		else
			profilePic.sprite = Utility.GetIconsImage("o554_1");
        // The claim window ends 86400 seconds after the battle was played: played at 1000 with the
        // server at 1600 gives 86400 - 600 = 85800. An older battle gives zero or less, so the
        // first countdown tick stores it as expired.
        timeForEvent = (info.playedTimeStamp - serverTimerInstance.TimeStamp  + 86400);
        setUI();
		SetRewards();

	}
    /// <summary>
    /// Shows the remaining time, counts down one second, and at zero stores status 2 and redraws
    /// half a second later; otherwise it schedules itself again. OnClickClaim cancels the pending
    /// call.
    /// </summary>
    private void updateLiveEventTimerText()
    {
        if (isWon)
        {
            TimerText.text = TimeCalculation.GetTimerString(timeForEvent);
            timeForEvent--;
            if (timeForEvent <= 0)
            {
                SessionDb.DB.UpdatePvPDefenceStatusInfo(battleInfo.battleId, 2);
                Invoke("ChangeStatusOfReward", 0.5f);
            }
            else
            {
                Invoke("updateLiveEventTimerText", 1);
            }
        }

    }
    
    void setUI()
    {
        setWonUI();
    }

    void setWonUI()
    {
        if (Utility.GetFont() != null)
        {
            opponentText.font = Utility.GetFont();
            nameText.font = Utility.GetFont();
            statusText.font = Utility.GetFont();
        }

        // Notification rows place the trophy count 20 units further right than other rows.
        if(Type == "Notification")
        {
            trophiesTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(240, -108);
        }
        else
        {
            trophiesTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(220, -108);
        }

        // The lost text is the default; a win replaces it with green text, a dark green outline
        // and the green background.
        statusText.text = LocalizationManager.Instance.GetText("youLost");
        if (isWon)
        {
            bg.sprite = greenBgSprite;
            statusText.text = LocalizationManager.Instance.GetText("youWon");
            statusText.color = new Color(0, 1, 0, 1);
            statusText.GetComponent<Outline>().effectColor = new Color(9f/255f, 87f/255f, 45f/255f);
        }

        trophiesCountText.text = battleInfo.trophies.ToString();
		opponentText.text = battleInfo.opponent.name;
		nameText.text = SessionDb.DB.ProfileName;
        SetEnemyUI();
        SetStatusUI();
    }

    private void SetEnemyUI()
    {
        // Clones the template once per opponent character into the template's parent and then
        // hides the template; a null or empty team only hides it.
        if (enemyInfo != null && enemyInfo.Length > 0)
        {
            for (int i = 0; i < (enemyInfo.Length); i++)
            {

                OpponentCharacterCell cellPanel = Instantiate(cell).GetComponent<OpponentCharacterCell>();
                cellPanel.transform.SetParent(cell.transform.parent, false);
                cellPanel.SetData(enemyInfo[i]);
                cellPanel.gameObject.SetActive(true);
            }
        }
        cell.SetActive(false);
    }

    public void RevangeButtonClick()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        // Won battles only play the tap sound; the revenge flow is for lost battles.
        if (isWon == true)
        {
            return;
        }

        revangeClick();
    }

    void revangeClick()
    {
        // The cooldown applies only when this player was the latest to play the battle. With
        // revengeCoolDown 3600, played at 1000 and the server at 2000, 2600 seconds remain and an
        // alert is shown instead of revenge; a played timestamp of 0 skips the check.
        if (battleInfo.latestPlayer == SKApiHandler.Instance.Username)
        {
            ArenaInfo arenaInfo = GameDb.DB.GetArenaById(battleInfo.arenaId);
            int coolDown = arenaInfo.revengeCoolDown - (serverTimerInstance.TimeStamp - battleInfo.playedTimeStamp);
            if (battleInfo.playedTimeStamp > 0 && coolDown > 0)
            {
                string timeString = TimeCalculation.ConvertSecToString(coolDown);
                GameManager.Instance.alertController.ShowCommonAlert(LocalizationManager.Instance.GetText("revengeCooldown"), timeString + " " + LocalizationManager.Instance.GetText("revengeAgain"), AlertType.NormalOkAlert);
                return;
            }
        }
        PlaySoundManager.Instance.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        ShowRevengeCharacterSelection(battleInfo.opponent);
        // From the notification popup the whole panel is destroyed once the selection screen has
        // been requested.
        if (Type == "Notification")
        {
            Destroy(notificationPanel.gameObject);
        }
    }

	/// <summary>
	/// Writes the arena and battle ids to UILocalStatus and sets the opponent as both revenge
	/// target and PvP opponent on the shared controller before the arena character selection screen
	/// is created.
	/// </summary>
	void ShowRevengeCharacterSelection(PVPUser pvpUser)
	{
        RewardsHandler.Instance.episodeCode = _arenaId;
		UIManager.Instance.SceneLoading(true);
		UILocalStatus.SetCurrentArenaCode(battleInfo.arenaId);
		UILocalStatus.SetRevengeId(battleInfo.arenaId);
		UILocalStatus.SetBattleId(battleInfo.battleId);

        GameManager.Instance.AsyncPVPControllerInstance.revangeUser = pvpUser;
        GameManager.Instance.AsyncPVPControllerInstance.pvpOpponent = pvpUser;
        GameManager.Instance.CombatType = CombatGamePlayType.AsynchronousPVP;
        UIManager.Instance.CreateScreen("CharacterSelection/CharacterSelectionArena", true, true);
    }
    
	IEnumerator ShowRevange(PVPUser pvpUser)
	{
		yield return null;
		UILocalStatus.SetCurrentArenaCode(battleInfo.eventId);
		UILocalStatus.SetRevengeId(battleInfo.eventId);
		UILocalStatus.SetBattleId(battleInfo.battleId);

		GameManager.Instance.AsyncPVPControllerInstance.revangeUser = pvpUser;
		GameManager.Instance.AsyncPVPControllerInstance.pvpOpponent = pvpUser;
		GameManager.Instance.CombatType = CombatGamePlayType.AsynchronousPVP;

		ScreenTraceClass screen = new ScreenTraceClass();
		screen.Path = "LiveEvents/LiveEventsPanel";
		screen.IsLoadFromResources = true;
		UIManager.Instance.NavigationControllerInstance.LoadScreen(screen, true, true);

	}

	/// <summary>
	/// claimStarted blocks repeated taps, so each row credits its rewards at most once.
	/// </summary>
	public void OnClickClaim() {

        if (claimStarted)
        {
            return;
        }
        claimStarted = true;
        // Stopping the countdown first keeps a pending tick from storing status 2 over the claim.
        CancelInvoke("updateLiveEventTimerText");
        // Stays null when the arena or its character list is missing, and the analytics call then
        // receives null.
        string[] charArray = null;
        ArenaInfo arenaInfo = SessionDb.DB.GetArenaById(battleInfo.arenaId);
        if (arenaInfo != null && arenaInfo.liveEventCharList != null)
        {
            charArray = arenaInfo.liveEventCharList.ToArray();
        }
        GameManager.Instance.AsyncPVPControllerInstance.PvPDefenceClaimAnalytics(Type, battleInfo.eventId, charArray);

        SessionDb.DB.UpdatePvPDefenceStatusInfo(battleInfo.battleId, 1);
		OnClaimClickAction();
		// The panel switch waits half a second, while the reward icons start flying.
		Invoke("ChangeStatusOfReward", 0.5f);
	}
	/// <summary>
	/// Re-reads the stored status and redraws the panels; the claim path and the expiry path both
	/// end here.
	/// </summary>
	void ChangeStatusOfReward()
	{
		statusInfo = SessionDb.DB.GetPVPDefenceStatusForBattleId(battleInfo.battleId);
		SetStatusUI();
	}
	void OnDestroy()
	{
		// Removes the OnDisplayTimer handler from the server timer before this object goes away.
		if(serverTimerInstance != null)
		{
			serverTimerInstance.OnCurrentTime -= OnDisplayTimer;
		}
	}

	void SetStatusUI()
	{
		// Every panel is hidden first so exactly one is visible afterwards; a status other than 0,
		// 1 or 2 leaves all four hidden.
		winPanel.SetActive(false);
		
		lostPanel.SetActive(false);
		Expired.SetActive(false);
		claimedObj.SetActive(false);
		if(statusInfo == null) {
			lostPanel.SetActive(true);
			return;
		}

		switch(statusInfo.status) {
			case 0: winPanel.SetActive(true);
				updateLiveEventTimerText();
				break;					
			case 1: claimedObj.SetActive(true); break;
			case 2: 
                    Expired.SetActive(true);
				break;
		}
	}

	void OnDiceClaimed(string code)
	{
		SessionDb.DB.UpdatePvPDefenceStatusInfo(battleInfo.battleId, 1);
		statusInfo = SessionDb.DB.GetPVPDefenceStatusForBattleId(battleInfo.battleId);
		SetStatusUI();

	}

	void OnDisplayTimer(int currentTimeStamp)
	{
		int remainingSec = RemainingTime(currentTimeStamp);
		if(remainingSec > 0) {
        	TimerText.text = remainingSec.ToString();
		}
		else
		{
			serverTimerInstance.OnCurrentTime -= OnDisplayTimer;
			Expired.SetActive(true);
			SessionDb.DB.UpdatePvPDefenceStatusInfo(battleInfo.battleId, 2);
			statusInfo = SessionDb.DB.GetPVPDefenceStatusForBattleId(battleInfo.battleId);
			SetStatusUI();
		}

	}
	int RemainingTime(int currentTimeStamp)
	{
		return 86400 - (currentTimeStamp - battleInfo.playedTimeStamp);
	}
	
	/// <summary>
	/// Builds one cell per reward from the hidden template and keeps each cell's icon in
	/// rewardImages at the same index, so the claim can pair reward i with icon i for its
	/// animation.
	/// </summary>
	private void SetRewards()
	{
		combatRewards = battleRewards;
		rewardImages = new Image[combatRewards.Length];
		for (int i = 0; i < combatRewards.Length; i++)
		{
			CombatReward reward = combatRewards[i];
			// A reward in category oc88 with no id is given a random token code before its icon is
			// looked up.
			if (reward.categoryCode == "oc88" && string.IsNullOrEmpty(reward.id))
			{
				reward.id = Utility.GetRandomTokenCode();
			}
			GameObject rewardCell = GameObject.Instantiate(rewardItemCache.gameObject);
			// The icon sprite name is the reward id with an _1 suffix.
			rewardCell.transform.Find("Icon").GetComponent<Image>().sprite = Utility.GetIconsImage(reward.id + "_1");
			rewardCell.transform.Find("Count").GetComponent<Text>().text = reward.rewardCount.ToString();
			rewardCell.transform.Find("Icon").GetComponent<Image>().SetNativeSize();
			rewardCell.SetActive(true);
			rewardImages[i] = rewardCell.transform.Find("Icon").GetComponent<Image>();
			rewardCell.transform.SetParent(rewardItemCache.parent, false);
		}
	}
	private void OnClaimClickAction()
	{
		for (int i = 0; i < combatRewards.Length; i++)
		{
			AddRewardToSession(combatRewards[i].id, combatRewards[i].rewardCount, rewardImages[i]);

		}
	}

	 Image[] rewardImages;
	CombatReward[] combatRewards;
	bool claimStarted;

	/// <summary>
	/// Credits one reward by its object code and starts its fly animation; a code not listed is
	/// neither credited nor animated.
	/// </summary>
	void AddRewardToSession(string objectCode, int count, Image rewardIcon)
	{
		switch (objectCode)
		{
			case "o1070": //Coins
				SessionDb.DB.currency.Add(CurrencyType.Coins, count);
				ShowAnimation(Destination.Coins, count, rewardIcon);
				break;
			case "o1069": //Gems
				SessionDb.DB.currency.Add(CurrencyType.Gems, count);
				ShowAnimation(Destination.Gems, count, rewardIcon);
				break;
			case "o1068": //Xp
				Utility.UpdateCharacterXp("o615", count, true, true);
				ShowAnimation(Destination.Xp, count, rewardIcon);
				break;
			case "o1445":
			case "o1444":
			case "o1442":
			case "o1441":
			case "o1443": //Tokens
				SessionDb.DB.AddToken(objectCode, count);
				ShowAnimation(Destination.Characters, count, rewardIcon);
				break;
		}
	}

	/// <summary>
	/// Parents the flying reward under the HUD's TopHUD when a HUD exists, otherwise under the
	/// canvas child Level (moved to the front) when the canvas has children, otherwise under the
	/// canvas itself.
	/// </summary>
	void ShowAnimation(Destination destination, int count, Image rewardIcon)
	{
		GameObject movableReward = Instantiate(Resources.Load("Prefabs/UI/DailyReward/MovableReward")) as GameObject;
		if (UIManager.Instance.HudControllerInstance != null)
		{
			movableReward.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform, false);
		}
		else
		{
			if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
			{
				GameObject game = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
				movableReward.transform.SetParent(game.transform, false);
				game.transform.SetAsLastSibling();
			}
			else
			{
				movableReward.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
			}
		}

		movableReward.transform.SetAsFirstSibling();
		movableReward.transform.localScale = Vector3.one;
		movableReward.transform.localPosition = Vector3.zero;
		// The flight starts from the claimed cell's icon and sprite and heads for the given
		// destination.
		movableReward.GetComponent<MoveRewardsOnCurve>().Init(rewardIcon.sprite, rewardIcon.gameObject, destination, count, null, false);
		// The reward bars at the top of the HUD are hidden two seconds after each animation
		// starts.
		Invoke("RemoveHUD", 2);
	}

	void RemoveHUD()
	{
		// Each tagged bar is hidden only if an object with that tag exists.
		if (GameObject.FindWithTag("RewardTopXp") != null)
		{
			GameObject.FindWithTag("RewardTopXp").GetComponent<RewardTopXp>().HideRewardTopXpHUD();
		}
		if (GameObject.FindWithTag("RewardTop") != null)
		{
			GameObject.FindWithTag("RewardTop").GetComponent<RewardTop>().HideRewardTopHUD();
		}
	}
}
