/*
 * Flies at most five copies of a reward icon between a source object and a destination, then
 * bounces the destination panel. Init finds the destination for the chosen Destination, creating a
 * reward bar prefab for the bottom and center kinds. It then computes curve endpoints and a
 * control point and starts the DOTween run. StartMovebleAnimation launches one jump sequence per
 * copy in parallel; once all end, it calls PlayCollectorPopAnimation and destroys this object. The
 * coroutines below are a second path that moves clones along a quadratic Bezier through the stored
 * start, control and end points, shrinking them as they go.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoveRewardsOnCurve : MonoBehaviour
{
	/// <summary>
	/// The reward sprite is assigned to this Image, and every flying copy takes its sprite from it.
	/// </summary>
	[SerializeField] private Image instanceObject;

	private GameObject sourceObject;

	/// <summary>
	/// World-space endpoints of the curve and the quadratic Bezier control point between them, with
	/// z forced to 0 in Init.
	/// </summary>
	private Vector3 objStartPos, objEndPos, control;

	private int objectCount;

	/// <summary>
	/// Kept for PlayCollectorPopAnimation, which picks the panel to bounce from it.
	/// </summary>
	private Destination _dest;
	private Transform _objectDest;

	/// <summary>
	/// When true, the DOTween jump uses power +25 instead of -25, and the Bezier path runs from end
	/// to start.
	/// </summary>
	private bool _isDown = false;

	/// <summary>
	/// Call once after the component is created, since it ends by starting the animation. For every
	/// destination the switch lists, the incoming dest argument is replaced.
	/// </summary>
	public void Init(Sprite imgSprite, GameObject source, Destination destination, int count,GameObject dest=null,bool isDown=false)
	{
		_isDown = isDown;
		sourceObject = source;
		_dest = destination;
		// Captured before the coin swap below, so it keeps the original source position even when
		// that case reverses direction.
		objStartPos = source.transform.position;
		
		// Caps the number of flying copies at five: a count of 7 becomes 5, while zero or negative
		// counts spawn none.
		if (count > 5)
			count = 5;
		
		objectCount = count;
		
		switch (destination)
		{
			case Destination.Coins:
				GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Collect_Rewards);
				// Reversed coin flow: the HUD coin icon becomes the source and the given source
				// becomes the target, so the DOTween copies fly from the HUD down to it.
				if (_isDown)
				{
					dest = sourceObject;
					sourceObject = UIManager.Instance.HudControllerInstance
						.transform
						.Find("TopHUD/CoinsPanel/Panel/CoinsCircle/IconParent/Icon")
						.gameObject;
				}
				else
				{
					dest = UIManager.Instance.HudControllerInstance
						.transform
						.Find("TopHUD/CoinsPanel/Panel/CoinsCircle/IconParent/Icon")
						.gameObject;
				}
				break;
			case Destination.Gems:
				GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Collect_Rewards);
				dest = UIManager.Instance.HudControllerInstance
					.transform
					.Find("TopHUD/GemsPanel/Panel/GemsCircle/IconParent/Icon")
					.gameObject;
				break;
			case Destination.Xp:
				GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Collect_Rewards);
				dest = UIManager.Instance.HudControllerInstance
					.transform
					.Find("TopHUD/XpPanel/Panel/IconCircle/Level/IconParent/XpIcon")
					.gameObject;
				break;
			// Unlike the other HUD targets, lives play no collect sound here.
			case Destination.Lives:
				dest = UIManager.Instance.HudControllerInstance
					.transform
					.Find("TopHUD/LivesPanel/Panel/LivesCircle/IconParent/Icon")
					.gameObject;
				break;
			case Destination.Inventory:
			case Destination.Characters:
			case Destination.Rewards:
				// A new bar prefab is created on each call and parented to the HUD if one exists.
				// Otherwise it goes under the canvas's Level screen, which is moved to the end of
				// the draw order, or directly under the canvas when the canvas has no children.
				var rewardsBottom = Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardsBottom")) as GameObject;
				if (UIManager.Instance.HudControllerInstance != null)
				{
					rewardsBottom.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
				}
				else
				{
					if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
					{
						var flowScreenObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
						rewardsBottom.transform.SetParent(flowScreenObj.transform, false);
						flowScreenObj.transform.SetAsLastSibling();
					}
					else
						rewardsBottom.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
				}
				rewardsBottom.transform.localScale = Vector3.one;
				rewardsBottom.transform.localPosition = Vector3.zero;
				rewardsBottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,150f);
				rewardsBottom.GetComponent<RewardsBottom>().SetRewardBottomHUDImages(destination);
				dest = rewardsBottom.GetComponent<RewardsBottom>().target;
				// Forces the positive jump power and the reversed Bezier path for all bottom-bar
				// destinations, whatever isDown was passed.
				_isDown = true;
				break;
			case Destination.CoinsCenter:
			case Destination.GemsCenter:
			case Destination.LivesCenter:
				var rewardTop = Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardTop")) as GameObject;
				if (UIManager.Instance.HudControllerInstance != null)
				{
					rewardTop.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
				}
				else
				{
					if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
					{
						var flowScreenObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
						rewardTop.transform.SetParent(flowScreenObj.transform, false);
						flowScreenObj.transform.SetAsLastSibling();
					}
					else
						rewardTop.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
				}
				rewardTop.transform.localScale = Vector3.one;
				rewardTop.transform.localPosition = Vector3.zero;
				rewardTop.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,220f);
				rewardTop.GetComponent<RewardTop>().SetRewardTopHUDImages(destination,count);
				dest = rewardTop.GetComponent<RewardTop>().target;
				var pos = dest.GetComponent<RectTransform>().anchoredPosition;
				// The panel is raised 220 units while its target is lowered by the same amount in
				// its own anchored space, so a target at (40, 0) moves to (40, -220).
				dest.GetComponent<RectTransform>().anchoredPosition = new Vector3(pos.x,pos.y-220f);
				break;
			case Destination.XpCenter:
				var rewardTopXp = Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardTopXp")) as GameObject;
				if (UIManager.Instance.HudControllerInstance != null)
				{
					rewardTopXp.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
				}
				else
				{
					if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
					{
						var flowScreenObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
						rewardTopXp.transform.SetParent(flowScreenObj.transform, false);
						flowScreenObj.transform.SetAsLastSibling();
					}
					else
						rewardTopXp.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
				}
				rewardTopXp.transform.localScale = Vector3.one;
				rewardTopXp.transform.localPosition = Vector3.zero;
				rewardTopXp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,220f);
				rewardTopXp.GetComponent<RewardTopXp>().EnableRewardTopXpHUD();
				dest = rewardTopXp.GetComponent<RewardTopXp>().target;
				var pos2 = dest.GetComponent<RectTransform>().anchoredPosition;
				dest.GetComponent<RectTransform>().anchoredPosition = new Vector3(pos2.x,pos2.y-220f);
				break;
		}
		
		// Without a target, the curve ends at the world origin.
		if (dest != null)
		{
			objEndPos = dest.transform.position;
		}
		else
		{
			objEndPos = Vector3.zero;
		}

		if (destination == Destination.Characters || destination == Destination.Inventory || destination == Destination.Rewards)
		{
			// Bottom-bar destinations aim 9 world units above their target.
			objEndPos.y += 9f;
		}
		
		objStartPos.z = 0;
		objEndPos.z = 0;
		
		if (imgSprite != null)
		{
			instanceObject.sprite = imgSprite;
			// This one sprite name gets a fixed non-uniform scale after native sizing; every other
			// sprite keeps its current scale.
			if (instanceObject.sprite.name == "o1071")
			{
				instanceObject.SetNativeSize();
				instanceObject.gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.45f, 0.5f, 1);
			}
			else
				instanceObject.SetNativeSize();
		}
		
		// These are differences of absolute coordinates, so they can be negative. Only the x
		// difference is clamped, to at least 30; the y difference is used as its absolute value.
		float differenceX = Mathf.Abs(objEndPos.x) - Mathf.Abs(objStartPos.x);
		float differenceY = Mathf.Abs(objEndPos.y) - Mathf.Abs(objStartPos.y);

		if (differenceX < 30)
			differenceX = 30;
		
		// The control point is pushed past the end, away from the start, horizontally, and back
		// toward the start's side vertically. Example: start (100, 50) and end (300, 400) give
		// differenceX 200 and differenceY 350, so control.x = 300 + 200 = 500 and control.y = 400
		// - 350 = 50.
		if (objStartPos.x > objEndPos.x)
		{
			control.x = objEndPos.x-Mathf.Abs(differenceX);
		}
		else
		{
			control.x = objEndPos.x + Mathf.Abs(differenceX);
		}

		if (objStartPos.y > objEndPos.y)
		{
			control.y = objEndPos.y+Mathf.Abs(differenceY);
		}
		else
		{
			control.y = objEndPos.y - Mathf.Abs(differenceY);
		}

		_objectDest = dest.transform;
		StartMovebleAnimation();
	}

	/// <summary>
	/// Each copy starts at the source object's current transform and jumps to the target's
	/// position, rotation and scale over 0.5 seconds. Nothing is spawned if the prefab, parent,
	/// source or target is missing.
	/// </summary>
	private void StartMovebleAnimation()
	{
		var rewardObjPrfb = Resources.Load("Prefabs/UI/Other/MoveObj") as GameObject;
		Transform tempParentTransform = null;
		
		if (UIManager.Instance.HudControllerInstance != null)
		{
			// Copies fly under the HUD's TopHUD node when a HUD exists, and under this object
			// otherwise.
			tempParentTransform = UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform;
		}else
			tempParentTransform = transform;

		var objRot = sourceObject.transform;
		var objDest = _objectDest;
		
		if (rewardObjPrfb == null || tempParentTransform == null || objRot == null || objDest == null)
			return;

		// Parent sequence that joins every per-copy sequence so they play together; its completion
		// marks the end of the whole effect.
		var animSeq = DOTween.Sequence();

		#region DOTween Implimentation

		for (var index = 0; index < objectCount; index++)
		{
			var rewardObj = Instantiate(rewardObjPrfb);
			if (rewardObj == null)
				continue;

			rewardObj.transform.GetComponent<Image>().sprite = instanceObject.sprite;
			rewardObj.transform.GetComponent<Image>().SetNativeSize();
			
			// During auto-win, copies go under the canvas's Level screen and are then moved last
			// so they draw on top. Otherwise, being first sibling keeps them behind the rest of
			// TopHUD.
			if (GameManager.Instance.isAutoWin)
			{
				var flowScreenObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
				rewardObj.transform.SetParent(flowScreenObj.transform, false);
			}
			else
			{
				rewardObj.transform.SetParent(tempParentTransform, false);
			}
			rewardObj.transform.SetAsFirstSibling();
			rewardObj.transform.position = objRot.position;
			rewardObj.transform.rotation = objRot.rotation;
			rewardObj.transform.localScale = objRot.localScale;
			
			if (GameManager.Instance.isAutoWin)
			{
				rewardObj.transform.SetAsLastSibling();
			}
			
			// Hidden until its own sequence starts, so the copy does not show during the start
			// delay.
			rewardObj.SetActive(false);

			var seq = DOTween.Sequence();
			// One jump of power 25, arcing upward or downward depending on _isDown.
			seq.Join(rewardObj.transform.DOJump(objDest.position, _isDown ? 25 : -25, 1, 0.5f));
			seq.Join(rewardObj.transform.DORotateQuaternion(objDest.rotation, 0.5f));
			seq.Join(rewardObj.transform.DOScale(objDest.localScale, 0.5f));
			
			seq.OnStart(() => 
			{
				if (rewardObj != null)
					rewardObj.SetActive(true);
			});
			
			seq.OnComplete(() => 
			{
				// Each copy destroys itself when its own jump ends, before the parent sequence
				// finishes.
				if (rewardObj != null)
					Destroy(rewardObj);
			});

			// The parent sequence gets a linear ease and a 0.125-second start delay, so all copies
			// start together.
			animSeq.Join(seq).SetEase(Ease.Linear).SetDelay(0.125f);
		}

		#endregion
		
		animSeq.OnStart(() => 
		{
		});
		// The bounce runs once for the whole batch, and this component's GameObject is destroyed
		// with it.
		animSeq.OnComplete(() => 
		{
			PlayCollectorPopAnimation();
			Destroy(gameObject);
		});
		
		animSeq.Play();
	}

	/// <summary>
	/// Only Inventory, Coins, Gems and Xp produce a bounce; any other destination does nothing.
	/// Inventory finds its bar by tag rather than by reference.
	/// </summary>
	private void PlayCollectorPopAnimation()
	{
		switch (_dest)
		{
			case Destination.Inventory:
				if (GameObject.FindWithTag("RewardsBottom") != null)
				{
					GameObject.FindWithTag("RewardsBottom").GetComponent<RewardsBottom>().PopRewardBottomHUD();
				}
				break;
			
			case Destination.Coins:
				if (UIManager.Instance.HudControllerInstance!= null)
				{
					UIManager.Instance.HudControllerInstance.BouceCoinsPanel();
				}
				break;
			
			case Destination.Gems:
				if (UIManager.Instance.HudControllerInstance!= null)
				{
					UIManager.Instance.HudControllerInstance.BouceGemsPanel();
				}
				break;
			
			case Destination.Xp:
				if (UIManager.Instance.HudControllerInstance!= null)
				{
					UIManager.Instance.HudControllerInstance.BouceXpPanel();
				}
				break;
		}
	}

	/// <summary>
	/// Shrinks a copy's width and height together by 20 per frame, starting from its integer width,
	/// until the size drops below 130 or the object is gone. A width of 200 goes 180, 160, 140, 120
	/// and stops at 120.
	/// </summary>
	IEnumerator ReduceTheSize(GameObject movableObj)
	{
		var orgDiamentions = (int)movableObj.GetComponent<Image>().rectTransform.sizeDelta.x;
		while (movableObj != null)
		{
			orgDiamentions -= 20;
			movableObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(orgDiamentions, orgDiamentions);
			yield return new WaitForSeconds(Time.deltaTime);
			
			if (orgDiamentions < 130)
				break;

		}
	}

	/// <summary>
	/// Clones the source once per count, every 0.15 seconds, and sends each clone on the up or down
	/// curve according to _isDown. It then waits 0.6 seconds and destroys this object.
	/// </summary>
	IEnumerator createObjects()
	{
		
		for (var i = 0; i < objectCount; i++)
		{
			if (sourceObject != null)
			{
				var movableObj = Instantiate(sourceObject.gameObject);
				movableObj.transform.SetParent(transform);
				movableObj.SetActive(true);
				movableObj.transform.localScale = Vector3.one;
				if (_isDown)
				{
					StartCoroutine(moveUIObjectOnCurveDown(movableObj));
				}
				else
					StartCoroutine(moveUIObjectOnCurve(movableObj));
			}
			
			yield return new WaitForSeconds(0.15f);
		}

		yield return new WaitForSeconds(0.6f);
		Destroy(gameObject);
	}

	/// <summary>
	/// Scales the clone toward (0.5, 0.55) over 0.55 seconds and shrinks its size in parallel while
	/// it moves along the curve.
	/// </summary>
	private IEnumerator moveUIObjectOnCurve(GameObject moveObject)
	{
		Vector3 points1 = Vector3.zero;

		iTween.ScaleTo(moveObject, iTween.Hash("x", 0.5f, "y", 0.55f, "time", 0.55f,
			"easetype", iTween.EaseType.linear));

		StartCoroutine(ReduceTheSize(moveObject));

		// t takes 15 values, from 0 to 0.98 in steps of 0.07, one per frame, so the clone stops
		// just short of the exact end point before it is destroyed.
		for (float t = 0.0f; t <= 1.0f; t += 0.07f)
		{
			// Quadratic Bezier (1-t)²·start + 2(1-t)t·control + t²·end; at t = 0.5 this is
			// 0.25·start + 0.5·control + 0.25·end.
			points1 = (1 - t) * (1 - t) * objStartPos + 2 * (1 - t) * t * control + t * t * objEndPos;
			points1.z=0;
			moveObject.transform.position = points1;
			// Resetting the local z after setting the world position keeps the clone flat within
			// its parent canvas.
			var temp = moveObject.GetComponent<RectTransform>().localPosition;
			temp.z = 0;
			moveObject.GetComponent<RectTransform>().localPosition = temp;
			
			yield return new WaitForEndOfFrame();
		}
		// Bounces the panel once per clone, whereas the DOTween path bounces once per batch.
		PlayCollectorPopAnimation();
		Destroy(moveObject);
	}
	private IEnumerator moveUIObjectOnCurveDown(GameObject moveObject)
	{
		Vector3 points1 = Vector3.zero;

		iTween.ScaleTo(moveObject, iTween.Hash("x", 0.5f, "y", 0.55f, "time", 0.55f,
			"easetype", iTween.EaseType.linear));

		StartCoroutine(ReduceTheSize(moveObject));

		for (float t = 0.0f; t <= 1.0f; t += 0.07f)
		{
			// Same curve with start and end swapped, so the clone travels from objEndPos to
			// objStartPos.
			points1 = (1 - t) * (1 - t) * objEndPos + 2 * (1 - t) * t * control + t * t * objStartPos;
			points1.z=0;
			moveObject.transform.position = points1;
			var temp = moveObject.GetComponent<RectTransform>().localPosition;
			temp.z = 0;
			moveObject.GetComponent<RectTransform>().localPosition = temp;
			
			yield return new WaitForEndOfFrame();
		}
		PlayCollectorPopAnimation();
		Destroy(moveObject);
	}
}
