using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's content, filled from the game info by SKGameDataHandler: characters and their tiers, tricks and
/// artifacts, episodes and combats, the store and dice, rewards, quests, achievements, arenas and live events, and
/// the master and lives values. Lookups by id return the stored record (null when unknown); callers duplicate it
/// before changing it.
/// </summary>
public class GameDb : MonoBehaviour
{
	public static GameDb DB;

	private const string PVP_ARENA_TYPE = "o1038";

	public List<CharacterInfo> characters = new List<CharacterInfo>();
	public List<TierInfo> tiers = new List<TierInfo>();
	public List<RaceInfo> races = new List<RaceInfo>();
	public List<SynergyInfo> synergies = new List<SynergyInfo>();
	public List<TrickInfo> tricks = new List<TrickInfo>();
	public List<ArtifactInfo> artifacts = new List<ArtifactInfo>();
	public List<FoodInfo> foods = new List<FoodInfo>();
	public List<EpisodeInfo> episodes = new List<EpisodeInfo>();
	public List<CombatInfo> combats = new List<CombatInfo>();
	public List<StoreInfo> stores = new List<StoreInfo>();
	public List<DiceInfo> dice = new List<DiceInfo>();
	public List<DailyRewardsInfo> dailyRewards = new List<DailyRewardsInfo>();
	public List<SpinWheelInfo> spinWheels = new List<SpinWheelInfo>();
	/// <summary>
	/// The daily quests SessionDb picks from; their activity lists are filled after loading.
	/// </summary>
	public List<DailyQuestInfo> dailyQuests = new List<DailyQuestInfo>();
	public List<DailyQuestActivity> questActivities = new List<DailyQuestActivity>();
	public List<AchievementInfo> achievements = new List<AchievementInfo>();
	/// <summary>
	/// PvP arenas (arenaType "o1038") and other arenas, in unlock order.
	/// </summary>
	public List<ArenaInfo> arenas = new List<ArenaInfo>();
	/// <summary>
	/// Live events and PvP events (arenaType "o1038").
	/// </summary>
	public List<LiveEventsInfo> liveEvents = new List<LiveEventsInfo>();
	public List<UnityAssets> unityAssets = new List<UnityAssets>();
	/// <summary>
	/// Character codes with the names of their prefabs.
	/// </summary>
	public CharacterLookup CharacterLookupData;
	public MasterValuesInfo masterValues;
	public LivesValuesInfo livesValues;

	void Awake()
	{
		DB = this;
	}

	#region Characters
	public CharacterInfo GetCharacterById(string id)
	{
		return characters.Find(c => c.id == id);
	}

	public CharacterInfo[] GetAllCharacters()
	{
		return characters.ToArray();
	}

	/// <summary>
	/// The characters a new player does not own (isUnlocked false in the game info).
	/// </summary>
	public List<CharacterInfo> GetAllLockedCharacters()
	{
		return characters.FindAll(c => !c.isUnlocked);
	}

	/// <summary>
	/// tier as the characters hold it, "oc71-tierId", or the bare tierId (the tutorial's unlock list).
	/// </summary>
	public List<CharacterInfo> GetCharactersByTier(string tier)
	{
		return characters.FindAll(c => c.tier.EndsWith(tier));
	}

	/// <summary>
	/// The player's level of the character (the main menu compares the player's own with the PvP unlock level);
	/// the game info record's for a character the player does not own.
	/// </summary>
	public int GetCharacterLevel(string id)
	{
		return Utility.GetCharacterLevel(id);
	}

	/// <summary>
	/// Adds the character, replacing a record with the same id.
	/// </summary>
	public void AddCharacter(CharacterInfo info)
	{
		characters.RemoveAll(c => c.id == info.id);
		characters.Add(info);
	}

	public TierInfo GetTierById(string id)
	{
		return tiers.Find(t => t.id == id);
	}

	public List<TierInfo> GetAllTiers()
	{
		return tiers;
	}

	public RaceInfo GetRaceById(string id)
	{
		return races.Find(r => r.id == id);
	}

	public SynergyInfo GetSynergyById(string id)
	{
		return synergies.Find(s => s.id == id);
	}
	#endregion

	#region Items
	public TrickInfo GetTrickById(string id)
	{
		return tricks.Find(t => t.id == id);
	}

	public TrickInfo[] GetAllTricks()
	{
		return tricks.ToArray();
	}

	public ArtifactInfo GetArtifactById(string id)
	{
		return artifacts.Find(a => a.id == id);
	}

	public ArtifactInfo[] GetAllArtifacts()
	{
		return artifacts.ToArray();
	}

