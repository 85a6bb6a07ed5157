/*
 * Fills in a character card from a CharacterDetails record and shows it. Init skips null records,
 * LevelUp entries and levels of 0 or below, leaving the card unchanged. The name and the type for
 * the level badge come from the game database by id. The portrait, background and type icon are
 * loaded from Resources by id or by the type's integer value. One of three health sprites is
 * chosen by fill ratio, and SetHealthLines draws divider ticks across the health bar from a
 * template object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayCharacterDetails : MonoBehaviour
{
    public Image characterBackground;
    public Image characterImage;
    public Image characterHealth;
    public Image characterCoolDown;
    public Image HealthImage;
    public Text characterName;
    public Text characterLevel;
    public Text characterRank;
    public Image characterLevelImage;
    public Image characterType;
    public Text currentHealth;

    public GameObject healthLines;

    public Sprite HealthFull;
    public Sprite HealthLow;
    public Sprite HealthHalf;


    public void Init(CharacterDetails characterDetails)
    {
        if (characterDetails != null && characterDetails.characterType != WizardController.CharacterType.LevelUp && characterDetails.level > 0)
        {
            characterName.text = GameDb.DB.GetCharacterById(characterDetails.id).name;
            characterLevel.text = characterDetails.level.ToString();
            characterRank.text = characterDetails.rank.ToString();
            characterImage.sprite = Resources.Load<Sprite>("UI/Icons/" + characterDetails.id + "_1");
            characterBackground.sprite = Resources.Load<Sprite>("Images/NewGamePlayUI/TopHud/CharacterBG/CS_card_" + (int)characterDetails.characterType);
            characterType.sprite = Resources.Load<Sprite>("Images/NewGamePlayUI/TopHud/TypeIcons/" + (int)characterDetails.characterType);
            characterLevelImage.sprite = Resources.Load<Sprite>("Images/Characters Gallary/levelbedge_" + (int)GameDb.DB.GetCharacterById(characterDetails.id).characterType);
            characterHealth.fillAmount = characterDetails.currentHealth / characterDetails.totalInitialHealth;
            // Both numbers are rounded up, so 12.1 out of 150 reads as 13/150.
            currentHealth.text = Mathf.Ceil(characterDetails.currentHealth).ToString() + "/" + Mathf.Ceil(characterDetails.totalInitialHealth).ToString();

            // Half or more shows the full sprite, a fifth or more shows the half sprite, and
            // anything below shows the low sprite. For example, 0.3 shows HealthHalf.
            if (characterHealth.fillAmount >= .5)
            {
                HealthImage.sprite = HealthFull;
            }
            else if (characterHealth.fillAmount >= .2)
            {
                HealthImage.sprite = HealthHalf;
            }
            else
            {
                HealthImage.sprite = HealthLow;
            }
            characterCoolDown.fillAmount = characterDetails.currentCoolDown / characterDetails.totalCoolDown;
            SetHealthLines(characterDetails.totalInitialHealth);
            gameObject.SetActive(true);
        }
    }

    private void SetHealthLines(float initialHealth)
    {
        var maxHealthPerLine = 75;

        var parentWidth = healthLines.transform.parent.transform as RectTransform;
        var totalWidth = parentWidth.rect.width;
        var width = -totalWidth / 2;

        var lines = initialHealth / maxHealthPerLine;

        var count = Mathf.CeilToInt(lines);
        if (count > 0)
        {
            // Adding one turns the section count into a slice count, so the count - 1 ticks fall
            // strictly inside the bar's edges.
            count++;

            var x = totalWidth / count;
            var position = width + x;

            // Old ticks are removed before new ones are added, so repeated Init calls do not stack
            // them.
            ResetHealthBarLines();
            for (var i = 0; i < count - 1; i++)
            {
                // The clones share the template's parent. ResetHealthBarLines later finds them by
                // Unity's default "(Clone)" name suffix.
                var line = Instantiate(healthLines) as GameObject;
                line.transform.SetParent(healthLines.transform.parent);
                line.transform.localPosition = new Vector3(position, 0f, 0f);
                line.transform.localRotation = Quaternion.Euler(Vector3.zero);
                line.transform.localScale = new Vector3(1f, 1f, 1f);
                line.gameObject.SetActive(true);
                position += x;
            }
        }
        // The template itself stays hidden. Only its clones are shown.
        healthLines.SetActive(false);
    }

    private void ResetHealthBarLines()
    {
        var childCount = healthLines.transform.parent.transform.childCount;
        if (childCount > 0)
        {
            for (var i = 0; i < childCount; i++)
            {
                var child = healthLines.transform.parent.transform.GetChild(i);
                // Only children whose name matches exactly are removed. Destroy takes effect at
                // the end of the frame, so indexing by the original child count stays valid during
                // the loop.
                if (child.name == "HealthLine(Clone)")
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }
}
