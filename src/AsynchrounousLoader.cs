/*
 * On start, loads scene index 1 asynchronously and, each frame while loading, stretches the mask
 * object's x scale in step with load progress as a progress bar; the flag drops once the load
 * completes.
 */
using UnityEngine;
using System.Collections;

public class AsynchrounousLoader : MonoBehaviour
{
    private AsyncOperation async;
    private bool showLoader;
    public Texture2D LoaderImage;
    public Texture2D SeekBarOutline;
    public Texture2D SeekBarFiller;
    public GUIStyle loadingStyle;
    private Texture2D splashImage;
    private float s_aspec = 1.54f;
    private float d_aspec;
    public GameObject maskobj;
    private Vector3 scale;

    private IEnumerator Start()
    {
        showLoader = true;
        async = Application.LoadLevelAsync(1);
        yield return async;
        showLoader = false;
    }

    public void LoadLevel(int sceneNumber)
    {
    }

    IEnumerator LoadLevelAsynchronously(int sceneNumber)
    {
        showLoader = true;
        async = Application.LoadLevelAsync(sceneNumber);
        yield return async;
        showLoader = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (showLoader)
        {
            if ((async != null) && (maskobj != null))
            {
                // localScale is a struct copy, so the whole vector is read, changed and written
                // back.
                scale = maskobj.transform.localScale;
                // Progress runs from 0 to 1, so width grows from 0 to 15; at 0.5 it is 7.5.
                scale.x = (float)(async.progress * 15);
                maskobj.transform.localScale = scale;
            }
        }
    }
}
