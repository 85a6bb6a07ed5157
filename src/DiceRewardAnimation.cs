/*
 * Drives one flying reward icon on the UI: it sets the icon's sprite, size and optional child
 * badge, fires Animator triggers that send it toward a HUD target, and spawns the matching reward
 * HUD panel. There are two setup paths. SetAnimation shows a count that DecreaseRewardCounter
 * later lowers in equal integer steps. SetData hides the count and, after a delay, picks a flight
 * trigger from the destination and the screen's aspect ratio. PlayStartAnimation fires the Show
 * trigger and builds the HUD, and AnimationOver destroys the object. Delayed steps run through
 * Invoke by method name, so those methods must keep their names.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceRewardAnimation : MonoBehaviour
{
    public Animator rewardAnimator;
    public Image rewardIcon;
    public Image childIcon;
    public Text rewardCountText;
    /// <summary>
    /// Destination saved by SetData and read later by StartAnimation, which runs only after the
    /// Invoke delay.
    /// </summary>
    Destination dest;
    /// <summary>
    /// initialRewardCount stays fixed and sets the step size, while finalRewardCount is the value
    /// shown and drops on each ChangeCounterText call.
    /// </summary>
    int initialRewardCount;
    int finalRewardCount;
    int decreementValue;

    public void SetAnimation(Sprite rewardSprite, int rewardCount,Vector2 size,Sprite childSprite =null)
    {
        rewardIcon.sprite = rewardSprite;
        rewardCountText.text = rewardCount.ToString();
        finalRewardCount = initialRewardCount = rewardCount;
        rewardIcon.GetComponent<RectTransform>().sizeDelta =size;
        // With a child sprite the badge takes the sprite's own pixel size; without one the badge
        // object is hidden.
        if (childSprite != null)
        {
            childIcon.sprite = childSprite;
			childIcon.SetNativeSize ();
        }
        else
        {
			childIcon.gameObject.SetActive(false);
        }

    }

    public void DecreaseRewardCounter(float delay,int numberOfObjects)
    {
		// Integer division: a count of 10 split over 3 objects gives a step of 3, so three calls
		// show 10, 7, 4 and then 1, and the remainder is never subtracted.
		decreementValue = initialRewardCount / numberOfObjects;
        // Each call schedules a single ChangeCounterText after delay seconds; the string must
        // match that method's name exactly.
        Invoke("ChangeCounterText", delay);
    }
    void ChangeCounterText()
    {
        finalRewardCount -= decreementValue;
        // Clamped so the shown count never goes below zero, for example when more steps run than
        // the count allows.
        if (finalRewardCount < 0)
            finalRewardCount = 0;
        // The delayed call checks the text reference again before writing to it.
        if (rewardCountText != null)
        {
            rewardCountText.text = finalRewardCount.ToString();
        }
    }

    public void ResetValue()
    {
        // Only the text changes and finalRewardCount keeps its value, so the next
        // ChangeCounterText writes that value back over the 0.
        rewardCountText.text = "0";
    }

    public void PlayStartAnimation(Destination destination)
    {
        rewardAnimator.SetTrigger("Show");
        ShowHUD(destination);
    }

    public void SetData(Destination destination ,Sprite rewardSprite,float delay, Vector2 size, Sprite childSprite = null)
    {
        dest = destination;
        rewardIcon.sprite = rewardSprite;
        rewardIcon.GetComponent<RectTransform>().sizeDelta = size;
		// This path shows no count, unlike SetAnimation.
		rewardCountText.gameObject.SetActive(false);
        if (childSprite != null)
        {
            childIcon.sprite = childSprite;
			childIcon.SetNativeSize ();
        }
        else
        {
			childIcon.gameObject.SetActive(false);
        }
        // The flight trigger is chosen later in StartAnimation, after delay seconds, from the dest
        // stored above.
        Invoke("StartAnimation", delay);
    }

    void StartAnimation()
    {
        // Any ratio other than IPhone5, including None, selects the IPad variant of each trigger.
        EAspectRatio ratio = FindTheAspectRatio();
        switch(dest)
        {
            // The three centre destinations share the coin flight triggers.
            case Destination.Coins:
            case Destination.CoinsCenter:
            case Destination.GemsCenter:
            case Destination.XpCenter:
                if (ratio == EAspectRatio.IPhone5)
                  rewardAnimator.SetTrigger("Coins");
                else
                    rewardAnimator.SetTrigger("CoinsIPad");

                break;

            case Destination.Gems:
                if (ratio == EAspectRatio.IPhone5)
                  rewardAnimator.SetTrigger("Gems");
                else
                    rewardAnimator.SetTrigger("GemsIPad");

            break;

            case Destination.Xp:
                if (ratio == EAspectRatio.IPhone5)
                  rewardAnimator.SetTrigger("Xp");
                else
                    rewardAnimator.SetTrigger("XpIPad");
                break;
            // Inventory, Characters and Rewards all fly to the bottom panel; any destination not
            // listed here fires no trigger.
            case Destination.Inventory:
            case Destination.Characters:
            case Destination.Rewards:
                if (ratio == EAspectRatio.IPhone5)
                  rewardAnimator.SetTrigger("Bottom");
                else
                    rewardAnimator.SetTrigger("BottomIPad");
                break;
        }
    }
	public void ShowHUD(Destination destination)
	{
		// Each branch loads a prefab from Resources, parents it, resets its scale and local
		// position, then sets the anchored offset and fills the panel for the destination.
		switch (destination) {
		case Destination.CoinsCenter:
		case Destination.GemsCenter:
			{
				// The tag lookup keeps a single top HUD: if one already exists, nothing is
				// created.
				if(GameObject.FindWithTag("RewardTop")==null)
				{
					GameObject rewardTopHUD;
					rewardTopHUD = Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardTop")) as GameObject;
					// When the canvas has children it must have one named Level. The HUD goes
					// under it, and Level is moved to last sibling so it draws above the others.
					if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
					{
						GameObject levelGO = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
						// Passing false keeps the prefab's local values instead of preserving its
						// world position.
						rewardTopHUD.transform.SetParent(levelGO.transform, false);
						levelGO.transform.SetAsLastSibling();
					}
					else
						rewardTopHUD.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
					rewardTopHUD.transform.localScale = Vector3.one;
					rewardTopHUD.transform.localPosition = Vector3.zero;
					// Top panels sit 220 units up from the anchor; the bottom panel below uses
					// 150.
					rewardTopHUD.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,220);
					rewardTopHUD.GetComponent<RewardTop>().SetRewardTopHUDImages(destination,0);
				}
			}
			break;
		case Destination.XpCenter:
			{
				if(GameObject.FindWithTag("RewardTopXp")==null)
				{
					GameObject rewardTopHUD;
					rewardTopHUD = Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardTopXp")) as GameObject;
					if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
					{
						GameObject levelGO = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
						rewardTopHUD.transform.SetParent(levelGO.transform, false);
						levelGO.transform.SetAsLastSibling();
					}
					else
						rewardTopHUD.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
					rewardTopHUD.transform.localScale = Vector3.one;
					rewardTopHUD.transform.localPosition = Vector3.zero;
					rewardTopHUD.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,220);
					rewardTopHUD.GetComponent<RewardTopXp>().EnableRewardTopXpHUD();
				}
			}
			break;
		// These cases have no tag check, so each call adds another bottom HUD.
		case Destination.Inventory:case Destination.Characters:case Destination.Rewards:
			{
				GameObject rewardTopHUD;
                rewardTopHUD = Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardsBottom")) as GameObject;
				if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
				{
					GameObject levelGO = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
					rewardTopHUD.transform.SetParent(levelGO.transform, false);
					levelGO.transform.SetAsLastSibling();
				}
				else
				rewardTopHUD.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
				rewardTopHUD.transform.localScale = Vector3.one;
				rewardTopHUD.transform.localPosition = Vector3.zero;
				rewardTopHUD.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,150);
                rewardTopHUD.GetComponent<RewardsBottom>().SetRewardBottomHUDImages(destination);
				}
			break;
		}
	}
    public void AnimationOver()
    {
        // Destroys the whole GameObject, not only this component.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Checks run in order and the first match wins; each test is a strict difference below 0.05.
    /// For example, 1920x1080 gives 1.778, which is IPhone5; 1024x768 gives 1.333, which is IPad;
    /// 2560x1600 gives 1.6, which is Android. A ratio that matches none returns None.
    /// </summary>
    public EAspectRatio FindTheAspectRatio()
    {
        float screenRatio = (float)Screen.width / (float)Screen.height;

        if (IsApproximately(screenRatio, (1.777f),0.05f))
            return EAspectRatio.IPhone5;
        else if (IsApproximately(screenRatio, 1.6f,0.05f))
            return EAspectRatio.Android;
        else if (IsApproximately(screenRatio, 1.5f,0.05f))
            return EAspectRatio.IPhone4;
        else  if (IsApproximately(screenRatio, 1.333f,0.05f))
            return EAspectRatio.IPad;
        else if (IsApproximately((float)Screen.width / (float)Screen.height, 1.66f,0.05f))
            return EAspectRatio.IPhone5;
        else if (IsApproximately((float)Screen.width / (float)Screen.height, 1.7f,0.05f))
            return EAspectRatio.Android;
        else
            return EAspectRatio.None;

    }
    public bool IsApproximately(float a, float b, float tolerance = 0.05f)
    {
        // The comparison is strict, so a difference exactly equal to the tolerance counts as not
        // close.
        return Mathf.Abs(a - b) < tolerance;
    }
}
