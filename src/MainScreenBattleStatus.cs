/*
 * Shows a live event's score range in a single text as max/min, taken from the event's score range
 * values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainScreenBattleStatus : MonoBehaviour
{
	public Text BattleScoreText;

	string maxScore, minScore;

	List<LiveEventsInfo> liveEvent = new List<LiveEventsInfo>();

	void Start()
	{
	}

	public void ShowBattleStatus(LiveEventsInfo data)
	{
		maxScore = data.maxEventScoreRange.ToString();
		minScore = data.minEventScoreRange.ToString();
		BattleScoreText.text = maxScore + "/" + minScore;
	}
}
