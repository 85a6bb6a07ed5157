/*
 * Picks one character by weighted chance from characterProbabilities and remembers it, using the
 * string "null" as the no-choice marker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ScrollInfo
{
    public Dictionary<string, int> characterProbabilities = new Dictionary<string, int>();
    string characterToUnlock = "null";

    public ScrollInfo() { }


    public string GetCharacterToUnlock()
    {
        if (characterToUnlock != "null") return characterToUnlock;
        float total = 0;
        foreach (var val in characterProbabilities.Keys)
        {
            total += characterProbabilities[val];
        }
        if (total == 0f) return "null";
        // Weights A:1 and B:3 give a total of 4; a point in [0,1) picks A and a point in [1,4)
        // picks B. The pick is cached, but a zero total is not.
        float randomPoint = UnityEngine.Random.Range(0f, total);
        float lastVal = 0;
        foreach (var val in characterProbabilities.Keys)
        {
            float newVal = lastVal + characterProbabilities[val];
            if (randomPoint >= lastVal && randomPoint < newVal)
            {
                characterToUnlock = val;
                return val;
            }
            lastVal = newVal;
        }
        return "null";
    }
}
