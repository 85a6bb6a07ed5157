// Stand-in for the game's server: the PvP part (teams, matches, battle logs, scores, leaderboard), computed from the requests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class StandInServer
	{
		/// <summary>A user's standing in one event (eventId = the arena or live-event code the game sends).</summary>
		sealed class Entry
		{
			public int score, wins, losses, level;
			public string team = "";
			public long touched;
		}

		/// <summary>A battle: the attacker, the defender (null when the opponent is no user here), who won and who played last.</summary>
		sealed class Battle
		{
			public string id, eventId, arenaId, info, defenderName;
			public User attacker, defender;
			public bool attackerWon, attackerLatest;
			public long ts;
		}

		readonly List<Battle> battles = new List<Battle>();
		long clock;

		/// <summary>The user's entry in the event, made when missing.</summary>
		Entry Touch(User u, string eventId)
		{
			if (!u.events.TryGetValue(eventId, out Entry e)) u.events[eventId] = e = new Entry();
			e.touched = ++clock;
			return e;
		}

		/// <summary>The user's standing in the event; with no event, the sum over all events (team: the latest one sent).</summary>
		static Entry Stats(User u, string eventId)
		{
			if (u == null) return null;
			if (eventId != "") return u.events.TryGetValue(eventId, out Entry e) ? e : null;
			if (u.events.Count == 0) return null;
			Entry[] all = u.events.Values.ToArray();
			return new Entry { score = all.Sum(x => x.score), wins = all.Sum(x => x.wins), losses = all.Sum(x => x.losses), level = all.Max(x => x.level),
				team = all.Where(x => x.team != "").OrderByDescending(x => x.touched).Select(x => x.team).FirstOrDefault() ?? "", touched = all.Max(x => x.touched) };
		}

		/// <summary>The users standing in the event, best score first (earlier users first on a tie).</summary>
		List<User> Ranking(string eventId) { return users.Where(u => Stats(u, eventId) != null).OrderByDescending(u => Stats(u, eventId).score).ToList(); }

		/// <summary>The pvpDetails object: numbers as strings; zeros and no rank for a user with no standing.</summary>
		Dictionary<string, object> Details(User u, string eventId)
		{
			Entry e = Stats(u, eventId) ?? new Entry();
			int rank = u == null ? -1 : Ranking(eventId).IndexOf(u);
			return Map("pvprank", rank < 0 ? "" : (rank + 1).ToString(), "level", e.level.ToString(), "win_battles_cnt", e.wins.ToString(),
				"loss_battles_cnt", e.losses.ToString(), "event_score", e.score.ToString(), "troop_string", e.team);
		}

		static Dictionary<string, object> UserDetails(User u, string fallback) { return Map("username", u?.uid ?? fallback ?? "", "name", u?.name ?? ""); }

		/// <summary>Keeps the team and level a request sends for the user in its event.</summary>
		void Record(User u, Call c)
		{
			Entry e = Touch(u, c["eventId"]);
			if (c["troopString"] != "") e.team = c["troopString"];
			e.level = Int(c["playerLevel"], e.level);
		}

		object PvPDetails(Call c)
		{
			User u = Find(c["username"]);
			return u == null ? Fail("unknown user") : Ok("pvpDetails", Details(u, c["eventId"]));
		}

		object BeforeBattle(Call c)
		{
			User u = Find(c["username"]);
			if (u == null) return Fail("unknown user");
			Record(u, c);
			return Ok();
		}

		/// <summary>
		/// Keeps the sender's team, then lists up to userlimit other users of the event with a team, nearest event score (value)
		/// first; when none has one, a bot made for this search.
		/// </summary>
		object MatchUser(Call c)
		{
			User u = Find(c["username"]);
			if (u == null) return Fail("unknown user");
			Record(u, c);
			string eventId = c["eventId"];
			int value = Int(c["value"]);
			List<object> list = users.Where(o => o != u && Stats(o, eventId) != null && Stats(o, eventId).team != "")
				.OrderBy(o => Math.Abs(Stats(o, eventId).score - value)).Take(Math.Max(1, Int(c["userlimit"], 1)))
				.Select(o => (object)Map("userDetails", UserDetails(o, null), "pvpDetails", Details(o, eventId), "isBot", "0")).ToList();
			if (list.Count == 0)
			{
				User bot = Bot(c, eventId);
				list.Add(Map("userDetails", UserDetails(bot, null), "pvpDetails", Details(bot, eventId), "isBot", "1"));
			}
			return Ok("list", list);
		}

		/// <summary>
		/// A bot for a search: a PvP name of the name parts that no user has, the sender's level and event score (value), and a team of different
		/// heroes of the served game info (base type Hero only), as many as the hero count range sent allows (else heroesCount),
		/// each at the highest level in the sender's team. It is kept by its name, so the battles reported against it are its own,
		/// but it is no user: no search or leaderboard lists it.
		/// </summary>
		User Bot(Call c, string eventId)
		{
			int min = Int(c["minHeroesCountRange"]), max = Int(c["maxHeroesCountRange"]);
			int count = min != 0 && max != 0 ? Random.Shared.Next(min, max + 1) : Math.Max(1, Int(c["heroesCount"]));
			int level = c["troopString"].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(m => m.Split('|')).Select(p => p.Length > 1 ? Int(p[1], 1) : 1).DefaultIfEmpty(1).Max();
			using JsonDocument info = JsonDocument.Parse(GameInfoBytes());
			IEnumerable<string> heroes = info.RootElement.GetProperty("characters").EnumerateArray()
				.Where(h => h.GetProperty("baseCharacterTypes").EnumerateArray().All(t => t.GetString() == "Hero"))
				.Select(h => h.GetProperty("id").GetString()).OrderBy(h => Random.Shared.Next()).Take(count);
			User bot = new User { uid = "bot" + Guid.NewGuid().ToString("N")[..12], name = Compose(FreeNameIds()) };
			byName[bot.uid] = bot;
			bot.events[eventId] = new Entry { level = Int(c["playerLevel"]), score = Int(c["value"]), team = string.Join(",", heroes.Select(h => h + "|" + level)) };
			return bot;
		}

		/// <summary>
		/// Records a battle result for both players: the sender's score moves by userScore and the opponent's by opponentScore
		/// (never below 0); status 1 is a win for the sender, anything else a loss. Without battleId a new battle is stored;
		/// with one (a revenge) that battle gets the new winner and latest player.
		/// </summary>
		object MatchStatus(Call c)
		{
			User u = Find(c["username"]), rival = Find(c["opponentUsername"]);
			if (u == null) return Fail("unknown user");
			string eventId = c["eventId"];
			bool won = c["status"] == "1";
			Battle b;
			if (c["battleId"] != "")
			{
				b = battles.Find(x => x.id == c["battleId"]);
				if (b == null) return Fail("unknown battle");
			}
			else
			{
				b = new Battle { id = (battles.Count + 1).ToString(), attacker = u, defender = rival, defenderName = c["opponentUsername"], eventId = eventId, arenaId = c["arenaId"], ts = Now() };
				battles.Add(b);
			}
			b.info = c["battleInfo"];
			b.attackerLatest = b.attacker == u;
			b.attackerWon = b.attackerLatest == won;
			Entry mine = Touch(u, eventId);
			mine.score = Math.Max(0, mine.score + Int(c["userScore"]));
			if (won) mine.wins++; else mine.losses++;
			if (rival != null && rival != u)
			{
				Entry theirs = Touch(rival, eventId);
				theirs.score = Math.Max(0, theirs.score + Int(c["opponentScore"]));
				if (won) theirs.losses++; else theirs.wins++;
			}
			return Ok("battleId", b.id);
		}

		/// <summary>
		/// The sender's battles, newest first: listCondition 1 their attacks, 2 the attacks on them; filtered by eventId,
		/// arenaId and fromTS when sent; at most limit (0: all). battleStatus and latestPlayer are usernames; troop_string is
		/// the other side's team in that battle, as its battleInfo sent it ("aT" the attacker's, "oT" the defender's).
		/// </summary>
		object MatchDetails(Call c)
		{
			User u = Find(c["username"]);
			if (u == null) return Fail("unknown user");
			string condition = c["listCondition"], eventId = c["eventId"], arenaId = c["arenaId"];
			long from = long.TryParse(c["fromTS"], out long f) ? f : 0;
			string Who(User who, string fallback) { return who == u ? c["username"] : who?.uid ?? fallback ?? ""; }
			IEnumerable<Battle> found = Enumerable.Reverse(battles).Where(b => (condition == "1" ? b.attacker == u : condition == "2" ? b.defender == u : b.attacker == u || b.defender == u)
				&& b.ts >= from && (eventId == "" || b.eventId == eventId) && (arenaId == "" || b.arenaId == arenaId));
			if (Int(c["limit"]) > 0) found = found.Take(Int(c["limit"]));
			List<object> list = new List<object>();
			foreach (Battle b in found)
			{
				bool attacking = b.attacker == u;
				User other = attacking ? b.defender : b.attacker;
				Dictionary<string, object> details = Details(other, b.eventId);
				foreach (KeyValuePair<string, object> p in Map("battleInfo", b.info, "eventId", b.eventId, "arenaId", b.arenaId, "battleId", b.id,
					"troop_string", Team(b.info, attacking ? "oT" : "aT"), "playedTime", DateTimeOffset.FromUnixTimeSeconds(b.ts).ToString("yyyy-MM-dd HH:mm:ss"), "playedTimeStamp", b.ts.ToString(),
					"battleStatus", b.attackerWon ? Who(b.attacker, null) : Who(b.defender, b.defenderName), "latestPlayer", b.attackerLatest ? Who(b.attacker, null) : Who(b.defender, b.defenderName)))
					details[p.Key] = p.Value;
				list.Add(Map("userDetails", UserDetails(other, attacking ? b.defenderName : null), "pvpDetails", details));
			}
			return arenaId != "" ? Ok("arenaId", arenaId, "list", list) : Ok("list", list);
		}

		/// <summary>One side's team in a battle's info ({"aT":team,"oT":team}); "" when it names none.</summary>
		static string Team(string info, string side)
		{
			using JsonDocument teams = JsonDocument.Parse(info);
			return teams.RootElement.TryGetProperty(side, out JsonElement team) ? team.GetString() : "";
		}

		/// <summary>The users of the event by score, page by page (page from 1; limit 0: all).</summary>
		object LeaderBoard(Call c)
		{
			string eventId = c["eventId"];
			int limit = Int(c["limit"]), page = Math.Max(1, Int(c["page"], 1));
			IEnumerable<User> ranked = Ranking(eventId);
			if (limit > 0) ranked = ranked.Skip((page - 1) * limit).Take(limit);
			return Ok("list", ranked.Select(o => (object)Map("userDetails", UserDetails(o, null), "pvpDetails", Details(o, eventId))).ToList());
		}
	}
}
