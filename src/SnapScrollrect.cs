/*
 * A vertical name wheel whose rows sit 60 units apart: row n rests at anchoredPosition.y = n * 60,
 * so a y of 150 maps to row 2. SetScrollData gives it a list and a starting row. Drag and scroll
 * events work out a row from the current position, and LerpWithSpeed eases the panel onto it. When
 * an ease ends, SetScroll shows that row's name and passes its index to OnStopScroll.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class SnapScrollrect : MonoBehaviour {
	public Transform content;
	public RectTransform panel;
	public Text playerName;
	private List<PvPNameInfo> namePrefix;
	private bool dragging = false;
	public ScrollRect rect;
	public string strName;
	public int currentIndex;
	public Action<int> OnStopScroll;

	// Use this for initialization
	void Start () {
		panel = content.GetComponent<RectTransform>();
	}

	public void SetRandomData() {
		// The row is picked from 0 up to, but not including, the last row. The wheel then moves
		// there at double speed.
		currentIndex = UnityEngine.Random.Range(0, namePrefix.Count - 1);
		dragging = true;
		tempIndex = 0;
		StartCoroutine(LerpWithSpeed(2f, true));
	}

	public void SetScrollData (List<PvPNameInfo> nameInfo, int index) {
		namePrefix = nameInfo;
		currentIndex = index;
		StartCoroutine(LerpWithSpeed(2f, true));
		tempIndex = 0;
		dragging = true;
	}

	public void StartDrag() {
		dragging = true;
	}

	public void EndDrag() {
		if(dragging && namePrefix != null)
		{
			// Integer division truncates, so a y of 119 gives row 1. Positions past either end are
			// clamped to the first or last row.
			currentIndex = (int)panel.anchoredPosition.y / 60;

			if(panel.anchoredPosition.y >= (60 * (namePrefix.Count - 1)) || panel.anchoredPosition.y <= 0)
			{
				currentIndex = (int)panel.anchoredPosition.y / 60;
				if(currentIndex < 0) {
					currentIndex = 0;
				} else	if(currentIndex >= namePrefix.Count - 1) {
					currentIndex = namePrefix.Count - 1;
				}

			}

			dragging = false;
			StartCoroutine (LerpWithSpeed(1f));
		}
	}

	public void StopScroll(Vector2 vect) {
		if(!dragging && namePrefix != null) {
			currentIndex = (int)panel.anchoredPosition.y / 60;
			if(currentIndex < namePrefix.Count && currentIndex >= 0) {
				strName = namePrefix.ToArray() [currentIndex].pvpName.ToString();
			}
			StartCoroutine (LerpWithSpeed(1f));
		}
		else if(rect.velocity.y < 2f && rect.velocity.y >= 0 || rect.velocity.y <= 0  && rect.velocity.y > -2f) {
			if(namePrefix != null && tempIndex < namePrefix.Count && tempIndex >= 0) {
				strName = namePrefix.ToArray()[tempIndex].pvpName.ToString();
				playerName.text = namePrefix.ToArray()[tempIndex].pvpName.ToString();
				tempIndex++;
			}
			StartCoroutine (LerpWithSpeed(1f));
		}
	}

	void SetScroll() {
		if(namePrefix != null && currentIndex < namePrefix.Count && currentIndex >= 0) {
			playerName.text = namePrefix.ToArray()[currentIndex].pvpName.ToString();
			strName = namePrefix.ToArray() [currentIndex].pvpName.ToString();
			if(OnStopScroll != null) {
				OnStopScroll(currentIndex);
			}
		}
	}

	IEnumerator LerpWithSpeed(float speed, bool isRandom = false)
	{
		
		while((int)panel.anchoredPosition.y != currentIndex * 60)
		{
			float newY = Mathf.Lerp(panel.anchoredPosition.y, currentIndex * 60, Time.deltaTime * speed);
			// Within a unit of its row the wheel rests on it: the ease alone never gets there, so from below the
			// truncated position would never equal the target.
			if (Mathf.Abs(newY - currentIndex * 60) < 1) newY = currentIndex * 60;
			Vector2 newPosition = new Vector2(panel.anchoredPosition.x, newY);
			panel.anchoredPosition = newPosition;

			if((int)panel.anchoredPosition.y == (currentIndex * 60))
			{
				dragging = false;
			}
			yield return null;
		}
		// Initial and random moves wait speed seconds after arriving before reporting.
		if(isRandom) {
			yield return new WaitForSeconds(speed);
		}
		SetScroll ();
	}

	int tempIndex;
}
