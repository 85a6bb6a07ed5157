/*
 * Builds a Facebook gifting screen with a friends list and a gift inbox. On start, a coroutine
 * fills the friends list with rows reused from FacebookManager's object pool or newly
 * instantiated, then fills the inbox with gift rows for friends who are asking or sending. The
 * send and request buttons open the friends panel, choose which rows are enabled and interactable,
 * and rebind the panel's action button to send or ask-for app requests. Row click listeners, the
 * select-all property and the pool/all toggles share the selection state, and a canvas group fades
 * to show it. Closing returns every friend row to the manager's pool and destroys this object.
 */
using DG.Tweening;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Keno
{
	public class FacebookGifting : MonoBehaviour
	{
		public GameObject giftsPanel;
		public GameObject inboxPanel;
		public GameObject inboxNoGiftsPanel;
		public GameObject friendsPanel;
		public GameObject poolFriendsPanel;
		public GameObject allFriendsPanel;

		public ScrollRect friendsScrollRect;
		public ScrollRect inboxScrollRect;
		public Transform friendsContent;
		public Transform inboxContent;

		public Text friendsTitleText;
		public Text searchText;
		public InputField friendsSearchInputField;
		public Button friendsSendRequestButton;

		public Toggle poolFriendsToggle;
		public Toggle allFriendsToggle;
		public CanvasGroup selectAllFriendsCanvasGroup;

		/// <summary>
		/// Backing flag for select-all. Row listeners and the toggle handlers write it directly,
		/// which changes no rows; assigning IsAllFriendsSelected also updates rows and fades the
		/// indicator.
		/// </summary>
		private bool isAllFriendsSelected;
		/// <summary>
		/// True when the friends panel was last opened for sending and false when it was opened for
		/// requesting. OnPoolFriendsValueChanged reads it to decide which action the button gets
		/// after a tab switch.
		/// </summary>
		private bool isSendingChips;

		/// <summary>
		/// Holds one row per friendsDictionary entry, in enumeration order. This screen owns the
		/// rows until OnCloseButtonClicked hands them back to the manager's pool.
		/// </summary>
		List<FacebookFriend> allFriendsList = new List<FacebookFriend>();
		/// <summary>
		/// Can hold gifts that have since been destroyed; OnInboxValueChanged prunes them with
		/// Unity's null comparison before counting.
		/// </summary>
		List<FacebookGift> allGiftsList = new List<FacebookGift>();

		void Start()
		{
			StartCoroutine(LoadFriendsAndGifts());
		}

		/// <summary>
		/// Rows taken from the pool are set up without waiting, but each newly instantiated row
		/// yields one frame. For example, with 3 pooled rows and 5 friends, the first three rows
		/// appear in one frame and the last two take a frame each.
		/// </summary>
		IEnumerator LoadFriendsAndGifts()
		{
            Transform friendObj = null;

            for (int i = 0; i < FacebookManager.Instance.friendsDictionary.Count; i++)
			{
                friendObj = null;

                // Reads pool index 0 here but removes it only after setup; the matching Count test
                // below decides whether that removal happens.
                if (FacebookManager.Instance.friendsObjectPool.Count > 0)
                {
                    friendObj = FacebookManager.Instance.friendsObjectPool[0].transform;
                }
                else
                {
                    friendObj = Globals.Instance.Instantiate<Transform>("Facebook-Friend", false);
                }

				friendObj.SetParent(friendsContent, false);

				FacebookFriend friendScript = friendObj.GetComponent<FacebookFriend>();
				// ElementAt walks the dictionary from the start on every pass, so row order
				// follows the dictionary's enumeration order.
				var element = FacebookManager.Instance.friendsDictionary.ElementAt(i);
				friendScript.Friend = element.Value;
				// Rows start disabled; the send and request handlers later decide which rows to
				// show.
				friendScript.Enabled = false;

				allFriendsList.Add(friendScript);
				AddListenerToFriend(friendScript);

                if (FacebookManager.Instance.friendsObjectPool.Count > 0)
                {
                    FacebookManager.Instance.friendsObjectPool.RemoveAt(0);
                }
                else
                {
                    yield return null;
				}
			}

			if (FacebookManager.Instance.friendsDictionary.Count > 0)
			{
                List<FacebookManager.Friend> allFriends = new List<FacebookManager.Friend>(FacebookManager.Instance.friendsDictionary.Values);
                List<FacebookManager.Friend> goodFriends = allFriends.FindAll(friend => friend.IsAsking || friend.IsSending == true);
				if (goodFriends.Count > 0)
				{
					// A friend who is both asking and sending gets two gift rows, the first
					// initialized with true and the second with false. One frame is yielded per
					// friend.
					foreach (FacebookManager.Friend friend in goodFriends)
					{
						if (friend.IsAsking == true)
						{
							Transform giftObj = Globals.Instance.Instantiate<Transform>("Facebook-Gift", false);
							giftObj.SetParent(inboxContent, false);

							FacebookGift giftScript = giftObj.GetComponent<FacebookGift>();
							giftScript.InitializeGift(friend.ID, true);

							allGiftsList.Add(giftScript);
							// Gift rows report back through UpdateInboxPanel so the inbox can
							// switch to its empty panel once gifts are gone.
							giftScript.UpdateInboxPanel += OnInboxValueChanged;
						}
						if (friend.IsSending == true)
						{
							Transform giftObj = Globals.Instance.Instantiate<Transform>("Facebook-Gift", false);
							giftObj.SetParent(inboxContent, false);

							FacebookGift giftScript = giftObj.GetComponent<FacebookGift>();
							giftScript.InitializeGift(friend.ID, false);

							allGiftsList.Add(giftScript);
							giftScript.UpdateInboxPanel += OnInboxValueChanged;
						}

						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Each click flips the row's selection, then compares the number of selected rows with the
		/// number of rows that are both enabled and interactable. The selected count includes every
		/// selected row, enabled or not. For example, with 4 usable rows, selecting the fourth
		/// makes 4 == 4, so the indicator fades to alpha 1 over 0.125 seconds; deselecting any row
		/// fades it back to 0. Only the backing field is set here, so other rows keep their
		/// selection.
		/// </summary>
		private void AddListenerToFriend(FacebookFriend friend)
		{
			friend.friendButton.onClick.AddListener(() => {
				friend.IsFriendSelected = !friend.IsFriendSelected;
				List<FacebookFriend> allFriends = allFriendsList.FindAll(item => item.Enabled == true && item.Interactable == true);
                List<FacebookFriend> selectedFriends = allFriendsList.FindAll(item => item.IsFriendSelected == true);

				if (selectedFriends.Count == allFriends.Count)
				{
					isAllFriendsSelected = true;
					DOTween.To(() => 
					{
						return selectAllFriendsCanvasGroup.alpha;
					}, (float x) => 
					{
						selectAllFriendsCanvasGroup.alpha = x;
					}, 1, 0.125f).SetEase(Ease.Linear);
				}
				else
				{
                    isAllFriendsSelected = false;
                    DOTween.To(() =>
                    {
                        return selectAllFriendsCanvasGroup.alpha;
                    }, (float x) =>
                    {
                        selectAllFriendsCanvasGroup.alpha = x;
                    }, 0f, 0.125f).SetEase(Ease.Linear);
				}
			});
		}

		public void OnGiftsValueChanged(bool flag)
		{
			giftsPanel.SetActive(flag);
		}

		/// <summary>
		/// When true, the handler drops destroyed gifts and shows the inbox if any remain,
		/// otherwise the no-gifts panel. When false, it hides both.
		/// </summary>
		public void OnInboxValueChanged(bool flag)
		{
			if (flag == true)
			{
				allGiftsList.RemoveAll(item => item == null);
				if (allGiftsList.Count > 0)
				{
					inboxPanel.SetActive(true);
					inboxNoGiftsPanel.SetActive(false);
				}
				else
				{
					inboxPanel.SetActive(false);
					inboxNoGiftsPanel.SetActive(true);
				}
			}
			else
			{
				inboxPanel.SetActive(false);
				inboxNoGiftsPanel.SetActive(false);
			}
		}

        public void OnCloseButtonClicked()
		{
			foreach (FacebookFriend friendItem in allFriendsList)
			{
				// Listeners are cleared before pooling, so a reused row does not keep calling into
				// this destroyed screen alongside the next screen's listener.
				friendItem.friendButton.onClick.RemoveAllListeners();
				friendItem.Enabled = false;

				// Moving the row under the manager keeps it alive when Destroy(gameObject) removes
				// this screen and its children.
				friendItem.transform.SetParent(FacebookManager.Instance.transform, false);
				FacebookManager.Instance.friendsObjectPool.Add(friendItem.gameObject);
			}

			Destroy(gameObject);
		}

		/// <summary>
		/// In invite mode this shows only invitable friends with invite labels; otherwise it shows
		/// only non-invitable friends with send labels. In both modes CanSend decides whether a row
		/// can be clicked, and every selection is cleared.
		/// </summary>
		public void OnSendGiftsButtonClicked(bool isInviting)
		{
			friendsPanel.SetActive(true);

            if (isInviting == true)
            {
                poolFriendsToggle.isOn = false;
                allFriendsToggle.isOn = true;

                friendsTitleText.text = LocalizationManager.Instance.GetText("invite_friends");
                friendsSendRequestButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("invite");
            }
            else
            {
                poolFriendsToggle.isOn = true;
                allFriendsToggle.isOn = false;

                friendsTitleText.text = LocalizationManager.Instance.GetText("sendButton") + " " + LocalizationManager.Instance.GetText("gifts");
                friendsSendRequestButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("sendButton");
            }
            
			// Existing listeners are removed first so that one click triggers exactly one action,
			// whichever handler opened the panel last.
			friendsSendRequestButton.onClick.RemoveAllListeners();
			friendsSendRequestButton.onClick.AddListener(() =>
			{
				OnFriendsSendButtonClicked(isInviting);
			});

            for (int i = 0; i < allFriendsList.Count; i++)
            {
				FacebookFriend friendItem = allFriendsList[i];
				
				if (isInviting == true)
				{
					friendItem.Enabled = friendItem.Friend.IsInvitable;
				}
				else
				{
					friendItem.Enabled = !friendItem.Friend.IsInvitable;
				}
				
				friendItem.Interactable = friendItem.Friend.CanSend;
                friendItem.IsFriendSelected = false;
            }

			isSendingChips = true;
		}

		/// <summary>
		/// Mirrors OnSendGiftsButtonClicked but uses request labels, makes rows interactable from
		/// CanAsk, and routes the button to the ask-for path.
		/// </summary>
		public void OnRequestGiftsButtonClicked(bool isInviting)
		{
			friendsPanel.SetActive(true);

			if (isInviting == true)
			{
				poolFriendsToggle.isOn = false;
				allFriendsToggle.isOn = true;

				friendsTitleText.text = LocalizationManager.Instance.GetText("invite_friends");
				friendsSendRequestButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("invite");
			}
			else
			{
				poolFriendsToggle.isOn = true;
				allFriendsToggle.isOn = false;

				friendsTitleText.text = LocalizationManager.Instance.GetText("request") + " " + LocalizationManager.Instance.GetText("friends");
				friendsSendRequestButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("request");
			}

			friendsSendRequestButton.onClick.RemoveAllListeners();
			friendsSendRequestButton.onClick.AddListener(() =>
			{
				OnFriendsRequestButtonClicked(isInviting);
			});

			for (int i = 0; i < allFriendsList.Count; i++)
			{
				FacebookFriend friendItem = allFriendsList[i];
				
				if (isInviting == true)
				{
					friendItem.Enabled = friendItem.Friend.IsInvitable;
				}
				else
				{
					friendItem.Enabled = !friendItem.Friend.IsInvitable;
				}
				
				friendItem.Interactable = friendItem.Friend.CanAsk;
				friendItem.IsFriendSelected = false;
			}

			isSendingChips = false;
		}

		/// <summary>
		/// Assigning through the property deselects every enabled, interactable row and fades the
		/// indicator out. The search field and its placeholder are then reset.
		/// </summary>
		public void OnFriendsCloseButtonClicked()
		{
			poolFriendsToggle.isOn = true;
			allFriendsToggle.isOn = false;
			IsAllFriendsSelected = false;
			friendsSearchInputField.text = string.Empty;
			friendsSearchInputField.placeholder.GetComponent<Text>().enabled = true;
			friendsPanel.SetActive(false);
		}

		public void OnSearchFieldEdited(string searchStr)
		{
			
		}

		/// <summary>
		/// Scrolls to the top and clears the search text in either state. When the tab turns on, it
		/// enables only non-invitable rows, clears selections, and rebinds the button according to
		/// isSendingChips. Interactable flags are left as the last send or request handler set
		/// them.
		/// </summary>
		public void OnPoolFriendsValueChanged(bool flag)
		{
			friendsScrollRect.verticalNormalizedPosition = 1;
			searchText.text = string.Empty;

			poolFriendsPanel.SetActive(flag);
			if (flag == true)
			{
				List<FacebookFriend> allFriends = allFriendsList.FindAll(friend => friend.Friend.IsInvitable == false);
                if (allFriends.Count >= 0)
                {
                    for (int i = 0; i < allFriendsList.Count; i++)
                    {
                        FacebookFriend friendItem = allFriendsList[i];
						friendItem.Enabled = !friendItem.Friend.IsInvitable;
						friendItem.IsFriendSelected = false;
                    }


					friendsSearchInputField.text = string.Empty;
					friendsSearchInputField.placeholder.GetComponent<Text>().enabled = true;
					friendsSendRequestButton.enabled = true;

					friendsSendRequestButton.onClick.RemoveAllListeners();
					if (isSendingChips == true)
					{
                    	friendsTitleText.text = LocalizationManager.Instance.GetText("sendButton") + " " + LocalizationManager.Instance.GetText("gifts");
                    	friendsSendRequestButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("sendButton");
                    	friendsSendRequestButton.onClick.AddListener(() =>
                    	{
                        	OnFriendsSendButtonClicked(false);
                    	});
                    }
                    else
                    {
						friendsTitleText.text = LocalizationManager.Instance.GetText("request") + " " + LocalizationManager.Instance.GetText("friends");
						friendsSendRequestButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("request");
						friendsSendRequestButton.onClick.AddListener(() => 
						{
							OnFriendsRequestButtonClicked(false);
						});
					}

                    // With no non-invitable friends at all, the button component is disabled, so
                    // clicks do nothing.
                    if (allFriends.Count == 0)
                    {
                        friendsSendRequestButton.enabled = false;
                    }
                }

                // Resets the field and alpha immediately, with no tween, because every selection
                // was just cleared.
                isAllFriendsSelected = false;
                selectAllFriendsCanvasGroup.alpha = 0;
			}
		}

		/// <summary>
		/// Same flow as the pool tab but for invitable friends. The button is always bound to the
		/// request path with inviting set to true.
		/// </summary>
		public void OnAllFriendsValueChanged(bool flag)
		{
			friendsScrollRect.verticalNormalizedPosition = 1;
			searchText.text = string.Empty;

			allFriendsPanel.SetActive(flag);
			if (flag == true)
			{
				List<FacebookFriend> allFriends = allFriendsList.FindAll(friend => friend.Friend.IsInvitable == true);
                if (allFriends.Count >= 0)
                {
                    for (int i = 0; i < allFriendsList.Count; i++)
                    {
                        FacebookFriend friendItem = allFriendsList[i];
                        friendItem.Enabled = friendItem.Friend.IsInvitable;
                        friendItem.IsFriendSelected = false;
                    }

					friendsSearchInputField.text = string.Empty;
					friendsSearchInputField.placeholder.GetComponent<Text>().enabled = true;
					friendsSendRequestButton.enabled = true;

					friendsTitleText.text = LocalizationManager.Instance.GetText("invite_friends");
					friendsSendRequestButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("invite");
					friendsSendRequestButton.onClick.RemoveAllListeners();
					friendsSendRequestButton.onClick.AddListener(() =>
					{
						OnFriendsRequestButtonClicked(true);
					});

					if (allFriends.Count == 0)
					{
						friendsSendRequestButton.enabled = false;
					}
                }

                isAllFriendsSelected = false;
                selectAllFriendsCanvasGroup.alpha = 0;
			}
		}

		/// <summary>
		/// Goes through the property, so the indicator fade and the row updates happen too.
		/// </summary>
		public void OnSelectAllButtonClicked()
		{
			IsAllFriendsSelected = !IsAllFriendsSelected;
		}

        /// <summary>
        /// Collects the IDs of the selected rows, clears their selection, sends a SEND app request
        /// and closes the panel. Nothing happens if no row is selected or the internet is
        /// unavailable.
        /// </summary>
        private void OnFriendsSendButtonClicked(bool isInviting)
		{
            if (allFriendsList.Count > 0)
            {
                List<FacebookFriend> selectedFriends = allFriendsList.FindAll(friend => friend.IsFriendSelected == true);
                if (selectedFriends.Count > 0)
                {
                    if (Globals.Instance.IsInternetAvailable)
                    {
                        List<string> friendIDs = new List<string>();
                        foreach (FacebookFriend friend in selectedFriends)
                        {
                            friendIDs.Add(friend.Friend.ID);
                            friend.IsFriendSelected = false;
                        }
						
						FacebookManager.Instance.SendAppRequest(friendIDs, OGActionType.SEND);
                        OnFriendsCloseButtonClicked();
                    }
                }
            }
		}

        /// <summary>
        /// Same flow as the send path but sends ASKFOR. Both request mode and invite mode route
        /// here.
        /// </summary>
        private void OnFriendsRequestButtonClicked(bool isInviting)
		{
			if (allFriendsList.Count > 0)
            {
                List<FacebookFriend> selectedFriends = allFriendsList.FindAll(friend => friend.IsFriendSelected == true);
                if (selectedFriends.Count > 0)
                {
                    if (Globals.Instance.IsInternetAvailable)
                    {
                        List<string> friendIDs = new List<string>();
                        foreach (FacebookFriend friend in selectedFriends)
                        {
                            friendIDs.Add(friend.Friend.ID);
                            friend.IsFriendSelected = false;
                        }

						FacebookManager.Instance.SendAppRequest(friendIDs, OGActionType.ASKFOR);
                        OnFriendsCloseButtonClicked();
                    }
                }
            }
		}

		/// <summary>
		/// The setter fades the indicator to 1 or 0 and applies the value only to enabled,
		/// interactable rows, so hidden or locked rows keep their current selection.
		/// </summary>
		private bool IsAllFriendsSelected
		{
			get { return isAllFriendsSelected; }
			set 
			{
				isAllFriendsSelected = value;
				DOTween.To(() =>
				{
					return selectAllFriendsCanvasGroup.alpha;
				}, (float x) =>
				{
					selectAllFriendsCanvasGroup.alpha = x;
				}, isAllFriendsSelected == false ? 0 : 1, 0.125f).SetEase(Ease.Linear);

				for (int i = 0; i < allFriendsList.Count; i++)
				{
					FacebookFriend friendItem = allFriendsList[i];
					if (friendItem.Enabled == true && friendItem.Interactable == true)
					{
						friendItem.IsFriendSelected = isAllFriendsSelected;
					}
				}
			}
		}

		public void OnSearchFieldButtonClicked()
		{

		}

		/// <summary>
		/// Clamps both scroll positions into 0..1; for example, a position left at 1.05 becomes 1.
		/// </summary>
		void OnApplicationPause(bool isPaused)
		{
			friendsScrollRect.verticalNormalizedPosition = Mathf.Clamp01(friendsScrollRect.verticalNormalizedPosition);
			inboxScrollRect.verticalNormalizedPosition = Mathf.Clamp01(inboxScrollRect.verticalNormalizedPosition);
		}
	}
}