	public FoodInfo GetFoodById(string id)
	{
		return foods.Find(f => f.id == id);
	}

	public DiceInfo GetDiceById(string id)
	{
		return dice.Find(d => d.id == id);
	}

	/// <summary>
	/// A copy of the record of that category (characters "oc24", tricks "oc50", artifacts "oc52", dice "oc78"), so
	/// the caller may fill it with saved state; null for other categories or an unknown id.
	/// </summary>
	public ATBaseModel GetObject(string category, string id)
	{
		ATBaseModel model = null;
		switch (category)
		{
			case Constants.CHARACTER_CARD_CATEGORY:
				model = GetCharacterById(id);
				break;
			case Constants.Trick_category:
				model = GetTrickById(id);
				break;
			case Constants.Artifact_category:
				model = GetArtifactById(id);
				break;
			case Constants.TREASURE_DICE_category:
				model = GetDiceById(id);
				break;
		}
		return model == null ? null : model.Duplicate();
	}
	#endregion

	#region Store
	public StoreInfo GetStoreById(string id)
	{
		return stores.Find(s => s.id == id);
	}

	/// <summary>
	/// A new list of the store items whose productType ("category-id") has that category, e.g. "oc78" for dice.
	/// </summary>
	public List<StoreInfo> GetAllStoresForProductType(string category)
	{
		return stores.FindAll(s => s.productType.Split('-')[0] == category);
	}
	#endregion

	#region Story
	public EpisodeInfo GetEpisodeById(string id)
	{
		return episodes.Find(e => e.id == id);
	}

	public EpisodeInfo[] GetAllEpisodes()
	{
		return episodes.ToArray();
	}

	/// <summary>
	/// The 0-based index of the episode, or -1 for a code that is no episode.
	/// </summary>
	public int GetEpisodeNo(string episodeId)
	{
		return episodes.FindIndex(e => e.id == episodeId);
	}

	public CombatInfo GetCombatById(string id)
	{
		return combats.Find(c => c.id == id);
	}

	/// <summary>
	/// The 1-based number of the battle in its episode.
	/// </summary>
	public int GetCombatLevel(string episodeId, string battleId)
	{
		return System.Array.FindIndex(GetEpisodeById(episodeId).battles, b => b.id == battleId) + 1;
	}

	/// <summary>
	/// The number of story battles over all episodes.
	/// </summary>
	public int GetTotalBattles()
	{
		int total = 0;
		episodes.ForEach(e => total += e.battles.Length);
		return total;
	}
	#endregion

	#region Arenas and live events
	public ArenaInfo GetArenaById(string id)
	{
		return arenas.Find(a => a.id == id);
	}

	public List<ArenaInfo> GetAllArenaInfo()
	{
		return arenas;
	}

	public LiveEventsInfo GetLiveEventById(string id)
	{
		return liveEvents.Find(e => e.id == id);
	}

	public List<LiveEventsInfo> GetAllLiveEvents()
	{
		return liveEvents;
	}

	public List<LiveEventsInfo> GetPVPEvents()
	{
		return liveEvents.FindAll(e => e.arenaType == PVP_ARENA_TYPE);
	}

	public List<LiveEventsInfo> GetLiveEvents()
	{
		return liveEvents.FindAll(e => e.arenaType != PVP_ARENA_TYPE);
	}
	#endregion

	#region Rewards, quests and achievements
	public DailyRewardsInfo GetDailyRewardsByMonth(Month month)
	{
		return dailyRewards.Find(d => d.month == month);
	}

	/// <summary>
	/// The wheels configured for exactly that player level; empty when there are none.
	/// </summary>
	public List<SpinWheelInfo> GetSpinWheelByLevel(int level)
	{
		return spinWheels.FindAll(s => s.level == level);
	}

	public DailyQuestActivity GetDailyQuestActivityById(string id)
	{
		return questActivities.Find(a => a.id == id);
	}

	/// <summary>
	/// The quest activity object with that id; the regular-quest callers use it when the session has none.
	/// </summary>
	public DailyQuestActivity GetDailyQuestObjectId(string id)
	{
		return GetDailyQuestActivityById(id);
	}

	public List<DailyQuestActivity> GetAllDailyQuestActivities()
	{
		return questActivities;
	}

	public List<AchievementInfo> GetAllAchievements()
	{
		return achievements;
	}
	#endregion

	/// <summary>
	/// The daily quests of the game info; SessionDb picks the day's quest among them.
	/// </summary>
	public List<DailyQuestInfo> GetAllDailyQuests()
	{
		return dailyQuests;
	}
}
