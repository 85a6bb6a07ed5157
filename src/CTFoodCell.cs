/*
 * Shows one food item in a cell. Init stores the code, level and count, reads xp and cost from
 * GameDb, and fills the count text, xp text and icon. updateCount later takes a used amount off
 * the remaining total and refreshes the count text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTFoodCell : MonoBehaviour
{
	public Image Icon;
	public Image searchIcon;
	public Text CountText;
	public Text XPText;

	public int totalCount;
	public int usedCount;
	public string foodCode;
	public int foodLevel;
	public int xpValue;
	public int cost;
	private bool searchCell;
	
	public GameObject searchObject;

	/// <summary>
	/// Setting this also shows or hides searchObject, so that reference must be assigned first.
	/// </summary>
	public bool SearchCell
	{
		get{return searchCell;}
		set{
			searchCell = value;
			if(searchCell)
			{
				searchObject.SetActive(true);
			}else
			{
				searchObject.SetActive(false);
			}
		}
	}
	
	void Start ()
	{
	}
	
	public void Init(string code, int level, int count)
	{
		foodCode 	= code;
		foodLevel 	= level;
		totalCount 	= count;
		FoodInfo _info = GameDb.DB.GetFoodById (code);		
		xpValue		= _info.xp;
		cost		= _info.cost;
		CountText.text = "x" + count.ToString ();
		XPText.text = xpValue.ToString () + " xp";
		// Icon sprites are looked up by the code and level joined with an underscore.
		Icon.sprite = Utility.GetIconsImage (foodCode + "_" + foodLevel);
	}
	
	public void updateCount(int count)
	{
		usedCount = count;
        // A used amount larger than the total is capped, leaving the total at zero: total 3 and
        // used 5 give used 3 and total 0.
        if (usedCount > totalCount)
        {
            usedCount = totalCount;
        }
        totalCount -= usedCount;
		CountText.text = "x" + totalCount.ToString ();
	}
}
