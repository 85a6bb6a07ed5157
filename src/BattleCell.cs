/*
 * Shows one battle in a live-event chapter as a locked, unlocked or completed tile with its
 * one-based number and star count, and, on tap, hands the battle's rewards and codes to
 * RewardsHandler before opening the character selection screen. Init also seeds RewardsHandler
 * with the first open, uncompleted battle it sees while no battle code is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class BattleCell : MonoBehaviour
{

	public Text numberUnlock;
	public Text numberCompleted;
	public Text numberLock;
	public GameObject locked;
	public GameObject unlocked;
	public GameObject completed;
	public GameObject oneStars;
	public GameObject twoStars;
	public GameObject threeStars;

	string id;
	string _liveEventId;
	int battleNode;

	List<CombatReward> rewards;

	public void Init(string liveEventId, string battleId, bool isLocked, int starCount, int battleNo, bool _completed = false)
	{
		// The caller passes a zero-based index, so index 0 is shown as "1" and stored as battle
		// node 1.
		battleNo = battleNo + 1;
		battleNode = battleNo;
		numberUnlock.text = battleNo.ToString();
		numberCompleted.text = battleNo.ToString();
		numberLock.text = battleNo.ToString();
		this.id = battleId;
		this._liveEventId = liveEventId;
		CombatInfo info = GameDb.DB.GetCombatById(battleId);
		rewards = info.rewards.ToList();

		if (isLocked)
		{
			unlocked.SetActive(false);
			locked.SetActive(true);
			completed.SetActive(false);

		}
		else
		{
			if (!_completed)
			{
				unlocked.SetActive(true);
				locked.SetActive(false);
				completed.SetActive(false);
				// Only the first open, uncompleted cell to run Init while battleCode is empty
				// fills the handler; later cells leave it as set.
				if (RewardsHandler.Instance.battleCode == string.Empty)
				{
					RewardsHandler.Instance.BattleReward = rewards;
					RewardsHandler.Instance.battleCode = this.id;
					RewardsHandler.Instance.episodeCode = _liveEventId;
					RewardsHandler.Instance.isBattleSelection = false;
				}
			}
		}
		// Locked wins over completed: a locked battle that has stars still shows the locked tile.
		if (_completed && !isLocked)
		{
			unlocked.SetActive(false);
			locked.SetActive(false);
			completed.SetActive(true);
		}

		SetStar(starCount);

	}

	/// <summary>
	/// Hides all three star groups first, so any count outside 1 to 3 shows none.
	/// </summary>
	void SetStar(int count)
	{
		int val = count;
		oneStars.SetActive(false);
		twoStars.SetActive(false);
		threeStars.SetActive(false);
		switch (val)
		{
			case 1:
				oneStars.SetActive(true);
				break;
			case 2:
				twoStars.SetActive(true);
				break;
			case 3:
				threeStars.SetActive(true);
				break;

		}
	}

	public void OnClickSelectionScreen()
	{

		// The shared handler is overwritten on every tap, so the last tapped battle decides the
		// rewards and codes used by the selection screen.
		SessionDb.DB.liveEventBattleNode = battleNode;
		RewardsHandler.Instance.BattleReward = rewards;
		RewardsHandler.Instance.battleCode = this.id;
		RewardsHandler.Instance.episodeCode = _liveEventId;
		RewardsHandler.Instance.isBattleSelection = false;
		UIManager.Instance.CreateScreen("LiveEvents/NewLiveEvent/LiveEventCharacterSelection2", true);


	}


}
