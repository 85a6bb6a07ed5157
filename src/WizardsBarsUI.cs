/*
 * Draws a wizard's floating health and turn-timer bars and plays the damage, heal, combo and
 * pickup pop-ups above it. Init binds the bars to one WizardController, subscribes to its timer
 * timeout and damage events, and mirrors the bars for the right team. SetHealthValues then sets
 * the type icon, resets the tracked health and builds the health tick marks. Each frame, Update
 * compares the wizard's health with the last value it drew and moves the fills to match. OnDestroy
 * removes the event handlers that Init added.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WizardsBarsUI : MonoBehaviour 
{
	public Canvas barCanvas;
	public Image HealthMaskTransform;
	public Image TimerMaskTransform1;
	public Image TimerMaskTransform2;
	public Image TimerMaskTransform3;
	public Image HealthWhiteFiller;
	public Image CoolDownWhiteFiller;
	public GameObject attackUpStatus;
	public GameObject attackDownStatus;
	public GameObject defenceUpStatus;
	public GameObject defenceDownStatus;
	public GameObject tauntStatus;
	public Text damageText;
	public Image characterType;
	public Sprite[] characterTypePreloader;
	/// <summary>
	/// Animator trigger fired on health changes; SetHealthValues switches it to "HealthFlipped" for
	/// right-team wizards, so damage pop-ups fired before that call use the unflipped trigger.
	/// </summary>
	string HealthTrigger = "Health";
	Timer turnTimer;
	/// <summary>
	/// Starts at -1 so the first timeout raises it to 0, and only that first timeout refreshes the
	/// timer fill in OnTimeCompleted.
	/// </summary>
	int numTimeouts = -1;
	public Sprite HealthFull;
	public Sprite HealthHalf;
	public Sprite HealthLow;
	public Transform HealthBar;
	public Transform CooldownBar;
	public GameObject statusBar;
	float backgroundZ;
	public Transform TypeIcon;
	WizardController wizardController;
	/// <summary>
	/// Health value the bars last drew; Update redraws only when the wizard's health differs from
	/// it.
	/// </summary>
	float previousHealth;
	public Vector3 rewardSpawnPoint;
	public Animator comboAnimator;
	public Text coolDownPercentageText;
	[HideInInspector]
	public CountDownWatch watch;
	public GameObject watchCanvasPrefab;
	public GameObject statusIconCache;
	public GameObject healthLines;


	void Start () 
	{
		// The percentage text starts hidden, and the combo text size is enlarged for the "ja" and
		// "ko" language codes and set to 80 for "ru".
		coolDownPercentageText.gameObject.SetActive(false);

		if (Utility.GetFont() != null)
		{
			Font tmpFont = Utility.GetFont();
			damageText.font = tmpFont;
			comboAnimator.GetComponent<Text>().font = tmpFont;
		}

		if (LocalizationManager.Instance.GetCurrentLanguage() == "ja") {
			comboAnimator.GetComponent<Text>().fontSize = 120;
		}

		if (LocalizationManager.Instance.GetCurrentLanguage() == "ru") {
			comboAnimator.GetComponent<Text>().fontSize = 80;
		}

		if (LocalizationManager.Instance.GetCurrentLanguage() == "ko") {
			comboAnimator.GetComponent<Text>().fontSize = 120;
		}
	}

	/// <summary>
	/// Places the bars at the wizard's base x and `point` units above its base y, keeping the bars'
	/// own z.
	/// </summary>
	public void SetPosition(WizardController wizardController,float point = 1.5f)
	{
		transform.position = new Vector3(wizardController.CurrentBasePosition.x, wizardController.CurrentBasePosition.y+point, transform.position.z);
	}
	/// <summary>
	/// Unlike SetPosition, y is offset from the bars' current height, so repeated calls keep adding
	/// `point`.
	/// </summary>
	public void SetPositionAgain(WizardController wizardController,float point)
	{
		transform.position = new Vector3(wizardController.CurrentBasePosition.x,transform.position.y+point, transform.position.z);

	}

	public void Init(WizardController wizard)
	{
		name = "WizardBars";
		wizardController = wizard;
		// Negating the x scale mirrors the whole bar for right-team wizards.
		if (wizardController.team == WizardController.Team.Right) {
			Vector3 ls = transform.localScale;
			transform.localScale = new Vector3(-ls.x, ls.y, ls.z);
		}
		TimerMaskTransform1.fillAmount = 0f;
		TimerMaskTransform2.fillAmount = 0f;
		TimerMaskTransform3.fillAmount = 0f;
		turnTimer = wizardController.GetComponent<Timer>();
		turnTimer.OnTimeout += OnTimeCompleted;
		wizardController.OnTakeDamage += OnTakeDamage;
		// One above the wizard's sorting order so the bars draw over it.
		barCanvas.sortingOrder = wizard.GetSortingOrder()+1;


		// Treasure chests get their health layout here; for other wizards SetHealthValues is not
		// called by Init.
		if (wizardController.IsTreasureChest)
		{
			SetHealthValues();
		}
	}

	public void SetHealthValues()
	{
		if (wizardController == null)
			return;

		if (!wizardController.IsTreasureChest)
		{
			characterType.sprite = GetCharacterTypeSprite(wizardController.characterType);
		}
		else 
		{
			characterType.sprite = GetChestTypeSprite (wizardController.id);
		}

		// Zero forces the next Update to redraw the fills from the current health.
		previousHealth = 0f;
		if (wizardController.team == WizardController.Team.Right) {
			HealthTrigger = "HealthFlipped";
		}

		const int healthPerLine = 75;
		RectTransform parentRectTransform = (RectTransform)healthLines.transform.parent.transform;
		float width = parentRectTransform.rect.width;
		float initialPositionXOffsetInPixels = -width/2;

		// Example: initialHealth 300 gives 4 lines, so 5 equal gaps; with a 100-pixel-wide parent
		// the gap is 20 and marks sit at x = -30, -10, 10 and 30. The loop makes one copy per
		// line, and the template is then hidden.
		float numLines = wizardController.initialHealth / healthPerLine;
		int numLinesInt = Mathf.CeilToInt(numLines);
		if (numLinesInt > 0)
		{
			int numInstances = numLinesInt + 1;
			float offsetNextInPixels = width / numInstances;
			float positionXPixelsCurrent = initialPositionXOffsetInPixels + offsetNextInPixels;
			for (int i = 0; i < numInstances - 1; i++)
			{
				GameObject go = Instantiate(healthLines);
				go.transform.SetParent(healthLines.transform.parent);
				go.transform.localPosition = new Vector3(positionXPixelsCurrent, -3, 0);
				go.transform.localRotation = Quaternion.Euler(Vector3.zero);
				go.transform.localScale = new Vector3(1,1,1);
				positionXPixelsCurrent = positionXPixelsCurrent + offsetNextInPixels;
			}
		}
		healthLines.SetActive(false);

		if (wizardController != null && wizardController.IsTreasureChest && CooldownBar != null && CoolDownWhiteFiller != null)
		{
			CooldownBar.gameObject.SetActive(false);
			CoolDownWhiteFiller.transform.parent.gameObject.SetActive(false);
		}
	}

	public void SetTreasureChestUI()
	{
	}
	void OnEnable()
	{
		GetComponent<Canvas>().worldCamera = Camera.main;
	}

	void Update()
	{
		if (wizardController == null)
			return;
		
		// Example: initialHealth 200 and health 80 give a fill of 0.4, which picks HealthHalf; 0.5
		// or more picks HealthFull and below 0.2 picks HealthLow.
		if (wizardController.health != previousHealth) {
			float currentFillAmount = wizardController.health / wizardController.initialHealth;
			HealthMaskTransform.fillAmount = currentFillAmount;
			if (wizardController.health != previousHealth)
			{
				// The white filler is left at the old fraction so the drop between old and new
				// health stays visible, and previousHealth then takes the new value.
				HealthWhiteFiller.fillAmount = (previousHealth / wizardController.initialHealth);
				previousHealth = wizardController.health;
			}

			// At zero health the sprite keeps whatever it last showed.
			if (previousHealth != 0) 
			{
				if (currentFillAmount >= 0.5f) 
				{
					HealthMaskTransform.sprite = HealthFull;
				} 
				else if (currentFillAmount >= 0.2f && currentFillAmount < 0.5f) 
				{
					HealthMaskTransform.sprite = HealthHalf;
				}
				else
				{
					HealthMaskTransform.sprite = HealthLow;
				}
			}
		}
		// Dead wizards keep their last timer fills; chests always show empty timers, and other
		// wizards show TurnTimerProgress.
		if (wizardController.IsDead)
			return;
		if (wizardController.IsTreasureChest)
		{
			TimerMaskTransform1.fillAmount = 0;
		}
		else {
			TimerMaskTransform1.fillAmount = wizardController.TurnTimerProgress;
		}

		if (wizardController.IsTreasureChest)
		{
			CoolDownWhiteFiller.fillAmount = 0;
		}
		else {
			CoolDownWhiteFiller.fillAmount = wizardController.TurnTimerProgress;
		}
   	}

	void OnTimeCompleted()
	{
		numTimeouts = numTimeouts + 1;
		if (numTimeouts == 0)
		{
			TimerMaskTransform1.fillAmount = wizardController.IsTreasureChest ? 0f : wizardController.TurnTimerProgress;
		}
	}

	void OnDestroy()
	{
		if (turnTimer != null)
		{
			turnTimer.OnTimeout -= OnTimeCompleted;
		}

		if (wizardController != null)
		{
			wizardController.OnTakeDamage -= OnTakeDamage;
		}
	}


	void OnTakeDamage(float totalDamage, float blockPercentage, TapToBlockComboType isComboAttack, AttackDamage.DamageType damageType, float rate = 0f)
	{
		if (damageType == AttackDamage.DamageType.Damage)
		{
			GetComponent<Animator>().SetTrigger(HealthTrigger);
			// Damage is shown truncated toward zero, so 12.7 reads "-12".
			damageText.text = "-" + ((int)(totalDamage)).ToString();
		} 
		else if (damageType == AttackDamage.DamageType.Heal)
		{
			GetComponent<Animator>().SetTrigger(HealthTrigger);
			// For heals totalDamage is a percentage of initialHealth: 20 with initialHealth 500
			// shows "+ 100", with the plus enlarged by a rich-text size tag.
			int totalDamage1 = (int)((wizardController.initialHealth) * (totalDamage/100));
			damageText.text = "<size=150>+</size> " + totalDamage1.ToString();
		} 
		// Both teams fire "showOnHero", but only the right team also sets the combo text to the
		// localized prefix followed by the combo type's name.
		if (isComboAttack != TapToBlockComboType.None) 
		{
			if (wizardController.team == WizardController.Team.Right) 
			{
				comboAnimator.SetTrigger("showOnHero");
				string baseText = LocalizationManager.Instance.GetText("tapToCombo");
				comboAnimator.GetComponent<Text>().text = baseText + "\n" + isComboAttack.ToString();
			}
			else
			{
				comboAnimator.SetTrigger("showOnHero");
			}
		}
	}

	/// <summary>
	/// Returns a new GameObject named after the localized damage type; the totalDamage value does
	/// not affect it.
	/// </summary>
	public GameObject ShowStatusIcon(AttackDamage.DamageType damageType, float totalDamage)
	{
		GameObject status = new GameObject();
		status.name = Utility.GetLocalizedDamageType(damageType);
		return status;
		
	}

	public Sprite GetCharacterTypeSprite(WizardController.CharacterType type)
	{
		// Indexes 0 to 4 of characterTypePreloader hold the type icons, so the array needs at
		// least five entries; any other type falls back to index 0, the same icon as Might.
		switch (type) 
		{
			case WizardController.CharacterType.Dark:
				return characterTypePreloader [3];
				
			case WizardController.CharacterType.Fire:
				return characterTypePreloader [1];
				
			case WizardController.CharacterType.Magic:
				return characterTypePreloader [2];
				
			case WizardController.CharacterType.Might:
				return characterTypePreloader [0];
				
			case WizardController.CharacterType.Science:
				return characterTypePreloader [4];

			default:
				return characterTypePreloader [0];
		}
	}

	public Sprite GetChestTypeSprite(string ID)
	{
		// The five listed chest ids map to indexes 5 to 9, so the array needs ten entries for
		// them; any other id returns index 1.
		switch (ID) 
		{
		case "o1766":
			return characterTypePreloader [5];

		case "o1767":
			return characterTypePreloader [6];

		case "o1768":
			return characterTypePreloader [7];

		case "o1769":
			return characterTypePreloader [8];

		case "o1770":
			return characterTypePreloader [9];

		default:
			return characterTypePreloader [1];
		}
	}
	/// <summary>
	/// Fires the health trigger and shows the given percentage string followed by "%"; each step is
	/// skipped when its component is missing.
	/// </summary>
	public void HealthCollected(WizardController.CharacterType type, string percentage, bool isEnemy = false)
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null) {
			GetComponent<Animator>().SetTrigger(HealthTrigger);
		}
		if (damageText != null)
		{
			damageText.text =  percentage + "%";
		}
	}
	public void EnergyCollected(WizardController.CharacterType type, string percentage, bool isEnemy = false)
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null) {
			animator.SetTrigger ("EnergyCollected");
		}
		if (damageText != null)
		{
			damageText.text =  percentage + "%";
		}
	}

	/// <summary>
	/// Fires "CoolDownFull" on the Animator of the bars passed in, which need not be this instance.
	/// </summary>
	public void CoolDownFull(WizardsBarsUI wizardsBarsUI)
	{
		Animator animator = wizardsBarsUI.GetComponent<Animator>();
		if (animator != null) {
			animator.SetTrigger ("CoolDownFull");
		}
	}
}
