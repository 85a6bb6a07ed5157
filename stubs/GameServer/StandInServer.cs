// Stand-in for the game's server and its analytics endpoint: HTTP on 127.0.0.1, state kept in memory and computed from the requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Answers the game's calls. A route is the last two parts of the path without ".json" (the prefix before them,
	/// "/api/v1/v-1-3-3", may change). "/bundles/NAME" is the file of a bundle the asset list names: here, the bundle's name. JSON answers are compact; numbers the parsers read with `as string` are strings.
	/// </summary>
	public partial class StandInServer : IDisposable
	{
		sealed class Call
		{
			public Dictionary<string, string> query;
			public byte[] body;
			public string contentType, gameCode;
			/// <summary>The query value, or "" when absent.</summary>
			public string this[string key] { get { return query.TryGetValue(key, out string v) ? v : ""; } }
		}

		sealed class User
		{
			public string uid, skUDID, facebookId, name, deviceToken;
			public int[] nameIds;
			public byte[] session;
			public int level, sessionCount, sessionSaveCount;
			public float amountPurchased;
			public readonly Dictionary<string, Entry> events = new Dictionary<string, Entry>();
		}

		static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		/// <summary>The PvP name parts; a part's id is its 1-based place in its list (the name wheels send place + 1).</summary>
		static readonly string[][] nameParts =
		{
			new[] { "Brave", "Grim", "Mighty", "Silent", "Swift", "Wise" },
			new[] { "Amber", "Frost", "Iron", "Shadow", "Storm", "Thorn" },
			new[] { "Blade", "Fang", "Heart", "Shield", "Spark", "Wing" },
		};

		readonly object gate = new object();
		readonly string gameInfoPath;
		readonly Dictionary<string, Func<Call, object>> routes;
		readonly List<User> users = new List<User>();
		/// <summary>Users by every name they can be asked for: uid and linked Facebook id.</summary>
		readonly Dictionary<string, User> byName = new Dictionary<string, User>();
		readonly List<string[]> analytics = new List<string[]>();
		readonly List<IDictionary<string, string>> mails = new List<IDictionary<string, string>>();
		readonly List<string> buckets = new List<string>();
		int userCount;
		/// <summary>Seconds the server's clock is ahead of the wall clock (time the players' waits ran faster than real time).</summary>
		double clockShift;
		HttpListener listener;

		/// <param name="gameInfoPath">The game info served by the download; default Resources/LocalGameInfo/GameInfo.json in the output folder.</param>
		public StandInServer(string gameInfoPath = null)
		{
			this.gameInfoPath = gameInfoPath ?? Path.Combine(AppContext.BaseDirectory, "Resources", "LocalGameInfo", "GameInfo.json");
			routes = new Dictionary<string, Func<Call, object>>
			{
				{ "game-info/latest-version", LatestVersion },
				{ "game-info/download", c => GameInfoZip() },
				{ "game-info/downloadGameInfo", c => { buckets.Add(c.gameCode); return GameInfoZip(); } },
				{ "users/login", Login },
				{ "users/delete", Delete },
				{ "users/get-static-session", c => Find(c["username"])?.session },
				{ "users/add-static-session", SaveSession },
				{ "users/saveSession", SaveSession },
				{ "users/getPvpNameList", NameList },
				{ "users/getPvpUserName", UserNameIds },
				{ "users/savePvpUserName", SaveNameIds },
				{ "users/edit-profile", EditProfile },
				{ "users/start-session", StartSession },
				{ "support/send", c => { mails.Add(new Dictionary<string, string>(c.query)); return Ok(); } },
				{ "unityAssets/unityAssetsList", c => AssetList() },
				{ "bulk/add", AddAnalytics },
				{ "users/userPvPDetails", PvPDetails },
				{ "users/updateBeforeBattle", BeforeBattle },
				{ "users/getPvPMatchUser", MatchUser },
				{ "users/updatePvPMatchStatusNew", MatchStatus },
				{ "users/getPvPMatchDetails", MatchDetails },
				{ "users/PvPLeaderBoard", LeaderBoard },
				{ "clock/shift", c => { clockShift += double.Parse(c["seconds"], System.Globalization.CultureInfo.InvariantCulture); return Ok("ts", Now()); } },
			};
		}

		/// <summary>"http://127.0.0.1:PORT" once started.</summary>
		public string Url { get; private set; }

		/// <summary>The analytics batches received, each as its records (the text of each &lt;url&gt;).</summary>
		public IList<string[]> AnalyticsBatches { get { lock (gate) return analytics.ToList(); } }
		/// <summary>The support mails received, as their query fields.</summary>
		public IList<IDictionary<string, string>> SupportMails { get { lock (gate) return mails.ToList(); } }
		/// <summary>The A/B buckets whose game info was downloaded, in order.</summary>
		public IList<string> GameInfoBuckets { get { lock (gate) return buckets.ToList(); } }
		/// <summary>The push device tokens sent with start-session, by uid.</summary>
		public IDictionary<string, string> DeviceTokens { get { lock (gate) return users.Where(u => u.deviceToken != null).ToDictionary(u => u.uid, u => u.deviceToken); } }
		/// <summary>Called with the user's uid and token when a push device token arrives (the server program prints it).</summary>
		public Action<string, string> OnDeviceToken;
		/// <summary>The PvP names the users saved, by uid.</summary>
		public IDictionary<string, string> Names { get { lock (gate) return users.Where(u => u.nameIds != null).ToDictionary(u => u.uid, u => u.name); } }
		/// <summary>The stored session zips by uid.</summary>
		public IDictionary<string, byte[]> Sessions { get { lock (gate) return users.Where(u => u.session != null).ToDictionary(u => u.uid, u => u.session); } }

		/// <summary>Test hook: the store's record that this user paid the amount (US dollars), which the version check
		/// reports as amountPurchased. Only a test's own call records a purchase.</summary>
		public void RecordPurchase(string uid, float usd) { lock (gate) Find(uid).amountPurchased += usd; }
		/// <summary>Moves the server's clock by that many seconds, as time passing between two calls would (GET
		/// /clock/shift?seconds=S does the same for a player in another process).</summary>
		public void Shift(double seconds) { lock (gate) clockShift += seconds; }

		/// <summary>Serves on 127.0.0.1 at the port, or at a free one when port is 0.</summary>
		public void Start(int port = 0)
		{
			if (listener != null) return;
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Url = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "StandInServer" }.Start(listener);
		}

		public void Dispose()
		{
			HttpListener l = listener;
			listener = null;
			if (l != null) l.Close();
		}

		void Serve(object state)
		{
			HttpListener l = (HttpListener)state;
			while (true)
			{
				HttpListenerContext context;
				try { context = l.GetContext(); }
				catch (Exception) { return; }
				try { Answer(context); }
				catch (Exception e)
				{
					try { Send(context.Response, 500, "application/json", Json(Fail(e.Message))); }
					catch (Exception) { }
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
			string last = path[^1].EndsWith(".json") ? path[^1][..^5] : path[^1];
			string route = path.Length >= 2 ? path[^2] + "/" + last : last;
			using MemoryStream body = new MemoryStream();
			request.InputStream.CopyTo(body);
			string raw = request.RawUrl ?? "";
			Call call = new Call { query = Query(raw.Contains('?') ? raw[(raw.IndexOf('?') + 1)..] : ""), body = body.ToArray(), contentType = request.ContentType ?? "", gameCode = path.Length >= 3 ? path[^3] : "" };
			object answer = null;
			if (path.Length == 2 && path[0] == "bundles") answer = Assets().Any(a => Field(a, "unityAsset_HdUrl").EndsWith("/bundles/" + path[1])) ? Encoding.UTF8.GetBytes(path[1]) : null;
			else if (routes.TryGetValue(route, out Func<Call, object> handler)) lock (gate) answer = handler(call);
			if (answer == null) Send(context.Response, 404, "application/json", Json(Fail("not found")));
			else if (answer is byte[] zip) Send(context.Response, 200, "application/zip", zip);
			else Send(context.Response, 200, "application/json", Json(answer));
		}

		static void Send(HttpListenerResponse response, int code, string type, byte[] bytes)
		{
			response.StatusCode = code;
			response.ContentType = type;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes);
			response.Close();
		}

		static Dictionary<string, string> Query(string query)
		{
			Dictionary<string, string> q = new Dictionary<string, string>();
			foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				q[WebUtility.UrlDecode(eq < 0 ? pair : pair[..eq])] = eq < 0 ? "" : WebUtility.UrlDecode(pair[(eq + 1)..]);
			}
			return q;
		}

		static byte[] Json(object value) { return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value, jsonOptions)); }
		static Dictionary<string, object> Map(params object[] pairs)
		{
			Dictionary<string, object> map = new Dictionary<string, object>();
			for (int i = 0; i + 1 < pairs.Length; i += 2) map[(string)pairs[i]] = pairs[i + 1];
			return map;
		}
		static Dictionary<string, object> Ok(params object[] pairs) { return Map(new object[] { "status", "success" }.Concat(pairs).ToArray()); }
		static Dictionary<string, object> Fail(string why, params object[] pairs) { return Map(new object[] { "status", "failure", "errorDescription", why }.Concat(pairs).ToArray()); }
		static int Int(string s, int fallback = 0) { return int.TryParse(s, out int v) ? v : fallback; }
		long Now() { return (long)Math.Floor(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 + clockShift); }

		User Find(string name) { return !string.IsNullOrEmpty(name) && byName.TryGetValue(name, out User u) ? u : null; }
		bool NameTaken(string name, User except) { return users.Any(o => o != except && string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase)); }

		// ---- Account, game info and session

		byte[] GameInfoBytes() { return File.Exists(gameInfoPath) ? File.ReadAllBytes(gameInfoPath) : null; }

		/// <summary>The game info version: a digest of the file, so a changed file is downloaded again.</summary>
		string GameInfoVersion()
		{
			byte[] info = GameInfoBytes();
			return info == null ? "0" : Convert.ToHexString(SHA256.HashData(info), 0, 6).ToLowerInvariant();
		}

		/// <summary>A zip holding GameInfo.json (the game unzips it and keeps each .json under its name without extension).</summary>
		object GameInfoZip()
		{
			byte[] info = GameInfoBytes();
			if (info == null) return null;
			using MemoryStream m = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
			using (Stream s = zip.CreateEntry("GameInfo.json").Open()) s.Write(info);
			return m.ToArray();
		}

		/// <summary>The unity assets the game info names.</summary>
		JsonElement[] Assets()
		{
			byte[] info = GameInfoBytes();
			return info != null && JsonDocument.Parse(info).RootElement.TryGetProperty("unityAssets", out JsonElement list) ? list.EnumerateArray().ToArray() : new JsonElement[0];
		}

		static string Field(JsonElement a, string name) { return a.TryGetProperty(name, out JsonElement v) ? v.GetString() : ""; }

		/// <summary>The asset bundles to download: one for each unity asset of the game info, its version (ts) the asset's
		/// lastReset, all needed before play; the list's version a digest of them, so a changed list is fetched again.</summary>
		object AssetList()
		{
			JsonElement[] assets = Assets();
			string version = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("\n", assets.Select(a => a.GetRawText())))), 0, 6).ToLowerInvariant();
			return Ok("version", version, "list", assets.Select(a => (object)Map("id", Field(a, "unityAsset_Id"), "type", Field(a, "unityAsset_Type"), "ts", Field(a, "unityAsset_lastReset"),
				"file_path", Field(a, "unityAsset_HdUrl"), "download_priority", Field(a, "unityAsset_DownloadPriority"), "force_download", "1", "cache_asset", "0")).ToList());
		}

		object LatestVersion(Call c)
		{
			User u = Find(c["username"]);
			return Ok("isLogin", u != null, "skUDID", u != null ? u.skUDID : c["skUDID"], "ts", Now(), "version", GameInfoVersion(),
				"isUserSessionExists", u?.session != null, "manuallyModified", 0, "amountPurchased", u?.amountPurchased ?? 0, "level", u?.level ?? 0,
				"sessionCount", u?.sessionCount ?? 0, "sessionSaveCount", u?.sessionSaveCount ?? 0, "name", u?.name ?? "");
		}

		/// <summary>Finds or creates the user (a new uid when no username is sent); a facebookId is linked to that user.</summary>
		object Login(Call c)
		{
			string facebook = c["facebookId"];
			User u = Find(c["username"]);
			if (facebook != "" && Find(facebook) != null && Find(facebook) != u) return Fail("facebookId belongs to another user");
			if (u == null)
			{
				userCount++;
				u = new User { uid = c["username"] != "" ? c["username"] : "u" + Guid.NewGuid().ToString("N")[..12], skUDID = "sk" + Guid.NewGuid().ToString("N"), name = "Player " + userCount };
				users.Add(u);
				byName[u.uid] = u;
			}
			if (facebook != "")
			{
				u.facebookId = facebook;
				byName[facebook] = u;
			}
			return Ok("userDet", Map("name", u.name, "uid", u.uid, "skUDID", u.skUDID, "bucketName", "default", "bucketCode", c.gameCode));
		}

		object Delete(Call c)
		{
			User u = Find(c["username"]);
			if (u == null) return Fail("unknown user");
			users.Remove(u);
			foreach (string key in byName.Where(p => p.Value == u).Select(p => p.Key).ToList()) byName.Remove(key);
			return Ok();
		}

		/// <summary>Keeps the posted staticFile zip, and the level and session counters of the query.</summary>
		object SaveSession(Call c)
		{
			User u = Find(c["username"]);
			if (u == null) return Fail("unknown user");
			byte[] zip = FormFile(c, "staticFile");
			if (zip == null || zip.Length == 0) return Fail("staticFile missing");
			u.session = zip;
			u.level = Int(c["level"], u.level);
			u.sessionCount = Int(c["sessionCount"], u.sessionCount);
			u.sessionSaveCount = Int(c["sessionSaveCount"], u.sessionSaveCount);
			return Ok();
		}

		/// <summary>The bytes of a multipart/form-data field.</summary>
		static byte[] FormFile(Call c, string field)
		{
			int at = c.contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (at < 0) return null;
			byte[] boundary = Encoding.ASCII.GetBytes("--" + c.contentType[(at + 9)..].Split(';')[0].Trim().Trim('"'));
			byte[] gap = Encoding.ASCII.GetBytes("\r\n\r\n");
			ReadOnlySpan<byte> b = c.body;
			int start = b.IndexOf(boundary);
			while (start >= 0)
			{
				int head = b[start..].IndexOf(gap);
				if (head < 0) return null;
				head += start;
				int next = b[(head + 4)..].IndexOf(boundary);
				if (next < 0) return null;
				next += head + 4;
				if (Encoding.UTF8.GetString(b[start..head]).Contains("name=\"" + field + "\""))
					return b[(head + 4)..(next >= head + 6 && b[next - 2] == '\r' && b[next - 1] == '\n' ? next - 2 : next)].ToArray();
				start = next;
			}
			return null;
		}

		object StartSession(Call c)
		{
			User u = Find(c["username"]);
			if (u == null) return Fail("unknown user");
			u.deviceToken = c["deviceToken"];
			OnDeviceToken?.Invoke(u.uid, u.deviceToken);
			return Ok();
		}

		/// <summary>Sets a free-form name; with nameUnique=1 a name another user has is refused.</summary>
		object EditProfile(Call c)
		{
			User u = Find(c["username"]);
			string name = c["name"].Trim();
			if (u == null || name == "") return Fail("unknown user or empty name");
			if (c["nameUnique"] == "1" && NameTaken(name, u)) return Fail("name already exists");
			u.name = name;
			u.nameIds = null;
			return Ok("name", name);
		}

		// ---- PvP names

		object NameList(Call c)
		{
			List<object> Parts(int part, string id, string text) { return nameParts[part].Select((p, i) => (object)Map(id, (i + 1).ToString(), text, p)).ToList(); }
			return Ok("names", Map("prefixNames", Parts(0, "pnId", "prefix"), "firstNames", Parts(1, "fnId", "firstname"), "lastNames", Parts(2, "lnId", "lastname")));
		}

		/// <summary>The parts an id triple names, joined with spaces; an id outside a list (the wheels' blank entry) adds nothing.</summary>
		static string Compose(int[] ids)
		{
			return string.Join(" ", ids.Select((id, part) => id >= 1 && id <= nameParts[part].Length ? nameParts[part][id - 1] : "").Where(p => p != ""));
		}

		/// <summary>A random name-id triple whose name no user has (after 50 tries, any).</summary>
		int[] FreeNameIds()
		{
			for (int tries = 0; ; tries++)
			{
				int[] pick = nameParts.Select(p => Random.Shared.Next(p.Length) + 1).ToArray();
				if (tries > 50 || !NameTaken(Compose(pick), null)) return pick;
			}
		}

		/// <summary>The user's saved name ids, or else a free random triple.</summary>
		object UserNameIds(Call c)
		{
			int[] ids = Find(c["username"])?.nameIds ?? FreeNameIds();
			return Ok("pnId", ids[0].ToString(), "fnId", ids[1].ToString(), "lnId", ids[2].ToString());
		}

		/// <summary>Stores the composed name when no other user has it; playerName is null when refused.</summary>
		object SaveNameIds(Call c)
		{
			User u = Find(c["username"]);
			int[] ids = { Int(c["pnId"]), Int(c["fnId"]), Int(c["lnId"]) };
			string name = Compose(ids);
			if (u == null || name == "") return Fail("unknown user or empty name", "playerName", null);
			if (NameTaken(name, u)) return Fail("name already exists", "playerName", null);
			u.name = name;
			u.nameIds = ids;
			return Ok("playerName", name);
		}

		// ---- Analytics

		/// <summary>Keeps a posted batch: the records of "&lt;root&gt;&lt;url&gt;&lt;![CDATA[...]]&gt;&lt;/url&gt;...&lt;/root&gt;".</summary>
		object AddAnalytics(Call c)
		{
			string[] records = Regex.Matches(Encoding.UTF8.GetString(c.body), @"<url>(?:<!\[CDATA\[)?(.*?)(?:\]\]>)?</url>", RegexOptions.Singleline).Select(m => m.Groups[1].Value).ToArray();
			if (records.Length == 0) return Fail("no records");
			analytics.Add(records);
			return Ok("count", records.Length);
		}
	}
}
