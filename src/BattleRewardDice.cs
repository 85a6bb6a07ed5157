using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chest panel of the victory rewards (Prefabs/UI/BattleOver/BattleRewardPanel, on its child BattleRewardDice):
/// the battle's chest becomes a treasure die on one hero of the squad, or, when every hero already carries a die,
/// the squad is shown with none. Tapping closes the panel and goes on as the victory rewards do: the dialogues after
/// the victory, then the level-up screen or the map.
/// </summary>
public class BattleRewardDice : MonoBehaviour
{
    /// <summary>The hero that gets the die, or the squad when none can.</summary>
    public Image[] heroIcons;
    public GameObject chestView;
    public GameObject noChestView;
    bool isFromLevelUp;

    /// <summary>
    /// Puts the chest on the hero as a die that opens after the battle's dice timer (or its tier's dice duration), as
    /// BattleRewards.GiveChestRewards does; the caller marks the battle's chest as given.
    /// </summary>
    public void SetDataForChestToCharacter(List<CombatReward> chestRewards, string charId, bool isFromLevelUp)
    {
        this.isFromLevelUp = isFromLevelUp;
        CharacterInfo charInfo = SessionDb.DB.GetCharacterById(charId);
        bool isAsyncPvP = GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP;
        charInfo.battleId = isAsyncPvP ? RewardsHandler.Instance.episodeCode : RewardsHandler.Instance.battleCode;
        charInfo.episodeId = RewardsHandler.Instance.episodeCode;

        CombatInfo combatInfo = GameDb.DB.GetCombatById(RewardsHandler.Instance.battleCode);
        int diceTimer = 0;
        float gemPerSec = 0f;
        if (combatInfo != null)
        {
            diceTimer = TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted ? combatInfo.diceTimer : 1;
            if (diceTimer > 0)
                gemPerSec = GameDb.DB.masterValues.GemsFactor;
        }
        if (diceTimer <= 0)
        {
            TierInfo.LevelRequirement requirement = GameDb.DB.GetTierById(charInfo.tier.Split('-')[1]).LevelRequirements(charInfo.level);
            diceTimer = requirement.levelDiceDuration;
            gemPerSec = (float)requirement.levelDiceDuration / (float)requirement.levelSpeedUpCost;
        }
        // The caller clears its list afterwards, so the hero keeps a copy.
        Utility.AddTreasureToCharacter(charId, new List<CombatReward>(chestRewards), diceTimer + ServerTimer.Instance.ServerTimeStamp, gemPerSec, RewardsHandler.Instance.pvpAttackId, isAsyncPvP ? 1 : 0);

        switch (GameManager.Instance.CombatType)
        {
            case CombatGamePlayType.NormalCombat: RewardsSession.Instance.AddTreasureDiceCount(1, "Story"); break;
            case CombatGamePlayType.PVPCombat: RewardsSession.Instance.AddTreasureDiceCount(1, "PVP"); break;
            case CombatGamePlayType.AsynchronousPVP: RewardsSession.Instance.AddTreasureDiceCount(1, "AsyncPVP"); break;
            case CombatGamePlayType.LiveEventCombat: RewardsSession.Instance.AddTreasureDiceCount(1, "Live"); break;
        }
        Show(new string[] { charId }, true);
    }

    /// <summary>
    /// No hero of the squad is free for the chest: the squad is shown without a die.
    /// </summary>
    public void SetDataForNoChest(string[] heroCodes)
    {
        Show(heroCodes, false);
    }

    void Show(string[] heroCodes, bool hasChest)
    {
        chestView.SetActive(hasChest);
        noChestView.SetActive(!hasChest);
        for (int i = 0; i < heroIcons.Length; i++)
        {
            heroIcons[i].gameObject.SetActive(i < heroCodes.Length);
            if (i < heroCodes.Length)
                heroIcons[i].sprite = Utility.GetIconsImage(heroCodes[i] + "_1");
        }
    }

    /// <summary>
    /// The panel's button: closes it and shows the dialogues after the victory, if any, before going on.
    /// </summary>
    public void TapAction()
    {
        Destroy(transform.parent.gameObject);
        if (isFromLevelUp)
            return;
        List<DialogueData> dialogues = Utility.IsDialogueAvailable(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, DialogueData.DialogueTime.AfterVctoryUI);
        if (dialogues != null && dialogues.Count > 0)
        {
            UIManager.Instance.DialogueControllerInstance.AddDialougedata(dialogues);
            UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += ContinueTheFlow;
            UIManager.Instance.DialogueControllerInstance.ShowDialogue();
        }
        else
        {
            ContinueTheFlow();
        }
    }

    /// <summary>
    /// The level-up screen when the player levelled up (its tap comes back here), else the map (on the screen of the battle's mode), with the game saved.
    /// </summary>
    static void ContinueTheFlow()
    {
        UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= ContinueTheFlow;
        if (SessionDb.DB.isCCleveledUp)
        {
            Transform canvasTransform = UIManager.Instance.HudControllerInstance == null ? MainCanvas.MainCanvasInstance.transform : UIManager.Instance.HudControllerInstance.transform.parent;
            GameObject levelUp = Instantiate(Resources.Load("Prefabs/UI/StoryModes/CCLevelUp")) as GameObject;
            levelUp.transform.SetParent(canvasTransform, false);
            levelUp.GetComponent<CCLevelUp>().next = ContinueTheFlow;
        }
        else
        {
            UIManager.Instance.NavigationControllerInstance.GoToHomeScreen();
            GameManager.Instance.SaveGame(Utility.IsEpisodeCompleted(RewardsHandler.Instance.episodeCode) ? GameSavingStates.EpisodeFinish : GameSavingStates.BattleFinish);
            UIManager.Instance.SwitchToMap();
            CombatGamePlayType type = GameManager.Instance.CombatType;
            if (type == CombatGamePlayType.NormalCombat || type == CombatGamePlayType.AsynchronousPVP || type == CombatGamePlayType.LiveEventCombat)
                UILocalStatus.SetScreenPath(type == CombatGamePlayType.NormalCombat ? "StoryModes/EpisodePanel" : type == CombatGamePlayType.AsynchronousPVP ? "LiveEvents/LiveEventsPanel" : "LiveEvents/NewLiveEvent/LiveEventsPanelNew");
        }
    }
}
