/*
 * Instantiates effect prefabs, keeps the GameObjects of those that carry an IEffect, and destroys
 * each one when its OnEffectEnd fires. AddEffect can also shake the camera through a BGZoomIn
 * found at Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
    List<GameObject> effectGoList;
    List<IEffect> effectList;
    BGZoomIn bGZoomIn;

    void Start()
    {
        effectGoList = new List<GameObject>();
        effectList = new List<IEffect>();
        bGZoomIn = FindObjectOfType<BGZoomIn>();
    }

    public void RegisterEffect(GameObject prefab)
    {
        if (prefab == null) {
            return;
        }
        // The copy is activated and then queued for destruction at once; nothing is tracked or
        // returned.
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        if(!go.activeSelf)
        {
            go.SetActive(true);
        }
        Destroy(go);
    }

    public IEffect AddEffect(GameObject prefab, Constants.Shake shakeType = Constants.Shake.None)
    {
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        if (!go.activeSelf)
        {
            go.SetActive(true);
        }
        IEffect iEffect = go.GetComponent<IEffect>();
        if (iEffect != null)
        {
            if(shakeType != Constants.Shake.None && bGZoomIn != null)
            {
                bGZoomIn.ShakeCamera(shakeType);
            }
            iEffect.OnEffectEnd += OnEffectEnd;
            effectGoList.Add(go);
            return iEffect;
        }
        // A prefab without an IEffect yields null, and its instance is not tracked.
        return null;
    }

    void OnEffectEnd(IEffect effect)
    {
        var mono = effect as MonoBehaviour;

        // Ended effects not created through AddEffect are not in the list and are left alone.
        var effectGo = effectGoList.Find( go => go == mono.gameObject);
        if(effectGo != null) {
            effectGoList.Remove(effectGo);
            Destroy(effectGo);
        }
    }

    public List<IEffect> GetAllImpactEffect()
    {
        // effectList is rebuilt on each call from the effects still tracked.
        effectList.Clear();
        // Callers get the same list object each time, so its contents change on the next call.
        foreach(GameObject item in effectGoList)
        {
            effectList.Add(item.GetComponent<IEffect>());
        }
        return effectList;
    }
}
