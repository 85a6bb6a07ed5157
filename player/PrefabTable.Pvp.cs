// Arena PvP and live events: the arena list and its tiles, the arena detail with its attack and defence logs, the
// defence log pop-up, the PvP squad screens, the opponent screen, the trophy tally, and the new live-event list with
// its chapters, battles and squad screens.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class PrefabTable
	{
		static partial void RegisterPvp()
		{
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/LiveEventsPanel", () =>
			{
				GameObject root = new GameObject("LiveEventsPanel");
				Go(root, "Content", typeof(ToggleGroup), typeof(LiveEventContent));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/LiveEventArenaItem", () => ArenaTile<ArenaItemLiveEvent>("LiveEventArenaItem"));
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/ArenaItem", () => ArenaTile<ArenaItem>("ArenaItem"));
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/ArenaLiveEventDetail", () => ArenaDetail<ArenaLiveEventDetail>("ArenaLiveEventDetail"));
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/ArenaTrophiesDetail", () => ArenaDetail<ArenaTrophiesDetail>("ArenaTrophiesDetail"));
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/LiveEventNotification", () =>
			{
				GameObject root = new GameObject("LiveEventNotification", typeof(LiveEventBattleLogNotification));
				LiveEventBattleLogNotification log = root.GetComponent<LiveEventBattleLogNotification>();
				log.content = Go(root, "content");
				log.DefenceCell = DefenceRow(log.content);
				log.DefenceCell.GetComponent<DefenceBattleItem>().notificationPanel = root;
				log.LiveEventCell = Go(Go(root, "Tabs"), "LiveEventCell", typeof(Toggle), typeof(LiveEventCell));
				log.LiveEventCell.GetComponent<LiveEventCell>().battleLog = log;
				log.PlayerDeckContent = Go(root, "PlayerDeckContent");
				log.PlayerDeckCell = Cell(log.PlayerDeckContent, "PlayerDeckCell");
				return root;
			});
			Simple("Prefabs/UI/AsyncPVP/PVPSearching", typeof(PVPSearching));
			Resources.RegisterPrefab("Prefabs/UI/AsyncPVP/PVPOpponentSelect", () =>
			{
				GameObject root = new GameObject("PVPOpponentSelect", typeof(AsyncPVPOpponentSelect));
				AsyncPVPOpponentSelect screen = root.GetComponent<AsyncPVPOpponentSelect>();
				screen.opponentCell = Cell(Go(root, "OpponentTeam"), "opponentCell");
				screen.playerCell = Cell(Go(root, "PlayerTeam"), "playerCell");
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/StoryModes/PvPBattleVictory", () => new GameObject("PvPBattleVictory", typeof(Animator), typeof(PvPBattleOver))
				.With(go =>
				{
					go.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().OnEnter(Clip(1.5f, "AddRewardTrophies", null));
					(go.GetComponent<PvPBattleOver>().tapButton = Go(go, "tapButton", typeof(Button)).GetComponent<Button>()).interactable = false;
				}));
			Resources.RegisterPrefab("Prefabs/UI/CharacterSelection/CharacterSelectionArenaLiveEvent", () =>
			{
				GameObject root = Squad<CharacterselectionArenaLiveEvent>("CharacterSelectionArenaLiveEvent");
				CharacterselectionArenaLiveEvent screen = root.GetComponent<CharacterselectionArenaLiveEvent>();
				Go(screen.PowerUpObject = Go(root, "PowerUpObject"), "Text", typeof(Text));
				screen.rewardScrollTrans = (RectTransform)Go(root, "RewardScroll", typeof(ScrollRect)).transform;
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/CharacterSelection/CharacterSelectionArena", () =>
			{
				GameObject root = Squad<CharacterSelectionArena>("CharacterSelectionArena");
				CharacterSelectionArena screen = root.GetComponent<CharacterSelectionArena>();
				Go(screen.PowerUpObject = Go(root, "PowerUpObject"), "Text", typeof(Text));
				screen.rewardScrollTrans = (RectTransform)Go(root, "RewardScroll", typeof(ScrollRect)).transform;
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/NewLiveEvent/LiveEventsPanelNew", () =>
			{
				GameObject root = new GameObject("LiveEventsPanelNew");
				GameObject content = Go(root, "Content", typeof(ToggleGroup), typeof(HorizontalLayoutGroup), typeof(LiveEventContentNew));
				LiveEventContentNew list = content.GetComponent<LiveEventContentNew>();
				list.hLayOutGroup = content.GetComponent<HorizontalLayoutGroup>();
				list.touchPanel = Go(root, "touchPanel").transform;
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/NewLiveEvent/LiveEventBattleInfo", () =>
			{
				GameObject root = new GameObject("LiveEventBattleInfo", typeof(Animator), typeof(LiveEventItemNew));
				LiveEventItemNew card = root.GetComponent<LiveEventItemNew>();
				card.animator = root.GetComponent<Animator>();
				card.eventMain = Go(root, "eventMain", typeof(Toggle)).transform;
				card.isToggle = card.eventMain.GetComponent<Toggle>();
				card.timerText = Go(Go(root, "Timer"), "timerText", typeof(Text)).GetComponent<Text>();
				GameObject rewards = Go(root, "Rewards");
				card.RewardCellCache = Go(rewards, "RewardCellCache", typeof(TSRewardCell));
				card.characterCellCache = Go(rewards, "characterCellCache", typeof(TSRewardCell));
				card.claimObject = Go(root, "claimObject", typeof(Button));
				card.BattleScreen = Go(root, "BattleScreen");
				card.chapterItems = Go(Go(card.BattleScreen, "Chapters"), "chapterItems", typeof(ChapterCell));
				card.chapterItems.GetComponent<ChapterCell>().battleCell = StageCell(Go(card.chapterItems, "Battles"));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/NewLiveEvent/ResetInfo", () => new GameObject("ResetInfo", typeof(ResetLiveEvent)));
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/NewLiveEvent/LiveEventCharacterSelection", () =>
			{
				GameObject root = LiveSquad<CharacterSelectionLiveEventNew>("LiveEventCharacterSelection");
				CharacterSelectionLiveEventNew screen = root.GetComponent<CharacterSelectionLiveEventNew>();
				GameObject rewards = Go(root, "Rewards");
				screen.RewardCellCache = Go(rewards, "RewardCellCache", typeof(TSRewardCell));
				screen.battleRewardCell = Go(rewards, "battleRewardCell", typeof(TSRewardCell));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/LiveEvents/NewLiveEvent/LiveEventCharacterSelection2", () => LiveSquad<LiveCharacterSelectionNewV2>("LiveEventCharacterSelection2"));
		}

		/// <summary>A squad screen of the live-event family, as Squad with the live-event hero cells.</summary>
		static GameObject LiveSquad<T>(string name) where T : LiveCharacterSelectionNewV2
		{
			GameObject root = new GameObject(name, typeof(T));
			T screen = root.GetComponent<T>();
			screen.BattleButton = Go(root, "BattleButton", typeof(Button), typeof(Animator)).GetComponent<Button>();
			// Off until a hero is in the squad, as in Squad<T>.
			screen.BattleButton.interactable = false;
			screen.cheatButton = Go(root, "cheatButton", typeof(Button), typeof(Animator)).GetComponent<Button>();
			screen.AvailableCharacterCellCache = LiveHeroCell(Go(root, "Available"), "AvailableCharacterCellCache");
			screen.SelectedHeroCellCache = LiveHeroCell(Go(root, "Squad"), "SelectedHeroCellCache");
			return root;
		}

		static GameObject LiveHeroCell(GameObject list, string name)
		{
			GameObject cell = Go(list, name, typeof(LiveEventDragable), typeof(Button), typeof(LiveEventCSCharacterCell));
			LiveEventCSCharacterCell c = cell.GetComponent<LiveEventCSCharacterCell>();
			c.levelText = Go(Go(cell, "Level"), "levelText", typeof(Text)).GetComponent<Text>();
			c.rankText = Go(Go(cell, "Rank"), "rankText", typeof(Text)).GetComponent<Text>();
			return cell;
		}

		/// <summary>A stage of a live event's chapter: its locked, open and completed faces, each with the stage's number, the
		/// open and completed ones the buttons that open its squad (wired in the editor to OnClickSelectionScreen).</summary>
		static GameObject StageCell(GameObject list)
		{
			GameObject go = Go(list, "battleCell", typeof(BattleCell));
			BattleCell cell = go.GetComponent<BattleCell>();
			cell.numberLock = Go(cell.locked = Go(go, "locked"), "numberLock", typeof(Text)).GetComponent<Text>();
			cell.numberUnlock = Go(cell.unlocked = Go(go, "unlocked", typeof(Button)), "numberUnlock", typeof(Text)).GetComponent<Text>();
			cell.numberCompleted = Go(cell.completed = Go(go, "completed", typeof(Button)), "numberCompleted", typeof(Text)).GetComponent<Text>();
			return go;
		}

		/// <summary>A child object with the given components.</summary>
		static GameObject Go(GameObject parent, string name, params Type[] components) { return SceneTable.Child(parent, name, components); }

		/// <summary>A team cell template (an OpponentCharacterCell) under the given list.</summary>
		static GameObject Cell(GameObject list, string name) { return Go(list, name, typeof(OpponentCharacterCell)); }

		/// <summary>An arena tile: the toggle that expands it, and a timer text inside its own panel.</summary>
		static GameObject ArenaTile<T>(string name) where T : Component
		{
			GameObject root = new GameObject(name, typeof(Animator), typeof(T));
			T tile = root.GetComponent<T>();
			GameObject main = Go(root, "episodeMain", typeof(Toggle));
			tile.Set("episodeMain", main.transform, "toggleInteractable", main.GetComponent<Toggle>());
			if (tile is ArenaItemLiveEvent live)
			{
				live.timerPanel = Go(root, "timerPanel");
				live.timerText = Go(live.timerPanel, "timerText", typeof(Text)).GetComponent<Text>();
			}
			return root;
		}

		/// <summary>An arena detail: info, attack and defence panels with their tabs (buttons wired in the editor to SetPanel
		/// "info", "Attack", "Defence"), with row, reward and reward hero templates in their lists.</summary>
		static GameObject ArenaDetail<T>(string name) where T : Component
		{
			GameObject root = new GameObject(name, typeof(T));
			T detail = root.GetComponent<T>();
			GameObject info = Go(root, "InfoPanel"), attack = Go(root, "AttackPanel"), defence = Go(root, "DefencePanel"), rewards = Go(info, "Rewards");
			detail.Set("InfoPanel", info, "AttackPanel", attack, "DefencePanel", defence, "AttackCell", AttackRow(Go(attack, "Content")),
				"DefenceCell", DefenceRow(Go(defence, "Content")), "rewardCell", Go(rewards, "rewardCell", typeof(TSRewardCell)),
				"characterCell", Go(rewards, "characterCell", typeof(ArenaCharacterCell)));
			foreach (string tab in new[] { "InfoTabColor", "AttackTabColor", "DefenceTabColor" })
				detail.Set(tab, Go(root, tab, typeof(Image), typeof(Button)).GetComponent<Image>());
			return root;
		}

		/// <summary>An attack log row template: status text with its outline, the opponent's team cell, the expired label.</summary>
		static GameObject AttackRow(GameObject list)
		{
			GameObject row = Go(list, "AttackCell", typeof(AttackBattleItem));
			AttackBattleItem item = row.GetComponent<AttackBattleItem>();
			item.statusText = Go(row, "statusText", typeof(Text), typeof(Outline)).GetComponent<Text>();
			item.Expired = Go(row, "Expired", typeof(Text));
			item.cell = Cell(Go(row, "Team"), "cell");
			return row;
		}

		/// <summary>A defence log row template: as the attack row, plus the reward item with its icon and count, and the lost row's
		/// revenge button (wired in the editor to RevangeButtonClick).</summary>
		static GameObject DefenceRow(GameObject list)
		{
			GameObject row = Go(list, "DefenceCell", typeof(DefenceBattleItem));
			DefenceBattleItem item = row.GetComponent<DefenceBattleItem>();
			item.statusText = Go(row, "statusText", typeof(Text), typeof(Outline)).GetComponent<Text>();
			item.cell = Cell(Go(row, "Team"), "cell");
			GameObject reward = Go(Go(row, "Rewards"), "rewardItemCache");
			Go(reward, "Icon", typeof(Image));
			Go(reward, "Count", typeof(Text));
			item.rewardItemCache = reward.transform;
			Go(item.lostPanel = Go(row, "lostPanel"), "RevengeButton", typeof(Button));
			return row;
		}

		/// <summary>
		/// A squad screen of the CharacterSelectionNewV2 family: the battle button with its animator, the available
		/// hero template in its list, the squad slot template first in its row (both draggable buttons), the reward
		/// template, and the level and rank labels inside their own badges.
		/// </summary>
		static GameObject Squad<T>(string name) where T : CharacterSelectionNewV2
		{
			GameObject root = new GameObject(name, typeof(T));
			T screen = root.GetComponent<T>();
			screen.BattleButton = Go(root, "BattleButton", typeof(Button), typeof(Animator)).GetComponent<Button>();
			// Off until a hero is in the squad (the screen shows its state from it as it opens).
			screen.BattleButton.interactable = false;
			screen.AvailableCharacterCellCache = HeroCell(Go(root, "Available"), "AvailableCharacterCellCache");
			screen.SelectedHeroCellCache = HeroCell(Go(root, "Squad"), "SelectedHeroCellCache");
			screen.RewardCellCache = Go(Go(root, "Rewards"), "RewardCellCache", typeof(TSRewardCell));
			return root;
		}

		static GameObject HeroCell(GameObject list, string name)
		{
			GameObject cell = Go(list, name, typeof(Dragable), typeof(Button), typeof(CSCharacterCell));
			CSCharacterCell c = cell.GetComponent<CSCharacterCell>();
			c.levelText = Go(Go(cell, "Level"), "levelText", typeof(Text)).GetComponent<Text>();
			c.rankText = Go(Go(cell, "Rank"), "rankText", typeof(Text)).GetComponent<Text>();
			c.dragText = Go(Go(cell, "Drag"), "dragText", typeof(Text)).GetComponent<Text>();
			return cell;
		}
	}
}
