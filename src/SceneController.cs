/*
 * Tracks the current and previous scene and switches scenes after a delay, running the coroutine
 * on the GameManager instance because this class is not a MonoBehaviour. SwitchScene updates both
 * fields and SceneData, raises OnSceneLoadingStart, then schedules the load.
 * OnSceneLoadingFinished fires only when a caller invokes DispatchSceneLoadingFinished.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

using MiniJSON;

public class SceneController
{
    private Scenes currentScene;
    private Scenes previousScene;
    private SceneData sceneData;

    private GameManager gameManager;

    public Action<Scenes> OnSceneLoadingStart;
    public Action<Scenes> OnSceneLoadingFinished;

    public SceneController()
    {
        var activeScene = SceneManager.GetActiveScene();
        previousScene = Scenes.None;
        // The build index is cast straight to Scenes, so index 3 becomes the member whose value is
        // 3.
        currentScene = (Scenes)activeScene.buildIndex;
        gameManager = GameManager.Instance;
    }


    public Scenes CurrentScene
    {
        get { return currentScene; }
    }

    public Scenes PreviousScene
    {
        get { return previousScene; }
    }

    ~SceneController()
    {
        this.OnSceneLoadingStart = null;
        this.OnSceneLoadingFinished = null;
    }

    public void Init()
    {
    }

    public void SwitchScene(Scenes sceneId)
    {
        previousScene = currentScene;
        currentScene = sceneId;
        sceneData = new SceneData(sceneId);

        if (this.OnSceneLoadingStart != null)
            this.OnSceneLoadingStart.Invoke(sceneId);

        // The load waits a second, so the unload below is requested first.
        gameManager.StartCoroutine(Load());

        // Combat is never unloaded here, and no unload is requested when there is no previous
        // scene.
        if (PreviousScene != Scenes.None && PreviousScene != Scenes.Combat)
        {
            // Unloads by the enum member's name, so that name must match the scene's name.
            SceneManager.UnloadSceneAsync(PreviousScene.ToString());
        }
    }

    IEnumerator Load()
    {
        yield return new WaitForSeconds(1.0f);
        SceneManager.LoadScene((int)currentScene);
    }

    public void DispatchSceneLoadingFinished(Scenes scn)
    {
        if (this.OnSceneLoadingFinished != null)
            this.OnSceneLoadingFinished(scn);
    }

    public SceneData GetSceneData() {
        return sceneData;
    }

    public class SceneData
    {
        public Scenes sceneName;

        public SceneData(Scenes sceneId)
        {
            this.sceneName = sceneId;
        }
    }
}
