/*
 * Presents one avatar choice backed by a Toggle. SetData loads the icon and connects the toggle to
 * OnClickAvatar. Selecting highlights the avatar, writes its profile key into the shared
 * ProfileNameController, and enables save only when a chosen field differs from the session.
 * Deselecting dims the icon to half alpha. LearpWithSpeed moves the panel to a slot position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectAvatar : MonoBehaviour
{
	public string id;
	public Image icon;
	public GameObject glow;
	public GameObject Selected;
	public Image DisableImage;
	public ProfileNameController playerInfo;
	public RectTransform panel;
	public ScrollRect rect;
	public void SetData(CharacterInfo _info)
	{
		icon.sprite = Utility.GetIconsImage(_info.id + "_1");
		id = _info.id;
		Toggle t = GetComponent<Toggle>();
		if (t != null)
		{
			GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool a)
			{
				bool value = GetComponent<Toggle>().isOn;
				OnClickAvatar(value);
			});
		}
	}
	public void OnClickAvatar(bool isSelected)
	{
		if (isSelected)
		{
			glow.SetActive(true);
			Selected.SetActive(true);
			DisableImage.gameObject.SetActive(false);
			icon.color = new Color(1, 1, 1, 1);
			playerInfo.profileName = id + "_1";
			// A Toggle raises no change event when isOn is set to the value it already has, so
			// this line does not call back into this method.
			transform.GetComponent<Toggle>().isOn = true;
			// Save is enabled if the picture or any of the three name ids differs from the stored
			// session value.
			if (SessionDb.DB.profilePic != playerInfo.profileName || SessionDb.DB.pnID != playerInfo.pnId || SessionDb.DB.fnId != playerInfo.fnId || SessionDb.DB.lnId != playerInfo.lnId)
			{
				playerInfo.saveButton.interactable = true;
			}
			else
			{
				playerInfo.saveButton.interactable = false;
			}
		}
		else
		{
			glow.SetActive(false);
			Selected.SetActive(false);
			DisableImage.gameObject.SetActive(true);
			icon.color = new Color(1, 1, 1, 0.5f);
		}
	}

	public IEnumerator LearpWithSpeed(float speed, int index)
	{
		// Slots are 215 apart, with an offset of 430 past index 2: index 1 gives -215, index 3
		// gives -215 and index 4 gives -430.
		int target = 0;
		if (index > 2)
		{
			target = 430;
		}
		int desiredPosition = target - 215 * index;

		// The whole loop runs within one frame because the yield comes after it. It moves the
		// panel only rightward and stops once Lerp makes no further progress.
		while (panel.anchoredPosition.x < desiredPosition)
		{
			float top = Mathf.Lerp(panel.anchoredPosition.x, desiredPosition, Time.deltaTime * 10);
			if (top <= panel.anchoredPosition.x)
			{
				break;
			}

			Vector2 pos = new Vector2(top, panel.anchoredPosition.y);
			panel.anchoredPosition = pos;
		}
		// The panel always ends exactly at the target, even when it started to the right of it.
		panel.anchoredPosition = new Vector2(desiredPosition, panel.anchoredPosition.y);
		yield return null;
	}
}
