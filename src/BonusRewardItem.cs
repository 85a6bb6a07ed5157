/*
 * Fills one reward cell's icon, texts, XP star and count badge from a reward code. Codes "1", "2"
 * and "3" add itemCount to a running total that persists across calls and show that total in the
 * name text, with the count badge hidden. Any other non-empty code builds its icon path from the
 * code and level and shows level, name and count. An empty or null code blanks the cell with a
 * transparent sprite. GetLevel and GetCode return whatever the last SetContent stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusRewardItem : MonoBehaviour {

    public Image m_Icon;
    public Text m_CountText;
    public Text m_LevelText;
    public Text m_NameText;
    public Text m_CategoryText;
    public GameObject go_XpStar;
    public GameObject go_Count;
   

    int m_Count;
    string m_Level = "0";
    string m_Code = string.Empty;

    /// <summary>
    /// The category text is set first so that the "1" and "2" branches can overwrite it, while "3"
    /// keeps the caller's categoryName.
    /// </summary>
    public void SetContent(string code,string level, string name, string categoryName,int itemCount)
    {
        m_Code = code;

        m_CategoryText.text = categoryName;

        if (!string.IsNullOrEmpty(code))
        {
            if (code.CompareTo("1") == 0)
            {
                name = "Coins";
                m_CategoryText.text = name;
                // m_Count is never reset on this path, so two calls with 5 and then 3 show 8.
                m_Count = m_Count + itemCount;
                m_NameText.text = m_Count.ToString();
                m_Icon.sprite = Resources.Load<Sprite>("UI/VictoryUI/Coin");
                go_XpStar.SetActive(false);
                go_Count.SetActive(false);
            }
            else if (code.CompareTo("2") == 0)
            {
                name = "Gems";
                m_CategoryText.text = name;
                m_Count = m_Count + itemCount;
                m_NameText.text = m_Count.ToString();
                m_Icon.sprite = Resources.Load<Sprite>("UI/VictoryUI/Gem");
                go_XpStar.SetActive(false);
                go_Count.SetActive(false);
            }
            else if (code.CompareTo("3") == 0)
            {
                m_Count = m_Count + itemCount;
                m_NameText.text = m_Count.ToString();
                m_Icon.sprite = Resources.Load<Sprite>("UI/VictoryUI/Cookies");
                go_XpStar.SetActive(false);
                go_Count.SetActive(false);
            }
            else
            {
                m_Level = level;
                // Unlike the first three codes, the count is replaced here rather than added to.
                m_Count = itemCount;

                int levelValue = 0;
                if (!string.IsNullOrEmpty(level))
                {
                    // int.Parse throws a FormatException if level is not numeric text.
                    levelValue = int.Parse(level);
                }

                // An empty or "0" level falls back to icon level 1, so code "x" with level "0"
                // loads "UI/Icons/x_1".
                if (levelValue == 0)
                {
                    levelValue = 1;
                }

                string icon = "UI/Icons/" + m_Code + "_" + levelValue;
                m_Icon.sprite = Resources.Load<Sprite>(icon);
                // Only a level of exactly "0" hides the star; a null level is allowed here too.
                if (string.Equals(level, "0"))
                {
                    go_XpStar.SetActive(false);
                }
                else
                {
                    go_XpStar.SetActive(true);
                }
                
                // The level text shows the raw level string, not the adjusted levelValue.
                m_LevelText.text = m_Level;
                m_NameText.text = name;
                m_CountText.text = m_Count.ToString();
                go_Count.SetActive(true);
            }

        }
        else
        {
            // An empty or null code lands here. m_Code is still stored as that empty or null
            // value.
            string path = "CharacterCreator/Tabs/transparent";
            m_Icon.sprite = Resources.Load<Sprite>(path);
            go_XpStar.SetActive(false);
            go_Count.SetActive(false);
            m_NameText.text = string.Empty;
           
        }
        
    }

    public string GetLevel()
    {
        return m_Level;
    }
    public string GetCode()
    {
        return m_Code;
    }


}
