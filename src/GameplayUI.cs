/*
 * Drives the in-battle overlay from the arena manager's events, which Awake subscribes to. A new
 * wave shows a wave banner, and a wizard finishing its move hides it again. On game over, when the
 * game manager's first-scene flag is set, a victory or defeat screen opens; otherwise a result
 * panel is shown in this scene. In the first-scene case with a non-empty battle code, the result
 * screen waits for a background zoom-out, and OnZoomFinished later reads the winner that
 * OnGameOver stored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameplayUI : MonoBehaviour
{
    ArenaManager manager;
    public GameObject gameOverPanel;

    public GameObject waveTextPanel;


    Text gameOverText;

    public Text waveText;

    WizardController.Team winner;



	private void Awake()
	{
        // Every handler below uses manager, so an object named BattleArena carrying an
        // ArenaManager must exist when Awake runs.
        manager = GameObject.Find("BattleArena").GetComponent<ArenaManager>();
        manager.OnWizardEndsMoving += OnWizardEndMoving;
        manager.OnNewWaveCreated += OnNewWaveCreated;
        manager.OnGameOver += OnGameOver;
        manager.OnGameStart += OnGameStart;

        gameOverText = transform.Find("GameOverPanel/Image/Text").GetComponent<Text>();
        if (Utility.GetFont() != null)
        {
            waveText.font = Utility.GetFont();
            gameOverText.font = Utility.GetFont();
        }
        // The tablet ratio gets a 2048x1536 reference resolution. Screens wider than 2000 pixels,
        // or any of the listed device ratios, get 2560x1536. Anything else keeps the scaler's
        // inspector value.
        if (Utility.AspectRatio == EAspectRatio.IPad)
        {
           gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(2048f, 1536f);
        }
        else if (Screen.width > 2000 || Utility.AspectRatio == EAspectRatio.IPhoneX || Utility.AspectRatio == EAspectRatio.OnePlus6 || Utility.AspectRatio == EAspectRatio.MiNote5Pro)
        {
            gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(2560, 1536f);
        }

    }

   
    void OnNewWaveCreated(int currentWave)
    {
        // Waves arrive zero-based, so wave 0 is shown as the localized wave prefix followed by 1.
        waveText.text = LocalizationManager.Instance.GetText("wave") + (currentWave + 1).ToString();
        waveTextPanel.SetActive(true);
    }

    public void HelpScreenTap()
    {
        manager.tutorialManager.OnTapHelpScreen();
    }

    void loadBattleOverUI(WizardController.Team winningTeam)
    {
        if (winningTeam == WizardController.Team.Left)
        {
            UIManager.Instance.CreateScreen("StoryModes/BattleVictory", false);
        }
        else
        {
            UIManager.Instance.CreateScreen("StoryModes/BattleDefeat", false);
        }

    }

    void OnGameOver(WizardController.Team winningTeam)
    {
        // Stored because in the zoom-out path the result screen is built later by OnZoomFinished,
        // which takes no argument.
        winner = winningTeam;
        if (GameManager.Instance.isFirstScene)
        {
            if (!string.IsNullOrEmpty(RewardsHandler.Instance.battleCode))
            {
                FindObjectOfType<BGZoomIn>().StartZoomOut();
            }
            else
            {
                loadBattleOverUI(winningTeam);
            }

        }

        else
        {
            if(winningTeam == WizardController.Team.Left)
            {
                gameOverText.text = "You Win!!! \nPlay Again.";
            }

            else
            {
                gameOverText.text = "You Lose \nGame Over";
            }

            gameOverPanel.SetActive(true);
        }

    }

    public void OnZoomFinished()
    {
        loadBattleOverUI(winner);
    }

    public void Restart()
    {
        gameOverPanel.SetActive(false);
        // Inside the first scene Restart only hides the panel and does not reload combat.
        if (!GameManager.Instance.isFirstScene)
        {
            GameManager.Instance.LoadScene(Scenes.Combat);
        }

    }

    void OnGameStart()
    {
        if (manager.combatInfo.enemies.Length > 1)
        {
        }

    }

    public void OnWizardEndMoving()
    {
        waveTextPanel.SetActive(false);

    }


    void OnDestroy()
    {

        manager.OnNewWaveCreated -= OnNewWaveCreated;
        manager.OnGameOver -= OnGameOver;
        manager.OnWizardEndsMoving -= OnWizardEndMoving;

    }

}
