using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The opponent screen of an asynchronous PvP battle: the opponent's name, level, trophies and team beside the
/// player's squad. Fight pays the arena's or live event's entry and starts the battle against that team, which the
/// callers have already put in SessionDb.enemies.
/// </summary>
public class AsyncPVPOpponentSelect : MonoBehaviour
{
	public Text opponentName, opponentLevel, opponentTrophies, playerName, playerTrophies;
	public Image opponentPic;
	/// <summary>Team cell templates, cloned once per hero under their own parents.</summary>
	public GameObject opponentCell, playerCell;
	public Button fightButton;

	/// <summary>
	/// user is the opponent, searchScreen the search screen that found it (removed now; null for a revenge) and
	/// team the opponent's team in "id|level" entries.
	/// </summary>
	public void Init(PVPUser user, GameObject searchScreen, string[] team)
	{
		if (searchScreen != null)
		{
			Destroy(searchScreen);
		}
		GameManager.Instance.AsyncPVPControllerInstance.pvpOpponent = user;
		opponentName.text = user.name;
		opponentLevel.text = user.level.ToString();
		opponentTrophies.text = user.eventScore.ToString();
		opponentPic.sprite = Utility.GetIconsImage(user.profilePic != null ? user.profilePic : "o554_1");
		playerName.text = SessionDb.DB.ProfileName;
		playerTrophies.text = GameManager.Instance.pvpUserDetails.eventScore.ToString();
		foreach (CharacterInfo info in Utility.GetTeamFromProtocol(string.Join(",", team)))
		{
			AddCell(opponentCell, info);
		}
		foreach (string code in SessionDb.DB.SelectedHeroesCodes)
		{
			AddCell(playerCell, SessionDb.DB.GetCharacterById(code));
		}
		opponentCell.SetActive(false);
		playerCell.SetActive(false);
	}

	void AddCell(GameObject template, CharacterInfo info)
	{
		GameObject cell = Instantiate(template);
		cell.transform.SetParent(template.transform.parent, false);
		cell.GetComponent<OpponentCharacterCell>().SetData(info);
		cell.SetActive(true);
	}

	public void OnClickFight()
	{
		fightButton.interactable = false;
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Battle_Effect);
		SessionDb.DB.currency.Deduct(CurrencyType.Coins, EntryCost(RewardsHandler.Instance.episodeCode), "PvP");
		StartCoroutine(LoadCombat());
	}

	/// <summary>
	/// The entry of the arena with that id, or else of the live event, at the player's level.
	/// </summary>
	static int EntryCost(string eventId)
	{
		ArenaInfo arena = GameDb.DB.GetArenaById(eventId);
		if (arena != null)
		{
			return arena.entryCost;
		}
		return GameDb.DB.GetLiveEventById(eventId).EntryCost(Utility.GetCharacterLevel("o615", true));
	}

	IEnumerator LoadCombat()
	{
		yield return null;
		UIManager.Instance.HomeClick();
		UIManager.Instance.CreateScreen("BattleScreen/CombatScene", true, true);
		GameManager.Instance.LoadCharacterAssets();
		GameManager.Instance.LoadScene(Scenes.Combat);
		Destroy(gameObject);
	}
}
