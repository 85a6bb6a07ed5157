/*
 * Fills one chapter row: SetData stores the episode item and chapter number, picks the locked or
 * unlocked icon texture from the episode's asset bundle and writes the localized part label, and
 * PlayButtonAction later passes the stored chapter number back to the episode item. The texture is
 * read at once when the bundle is loaded and through a coroutine callback when it is only cached;
 * a bundle that is not cached leaves the icon as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterItem : MonoBehaviour
{
    public Image icon; 
    public Text labelText;
    public Text buttonText;
    public Button playButton;

    private EpisodeItem _item;
    private int _chapterNo;

    public void SetData(string episodeCode ,int chapterNumber, EpisodeItem episodeItem, bool isLocked, int episodeNumber = 0)
    {
        _item = episodeItem;
        _chapterNo = chapterNumber;

        if (isLocked)
        {
            // Asset names are built as episodeCode + suffix + "_" + chapter, so episode "ep1",
            // locked, chapter 3 asks the bundle for "ep1_6_3".
            LoadAsset(episodeCode, "_6", _chapterNo);
			playButton.interactable = false;

        }else
        { 
            LoadAsset(episodeCode, "_5", _chapterNo);
        }
		// When the bundle still has to be loaded, this runs before the new sprite exists, so the
		// load callback sizes the icon again.
		icon.SetNativeSize();
		labelText.text = LocalizationManager.Instance.GetText("part") + " " + _chapterNo;
    }

    private void LoadAsset(string episodeCode, string i, int _chapterNo)
    {
        if (Assets.Instance.IsBundleCached(episodeCode))
        {
            Texture2D asset = null;
            if (Assets.Instance.IsBundleLoaded(episodeCode))
            {
                asset = Assets.Instance.GetAssetFromBundle(episodeCode, episodeCode + i + "_" + _chapterNo) as Texture2D;
            }
            else
            {
                // The callback runs after the coroutine finishes, so the sprite is created there.
                StartCoroutine(Assets.Instance.LoadBundle(episodeCode, () => {
                    asset = Assets.Instance.GetAssetFromBundle(episodeCode, episodeCode + i + "_" + _chapterNo) as Texture2D;
                    icon.sprite = Sprite.Create(asset, new Rect(0, 0, asset.width, asset.height), Vector2.one * .5f, 100);
                    icon.SetNativeSize();
                }));
                return;
            }
            icon.sprite = Sprite.Create(asset, new Rect(0, 0, asset.width, asset.height), Vector2.one * .5f, 100);
        }
    }

    public void PlayButtonAction()
    {
        _item.ShowLevels(_chapterNo);
    }
}
