/*
 * Drives a PvP test screen and wraps the server's PvP endpoints in Unity coroutines. The
 * On...Action handlers start a request coroutine, and its callback switches which buttons and
 * panels show, then fills the response text or clones a template row for each result. Each request
 * coroutine builds a GET URL, polls a WWW until it finishes, parses the MiniJSON reply into
 * PVPUser or PVPBattleInfo objects and passes them to a callback. Most requests share one timeout
 * watcher through the timeOutCoroutine field, and failures go to SKStatusCallback, which for some
 * statuses shows a no-internet alert and fires an analytics event. The analytics methods at the
 * end build event dictionaries from session and game data and send them through AnalyticsManager.
 */
using Facebook.Unity;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AsyncPVPController : MonoBehaviour
{
    [SerializeField]
    private Button getPvPMatchUser = null;
    [SerializeField]
    private Button getPvPUserDetails = null;
    [SerializeField]
    private Button getPvPUserLogs = null;
    [SerializeField]
    private Button getPvPLeaderboard = null;
    [SerializeField]
    private Button updateBattleStatus = null;
    /// <summary>
    /// Request inputs for the test handlers, set in the Inspector. GetPvPMatchUser overwrites
    /// opponentUdid with the opponent it picks, so OnUpdateBattleStatusAction reports against that
    /// opponent when it runs afterwards.
    /// </summary>
    [SerializeField]
    public string attackerUdid = null;
    [SerializeField]
    public string opponentUdid = null;
    [SerializeField]
    public string eventId = null;
    [SerializeField]
    public string arenaId = null;
    [SerializeField]
    public string battleId = null;
    [SerializeField]
    private Text responseText = null;
    [SerializeField]
    private GameObject responseObj = null;
    [SerializeField]
    private GameObject backButton = null;
    [SerializeField]
    private GameObject logsView = null;
    public PVPUser revangeUser = null;
    /// <summary>
    /// UpdateBattleStatus copies this reference into the PVPBattleInfo it builds, so it must hold
    /// the current opponent before that call succeeds.
    /// </summary>
    public PVPUser pvpOpponent = null;
    /// <summary>
    /// Holds the AlertView that TryAgainAction was attached to, so TryAgainAction can detach itself
    /// later.
    /// </summary>
    private AlertView alert = null;

    /// <summary>
    /// Handle of the one timeout watcher. StartTimeOutRequest replaces it, so when requests overlap
    /// only the newest keeps a watcher, and every StopCoroutine on this field stops whichever
    /// watcher it holds at that moment.
    /// </summary>
    private Coroutine timeOutCoroutine = null;
    [SerializeField]
    private GameObject cell = null;
    /// <summary>
    /// Row copies currently shown in the list.
    /// </summary>
    private List<GameObject> cells = new List<GameObject>();

    /// <summary>
    /// Fetches the attacker's details for eventId. When a user comes back, it hides the four
    /// request buttons and shows the response panel with a back button. On null it changes nothing,
    /// because GetPvPUserDetails has already reported the error.
    /// </summary>
    public void OnPVPUserDetailsAction()
    {
        StartCoroutine(GetPvPUserDetails(attackerUdid, eventId, (user) =>
        {
            if (user != null)
            {
                getPvPMatchUser.gameObject.SetActive(false);
                getPvPUserDetails.gameObject.SetActive(false);
                getPvPLeaderboard.gameObject.SetActive(false);
                getPvPUserLogs.gameObject.SetActive(false);
                responseText.text = "udid: " + user.udid + "name: " + user.name + "Team: " + user.team + "WinBattles: " + user.winBattles + "LossBattle: " + user.lossBattle + "Rank: " + user.pvpRank;
                responseObj.SetActive(true);
                backButton.SetActive(true);
            }
        }));
    }


    public void OnPvPMatchUserAction()
    {
        // Builds a search model from the attacker fields and fixed test values. The team string is
        // passed as it stands and is URL-escaped into troopString by GetMatchUserUrl.
        PVPSearchAPIModel apiModel = new PVPSearchAPIModel();
        apiModel.udid = attackerUdid;
        apiModel.eventScore = 10;
        apiModel.eventId = eventId;
        apiModel.minEventScoreRange = 100;
        apiModel.maxEventScoreRange = 1000;
        apiModel.myTeam = "o545|1,o545|1,o545|1";
        // GetPvPMatchUser sets opponentUdid before it calls this callback. On a match, reporting
        // the battle status is the only action left visible. On no match or on failure, the back
        // button appears so the user can return.
        StartCoroutine(GetPvPMatchUser(apiModel, (user) =>
        {
            if (user != null)
            {
                getPvPMatchUser.gameObject.SetActive(false);
                getPvPUserDetails.gameObject.SetActive(false);
                getPvPLeaderboard.gameObject.SetActive(false);
                getPvPUserLogs.gameObject.SetActive(false);
                updateBattleStatus.gameObject.SetActive(true);
                backButton.SetActive(false);

                responseObj.SetActive(true);
                responseText.text = "udid: " + user.udid + "\nname: "
                    + user.name + "\nTeam: " + user.team + "\nWinBattles: " + user.winBattles + "\nLossBattle: " + user.lossBattle
                    + "\nRank: " + user.pvpRank;
            }
            else
            {
                backButton.SetActive(true);
                updateBattleStatus.gameObject.SetActive(false);
            }
        }));
    }

    public void OnUpdateBattleStatusAction()
    {
        // Reports a fixed result: user score 15, opponent score 0, status 1 (recorded as Win),
        // empty battle info and no battleId. Without a battleId, a success also puts the battle at
        // the front of GameManager's attack history. opponentUdid should come from an earlier
        // match call.
        StartCoroutine(UpdateBattleStatus(attackerUdid, opponentUdid, eventId, 15, 0, null, 1, string.Empty, arenaId, (sucess, pvpBattleInfo) =>
        {
            // On success the screen returns to its starting layout. On failure it stays as it is,
            // and SKStatusCallback has already logged the status.
            if (sucess)
            {
                getPvPMatchUser.gameObject.SetActive(true);
                getPvPUserDetails.gameObject.SetActive(true);
                getPvPLeaderboard.gameObject.SetActive(true);
                getPvPUserLogs.gameObject.SetActive(true);
                updateBattleStatus.gameObject.SetActive(false);
                responseObj.SetActive(false);
                backButton.SetActive(false);
            }
        }));
    }

    public void OnLogsAction()
    {
        // Asks for at most 10 log entries with listCondition 2 and no event or arena filter.
        // Passing fromTimeStamp 0 leaves the fromTS parameter off the URL.
        StartCoroutine(GetPvPUserLogs(attackerUdid, string.Empty, string.Empty, 10, 0, 2, (battles) =>
        {
            // GetPvPUserLogs passes an empty array on failure, so an empty or failed reply leaves
            // the screen unchanged.
            if (battles != null && battles.Length > 0)
            {
                logsView.SetActive(true);
                getPvPMatchUser.gameObject.SetActive(false);
                getPvPUserDetails.gameObject.SetActive(false);
                getPvPLeaderboard.gameObject.SetActive(false);
                getPvPUserLogs.gameObject.SetActive(false);
                updateBattleStatus.gameObject.SetActive(false);
                responseObj.SetActive(false);
                backButton.SetActive(true);

                // Removes the rows of the previous listing first; otherwise pressing logs or
                // leaderboard again would stack new rows under old ones.
                ClearCells();
                Array.ForEach(battles, (battle) =>
                {
                    // Each clone starts as a copy of the template and is shown explicitly with
                    // SetActive(true).
                    GameObject obj = Instantiate(cell);
                    cells.Add(obj);
                    obj.SetActive(true);
                    // Assigning transform.parent keeps the clone's world position and makes it a
                    // sibling of the template, so it sits in the same layout container.
                    obj.transform.parent = cell.transform.parent;
                    // Each row shows the opponent of that battle, not the requesting user. The
                    // template must have a child named "Text" with a Text component, or Find
                    // returns null and this line throws.
                    obj.transform.Find("Text").GetComponent<Text>().text = "udid: " + battle.opponent.udid + "\nname: "
                    + battle.opponent.name + "\nTeam: " + battle.opponent.team + "\nWinBattles: " + battle.opponent.winBattles + "\nLossBattle: " + battle.opponent.lossBattle
                    + "\nRank: " + battle.opponent.pvpRank;
                });
            }
        }));
    }


    public void OnLeaderboardAction()
    {
        // Requests page 1 with 10 users per page for the attacker and eventId. Each row is filled
        // the same way as a log row, but from the user itself.
        StartCoroutine(GetPvPLeaderboard(attackerUdid, eventId, 10, 1, (users) =>
        {
            if (users != null && users.Length > 0)
            {
                logsView.SetActive(true);
                getPvPMatchUser.gameObject.SetActive(false);
                getPvPUserDetails.gameObject.SetActive(false);
                getPvPLeaderboard.gameObject.SetActive(false);
                getPvPUserLogs.gameObject.SetActive(false);
                updateBattleStatus.gameObject.SetActive(false);
                responseObj.SetActive(false);
                backButton.SetActive(true);

                ClearCells();
                Array.ForEach(users, (user) =>
                {
                    GameObject obj = GameObject.Instantiate(cell);
                    cells.Add(obj);
                    obj.SetActive(true);
                    obj.transform.parent = cell.transform.parent;
                    obj.transform.Find("Text").GetComponent<Text>().text = "udid: " + user.udid + "\nname: "
                    + user.name + "\nTeam: " + user.team + "\nWinBattles: " + user.winBattles + "\nLossBattle: " + user.lossBattle
                    + "\nRank: " + user.pvpRank;
                });
            }
        }));
    }

    /// <summary>
    /// Destroys every cloned row and empties the list. The null check skips rows already destroyed
    /// elsewhere, since Unity's == treats destroyed objects as null.
    /// </summary>
    private void ClearCells()
    {
        foreach (GameObject row in cells)
        {
            if (row != null)
            {
                // Destroy takes effect at the end of the frame, but the list is cleared right
                // away, so new clones can be added in the same frame.
                Destroy(row);
            }
        }
        cells.Clear();
    }

    /// <summary>
    /// Restores the starting layout: the four request buttons are shown, and the response panel,
    /// battle-status button, back button and list view are hidden. Cloned rows are not destroyed
    /// here; the next listing clears them.
    /// </summary>
    public void OnBackAction()
    {
        responseObj.SetActive(false);
        getPvPMatchUser.gameObject.SetActive(true);
        getPvPUserDetails.gameObject.SetActive(true);
        getPvPLeaderboard.gameObject.SetActive(true);
        getPvPUserLogs.gameObject.SetActive(true);
        updateBattleStatus.gameObject.SetActive(false);
        backButton.SetActive(false);
        logsView.SetActive(false);
    }
    #region Aggregate functions
    /// <summary>
    /// Get Pvp user details of a udid
    /// </summary>
    /// <param name="udid">user udid</param>
    /// <param name="eventId">user eventId</param>
    /// <param name="action">Action of user pvp type</param>
    /// <returns></returns>
    public IEnumerator GetPvPUserDetails(string udid, string eventId, Action<PVPUser> action)
    {
        // udid is sent as the username parameter without escaping. The timeout watcher starts
        // right after the request, so both run at once.
        string url = SKConstants.UrlPrefix + "/users/userPvPDetails." + SKConstants.FILE_FORMAT + "?username=" + udid + "&eventId=" + eventId;
        WWW www = new WWW(url);
        StartTimeOutRequest(www, PVPAPIStatus.USER_DETAILS_FAILED);
        // Checks once per frame until the download finishes or fails, so the callback always runs
        // in a later frame.
        while (!www.isDone)
        {
            yield return null;
        }
        PVPUser user = null;
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            if (SKApiHandler.IsAPISuccess(www.text))
            {

                Dictionary<string, System.Object> response = Json.Deserialize(www.text) as Dictionary<string, System.Object>;
                // Stops the watcher once a good reply is in hand, so it cannot dispose this
                // request or report a timeout afterwards.
                StopCoroutine(timeOutCoroutine);
                Dictionary<string, System.Object> pvpDetails = response["pvpDetails"] as Dictionary<string, System.Object>;
                user = new PVPUser();
                // The details reply carries no name here, so the name is filled with the udid as
                // well.
                user.udid = udid;
                user.name = udid;
                // The loss count and event score are parsed only under this check. The server must
                // therefore send all three counters as numeric strings together, since int.Parse
                // throws on null or non-numeric text.
                if (!string.IsNullOrEmpty(pvpDetails["win_battles_cnt"] as string))
                {
                    user.winBattles = int.Parse(pvpDetails["win_battles_cnt"] as string);
                    user.lossBattle = int.Parse(pvpDetails["loss_battles_cnt"] as string);
                    user.eventScore = int.Parse(pvpDetails["event_score"] as string);
                    if (!string.IsNullOrEmpty(pvpDetails["troop_string"] as string))
                    {
                        // The troop string is kept two ways: split on commas into myTeam entries,
                        // and parsed whole by Utility.GetTeamFromProtocol into myTeamInfo.
                        user.myTeam = (pvpDetails["troop_string"] as string).Split(',');
                        user.myTeamInfo = Utility.GetTeamFromProtocol(pvpDetails["troop_string"] as string);
                    }
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/users/userPvPDetails.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/users/userPvPDetails.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                StopCoroutine(timeOutCoroutine);
                SKStatusCallback(PVPAPIStatus.USER_DETAILS_FAILED);
            }
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/userPvPDetails.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "/users/userPvPDetails.");
            Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
            StopCoroutine(timeOutCoroutine);
            SKStatusCallback(PVPAPIStatus.USER_DETAILS_FAILED);
        }
        // Called exactly once when the coroutine ends. It gets null on any failure and a filled
        // user on success.
        action(user);
    }

    /// <summary>
    /// Get the new pvp Power detail for this user 
    /// </summary>
    /// <param name="apimModel"></param>
    /// <param name="eventId"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public IEnumerator GetPvPPowerDetail(PVPSearchAPIModel apimModel, string eventId, Action<bool> action)
    {
        // Sends the player's pre-battle stats. The value parameter is read from
        // GameManager.Instance.pvpUserDetails.eventScore rather than from the model, and only the
        // troop string is URL-escaped.
        String url = SKConstants.UrlPrefix + "/users/updateBeforeBattle." + SKConstants.FILE_FORMAT + "?username=" + apimModel.udid + "&eventId=" + eventId + "&value=" + GameManager.Instance.pvpUserDetails.eventScore + "&health=" + apimModel.health + "&power=" + apimModel.power + "&damage=" + apimModel.damage + "&playerLevel=" + apimModel.playerLevel + "&heroesCount=" + apimModel.heroesCount + "&troopString=" + WWW.EscapeURL(apimModel.myTeam);
        WWW www = new WWW(url);
        StartTimeOutRequest(www, PVPAPIStatus.USER_DETAILS_FAILED);
        while (!www.isDone)
        {
            yield return null;
        }
        PVPUser user = null;
        bool isSucess = false;
        if (www != null && string.IsNullOrEmpty(www.error))
        {

            // Only the success flag of the reply matters here; the reply body is not parsed.
            if (SKApiHandler.IsAPISuccess(www.text))
            {
                isSucess = true;
            }
            else
            {
                GameManager.Instance.FailedUrl = "/users/updateBeforeBattle.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/users/updateBeforeBattle.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                StopCoroutine(timeOutCoroutine);
                SKStatusCallback(PVPAPIStatus.USER_DETAILS_FAILED);
            }
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/updateBeforeBattle.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "/users/updateBeforeBattle.");
            Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
            StopCoroutine(timeOutCoroutine);
            SKStatusCallback(PVPAPIStatus.USER_DETAILS_FAILED);
        }
        // Receives true only for a transport success that the server also marks as successful;
        // every other case reports false after USER_DETAILS_FAILED.
        action(isSucess);
    }


    /// <summary>
    /// Get a random matching user for pvp
    /// </summary>
    /// <param name="apiModel"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public IEnumerator GetPvPMatchUser(PVPSearchAPIModel apiModel, Action<PVPUser> action)
    {
        // GetMatchUserUrl decides which range filters go into the request.
        string url = GetMatchUserUrl(apiModel);
        WWW www = new WWW(url);
        StartTimeOutRequest(www, PVPAPIStatus.MATCH_USER_FAILED);
        while (!www.isDone)
        {
            yield return null;
        }
        PVPUser user = null;
        if (string.IsNullOrEmpty(www.error))
        {
            // The reply is parsed before the success check because the list inside it is needed on
            // success.
            Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (SKApiHandler.IsAPISuccess(www.text))
            {
                StopCoroutine(timeOutCoroutine);
                List<object> list = response["list"] as List<object>;

                // An empty list is not an error. The user stays null and the callback gets null,
                // with no alert and no status reported.
                if (list.Count > 0)
                {
                    // The integer overload of Random.Range excludes its upper bound. With 3
                    // entries the index is 0, 1 or 2, so every candidate can be picked.
                    Dictionary<string, object> item = list[UnityEngine.Random.Range(0, list.Count)] as Dictionary<string, object>;
                    user = new PVPUser();
                    Dictionary<string, object> pvpDetails = item["pvpDetails"] as Dictionary<string, object>;
                    Dictionary<string, object> userDetails = item["userDetails"] as Dictionary<string, object>;
                    user.udid = userDetails["username"] as string;
                    user.name = userDetails["name"] as string;
                    // Each optional field is read only when its key is present and its value is a
                    // non-empty string. MiniJSON gives JSON numbers as long or double, so `as
                    // string` yields null for them and those fields keep their defaults.
                    if (pvpDetails.ContainsKey("pvprank"))
                    {
                        string rank = pvpDetails["pvprank"] as string;
                        if (!string.IsNullOrEmpty(rank))
                        {
                            // Convert.ToInt32 reads the raw value. This line only runs when the
                            // value is a string, and it throws if that string is not an integer.
                            user.pvpRank = System.Convert.ToInt32(pvpDetails["pvprank"]);
                        }
                    }
                    if (pvpDetails.ContainsKey("level"))
                    {
                        string level = pvpDetails["level"] as string;
                        if (!string.IsNullOrEmpty(level))
                        {
                            user.level = System.Convert.ToInt32(level);
                        }
                    }
                    if (pvpDetails.ContainsKey("event_score"))
                    {
                        string eventScore = pvpDetails["event_score"] as string;
                        if (!string.IsNullOrEmpty(eventScore))
                        {
                            // event_score fills trophies here, and the same value fills eventScore
                            // further down, so both fields of the opponent carry the score.
                            user.trophies = System.Convert.ToInt32(eventScore);
                        }
                    }
                    if (pvpDetails.ContainsKey("win_battles_cnt"))
                    {
                        string winBattles = pvpDetails["win_battles_cnt"] as string;
                        if (!string.IsNullOrEmpty(winBattles))
                        {
                            user.winBattles = int.Parse(pvpDetails["win_battles_cnt"] as string);
                        }
                    }

                    if (pvpDetails.ContainsKey("loss_battles_cnt"))
                    {
                        string lossBattles = pvpDetails["loss_battles_cnt"] as string;
                        if (!string.IsNullOrEmpty(lossBattles))
                        {
                            user.lossBattle = int.Parse(pvpDetails["loss_battles_cnt"] as string);
                        }
                    }

                    if (pvpDetails.ContainsKey("event_score"))
                    {
                        string eventscore = pvpDetails["event_score"] as string;
                        if (!string.IsNullOrEmpty(eventscore))
                        {
                            user.eventScore = int.Parse(pvpDetails["event_score"] as string);
                        }
                    }
                    // myTeam and myTeamInfo are set only when a troop string exists. Otherwise
                    // they keep whatever PVPUser starts with.
                    if (pvpDetails.ContainsKey("troop_string") && !string.IsNullOrEmpty(pvpDetails["troop_string"] as string))
                    {
                        user.myTeam = (pvpDetails["troop_string"] as string).Split(',');
                        user.myTeamInfo = Utility.GetTeamFromProtocol(pvpDetails["troop_string"] as string);
                    }

                    // The key's presence alone marks a bot. If it holds a non-empty string, the
                    // flag is true only when that string parses to 1: "1" gives true, "0" gives
                    // false, and "" leaves it true.
                    if (item.ContainsKey("isBot"))
                    {
                        user.isBot = true;
                        string isBot = item["isBot"] as string;
                        if (!string.IsNullOrEmpty(isBot))
                            user.isBot = (int.Parse(isBot) == 1);
                    }
                    // Stored so that a following UpdateBattleStatus through
                    // OnUpdateBattleStatusAction reports against this same opponent.
                    opponentUdid = user.udid;
                }
            }
            else
            {
                GameManager.Instance.FailedUrl = "/users/getPvPMatchUser.";
                GameManager.Instance.APIErrorDescription = www.error;
                GameManager.Instance.UpdateErrorDescription(www.error, "/users/getPvPMatchUser.");
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                StopCoroutine(timeOutCoroutine);
                SKStatusCallback(PVPAPIStatus.MATCH_USER_FAILED);
            }
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/getPvPMatchUser.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "/users/getPvPMatchUser.");
            Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
            StopCoroutine(timeOutCoroutine);
            // A transport error is reported as NO_INTERNET, while a server-side failure above is
            // reported as MATCH_USER_FAILED. Both statuses make SKStatusCallback show the alert.
            SKStatusCallback(PVPAPIStatus.NO_INTERNET);
        }
        action(user);
    }


    private string GetMatchUserUrl(PVPSearchAPIModel apiModel)
    {
        // The range is fixed at 50, value comes from pvpXP and userlimit from usersList. These are
        // concatenated as they stand, without escaping.
        string url = SKConstants.UrlPrefix + "/users/getPvPMatchUser." + SKConstants.FILE_FORMAT +
                     "?username=" + apiModel.udid + "&eventId=" + apiModel.eventId + "&range=" + 50 + "&value=" + apiModel.pvpXP + "&userlimit=" + apiModel.usersList;
        url += "&troopString=" + WWW.EscapeURL(apiModel.myTeam);
        url += "&power=" + apiModel.power;
        // Power bounds are sent only when both are non-zero. For example, min 0 and max 500 sends
        // neither bound, while min 100 and max 500 sends both.
        if (apiModel.minPowerRange != 0 && apiModel.maxPowerRange != 0)
        {
            url += "&minPowerRange=" + apiModel.minPowerRange;
            url += "&maxPowerRange=" + apiModel.maxPowerRange;

        }
        // Health and damage bounds are always sent, even when they are zero, unlike the power,
        // player-level and hero-count bounds.
        url += "&health=" + apiModel.health;
        url += "&minHealthRange=" + apiModel.minHealthRange;
        url += "&maxHealthRange=" + apiModel.maxHealthRange;

        url += "&damage=" + apiModel.damage;
        url += "&minDamageRange=" + apiModel.minDamageRange;
        url += "&maxDamageRange=" + apiModel.maxDamageRange;

        url += "&playerLevel=" + apiModel.playerLevel;
        // Player-level and hero-count bounds follow the same rule as power: both bounds are sent
        // only when both are non-zero.
        if (apiModel.minPlayerLevelRange != 0 && apiModel.maxPlayerLevelRange != 0)
        {
            url += "&minPlayerLevelRange=" + apiModel.minPlayerLevelRange;
            url += "&maxPlayerLevelRange=" + apiModel.maxPlayerLevelRange;
        }

        url += "&heroesCount=" + apiModel.heroesCount;
        if (apiModel.minHeroesCountRange != 0 && apiModel.maxHeroesCountRange != 0)
        {
            url += "&minHeroesCountRange=" + apiModel.minHeroesCountRange;
            url += "&maxHeroesCountRange=" + apiModel.maxHeroesCountRange;
        }
        return url;
    }

    /// <summary>
    /// Each battle pvp status update of a udid and opponent udid, eventId
    /// </summary>
    /// <param name="attackerUdid">attacker udid</param>
    /// <param name="opponentUdid">opponent udid</param>
    /// <param name="eventId">user eventId</param>
    /// <param name="userScore">battle gets winning points</param>
    /// <param name="status">battle status</param>
    /// <param name="responseAction">doing action after user sucess or not</param>
    /// <returns></returns>
    public IEnumerator UpdateBattleStatus(string attackerUdid, string opponentUdid, string eventId, int userScore, int opponentScore, string battleId, int status, string battleInfo, string arenaId, System.Action<bool, PVPBattleInfo> responseAction)
    {
        PVPBattleInfo pvpBattleInfo = null;
        // latestPlayer is always the attacker. Only battleInfo is URL-escaped.
        string url = SKConstants.UrlPrefix + "/users/updatePvPMatchStatusNew." + SKConstants.FILE_FORMAT +
                      "?username=" + attackerUdid + "&opponentUsername=" + opponentUdid + "&eventId=" + eventId +
                      "&userScore=" + userScore + "&opponentScore=" + opponentScore + "&status=" + status
                      + "&latestPlayer=" + attackerUdid + "&battleInfo=" + WWW.EscapeURL(battleInfo) + "&arenaId=" + arenaId;
        // With no battleId the server is asked to record a new battle, and a success then also
        // prepends the battle to the local attack history. With a battleId the existing entry is
        // updated and the local history is left alone.
        if (!string.IsNullOrEmpty(battleId))
        {
            url += "&battleId=" + battleId;
        }
        WWW www = new WWW(url);
        StartTimeOutRequest(www, PVPAPIStatus.BATTLE_STATUS_FAILED);
        while (!www.isDone)
        {
            yield return null;
        }
        bool sucess = false;
        if (string.IsNullOrEmpty(www.error))
        {
            // The watcher is stopped as soon as the transport succeeds, before the reply is
            // checked. A server-side failure below stops it again and then reports
            // BATTLE_STATUS_FAILED.
            StopCoroutine(timeOutCoroutine);

            Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (SKApiHandler.IsAPISuccess(www.text))
            {
                sucess = true;
                pvpBattleInfo = new PVPBattleInfo();
                // battleId is read with ToString, so the server may send it as a number or a
                // string. If the key is missing, battleId keeps its default.
                if (response.ContainsKey("battleId"))
                {
                    pvpBattleInfo.battleId = response["battleId"].ToString();
                }
                pvpBattleInfo.battleInfo = battleInfo;
                // Only status 1 counts as a win here; every other status, draw codes included, is
                // recorded as Lost.
                if (status == 1)
                {
                    pvpBattleInfo.battleWinStatus = BattleStatus.Win;
                }
                else
                {
                    pvpBattleInfo.battleWinStatus = BattleStatus.Lost;
                }
                pvpBattleInfo.eventId = eventId;
                pvpBattleInfo.arenaId = arenaId;
                pvpBattleInfo.latestPlayer = attackerUdid;
                pvpBattleInfo.opponent = pvpOpponent;
                // Played time comes from ServerTimer, not from the device clock.
                pvpBattleInfo.playedTimeStamp = ServerTimer.Instance.TimeStamp;
                // The trophies recorded are the userScore that was sent, not a value looked up
                // from the arena.
                pvpBattleInfo.trophies = userScore;
                // Sized for one more entry before resizing, so the shift loop below can walk from
                // the new last slot down to slot 0.
                int size = GameManager.Instance.attackBattleInfo.Length + 1;

                if (string.IsNullOrEmpty(battleId))
                {
                    Array.Resize(ref GameManager.Instance.attackBattleInfo, size);
                    // Shifts every entry one slot to the right and puts the new battle at index 0,
                    // newest first. Example: [A,B] resizes to [A,B,null]; i=3 copies B into slot
                    // 2, i=2 copies A into slot 1, and i=1 stores the new battle in slot 0, giving
                    // [new,A,B].
                    for (int i = size; i > 0; i--)
                    {
                        if (i == 1)
                        {
                            GameManager.Instance.attackBattleInfo[i - 1] = pvpBattleInfo;
                        }
                        else
                        {
                            GameManager.Instance.attackBattleInfo[i - 1] = GameManager.Instance.attackBattleInfo[i - 2];
                        }
                    }
                }
            }
            else
            {
                Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
                StopCoroutine(timeOutCoroutine);
                SKStatusCallback(PVPAPIStatus.BATTLE_STATUS_FAILED);
            }
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/updatePvPMatchStatusNew.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "/users/updatePvPMatchStatusNew.");
            Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
            StopCoroutine(timeOutCoroutine);
            SKStatusCallback(PVPAPIStatus.BATTLE_STATUS_FAILED);
        }
        // The callback is optional. When given, it receives false and null on any failure, and the
        // built PVPBattleInfo only on success.
        if (responseAction != null)
        {
            responseAction(sucess, pvpBattleInfo);
        }
    }

    /// <summary>
    /// Get logs of a user(attacker and defender)
    /// </summary>
    /// <param name="udid">udid of user</param>
    /// <param name="listCondition">listCondition can be defender or attacker</param>
    /// <param name="action">sends updating logs respones back to us</param>
    /// <returns></returns>
    public IEnumerator GetPvPUserLogs(string udid, string eventId, string arenaId, int limit, long fromTimeStamp, int listCondition, Action<PVPBattleInfo[]> action)
    {
        // Requests run without a timeout watcher here. eventId, arenaId and fromTS are added only
        // when set, so empty strings and 0 mean no filter.
        string url = SKConstants.UrlPrefix + "/users/getPvPMatchDetails." + SKConstants.FILE_FORMAT + "?username=" + udid + "&listCondition=" + listCondition + "&limit=" + limit;
        if (!string.IsNullOrEmpty(eventId))
        {
            url += "&eventId=" + eventId;
        }
        if (!string.IsNullOrEmpty(arenaId))
        {
            url += "&arenaId=" + arenaId;
        }
        if (fromTimeStamp != 0)
        {
            url += "&fromTS=" + fromTimeStamp;
        }
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return null;
        }
        List<PVPBattleInfo> pvpBattleInfoList = new List<PVPBattleInfo>();
        if (string.IsNullOrEmpty(www.error))
        {
            Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (SKApiHandler.IsAPISuccess(www.text))
            {
                List<object> battles = response["list"] as List<object>;
                PVPBattleInfo battleInfo = null;
                Dictionary<string, object> item;
                PVPUser user;
                Dictionary<string, object> pvpDetails;
                Dictionary<string, object> userDetails;
                // Fallback arena for entries that carry no arenaId of their own. It is taken from
                // the reply's top level when that key exists, and stays empty otherwise.
                string arenaIDFromUrl = string.Empty;
                if (response.ContainsKey("arenaId"))
                {
                    arenaIDFromUrl = response["arenaId"] as string;
                }
                if (battles.Count > 0)
                {
                    for (int i = 0; i < battles.Count; i++)
                    {
                        // Every entry must have pvpDetails and userDetails objects. pvpDetails
                        // must also contain the keys pvprank, win_battles_cnt, loss_battles_cnt,
                        // event_score, troop_string, battleInfo, eventId, battleId, playedTime,
                        // battleStatus and latestPlayer. A missing key makes the indexer throw.
                        item = battles[i] as Dictionary<string, object>;
                        user = new PVPUser();
                        pvpDetails = item["pvpDetails"] as Dictionary<string, object>;
                        userDetails = item["userDetails"] as Dictionary<string, object>;
                        user.udid = userDetails["username"] as string;
                        user.name = userDetails["name"] as string;
                        if (!string.IsNullOrEmpty(pvpDetails["pvprank"] as string))
                        {
                            user.pvpRank = int.Parse(pvpDetails["pvprank"] as string);
                        }
                        if (!string.IsNullOrEmpty(pvpDetails["win_battles_cnt"] as string))
                        {
                            user.winBattles = int.Parse(pvpDetails["win_battles_cnt"] as string);
                        }
                        if (!string.IsNullOrEmpty(pvpDetails["loss_battles_cnt"] as string))
                        {
                            user.lossBattle = int.Parse(pvpDetails["loss_battles_cnt"] as string);
                        }
                        if (!string.IsNullOrEmpty(pvpDetails["event_score"] as string))
                        {
                            user.eventScore = int.Parse(pvpDetails["event_score"] as string);
                        }
                        if (!string.IsNullOrEmpty(pvpDetails["troop_string"] as string))
                        {
                            // Only this method fills the raw team string, which the log rows in
                            // OnLogsAction display.
                            user.team = pvpDetails["troop_string"] as string;
                        }
                        if (!string.IsNullOrEmpty(pvpDetails["troop_string"] as string))
                        {
                            user.myTeam = (pvpDetails["troop_string"] as string).Split(',');
                            user.myTeamInfo = Utility.GetTeamFromProtocol(pvpDetails["troop_string"] as string);
                        }

                        battleInfo = new PVPBattleInfo();
                        battleInfo.battleInfo = pvpDetails["battleInfo"] as string;
                        battleInfo.eventId = pvpDetails["eventId"] as string;

                        if (pvpDetails.ContainsKey("arenaId"))
                        {
                            battleInfo.arenaId = pvpDetails["arenaId"] as string;
                        }
                        else
                        {
                            battleInfo.arenaId = arenaIDFromUrl;
                        }

                        battleInfo.battleId = pvpDetails["battleId"] as string;
                        battleInfo.playedTime = pvpDetails["playedTime"] as string;
                        if (pvpDetails.ContainsKey("playedTimeStamp"))
                        {
                            // When present, the timestamp must be an integer string, or int.Parse
                            // throws.
                            battleInfo.playedTimeStamp = int.Parse(pvpDetails["playedTimeStamp"] as string);
                        }
                        string battleStatus = pvpDetails["battleStatus"] as string;
                        battleInfo.latestPlayer = pvpDetails["latestPlayer"] as string;
                        // "0", "1" and "2" map to Lost, Win and Draw. Any other value is taken as
                        // the winner's username and compared with the requesting udid.
                        if (battleStatus == "0")
                        {
                            battleInfo.battleWinStatus = BattleStatus.Lost;
                        }
                        else if (battleStatus == "1")
                        {
                            battleInfo.battleWinStatus = BattleStatus.Win;
                        }
                        else if (battleStatus == "2")
                        {
                            battleInfo.battleWinStatus = BattleStatus.Draw;
                        }
                        else
                        {
                            if (udid == battleStatus)
                            {
                                battleInfo.battleWinStatus = BattleStatus.Win;
                            }
                            else
                            {
                                battleInfo.battleWinStatus = BattleStatus.Lost;
                            }
                            // For listCondition 1, a username-coded result is turned into Win
                            // whenever someone other than udid played last. Example: udid A,
                            // battleStatus B, latestPlayer B first gives Lost, then Win because A
                            // is not B.
                            if (listCondition == 1)
                            {
                                if (udid != battleInfo.latestPlayer)
                                {
                                    battleInfo.battleWinStatus = BattleStatus.Win;
                                }
                            }
                        }
                        // Falls back to the session's default arena when the battle's arena is not
                        // found. For listCondition 1 or 2 that default must exist, or reading its
                        // trophy fields throws.
                        ArenaInfo arenaInfo = GameDb.DB.GetArenaById(battleInfo.arenaId);
                        if (arenaInfo == null)
                        {
                            arenaInfo = GameDb.DB.GetArenaById(SessionDb.DB.defaultArenaCode);
                        }
                        // Default trophies depend on the list and the result. For listCondition 1
                        // they are the arena's attack win or attack loss values. For listCondition
                        // 2 they depend on who played last. Other conditions leave trophies at
                        // their default.
                        if (listCondition == 1)
                        {
                            if (battleInfo.battleWinStatus == BattleStatus.Win)
                            {
                                battleInfo.trophies = arenaInfo.attackWinTrophies;
                            }
                            else
                            {
                                battleInfo.trophies = arenaInfo.attackLostTrophies;
                            }
                        }
                        else if (listCondition == 2)
                        {
                            if (battleInfo.battleWinStatus == BattleStatus.Win)
                            {
                                // user here is the opponent of this log entry. A win where the
                                // opponent was not the last player gets the attack-win amount.
                                if (battleInfo.latestPlayer != user.udid)
                                {
                                    battleInfo.trophies = arenaInfo.attackWinTrophies;
                                }
                                else
                                {
                                    //User is defence, winning the battle. gets defenceWinTrophies
                                    battleInfo.trophies = arenaInfo.defenceWinTrophies;
                                }
                            }
                            else
                            {
                                // Under listCondition 2, any non-win result, draws included, gets
                                // the defence-loss amount.
                                battleInfo.trophies = arenaInfo.defenceLostTrophies;
                            }
                        }
                        // A non-empty trophies value from the server overrides the arena-based
                        // value chosen above.
                        if (pvpDetails.ContainsKey("trophies"))
                        {
                            string trophies = pvpDetails["trophies"] as string;
                            if (!string.IsNullOrEmpty(trophies))
                            {
                                battleInfo.trophies = int.Parse(pvpDetails["trophies"] as string);
                            }
                        }
                        battleInfo.opponent = user;
                        pvpBattleInfoList.Add(battleInfo);
                        user = null;
                        battleInfo = null;
                        userDetails = null;
                        pvpDetails = null;
                    }
                }
            }
            else
            {
                // A server-side failure only logs the errorDescription, which must exist in the
                // reply. No status callback and no alert follow.
                Utility.LogError("GetPvPUserLogs due to: " + response["errorDescription"]);
            }
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/getPvPMatchDetails.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "/users/getPvPMatchDetails.");
            Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
        }
        if (action != null)
        {
            // The callback always receives an array, never null: it is empty after any failure or
            // when the list has no entries.
            action(pvpBattleInfoList.ToArray());
        }
    }

    /// <summary>
    /// Get the latest top X users records fo current event id
    /// </summary>
    /// <param name="udid">user udid</param>
    /// <param name="eventId">user eventId</param>
    /// <param name="limit">no.of users at a time</param>
    /// <param name="pageNo">page no.</param>
    /// <param name="action">action of leaderboard updated returns values to us</param>
    /// <returns></returns>
    private IEnumerator GetPvPLeaderboard(string udid, string eventId, int limit, int pageNo, Action<PVPUser[]> action)
    {
        // Fetches one page of the event leaderboard. Like the logs request, it starts no timeout
        // watcher.
        string url = SKConstants.UrlPrefix + "/users/PvPLeaderBoard." + SKConstants.FILE_FORMAT +
                        "?username=" + udid + "&eventId=" + eventId + "&page=" + pageNo + "&limit=" + limit;
        WWW www = new WWW(url);

        while (!www.isDone)
        {
            yield return null;
        }
        List<PVPUser> pvpUsersList = new List<PVPUser>();
        if (string.IsNullOrEmpty(www.error))
        {
            Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (SKApiHandler.IsAPISuccess(www.text))
            {
                List<object> users = response["list"] as List<object>;
                if (users.Count > 0)
                {
                    foreach (var user in users)
                    {
                        Dictionary<string, object> item = user as Dictionary<string, object>;
                        PVPUser pvpUser = new PVPUser();
                        Dictionary<string, object> pvpDetails = item["pvpDetails"] as Dictionary<string, object>;
                        Dictionary<string, object> userDetails = item["userDetails"] as Dictionary<string, object>;
                        pvpUser.udid = userDetails["username"] as string;
                        pvpUser.name = userDetails["name"] as string;
                        // These four fields are parsed without checks, so every leaderboard entry
                        // must carry them as integer strings or int.Parse throws.
                        pvpUser.pvpRank = int.Parse(pvpDetails["pvprank"] as string);
                        pvpUser.winBattles = int.Parse(pvpDetails["win_battles_cnt"] as string);
                        pvpUser.lossBattle = int.Parse(pvpDetails["loss_battles_cnt"] as string);
                        pvpUser.eventScore = int.Parse(pvpDetails["event_score"] as string);
                        if (!string.IsNullOrEmpty(pvpDetails["troop_string"] as string))
                        {
                            pvpUser.myTeam = (pvpDetails["troop_string"] as string).Split(',');
                            pvpUser.myTeamInfo = Utility.GetTeamFromProtocol(pvpDetails["troop_string"] as string);
                        }
                        pvpUsersList.Add(pvpUser);
                    }
                }
            }
            else
            {
                Utility.LogError("GetPvPLeaderboard due to: " + response["errorDescription"]);
            }
        }
        else
        {
            GameManager.Instance.FailedUrl = "/users/PvPLeaderBoard.";
            GameManager.Instance.APIErrorDescription = www.error;
            GameManager.Instance.UpdateErrorDescription(www.error, "/users/PvPLeaderBoard.");
            Utility.LogError(url + ": " + www.error + "\n response: " + www.text);
        }
        if (action != null)
        {
            // Receives an empty array on failure or when the page has no entries, never null.
            action(pvpUsersList.ToArray());
        }
    }

    #endregion    

    #region private functions
    /// <summary>
    /// This PVP Time Out for Request
    /// </summary>
    /// <param name="www"></param>
    /// <param name="status"></param>
    private void StartTimeOutRequest(WWW www, PVPAPIStatus status)
    {
        // Stops the previous watcher first, so at most one watcher ever runs; a request started
        // later takes over the timeout of any still in flight.
        if (timeOutCoroutine != null)
        {
            StopCoroutine(timeOutCoroutine);
            timeOutCoroutine = null;
        }
        // The new handle is stored so the request coroutine can stop it once it gets a reply.
        timeOutCoroutine = StartCoroutine(SetTimeOutForRequest(www, status));
    }

    /// <summary>
    /// Auto WWW request for time out calls 
    /// </summary>
    /// <param name="www"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    private IEnumerator SetTimeOutForRequest(WWW www, PVPAPIStatus status)
    {
        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 the timeout never fires.
        yield return new WaitForSeconds(SKConstants.PVP_REQUEST_TIMEOUT);
        // If the owning request has not stopped this watcher by now, the request is disposed and
        // the given status is reported, which for some statuses shows the alert.
        if (www != null)
        {
            www.Dispose();
            www = null;
            SKStatusCallback(status);
        }
    }

    private void SKStatusCallback(PVPAPIStatus status)
    {
        // Only NO_INTERNET, MATCH_USER_FAILED and USER_LOGS_FAILED show the alert.
        // USER_DETAILS_FAILED and BATTLE_STATUS_FAILED are only logged.
        if (status == PVPAPIStatus.NO_INTERNET || status == PVPAPIStatus.MATCH_USER_FAILED || status == PVPAPIStatus.USER_LOGS_FAILED)
        {
            ShowErrorMessage();
        }
        Utility.LogError(status);
    }

    private void ShowErrorMessage()
    {
        // Shows the no-internet alert and plays the tap sound. If an alert is current,
        // TryAgainAction is attached to its dismiss event so that closing it leads back to the
        // map.
        GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);

        if (GameManager.Instance.alertController.CurrentAlert != null)
        {
            alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
            alert.AlertDismissAction += TryAgainAction;
        }
        // Builds the PvP_No_Internet event. It includes the episode code when one is set, the
        // player level and the current arena code, with "MainMenu" when none is set. Bucket fields
        // are added only while SessionDb.DB exists.
        Dictionary<string, object> eventProperties = new Dictionary<string, object> { };
        string episodeCode = UILocalStatus.GetCurrentEpisodeCode();
        if (!string.IsNullOrEmpty(episodeCode))
        {
            eventProperties.Add("episodeCode", episodeCode);
        }
        eventProperties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", isPvPCall: true));
        string arenaId = UILocalStatus.GetCurrentArenaCode();
        if (string.IsNullOrEmpty(arenaId))
        {
            arenaId = "MainMenu";
        }
        eventProperties.Add("pvpID", arenaId);
        if (SessionDb.DB != null)
        {
            eventProperties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            eventProperties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        }
        AnalyticsManager.FireAnalyticsEvent("PvP_No_Internet", eventProperties);
    }


    /// <summary>
    /// Detaches itself from the alert it was attached to and clears the field, then switches to the
    /// map whatever the dismiss status was.
    /// </summary>
    private void TryAgainAction(bool status)
    {
        if (alert != null)
        {
            alert.AlertDismissAction -= TryAgainAction;
            alert = null;
        }
        UIManager.Instance.SwitchToMap();
    }
    #endregion

    #region Analytics S

    /// <summary>
    /// Analytics
    /// make an event when the user starts the search pvp bot(this event applicable only for search bots as we must log everything when they start the battle 
    /// as they may plan to quit game anytime after the battle).
    /// </summary>
    /// <param name="arenaId"></param>
    /// <param name="selectedHeroesCodes"></param>
    public void PvPSearchBotAnalytics(string arenaId, String[] selectedHeroesCodes)
    {
        Dictionary<string, object> eventparameters = new Dictionary<string, object> { };
        ArenaInfo currentArenaInfo = GameDb.DB.GetArenaById(arenaId);

        if (currentArenaInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= currentArenaInfo.cost)
        {
            // Empty hero codes are dropped first, so the hero counts below count only real
            // selections.
            selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            // selectedCharactersList keeps only owned characters whose id is among the selected
            // codes. A selected code that is not owned adds power below but gets no dice entry.
            List<CharacterInfo> personalCharactersList = SessionDb.DB.GetAllCharacters().ToList();
            List<CharacterInfo> selectedCharactersList = personalCharactersList.Where((info) =>
            {
                return selectedHeroesCodes.Contains(info.id);
            }).ToList();

            int currentPlayerLevel = Utility.GetCharacterLevel("o615", isPvPCall: true);
            // XP still needed for the next level: the threshold for level + 1 minus current XP. A
            // negative result is raised to 1. Example: threshold 500 and current 420 gives 80;
            // current 520 gives -20, raised to 1.
            int requiredPlayerXp = Utility.GetCharacterLevelXp(currentPlayerLevel + 1) - Utility.GetCharacterXp("o615", isPvPCall: true);
            if (requiredPlayerXp < 0) requiredPlayerXp = 1;

            // Starts from all treasure dice in the session, then adds one for each selected owned
            // character with a non-empty treasure chest. Example: 3 dice and two such characters
            // give 5.
            int diceCount = SessionDb.DB.GetAllTreasureDice().Count();

            string episodeCode = UILocalStatus.GetCurrentEpisodeCode();
            if (!string.IsNullOrEmpty(episodeCode))
                eventparameters.Add("episodeCode", episodeCode);

            float heroesPowerValue = 0;

            for (int i = 0; i < selectedHeroesCodes.Length; i++)
            {
                if (!String.IsNullOrEmpty(selectedHeroesCodes[i]))
                {
                    // Power is taken from the session character, or from the GameDb entry when the
                    // player does not own it. The code must exist in one of the two, or reading
                    // Power throws.
                    CharacterInfo charInfo = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                    if (charInfo == null)
                        charInfo = GameDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                    heroesPowerValue += charInfo.Power;
                }
            }

            // numberOfHeroes is added as an int, and totalNumberOfHeroes carries the same count as
            // a string.
            eventparameters.Add("numberOfHeroes", selectedHeroesCodes.Length);

            Dictionary<string, string> dice = new Dictionary<string, string>();
            for (int j = 0; j < selectedCharactersList.Count; j++)
            {
                dice.Add("name_" + selectedCharactersList[j].id, selectedCharactersList[j].name);
                dice.Add("level_" + selectedCharactersList[j].id, selectedCharactersList[j].Level + "");

                if (selectedCharactersList[j].tresureChest != null && selectedCharactersList[j].tresureChest.Count > 0)
                {
                    dice.Add("diceAssignedStatus_" + selectedCharactersList[j].id, "1");
                    diceCount++;
                }
                else
                {
                    dice.Add("diceAssignedStatus_" + selectedCharactersList[j].id, "0");
                }
            }

            eventparameters.Add("totalNumberOfHeroes", selectedHeroesCodes.Length.ToString() );
            eventparameters.Add("currentPlayerLevel", currentPlayerLevel.ToString() );
            eventparameters.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins).ToString());
            eventparameters.Add("pvpID", currentArenaInfo.id);
            eventparameters.Add("pvpCost", currentArenaInfo.cost.ToString());
            eventparameters.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems).ToString());
            eventparameters.Add("diceCount", diceCount.ToString());
            eventparameters.Add("currentXP", Utility.GetCharacterXp("o615", isPvPCall: true).ToString());
            eventparameters.Add("requiredXP", requiredPlayerXp.ToString());
            eventparameters.Add("playerPowerValue", heroesPowerValue.ToString());
            // Trophies and rank come from GameManager's cached pvpUserDetails, not from this
            // arena.
            eventparameters.Add("trophies", GameManager.Instance.pvpUserDetails.eventScore);
            eventparameters.Add("pvpRank", GameManager.Instance.pvpUserDetails.pvpRank);
            AnalyticsManager.FireAnalyticsEvent("PvP_Search_Bot", eventparameters);
        }
    }

    /// <summary>
    /// Analytics
    /// </summary>
    /// <param name="drivenType"></param>
    /// <param name="arenaId"></param>
    /// <param name="selectedHeroesCodes"></param>
    public void PvPDefenceClaimAnalytics(String drivenType, string arenaId, String[] selectedHeroesCodes)
    {
        if (selectedHeroesCodes == null)
            selectedHeroesCodes = new string[0];

        Dictionary<string, object> eventparameters = new Dictionary<string, object> { };
        ArenaInfo currentArenaInfo = GameDb.DB.GetArenaById(arenaId);
        if (currentArenaInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= currentArenaInfo.cost)
        {
            selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            List<CharacterInfo> personalCharactersList = SessionDb.DB.GetAllCharacters().ToList();
            List<CharacterInfo> selectedCharactersList = personalCharactersList.Where((info) =>
            {
                return selectedHeroesCodes.Contains(info.id);
            }).ToList();

            int currentPlayerLevel = Utility.GetCharacterLevel("o615", isPvPCall: true);
            int requiredPlayerXp = Utility.GetCharacterLevelXp(currentPlayerLevel + 1) - Utility.GetCharacterXp("o615", isPvPCall: true);
            if (requiredPlayerXp < 0) requiredPlayerXp = 1;

            int diceCount = SessionDb.DB.GetAllTreasureDice().Count();

            string episodeCode = UILocalStatus.GetCurrentEpisodeCode();
            if (!string.IsNullOrEmpty(episodeCode))
                eventparameters.Add("episodeCode", episodeCode);

            float heroesPowerValue = 0;

            for (int i = 0; i < selectedHeroesCodes.Length; i++)
            {
                if (!String.IsNullOrEmpty(selectedHeroesCodes[i]))
                {
                    // Power is read only from session characters, so every selected code must
                    // belong to an owned character, or this line throws.
                    heroesPowerValue += SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]).Power;
                }
            }

            eventparameters.Add("numberOfHeroes", selectedHeroesCodes.Length);

            Dictionary<string, string> dice = new Dictionary<string, string>();
            for (int j = 0; j < selectedCharactersList.Count; j++)
            {
                dice.Add("name_" + selectedCharactersList[j].id, selectedCharactersList[j].name);
                dice.Add("level_" + selectedCharactersList[j].id, selectedCharactersList[j].Level + "");

                if (selectedCharactersList[j].tresureChest != null && selectedCharactersList[j].tresureChest.Count > 0)
                {
                    dice.Add("diceAssignedStatus_" + selectedCharactersList[j].id, "1");
                    diceCount++;
                }
                else
                {
                    dice.Add("diceAssignedStatus_" + selectedCharactersList[j].id, "0");
                }
            }

            eventparameters.Add("totalNumberOfHeroes", selectedHeroesCodes.Length.ToString() );
            eventparameters.Add("currentPlayerLevel", currentPlayerLevel.ToString() );
            eventparameters.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins).ToString());
            eventparameters.Add("pvpID", currentArenaInfo.id);
            eventparameters.Add("pvpCost", currentArenaInfo.cost.ToString());
            eventparameters.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems).ToString());
            eventparameters.Add("diceCount", diceCount.ToString());
            eventparameters.Add("currentXP", Utility.GetCharacterXp("o615", isPvPCall: true).ToString());
            eventparameters.Add("requiredXP", requiredPlayerXp.ToString());
            eventparameters.Add("playerPowerValue", heroesPowerValue.ToString());
            eventparameters.Add("trophies", GameManager.Instance.pvpUserDetails.eventScore);
            eventparameters.Add("pvpRank", GameManager.Instance.pvpUserDetails.pvpRank);
            AnalyticsManager.FireAnalyticsEvent("PvP_Defence_Claim", eventparameters);
        }
    }

    /// <summary>
    /// Analytics
    /// </summary>
    /// <param name="drivenType"></param>
    /// <param name="arenaId"></param>
    /// <param name="selectedHeroesCodes"></param>
    public void PvPDailyRewardClaimAnalytics(String drivenType, string arenaId, String[] selectedHeroesCodes)
    {
        if (selectedHeroesCodes == null)
            selectedHeroesCodes = new string[0];

        Dictionary<string, object> eventparameters = new Dictionary<string, object> { };
        ArenaInfo currentArenaInfo = GameDb.DB.GetArenaById(arenaId);
        if (currentArenaInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= currentArenaInfo.cost)
        {
            selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            List<CharacterInfo> personalCharactersList = SessionDb.DB.GetAllCharacters().ToList();
            List<CharacterInfo> selectedCharactersList = personalCharactersList.Where((info) =>
            {
                return selectedHeroesCodes.Contains(info.id);
            }).ToList();

            int currentPlayerLevel = Utility.GetCharacterLevel("o615", isPvPCall: true);
            int requiredPlayerXp = Utility.GetCharacterLevelXp(currentPlayerLevel + 1) - Utility.GetCharacterXp("o615", isPvPCall: true);
            if (requiredPlayerXp < 0) requiredPlayerXp = 1;

            int diceCount = SessionDb.DB.GetAllTreasureDice().Count();

            string episodeCode = UILocalStatus.GetCurrentEpisodeCode();
            if (!string.IsNullOrEmpty(episodeCode))
                eventparameters.Add("episodeCode", episodeCode);

            float heroesPowerValue = 0;

            for (int i = 0; i < selectedHeroesCodes.Length; i++)
            {
                if (!String.IsNullOrEmpty(selectedHeroesCodes[i]))
                {
                    // As in the defence-claim event, every selected code must belong to an owned
                    // character, or reading Power throws.
                    heroesPowerValue += SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]).Power;
                }
            }

            eventparameters.Add("numberOfHeroes", selectedHeroesCodes.Length);

            Dictionary<string, string> dice = new Dictionary<string, string>();
            for (int j = 0; j < selectedCharactersList.Count; j++)
            {
                dice.Add("name_" + selectedCharactersList[j].id, selectedCharactersList[j].name);
                dice.Add("level_" + selectedCharactersList[j].id, selectedCharactersList[j].Level + "");

                if (selectedCharactersList[j].tresureChest != null && selectedCharactersList[j].tresureChest.Count > 0)
                {
                    dice.Add("diceAssignedStatus_" + selectedCharactersList[j].id, "1");
                    diceCount++;
                }
                else
                {
                    dice.Add("diceAssignedStatus_" + selectedCharactersList[j].id, "0");
                }
            }

            eventparameters.Add("totalNumberOfHeroes", selectedHeroesCodes.Length.ToString() );
            eventparameters.Add("currentPlayerLevel", currentPlayerLevel.ToString() );
            eventparameters.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins).ToString());
            eventparameters.Add("pvpID", currentArenaInfo.id);
            eventparameters.Add("pvpCost", currentArenaInfo.cost.ToString());
            eventparameters.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems).ToString());
            eventparameters.Add("diceCount", diceCount.ToString());
            eventparameters.Add("currentXP", Utility.GetCharacterXp("o615", isPvPCall: true).ToString());
            eventparameters.Add("requiredXP", requiredPlayerXp.ToString());
            eventparameters.Add("playerPowerValue", heroesPowerValue.ToString());
            eventparameters.Add("trophies", GameManager.Instance.pvpUserDetails.eventScore);
            eventparameters.Add("pvpRank", GameManager.Instance.pvpUserDetails.pvpRank);
            AnalyticsManager.FireAnalyticsEvent("PvP_Trophy_Claim", eventparameters);
        }
    }

    /// <summary>
    /// Analytics
    /// Event Function to handle each event parameters.
    /// </summary>
    /// <returns> The dictionary.</returns>
    private Dictionary<string, object> CommonEventDict()
    {
        int isProduction = 1;
        Dictionary<string, object> eventproperties = new Dictionary<string, object> { };
        eventproperties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", isPvPCall: true));
        eventproperties.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
        eventproperties.Add("currentNode", RewardsHandler.Instance.battleCode);
        eventproperties.Add("isProduction", isProduction);

        return eventproperties;
    }

    #endregion
}
