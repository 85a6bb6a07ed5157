using UnityEngine;

/// <summary>
/// The reward animations of the victory rewards (BattleRewards), for a reward given by code and category: the reveal
/// of the reward with its count, and the icons that fly from it to the HUD. It is DiceRewardAnimation's animation,
/// with the icon taken from UI/Icons/&lt;code&gt;_1 (or &lt;category&gt;_1).
/// </summary>
public class BattleRewardAnimation : DiceRewardAnimation
{
    /// <summary>
    /// The reveal: the icon and count pop up, and the HUD panel the reward goes to is shown.
    /// </summary>
    public void SetStartAnimation(string code, string category, int count, BattleRewards battleRewards, Destination destination, bool isFromLevelUp)
    {
        SetAnimation(Icon(code, category), count, rewardIcon.GetComponent<RectTransform>().sizeDelta);
        PlayStartAnimation(destination);
    }

    /// <summary>
    /// One flying icon, leaving after delay seconds.
    /// </summary>
    public void SetData(string code, string category, BattleRewards battleRewards, Destination destination, float delay)
    {
        SetData(destination, Icon(code, category), delay, rewardIcon.GetComponent<RectTransform>().sizeDelta);
    }

    /// <summary>
    /// Closes the reveal. From the level-up flow no icons flew to count it down, so its count is emptied here.
    /// </summary>
    public void EndAnimation(bool isFromLevelUp)
    {
        if (isFromLevelUp)
            ResetValue();
        rewardAnimator.SetTrigger("Hide");
    }

    static Sprite Icon(string code, string category)
    {
        Sprite icon = Utility.GetIconsImage(code + "_1");
        return icon != null ? icon : Utility.GetIconsImage(category + "_1");
    }
}
