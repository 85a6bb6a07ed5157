// The home screens' prefabs: the story map (episode cards, battle nodes), squad selection, the hero gallery, hero
// info and training with their pop-ups, artifacts and tricks, the profile, the rating prompt.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class PrefabTable
	{
		static GameObject Child(GameObject parent, string name, params System.Type[] components) { return SceneTable.Child(parent, name, components); }
		static T Child<T>(GameObject parent, string name) where T : Component { return Child(parent, name, typeof(T)).GetComponent<T>(); }

		/// <summary>
		/// Each registration pairs a resource path with a lambda that builds a whole hierarchy out
		/// of empty GameObjects and fills the screen component's fields with its parts. No lambda
		/// here calls another registration, so the order of the registrations does not change what
		/// any of them builds.
		/// </summary>
		static partial void RegisterHome()
		{
			Resources.RegisterPrefab("Prefabs/UI/StoryModes/EpisodePanel", () =>
			{
				GameObject panel = new GameObject("EpisodePanel");
				// Content sits two levels down (EpisodePanel/Scroll/Content) and carries both the
				// ToggleGroup and EpisodesContent. TouchPanel is a direct child of the panel, so
				// touchPanel lies outside the scrolled area.
				GameObject content = Child(Child(panel, "Scroll", typeof(ScrollRect)), "Content", typeof(ToggleGroup), typeof(EpisodesContent));
				content.GetComponent<EpisodesContent>().touchPanel = Child(panel, "TouchPanel").transform;
				return panel;
			});
			Resources.RegisterPrefab("Prefabs/UI/StoryModes/EpisodeItem", () =>
			{
				GameObject root = new GameObject("EpisodeItem", typeof(Animator), typeof(EpisodeItem));
				// The controller's one clip, for Episode_Expand_Tap, runs 0.5 seconds and raises
				// OnExpandAnimationCompleted at 0.5 with no argument.
				root.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().OnPlay("Episode_Expand_Tap", Clip(0.5f, "OnExpandAnimationCompleted", null));
				EpisodeItem item = root.GetComponent<EpisodeItem>();
				item.episodeMain = Child(root, "EpisodeMain", typeof(Toggle)).transform;
				// The sub-part sits under Mask, so the level panel's full path is
				// EpisodeItem/Mask/EpisodeSub/LevelScroll/LevelPanel and the part panel's is
				// EpisodeItem/Mask/EpisodeSub/PartPanel.
				GameObject sub = Child(Child(root, "Mask"), "EpisodeSub");
				item.levelPanelTrans = Child(Child(sub, "LevelScroll", typeof(ScrollRect)), "LevelPanel").transform;
				item.partPanelTrans = Child(sub, "PartPanel").transform;
				return root;
			});
			Simple("Prefabs/UI/StoryModes/ChapterItem", typeof(ChapterItem));
			Simple("Prefabs/UI/Inventory/InventoryNew");
			Resources.RegisterPrefab("Prefabs/UI/StoryModes/NewLevelItem", () =>
			{
				GameObject root = new GameObject("NewLevelItem", typeof(NewLevelItem));
				NewLevelItem item = root.GetComponent<NewLevelItem>();
				item.battleCost = Child<Text>(Child(root, "Cost"), "battleCost");
				// Normal mode gets three stars and hard mode four, each set under its own Holder.
				// Stars leaves every one of them switched off.
				item.NormalModeStars = Stars(Child(Child(root, "NormalStars"), "Holder"), 3);
				item.HardModeStars = Stars(Child(Child(root, "HardStars"), "Holder"), 4);
				// From a hard-mode star, parent is Holder and parent.parent is HardStars, so this
				// hides the whole hard-mode row. The normal row stays on, with only its stars off.
				item.HardModeStars[0].transform.parent.parent.gameObject.SetActive(false);
				// The assignment inside the call stores AutoWin in AutoWinPanel first; the tick is
				// then the Image at AutoWin/Toggle/Tick.
				item.autoWinTickMark = Child<Image>(Child(item.AutoWinPanel = Child(root, "AutoWin"), "Toggle"), "Tick");
				// The wave tab is built whole, toggle and waveText child, before it is switched
				// off, so waveCache always holds a complete but hidden tab.
				item.waveCache = Child(Child(root, "Waves"), "WaveTab", typeof(Toggle));
				Child(item.waveCache, "waveText", typeof(Text));
				item.waveCache.SetActive(false);
				// The enemy cell's five stars hang straight under the cell, with no holder
				// between, unlike the mode star rows above.
				item.EnemyCellCache = Child(Child(root, "Enemies"), "EnemyCell", typeof(CSEnemyCell));
				item.EnemyCellCache.GetComponent<CSEnemyCell>().starImages = Stars(item.EnemyCellCache, 5);
				item.RewardCellCache = Child(Child(root, "Rewards"), "RewardCell", typeof(TSRewardCell));
				return root;
			});
			Simple("Prefabs/UI/BattleScreen/CombatScene");
			Resources.RegisterPrefab("Prefabs/UI/CharacterSelection/CharacterSelection-New_V2", () =>
			{
				GameObject root = new GameObject("CharacterSelection-New_V2", typeof(CharacterSelectionNewV2));
				CharacterSelectionNewV2 squad = root.GetComponent<CharacterSelectionNewV2>();
				// The squad cell and the roster cell come from the same HeroCell builder. Only the
				// squad one is flagged isCharacterSelectedCell, and only the roster one gets
				// Dragable as an extra component.
				squad.SelectedHeroCellCache = HeroCell(Child(root, "Squad"), "selectedCharacterCell");
				squad.SelectedHeroCellCache.GetComponent<CSCharacterCell>().isCharacterSelectedCell = true;
				squad.AvailableCharacterCellCache = HeroCell(Child(root, "Heroes"), "CharacterCell", typeof(Dragable));
				// The enemy, reward and wave parts are built the same way as in NewLevelItem
				// above: an enemy cell with five direct stars, a reward cell, and a hidden wave
				// tab with its waveText.
				squad.EnemyCellCache = Child(Child(root, "Enemies"), "EnemyCell", typeof(CSEnemyCell));
				squad.EnemyCellCache.GetComponent<CSEnemyCell>().starImages = Stars(squad.EnemyCellCache, 5);
				squad.RewardCellCache = Child(Child(root, "Rewards"), "RewardCell", typeof(TSRewardCell));
				squad.waveCache = Child(Child(root, "Waves"), "WaveTab", typeof(Toggle));
				Child(squad.waveCache, "waveText", typeof(Text));
				squad.waveCache.SetActive(false);
				squad.BattleButton = Child<Button>(root, "BattleButton");
				// Each of the two buttons gets a bare Animator, with no controller assigned here.
				squad.BattleButton.gameObject.AddComponent<Animator>();
				squad.cheatButton = Child<Button>(root, "CheatButton");
				squad.cheatButton.gameObject.AddComponent<Animator>();
				squad.CostText = Child<Text>(Child(root, "Cost"), "CostText");
				// The cheat cost label is a child of the cheat button itself, not of the Cost
				// object that holds CostText.
				squad.cheatCostText = Child<Text>(squad.cheatButton.gameObject, "CheatCostText");
				// Game mode gets five stars and replay mode three.
				squad.gmEasyStarObject = StarRow(root, "GameModeStars", 5);
				squad.rmEasyStarObject = StarRow(root, "ReplayModeStars", 3);
				squad.tricksPanel = Child<CSTricksManager>(root, "Tricks");
				// The trick cell sits at Tricks/Cells/TrickCell and carries both CSTrickCell and a
				// Button. It is stored on the tricks manager, not on the squad screen.
				squad.tricksPanel.trickcell = Child(Child(squad.tricksPanel.gameObject, "Cells"), "TrickCell", typeof(CSTrickCell), typeof(Button));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/CharacterGallery/CharacterGalleryNewPanel", () =>
			{
				GameObject root = new GameObject("CharacterGalleryNewPanel", typeof(CharacterGallery));
				CharacterGallery gallery = root.GetComponent<CharacterGallery>();
				gallery.coverFlow = Child<CoverFlow>(root, "CoverFlow");
				// There are ten glow objects and ten tab animators (Glow0 to Glow9, Tab0 to Tab9)
				// but only seven of each badge kind (NewCount0 to NewCount6, TrainCount0 to
				// TrainCount6). An index of 7 to 9 therefore has a tab and a glow but no badges.
				gallery.glowObjects = Many(10, i => Child(root, "Glow" + i));
				gallery.TabsAnimator = Many(10, i => Child<Animator>(root, "Tab" + i));
				gallery.countObjects = Many(7, i => Badge(root, "NewCount" + i));
				gallery.trainCountObjects = Many(7, i => Badge(root, "TrainCount" + i));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/CharacterGallery/CharacterItem", () =>
			{
				// The card is a button (wired in the editor to OnClick).
				GameObject root = new GameObject("CharacterItem", typeof(CharacterItem), typeof(Button));
				CharacterItem item = root.GetComponent<CharacterItem>();
				// The card's five stars sit under a Stars holder, all hidden at first; LevelBG
				// gets an Image but no text child here.
				item.starImages = Stars(Child(root, "Stars"), 5);
				item.levelBGObject = Child(root, "LevelBG", typeof(Image));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/CharacterGallery/CharacterRankUpCards", () =>
			{
				// The cards won of a hero, up to ten shown: each slot holds its frame, level badge, level and art.
				GameObject root = new GameObject("CharacterRankUpCards", typeof(Animator), typeof(CharacterCardAnimation));
				CharacterCardAnimation cards = root.GetComponent<CharacterCardAnimation>();
				GameObject holder = Child(root, "Cards");
				// The slots are made first so the four arrays line up by index: BGs[3],
				// levelIcons[3], levelTexts[3] and icons[3] all live under Cards/Card3.
				GameObject[] slots = Many(10, i => Child(holder, "Card" + i));
				cards.BGs = Many(10, i => Child<Image>(slots[i], "BG"));
				cards.levelIcons = Many(10, i => Child<Image>(slots[i], "LevelIcon"));
				cards.levelTexts = Many(10, i => Child<Text>(slots[i], "LevelText"));
				cards.icons = Many(10, i => Child<Image>(slots[i], "Icon"));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/CharacterGallery/CharacterUnlockV2", () =>
			{
				// The card of a hero the cards unlock: its tap zooms it (the rewards screens add that to the first button in it),
				// and the zoom shows the share and collect buttons.
				GameObject root = new GameObject("CharacterUnlockV2", typeof(Animator), typeof(CharacterUnlockAnimation));
				CharacterUnlockAnimation card = root.GetComponent<CharacterUnlockAnimation>();
				// The card's Button is not stored. It is built before Collect and Share, which
				// keeps it the first Button under the root.
				Child(root, "Card", typeof(Button));
				(card.Collect = Child(root, "Collect", typeof(Button))).SetActive(false);
				(card.Share = Child(root, "Share", typeof(Button))).SetActive(false);
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/Characters/CharacterInfoNew", () =>
			{
				GameObject root = new GameObject("CharacterInfoNew", typeof(Animator), typeof(CharacterInformationNew));
				CharacterInformationNew info = root.GetComponent<CharacterInformationNew>();
				// The three tabs share Tab's layout; only their transforms are kept, not their
				// Button components.
				info.profileTab = Tab(root, "ProfileTab");
				info.abilityTab = Tab(root, "AbilityTab");
				info.synergyTab = Tab(root, "SynergyTab");
				info.AbilityPanel = Child(root, "AbilityPanel");
				info.SynergyPanel = Child(root, "SynergyPanel");
				info.AbiltyCellCache = Child(Child(info.AbilityPanel, "Abilities"), "AbilityCell", typeof(AbilityCell));
				AbilityCell ability = info.AbiltyCellCache.GetComponent<AbilityCell>();
				// Effect is an Image under the cell's Effects holder, with bare Increase and
				// Decrease children and a Value text.
				ability.staticObj = Child(Child(info.AbiltyCellCache, "Effects"), "Effect", typeof(Image));
				foreach (string part in new[] { "Increase", "Decrease" }) Child(ability.staticObj, part);
				Child(ability.staticObj, "Value", typeof(Text));
				ability.MojoCountText = Child<Text>(Child(info.AbiltyCellCache, "Mojo"), "MojoCountText");
				ability.countText = Child<Text>(Child(info.AbiltyCellCache, "Count"), "countText");
				info.SynergyCellCache = Child(Child(info.SynergyPanel, "Synergies"), "SynergyCell", typeof(SynergyCell));
				// Both panels start hidden, and the ability and synergy cells built inside them
				// above are hidden with them.
				info.AbilityPanel.SetActive(false);
				info.SynergyPanel.SetActive(false);
				info.ArtifactTrans = Child(root, "Slots").transform;
				// A tap on a slot opens its panel.
				for (int i = 0; i < CharacterInfo.CharacterSlotsCount; i++)
				{
					// Slots are named Slot0 upward, one per CharacterInfo.CharacterSlotsCount.
					// Each Button's listener is stored by method name with that slot's
					// CharacterInfoArtifact as its argument, so a tap on Slot2 calls
					// info.OnArtifactsClick with Slot2's own component.
					GameObject slot = Child(info.ArtifactTrans.gameObject, "Slot" + i, typeof(CharacterInfoArtifact), typeof(Button));
					slot.GetComponent<Button>().onClick.AddPersistentListener(info, "OnArtifactsClick", slot.GetComponent<CharacterInfoArtifact>());
				}
				// The three synergy icons, SynergyIcon0 to SynergyIcon2, sit directly under the
				// root rather than in SynergyPanel.
				info.synergyIcons = Many(3, i => Child<Image>(root, "SynergyIcon" + i));
				// Its close (wired in the editor to DestroyScreen).
				Child(root, "CloseButton", typeof(Button));
				info.StatsPanel = Child(root, "StatsPanel", typeof(CharacterTrainingNew));
				CharacterTrainingNew training = info.StatsPanel.GetComponent<CharacterTrainingNew>();
				// The training component on StatsPanel gets a back reference to the info screen,
				// and its LevelUpBlock starts hidden.
				training.characterInfo = info;
				training.LevelUpBlock = Child(info.StatsPanel, "LevelUpBlock", typeof(Text));
				training.LevelUpBlock.SetActive(false);
				return root;
			});
			// A reward's info, over the HUD: its close slides it back and removes it.
			Resources.RegisterPrefab("Prefabs/UI/Characters/RewardInfo", () => new GameObject("RewardInfo", typeof(RewardsInfo), typeof(Animator)).With(go =>
			{
				go.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().OnTrigger("BackSlide", Clip(0.5f, "Remove", null));
				Child(go, "CloseButton", typeof(Button));
			}));
			Resources.RegisterPrefab("Prefabs/UI/Tutorial/LevelUpDialogueAlert", () => new GameObject("LevelUpDialogueAlert", typeof(LevelUpAlertView)));
			// Both level-up pop-ups use the same animation type and the same two events; they
			// differ only in path, and so in object name.
			Popup("Prefabs/UI/Characters/CharacterLevelUp", typeof(CharacterLevelUpAnimation), "ChangeLevel", "ChangeStats");
			Popup("Prefabs/UI/Characters/CharacterLevelUpWithOutRank", typeof(CharacterLevelUpAnimation), "ChangeLevel", "ChangeStats");
			Popup("Prefabs/UI/Characters/CharacterRankUp", typeof(CharacterRankUpAnimation), "ChangeRank");
			Popup("Prefabs/UI/Characters/CharacterTierUp", typeof(CharacterTierUpAnimation), "ChangeRank");
			Resources.RegisterPrefab("Prefabs/UI/Characters/abilityLevelUp", () =>
			{
				GameObject root = new GameObject("abilityLevelUp", typeof(Animator), typeof(AbilityCellAnimation));
				AbilityCellAnimation anim = root.GetComponent<AbilityCellAnimation>();
				// One animator plays the level's rise, which shows the level reached, and the end.
				anim.Levelanimator = anim.endAnimator = root.GetComponent<Animator>();
				// The end trigger raises AnimationOver at 0.5 seconds; levelUp raises
				// SetLevelValue at 1 second.
				anim.endAnimator.runtimeAnimatorController = new RuntimeAnimatorController().OnTrigger("end", Clip(0.5f, "AnimationOver", null))
					.OnTrigger("levelUp", Clip(1f, "SetLevelValue", null));
				anim.countText = Child<Text>(Child(root, "Count"), "countText");
				GameObject damage = Child(root, "Damage");
				anim.DamageText = Child<Text>(damage, "DamageText");
				// The up arrow under Damage starts hidden and is not stored on the animation
				// component.
				Child(damage, "upArrow").SetActive(false);
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/Characters/ArtifactsSelectPanel", () =>
			{
				GameObject root = new GameObject("ArtifactsSelectPanel", typeof(Animator), typeof(ArtifactsSelection));
				// The trigger here is SlideBack, while RewardInfo's is BackSlide; each screen must
				// set the exact name its own controller was given.
				root.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().OnTrigger("SlideBack", Clip(0.5f, "Remove", null));
				ArtifactsSelection panel = root.GetComponent<ArtifactsSelection>();
				GameObject slots = Child(root, "Slots");
				panel.lockedItem = Child(slots, "LockedItem");
				// Only the selected cell is flagged. The available cell sits under Available, and
				// the locked item is a bare object with no components.
				panel.selectedItem = ArtifactCell(slots, "SelectedItem", true);
				panel.availableItem = ArtifactCell(Child(root, "Available"), "AvailableItem", false);
				// Its OK (wired in the editor to OkButtonClick).
				Child(root, "OkButton", typeof(Button));
				return root;
			});
			Resources.RegisterPrefab("Prefabs/UI/Statisctics/PlayerInfoNew", () =>
			{
				GameObject root = new GameObject("PlayerInfoNew");
				// The root holds no component of its own; the ProfileNameController sits on its
				// Profile child, which also gets the Animator below.
				ProfileNameController profile = Child<ProfileNameController>(root, "Profile");
				profile._animator = profile.gameObject.AddComponent<Animator>();
				// The out trigger raises Remove after 0.5 seconds.
				profile._animator.runtimeAnimatorController = new RuntimeAnimatorController().OnTrigger("out", Clip(0.5f, "Remove", null));
				// One avatar on at a time.
				GameObject avatars = Child(profile.gameObject, "Avatars", typeof(ToggleGroup));
				profile._selectAvatarObject = Child(avatars, "Avatar", typeof(Toggle), typeof(SelectAvatar));
				// A ToggleGroup on Avatars does not link the Toggle by itself. The Toggle joins
				// only through its group property, which is set here.
				profile._selectAvatarObject.GetComponent<Toggle>().group = avatars.GetComponent<ToggleGroup>();
				// Its close, hidden while the name is edited, and the edit button (wired in the editor to closeButtonClick and
				// EditButtonAction).
				profile.closeButtonObj = Child(profile.gameObject, "closeButtonObj", typeof(Button));
				profile.editObject = Child(profile.gameObject, "editObject", typeof(Button));
				// The avatar cell gets a back reference to the profile controller.
				profile._selectAvatarObject.GetComponent<SelectAvatar>().playerInfo = profile;
				// Wheel names and fields do not match word for word: PrefixWheel feeds firstName,
				// FirstNameWheel feeds secondName and LastNameWheel feeds lastName. These pairings
				// decide which wheel fills which field.
				profile.firstNameSnap = Wheel(profile.gameObject, "PrefixWheel", out profile.firstName);
				profile.secondNameSnap = Wheel(profile.gameObject, "FirstNameWheel", out profile.secondName);
				profile.thirdNameSnap = Wheel(profile.gameObject, "LastNameWheel", out profile.lastName);
				return root;
			});
			Simple("Prefabs/UI/Statisctics/LoadingBar");
			Resources.RegisterPrefab("Prefabs/UI/Alerts/RatingPanel", () =>
			{
				GameObject root = new GameObject("RatingPanel", typeof(RatingController));
				RatingController rating = root.GetComponent<RatingController>();
				// Each field shows what is typed in its Text, which the screen reads; a change checks the Send button.
				Text Field(string name)
				{
					// Each field is looked up by name under the root, and its change listener is
					// stored by method name with no argument.
					InputField field = Child<InputField>(root, name);
					field.onValueChanged.AddPersistentListener(rating, "OnValueChange");
					// The assignment's value is the Text itself, so the field's textComponent and
					// the returned screen field point at the same child Text.
					return field.textComponent = Child<Text>(field.gameObject, "Text");
				}
				rating._emailText = Field("Email");
				rating._commentText = Field("Comment");
				rating.sendButton = Child<Button>(root, "SendButton");
				// The send button gets a bare Animator, with no controller assigned here.
				rating.sendButton.gameObject.AddComponent<Animator>();
				// Its back, its "not now" and its five stars.
				Child<Button>(root, "BackButton").onClick.AddPersistentListener(rating, "BackButton");
				Child<Button>(root, "StarRatingButton").onClick.AddPersistentListener(rating, "OnclickStarRating");
				Child<Button>(root, "FiveStarButton").onClick.AddPersistentListener(rating, "OnclickFiveStarRating");
				return root;
			});
			Simple("Prefabs/UI/Alerts/SendEmailPanel");
		}

		/// <summary>A name wheel of the profile: its content holds the word cells, the first being the template.</summary>
		static SnapScrollrect Wheel(GameObject parent, string name, out GameObject cell)
		{
			SnapScrollrect wheel = Child<SnapScrollrect>(parent, name);
			// The wheel's content is its own Content child, and NameCell is made under that
			// content before being handed out through cell.
			wheel.content = Child(wheel.gameObject, "Content").transform;
			cell = Child(wheel.content.gameObject, "NameCell", typeof(NameCell));
			return wheel;
		}

		/// <summary>An upgrade pop-up: its clip plays on arrival, sends the events that write the values reached halfway and
		/// calls AnimationOver at its end.</summary>
		static void Popup(string path, System.Type animation, params string[] changes)
		{
			Resources.RegisterPrefab(path, () =>
			{
				// The object is named after the path's last part, so
				// "Prefabs/UI/Characters/CharacterRankUp" gives CharacterRankUp. It carries an
				// AudioSource besides the Animator and the given animation type.
				GameObject root = new GameObject(System.IO.Path.GetFileName(path), typeof(AudioSource), typeof(Animator), animation);
				// Each change becomes a triple of time, event and empty argument. For ChangeLevel
				// and ChangeStats the list is 1, ChangeLevel, null, 1, ChangeStats, null, 2,
				// AnimationOver, null, so both changes fire at one second and AnimationOver at
				// two.
				root.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().OnEnter(Clip(changes.SelectMany(change => new object[] { 1f, change, null })
					.Concat(new object[] { 2f, "AnimationOver", null }).ToArray()));
				return root;
			});
		}

		/// <summary>An artifact cell: its count sits in a holder the cell hides once the item is equipped.</summary>
		static GameObject ArtifactCell(GameObject parent, string name, bool selected)
		{
			// The cell carries a CanvasGroup beside ArtifactsItem; its close button is a bare
			// object that starts hidden.
			GameObject go = Child(parent, name, typeof(CanvasGroup), typeof(ArtifactsItem));
			ArtifactsItem item = go.GetComponent<ArtifactsItem>();
			item.isSelectedCell = selected;
			item.artifactButton = Child(go, "ArtifactButton", typeof(Button));
			item.itemCount = Child<Text>(Child(go, "Count"), "itemCount");
			item.usageCount = Child<Text>(Child(go, "Usage"), "usageCount");
			item.closeButton = Child(go, "CloseButton");
			item.closeButton.SetActive(false);
			return go;
		}

		/// <summary>A tab of hero info: a button's image with its "Text" label.</summary>
		static Transform Tab(GameObject parent, string name)
		{
			GameObject tab = Child(parent, name, typeof(Image), typeof(Button));
			Child(tab, "Text", typeof(Text));
			return tab.transform;
		}

		/// <summary>A count badge with the "Text" child the screen writes the count in.</summary>
		static GameObject Badge(GameObject parent, string name)
		{
			GameObject badge = Child(parent, name);
			Child(badge, "Text", typeof(Text));
			return badge;
		}

		/// <summary>
		/// Items are made in index order from 0, so make may read array entries built on earlier
		/// calls. A count of 0 gives an empty array without calling make.
		/// </summary>
		static T[] Many<T>(int count, System.Func<int, T> make)
		{
			T[] items = new T[count];
			for (int i = 0; i < count; i++) items[i] = make(i);
			return items;
		}

		/// <summary>A hero card of squad selection: the level, rank, drag hint and stars sit in holders the screen
		/// shows and hides.</summary>
		static GameObject HeroCell(GameObject parent, string name, params System.Type[] more)
		{
			// CSCharacterCell and Button are always present; extra types such as Dragable are
			// added after them.
			GameObject go = Child(parent, name, typeof(CSCharacterCell), typeof(Button));
			foreach (System.Type t in more) go.AddComponent(t);
			CSCharacterCell cell = go.GetComponent<CSCharacterCell>();
			// The level, rank and drag texts each sit under their own holder (Level, Rank, Drag).
			cell.levelText = Child<Text>(Child(go, "Level"), "levelText");
			cell.rankText = Child<Text>(Child(go, "Rank"), "rankText");
			cell.dragText = Child<Text>(Child(go, "Drag"), "dragText");
			cell.starImages = Stars(Child(go, "Stars"), 5);
			return go;
		}

		/// <summary>A row of hidden star objects, one lit by its index.</summary>
		static GameObject StarRow(GameObject parent, string name, int count)
		{
			GameObject row = Child(parent, name);
			row.SetActive(false);
			// Both the row and each of its stars start hidden. The array Stars returns is dropped,
			// so single stars are reached only through the row's children.
			Stars(row, count);
			return row;
		}

		/// <summary>Star images under a holder, each hidden until lit.</summary>
		static Image[] Stars(GameObject holder, int count)
		{
			Image[] stars = new Image[count];
			for (int i = 0; i < count; i++)
			{
				// Names start at 1 while indexes start at 0: a count of 3 gives Star1, Star2 and
				// Star3 at indexes 0, 1 and 2.
				stars[i] = Child<Image>(holder, "Star" + (i + 1));
				stars[i].gameObject.SetActive(false);
			}
			return stars;
		}
	}
}
