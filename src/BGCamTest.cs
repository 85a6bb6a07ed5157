/*
 * Fits the main and background cameras and background animator to the device aspect ratio, then
 * drives the arena background through its door and game-start transitions. Start loads the
 * background sprites and subscribes to the door manager's full-open event. StartTheGame hands
 * control to ArenaManager. OnDestroy unloads asset bundles and removes the subscription.
 */
using UnityEngine;

public class BGCamTest : MonoBehaviour
{
    public Camera mainCamera;
    public Camera bgCamera;

    private Animator bgAnimator;

    private ArenaManager arenaManager;

    public SpriteRenderer BGSprite;
    public SpriteRenderer BGInSprite;
    public SpriteRenderer DarkSprite;
    public SpriteRenderer ArenaBGSprite;
    public SpriteRenderer BackDropSprite;

    public string backgroundBundleName;
    void Awake()
    {       
        bgAnimator = GetComponent<Animator>();
        bgAnimator.enabled = false;

        // IPhone5 and Android get identical settings (main 12.77, background 5.15, "iPhoneIdle");
        // any other ratio uses the larger 16 and 7.15 sizes, raises the main camera less (y 9
        // instead of 11) and plays "iPadIdle".
        if(Utility.AspectRatio == EAspectRatio.IPhone5)
        {
            mainCamera.orthographicSize = 12.77f;
            mainCamera.transform.localPosition = new Vector3(0, 11, -10);

            bgCamera.orthographicSize = 5.15f;
            bgCamera.transform.localPosition = new Vector3(0.05f, -1.8f, -10);

            bgAnimator.enabled = true;
            bgAnimator.Play("iPhoneIdle", 0);        
        }
        else if (Utility.AspectRatio == EAspectRatio.Android)
        {
            mainCamera.orthographicSize = 12.77f;
            mainCamera.transform.localPosition = new Vector3(0, 11, -10);

            bgCamera.orthographicSize = 5.15f;
            bgCamera.transform.localPosition = new Vector3(0.05f, -1.8f, -10);

            bgAnimator.enabled = true;
            bgAnimator.Play("iPhoneIdle", 0);
        }
        else
        {
            mainCamera.orthographicSize = 16f;
            mainCamera.transform.localPosition = new Vector3(0, 9, -10);
            bgCamera.orthographicSize = 7.15f;
            bgCamera.transform.localPosition = new Vector3(0.05f, -1.8f, -10);

            bgAnimator.enabled = true;
            bgAnimator.Play("iPadIdle", 0);
        }

        // Outside the first scene the door transition fires straight from Awake, before Start
        // subscribes to the door event.
        if(GameManager.Instance.isFirstScene == false)
        {
            DoorAnimationFinished();
        }
    }

    GameManager gameManager;
    void Start ()
    {
        gameManager = GameManager.Instance;
        arenaManager = FindObjectOfType<ArenaManager>();

        // The bundle name is replaced only when combat info carries a non-empty code; otherwise
        // the inspector value stays and is what OnDestroy unloads.
        if(arenaManager.combatInfo != null && !string.IsNullOrEmpty(arenaManager.combatInfo.backgroundCode))
        {
            backgroundBundleName = arenaManager.combatInfo.backgroundCode;
        }

        if (GameManager.Instance.isFirstScene == true)
        {
            UpdateBackground();
        }

        UIManager.Instance.DoorManagerInstance.OnFullDoorOpened += DoorAnimationFinished;
    }

    void UpdateBackground()
    {
        // BGCode is cleared after loading, so a given code produces one set of Resources loads.
        if(!string.IsNullOrEmpty(SessionDb.DB.BGCode))
        {
            BGSprite.sprite = Resources.Load<Sprite>("BGScenes/" + SessionDb.DB.BGCode + "/Overlay");
            BGInSprite.sprite = Resources.Load<Sprite>("BGScenes/" + SessionDb.DB.BGCode + "/BG");
            DarkSprite.sprite = Resources.Load<Sprite>("BGScenes/" + SessionDb.DB.BGCode + "/Dark 2");
            ArenaBGSprite.sprite = Resources.Load<Sprite>("BGScenes/" + SessionDb.DB.BGCode + "/Arena");
            BackDropSprite.sprite = Resources.Load<Sprite>("BGScenes/" + SessionDb.DB.BGCode + "/BackDrop");
            SessionDb.DB.BGCode = null;
        }
    }

    /// <summary>
    /// sceneId defaults to Combat for the call from Awake; for any other scene only the door sound
    /// plays and no animator trigger is set.
    /// </summary>
    public void DoorAnimationFinished(Scenes sceneId = Scenes.Combat)
    {
        //background plays sound of doors opening
        AudioSource audiosource = GetComponent<AudioSource>();
        ATSoundManager.Instance.PlaySound(audiosource, audiosource.clip, false, 0f);

        if (sceneId == Scenes.Combat)
        {
            if (Utility.AspectRatio == EAspectRatio.IPhone5)
            {
                bgAnimator.SetTrigger("iPhone");
            }
            else if (Utility.AspectRatio == EAspectRatio.Android)
            {
                bgAnimator.SetTrigger("iPhone");
            }
            else
            {
                bgAnimator.SetTrigger("iPad");
            }
        }
    }


    public void StartTheGame()
    {

        arenaManager.StartGame();

        // Only the overlay, inner and dark sprites are cleared; the arena and backdrop sprites
        // stay visible.
        bgAnimator.enabled = false;
        BGSprite.sprite = null;
        BGInSprite.sprite = null;
        DarkSprite.sprite = null;

    }
    void OnDestroy()
    {
        // gameManager is assigned in Start, so if Start never ran no bundles are unloaded here.
        if (gameManager != null)
        {
            gameManager.UnloadAssetBundles();

            if (gameManager.assetBundleHandler != null)
                gameManager.assetBundleHandler.UnloadAssetBundle(backgroundBundleName, true);
        }

        // Removes the handler added in Start so the door manager keeps no reference to this
        // destroyed object.
        if (UIManager.Instance != null)
            UIManager.Instance.DoorManagerInstance.OnFullDoorOpened -= DoorAnimationFinished;
    }
}
