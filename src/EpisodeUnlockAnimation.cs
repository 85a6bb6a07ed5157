/*
 * Drives an episode unlock card: SetUI stores the episode code and count, loads the Frame_2 and _4
 * sprites and places the card, then ChangeColor reloads the Frame_1 and _1 sprites from those
 * stored values, and EndAnimation removes the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpisodeUnlockAnimation : MonoBehaviour
{
    public Image episodeImage;
    public Image episodeFrameImage;
    public Text episodeText;
    public Text episodeTitleText;
    public Transform parent;
    string _episodeCode;
    int _episodeCount;
    public void SetUI(string episodeCode, Vector3 pos, string episodeName, string episodeTitle, int episodeCount = 0)
    {
        _episodeCode = episodeCode;
        _episodeCount = episodeCount;
        episodeFrameImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/Frame_2");
        episodeImage.sprite = Resources.Load<Sprite>("Images/Episode/Episode_" + _episodeCount + "/"+ _episodeCode +"_4");
        episodeTitleText.text = episodeTitle;
        episodeText.text =  episodeName;
        // Only x follows pos; the current y is kept and z is forced to 0.
        parent.position = new Vector3(pos.x, parent.position.y, 0f);
    }

    public void ChangeColor()
    {
        episodeFrameImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/Frame_1");
        episodeImage.sprite = Resources.Load<Sprite>("Images/Episode/Episode_" + _episodeCount + "/" + _episodeCode + "_1");
    }


    public void EndAnimation()
    {
        // Destroys the grandparent object, which takes this card's whole hierarchy with it.
        Destroy(this.transform.parent.parent.gameObject);
    }
}
