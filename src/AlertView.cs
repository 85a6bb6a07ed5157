/*
 * Shows a modal alert built from a dictionary passed to SetData, which stores the title, message,
 * alert type and optional currency fields and then calls updateAlertUI. updateAlertUI picks either
 * the currency panel or the normal panel, then sets button labels, icons and layout for the
 * AlertType. Button handlers read the same stored fields. A right click on a gems or coins
 * purchase confirmation turns the alert into a success view in place and fires UpdatePurchase.
 * Otherwise the button handlers remove the alert through the alert controller, route to the store
 * or inventory where needed, and report the choice through AlertDismissAction. StoreType must be
 * called before the right button for the success view to show product data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class AlertView : MonoBehaviour
{	
	public GameObject currencyAlert;
	public GameObject iconObject;
	public Text m_TextMessage;
	public Text m_TextAlertTitle;
	public Text m_TextCurrencyAlertTitle;	
	public Text m_TextValue;
	public Image icon;

	/// <summary>
	/// Number shown in m_TextValue by the currency cases; amount, below, is shown only in the spin
	/// wheel success branch.
	/// </summary>
	int value;
	/// <summary>
	/// Set true by SetData only when the dictionary has a "currencyType" key; updateAlertUI uses it
	/// to choose the currency panel over the normal panel.
	/// </summary>
	public bool isCurrency;
	int amount;
	CurrencyType currencyType;

	public GameObject normalAlert;
	public Text m_TextNormalMessage;
	public Text m_TextNormalMessageWithoutImage;
	public Image normalAlertIcon;

	public Text m_TextLeftButtonl;
	public Text m_TextRightButtonl;

	/// <summary>
	/// Invoked with true from the right button's non-purchase path and with false from the left
	/// button; OnClickBack does not invoke it.
	/// </summary>
	public UnityAction<bool> AlertDismissAction;
	/// <summary>
	/// Fired with true after a purchase confirmation turns into the success view; it is looked up
	/// on the controller's current alert, not necessarily this instance.
	/// </summary>
	public UnityAction <bool> UpdatePurchase;

	string title;
	string mainTitle;
	string alertMessage;
	AlertType alertType;
	/// <summary>
	/// When set, the success view shows the spin icon and amount instead of the product; it is
	/// cleared there so it applies to one purchase only.
	/// </summary>
	public bool isSpinwheel;

	public GameObject leftButtonObject;
	public GameObject rightButtonObject;

	/// <summary>
	/// Set by StoreType; when null, the success view keeps the old value text and hides the icon.
	/// </summary>
	StoreInfo storeInfo;

	#region Unity_Methods

	/// <summary>
	/// Plays the slide animation if an Animator exists, plays the pop-up sound, tunes line spacing
	/// for the current language and applies the override font when one is available.
	/// </summary>
	void Start ()
	{
		if (GetComponent<Animator> () != null) {
			GetComponent<Animator> ().SetTrigger ("Slide");
		}
		isCurrency = false;

		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Pop_Up_Effect);
		// Russian and Turkish use 0.7 spacing, Korean and Japanese 1.0, every other language 0.6;
		// only Russian also caps the image-less message at size 180.
		if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") {

			m_TextMessage.lineSpacing = 0.7f;
			m_TextNormalMessageWithoutImage.lineSpacing = 0.7f;
			m_TextNormalMessage.lineSpacing = 0.7f;
			m_TextNormalMessageWithoutImage.resizeTextMaxSize = 180;
		} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko" || LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
			m_TextMessage.lineSpacing = 1.0f;
			m_TextNormalMessageWithoutImage.lineSpacing = 1.0f;
			m_TextNormalMessage.lineSpacing = 1.0f;
		} else if(LocalizationManager.Instance.GetCurrentLanguage () == "tr") {
			m_TextMessage.lineSpacing = 0.7f;
			m_TextNormalMessage.lineSpacing = 0.7f;
			m_TextNormalMessageWithoutImage.lineSpacing = 0.7f;
		}else {
			m_TextMessage.lineSpacing = 0.6f;
			m_TextNormalMessage.lineSpacing = 0.6f;
			m_TextNormalMessageWithoutImage.lineSpacing = 0.6f;

		}

		// When GetFont returns null, the fonts set on the prefab are kept.
		if (Utility.GetFont () != null) {
			m_TextMessage.font = Utility.GetFont ();
			m_TextNormalMessage.font = Utility.GetFont ();
			m_TextNormalMessageWithoutImage.font = Utility.GetFont ();
			m_TextAlertTitle.font = Utility.GetFont ();
			m_TextCurrencyAlertTitle.font = Utility.GetFont ();
			m_TextLeftButtonl.font = Utility.GetFont ();
			m_TextRightButtonl.font = Utility.GetFont ();
		}
	}

	/// <summary>
	/// Hides both panels and then enables one, so a refresh never leaves both visible. The message
	/// goes into both normal texts so whichever one the case keeps active shows it.
	/// </summary>
	private void updateAlertUI ()
	{
		m_TextAlertTitle.text = title.ToString ();
		normalAlert.SetActive (false);
		currencyAlert.SetActive (false);

		if (isCurrency) {
			currencyAlert.SetActive (true);
            m_TextMessage.text = alertMessage.ToString();
        } else {
			normalAlert.SetActive (true);
            m_TextNormalMessage.text = alertMessage.ToString();
            m_TextNormalMessageWithoutImage.text = m_TextNormalMessage.text;
		}
		// Reset on every refresh because only UpdateAlert shrinks the right label, to 150.
		m_TextRightButtonl.fontSize = 180;
		switch (alertType) {
		// Cancel and buy-more buttons; the icon depends on currency, with lives drawn smaller than
		// gems.
		case AlertType.NotEnough:
			m_TextLeftButtonl.text = LocalizationManager.Instance.GetText ("cancelButton");
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("buyMoreButton");
			m_TextValue.text = value.ToString ();
			m_TextCurrencyAlertTitle.text = mainTitle;
			if (currencyType == CurrencyType.Gems) {
				icon.sprite = Utility.GetIconsImage ("o437_1");
				icon.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
            } else if (currencyType == CurrencyType.Coins) {
				icon.sprite = Utility.GetIconsImage ("ConfirmationImages/coins");
			} else if (currencyType == CurrencyType.Lives) {
				icon.sprite = Utility.GetIconsImage ("ConfirmationImages/lives");
				icon.transform.localScale = new Vector3 (0.5f, 0.5f, 0.7f);
			}

			// With no main title, the icon sits at y -256 and the message at -445; otherwise both
			// move down to -300 and -465. A missing "mainTitle" key leaves the field null or at
			// its earlier value, which is not equal to string.Empty, so the lower layout is used.
			if (mainTitle == string.Empty) {
				iconObject.transform.localPosition = new Vector3 (345, -256, 0);
				m_TextMessage.gameObject.transform.localPosition = new Vector3 (443, -445, 0);
			} else {
				iconObject.transform.localPosition = new Vector3 (345, -300, 0);
				m_TextMessage.gameObject.transform.localPosition = new Vector3 (443, -465, 0);
			}
			// Resizes the icon to its sprite; this must follow the sprite assignment because the
			// value text placement at the end reads the icon's sizeDelta.
			icon.SetNativeSize ();
			break;
		// Same layout as NotEnough but with no/yes labels; there is no lives branch, so a lives
		// alert keeps whatever sprite the icon already had.
		case AlertType.SpentCurrency:
			m_TextLeftButtonl.text = LocalizationManager.Instance.GetText ("noButton");
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("yesButton");
			m_TextValue.text = value.ToString ();
			m_TextCurrencyAlertTitle.text = mainTitle;
			if (currencyType == CurrencyType.Gems) {
				icon.sprite = Utility.GetIconsImage ("o437_1");
				icon.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
            } else if (currencyType == CurrencyType.Coins) {
				icon.sprite = Utility.GetIconsImage ("ConfirmationImages/coins");
			}
			if (mainTitle == string.Empty) {
				iconObject.transform.localPosition = new Vector3 (345, -256, 0);
				m_TextMessage.gameObject.transform.localPosition = new Vector3 (443, -445, 0);
			} else {
				iconObject.transform.localPosition = new Vector3 (345, -300, 0);
				m_TextMessage.gameObject.transform.localPosition = new Vector3 (443, -465, 0);
			}

			icon.SetNativeSize ();
			break;
		case AlertType.GemsPurchaseConformation:
			m_TextLeftButtonl.text = LocalizationManager.Instance.GetText ("cancelButton");
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("buyButton");
			m_TextValue.text = value.ToString ();
			m_TextCurrencyAlertTitle.text = mainTitle;
			icon.sprite = Utility.GetIconsImage ("o437_1");
			icon.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
			icon.SetNativeSize ();
			if (mainTitle == string.Empty) {
				iconObject.transform.localPosition = new Vector3 (345, -256, 0);
				m_TextMessage.gameObject.transform.localPosition = new Vector3 (443, -445, 0);
			} else {
				iconObject.transform.localPosition = new Vector3 (345, -300, 0);
				m_TextMessage.gameObject.transform.localPosition = new Vector3 (443, -465, 0);
			}
			break;
		case AlertType.CoinsPurchaseConformation:
			m_TextLeftButtonl.text = LocalizationManager.Instance.GetText ("cancelButton");
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("buyButton");
			m_TextValue.text = value.ToString ();
			m_TextCurrencyAlertTitle.text = mainTitle;
			icon.sprite = Utility.GetIconsImage ("ConfirmationImages/coins");
			icon.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
			icon.SetNativeSize ();
			if (mainTitle == string.Empty) {
				iconObject.transform.localPosition = new Vector3 (345, -256, 0);
				m_TextMessage.gameObject.transform.localPosition = new Vector3 (443, -445, 0);
			} else {
				iconObject.transform.localPosition = new Vector3 (345, -300, 0);
				m_TextMessage.gameObject.transform.localPosition = new Vector3 (443, -465, 0);
			}
			break;
		// Single OK button with the text-only message; the image message and icon are hidden.
		case AlertType.NormalOkAlert:
			m_TextRightButtonl.text =LocalizationManager.Instance.GetText("okayButton");
			leftButtonObject.SetActive (false);
			m_TextNormalMessageWithoutImage.gameObject.SetActive (true);
			m_TextNormalMessage.gameObject.SetActive (false);
			normalAlertIcon.gameObject.SetActive (false);
			break;
		// Single OK button with the reset image shown beside the message.
		case AlertType.ResetGame:
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("okayButton");
			leftButtonObject.SetActive (false);
			m_TextNormalMessageWithoutImage.gameObject.SetActive (false);
			m_TextNormalMessage.gameObject.SetActive (true);
			normalAlertIcon.sprite = Utility.GetIconsImage ("ConfirmationImages/reset");
			normalAlertIcon.gameObject.SetActive (true);
			normalAlertIcon.SetNativeSize ();
			break;
		// Both buttons and the icon are hidden, leaving only the message with the image-aligned
		// text.
		case AlertType.OnlyMessageAlert:
			leftButtonObject.SetActive (false);
			rightButtonObject.SetActive (false);
			normalAlertIcon.gameObject.SetActive (false);
			m_TextNormalMessageWithoutImage.gameObject.SetActive (false);
			m_TextNormalMessage.gameObject.SetActive (true);
			break;
		case AlertType.TryAgainAlert:
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("reconnect");
			leftButtonObject.SetActive (false);
			normalAlertIcon.sprite = Utility.GetIconsImage ("ConfirmationImages/network");
			normalAlertIcon.gameObject.SetActive (true);
			normalAlertIcon.SetNativeSize ();
			m_TextNormalMessageWithoutImage.gameObject.SetActive (false);
			m_TextNormalMessage.gameObject.SetActive (true);
			break;
		// The right button is relabelled with a smaller font. CheckAndDestroyAlert never removes
		// this type, so tapping does not close it.
		case AlertType.UpdateAlert:
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("updateNow");
			m_TextRightButtonl.fontSize = 150;
			leftButtonObject.SetActive (false);
			normalAlertIcon.sprite = Utility.GetIconsImage ("ConfirmationImages/network");
			normalAlertIcon.gameObject.SetActive (true);
			normalAlertIcon.SetNativeSize ();
			m_TextNormalMessageWithoutImage.gameObject.SetActive (false);
			m_TextNormalMessage.gameObject.SetActive (true);
			break;
		case AlertType.NormalOkCancelAlert:
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("okayButton");
			m_TextLeftButtonl.text = LocalizationManager.Instance.GetText ("cancelButton");
			normalAlertIcon.sprite = Utility.GetIconsImage ("ConfirmationImages/reset");
			normalAlertIcon.SetNativeSize ();
			normalAlertIcon.gameObject.SetActive (true);
			m_TextNormalMessageWithoutImage.gameObject.SetActive (false);
			m_TextNormalMessage.gameObject.SetActive (true);
			break;
		case AlertType.DeleteSession:
			m_TextLeftButtonl.text = LocalizationManager.Instance.GetText ("noButton");
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("yesButton");
			normalAlertIcon.sprite = Utility.GetIconsImage ("ConfirmationImages/reset");
			normalAlertIcon.gameObject.SetActive (true);
			normalAlertIcon.SetNativeSize ();
			m_TextNormalMessageWithoutImage.gameObject.SetActive (false);
			m_TextNormalMessage.gameObject.SetActive (true);
			break;
		// Both message texts are hidden, so only the buttons and title remain visible.
		case AlertType.ShowInventory:			
			m_TextLeftButtonl.text = LocalizationManager.Instance.GetText ("cancelButton");
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("mainInventory");
			normalAlertIcon.gameObject.SetActive (false);
			m_TextNormalMessageWithoutImage.gameObject.SetActive (false);
			m_TextNormalMessage.gameObject.SetActive (false);
			break;
		case AlertType.NameUpdate:			
			m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("okayButton");
			leftButtonObject.SetActive (false);
			normalAlertIcon.gameObject.SetActive (false);
			m_TextNormalMessageWithoutImage.gameObject.SetActive (true);
			m_TextNormalMessage.gameObject.SetActive (false);			
			break;
				
		}
		// Places the value text to the right of the icon: half the icon width plus 150, e.g. an
		// icon 200 wide puts it at x = 250.
		m_TextValue.transform.GetComponent<RectTransform> ().localPosition = new Vector3 (icon.transform.GetComponent<RectTransform> ().sizeDelta.x / 2 + 150, 0, 0);
	}
	# endregion

	/// <summary>
	/// obj must be a Dictionary&lt;string, object&gt; with "title" and "message". Otherwise dic is
	/// null or the indexer throws KeyNotFoundException. Optional keys that are absent keep their
	/// previous values. The unboxing casts need exact types: a boxed long under "value" throws
	/// InvalidCastException.
	/// </summary>
	void SetData (object obj)
	{
		Dictionary<string, object> dic = obj as Dictionary<string, object>;
		title = System.Convert.ToString (dic ["title"]);
		alertMessage = System.Convert.ToString (dic ["message"]);
		isCurrency = false;
		if (dic.ContainsKey ("alertType")) {
			alertType = (AlertType)dic ["alertType"];
		}
		if (dic.ContainsKey ("currencyType")) {
			currencyType = (CurrencyType)dic ["currencyType"];
			isCurrency = true;
		}
		if (dic.ContainsKey ("value")) {
			value = (int)dic ["value"];
		} 
		if (dic.ContainsKey ("amount")) {
			amount = (int)dic ["amount"];
		} 
		if (dic.ContainsKey ("mainTitle")) {
			mainTitle = System.Convert.ToString (dic ["mainTitle"]);
		}
		updateAlertUI ();
	}

	/// <summary>
	/// Replaces the shown number and re-places it with the same half-icon-width-plus-150 rule,
	/// using the icon's current size.
	/// </summary>
	public void UpdateAlertText (int value)
	{
		m_TextValue.text = value.ToString ();
		m_TextValue.transform.GetComponent<RectTransform> ().localPosition = new Vector3 (icon.transform.GetComponent<RectTransform> ().sizeDelta.x / 2 + 150, 0, 0);
	}

	/// <summary>
	/// Must be called before OnRightButtonClick for the success view to show the product amount and
	/// icon.
	/// </summary>
	public void StoreType (StoreInfo info)
	{
		storeInfo = info;
	}

	#region UIAction
	public void OnRightButtonClick ()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Green_Button_Effect);
		// The purchase path converts this alert into a success view and returns without removing
		// it. Because the type becomes SpentCurrency, the next right click takes the normal
		// dismiss path.
		if (alertType == AlertType.GemsPurchaseConformation || alertType == AlertType.CoinsPurchaseConformation) {
			alertType = AlertType.SpentCurrency;
			currencyAlert.SetActive (true);
			normalAlert.SetActive (false);
			m_TextCurrencyAlertTitle.text = LocalizationManager.Instance.GetText ("congratulations");
			if (storeInfo != null) {
				m_TextValue.text = storeInfo.productAmount.ToString ();
			}
            m_TextMessage.text = LocalizationManager.Instance.GetText ("purchaseSuccess");
            m_TextRightButtonl.text = LocalizationManager.Instance.GetText ("okayButton");
			leftButtonObject.SetActive (false);
			string prefabName = string.Empty;

			if (storeInfo != null) {
				// Takes the text after the first '-', e.g. "a-b" gives "b". A productType without
				// '-' throws IndexOutOfRangeException.
				prefabName = storeInfo.productType.Split ('-') [1];
			}
			icon.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);

			// For these two codes the sprite name comes from storeInfo.id instead, each with its
			// own icon scale.
			if (prefabName == "o1070") {
				prefabName = storeInfo.id;
				icon.transform.localScale = new Vector3 (1, 1, 1);
			}
			if (prefabName == "o1071") {
				prefabName = storeInfo.id;
				icon.transform.localScale = new Vector3 (0.5f, 0.5f, 1);
			}
			// Tries prefabName + "_1" first and falls back to storeInfo.id + "_1"; an empty name
			// hides the icon entirely.
			if (!string.IsNullOrEmpty (prefabName)) {
				if (Utility.GetIconsImage (prefabName + "_1") != null) {
					icon.sprite = Utility.GetIconsImage (prefabName + "_1");
				} else {
					icon.sprite = Utility.GetIconsImage (storeInfo.id + "_1");
				}
				iconObject.transform.localPosition = new Vector3 (345, -300, 0);
			} else {
				iconObject.SetActive (false);
			}
			// Overrides the product icon and value set above, so it must run after them.
			if (isSpinwheel) {
				icon.sprite = Utility.GetIconsImage ("Locked/spin");
				m_TextValue.text = amount.ToString ();
				iconObject.transform.localPosition = new Vector3 (345, -300, 0);
				icon.transform.localScale = Vector3.one;
				iconObject.SetActive (true);
				isSpinwheel = false;
			}
			if (GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> () != null && GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ().UpdatePurchase != null) {
				GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ().UpdatePurchase.Invoke (true);
			}
			m_TextMessage.gameObject.transform.localPosition = new Vector3 (443, -465, 0);
			icon.SetNativeSize ();
			return;
		}

		// Removes the alert first (except UpdateAlert), then routes by type and finally reports
		// the dismissal.
		CheckAndDestroyAlert ();
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Green_Button_Effect);
		if (alertType == AlertType.NotEnough || alertType == AlertType.ShowInventory) {
			
			switch (alertType) {
			case AlertType.NotEnough:
				// Outside combat the store opens directly. In combat the view switches to the map
				// and records the store tab and screen path in UILocalStatus instead.
				if (GameManager.Instance.sceneController.CurrentScene != Scenes.Combat) {
					if (currencyType == CurrencyType.Coins) {
						UIManager.Instance.OpenStore ("Coins", "Out_of_resource");
					} else if (currencyType == CurrencyType.Lives) {
						UIManager.Instance.OpenStore ("Lives", "Out_of_resource");
					} else {
						// Any currency other than coins or lives goes to the Gems tab.
						UIManager.Instance.OpenStore ("Gems", "Out_of_resource");
					}
				} else {
					UIManager.Instance.SwitchToMap ();
					if (currencyType == CurrencyType.Coins) {
						UILocalStatus.SetStoreScreenType ("Coins");
					} else if (currencyType == CurrencyType.Lives) {
						UILocalStatus.SetStoreScreenType ("Lives");
					} else {
						UILocalStatus.SetStoreScreenType ("Gems");
					}
					UILocalStatus.SetScreenPath ("Store/StoreScreen");
				}
				break;
			case AlertType.ShowInventory:
				UIManager.Instance.CreateScreen ("Inventory/InventoryNew", false, true);
				break;
			}
		}
		m_TextValue.transform.GetComponent<RectTransform> ().localPosition = new Vector3 (icon.transform.GetComponent<RectTransform> ().sizeDelta.x / 2 + 150, 0, 0);
		if (AlertDismissAction != null) {
			AlertDismissAction.Invoke (true);
		}
	}

	/// <summary>
	/// Moves an object named StoreDiceAlert back to (-245, -393) if one exists, clears the dynamic
	/// tutorial flag, removes the alert, reports false and re-enables dragging.
	/// </summary>
	public void OnLeftButtonClick ()
	{
		if (GameObject.Find ("StoreDiceAlert") != null)
			GameObject.Find ("StoreDiceAlert").transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-245,-393);
		
		TutorialController.Instance.IsDynamicTutorialRunning = false;
		CheckAndDestroyAlert ();
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Green_Button_Effect);
		if (AlertDismissAction != null) {
			AlertDismissAction.Invoke (false);
		}
		if (SessionDb.DB.EnableDrag != null) {
			SessionDb.DB.EnableDrag.Invoke ();
		}
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Green_Button_Effect);
	}

	/// <summary>
	/// Closes without invoking AlertDismissAction, so listeners are not told of the choice.
	/// </summary>
	public void OnClickBack ()
	{
		CheckAndDestroyAlert ();
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);
	}

	/// <summary>
	/// Requires an alert controller; UpdateAlert is never removed here, so no button on this view
	/// closes it.
	/// </summary>
	void CheckAndDestroyAlert ()
	{
		if (GameManager.Instance.alertController != null && alertType!=AlertType.UpdateAlert) {
			GameManager.Instance.alertController.RemoveAlert ();
		}
	}
	#endregion
}
