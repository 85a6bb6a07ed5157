/*
 * Offers a rewarded video after a battle and passes its outcome to a reward alert. Start shows
 * either the coin or the gem reward, chosen by a session flag. FreeWheelAdButton marks the session
 * as having watched an ad and asks AdManager to play one, with OnVideoWatched as the callback.
 * OnVideoWatched builds the alert panel, hands it either the reward data or the not-available
 * message, and then hides this panel. OnCancelButtonClick clears the flag and returns to the map.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class AdAfterBattles : MonoBehaviour {
    public Image rewardIcon;
    public Text rewardCount;

    void Start ()
    {
        // The amount label uses the same flag as the icon, so "x" plus the master value always
        // matches the currency shown.
        if (SessionDb.DB.isCoinRewards) {
            rewardIcon.sprite = Utility.GetIconsImage ("o1298_1");
            rewardIcon.SetNativeSize ();
            rewardCount.text = "x" + GameDb.DB.masterValues.adGoldRewards.ToString ();
        } else {
            rewardIcon.sprite = Utility.GetIconsImage ("o436_1");
            rewardIcon.SetNativeSize ();
            rewardCount.text = "x" + GameDb.DB.masterValues.adGemsRewards.ToString ();
        }
    }

    public void FreeWheelAdButton()
    {
        // Taps during either tutorial are ignored entirely, with no sound.
        if (TutorialController.Instance.IsDynamicTutorialRunning || SessionDb.DB.isBattleDefeatTutorial)
            return;
        else {
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
            string lS_Name = string.Empty;
            // The placement name is read before the flag is set below. So the first tap on a fresh
            // session sends "Episode_Item", and later taps send "Battle_Screen".
            if (!SessionDb.DB.isAdwatch)
                lS_Name = "Episode_Item";
            else
                lS_Name = "Battle_Screen";

            if (Utility.IsInternetAvailable()) {
                // The flag is only set when an ad is actually requested. With no connection, it
                // keeps its old value.
                SessionDb.DB.isAdwatch = true;
                AdManager.Instance.ShowAd(OnVideoWatched, lS_Name);
            } else
                GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
        }
    }

    void OnVideoWatched(bool isVideoWatched)
    {
        if (isVideoWatched) {
            string ls_Screen_Name = string.Empty;
            // The flag is read when the callback runs, which is after FreeWheelAdButton has set it
            // to true.
            if (SessionDb.DB != null && !SessionDb.DB.isAdwatch)
                ls_Screen_Name = "Episode_Item";
            else
                ls_Screen_Name = "Battle_Screen";


            //TO show the Ad Reward Alert Panel
            GameObject adRewardPrefab = Resources.Load ("Prefabs/UI/Alerts/AdRewardAlertPanel") as GameObject;
            if (adRewardPrefab != null) {
                adRewardPrefab = Instantiate (adRewardPrefab) as GameObject;
                if (UIManager.Instance != null && UIManager.Instance.CanvasInstance != null) {
                    if (UIManager.Instance.CanvasInstance.transform.childCount > 0) {
                        // When the canvas has children, the alert goes under its "Level" child,
                        // and that child is moved last so it draws above its siblings.
                        GameObject canvasInstance = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
                        adRewardPrefab.transform.SetParent (canvasInstance.transform, false);
                        canvasInstance.transform.SetAsLastSibling ();
                    } else
                        adRewardPrefab.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
                }
                // SetParent with false keeps the prefab's local values, so scale and position are
                // reset here to centre the alert at full size.
                adRewardPrefab.transform.localScale = Vector3.one;
                adRewardPrefab.transform.localPosition = Vector3.zero;
                if (adRewardPrefab.GetComponent<AdRewardsAlert> ()) {
                    adRewardPrefab.GetComponent<AdRewardsAlert> ().SetData (isVideoWatched, ls_Screen_Name);
                }
                // This panel is only deactivated, not destroyed.
                this.transform.gameObject.SetActive(false);
            }
        } else
        {
            //TO show the Ad Reward Alert Panel
            GameObject adRewardPrefab = Resources.Load ("Prefabs/UI/Alerts/AdRewardAlertPanel") as GameObject;
            if (adRewardPrefab != null) {
                adRewardPrefab = Instantiate (adRewardPrefab) as GameObject;
                if (UIManager.Instance != null && UIManager.Instance.CanvasInstance != null) {
                    if (UIManager.Instance.CanvasInstance.transform.childCount > 0) {
                        GameObject canvasInstance = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
                        adRewardPrefab.transform.SetParent (canvasInstance.transform, false);
                        canvasInstance.transform.SetAsLastSibling ();
                    } else
                        adRewardPrefab.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
                }
                adRewardPrefab.transform.localScale = Vector3.one;
                adRewardPrefab.transform.localPosition = Vector3.zero;
                if (adRewardPrefab.GetComponent<AdRewardsAlert> ()) {
                    // This branch runs the same layout as the success branch, but tells the alert
                    // that no ad was available instead of giving it reward data.
                    adRewardPrefab.GetComponent<AdRewardsAlert> ().AdsNOtAvailable ();
                }
                this.transform.gameObject.SetActive(false);
            }
        }
    }

    public void OnCancelButtonClick()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        // Clearing the flag makes the next offer start again from the "Episode_Item" placement.
        SessionDb.DB.isAdwatch = false;
        UIManager.Instance.SwitchToMap ();
        Destroy (this.gameObject);
    }
}
