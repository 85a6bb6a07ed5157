using System;
using UnityEngine;

/// <summary>
/// The normal start of the Combat scene: builds the battle chosen before the scene was loaded and loads it into the
/// arena. LocalGameStarter's test battle runs only when this component is disabled.
/// </summary>
public class SKGameStarter : MonoBehaviour
{
    private ArenaManager arenaManager;

    void Awake()
    {
        arenaManager = FindObjectOfType<ArenaManager>();
    }

    void Start()
    {
        // Quitting from the pause screen leaves the battle for the map.
        arenaManager.OnGameQuit += () => UIManager.Instance.SwitchToMap();
        arenaManager.LoadGame(GetCombatInfo());
        GameManager.Instance.DispatchGameLoadingFinished(Scenes.Combat);
    }

    /// <summary>
    /// A copy of the battle RewardsHandler names (a story or live event battle of GameDb), with the selected squad as
    /// heroes at their level and rank (the session's record, else GameDb's, as the arena reads them). In an
    /// asynchronous PvP battle, or when the code names no battle, the enemies are the opponent's team
    /// (SessionDb.DB.enemies) as one wave, in the combat mode GameManager holds. Hard mode needs nothing here: the
    /// arena reads GameManager.Instance.combatDifficulty itself.
    /// </summary>
    CombatInfo GetCombatInfo()
    {
        CombatInfo battle = GameDb.DB.GetCombatById(RewardsHandler.Instance.battleCode);
        CombatInfo combat = battle != null ? (CombatInfo)battle.Duplicate() : new CombatInfo();
        combat.heroes = Wave(Array.ConvertAll(SessionDb.DB.SelectedHeroesCodes, code => SessionDb.DB.GetCharacterById(code) ?? GameDb.DB.GetCharacterById(code)), WizardController.Team.Left);
        if (battle == null || GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
        {
            combat.enemies = new WaveInfo[] { Wave(SessionDb.DB.enemies, WizardController.Team.Right) };
            combat.combatMode = GameManager.Instance.combatMode;
        }
        return combat;
    }

    /// <summary>
    /// A wave of the given characters at their level and rank. The heroes keep the gear of their own record; the
    /// opponent's characters bring their own artifacts and tricks.
    /// </summary>
    static WaveInfo Wave(CharacterInfo[] characters, WizardController.Team team)
    {
        WaveInfo wave = new WaveInfo(Array.ConvertAll(characters, c => c.id), team);
        for (int i = 0; i < characters.Length; i++)
        {
            CombatCharacterInfo character = wave.characters[i];
            character.level = characters[i].level;
            character.rank = characters[i].rank;
            if (team == WizardController.Team.Right)
            {
                character.artifacts = Array.ConvertAll(characters[i].artifacts, a => new CombatArtifactInfo { id = a == null ? null : a.id });
                character.tricks = Array.ConvertAll(characters[i].tricks, t => new CombatArtifactInfo { id = t == null ? null : t.id });
            }
        }
        return wave;
    }
}
