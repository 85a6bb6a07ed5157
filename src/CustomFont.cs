/*
 * Serializable per-language font choice with a minimum and maximum size.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CustomFont
{
    public string Language;
    public Font TargetFont;
    public int FontSizeMin;
    public int FontSizeMax;
}
