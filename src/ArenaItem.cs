using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tile of one regular (trophy) arena on the arena map, the twin of ArenaItemLiveEvent for live events. A locked
/// arena shows the trophies it unlocks at; tapping an open one expands it and opens its ArenaTrophiesDetail panel.
/// SetData must run before the tile is tapped.
/// </summary>
public class ArenaItem : MonoBehaviour
{
	public Transform episodeMain;
	public Transform rotationalPanel;
	public GameObject Locked;
	public Text ArenaName;
	public Text LockedArenaName;
	public Text lockedText;
	public Image arenaIcon;
	public Toggle toggleInteractable;

	Animator animator;
	GameObject battleInfoPanel;
	ArenaInfo arenaInfo;
	string arenaCode;
	bool _isLocked;

	void Awake()
	{
		animator = GetComponent<Animator>();
		episodeMain.GetComponent<Toggle>().onValueChanged.AddListener(SelectView);
	}

	/// <summary>
	/// Binds the tile to the arena: lock state and text, name, font and icon; then reopens it after 1 second if it
	/// was the open arena. xPos and count are the tile's place in the strip (ExpandEnd works it out again).
	/// </summary>
	public IEnumerator SetData(ArenaInfo arena, int trophiesCount, int xPos, int count, bool isLocked)
	{
		arenaInfo = arena;
		arenaCode = arena.id;
		_isLocked = isLocked;

		Locked.SetActive(isLocked);
		toggleInteractable.interactable = !isLocked;
		if (isLocked)
		{
			lockedText.text = LocalizationManager.Instance.GetText("unlocksAt") + " " + trophiesCount + " " + LocalizationManager.Instance.GetText("trophies");
			LockedArenaName.text = arena.name;
			ArenaName.text = string.Empty;
		}
		else
		{
			ArenaName.text = arena.name;
		}

		if (Utility.GetFont() != null)
		{
			Font font = Utility.GetFont();
			ArenaName.font = font;
			LockedArenaName.font = font;
			lockedText.font = font;
		}

		// The icon comes only from the arena's asset bundle, once it is cached.
		if (Assets.Instance.IsBundleCached(arenaCode))
		{
			if (Assets.Instance.IsBundleLoaded(arenaCode))
			{
				SetIcon();
			}
			else
			{
				StartCoroutine(Assets.Instance.LoadBundle(arenaCode, SetIcon));
			}
		}

		Invoke("OpenCurrentArena", 1);
		yield return null;
	}

	void SetIcon()
	{
		Texture2D texture = Assets.Instance.GetAssetFromBundle(arenaCode, arenaCode + "_1") as Texture2D;
		if (texture != null)
		{
			arenaIcon.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f, 100);
			arenaIcon.SetNativeSize();
		}
	}

	void OpenCurrentArena()
	{
		string currentArenaCode = UILocalStatus.GetCurrentArenaCode();
		if (currentArenaCode != string.Empty && currentArenaCode == arenaCode)
		{
			episodeMain.GetComponent<Toggle>().isOn = true;
		}
	}

	/// <summary>
	/// Expands the tile (remembering it as the open arena), opens its detail panel and centres it; or closes it.
	/// A locked tile does nothing.
	/// </summary>
	void SelectView(bool toExpand)
	{
		if (_isLocked)
			return;

		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Episode_Open_Effect);
		UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);

		if (toExpand)
		{
			animator.Play("Episode_Expand_Tap");
			UILocalStatus.SetCurrentArenaCode(arenaCode);
			ShowBattleDetail();
			Invoke("ExpandEnd", 0.85f);
		}
		else
		{
			animator.Play("Episode_Close_Tap");
		}
	}

	/// <summary>
	/// Creates the detail panel inside the tile, once.
	/// </summary>
	void ShowBattleDetail()
	{
		if (battleInfoPanel == null)
		{
			battleInfoPanel = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/ArenaTrophiesDetail")) as GameObject;
			battleInfoPanel.transform.SetParent(rotationalPanel);
			battleInfoPanel.transform.localScale = Vector3.one;
			battleInfoPanel.transform.localPosition = Vector3.zero;
			battleInfoPanel.SetActive(true);
			battleInfoPanel.GetComponent<ArenaTrophiesDetail>().SetData(arenaInfo, arenaInfo.level, this, GameManager.Instance.pvpUserDetails);
		}
	}

	/// <summary>
	/// Slides the strip so this tile is in view: 702 units a tile, from -1024 (-1180 at aspect ratio 0).
	/// </summary>
	void ExpandEnd()
	{
		int start = (int)Utility.AspectRatio == 0 ? -1180 : -1024;
		int x = start - transform.GetSiblingIndex() * 702;
		iTween.MoveTo(transform.parent.gameObject, iTween.Hash("time", 0.25f, "islocal", true, "x", x, "easetype", iTween.EaseType.linear));
	}

	/// <summary>
	/// Shows the tile with its pop animation after the delay (the map pops its tiles one after another).
	/// </summary>
	public void PopAnimation(float time)
	{
		Invoke("Animate", time);
	}

	void Animate()
	{
		gameObject.SetActive(true);
		animator.Play("Episode_ScaleUp");
	}
}
