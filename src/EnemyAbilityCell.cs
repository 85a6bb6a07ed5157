/*
 * Fills an enemy ability cell with an icon chosen by gesture type, a blue or red background chosen
 * by trigger type, and a turn count.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyAbilityCell : MonoBehaviour 
{

	public Text abilityName;
	public Text count;
	public Image attackIcon;
	public Image attackIconBG;
	
	
	public void SetData(string id,AttackInfo attackInfo,int rank,CharacterInfo enemyInfo)
	{
		int gestureType=attackInfo.gestureType;
		string imageName=Utility.CheckImageNameBasedOnGestureType(gestureType);
		if (imageName!=string.Empty) 
		{
			attackIcon.sprite = Utility.GetImageFromPath("Images/UI/Ability/"+imageName+"_3");
		}
		string resPath=string.Empty;
		// None and AOE triggers get the red background; every other trigger type gets blue.
		if(attackInfo.triggerType != AttackTrigger.TriggerType.None && attackInfo.triggerType != AttackTrigger.TriggerType.AOE)
		{
			resPath = "UI/AbilityPanelIcons/action/blue";
		}
		else
		{
			resPath = "UI/AbilityPanelIcons/action/red";
		}
		attackIconBG.sprite = Resources.Load<Sprite>(resPath);
		// A count of zero or less hides the count's parent, so only positive turn counts show.
		count.text = attackInfo.NoOfTurns.ToString();
		if (attackInfo.NoOfTurns <= 0) {
			count.transform.parent.gameObject.SetActive(false);
		}

		// Non-gesture abilities replace the gesture icon with one named after their first damage
		// type, so Damages needs at least one entry.
		if(attackInfo.isNonGestureAbility > 0)
		{
			string path = "UI/AbilityPanelIcons/action/";
			attackIcon.sprite = Resources.Load<Sprite>(path + attackInfo.Damages[0].damageType.ToString());
			attackIcon.SetNativeSize();
		}
		
	}
}
