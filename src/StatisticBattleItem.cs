/*
 * Renders one row of the statistics panel's PVP battle list and handles its action button. Init
 * decides win or loss from the battle status, where only Win counts as a win, and then styles the
 * row. Won rows switch to green sprites, the share sprite, localized win text and the live event's
 * cost as the reward count. Lost rows keep the prefab's look apart from opponent name and rank.
 * The button shares on a win and starts a revenge match on a loss.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StatisticBattleItem : MonoBehaviour
{
    public Text rankText;
    public Text nameText;
    public Text statusText;
    public Text rewardCountText;
    public Image nameBG;
    public Image bg;
    public Image revengeButtonImage;

    public Sprite greenNameSprite;
    public Sprite greenBgSprite;

    public Sprite shareButtonSprite;

    bool isWon;
    PVPBattleInfo battleInfo;

    void Start()
    {
    }

    public void Init(PVPBattleInfo info)
    {
        isWon = true;
        switch (info.battleWinStatus)
        {
            case BattleStatus.Win:
                isWon = true; break;
            default:
                isWon = false; break;
        }
        battleInfo = info;
        setUI();
    }

    void setUI()
    {
        setWonUI();
    }

    void setWonUI()
    {
        if (isWon)
        {
            nameBG.sprite = greenNameSprite;
            bg.sprite = greenBgSprite;
            revengeButtonImage.sprite = shareButtonSprite;
            // On a win, the button's parent object is hidden, along with the share button inside
            // it.
            revengeButtonImage.transform.parent.gameObject.SetActive(false);
            revengeButtonImage.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("shareButton");
            revengeButtonImage.transform.Find("Text").GetComponent<Outline>().effectColor = new Color(45 / 255f, 0 / 255f, 146 / 255f);
            // The reward count comes from the live event's cost, looked up by the battle's
            // eventId.
            rewardCountText.text = GameDb.DB.GetLiveEventById(battleInfo.eventId).cost.ToString();
            statusText.text = LocalizationManager.Instance.GetText("youWon");
            statusText.color = new Color(0, 1, 0, 1);
            statusText.GetComponent<Outline>().effectColor = new Color(9 / 255f, 87 / 255f, 45 / 255f);
            // For underage players the button image itself is also hidden.
            if(SessionDb.DB.underAge)
            {
                revengeButtonImage.gameObject.SetActive(false);
            }
        }
        nameText.text = battleInfo.opponent.name;
        rankText.text = battleInfo.opponent.pvpRank.ToString();
    }

    public void RevangeButtonClick()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        if (isWon)
        {
            shareClick();
        }
        else
        {
            revangeClick();
        }
    }

    void revangeClick()
    {
        PlaySoundManager.Instance.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        UIManager.Instance.HomeClick();
        // The coroutine runs on UIManager because a coroutine stops when its MonoBehaviour's
        // object is destroyed, and this row's ancestor is destroyed on the next line.
        UIManager.Instance.StartCoroutine(ShowRevange(battleInfo.opponent));
        // Removes the ancestor six levels up; changing the prefab's nesting depth changes which
        // object is destroyed here.
        Destroy(transform.parent.parent.parent.parent.parent.parent.gameObject);
    }

    IEnumerator ShowRevange(PVPUser pvpUser)
    {
        // Waits one frame, so the setup below runs after the HomeClick call has finished.
        yield return null;
        UILocalStatus.SetCurrentArenaCode(battleInfo.eventId);
        UILocalStatus.SetRevengeId(battleInfo.arenaId);
        UILocalStatus.SetBattleId(battleInfo.battleId);
        GameManager.Instance.GetComponent<AsyncPVPController>().revangeUser = pvpUser;
        // Revenge data is set through UILocalStatus, the PVP controller and the combat type before
        // the live events panel loads, so that the panel is loaded with this state already in
        // place.
        GameManager.Instance.CombatType = CombatGamePlayType.AsynchronousPVP;
        ScreenTraceClass screen = new ScreenTraceClass();
        screen.Path = "LiveEvents/LiveEventsPanel";
        screen.IsLoadFromResources = true;
        UIManager.Instance.NavigationControllerInstance.LoadScreen(screen, true, true);
    }
    void shareClick()
    {
    }
}
