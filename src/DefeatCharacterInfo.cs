/*
 * Sets up the defeat screen after a normal-combat loss by turning on one follow-up panel, and
 * offers buttons that leave it. setData, run from Start, shows the store panel for the first
 * episode's eighth story. Otherwise it shows the upgrade panel when a selected hero has enough
 * level tokens. Failing that, it shows the hard-battle panel when a cleared battle has hard mode
 * unlocked but no hard stars, and the store panel if none does; it may also point the tutorial
 * hand at an upgrade. The Show methods switch back to the map and record the next screen through
 * UILocalStatus.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefeatCharacterInfo : MonoBehaviour
{
    public GameObject UpgradePanel;
    public GameObject taptext;

    public GameObject StorePanel;
    public GameObject HardBattlePanel;
    // Use this for initialization
    bool isUpgrade = false;
    void Start()
    {
        setData();
    }
    public void setData()
    {
        // Other combat types leave every panel as it is.
        if (GameManager.Instance.CombatType != CombatGamePlayType.NormalCombat)
        {
            return;
        }
        var sessionDb = SessionDb.DB;
        var latestEpisode = sessionDb.GetCurrentEpisodeIndex();
        // The finished-level count is read with a 0-based episode index, so episode 1 with 7
        // finished levels gives story 8.
        var latestStory = sessionDb.GetFinishedLevelsInEpisode(latestEpisode - 1) + 1;

        // This fixed story point forces the store panel and skips the upgrade and tutorial-hand
        // checks.
        if (latestEpisode == 1 && latestStory == 8)
        {
            HardBattlePanel.SetActive(false);
            UpgradePanel.SetActive(false);
            StorePanel.SetActive(true);
            return;
        }
        for (int x = 0; x < SessionDb.DB.SelectedHeroesCodes.Length; x++)
        {
            var chrInfo1 = SessionDb.DB.GetCharacterById(SessionDb.DB.SelectedHeroesCodes[x]);
           
            if(chrInfo1 == null)
            {
                continue;
            }
            var tokens=SessionDb.DB.GetTokenCount(chrInfo1.GetTokenID());
            // A LevelTokenMaxCount of -1 never triggers; otherwise, e.g., 10 tokens against a max
            // of 10 is enough. Null hero entries are skipped.
            if (chrInfo1.LevelTokenMaxCount != -1 && tokens >= chrInfo1.LevelTokenMaxCount)
            {
                UpgradePanel.SetActive(true);
                // Invoke finds the method by name, so renaming DisableTapText stops the tap text
                // from hiding after 3 seconds without a compile error.
                Invoke("DisableTapText", 3f);
                isUpgrade = true;
                break;
            }
        }
        var isHardBattle = false;
        if (!isUpgrade)
        {
            var episodes = SessionDb.DB.GetAllEpisodes();
            for (var i = 0; i < episodes.Length; i++)
            {
                var battles = episodes[i].battles;
                var episodeid = episodes[i].id;
                if (GameManager.Instance.CombatType != CombatGamePlayType.NormalCombat)
                {
                    isHardBattle = true;
                    break;
                }
                for (var j = 0; j < battles.Length; j++)
                {
                    var battle = battles[j];
                    // A battle with stars, no hard stars and its hard-unlock animation already
                    // played counts; the first match ends both loops.
                    if (battle.stars > 0 && battle.hardStar == 0 && battle.isHardUnlockAnimationPlayed)
                    {
                        isHardBattle = true;
                        break;
                    }
                }
                if(isHardBattle){
                    break;
                }
            }

            if (isHardBattle)
            {
                HardBattlePanel.SetActive(true);
            }
            else
            {
                StorePanel.SetActive(true);
            }

        }

        // Repeats the token test so the hand appears only when some selected hero can be upgraded,
        // and only between finishing the main tutorial and the character-upgrade tutorial.
        if (TutorialController.Instance.sessionInfo.IsTutorialCompleted && !TutorialController.Instance.sessionInfo.IsCharacterUpgradeTutorialCompleted)
        {
            for (int i = 0; i < SessionDb.DB.SelectedHeroesCodes.Length; i++)
            {
                var chrInfo = SessionDb.DB.GetCharacterById(SessionDb.DB.SelectedHeroesCodes[i]);
                if (chrInfo == null)
                {
                    continue;
                }
                var tokens = SessionDb.DB.GetTokenCount(chrInfo.GetTokenID());
                if (chrInfo.LevelTokenMaxCount != -1 && tokens >= chrInfo.LevelTokenMaxCount)
                {
                    ShowHand();
                    break;
                }
            }
        }
    }


    void DisableTapText()
    {
        taptext.SetActive(false);
    }

    public void ShowCharacterGallery()
    {
        UILocalStatus.SetScreenPath("CharacterGallery/CharacterGalleryNewPanel");
        UILocalStatus.galleryTab = CharacterGalleryTab.Level;

        UIManager.Instance.NavigationControllerInstance.CharacterInfoDrivenType = "Defeat";

        // Only in asynchronous PvP with no live arena is this screen destroyed and the battle and
        // revenge ids cleared; with a positive event score that cleanup waits for the
        // PvPBattleVictory popup's callback. In every other case the screen is only switched to
        // the map.
        if(GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP && !RewardsHandler.Instance.isArenaLive)
        {
            if (GameManager.Instance.pvpUserDetails.eventScore > 0)
            {
                var avatarObj1 = Instantiate(Resources.Load("Prefabs/UI/StoryModes/PvPBattleVictory")) as GameObject;
                avatarObj1.transform.SetParent(transform, false);
                avatarObj1.GetComponent<PvPBattleOver>().SetData("defeat", () =>
                {
                    Destroy(this.gameObject);
                    UIManager.Instance.SwitchToMap();
                    UILocalStatus.SetBattleId(string.Empty);
                    UILocalStatus.SetRevengeId(string.Empty);
                });
            }
            else
            {
                Destroy(this.gameObject);
                UIManager.Instance.SwitchToMap();
                UILocalStatus.SetBattleId(string.Empty);
                UILocalStatus.SetRevengeId(string.Empty);
            }
        }
        else
        {
            UIManager.Instance.SwitchToMap();
        }
    }

    public void ShowStore()
    {
        UIManager.Instance.SwitchToMap();
        UILocalStatus.SetStoreScreenType("Dice");
        UILocalStatus.SetScreenPath("Store/StoreScreen");
    }

    public void ShowHardBattle()
    {
        UIManager.Instance.SwitchToMap();
        // Combat types other than these three leave the stored screen path unchanged.
        if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
        {
            UILocalStatus.SetScreenPath("LiveEvents/LiveEventsPanel");
        }
        else if (GameManager.Instance.CombatType == CombatGamePlayType.NormalCombat)
        {
            UILocalStatus.SetScreenPath("StoryModes/EpisodePanel");
        }
        else if (GameManager.Instance.CombatType == CombatGamePlayType.LiveEventCombat)
        {
            UILocalStatus.SetScreenPath("LiveEvents/NewLiveEvent/LiveEventsPanelNew");
        }

    }

    private void ShowHand()
    {
        GameObject tutorialHand = null;
        // Reuses the shared tutorial hand when one exists, otherwise instantiates a new one from
        // Resources.
        if (Globals.Instance.tutorialHandObject != null)
        {
            tutorialHand = Globals.Instance.tutorialHandObject;
        }
        else
        {
            tutorialHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
        }
        tutorialHand.SetActive(true);
        // When the canvas has children, the hand goes under the child named "Level", which is also
        // moved to the front; a canvas with children but no "Level" child makes this Find fail.
        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            var levelObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            tutorialHand.transform.SetParent(levelObj.transform, false);
            levelObj.transform.SetAsLastSibling();

        }
        else
        {
            tutorialHand.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }
        tutorialHand.transform.SetAsLastSibling();
        var Position = Utility.GetPositionForPoints("510,-585");
        tutorialHand.transform.GetComponent<RectTransform>().anchoredPosition = Position;
        tutorialHand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");
    }
}
