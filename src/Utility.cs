using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's shared helpers: data paths and JSON reads, art and fonts, the player's and heroes' progress (level, xp,
/// rank, tier, cards, unlocks), story and live-event battle records, PvP teams and bots, offers and tutorial gates.
/// The player is the character "o615": its level is the player level, reached through the xp table of its game info
/// record (xpValues[n - 1] is the total xp at which level n is reached).
/// </summary>
public static class Utility
{
	/// <summary>
	/// The older name of the tablet layout; the same value as EAspectRatio.IPad.
	/// </summary>
	public static class AspectRatioType
	{
		public const EAspectRatio Tablet = EAspectRatio.IPad;
	}

	const string PlayerId = "o615";
	static readonly string[] TokenCodes = { Constants.MightTokenCode, Constants.MysticTokenCode, Constants.ScienceTokenCode, Constants.FireTokenCode, Constants.DarkTokenCode };
	/// <summary>Width over height of each layout, indexed by EAspectRatio.</summary>
	static readonly float[] ScreenRatios = { 16f / 9f, 4f / 3f, 1.5f, 1.6f, 2.165f, 2.111f, 2f };
	/// <summary>Map pins of a part with 2 to 10 battles (x, y pairs); the first and last pins never move.</summary>
	static readonly int[][] LevelPoints =
	{
		new[] { -499, 157, 466, 132 },
		new[] { -499, 157, -103, 79, 466, 132 },
		new[] { -499, 157, -199, -121, 141, 39, 466, 132 },
		new[] { -499, 157, -250, -199, 95, 246, 159, -295, 466, 132 },
		new[] { -499, 157, -430, -230, -123, 37, 153, 75, 299, -255, 466, 132 },
		new[] { -499, 157, -459, -97, -185, -72, 37, 237, 63, -119, 308, -175, 466, 132 },
		new[] { -499, 157, -237, 221, -447, -165, -150, 8, 154, 97, 28, -240, 326, -159, 466, 132 },
		new[] { -499, 157, -270, 192, -437, -83, -208, -154, -72, 127, 187, 157, 66, -106, 321, -184, 466, 132 },
		new[] { -499, 157, -270, 192, -437, -83, -208, -154, -72, 127, 151, 235, 135, 5, 50, -291, 342, -183, 466, 132 },
	};

	#region Paths and JSON
	public static string getDataPath()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// The folder under the data path, created when missing.
	/// </summary>
	public static string DataPathWithDirectory(string directory)
	{
		string path = getDataPath() + "/" + directory;
		checkDirectory(path);
		return path;
	}

	public static void checkDirectory(string path)
	{
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
	}

	public static int JSONObjectInt(JSONObject obj, int defaultValue)
	{
		return obj != null && obj.IsNumber ? (int)obj.i : defaultValue;
	}

	public static float GetJSONObjectFloat(JSONObject obj, float defaultValue)
	{
		return obj != null && obj.IsNumber ? obj.f : defaultValue;
	}

	public static bool JSONObjectBool(JSONObject obj, bool defaultValue)
	{
		return obj != null && obj.IsBool ? obj.b : defaultValue;
	}
	#endregion

	#region Display
	/// <summary>
	/// The screen layout nearest to the screen's proportions, whatever its orientation.
	/// </summary>
	public static EAspectRatio AspectRatio
	{
		get
		{
			float ratio = (float)Math.Max(Screen.width, Screen.height) / Math.Min(Screen.width, Screen.height);
			EAspectRatio nearest = EAspectRatio.IPhone5;
			for (int i = 1; i < ScreenRatios.Length; i++)
			{
				if (Mathf.Abs(ratio - ScreenRatios[i]) < Mathf.Abs(ratio - ScreenRatios[(int)nearest]))
				{
					nearest = (EAspectRatio)i;
				}
			}
			return nearest;
		}
	}

	public static Sprite GetImageFromPath(string path)
	{
		return Resources.Load<Sprite>(path);
	}

