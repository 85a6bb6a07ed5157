/*
 * Builds a vertical list of arena entries under this object: arenas of type "o1038" come first,
 * then all other arenas. Both passes share one running count that sets each entry's vertical
 * offset and index. ArenaInitialize runs the event pass first because that pass sets
 * liveEventCount, which the second pass starts from. Every entry joins this object's ToggleGroup,
 * so at most one can be selected at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class LiveEventContent : MonoBehaviour
{
	private GameObject liveEventArenaItem;
	private GameObject arenaItem;
	private GameManager gameManger;
	public bool _isDiceShow=false;
	PVPUser pvpUserDetail;
	/// <summary>
	/// Number of event arenas placed. Regular arenas number themselves after it, and ArenaAnimate
	/// uses it as its first child index.
	/// </summary>
	int liveEventCount;
	// Use this for initialization
	void Awake ()
	{
		gameManger = GameManager.Instance;
		liveEventArenaItem = Resources.Load ("Prefabs/UI/LiveEvents/LiveEventArenaItem") as GameObject;
		arenaItem = Resources.Load ("Prefabs/UI/LiveEvents/ArenaItem") as GameObject;
		// Runs both population passes, because the event pass is called from inside
		// ArenaInitialize.
		ArenaInitialize ();
	}

	void OnEnable()
	{
		_isDiceShow = true;
	}
	// This method is used to populate all the Live Event Arenas
	void ArenaLiveEventInitilize()
	{
		List<ArenaInfo> allLiveEventArenaData = GameDb.DB.GetAllArenaInfo().FindAll(obj => obj.arenaType =="o1038");

		int count = 1;
		liveEventCount = allLiveEventArenaData.Count;
		bool lockArena = false;
		pvpUserDetail = gameManger.pvpUserDetails;
		foreach (var item in allLiveEventArenaData)
		{
			ArenaInfo info = item;
			string id = info.id;

			int xYPos = -1024;
			GameObject arena = Instantiate (liveEventArenaItem);
			arena.transform.SetParent (this.transform);
			arena.transform.localScale = Vector3.one;

			ToggleGroup toggle = this.GetComponent<ToggleGroup> ();


			arena.GetComponent<ArenaItemLiveEvent>().episodeMain.GetComponent<Toggle> ().group = toggle;

			// To set Postions for the Arena.
			if ((int)Utility.AspectRatio == 0)
				xYPos = -1180;
			// Each step moves 702 further down, so with xYPos -1024 a count of 3 gives -1024 -
			// 2*702 = -2428. The last event entry is moved back up by half a step (351).
			int posxy = xYPos - (count - 1) * 702;
			if (count == allLiveEventArenaData.Count)
				posxy = posxy + 351;
			// Event arenas are passed with lockArena still false. The session copy is used when
			// one exists; otherwise the game database entry is stored in the session and used.
			ArenaInfo checkLoadedArena = SessionDb.DB.GetArenaById (id);
			if (checkLoadedArena != null) {
				lockArena = false;
			} else {
				checkLoadedArena = info;
				SessionDb.DB.AddArena (info);
			}
			StartCoroutine(arena.GetComponent<ArenaItemLiveEvent>().SetData(checkLoadedArena, info.minTrophiesRange, posxy, count,lockArena));
			count++;
		}

		UIManager.Instance.SceneLoading (false);
	}
	// This method is used to populate all the Arenas and Live event Arenas
	private void ArenaInitialize()
	{
		ArenaLiveEventInitilize ();
		// Numbering continues after the event entries, so with two events the first regular arena
		// has count 3.
		int count = liveEventCount + 1;
		bool Lockarena = false;
		List<ArenaInfo> allArenaData = new List<ArenaInfo> ();
		allArenaData = GameDb.DB.GetAllArenaInfo().FindAll(obj => obj.arenaType !="o1038");
		pvpUserDetail = gameManger.pvpUserDetails;
		foreach (var item in allArenaData)
		{
			ArenaInfo info = item;
			string id = info.id;

			int xYPos = -1024;

			GameObject arena = Instantiate (arenaItem);
			arena.transform.SetParent (this.transform);
			arena.transform.localScale = Vector3.one;

			ToggleGroup toggle = this.GetComponent<ToggleGroup> ();


			arena.GetComponent<ArenaItem>().episodeMain.GetComponent<Toggle> ().group = toggle;

			// To set Postions for the Arena.
			Lockarena = false;
			if ((int)Utility.AspectRatio == 0)
				xYPos = -1180;
			int posxy = xYPos - (count - 1) * 702;
			// The running count begins after the event entries, so the last regular arena is
			// reached at the event count plus the number of regular arenas, and gets the
			// half-step shift.
			if (count == liveEventCount + allArenaData.Count)
				posxy = posxy + 351;
			ArenaInfo checkLoadedArena = SessionDb.DB.GetArenaById (id);
			// A stored arena keeps its saved unlock state. A new one is unlocked in the session
			// once eventScore reaches minTrophiesRange, so a score of 500 unlocks a range of 400
			// but locks a range of 600.
			if (checkLoadedArena != null) {
				Lockarena = !checkLoadedArena.isUnlocked;
			} else {
				if (pvpUserDetail.eventScore >= info.minTrophiesRange) {
					SessionDb.DB.UnlockArenaById (id);
				} else {
					Lockarena = true;
				}
			}
			StartCoroutine(arena.GetComponent<ArenaItem>().SetData(info, info.minTrophiesRange, posxy, count,Lockarena));
			count++;
		}

		UIManager.Instance.SceneLoading (false);

	}

	private void ArenaAnimate(){
		float duration = 0;
		// Starts at liveEventCount to skip the event entries, which were created first. Each later
		// entry pops 0.35 seconds after the previous one.
		for (int i = liveEventCount; i < this.transform.childCount; i++) {
			Transform item = this.transform.GetChild (i);
			ArenaItem arenaItem = item.GetComponent<ArenaItem> ();
			arenaItem.PopAnimation (duration);
			duration += 0.35f;
		}
	}

	// MapAnimation
	private void Animate(){
		float duration = 0;
		// Walks every child, event entries included, and expects each one to carry a
		// LiveEventItem.
		for (int i = 0; i < this.transform.childCount; i++) {
			Transform item = this.transform.GetChild (i);
			LiveEventItem arenaItem = item.GetComponent<LiveEventItem> ();
			arenaItem.PopAnimation (duration);
			duration += 0.35f;
		}
	}
}
