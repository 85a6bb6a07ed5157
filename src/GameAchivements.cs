/*
 * Serializable container for a list of achievement records, initially empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameAchivements
{
    public List<AchievementInfo> achievements = new List<AchievementInfo>();
}
