/*
 * Builds a fixed combat unless the SKGameStarter component is enabled. The combat has one
 * left-team hero wave of three identical codes and two right-team enemy waves. The arena manager
 * loads it, then wizard timings are overridden and combat loading is reported finished.
 */
using UnityEngine;

public class LocalGameStarter : MonoBehaviour
{
    private ArenaManager arenaManager;

    void Awake()
    {
        arenaManager = FindObjectOfType<ArenaManager>();
    }

    void Start()
    {
        if(FindObjectOfType<SKGameStarter>().enabled) return;
        var i = 0;
        var heroes = new WaveInfo(new string[] {
            "o545", "o545", "o545"
        }, WizardController.Team.Left);

        var enemies = new WaveInfo[2];
        // Each slot first gets an empty placeholder, and with length 2 every placeholder is
        // replaced: index 0 gets three codes, index 1 gets two.
        for(i = 0; i < enemies.Length; i++)
        {
            enemies[i] = new WaveInfo(new string[] {}, WizardController.Team.Left);
            if(i == 0)
                enemies[i] = new WaveInfo(new string[] {
                    "o1251", "o1251", "o1251"
                }, WizardController.Team.Right);

            if(i == 1)
                enemies[i] = new WaveInfo(new string[] {
                    "o130", "o565"
                }, WizardController.Team.Right);
        }

        CombatInfo combat = new CombatInfo();
        combat.heroes = heroes;
        combat.enemies = enemies;
        combat.heroes = heroes;

        arenaManager.LoadGame(combat);

        // Runs after LoadGame, so the search covers the wizards present at that point; each gets
        // ready time 1.5 and each of its attacks a cooldown of 8.
        System.Array.ForEach(FindObjectsOfType<WizardController>(), w => {
            w.initialReadyTime = 1.5F;
            System.Array.ForEach(w.GetComponents<IAttack>(), (a) => {
                a.CooldownTime = 8F;
            });
        });

        GameManager.Instance.DispatchGameLoadingFinished(Scenes.Combat);
    }

}
