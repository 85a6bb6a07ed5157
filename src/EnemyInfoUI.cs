/*
 * Fills an enemy detail popup from a CharacterInfo and its CombatCharacterInfo. Init writes the
 * portrait, tier icon, level, rank, health, attack and critical text, then calls SetAbility to
 * clone one cell per ability and SetRaceType to set the race text and icon. Close plays a sound
 * and starts the "BackSlide" animation trigger, and Remove destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyInfoUI : MonoBehaviour
{
    public Image _enemyIcon;
    public Image EnemyRacetypeIcon;
    public Text characterName;
    public Text health;
    public Text attack;
    public Text critical;
    public Text EnemyRacetypeText;
    WizardController.CharacterType wizardRace;
    public Image cownIcon;
    public Text level;
    public Text rank;
    public GameObject EnemyAbilityCell;
    public Image BG;
    public ScrollRect scrollRect;

    public void Init(CharacterInfo info,CombatCharacterInfo combatInfo)
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
        _enemyIcon.sprite = Utility.GetImageFromPath("UI/Icons/" + info.id + "_1");
        _enemyIcon.SetNativeSize();
        float healthValue = info.Health;

        if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
        {
            // Hard mode raises health by a master percentage; for example, 1000 health with a
            // value of 20 gives 1000 + 200 = 1200.
            healthValue = healthValue + (healthValue * (GameDb.DB.masterValues.hardModeHealthPercentage / 100f));
        }


        if (BG != null)
        {

            BG.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_card_" + (int)GameDb.DB.GetCharacterById(combatInfo.id).characterType);
        }
        // info.tier must contain a '-'. The text after the first one names the tier icon, so "a-b"
        // gives "b"; if that part is empty, cownIcon is left as it is.
        string cownCode = info.tier.Split('-')[1];
        if (!string.IsNullOrEmpty(cownCode))
        {
            cownIcon.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_" + cownCode + "_1");

            cownIcon.gameObject.SetActive(true);
        }
        level.text = combatInfo.level.ToString();
        rank.text = combatInfo.rank.ToString();
        SetAbility(info,combatInfo.rank);

        // A modifier of 0 counts as no modifier. Otherwise the rounded health is multiplied and
        // then truncated: 1200 with 1.5 shows 1800, and with 0.75 shows 900.
        if (combatInfo.id != string.Empty && combatInfo.enemyHealthModifier != 0)
        {
            health.text = ((int)(Mathf.RoundToInt(healthValue) * combatInfo.enemyHealthModifier)).ToString();
        }
        else
        {
            health.text = Mathf.RoundToInt(healthValue).ToString();
        }
        if (combatInfo.id != string.Empty && combatInfo.enemyDamageModifier != 0)
        {
            attack.text = ((int)(info.Damage * combatInfo.enemyDamageModifier)).ToString();
        }
        else
        {
            attack.text = info.Damage.ToString();
        }
        critical.text = info.baseCriticalPercentage.ToString() + "%";
        EnemyRacetypeIcon.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_card_" + (int)GameDb.DB.GetCharacterById(info.id).characterType);
        wizardRace = info.characterType;
        characterName.text = info.name;
        SetRaceType();
        if(Utility.GetFont() != null)
        {
            characterName.font = Utility.GetFont();
            EnemyRacetypeText.font = Utility.GetFont();
        }
    }

    void SetRaceType()
    {
        string path = string.Empty;
        // Only the five listed types set the text and a path; any other type keeps the previous
        // text and loads from the bare folder path.
        switch (wizardRace)
        {
            case WizardController.CharacterType.Dark:
                EnemyRacetypeText.text = LocalizationManager.Instance.GetText("dark");
                path = "o466_10";
                break;
            case WizardController.CharacterType.Fire:
                EnemyRacetypeText.text = LocalizationManager.Instance.GetText("fire");
                path = "o821_10";
                break;
            case WizardController.CharacterType.Magic:
                EnemyRacetypeText.text = LocalizationManager.Instance.GetText("magic");
                path = "o465_10";
                break;
            case WizardController.CharacterType.Might:
                EnemyRacetypeText.text = LocalizationManager.Instance.GetText("might");
                path = "o464_10";
                break;
            case WizardController.CharacterType.Science:
                EnemyRacetypeText.text = LocalizationManager.Instance.GetText("science");
                path = "o467_10";
                break;
        }
        EnemyRacetypeIcon.sprite = Resources.Load<Sprite>("Images/UI/" + path);
    }
    /// <summary>
    /// Only starts the exit animation; the popup stays until Remove is called.
    /// </summary>
    public void Close()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        GetComponent<Animator>().SetTrigger("BackSlide");
    }

    public void Remove()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The template EnemyAbilityCell is cloned into its own parent once for each non-null ability
    /// and then hidden; null entries are skipped.
    /// </summary>
    void SetAbility(CharacterInfo enemyInfo,int rank)
    {
        int abilityCount = 0;
        AttackInfo[] abilities = enemyInfo.baseAttackInfo;
        int i = 0;
        for (int j = 0; j < abilities.Length; j++)
        {
            AttackInfo ability = abilities[j];
            if (ability != null && i < abilities.Length)
            {
                EnemyAbilityCell enemyAbility = Instantiate(EnemyAbilityCell).GetComponent<EnemyAbilityCell>();
                enemyAbility.transform.SetParent(EnemyAbilityCell.transform.parent, false);
                enemyAbility.SetData(ability.id, ability,rank, enemyInfo);
                i++;
                abilityCount++;
            }
        }
        EnemyAbilityCell.SetActive(false);
        // Fewer than four cells turn horizontal scrolling off; nothing here turns it back on.
        if(abilityCount < 4)
        {
            scrollRect.horizontal = false;
        }
    }
}
