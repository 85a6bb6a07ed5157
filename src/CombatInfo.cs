/*
 * Holds the configuration of one combat: background, level, hero and enemy waves, dialogues,
 * rewards, tutorial steps, dice timing and tap-to-block settings. The constructor sets each array
 * field to an empty array and heroes to an empty left-team wave, so IsChestAvailable and Duplicate
 * can walk the arrays of a freshly built instance. Duplicate builds a new CombatInfo and copies
 * dialogue, enemy wave, hero wave, reward and in-game reward entries through their own Duplicate
 * methods, while the remaining fields are assigned directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class CombatInfo : ATBaseModel
{
    public string backgroundCode;
    public string[] backgroundCodes;
    public int combatLevel;
    public int noOfHeroes;
    public string victoryStarCondition;
    public bool bossPresent;
    public int numberOfSpinWheelSpins;
    public DialogueData[] dialogueInfo;
    public string storyDialogues;
    public CombatReward[] rewards;
    public WaveInfo heroes;
    public WaveInfo[] enemies;
    public InGameReward[] inGameRewards;

    //Dice Timer In Seconds
    public int diceTimer;
    public WizardController.CharacterType[] heroesRequirements;
    public CombatMode combatMode;
    public CombatTutorialStep[] combatTutorial;

    //Hard Mode Settings
    public int hardModeStarRequirement;

    //Spin Wheel Purchase Settings
    public string purchaseSpinWheel;
    public float tapToBlockCoolDown;
    public int noOfBlocksForCombo;
    public TapToBlockComboType comboType;
    public bool isDiceTutorialEnabled;
    public bool isHardModeDiceTutorialEnabled;

    /// <summary>
    /// True when at least one enemy wave has a non-null, non-empty chests array; for example, waves
    /// whose chests are null, empty and [c] give true because of the third wave.
    /// </summary>
    public bool IsChestAvailable
    {
        get
        {
            WaveInfo[] enemiesChest = System.Array.FindAll(enemies, e => e.chests != null && e.chests.Length > 0);
            return enemiesChest.Length > 0;
        }
    }

    public CombatInfo()
    {
        dialogueInfo = new DialogueData[0];
        rewards = new CombatReward[0];
        inGameRewards = new InGameReward[0];
        heroes = new WaveInfo(new string[0], WizardController.Team.Left);
        enemies = new WaveInfo[0];
        heroesRequirements = new WizardController.CharacterType[0];
        combatTutorial = new CombatTutorialStep[0];
        backgroundCodes = new string[0];

    }

    /// <summary>
    /// Returns the copy typed as ATBaseModel, so callers cast it back to CombatInfo to reach the
    /// combat fields.
    /// </summary>
    public override ATBaseModel Duplicate()
    {
        CombatInfo model = new CombatInfo();

        model.id = this.id;
        model.cost = this.cost;
        model.backgroundCode = this.backgroundCode;
        model.combatLevel = this.combatLevel;
        model.noOfHeroes = this.noOfHeroes;
        model.victoryStarCondition = this.victoryStarCondition;
        model.bossPresent = this.bossPresent;
        model.hardModeStarRequirement = this.hardModeStarRequirement;
        model.numberOfSpinWheelSpins = this.numberOfSpinWheelSpins;
        // This array, like combatTutorial and backgroundCodes below, is assigned by reference, so
        // the copy and the source share one array instance and a change to an element through
        // either shows in both.
        model.heroesRequirements = this.heroesRequirements;

        List<DialogueData> dialogueInfoList = new List<DialogueData>();
        Array.ForEach(dialogueInfo, (r) =>
        {
            dialogueInfoList.Add(r.Duplicate());
        });
        model.dialogueInfo = dialogueInfoList.ToArray();

        model.storyDialogues =  this.storyDialogues;


        // Enemy waves are duplicated in order, so each wave in the copy keeps the same index it
        // had in the source.
        List<WaveInfo> wavesList = new List<WaveInfo>();
        Array.ForEach(this.enemies, (w) =>
        {
            wavesList.Add(w.Duplicate());
        });

        model.enemies = wavesList.ToArray();
        model.heroes = this.heroes.Duplicate();

        List<CombatReward> rewardsList = new List<CombatReward>();
        Array.ForEach(this.rewards, (r) =>
        {
            rewardsList.Add(r.Duplicate());
        });

        model.rewards = rewardsList.ToArray();

        List<InGameReward> inGameRewardsList = new List<InGameReward>();
        Array.ForEach(this.inGameRewards, (r) =>
        {
            inGameRewardsList.Add(r.Duplicate());
        });
        model.inGameRewards = inGameRewardsList.ToArray();
        model.diceTimer = this.diceTimer;
        model.combatMode = this.combatMode;
        model.combatTutorial = this.combatTutorial;
        model.purchaseSpinWheel = this.purchaseSpinWheel;
        model.noOfBlocksForCombo = this.noOfBlocksForCombo;
        model.tapToBlockCoolDown = this.tapToBlockCoolDown;
        model.comboType = comboType;
        model.isDiceTutorialEnabled = isDiceTutorialEnabled;
        model.isHardModeDiceTutorialEnabled = isHardModeDiceTutorialEnabled;
        model.backgroundCodes = backgroundCodes;

        return model;
    }
}
