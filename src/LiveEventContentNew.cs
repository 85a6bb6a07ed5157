/*
 * Builds a horizontal row of live event items when it wakes up. It loads every live event from
 * GameDb, sorts them by arenaType and creates one prefab item per event, joined to this object's
 * ToggleGroup. Each item's data is set by a coroutine together with a computed x position, and the
 * item is hidden until a staggered pop animation plays for each child. OnEnable sets the dice flag
 * and chooses whether touch is enabled from the session's current episode code.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

public class LiveEventContentNew : MonoBehaviour {

	private GameObject LiveEventItem;

	private GameObject arenaItem;

	private GameManager gameManger;

	public bool _isDiceShow;

	private PVPUser pvpUserDetail;

	public UnityEngine.UI.HorizontalLayoutGroup hLayOutGroup;

	public Transform touchPanel;

	void Awake()
	{
		gameManger = GameManager.Instance;
		LiveEventItem = Resources.Load ("Prefabs/UI/LiveEvents/NewLiveEvent/LiveEventBattleInfo") as GameObject;
		Initialize ();
		// On iPad aspect ratios the row has no left padding.
		if (Utility.AspectRatio == EAspectRatio.IPad) {
			hLayOutGroup.padding.left = 0;
		}
	}

	void OnEnable()
	{
		_isDiceShow = true;
		if (touchPanel != null) {
			// Touch is enabled only when the session has a current episode code.
			if (string.IsNullOrEmpty (SessionDb.DB.currentEpisodeCode)) {
				ToggleTouch (false);
			} else {
				ToggleTouch (true);
			}
		}
		UIManager.Instance.SceneLoading (false);

	}

	void Initialize()
	{

		int count = 1;
		bool isLock = false;
		List<LiveEventsInfo> events = new List<LiveEventsInfo>();
		if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP) {
			events = GameDb.DB.GetPVPEvents ();

		} else {

			events = GameDb.DB.GetLiveEvents ();
		}
		events = GameDb.DB.GetAllLiveEvents();

		// Ascending arenaType sets both the child order and the x positions below.
		events = events.OrderBy (entity => entity.arenaType).ToList ();
		LiveEventItemNew liveEventItem = null;

		foreach (LiveEventsInfo item in events) {
			GameObject liveEventItemObj = GameObject.Instantiate (LiveEventItem);
			liveEventItem = liveEventItemObj.GetComponent<LiveEventItemNew> ();
			liveEventItemObj.transform.SetParent (transform);
			liveEventItemObj.transform.localScale = Vector3.one;
			LiveEventsInfo newInfo = item;
			string eventId = newInfo.id;
			var group = GetComponent<ToggleGroup>();
			liveEventItem.eventMain.GetComponent<Toggle>().group = group;

			int x = -1024;
			if (Utility.AspectRatio == EAspectRatio.IPhoneX)
			{
				x = -1180;
			}

			// Each item is 702 units further left than the one before, and the last one is moved
			// 351 back. For example, three events at the default ratio get -1024, -1726 and -2077.
			int posX = x - ((count - 1) * 702);
			if (count == events.Count) {
				posX += 351;
			}

			StartCoroutine (liveEventItem.SetData (newInfo, eventId, count, isLock, posX));
			// The coroutine runs on this component, so deactivating the item does not stop it.
			liveEventItemObj.SetActive (false);
			count++;
		}
		UIManager.Instance.SceneLoading (false);
		Animate ();
	}

	private void ArenaAnimate()
	{
		float delay = 0.0f;
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild (i);
			ArenaItem tempItem = child.GetComponent<ArenaItem> ();
			tempItem.PopAnimation (delay);
			delay += 0.35f;
		}
	}

	/// <summary>
	/// Children pop in 0.35 s apart: the first at 0, the second at 0.35, the third at 0.7.
	/// </summary>
	private void Animate()
	{
		float delay = 0.0f;
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild (i);
			LiveEventItemNew tempItem = child.GetComponent<LiveEventItemNew> ();
			tempItem.PopAnimation (delay);
			delay += 0.35f;
		}
	}

	public void ToggleTouch(bool value)
	{
	}

	enum EventStatus
	{
		None,
		Locked,
		Unlocked,
		Completed,
		Count
	}

	private void GetLiveEventStatus(string startTime, string endTime)
	{}


}
