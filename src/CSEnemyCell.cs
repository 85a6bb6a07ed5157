/*
 * Fills an enemy card from a CombatCharacterInfo: Init looks up the base CharacterInfo by id,
 * applies the enemy's level, and setUI draws the icon, type-based badge and background, rank,
 * level and tier stars.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CSEnemyCell : MonoBehaviour
{
    public Image CharacterIcon;
    public Image BG;
    public Image characterLevelIcon, crownImage;
    public Text rankText, levelText;
    public Image[] starImages;
    CharacterInfo characterData;
    CombatCharacterInfo enemyInfo;
    int tierValue = 0;

    public void Init(CombatCharacterInfo info)
    {
        enemyInfo = info;
        characterData = GameDb.DB.GetCharacterById(enemyInfo.id);
        // The level from the combat info is written onto the CharacterInfo that GameDb.DB returns.
        characterData.level = enemyInfo.level;
        name = info.id;
        setUI();
    }

    void setUI()
    {
        //character icon               

        CharacterIcon.sprite = Utility.GetImageFromPath("UI/Icons/" + enemyInfo.id + "_1");
        characterLevelIcon.sprite = Resources.Load<Sprite>("Images/Characters Gallary/levelbedge_" + (int)GameDb.DB.GetCharacterById(enemyInfo.id).characterType);
        if (BG != null) BG.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/CS_card_" + (int)GameDb.DB.GetCharacterById(enemyInfo.id).characterType);

        rankText.text = enemyInfo.rank.ToString();
        levelText.text = enemyInfo.level.ToString();
        // A tier whose second dash-separated part is o1014 gives 3 stars; an unknown id leaves
        // tierValue as it was, 0 on first use.
        string[] tierInfo = characterData.tier.Split('-');
        if (tierInfo.Length >= 2 && !string.IsNullOrEmpty(tierInfo[1]))
        {
            string tierId = tierInfo[1];
            switch (tierId)
            {
                case "o1012": tierValue = 1; break;
                case "o1013": tierValue = 2; break;
                case "o1014": tierValue = 3; break;
                case "o1015": tierValue = 4; break;
                case "o2321": tierValue = 5; break;
            }
        }
        // set star image
        for (int count = 0; count < tierValue; count++)
        {
            starImages[count].gameObject.SetActive(true);
        }
    }

    public void OnClickEnemyInfo()
    {
    }
}
