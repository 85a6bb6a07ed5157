/*
 * One slice of the prize wheel. SetContent fills in a missing reward id for some categories,
 * stores the reward, and shows either an icon with a count or a character card. It then places the
 * item 315 units out along the middle of the slice. During a spin WheelBase calls SetAngle each
 * tween update; it counter-rotates the item and records the sector's world z rotation, which
 * GetItemAngle returns. SetContent disables every collider and selects the first one, which
 * EnableCollider later turns on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

public class WheelSector : MonoBehaviour
{

    private enum ITEM_TYPE
    {
        k_Gems = 0,
        k_Coins = 1,
        k_Others = 2
    }
    public float percent;
    public GameObject go_mItem;

    private  CombatReward m_DataTable;
    private float m_Angle;
    private float currentAngle;
    public PolygonCollider2D[] colliders;
    private PolygonCollider2D currentCollider;
    public Text rewardCountText;

    void SetCollider( )
    {

        // The first collider is always chosen. SetContent calls this only when the array is
        // non-empty, so EnableCollider works only after such a SetContent.
        currentCollider = colliders[0];

    }

    public void EnableCollider()
    {
        currentCollider.enabled = true;
    }
   public void DisableColliders()
    {
        if (colliders.Length > 0)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled =false;
            }
        }
    }

	/// <summary>
	/// percentage is this slice's share of the full circle, at 3.6 degrees per percent.
	/// </summary>
	public void SetContent(float percentage,CombatReward data)
	{

        if (colliders.Length > 0)
        {
            DisableColliders();
            SetCollider();
        }


        if (string.IsNullOrEmpty(data.id))
        {
            switch (data.categoryCode)
            {
                case "oc52":
                    var artifacts = GameDb.DB.GetAllArtifacts();
                    // Random.Range with ints excludes its upper bound, so every index is valid.
                    var randomArtifact = artifacts[Random.Range(0, artifacts.Length)];
                    data.id = randomArtifact.id;
                    break;
                case "oc50":
                    var tricks = GameDb.DB.GetAllTricks();
                    var randomTrick = tricks[Random.Range(0, tricks.Length)];
                    data.id = randomTrick.id;
                    break;
                case "oc24":
                    List<CharacterInfo> characters = SessionDb.DB.GetAllNonCustomCharacters();
                    // The character furthest from its token cap comes first. A gap of 10-3=7 beats
                    // 10-9=1.
                    characters = characters.OrderByDescending(c => c.LevelTokenMaxCount - c.collectedCardCount).ToList();
                    data.id = characters[0].id;
                    break;
                case "oc88":
                    data.id = Utility.GetRandomTokenCode();
                    break;


            }
        }

        m_DataTable = data;
        string categoryCode = m_DataTable.categoryCode;

        string code = m_DataTable.id;

        // Only these five category codes get an image. "oc58" is never filled in above, so it
        // relies on an id already present. Other codes leave the item's image unchanged.
        switch (categoryCode)
        {
            case "oc58":
            case "oc52":
            case "oc50":
            case "oc88":
                this.SetImage(code, data);
                break;

            case "oc24":

                this.SetCharacterCard(code);
                break;

        }

        //Set Angle

        float halfAngle = percentage * 3.6f/2;
		float radians = ((Mathf.Deg2Rad * (halfAngle)));
        float temPosX = 315f * Mathf.Cos(radians);
        float temPosY = 315f * Mathf.Sin(radians);
        go_mItem.GetComponent<RectTransform>().anchoredPosition = new Vector2 (temPosX, temPosY);
        go_mItem.transform.eulerAngles = new Vector3(0.0f, 0.0f, -transform.localRotation.z);

        // m_Angle holds the negated quaternion z. SetAngle subtracts the wheel's value from it to
        // keep the item upright.
        m_Angle = -transform.localRotation.z;
        go_mItem.transform.eulerAngles = new Vector3(0,0, (-transform.localRotation.z));
        Vector3 currentAngle = new Vector3(0,0, m_Angle- (-transform.localRotation.z) );
        this.currentAngle = GetComponent<RectTransform>().rotation.eulerAngles.z;

    }

    private void SetImage(string code,CombatReward reward)
    {
        string pickUpCode;
        // Reward icons use the "_1" variant of the code.
        pickUpCode = code + "_1";

        go_mItem.GetComponent<Image>().sprite = Utility.GetIconsImage (pickUpCode);
        rewardCountText.text = "x" + reward.rewardCount;
    }

    private void SetCharacterCard(string code)
    {
         
        CharacterInfo info = SessionDb.DB.GetCharacterById(code);
        // The card background comes from the character type's number. The icon uses the "_10"
        // variant, and the whole card is shrunk to 0.2 to fit the slice.
        go_mItem.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Characters Gallary/" +  "card_" + (int)info.characterType);
        go_mItem.GetComponent<Image>().SetNativeSize();
        go_mItem.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        go_mItem.transform.Find("Icon").GetComponent<Image>().sprite= Utility.GetImageFromPath("Images/UI/Icons/" + code + "_10");
        go_mItem.transform.Find("Icon").GetComponent<Image>().SetNativeSize();
        go_mItem.transform.Find("Icon").gameObject.SetActive(true);
    }


    public  CombatReward GetData()
    {
        return m_DataTable;
    }

    public void SetAngle(float angle)
    {
        go_mItem.transform.eulerAngles = new Vector3(0,0,m_Angle-angle);
        // The stored value is the sector's world z rotation in degrees, which GetItemAngle
        // returns.
        currentAngle = GetComponent<RectTransform>().rotation.eulerAngles.z;
    }

    public float GetItemAngle()
    {
        return currentAngle;
    }

}
