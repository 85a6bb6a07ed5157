/*
 * Holds the list of quest records.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameQuests  {
	public List<QuestInfo> quests = new List<QuestInfo>();
}
