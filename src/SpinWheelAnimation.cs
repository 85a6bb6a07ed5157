/*
 * Drives a spin-wheel reward animation. SetAnimation stores the destination and fills the bottom
 * image row (Inventory, Rewards) or the top row (Coins, Gems, Xp) with icons loaded from the
 * reward code, hiding the other row. The play methods then pick Animator triggers and HUD
 * reactions from that stored destination, so SetAnimation must run first. For Inventory and
 * Rewards, the start step instantiates a RewardsBottom HUD, and the pop step later looks up an
 * object tagged RewardsBottom.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

#pragma warning disable CS0648

public class SpinWheelAnimation : MonoBehaviour
{
	public Image[] topImages;
	public Image[] bottomImages;

	public Image topGlowImage;
	public Image bottomGlowImage;

	/// <summary>
	/// Written only by SetAnimation; until then it holds the enum's default value.
	/// </summary>
	private Destination _dest;


	public void SetAnimation (Destination dest, string code, int count)
	{
		_dest = dest;
		
		switch (_dest)
		{
		case Destination.Inventory:
		case Destination.Rewards:
			for (int i = 0; i < topImages.Length; i ++)
				topImages [i].gameObject.SetActive (false);
			// If no sprite is found at the code's glow path, a fixed glow icon path is used
			// instead.
			bottomGlowImage.sprite = Utility.GetImageFromPath ("UI/Icons/" + code + "_glow");
			bottomGlowImage.SetNativeSize ();
			if (bottomGlowImage.sprite == null)
			{
				bottomGlowImage.sprite = Utility.GetImageFromPath ("UI/Icons/o1070_glow");
				bottomGlowImage.SetNativeSize ();

			}
			bottomGlowImage.SetNativeSize ();
			


			for (int i = 0; i < bottomImages.Length; i ++)
			{
				// Uses <= so count+1 images show: count 2 activates indices 0, 1 and 2. Every
				// image, hidden or not, still gets the "_1" sprite below.
				if (i <= count)
					bottomImages [i].gameObject.SetActive (true);
				else
					bottomImages [i].gameObject.SetActive (false);
				
				bottomImages [i].sprite = Utility.GetImageFromPath ("UI/Icons/" + code + "_1");
				bottomImages [i].SetNativeSize ();
			}
			break;
		case Destination.Coins:
		case Destination.Gems:
		case Destination.Xp:
			for (int i = 0; i < bottomImages.Length; i ++)
				bottomImages [i].gameObject.SetActive (false);			
			topGlowImage.sprite = Utility.GetImageFromPath ("UI/Icons/" + code + "_glow");
			topGlowImage.SetNativeSize ();
			if (topGlowImage.sprite == null)
			{
				topGlowImage.sprite = Utility.GetImageFromPath ("UI/Icons/o1070_glow");
				topGlowImage.SetNativeSize ();
			}
			
			for (int i = 0; i < topImages.Length; i ++)
			{
				// Same count+1 rule as the bottom row, applied to the top images.
				if (i <= count)
					topImages [i].gameObject.SetActive (true);
				else
					topImages [i].gameObject.SetActive (false);
				
				topImages [i].sprite = Utility.GetImageFromPath ("UI/Icons/" + code + "_1");
				topImages [i].SetNativeSize ();
			}
			break;
		}
	}

	public void PlayStartAnimation ()
	{
		switch (_dest)
		{
		case Destination.Inventory:
		case Destination.Rewards:
			// Inventory and Rewards spawn a RewardsBottom HUD.
			GetComponent<Animator> ().SetTrigger ("TopHold");		
			GameObject obj = (GameObject)Instantiate (Resources.Load ("Prefabs/UI/RewardHUD/RewardsBottom"));
			// When the canvas already has children, the HUD goes under its "Level" child, and
			// Level moves to last sibling so it draws above the other canvas children.
			if (UIManager.Instance.CanvasInstance.transform.childCount > 0) 
			{
				GameObject level_obj = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
				obj.transform.SetParent (level_obj.transform, false);
				level_obj.transform.SetAsLastSibling ();
			} 
			else
				obj.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
			
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			// After zeroing the local position, the HUD is anchored 150 units above its anchor.
			obj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 150f);
			obj.GetComponent<RewardsBottom> ().SetRewardBottomHUDImages (_dest);
			break;
		case Destination.Coins:
		case Destination.Gems:
		case Destination.Xp:
			GetComponent<Animator> ().SetTrigger ("TopHold");
			break;
		}
	}

	public void SetLoopAnim ()
	{
		GetComponent<Animator> ().SetTrigger ("Loop");
	}

	public void PlayMoveAnimation ()
	{
		switch (_dest)
		{
		case Destination.Inventory:
		case Destination.Rewards:
			// Two triggers are set in one call; which transitions fire is decided by the Animator
			// controller.
			GetComponent<Animator> ().SetTrigger ("TopHoldBack");		
			GetComponent<Animator> ().SetTrigger ("Bottom");
			break;
		case Destination.Coins:
			GetComponent<Animator> ().SetTrigger ("TopHoldBack");
			GetComponent<Animator> ().SetTrigger ("Coin");
			break;
		case Destination.Gems:
			GetComponent<Animator> ().SetTrigger ("TopHoldBack");
			GetComponent<Animator> ().SetTrigger ("Gem");
			break;
		case Destination.Xp:
			GetComponent<Animator> ().SetTrigger ("TopHoldBack");
			GetComponent<Animator> ().SetTrigger ("Xp");
			break;
		}
	}

	public void PlayCollectorPopAnimation ()
	{
		switch (_dest)
		{
		case Destination.Inventory:
		case Destination.Rewards:
			// Skips the pop when no object with the RewardsBottom tag exists.
			if (GameObject.FindWithTag ("RewardsBottom") != null)
				GameObject.FindWithTag ("RewardsBottom").GetComponent<RewardsBottom> ().PopRewardBottomHUD ();
			break;
		case Destination.Coins:
			// Each currency destination bounces its own HUD panel, but only when a HUD controller
			// exists.
			if (UIManager.Instance.HudControllerInstance != null)
				UIManager.Instance.HudControllerInstance.BouceCoinsPanel ();
			break;
		case Destination.Gems:
			if (UIManager.Instance.HudControllerInstance != null)
				UIManager.Instance.HudControllerInstance.BouceGemsPanel ();
			break;
		case Destination.Xp:
			if (UIManager.Instance.HudControllerInstance != null)
				UIManager.Instance.HudControllerInstance.BouceXpPanel ();
			break;
		}
	}

}
