/*
 * Holds a key with low, medium and hard string lists used for PvP matching.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MatchingAlgorithm
{
	public string[] low;
	public string[] medium;
	public string[] hard;
	public string key;

	public MatchingAlgorithm()
	{}
}