	/// <summary>
	/// An icon under Resources/UI/Icons, e.g. "o1070_1".
	/// </summary>
	public static Sprite GetIconsImage(string name)
	{
		return GetImageFromPath("UI/Icons/" + name);
	}

	/// <summary>
	/// Null for English, so the prefabs keep their own font; otherwise the language's font, Fonts/&lt;Language&gt;.
	/// </summary>
	public static Font GetFont()
	{
		LocalizationManager localization = LocalizationManager.Instance;
		return localization.GetCurrentLanguage() == "en" ? null : Resources.Load<Font>("Fonts/" + localization.GetServerLanguage());
	}

	public static string GetLocalizedDamageType(AttackDamage.DamageType damageType)
	{
		return LocalizationManager.Instance.GetText(damageType.ToString().ToLower());
	}

	/// <summary>
	/// The base name of the gesture's art in Images/UI/Ability (used with "_2" and "_3"); empty for no gesture.
	/// </summary>
	public static string CheckImageNameBasedOnGestureType(int gestureType)
	{
		switch (gestureType)
		{
		case 1: case 9: case 11: case 15:
			return "tap_tap";
		case 2: case 6: case 10:
			return "slash";
		case 4:
			return "circle";
		case 8:
			return "touchDrag";
		default:
			return string.Empty;
		}
	}

	public static string CheckGestureNameBasedOnGestureType(int gestureType)
	{
		string key = CheckImageNameBasedOnGestureType(gestureType);
		return key == string.Empty ? string.Empty : LocalizationManager.Instance.GetText(key);
	}

