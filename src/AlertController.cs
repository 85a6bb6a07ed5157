using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one alert at a time on the alert layer of the top-most canvas. The alert prefab's AlertView reads its
/// title, message and layout from a dictionary handed to it by message.
/// </summary>
public class AlertController
{
	public GameObject CurrentAlert;

	public void ShowCommonAlert(string title, string message, AlertType alertType)
	{
		Show("Prefabs/UI/Alerts/AlertView", new Dictionary<string, object> { { "title", title }, { "message", message }, { "alertType", alertType } });
	}

	public void ShowCurrencyAlert(string title, string mainTitle, string message, AlertType alertType, CurrencyType currencyType, int value, int amount = 0)
	{
		Show("Prefabs/UI/Alerts/AlertView", new Dictionary<string, object> {
			{ "title", title }, { "mainTitle", mainTitle }, { "message", message }, { "alertType", alertType },
			{ "currencyType", currencyType }, { "value", value }, { "amount", amount } });
	}

	public void ShowNoInternetConnectionAlert()
	{
		ShowCommonAlert(LocalizationManager.Instance.GetText("noInternet"), LocalizationManager.Instance.GetText("noInternetDescription"), AlertType.NormalOkAlert);
	}

	public void ShowProfileNameAlert()
	{
		Show("Prefabs/UI/Alerts/ProfileNameAlert", null);
	}

	public void RemoveAlert()
	{
		if (CurrentAlert != null)
		{
			Object.Destroy(CurrentAlert);
		}
		CurrentAlert = null;
	}

	private void Show(string path, Dictionary<string, object> data)
	{
		RemoveAlert();
		CurrentAlert = Object.Instantiate(Resources.Load(path)) as GameObject;
		CurrentAlert.transform.SetParent(TopMostCanvas.Instance.levelTransforms[(int)HudCanvasViews.alertLayer], false);
		CurrentAlert.transform.SetAsLastSibling();
		if (data != null)
		{
			CurrentAlert.SendMessage("SetData", data);
		}
	}
}
