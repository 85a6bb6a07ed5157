using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A card of the battle HUD: one of GameUI's ability buttons (a hero's ability, set with SetWizard) or a card of
/// TrickManager's trick bar (a trick, set with trickData and Init). Dragging it onto a target raises OnTrickPlaced
/// with the targets and the drop point; a hero's ability card also reports the ability turns to GameUI, as
/// CombatAILevel2 does for the fighters the AI plays.
/// </summary>
public class TrickItemUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Raised with an AbilityTurnData for each ability turn counted when a hero's ability card is played.
	/// </summary>
	public static event Callback OnUpdateAbilityTurnData;

	public event Action<AbilitiesModel, WizardController[], Vector3, TrickItemUI> OnTrickPlaced;

	public AbilitiesModel trickData;
	/// <summary>
	/// The hero whose ability the card holds, the caster for TrickManager; null on a trick card.
	/// </summary>
	public WizardController draggableWizard;
	public Image trickImage;
	public Image maskBg;
	[SerializeField]
	private Text countText;
	[SerializeField]
	private LayoutElement layoutElement;

	bool usedUp;
	bool tutorialDisabled;
	GameObject draggableObject;

	/// <summary>
	/// Shows a trick card: its icon and the uses left.
	/// </summary>
	public void Init()
	{
		trickImage.sprite = Resources.Load<Sprite>("UI/Icons/" + trickData.id + "_1");
		countText.text = trickData.count.ToString();
		usedUp = false;
		Refresh();
	}

	/// <summary>
	/// Shows a hero's ability. A used ability shows remainingCount (its turn count, kept by GameUI) and cannot be
	/// played until GameUI frees it.
	/// </summary>
	public void SetWizard(AbilitiesModel model, WizardController wizard, Sprite icon, Sprite outline, int remainingCount)
	{
		trickData = model;
		draggableWizard = wizard;
		trickImage.sprite = icon;
		maskBg.sprite = outline;
		AttackInfo info = model as AttackInfo;
		usedUp = info != null && info.isUsed;
		countText.text = usedUp ? remainingCount.ToString() : string.Empty;
		IgnoreLayout(false);
		Refresh();
	}

	/// <summary>
	/// Empties the card; GameUI then moves it off the bar.
	/// </summary>
	public void DisableItem()
	{
		ForceFullyDestroyAndReset();
		trickData = null;
		draggableWizard = null;
		Refresh();
	}

	public void IgnoreLayout(bool ignore)
	{
		layoutElement.ignoreLayout = ignore;
	}

	/// <summary>
	/// Greys the card out for the rest of the battle once the battle's trick limit is reached.
	/// </summary>
	public void DisableTricksAfterUsageCountOver(AbilitiesModel model)
	{
		if (model == trickData)
		{
			usedUp = true;
			Refresh();
		}
	}

	/// <summary>
	/// Greys the card out while a tutorial teaches another ability.
	/// </summary>
	public void DisableIteminTutorial(AbilitiesModel model)
	{
		if (model == trickData)
		{
			tutorialDisabled = true;
			Refresh();
		}
	}

	public void EnableItemAfterTutorial(AbilitiesModel model)
	{
		if (model == trickData)
		{
			tutorialDisabled = false;
			Refresh();
		}
	}

	/// <summary>
	/// Drops a drag in progress without playing the card (the wave or the battle ended).
	/// </summary>
	public void ForceFullyDestroyAndReset()
	{
		if (draggableObject != null)
		{
			Destroy(draggableObject);
			draggableObject = null;
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// The hero must be the one whose turn it is, standing ready.
		if (trickData == null || usedUp || tutorialDisabled || (draggableWizard != null && (!draggableWizard.AttackReady || draggableWizard.attacking)))
			return;
		// The same card ghost the tutorials drag.
		draggableObject = Instantiate(Resources.Load("DragDropAbilityV2")) as GameObject;
		draggableObject.transform.Find("Box/box").GetComponent<Image>().sprite = trickImage.sprite;
		draggableObject.transform.Find("Box/box-line").GetComponent<Image>().sprite = maskBg.sprite;
		if (trickData.Damages.Length > 0)
			draggableObject.transform.Find("Box/box/Text").GetComponent<Text>().text = Utility.GetLocalizedDamageType(trickData.Damages[0].damageType);
		draggableObject.transform.SetParent(transform.root, false);
		OnDrag(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (draggableObject == null)
			return;
		Vector3 position;
		RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.root as RectTransform, eventData.position, transform.root.GetComponent<Canvas>().worldCamera, out position);
		draggableObject.transform.position = position;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (draggableObject == null)
			return;
		ForceFullyDestroyAndReset();
		Vector3 attackPoint = Camera.main.ScreenToWorldPoint(eventData.position);
		attackPoint.z = 0f;
		WizardController[] targets = GetTargets(attackPoint);
		if (targets == null)
			return;
		if (OnTrickPlaced != null)
			OnTrickPlaced(trickData, targets, attackPoint, this);
		CountAbilityTurns();
	}

	/// <summary>
	/// Enemy and Friend cards need a living fighter in base of that side under the drop point (a multi-target
	/// ability also takes the nearest other enemy, as CombatAILevel2 aims it), Self cards act on the hero, and area
	/// cards on the opponents within 2 units of the point (the circle the tutorials mark). Null when the drop does not
	/// fit the card.
	/// </summary>
	WizardController[] GetTargets(Vector3 attackPoint)
	{
		WizardController.Team team = draggableWizard != null ? draggableWizard.team : trickData.team;
		switch (trickData.triggerType)
		{
			case AttackTrigger.TriggerType.Enemy:
			case AttackTrigger.TriggerType.Friend:
				WizardController wizard = GestureRecognizer.GetWizardAtPosition(attackPoint);
				if (wizard == null || (wizard.team == team) != (trickData.triggerType == AttackTrigger.TriggerType.Friend))
					return null;
				WizardController[] others = Array.FindAll(WizardController.FindAll(wizard.team), w => w != wizard && !w.IsDead && w.InBase);
				if ((trickData as AttackInfo)?.attackType != AttackType.Multi || others.Length == 0)
					return new WizardController[] { wizard };
				Array.Sort(others, (a, b) => Vector2.Distance(a.CurrentBasePosition, wizard.CurrentBasePosition).CompareTo(Vector2.Distance(b.CurrentBasePosition, wizard.CurrentBasePosition)));
				return new WizardController[] { wizard, others[0] };
			case AttackTrigger.TriggerType.Self:
				return new WizardController[] { draggableWizard };
			default:
				return WizardController.OpponentsInRadius(2f, team, attackPoint, draggableWizard);
		}
	}

	/// <summary>
	/// As CombatAILevel2 does: every ability of the hero already used counts one more turn, and a non-gesture
	/// ability is used now, reported with 0 turns.
	/// </summary>
	void CountAbilityTurns()
	{
		AttackInfo info = trickData as AttackInfo;
		if (info == null || draggableWizard == null)
			return;
		foreach (AttackInfo used in Array.FindAll(draggableWizard.activeAbilites, a => a != null && a.isUsed))
		{
			if (OnUpdateAbilityTurnData != null)
				OnUpdateAbilityTurnData(new AbilityTurnData() { abilityWizard = draggableWizard, abilityAttackInfo = used, turnCount = 1 });
		}
		if (info.isNonGestureAbility != 0)
		{
			info.isUsed = true;
			usedUp = true;
			Refresh();
			if (OnUpdateAbilityTurnData != null)
				OnUpdateAbilityTurnData(new AbilityTurnData() { abilityWizard = draggableWizard, abilityAttackInfo = info, turnCount = 0 });
		}
	}

	void Refresh()
	{
		trickImage.color = trickData != null && !usedUp && !tutorialDisabled ? Color.white : Color.gray;
	}
}
