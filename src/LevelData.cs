/*
 * Serializable plain data holding a player level with its maximum lives and reset time.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LevelData
{
    public int playerLevel;
    public int maxLives;
    public int resetTime;
}
