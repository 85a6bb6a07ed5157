using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One ability in the in-battle hold-to-see panel of a fighter: gesture icon, name and description, and, for an
/// ability above the fighter's rank, the lock with the rank that unlocks it.
/// </summary>
public class AbilityItem : MonoBehaviour
{
	public Image attackIcon;
	public Text abilityName;
	public Text description;
	public GameObject lockObject;
	public Text unlockText;

	public void Init(AttackInfo info, WizardController wizard)
	{
		string imageName = Utility.CheckImageNameBasedOnGestureType(info.gestureType);
		if (imageName != string.Empty)
		{
			attackIcon.sprite = Utility.GetImageFromPath("Images/UI/Ability/" + imageName + "_3");
		}
		abilityName.text = Utility.CheckGestureNameBasedOnGestureType(info.gestureType);
		// Abilities without a gesture are named and drawn after their first effect.
		if (info.isNonGestureAbility > 0 && info.Damages.Length > 0)
		{
			abilityName.text = Utility.GetLocalizedDamageType(info.Damages[0].damageType);
			attackIcon.sprite = Resources.Load<Sprite>("UI/AbilityPanelIcons/action/" + info.Damages[0].damageType);
		}
		description.text = info.description;
		int unlockRank = GameDb.DB.GetCharacterById(wizard.id).GetAbilityUnlockRank(info.id);
		lockObject.SetActive(unlockRank > wizard.rank);
		unlockText.text = LocalizationManager.Instance.GetText("unlocksAtRank") + " " + unlockRank;
	}
}