	/// <summary>
	/// The angle in degrees of the line from one point to the other (0 points right, 90 up).
	/// </summary>
	public static float GetAngle(Vector2 from, Vector2 to)
	{
		return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// "x,y" as a position.
	/// </summary>
	public static Vector2 GetPositionForPoints(string points)
	{
		string[] xy = points.Split(',');
		return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// The map pins of a part with this many battles; none for counts without a layout.
	/// </summary>
	public static List<Vector2> SetLevelPointsList(int count)
	{
		List<Vector2> points = new List<Vector2>();
		if (count >= 2 && count - 2 < LevelPoints.Length)
		{
			int[] xy = LevelPoints[count - 2];
			for (int i = 0; i < xy.Length; i += 2)
			{
				points.Add(new Vector2(xy[i], xy[i + 1]));
			}
		}
		return points;
	}
	#endregion

	#region Network and log
	public static bool IsInternetAvailable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// Facebook features (share, invite) are offered only when online.
	/// </summary>
	public static bool IsFBEnable()
	{
		return IsInternetAvailable();
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
	#endregion

	#region Characters
	/// <summary>
	/// The player's record when owned, else the game info's, else 1. isPvPCall is passed by the PvP screens; the
	/// lookup is the same.
	/// </summary>
	public static int GetCharacterLevel(string id, bool isPvPCall = false)
	{
		CharacterInfo info = SessionDb.DB.GetCharacterById(id) ?? GameDb.DB.GetCharacterById(id);
		return info != null ? info.Level : 1;
	}

	/// <summary>
	/// The total xp of the player's record (0 when not owned).
	/// </summary>
	public static int GetCharacterXp(string id, bool isPvPCall = false)
	{
		CharacterInfo info = SessionDb.DB.GetCharacterById(id);
		return info != null ? info.Xp : 0;
	}

	/// <summary>
	/// The total xp at which the player reaches this level; 0 past the last level.
	/// </summary>
	public static int GetCharacterLevelXp(int level)
	{
		return LevelXp(GameDb.DB.GetCharacterById(PlayerId).xpValues, level);
	}

	static int LevelXp(int[] xpValues, int level)
	{
		return level >= 1 && level <= xpValues.Length ? xpValues[level - 1] : 0;
	}

	public static int GetCharacterRank(string id)
	{
		CharacterInfo info = SessionDb.DB.GetCharacterById(id);
		return info != null ? info.Rank : 1;
	}

	/// <summary>
	/// The level of the player's own character, which caps the level of the heroes.
	/// </summary>
	public static int GetCustomCharacterLevel()
	{
		return GetCharacterLevel(PlayerId, true);
	}

	/// <summary>
	/// The custom hero standing for the player in the squads: the owned one shown as the profile picture, else the
	/// first owned, else the player character itself.
	/// </summary>
	public static string GetActiveCustomCharacter()
	{
		CharacterInfo[] customs = Array.FindAll(SessionDb.DB.GetAllCharacters(), c => c.IsCustomCharacter && c.id != PlayerId);
		CharacterInfo active = Array.Find(customs, c => SessionDb.DB.profilePic == c.id + "_1");
		if (active == null && customs.Length > 0)
		{
			active = customs[0];
		}
		return active != null ? active.id : PlayerId;
	}

	public static bool IsCharacterLocked(string id)
	{
		return SessionDb.DB.GetCharacterById(id) == null;
	}

	/// <summary>
	/// Gives the player a copy of the character (its collected cards included); nothing when already owned.
	/// </summary>
	public static void UnlockCharacter(CharacterInfo info)
	{
		SessionDb.DB.UnlockCharacter(info);
	}

	/// <summary>
	/// The first-run pick of the leader: unlocked only while the player owns no custom hero yet.
	/// </summary>
	public static void UnlockCustomCharacterFirstOneTime(string id)
	{
		if (GetActiveCustomCharacter() == PlayerId)
		{
			UnlockCharacter(GameDb.DB.GetCharacterById(id));
		}
	}

	/// <summary>
	/// Adds cards to the record given (the player's, or a locked game info copy); source is where they came from.
	/// </summary>
	public static void AddCardToCharacter(CharacterInfo info, int count, string source)
	{
		info.collectedCardCount += count;
		AnalyticsManager.FireAnalyticsEvent("Hero_Cards_Collected", new Dictionary<string, object> { { "heroName", info.name }, { "cardCount", count }, { "source", source } });
	}

	/// <summary>
	/// Adds xp to the character. levelUp: raise the level the xp now reaches; refreshHud: show the new xp on the
	/// HUD at once, if there is one (otherwise the caller's reward animation does; at quit the screens go with it).
	/// </summary>
	public static void UpdateCharacterXp(string id, int xp, bool levelUp = true, bool refreshHud = false)
	{
		CharacterInfo info = SessionDb.DB.GetCharacterById(id);
		info.xp += xp;
		if (levelUp)
		{
			int[] xpValues = GameDb.DB.GetCharacterById(id).xpValues;
			int level = info.Level;
			while (LevelXp(xpValues, level + 1) > 0 && info.xp >= LevelXp(xpValues, level + 1))
			{
				level++;
			}
			if (level != info.Level)
			{
				UpdateCharacterLevel(id, level, true);
			}
		}
		if (refreshHud && UIManager.Instance != null && UIManager.Instance.HudControllerInstance != null)
		{
			UIManager.Instance.HudControllerInstance.setDataForCC();
		}
	}

	/// <summary>
	/// fromXp: a level reached through xp (the player's), which raises isCCleveledUp for the level-up pop-up.
	/// </summary>
	public static void UpdateCharacterLevel(string id, int level, bool fromXp)
	{
		SessionDb db = SessionDb.DB;
		db.GetCharacterById(id).Level = level;
		if (fromXp)
		{
			db.isCCleveledUp = true;
		}
		if (db.OnCharacterLevelUp != null)
		{
			db.OnCharacterLevelUp(id, level);
		}
	}

	public static void UpdateCharacterRank(string id, int rank)
	{
		SessionDb db = SessionDb.DB;
		db.GetCharacterById(id).Rank = rank;
		if (db.OnCharacterRankUp != null)
		{
			db.OnCharacterRankUp(id, rank);
		}
	}

	public static void UpdateCharacterTier(string id, string tier)
	{
		SessionDb db = SessionDb.DB;
		db.GetCharacterById(id).tier = tier;
		if (db.OnCharacterTierUp != null)
		{
			db.OnCharacterTierUp(id, tier);
		}
	}

	/// <summary>
	/// Puts a chest (dice) on the hero: its rewards, the time it opens, seconds per gem to open it early, and the
	/// PvP battle and battle type it came from. An empty list clears it.
	/// </summary>
	public static void AddTreasureToCharacter(string id, List<CombatReward> rewards, int endTime, float speedUpFactor, string pvpRewardId, int battleType)
	{
		CharacterInfo info = SessionDb.DB.GetCharacterById(id);
		info.tresureChest = rewards;
		info.diceEndTime = endTime.ToString();
		info.speedUpFactor = speedUpFactor;
		info.pvpRewardId = pvpRewardId;
		info.battleType = battleType;
	}

	/// <summary>
	/// Race (questObjectId of category oc43) to hero type.
	/// </summary>
	public static WizardController.CharacterType GetCharcterTypeById(string raceId)
	{
		switch (raceId)
		{
		case "o464": return WizardController.CharacterType.Might;
		case "o465": return WizardController.CharacterType.Magic;
		case "o466": return WizardController.CharacterType.Dark;
		case "o467": return WizardController.CharacterType.Science;
		case "o821": return WizardController.CharacterType.Fire;
		default: return WizardController.CharacterType.None;
		}
	}

	/// <summary>
	/// The hero type a token trains (the reverse of CharacterInfo.GetTokenID).
	/// </summary>
	public static WizardController.CharacterType GetCharcterTypeFromToken(string tokenCode)
	{
		switch (tokenCode)
		{
		case Constants.MightTokenCode: return WizardController.CharacterType.Might;
		case Constants.MysticTokenCode: return WizardController.CharacterType.Magic;
		case Constants.ScienceTokenCode: return WizardController.CharacterType.Science;
		case Constants.FireTokenCode: return WizardController.CharacterType.Fire;
		case Constants.DarkTokenCode: return WizardController.CharacterType.Dark;
		default: return WizardController.CharacterType.None;
		}
	}

	public static string GetRandomTokenCode()
	{
		return TokenCodes[UnityEngine.Random.Range(0, TokenCodes.Length)];
	}

	public static string GetLocalizationKeyForUnlockedHero(WizardController.CharacterType type)
	{
		return "unlockedHero" + type;
	}

	public static string GetLocalizationKeyForToken(WizardController.CharacterType type)
	{
		return "tokenInfo" + type;
	}
	#endregion

	#region Story and live events
	/// <summary>
	/// The record of a battle: in the player's episode, else in the player's live event of that id.
	/// </summary>
	static CombatStat GetBattleStat(string episodeCode, string battleCode)
	{
		EpisodeInfo episode = SessionDb.DB.GetEpisode(episodeCode);
		if (episode != null)
		{
			return Array.Find(episode.battles, b => b.id == battleCode);
		}
		LiveEventsInfo liveEvent = SessionDb.DB.GetLiveEventById(episodeCode);
		return liveEvent != null ? liveEvent.BattleStat.Find(b => b.id == battleCode) : null;
	}

	/// <summary>
	/// The stars won in the battle; -1 when it has none recorded.
	/// </summary>
	public static int GetStoryModeBattleStar(string episodeCode, string battleCode)
	{
		CombatStat stat = GetBattleStat(episodeCode, battleCode);
		return stat != null ? stat.stars : -1;
	}

	public static int GetStoryModeBattleHardStar(string episodeCode, string battleCode)
	{
		CombatStat stat = GetBattleStat(episodeCode, battleCode);
		return stat != null ? stat.hardStar : 0;
	}

	public static bool IsStoryModeBattleCompleted(string episodeCode, string battleCode)
	{
		return GetStoryModeBattleStar(episodeCode, battleCode) > 0;
	}

	public static bool IsStoryModeBattleHardModeCompleted(string episodeCode, string battleCode)
	{
		return GetStoryModeBattleHardStar(episodeCode, battleCode) > 0;
	}

	/// <summary>
	/// Every battle of the episode is won.
	/// </summary>
	public static bool IsEpisodeCompleted(string episodeCode)
	{
		EpisodeInfo episode = GameDb.DB.GetEpisodeById(episodeCode);
		return episode != null && Array.TrueForAll(episode.battles, b => IsStoryModeBattleCompleted(episodeCode, b.id));
	}

	/// <summary>
	/// Records the battle's stars and hard star in the player's episode (-1 marks a battle just reached).
	/// </summary>
	public static void AddUpdateCompletedStoryModeBattle(string episodeCode, string battleCode, int stars, int hardStars)
	{
		EpisodeInfo episode = SessionDb.DB.GetEpisode(episodeCode);
		CombatStat stat = Array.Find(episode.battles, b => b.id == battleCode);
		if (stat == null)
		{
			stat = new CombatStat { id = battleCode };
			episode.battles = episode.battles.Concat(new[] { stat }).ToArray();
		}
		stat.stars = stars;
		stat.hardStar = hardStars;
	}

	public static bool IsliveEventBattleCompleted(string liveEventId, string battleCode)
	{
		LiveEventsInfo liveEvent = SessionDb.DB.GetLiveEventById(liveEventId);
		CombatStat stat = liveEvent != null ? liveEvent.BattleStat.Find(b => b.id == battleCode) : null;
		return stat != null && stat.stars > 0;
	}

	/// <summary>
	/// Records a played battle of the player's live event (0 stars for a defeat) and counts it as played, and as
	/// won the first time it is won.
	/// </summary>
	public static void AddUpdateCompletedLiveEventBattle(string liveEventId, string battleCode, int stars)
	{
		LiveEventsInfo liveEvent = SessionDb.DB.GetLiveEventById(liveEventId);
		CombatStat stat = liveEvent.BattleStat.Find(b => b.id == battleCode);
		if (stat == null)
		{
			stat = new CombatStat { id = battleCode };
			liveEvent.BattleStat.Add(stat);
		}
		if (stat.stars <= 0 && stars > 0)
		{
			liveEvent.totalWonCount++;
		}
		liveEvent.totalPlayedCount++;
		stat.stars = stars;
	}

	/// <summary>
	/// The player has the live event and has won all its battles.
	/// </summary>
	public static bool IsLiveEventCompleted(string liveEventId)
	{
		LiveEventsInfo liveEvent = SessionDb.DB.GetLiveEventById(liveEventId);
		return liveEvent != null && liveEvent.BattleStat.Count > 0 && liveEvent.BattleStat.TrueForAll(b => b.stars > 0);
	}

	public static bool IsLiveEventRewardCollected(string liveEventId)
	{
		LiveEventsInfo liveEvent = SessionDb.DB.GetLiveEventById(liveEventId);
		return liveEvent != null && liveEvent.isRewardCollected;
	}

	/// <summary>
	/// The arena's run was started (and not yet dropped) in the player's event session.
	/// </summary>
	public static bool IsEventstart(ArenaInfo info)
	{
		PvpLiveEventInfo started = SessionDb.DB.GetEventSessionInfo().eventStratedList.Find(e => e.id == info.id);
		return started != null && started.isLiveEventstart;
	}

	/// <summary>
	/// The battle's dialogues for that moment, in order; empty when it has none.
	/// </summary>
	public static List<DialogueData> IsDialogueAvailable(string episodeCode, string battleCode, DialogueData.DialogueTime time)
	{
		CombatInfo combat = GameDb.DB.GetCombatById(battleCode);
		return combat != null ? combat.dialogueInfo.Where(d => d.dialogueTime == time).ToList() : new List<DialogueData>();
	}

	/// <summary>
	/// The leaderboard tier of a rank: tiers take the top percentages in order (e.g. Gold 10, Silver 20: ranks in
	/// the top 10% get Gold, the next 20% Silver); None below them or without a rank.
	/// </summary>
	public static LeaderBoardRewardsDistribution.LeadboardRewardDistributionTypes GetUserRewardCategory(LiveEventsInfo info, int rank, int totalUsers)
	{
		if (rank > 0 && totalUsers > 0)
		{
			float percentile = rank * 100f / totalUsers;
			int upTo = 0;
			foreach (LeaderBoardRewardsDistribution tier in info.leaderBoardRewardsDistribution)
			{
				upTo += tier.percentage;
				if (percentile <= upTo)
				{
					return tier.type;
				}
			}
		}
		return LeaderBoardRewardsDistribution.LeadboardRewardDistributionTypes.None;
	}
	#endregion

	#region PvP
	/// <summary>
	/// A team as the server keeps it: "id|level" entries joined by commas.
	/// </summary>
	public static string GetTeamProtocol(CharacterInfo[] team)
	{
		return team == null ? string.Empty : string.Join(",", team.Where(c => c != null).Select(c => c.id + "|" + c.Level));
	}

	/// <summary>
	/// Game info copies of a team's characters at their levels; ids the game does not know are left out.
	/// </summary>
	public static CharacterInfo[] GetTeamFromProtocol(string protocol)
	{
		List<CharacterInfo> team = new List<CharacterInfo>();
		foreach (string member in protocol.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] parts = member.Split('|');
			CharacterInfo info = GameDb.DB.GetCharacterById(parts[0]);
			if (info != null)
			{
				info = (CharacterInfo)info.Duplicate();
				if (parts.Length > 1)
				{
					info.level = int.Parse(parts[1]);
				}
				team.Add(info);
			}
		}
		return team.ToArray();
	}

	/// <summary>
	/// A bot team of that many different heroes (no custom heroes, summons or chests), as game info copies.
	/// </summary>
	public static CharacterInfo[] GetRandomCharacters(int count)
	{
		return PickRandom(Array.FindAll(GameDb.DB.GetAllCharacters(), IsBotHero), count);
	}

	public static CharacterInfo[] GetRandomCharactersForArena(int count)
	{
		return GetRandomCharacters(count);
	}

	/// <summary>
	/// As GetRandomCharacters, keeping to the live event's hero type when it has one.
	/// </summary>
	public static CharacterInfo[] GetRandomCharactersForLiveEvent(int count)
	{
		WizardController.CharacterType race = RewardsHandler.Instance.raceType;
		return PickRandom(Array.FindAll(GameDb.DB.GetAllCharacters(), c => IsBotHero(c) && (race == WizardController.CharacterType.None || race == WizardController.CharacterType.Any || c.characterType == race)), count);
	}

	static bool IsBotHero(CharacterInfo info)
	{
		return !info.IsCustomCharacter && !info.IsSummon() && !info.IsTreasureChest();
	}

	static CharacterInfo[] PickRandom(CharacterInfo[] pool, int count)
	{
		List<CharacterInfo> left = new List<CharacterInfo>(pool);
		List<CharacterInfo> picked = new List<CharacterInfo>();
		while (picked.Count < count && left.Count > 0)
		{
			int at = UnityEngine.Random.Range(0, left.Count);
			picked.Add((CharacterInfo)left[at].Duplicate());
			left.RemoveAt(at);
		}
		return picked.ToArray();
	}

	/// <summary>
	/// The squad sizes an opponent may have: one fewer to one more than the player's (at least 1, at most 5).
	/// </summary>
	public static void GetMinAndMaxWizardsCountForBot(int heroesCount, ref int min, ref int max)
	{
		min = Math.Max(1, heroesCount - 1);
		max = Math.Min(5, heroesCount + 1);
	}
	#endregion

	#region Store
	/// <summary>
	/// The gems that open a timer now: one a speedUpFactor seconds, rounded up (the master values' GemsFactor when
	/// no factor is given).
	/// </summary>
	public static int GetGemsForTimeInSecs(int seconds, float speedUpFactor = 0f)
	{
		if (seconds <= 0)
		{
			return 0;
		}
		if (speedUpFactor <= 0f)
		{
			speedUpFactor = GameDb.DB.masterValues.GemsFactor;
		}
		return Mathf.CeilToInt(seconds / speedUpFactor);
	}

	/// <summary>
	/// The offer may still be shown: not bought, or (for an install-based offer) its own timer has not run out while
	/// its start time has come.
	/// </summary>
	public static bool IsValid(StoreInfo info)
	{
		OfferInfo offer = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(o => o.code == info.id);
		if (offer == null)
		{
			return true;
		}
		if (info.offerBasedOnInstall)
		{
			return offer.endTime - ServerTimer.Instance.ServerTimeStamp > 0 || TimeCalculation.GetTotalRemainingSeconds(info.offerStartTime) < 0;
		}
		return !offer.isPurchased;
	}

	/// <summary>
	/// The offer has a parent ("type-id") that is not over yet: the parent was never started, has run out, or has
	/// not begun; the child waits for it.
	/// </summary>
	public static bool IsParentShowing(StoreInfo info)
	{
		if (string.IsNullOrEmpty(info.parent) || info.parent == "0")
		{
			return false;
		}
		string parentId = info.parent.Split('-')[1];
		OfferInfo parentOffer = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(o => o.code == parentId);
		if (parentOffer == null || parentOffer.endTime - ServerTimer.Instance.ServerTimeStamp <= 0)
		{
			return true;
		}
		return TimeCalculation.GetTotalRemainingSeconds(GameDb.DB.GetStoreById(parentId).offerStartTime) < 0;
	}
	#endregion

	#region Tutorials and combat features
	/// <summary>
	/// Closes the tutorial dialogue on screen, if any.
	/// </summary>
	public static void RemoveTutorialDialogue()
	{
		GameObject dialogue = GameObject.FindWithTag("TutorialDialogue");
		if (dialogue != null)
		{
			UnityEngine.Object.Destroy(dialogue);
		}
	}

	/// <summary>
	/// The battle is the one that teaches hard mode (and its dice).
	/// </summary>
	public static bool IsHardModeTutorialEnabled(string episodeCode, string battleCode)
	{
		CombatInfo combat = GameDb.DB.GetCombatById(battleCode);
		return combat != null && combat.isHardModeDiceTutorialEnabled;
	}

	/// <summary>
	/// Active abilities and tricks are hinted once the onboarding is over.
	/// </summary>
	public static bool IsActiveAbilityTutorialEnabled()
	{
		return TutorialController.Instance.sessionInfo.IsTutorialCompleted;
	}

	/// <summary>
	/// The block lesson counts as Block for its first two showings, then as ReplayBlock.
	/// </summary>
	public static TutorialSession.TutorialType GetTutorialBlockType()
	{
		int shown = TutorialController.Instance.sessionInfo.GestureCount(GestureRecognizer.GestureType.Click, AttackTrigger.TriggerType.None, TutorialSession.TutorialType.Block);
		return shown < 2 ? TutorialSession.TutorialType.Block : TutorialSession.TutorialType.ReplayBlock;
	}

	/// <summary>
	/// Tap to block is on when the master values give a block a duration.
	/// </summary>
	public static bool IsTapToBlockEnabled()
	{
		return GameDb.DB.masterValues.tapToBlockDuration > 0f;
	}

	/// <summary>
	/// Mojo (mana) is on when the master values set the misses that earn it.
	/// </summary>
	public static bool IsMojoEnabled()
	{
		return GameDb.DB.masterValues.missCountforMojo > 0;
	}

	/// <summary>
	/// The dice purchase lesson: in episode 1, before battle 4 (loot dice) or 8 (simple loot dice) while that
	/// lesson is not done.
	/// </summary>
	public static bool canShowGolderDiceTutorial()
	{
		SessionDb db = SessionDb.DB;
		int episode = db.GetCurrentEpisodeIndex();
		int nextBattle = db.GetFinishedLevelsInEpisode(episode - 1) + 1;
		return episode == 1 && ((!db.isLootDiceTutorial && nextBattle == 4) || (!db.isSimpleLootDiceTutorial && nextBattle == 8));
	}
	#endregion
}
