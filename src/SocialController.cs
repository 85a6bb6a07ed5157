/*
 * Runs a social panel that shows the Facebook connect state, grants a one-time connect reward,
 * forwards share, like and invite taps to FacebookManager, and shows a cooldown for the invite
 * reward. CheckAndUpdateFacebookButtons runs once in Start and again on every login or logout
 * event subscribed in OnEnable. The invite cooldown is kept in SessionDb.DB.inviteFriendEndTime
 * and compared with the ServerTimer timestamp. AppInvitation sets it through CheckTimer, and
 * UpdateTimeText either starts RunTimer or resets the invite UI. RunTimer calls UpdateTimeText
 * again when time runs out. Close plays the slide-back animation and destroys the panel half a
 * second later.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;
using System.Collections;

public class SocialController : MonoBehaviour
{
	public				Text			facebookConnectText		;
	public				Sprite			connect					;
	public				Sprite			disConnect				;
	public				Image			fbConnectImage			;

	public				Button			invite					;
	public				Button			like					;

	public				Image			connectIcon				;
	public				Image			inviteIcon				;
	public				Image			likeIcon				;
	public				Sprite			coins					;
	public				Sprite			coinsClaimed			;
	public				Sprite			coinsLocked				;

	public				Text			coinsText				;
	public				Text			likeText				;
	public				Text			inviteText				;
	public				Text			timerText				;

	public				Animator		socialAnimator			;

	/// <summary>
	/// Holds the sprite the invite icon had at Start, so UpdateTimeText can restore it when the
	/// cooldown ends.
	/// </summary>
	Sprite			InviteCoins;

	public bool isClaim = true;
	
	#region UNITY_CALLBACKS


	void Start()
	{
		CheckAndUpdateFacebookButtons (true);
		socialAnimator.SetTrigger("Slide");
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Pop_Up_Effect);
		// This must run before UpdateTimeText, because that method may assign InviteCoins back to
		// the icon; if it ran first, the icon would be given a null sprite.
		InviteCoins = inviteIcon.sprite;
		UpdateTimeText ();
	}
	#endregion


	#region LOGIN_LOGOUT_CALLBACK_RECEIVER
	void OnEnable() {
		// The handler's bool argument is ignored, so login and logout both just refresh the panel
		// from FB.IsLoggedIn.
		FacebookManager.LoginCallback += CheckAndUpdateFacebookButtons;
		FacebookManager.LogoutCallBack += CheckAndUpdateFacebookButtons;
	}

	void OnDisable() {
		// Removing the handlers on disable stops the events from calling into a disabled or
		// destroyed panel.
		FacebookManager.LoginCallback -= CheckAndUpdateFacebookButtons;
		FacebookManager.LogoutCallBack -= CheckAndUpdateFacebookButtons;
	}

	#endregion

	#region UI_BUTTON_HANDLERS


	// facebook connect/logout button click handler
	public void FBButtonClick(){
		if (FB.IsLoggedIn) {
			FacebookManager.Instance.Logout ("Settings");
		} else {
			FacebookManager.Instance.Login ("Settings");
		}
	}
	#endregion


	#region OTHER_FUNCTIONS


	// to prevent unnecessary fb calls,
	// check if isLoggedIn, and update buttons accordingly
	private void CheckAndUpdateFacebookButtons(bool success) {

		facebookConnectText.text		= FB.IsLoggedIn ? LocalizationManager.Instance.GetText ("connected")	: LocalizationManager.Instance.GetText ("connect");

		if (FB.IsLoggedIn) {
			fbConnectImage.sprite		= connect;
			// The reward alert appears only while isFBConnectedReward is false; the flag is set
			// afterwards, so later logins do not repeat the 500-coin grant.
			if (!SessionDb.DB.isFBConnectedReward) {
				GameObject normalAlert		= (GameObject)Resources.Load ("Prefabs/UI/Alerts/NormalAlertPanel");
				normalAlert					= Instantiate (normalAlert);
				normalAlert.transform.SetParent (UIManager.Instance.HudControllerInstance.transform,false);
				normalAlert.transform.localScale		= Vector3.one;
				normalAlert.transform.localPosition		= Vector3.zero;
				
				normalAlert.GetComponent<NormalAlertManager> ().SetData ("o1298", LocalizationManager.Instance.GetText ("congratulations"), "you got 500 coins!", 500, CurrencyType.Coins);
				// Moving the alert to the last sibling draws it above the other HUD children.
				normalAlert.transform.SetAsLastSibling ();
				SessionDb.DB.isFBConnectedReward = true;
			}
			if (SessionDb.DB != null) {
				Dictionary<string, object>	arguments		= new Dictionary<string, object>();
				arguments.Add("bucketName", SessionDb.DB.userInfo.bucketName);
				arguments.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				arguments.Add("Status", "1");
				//Setting current player level to analytics
				arguments.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615",true));
				string	currentEpisodeCode	= UILocalStatus.GetCurrentEpisodeCode();
				if(!string.IsNullOrEmpty(currentEpisodeCode))
				{
					arguments.Add("episodeCode",currentEpisodeCode);
				}
				AnalyticsManager.FireAnalyticsEvent("Connect_Facebook",arguments);
			}else{
				AnalyticsManager.FireAnalyticsEvent("Connect_Facebook",null);
			}

		} else {
			fbConnectImage.sprite		= disConnect;
		}
		// The connect icon follows the reward flag, not the login state, so it stays on the
		// claimed sprite after a logout.
		if (SessionDb.DB.isFBConnectedReward) {
			connectIcon.sprite = coinsClaimed;
		} else {
			connectIcon.sprite = coins;
		}
	}
	public void OnShareButtonClicked()
	{
		FacebookManager.Instance.ShareLinkOnFacebook (LocalizationManager.Instance.GetText ("settingsTab"), LocalizationManager.Instance.GetText ("join_me"), true);
	}
	public void OnShareButtonClickedFeed()
	{
		FacebookManager.Instance.ShareFeedOnFacebook ("Settings", "Join me in playing this game!");
	}

	public void FBLikeAction()
	{
		FacebookManager.Instance.CheckForPageLike();	
	}

	public void AppInvitation()
	{
		// The reward alert, the locked icon and the cooldown only apply when the request call
		// returns true and no cooldown is running; CheckTimer then starts the 60-second cooldown.
		if(FacebookManager.Instance.isAppRequestSend(this) && CheckTimer()){
			GameObject normalAlert		= (GameObject)Resources.Load ("Prefabs/UI/Alerts/NormalAlertPanel");
			normalAlert					= Instantiate (normalAlert);
			normalAlert.transform.SetParent (UIManager.Instance.HudControllerInstance.transform,false);
			normalAlert.transform.localScale		= Vector3.one;
			normalAlert.transform.localPosition		= Vector3.zero;

			normalAlert.GetComponent<NormalAlertManager> ().SetData ("o1298", LocalizationManager.Instance.GetText ("congratulations"), LocalizationManager.Instance.GetText ("you_got") + " 50 " + LocalizationManager.Instance.GetText ("storeCoinsTab") + "!", 50, CurrencyType.Coins);
			inviteIcon.sprite		= coinsLocked;
			SessionDb.DB.isInviteReqSendReward = true;
			UpdateTimeText ();
		}
	}

	/// <summary>
	/// Returns true only when no cooldown is running, and in that case starts a new 60-second
	/// cooldown. Example: now 1000, end 990, diff -10, so end becomes 1060 and it returns true; a
	/// call at 1030 sees diff 30 and returns false.
	/// </summary>
	bool CheckTimer()
	{
		bool res = false;
		long timeDiff = SessionDb.DB.inviteFriendEndTime - ServerTimer.Instance.ServerTimeStamp;
			if(timeDiff <= 0)
			{
				SessionDb.DB.inviteFriendEndTime = ServerTimer.Instance.ServerTimeStamp + 60;
				SessionDb.DB.inviteFriendRemainingTime = ServerTimer.Instance.ServerTimeStamp;
				res	= true;
			}
		return res;
	}
	/// <summary>
	/// While time remains, this hands off to RunTimer; otherwise it shows the "collectIn" label
	/// with 50, restores the original icon and clears the invite reward flag.
	/// </summary>
	public void UpdateTimeText()
	{
		long timeDiff = SessionDb.DB.inviteFriendEndTime - ServerTimer.Instance.ServerTimeStamp;
		if(timeDiff > 0)
			{
			StartCoroutine ("RunTimer");
		} else if(timeDiff <= 0)
			{
			inviteText.text = LocalizationManager.Instance.GetText("collectIn");
			timerText.text = (50).ToString ();
			inviteIcon.sprite = InviteCoins;
			SessionDb.DB.isInviteReqSendReward = false;
		}
	}

	/// <summary>
	/// Recomputes the remaining seconds every frame from server time and shows them through
	/// TimeCalculation until they reach zero or below.
	/// </summary>
	IEnumerator RunTimer()
	{
		long timeDiff = SessionDb.DB.inviteFriendEndTime - ServerTimer.Instance.ServerTimeStamp;
		while (timeDiff > 0) {
			timeDiff = SessionDb.DB.inviteFriendEndTime - ServerTimer.Instance.ServerTimeStamp;
			timerText.text = TimeCalculation.ConvertSecToString((int)timeDiff);
			yield return null;
		}
		if (timeDiff <= 0) {
			// Once the loop exits, UpdateTimeText takes its no-time-left branch and resets the
			// invite UI.
			UpdateTimeText ();
		}
	}
	#endregion

	void OnDestroy(){
	}
	public void Close(){
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_Close_Effect);
		socialAnimator.SetTrigger ("SlideBack");
		// The half-second delay lets the slide-back animation play before the object is destroyed.
		Invoke ("Remove", 0.5f);
	}
	void Remove()
	{
		Destroy (gameObject);
	}

}
