/*
 * Builds the achievements screen: merges the static achievement list with the player's session
 * progress, orders it, spawns one AchievementItem row per entry and slides the panel in; the back
 * button slides it out and destroys it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementView : MonoBehaviour
{
    public Transform contentTrans;
    public Animator launchAnimator;
    GameObject achievementItem;
    void Start()
    {
        // Loaded before SetData, which instantiates it for each row.
        achievementItem = Resources.Load("Prefabs/UI/Achievements/AchievementItem") as GameObject;
        SetData();
        launchAnimator.SetTrigger("Slide");
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);

    }

    void SetData()
    {
        List<AchievementInfo> gameDataInfoList = GameDb.DB.GetAllAchievements();
        List<AchievementInfo> sessionDataInfoList = SessionDb.DB.GetAllAchievements();

        List<AchievementInfo> fianlDataInfoList = new List<AchievementInfo>();
        fianlDataInfoList.AddRange(gameDataInfoList);
        // Session progress overwrites the game entry with the same id; session entries with no
        // game entry are dropped.
        for (int i = 0; i < sessionDataInfoList.Count; i++)
        {
            AchievementInfo sessionData = sessionDataInfoList[i];
            AchievementInfo gameInfo =fianlDataInfoList.Find(delegate (AchievementInfo obj) { return obj.id == sessionData.id; });
            if (gameInfo != null)
            {
                gameInfo.itemCount = sessionData.itemCount;
                gameInfo.starCollected = sessionData.starCollected;
                gameInfo.status = sessionData.status;
                gameInfo.achievementRewardsList = sessionData.achievementRewardsList;
            }
        }
        // Parameters are swapped, so rows sort descending by stars earned minus stages marked '1':
        // starCollected 2 with "1,0,0" scores 1, above a fully claimed row's 0.
        fianlDataInfoList.Sort((y, x) => (x.starCollected - x.status.Count(c => c == '1')).CompareTo(y.starCollected - y.status.Count(c => c == '1')));
        for (int i = 0; i < fianlDataInfoList.Count; i++)
        {
            GameObject achievementObj = Instantiate(achievementItem);
            // SetParent keeps world values here, so scale and position are reset next.
            achievementObj.transform.SetParent(contentTrans);
            achievementObj.transform.localScale = Vector3.one;
            achievementObj.transform.localPosition = Vector3.zero;

            AchievementInfo info = fianlDataInfoList[i];
            achievementObj.transform.GetComponent<AchievementItem>().SetData(info);
        }
    }

    public void BackButtonAction()
    {
        launchAnimator.SetTrigger("SlideBack");
        // Destroy waits half a second so the slide-back animation can play.
        Invoke("Remove", 0.5f);
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
	}

    void Remove()
    {
        Destroy(gameObject);
    }

}
