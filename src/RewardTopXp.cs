/*
 * Shows the player's level, profile picture and XP progress in a top HUD that launches, bounces
 * when hidden and is removed by a separate destroy call.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardTopXp : MonoBehaviour
{
    public Transform rewardTopXpBarTransform;
    public Text rewardTopXpLevel;
    public GameObject target;
    public Image _profileImage;
    public void EnableRewardTopXpHUD()
    {
        int level = Utility.GetCharacterLevel("o615", true);
        int currentXp = Utility.GetCharacterXp("o615", true);
        int totalXpForLevel = Utility.GetCharacterLevelXp(level + 1);
        float fillAmount = totalXpForLevel == 0 ? 0 : ((float)currentXp / (float)totalXpForLevel);
        if (fillAmount >= 1)
        {
            rewardTopXpBarTransform.localPosition = new Vector3(-13f, 0, 0);
        }
        else
        {
            // The bar slides from x = -127 when empty to -13 when full (-127 + 114). For 50 of 200
            // XP the fill is 0.25, which gives x = -98.5, and an XP target of zero gives an empty
            // bar.
            rewardTopXpBarTransform.localPosition = new Vector3(-127f + (fillAmount * 114), 0, 0);
        }

        rewardTopXpLevel.text = level.ToString();
        _profileImage.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);
        this.GetComponent<Animator>().SetTrigger("Launch");
    }

    public void HideRewardTopXpHUD()
    {
        this.GetComponent<Animator>().SetTrigger("Bounce");
    }

    public void DestroyTopXpHud()
    {
        Destroy(this.gameObject);
    }
}
