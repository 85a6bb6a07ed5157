/*
 * Shows an alert with icon, title, description and reward count, credits the reward to the session
 * currency as soon as it is filled, and closes on okay.
 */
using UnityEngine;
using UnityEngine.UI;

public class NormalAlertManager : MonoBehaviour
{
   public Text descriptionText;
   public Text titleText;
   public Text rewardCountText;
   public Image icon;

   public void SetData(string iconCode,string title,string description,int rewardCount,CurrencyType type)
   {
       // The icon is looked up by its code plus an "_1" suffix.
       icon.sprite = Utility.GetIconsImage(iconCode + "_1");
       descriptionText.text = description;
       titleText.text = title;
       rewardCountText.text = $"x{rewardCount}";
       SessionDb.DB.currency.Add(type,rewardCount);
   }

   public void OkayButtonClick()
   {
       Destroy(gameObject);
   }
}
