/*
 * Bridges networked player objects and local game code. Dispatch methods raise C# events for
 * incoming messages, while NetworkCmd methods send outgoing data one of two ways: through the host
 * player's RPC calls when isServer is true, or through the local player's command calls otherwise.
 * The host collects hero waves and scene-loaded reports, and broadcasts the heroes or a start time
 * once it has two. NetworkActive turns true on match ready and false on bad connection. Scheduled
 * times come from the heartbeat clock plus a fixed lead.
 */
using System;
using System.Collections.Generic;
using Obtania;
using UnityEngine;
using UnityEngine.Networking;

public partial class NetworkEventDispatcher : MonoBehaviour
{
	#region EventHandlers
	public event Action OnMatchReady;
	public event Action<PlayerController,bool> OnPlayerJoin;
	public event Action<PlayerController> OnPlayerLeft;
	public event Action<CombatInfo> OnReceivedCombatInfo;
	public event Action OnGameStart;
	public event Action<double, bool> OnReceivedHeartBeat;
	public event Action OnBadConnection;
	#endregion
	
	public bool NetworkActive { get { return networkActive; } }
	
	private MatchController matchController;
	private NetworkHeartBeat heartBeat;
	private bool networkActive;
	/// <summary>
	/// Counts scene-loaded reports on the host; the game is started when it reaches two.
	/// </summary>
	private int loaded;

	public NetworkEventDispatcher()
	{
		waveData = new List<WaveInfo>();
	}
	
	private void Awake()
	{
		matchController = FindObjectOfType<MatchController>();
		heartBeat = FindObjectOfType<NetworkHeartBeat>();
	}
		
	#region Callers
	public void DispatchMatchReady()
	{
		networkActive = true;
		if (OnMatchReady != null) OnMatchReady();
	}
	public void DispatchPlayerJoin(PlayerController pc, bool local)
	{
		if (OnPlayerJoin != null) OnPlayerJoin(pc, local);
	}
	public void DispatchPlayerLeft(PlayerController pc)
	{
		if (OnPlayerLeft != null) OnPlayerLeft(pc);
	}
	public void NetworkCmdSetHeros(WaveInfo heros, bool isServer = false)
	{
		
		if (isServer) 
		{
			Debug.Log(heros.team);
			waveData.Add(heros);
			// Checked with equality, so the broadcast happens once, when the second wave arrives,
			// and carries both waves, the current random seed and Time.time.
			if(waveData.Count == 2)
				//send it to the other player if is the host.
				matchController.hostPlayer.CallRpcReceivedHeros(waveData.ToArray(), UnityEngine.Random.seed, Time.time);
		}
		//send to host if is the client.
		else
			matchController.localPlayer.CallCmdSetHeros(heros);
	}

	public void NetworkCmdAttackCommand(AttackCommand command, bool isServer = false)
	{
		if(isServer)
		{
			// Stamps the attack 1.5 heartbeat units ahead, e.g. heartbeat time 20.0 gives 21.5.
			matchController.hostPlayer.CallRpcAttackCommand(command, heartBeat.Time + 1.5);
		}
		else
		{
			matchController.localPlayer.CallCmdAttackCommand(command);
		}
	}

	public void DispatchReceivedCombatInfo(CombatInfo combat)
	{
		if(OnReceivedCombatInfo != null) OnReceivedCombatInfo(combat);

	}
	public void NetworkCmdSceneLoaded(bool isServer = false)
	{
		if(isServer)
		{
			loaded++;
			if(loaded == 2)
			{
				// The start time is the heartbeat clock plus 2.5, e.g. 40.0 becomes 42.5.
				matchController.hostPlayer.CallRpcStartGame(heartBeat.Time + 2.5f);
			}
		}
		else
			matchController.localPlayer.CallCmdSceneLoaded();
	}
	public void DispatchGameStart()
	{
		if(OnGameStart != null) OnGameStart();
	}
	
	public void NetworkCmdHeartbeat(double timeStamp, bool isHost, bool isServer = false)
	{
		if(isServer)
			matchController.hostPlayer.CallRpcHeartBeat(timeStamp, isHost);
		else
			matchController.localPlayer.CallCmdHeartBeat(timeStamp, isHost);
	}
	public void DispatchReceivedHeartBeat(double timeStamp, bool isHost)
	{
		if(OnReceivedHeartBeat!= null) OnReceivedHeartBeat(timeStamp, isHost);
	}

	#endregion
	public void DispatchBadConnection()
	{
		networkActive = false;
		if(OnBadConnection != null) OnBadConnection();
	}
}
