using UnityEngine;

/// <summary>
/// The search screen of a new PvP attack (Prefabs/UI/AsyncPVP/PVPSearching). The squad screen that opens it hands it the
/// search its squad makes; it asks the server for an opponent of the event and hands the opponent and its team to the
/// opponent screen. While no opponent is found it stays on screen, searching, until the player goes back (the
/// NavigationController removes it).
/// </summary>
public class PVPSearching : MonoBehaviour
{
	public void Search(PVPSearchAPIModel search)
	{
		AsyncPVPController controller = GameManager.Instance.AsyncPVPControllerInstance;
		controller.StartCoroutine(controller.GetPvPMatchUser(search, OnOpponentFound));
	}

	void OnOpponentFound(PVPUser user)
	{
		if (user == null || this == null)
		{
			return;
		}
		if (user.isBot)
		{
			GameManager.Instance.AsyncPVPControllerInstance.PvPSearchBotAnalytics(RewardsHandler.Instance.episodeCode, SessionDb.DB.SelectedHeroesCodes);
		}
		SessionDb.DB.enemies = user.myTeamInfo;
		AsyncPVPOpponentSelect opponent = Instantiate(Resources.Load<GameObject>("Prefabs/UI/AsyncPVP/PVPOpponentSelect")).GetComponent<AsyncPVPOpponentSelect>();
		opponent.transform.SetParent(transform.parent, false);
		opponent.transform.SetAsLastSibling();
		opponent.Init(user, gameObject, user.myTeam);
	}
}
