/*
 * Shows a top-of-screen counter for coins, gems or lives and counts it up by a reward amount.
 * SetRewardTopHUDImages must run first, because it stores the reward and the starting total that
 * the UpdateValue coroutine then adds to in steps.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewardTop : MonoBehaviour
{
    public Text rewardTopText;
    public Image rewardTopIcon;
    public GameObject target;
    private int _totalRewards;
    private int rewardCount;
    public void SetRewardTopHUDImages(Destination dest, int reward)
    {
        rewardCount = reward;
        switch (dest)
        {
            case Destination.CoinsCenter:
                _totalRewards = SessionDb.DB.currency.Get(CurrencyType.Coins);
                rewardTopIcon.sprite = Utility.GetIconsImage("Coins");
                rewardTopText.text = _totalRewards.ToString();
                break;
            case Destination.GemsCenter:
                rewardTopIcon.sprite = Utility.GetIconsImage("gem");
                _totalRewards = SessionDb.DB.currency.Get(CurrencyType.Gems);
                rewardTopText.text = _totalRewards.ToString();
                break;
            case Destination.LivesCenter:
                rewardTopIcon.sprite = Utility.GetIconsImage("o1071_1");
                int db = Utility.GetCharacterLevel("o615", true);
                // Lives are shown as current/max, with the max looked up for the character's
                // level, and they leave the stored total unchanged.
                rewardTopText.text = (SessionDb.DB.currency.Get(CurrencyType.Lives) + "/" + GameDb.DB.livesValues.GetLevelLivesData(db).maxLives.ToString());
                break;
        }
        this.GetComponent<Animator>().SetTrigger("Launch");
    }

    public IEnumerator UpdateValue()
    {
        // The reward is split into ten steps of reward/10, 0.07 s apart, and a reward below ten
        // counts up by one instead. For 30 that is 10 steps of 3, and for 7 it is 7 steps of 1.
        int count = rewardCount / 10;
        int counter = 10;
        if (rewardCount < 10)
        {
            count = 1;
            counter = rewardCount;
        }
        yield return new WaitForSeconds(0.005f);
        for (int i = 0; i < counter; i++)
        {
            yield return new WaitForSeconds(0.07f);
            _totalRewards += count;
            if (rewardTopText != null)
            {
                rewardTopText.text = _totalRewards.ToString();
            }
        }
        yield return null;
    }

    public void HideRewardTopHUD()
    {
        Destroy(this.gameObject);
    }
}
