/*
 * Builds one chapter of a live event: it clones a template battle cell for each battle id, works
 * out which battles are open from their saved stars, and shows the chapter's earned stars against
 * its maximum and the stars needed to unlock it. Event data is read from the session first and
 * from the game data otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChapterCell : MonoBehaviour
{

	public Text chapterName;
	public Text totalStar;
	public Text unlockStars;
	public GameObject battleCell;
	public GameObject Locked;
	LiveEventsInfo info;

	int totalStarcount;
	int completedStar;
	int uTotalStarcount;
	int uCompletedStar;

	bool _locked;

	public void InIt(List<string> battles, string eventId, string name, bool isLocked, int totalStars, int ChapterStars)
	{
		chapterName.text = LocalizationManager.Instance.GetText("chapter") + name;
		info = SessionDb.DB.GetLiveEventById(eventId);
		if (info == null)
		{
			info = GameDb.DB.GetLiveEventById(eventId);
		}
		_locked = isLocked;
		uTotalStarcount = totalStars;
		uCompletedStar = ChapterStars;
		// The chapter is locked whenever fewer unlock stars are held than required, e.g. 4 of 6,
		// even if isLocked was false.
		if (uCompletedStar < uTotalStarcount)
		{
			_locked = true;
			Locked.SetActive(true);
		}
		InitializeBattles(battles, eventId);
	}

	/// <summary>
	/// Every battle counts for three stars, so five battles give a maximum of 15.
	/// </summary>
	void InitializeBattles(List<string> chaptersList, string id)
	{
		// Despite its name, this turns true at the first battle with no stars; every battle after
		// it is locked. For stars 3, 0, 2: the first is open, the second is open and sets the
		// flag, the third is locked.
		bool isLastBattleCompleted = false;
		totalStarcount = chaptersList.Count * 3;
		completedStar = 0;
		for (int i = 0; i < chaptersList.Count; i++)
		{
			BattleCell cell = Instantiate(battleCell).GetComponent<BattleCell>();
			cell.transform.SetParent(battleCell.transform.parent, false);
			CombatStat stat = info.BattleStat.Find(a => a.id == chaptersList[i]);
			int star = stat.stars;
			bool isBattleLocked = false;
			bool _completed = false;
			// A stat value of -1 is counted as zero stars.
			if (star == -1)
			{
				star = 0;
			}
			completedStar += star;
			if (isLastBattleCompleted)
				isBattleLocked = true;
			if (!isLastBattleCompleted && star > 0)
			{
				isBattleLocked = false;
			}
			else if (!isLastBattleCompleted)
			{
				isBattleLocked = false;
				isLastBattleCompleted = true;
			}
			if (star > 0)
			{
				_completed = true;
			}
			if (_locked)
			{
				isBattleLocked = true;
			}

			cell.Init(id, chaptersList[i], isBattleLocked, star, i, _completed);
		}
		// The template cell is hidden only after all clones have been made from it.
		battleCell.SetActive(false);
		SetStar();
	}

	void SetStar()
	{
		totalStar.text = completedStar.ToString() + "/" + totalStarcount.ToString();
		unlockStars.text = uCompletedStar.ToString() + "/" + uTotalStarcount.ToString();
	}


}
