/*
 * Builds a reward preview. Init stores the rewards, side and level item; setUI then mirrors the
 * layout for side -1, widens the background for more than two rewards and clones a template cell
 * for each reward. The title text and the hard-mode badge depend on replay mode. Toggling the
 * attached Toggle spawns a positioned copy of the popup or destroys that copy, and OnClick
 * forwards to the level item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReplayRewards : MonoBehaviour
{
	public GameObject popUp;
	public GameObject bgImage;
	public GameObject ScrollObject;
	public int popUpSide = 1;
	public Text titleText;
	public GameObject rewardCellCache;
	public GameObject battleButton;

	private GameObject tempObj;
	public GameObject hardModeObj;
	public GameObject replayButtonObj;
	LevelItem levelItem;
	List<CombatReward> replayRewards;
	public void Init(List<CombatReward> rewards, int side = 1, LevelItem item = null, bool isReplayMode = false)
	{
		popUpSide = side;
		replayRewards = rewards;
		levelItem = item;
		// setUI reads replayRewards and popUpSide, so it must come after the assignments above; a
		// null list throws there.
		setUI();
		if (!isReplayMode)
		{
			hardModeObj.SetActive(true);
			titleText.text = LocalizationManager.Instance.GetText("rewards");
		}
		else
		{
			hardModeObj.SetActive(false);
			// In replay mode the replay button is set to unit scale and the hard-mode badge is
			// hidden.
			replayButtonObj.transform.localScale = Vector3.one;
			titleText.text = LocalizationManager.Instance.GetText("possible_rewards");
		}

		Toggle t = GetComponent<Toggle>();
		if (t != null)
		{
			// The listener reads isOn again instead of using its argument, and each call to Init
			// adds one more listener.
			GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool a)
			{
				bool value = GetComponent<Toggle>().isOn;
				SelectView(value);
			});
		}
	}

	private void setUI()
	{
		if (popUpSide == -1)
		{
			// Side -1 mirrors the popup. The title and template cell negate their current x scale,
			// and the battle button's scale is set to -1 outright.
			popUp.transform.localScale = new Vector3(-1, 1, 1);
			Vector3 scale = titleText.transform.localScale;
			titleText.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
			scale = rewardCellCache.transform.localScale;
			rewardCellCache.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
			battleButton.transform.localScale = new Vector3(-1, 1, 1);
		}

		// With three or more rewards, the background and scroll area become 555 wide at their old
		// height, and the title and battle button move to fixed positions.
		if (replayRewards.Count > 2)
		{
			Vector2 size = bgImage.GetComponent<RectTransform>().sizeDelta;
			size.x =  555;
			bgImage.GetComponent<RectTransform>().sizeDelta = size;
			ScrollObject.GetComponent<RectTransform>().sizeDelta = size;

			titleText.transform.GetComponent<RectTransform>().localPosition = new Vector3(-330, 180, 0f);
			battleButton.transform.localPosition = new Vector3(-325, -74, 0);
		}

		for (int i = 0; i < replayRewards.Count; i++)
		{
			// Each clone is parented next to the template without keeping world position; the
			// template itself is hidden after the loop.
			var charcell = Instantiate(rewardCellCache).GetComponent<TSRewardCell>();
			charcell.transform.SetParent(rewardCellCache.transform.parent, false);
			charcell.Init(replayRewards[i], false, true, false);
		}
		rewardCellCache.gameObject.SetActive(false);
		// One second later, setLast moves this object to the end of its parent's children so it
		// draws on top.
		Invoke("setLast", 1);
	}
	private void setLast()
	{
		transform.SetAsLastSibling();
	}
	public void SpecialRewardsClick()
	{
		popUp.SetActive(true);
	}

	public void DismissPopup()
	{
		popUp.SetActive(false);
	}

	public void SelectView(bool isOpen)
	{
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Episode_Open_Effect);
		// The sound plays even when the tutorial check below blocks the popup.
		if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning) return;
		if (isOpen)
		{
			tempObj = Instantiate(popUp);
			// The copy is parented three levels up and offset from this object's anchored x: by 20
			// on side 1 and by 63 otherwise, so x 100 becomes 120 or 163.
			tempObj.transform.SetParent(transform.parent.parent.parent, false);

			Vector2 scale = GetComponent<RectTransform>().anchoredPosition;
			if (popUpSide == 1)
			{
				scale = new Vector2(scale.x + 20, scale.y);
			}
			else {
				scale = new Vector2(scale.x + 63, scale.y);
			}
			tempObj.transform.GetComponent<RectTransform>().anchoredPosition = scale;
			tempObj.SetActive(true);
		}
		else {
			// Closing hides the original popup and destroys the copy if one exists.
			popUp.SetActive(false);
			if(tempObj!=null)
				Destroy(tempObj);
		}
	}

	public void RemovePopUp()
	{
		Destroy(tempObj);
	}

	public void OnClick()
	{
		levelItem.OnClick();
	}
}
