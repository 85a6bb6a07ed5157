/*
 * A UI entry for one background: SetData fills its name and thumbnail from the code, and
 * SelectBackGround stores that code and copies the sprite to SetBG.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundSelection : MonoBehaviour
{
    private string code;
    public Text nameText;
    public Image image;
    public Image SetBG;

    public void SetData(BackGroundInfo BGinfo)
    {
        this.code = BGinfo.code;
        this.nameText.text = BGinfo.name;
        this.image.sprite = Resources.Load<Sprite>("UI/BGImages/" + this.code);
    }
    /// <summary>
    /// Relies on SetData having run first to set the code.
    /// </summary>
    public void SelectBackGround()
    {
        SessionDb.DB.BGCode = this.code;
        this.SetBG.sprite = Resources.Load<Sprite>("UI/BGImages/" + this.code);
        Debug.Log("Code : " + this.code);
    }
}
