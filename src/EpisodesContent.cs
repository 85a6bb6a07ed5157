/*
 * Rebuilds the episode list each time the object is enabled. OnEnable caches the item prefab and
 * starts Initialize, which clears the old children and spawns one hidden EpisodeItem per episode
 * with its lock state and position. After one frame, Animate pops the items in with staggered
 * delays. Only the item for the current episode subscribes to the expand-completed event, which
 * shows daily rewards once and then unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EpisodesContent : MonoBehaviour
{
    [HideInInspector]public bool isDiceShow;
    public Transform touchPanel;
    private GameObject episodeItemCache;
    void Start()
    {
    }

    void OnEnable()
    {
        GameManager.Instance.CombatType = CombatGamePlayType.NormalCombat;
        episodeItemCache = Resources.Load("Prefabs/UI/StoryModes/EpisodeItem") as GameObject;
        StartCoroutine(Initialize());
        isDiceShow = true;
    }
    private IEnumerator Initialize()
    {
        // Destroy is deferred to the end of the frame, so the yield below lets the old children go
        // before Animate counts transform.childCount.
        foreach (Transform oldItem in transform)
        {
            Destroy(oldItem.gameObject);
        }
        int count = 1;
        bool isLocked = false;
        List<EpisodeInfo> episodesDict = GameDb.DB.GetAllEpisodes().ToList();

        EpisodeItem episodeItem = null;
        GameObject newItem = null;
        foreach (EpisodeInfo _episodeData in episodesDict)
        {
            newItem = Instantiate(episodeItemCache);
            episodeItem = newItem.GetComponent<EpisodeItem>();

            newItem.transform.SetParent(this.transform, false);
            newItem.transform.localScale = Vector3.one;
            ToggleGroup _toggleGroup = this.GetComponent<ToggleGroup>();
            episodeItem.episodeMain.GetComponent<Toggle>().group = _toggleGroup;
            EpisodeInfo data = _episodeData;
            string episodeCode = data.id;

            bool isCompleted = Utility.IsEpisodeCompleted(episodeCode);

            int startPosition = -1024;
            if (Utility.AspectRatio == Utility.AspectRatioType.Tablet)
            {
                startPosition = -1180;
            }
            // Phone layout with three episodes gives -1024 and -1726, then -2428 + 351 = -2077 for
            // the last one.
            int itemPos = startPosition - (count - 1) * 702;
            if (count == episodesDict.Count)
            {
                itemPos += 351;
            }
            episodeItem.SetData(data, episodeCode, count, isLocked, itemPos);

            string currentEpisode = UILocalStatus.GetCurrentEpisodeCode();
            if (currentEpisode != string.Empty && currentEpisode == episodeCode)
            {
                episodeItem.OnExpandAnimationCompletedEvent += OnExpandAnimationCompleted;
            }
            newItem.SetActive(false);
            count++;

            // The lock is set after SetData, so the first uncompleted episode stays open and every
            // episode after it is locked.
            if (!isCompleted)
            {
                isLocked = true;
            }
        }
        yield return null;
        Animate();
        UIManager.Instance.SceneLoading(false);
    }

    void Animate()
    {
        float delay = 0;
        EpisodeItem episodeItem = null;
        Transform currentItem = null;
        for (int i = 0; i < transform.childCount; i++)
        {
            currentItem = transform.GetChild(i);
            episodeItem = currentItem.GetComponent<EpisodeItem>();
            episodeItem.PopAnimation(delay);
            // Each item pops 0.09 s after the one before it, so the fourth starts at 0.27 s.
            delay += 0.09f;
        }
    }

    public void ToggleTouch(bool value)
    {
        touchPanel.gameObject.SetActive(value);
    }

    private void OnExpandAnimationCompleted(EpisodeItem item)
    {
        // Unsubscribing first keeps daily rewards from being shown again on a later expand.
        item.OnExpandAnimationCompletedEvent -= OnExpandAnimationCompleted;
        GameManager.Instance.ShowDailyRewards();
    }
}
