/*
 * Drives a networked match from the local side by reacting to dispatcher events. On match ready it
 * tags the stored heroes Left for the host or Right for the client and sends them out. When combat
 * info arrives it loads the arena, turns off every wizard's CombatAI and reports the scene loaded.
 * On game start it tells the GameManager that combat loading finished. StartNetworkGame must be
 * called before match ready fires, because that handler reads the stored combat info.
 */
using System;
using Obtania;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class NetworkGameStarter : MonoBehaviour
{
    NetworkEventDispatcher eventDispatcher;
    MatchController matchController;
    ArenaManager arenaManager;
    NetworkManager networkManager;
	CombatInfo combatInfo;

    private void Awake()
    {
		matchController = FindObjectOfType<MatchController> ();
        eventDispatcher = FindObjectOfType<NetworkEventDispatcher>();
        // Network gameplay objects. 
        networkManager = FindObjectOfType<NetworkManager>();
        arenaManager = FindObjectOfType<ArenaManager>();
        eventDispatcher.OnMatchReady += HandleMatchReady;
        eventDispatcher.OnReceivedCombatInfo += HandleReceivedCombatInfo;
		eventDispatcher.OnGameStart += HandleGameStart;
        eventDispatcher.OnBadConnection += HandleBadConnection;
        
    }

    private void OnDestroy()
    {
		eventDispatcher.OnMatchReady -= HandleMatchReady;
		 eventDispatcher.OnReceivedCombatInfo -= HandleReceivedCombatInfo;
		eventDispatcher.OnGameStart -= HandleGameStart;
        eventDispatcher.OnBadConnection -= HandleBadConnection;

        // The network manager is shut down whenever this starter is destroyed, right after the
        // handlers are removed.
        NetworkManager.Shutdown();
    }

    private void HandleReceivedCombatInfo(CombatInfo combatInfo)
    {
        arenaManager.LoadGame(combatInfo);
        
        Array.ForEach(WizardController.FindAll(WizardController.Team.Both), (w) =>
        {
         
            w.GetComponent<CombatAI>().enabled = false;
        });
        // Uses the default isServer false, so the report goes to the host as a command.
        eventDispatcher.NetworkCmdSceneLoaded();
    }

    private void HandleBadConnection()
    {
       // drop the player popup
        FindObjectOfType<ArenaManager>().ShowNetworkError();
    }

    private void HandleGameStart()
    {
        Debug.Log("STARTING GAME");
        GameManager.Instance.DispatchGameLoadingFinished(Scenes.Combat);
    }

    private void HandleMatchReady()
    {
        //assigning the heroes.
        if(matchController.IsHost) combatInfo.heroes.team = WizardController.Team.Left;
        else combatInfo.heroes.team = WizardController.Team.Right;
        eventDispatcher.NetworkCmdSetHeros(combatInfo.heroes);
    }
    private IEnumerator StartNetworkGameCoroutine()
    {
        yield return null;
    }

	public void StartNetworkGame (CombatInfo combatInfo)
	{
		this.combatInfo = combatInfo;		
		StartCoroutine (StartNetworkGameCoroutine ());
	}
}
