/*
 * Builds a special-reward preview. setUI shows up to two highlighted rewards, those with
 * iconDisplay 1, as box icons and mirrors the layout for side -1. It also widens the layout for
 * more than two rewards and clones a template cell for each reward. The hard-mode badge appears
 * when the first highlighted reward has hardModeReward 1. Toggling the attached Toggle spawns a
 * copy of the popup at this object's anchored position or destroys that copy.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialRewards : MonoBehaviour
{
	public GameObject popUp;
	public GameObject bgImage;
	public GameObject ScrollObject;
	public int popUpSide = 1;
	public Image boxReward1;
	public Image boxReward2;
	public Text titleText;
	public GameObject rewardCellCache;
	public GameObject chestCell;
	private List<CombatReward> specialRewards;
	private bool showChest = false;
	private GameObject tempObj;
	public GameObject hardModeObject;

	public void Init(List<CombatReward> rewards, int side = 1, bool isChestAvailable = false)
	{
		popUpSide = side;
		specialRewards = rewards;
		showChest = isChestAvailable;
		setUI();
		Toggle t = GetComponent<Toggle>();
		if (t != null)
		{
			GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool a)
			{
				bool value = GetComponent<Toggle>().isOn;
				SelectView(value);
			});
		}
	}

	private void setUI()
	{
		// At least one reward must have iconDisplay 1, or temp[0] throws; only the first two
		// highlighted rewards are shown.
		var temp = specialRewards.Where(entity => entity.iconDisplay == 1).ToList();
		string rid1 = temp[0].id;
		string rid2 = string.Empty;
		if (temp.Count > 1)
		{
			rid2 = temp[1].id;
		}

		// Ids o1069 and o1070 switch to their _2 icon variant, so o1069 loads the key o1069_2_1.
		if (rid1 == "o1069")
		{
			rid1 = "o1069_2";
		}
		else if (rid1 == "o1070")
		{
			rid1 = "o1070_2";
		}

		// With only one highlighted reward, rid2 stays empty and is never loaded.
		if (rid2 == "o1069")
		{
			rid2 = "o1069_2";
		}
		else if (rid2 == "o1070")
		{
			rid2 = "o1070_2";
		}

		boxReward1.sprite = Utility.GetIconsImage(rid1 + "_1");
		// If the id lookup returns null, the reward's category code selects the icon instead.
		if (boxReward1.sprite == null)
		{
			boxReward1.sprite = Utility.GetIconsImage(temp[0].categoryCode + "_1");
		}
		if (temp[0].hardModeReward == 1)
		{
			hardModeObject.SetActive(true);
		}

		if (temp.Count > 1)
		{
			boxReward2.sprite = Utility.GetIconsImage(rid2 + "_1");
			if (boxReward2.sprite == null)
			{
				boxReward2.sprite = Utility.GetIconsImage(temp[1].categoryCode + "_1");
			}

			// The second box is shown only when a second highlighted reward exists.
			boxReward2.gameObject.SetActive(true);
		}

		// Side -1 mirrors the popup, and the title, template cell and hard-mode badge each negate
		// their current x scale.
		if (popUpSide == -1)
		{
			popUp.transform.localScale = new Vector3(-1, 1, 1);
			Vector3 scale = titleText.transform.localScale;
			titleText.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
			scale = rewardCellCache.transform.localScale;
			rewardCellCache.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
			scale = hardModeObject.transform.localScale;
			hardModeObject.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);

		}

		// With three or more rewards, the background and scroll area become 555 wide at their old
		// height, and the title and badge move to fixed positions.
		if (specialRewards.Count > 2)
		{
			Vector2 size = bgImage.GetComponent<RectTransform>().sizeDelta;
			size.x =  555;
			bgImage.GetComponent<RectTransform>().sizeDelta = size;
			ScrollObject.GetComponent<RectTransform>().sizeDelta = size;

			titleText.transform.GetComponent<RectTransform>().localPosition = new Vector3(-330, 180, 0f);
			hardModeObject.transform.GetComponent<RectTransform>().localPosition = new Vector3(-330, 138, 0f);
		}

		for (int i = 0; i < specialRewards.Count; i++)
		{
			var charcell = Instantiate(rewardCellCache).GetComponent<TSRewardCell>();
			// Each clone is parented next to the template without keeping world position; the
			// template is hidden after the loop.
			charcell.transform.SetParent(rewardCellCache.transform.parent, false);
			charcell.Init(specialRewards[i], false, true, false);
		}
		rewardCellCache.gameObject.SetActive(false);
		// One second later, setLast moves this object last among its siblings so it draws on top.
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

	private void SelectView(bool isOpen)
	{
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Episode_Open_Effect);
		if (isOpen)
		{
			tempObj = Instantiate(popUp);
			// Unlike ReplayRewards, no side offset is added and no tutorial check blocks the
			// popup; the copy goes three parents up.
			tempObj.transform.SetParent(transform.parent.parent.parent, false);

			Vector2 scale = GetComponent<RectTransform>().anchoredPosition;
			tempObj.transform.GetComponent<RectTransform>().anchoredPosition = scale;
			tempObj.SetActive(true);
		}
		else if (tempObj != null)
		{
			Destroy(tempObj);
		}
	}
}
