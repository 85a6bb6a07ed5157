using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Team = WizardController.Team;

/// <summary>
/// Story battles started as the squad screen starts them, played with the player's gestures and ability cards.
/// </summary>
public class BattleTests
{
	static ArenaManager Arena { get { return Object.FindObjectOfType<ArenaManager>(); } }

	/// <summary>The battle of an episode, with the squad picked (heroes the player does not own yet are unlocked first),
	/// started as the squad screen starts it, and run until the battle has begun. The player is past the battle lessons
	/// (the tutorial's), so every ability card can be played from the first turn.</summary>
	static GameRun Battle(string episode, string battle, params string[] heroes)
	{
		return Battle(GameRun.ToMainMenu(), episode, battle, heroes);
	}

	static GameRun Battle(GameRun run, string episode, string battle, params string[] heroes)
	{
		SessionDb.DB.GamePlayTutorialFinish = SessionDb.DB.isHealTutorialDone = true;
		foreach (string hero in heroes)
			if (SessionDb.DB.GetCharacterById(hero) == null) Utility.UnlockCharacter(GameDb.DB.GetCharacterById(hero));
		SessionDb.DB.SelectedHeroesCodes = heroes;
		RewardsHandler.Instance.battleCode = battle;
		RewardsHandler.Instance.episodeCode = episode;
		// What the battle's node hands a first normal start: the rewards neither hard nor of a replay.
		RewardsHandler.Instance.BattleReward = GameDb.DB.GetCombatById(battle).rewards.Where(r => r.hardModeReward == 0 && r.replayReward == 0).ToList();
		GameManager.Instance.CombatType = CombatGamePlayType.NormalCombat;
		GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
		GameManager.Instance.LoadScene(Scenes.Combat);
		return Joined(run, heroes.Length);
	}

	/// <summary>A returning player's story battle as the player starts it: Story on the home screen, the first
	/// episode's card, the battle's node, the heroes tapped on the squad screen, Battle; run until the battle has begun.</summary>
	static GameRun FromTheMap(GameRun run, int node, params string[] heroes)
	{
		run.Cmd("call " + GameRun.PathOf(Squad(run, node, heroes).BattleButton) + " CharacterSelectionNewV2.BattleButtonClick False");
		return Joined(run, heroes.Length);
	}

	/// <summary>The squad screen of the first episode's battle node, opened from the home screen, the heroes tapped.</summary>
	static CharacterSelectionNewV2 Squad(GameRun run, int node, params string[] heroes)
	{
		run.Cmd("call MainScreenScroll.OnClickStory");
		run.Until(() => Object.FindObjectsOfType<EpisodeItem>().Length == 2);
		run.Wait(2f);
		EpisodeItem episode = Object.FindObjectsOfType<EpisodeItem>()[0];
		run.Cmd("tap " + GameRun.PathOf(episode.episodeMain));
		run.Wait(0.5f);
		run.Cmd("call " + GameRun.PathOf(episode.levelPanelTrans.GetComponentsInChildren<NewLevelItem>()[node].ClickButton) + " NewLevelItem.OnClick");
		CharacterSelectionNewV2 squad = null;
		run.Until(() => (squad = Object.FindObjectOfType<CharacterSelectionNewV2>()) != null);
		run.Wait(0.5f);
		foreach (string hero in heroes)
			run.Cmd("tap " + GameRun.PathOf(squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>().First(c => c.CharacterCode == hero)));
		return squad;
	}

	/// <summary>The battle won on auto play (pressed in a hero's turn) and its victory screen tapped.</summary>
	static void Win(GameRun run)
	{
		run.Until(() => Fighters(Team.Left).Any(InTurn), 30f);
		Auto(run);
		BattleOver victory = null;
		run.Until(() => (victory = Object.FindObjectOfType<BattleOver>()) != null, 150f);
		// Its button waits for the stars shown (from its first frame on).
		run.Wait(0.1f);
		run.Until(() => victory.GetComponent<UnityEngine.UI.Button>().interactable);
		Assert.Equal(BattleOver.BattleOverType.BattleVictory, victory.type);
		run.Cmd("call " + GameRun.PathOf(victory) + " BattleOver.OnClickBattleVictory");
	}

	/// <summary>What the player holds of the battles' rewards: coins, gems and the player's XP.</summary>
	static int[] Held()
	{
		return new[] { SessionDb.DB.currency.Get(CurrencyType.Coins), SessionDb.DB.currency.Get(CurrencyType.Gems), SessionDb.DB.GetCharacterById("o615").xp };
	}

	/// <summary>The battle being loaded, once its squad stands and it has begun (the story's words before it skipped).</summary>
	static GameRun Joined(GameRun run, int heroes)
	{
		Through(run, () => Arena != null && Arena.heroWizards.Count == heroes);
		turns.Clear();
		foreach (WizardController hero in Arena.heroWizards) hero.OnAttackReady += () => turns[hero] = Time.time;
		Through(run, () => Arena.isBattleStarted);
		return run;
	}

	/// <summary>Runs until the condition holds, skipping the dialogues the battle shows meanwhile.</summary>
	static void Through(GameRun run, System.Func<bool> condition)
	{
		DialogueView talk = null;
		while (true)
		{
			run.Until(() => condition() || (talk = Object.FindObjectOfType<DialogueView>()) != null, 30f);
			if (condition()) return;
			run.Cmd("tap " + GameRun.PathOf(talk.transform.Find("SkipButton")));
		}
	}

	/// <summary>When each hero's turn began (the game raises OnAttackReady once the hero stands selected with its cards
	/// dealt), for the turns the test has not played yet.</summary>
	static readonly System.Collections.Generic.Dictionary<WizardController, float> turns = new System.Collections.Generic.Dictionary<WizardController, float>();

	static bool InTurn(WizardController hero)
	{
		return turns.TryGetValue(hero, out float began) && began >= hero.selectionTrigger.selectionTimeStamp && hero.selectionTrigger.selected
			&& hero.AttackReady && !hero.attacking && Arena.gestureRecognizer.IsGestureSystemEnabled;
	}

	static WizardController[] Fighters(Team team) { return WizardController.FindAll(team).Where(w => !w.IsDead).ToArray(); }

	/// <summary>A player back after the tutorial (HomeTests.Returning) who is also past the heal lesson, as a long play
	/// reaches it: the battles show the auto and speed buttons.</summary>
	static GameRun PastTheLessons(System.Action<SessionDb> setup = null)
	{
		return HomeTests.Returning(s => { s.isHealTutorialDone = true; setup?.Invoke(s); });
	}

	/// <summary>The player's tap on the auto button, which a battle shows once the heal lesson is done.</summary>
	static void Auto(GameRun run) { Assert.StartsWith("tapped", run.Cmd("tap GameUI/autoGame")); }

	/// <summary>Two taps of the player's on the fighter.</summary>
	static void DoubleTap(GameRun run, WizardController target)
	{
		run.Cmd("tap " + GameRun.PathOf(target));
		run.Cmd("tap " + GameRun.PathOf(target));
	}

	/// <summary>The hero's ability card, once dealt, dragged by the player onto the fighter.</summary>
	static void Cast(GameRun run, WizardController hero, string code, WizardController target)
	{
		TrickItemUI card = null;
		run.Until(() => (card = Arena.ArenaGameUI.abilities.FirstOrDefault(c => c.draggableWizard == hero && c.trickData != null && c.trickData.id == code && c.gameObject.activeInHierarchy)) != null);
		run.Cmd("drag " + GameRun.PathOf(card) + " " + GameRun.PathOf(target));
	}

	/// <summary>Waits for the hero's turn (or the end of the battle); the turn is then the test's to play.</summary>
	static bool TurnOf(GameRun run, WizardController hero)
	{
		run.Until(() => Arena.isGameOver || InTurn(hero), 60f);
		turns.Remove(hero);
		return !Arena.isGameOver;
	}

	/// <summary>The player's fight until done: a tap on the block prompt when the tutorial asks for it (the first enemy
	/// hit of the battle) or whenever one shows while block says so, and on each hero's turn the play given (by default
	/// a double tap on the weakest enemy in base).</summary>
	static void Fight(GameRun run, System.Func<bool> done = null, System.Action<WizardController> play = null, System.Func<bool> block = null)
	{
		done = done ?? (() => false);
		block = block ?? (() => false);
		System.Func<GameObject> prompt = () => Fighters(Team.Left).SelectMany(w => w.tapToBlockGos).FirstOrDefault();
		while (!Arena.isGameOver && !done())
		{
			WizardController hero = null;
			run.Until(() => Arena.isGameOver || done() || Arena.isTapToBlockTutorial || (block() && prompt() != null)
				|| (hero = Fighters(Team.Left).FirstOrDefault(InTurn)) != null, 60f);
			if (Arena.isTapToBlockTutorial || (block() && prompt() != null))
				{ string said = run.Cmd("tap " + GameRun.PathOf(prompt().transform)); Assert.StartsWith("tapped", said); }
			else if (hero != null && !Arena.isGameOver && !done())
			{
				turns.Remove(hero);
				WizardController enemy = Fighters(Team.Right).Where(w => w.InBase).OrderBy(w => w.health).FirstOrDefault();
				if (play != null) play(hero);
				else if (enemy != null) DoubleTap(run, enemy);
				run.Until(() => Arena.isGameOver || !hero.AttackReady);
			}
		}
	}

	/// <summary>Each hit the fighter takes, as the game reports it: the damage and the share blocked (percent).</summary>
	static System.Collections.Generic.List<(float damage, float blocked)> Hits(WizardController fighter)
	{
		System.Collections.Generic.List<(float, float)> hits = new System.Collections.Generic.List<(float, float)>();
		fighter.OnTakeDamage += (damage, blocked, combo, type, extra) => { if (type == AttackDamage.DamageType.Damage) hits.Add((damage, blocked)); };
		return hits;
	}

	/// <summary>Plays the hero's ability card: dragged from the ability bar and dropped where the point is seen.</summary>
	static void Play(WizardController hero, string code, Vector3 at)
	{
		Play(Arena.ArenaGameUI.abilities.First(c => c.draggableWizard == hero && c.trickData != null && c.trickData.id == code), at);
	}

	static void Play(TrickItemUI card, Vector3 at)
	{
		PointerEventData drag = new PointerEventData(EventSystem.current) { position = Camera.main.WorldToScreenPoint(at) };
		card.OnBeginDrag(drag);
		card.OnDrag(drag);
		card.OnEndDrag(drag);
	}

	[Theory]
	[InlineData("o3001", "o1251", "o2001", false)]
	[InlineData("o3002", "o545", "o2001", false)]
	[InlineData("o3003", "o545", "o2001", true)]
	[InlineData("o3008", "o1277", "o2003", true)]
	[InlineData("o3009", "o2107", "o2001", false)]
	[InlineData("o3014", "o2112", "o2001", true)]
	[InlineData("o3015", "o2113", "o2003", true)]
	[InlineData("o3016", "o2114", "o2003", true)]
	[InlineData("o3017", "o2115", "o2003", true)]
	public void Each_attack_kind_hits_its_targets_with_the_damage_of_its_ability(string code, string heroId, string battle, bool card)
	{
		using (GameRun run = Battle("o962", battle, heroId))
		{
			WizardController hero = Fighters(Team.Left)[0];
			WizardController[] enemies = Fighters(Team.Right);
			float[] before = enemies.Select(e => e.health).ToArray();
			Assert.True(TurnOf(run, hero));
			Vector3 at = enemies.Aggregate(Vector3.zero, (sum, e) => sum + e.transform.position) / enemies.Length + Vector3.up;
			if (card) Play(hero, code, at);
			else DoubleTap(run, enemies[0]);
			run.Until(() => hero.attacking);
			run.Until(() => !hero.attacking);
			AttackInfo ability = hero.abilitesInfo.First(a => a.id == code);
			float each = ability.Damages[0].damage * hero.characterDamage / (ability.attackType == AttackType.AOE ? enemies.Length : 1);
			for (int i = 0; i < enemies.Length; i++)
				Assert.Equal(before[i] - each, enemies[i].health, 3);
		}
	}

	/// <summary>A shot's target ends its hit reaction a moment after the shot, while another enemy takes the next turn.</summary>
	[Fact]
	public void A_shots_target_ends_its_hit_reaction_after_the_shot()
	{
		using (GameRun run = Battle("o962", "o2003", "o545"))
		{
			WizardController hero = Fighters(Team.Left)[0], enemy = Fighters(Team.Right)[1];
			Animator body = enemy.GetComponent<Animator>();
			Assert.True(TurnOf(run, hero));
			// The stand-in's animator keeps a trigger that no transition used (set at the enemy's earlier turns): cleared,
			// as Unity's animator would have used it, so that only this shot's end shows.
			body.ResetTrigger("ReactEnd");
			DoubleTap(run, enemy);
			run.Until(() => hero.attacking);
			run.Until(() => !hero.attacking);
			run.Wait(0.5f);
			Assert.False(enemy.AttackReady);
			Assert.True(body.GetBool("ReactEnd"));
		}
	}

	/// <summary>Every fighter of the shipped game info, five to a squad, fights a battle on auto play pressed during a
	/// hero's turn (as a player presses it): each acts, and the battle runs to its end.</summary>
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	public void Each_fighter_on_auto_play_acts_and_the_battle_runs_to_its_end(int squad)
	{
		GameRun run = GameRun.ToMainMenu();
		string[] heroes = GameDb.DB.GetAllCharacters().Select(c => c.id).Where((c, i) => i % 5 == squad).ToArray();
		using (run = Battle(run, "o962", "o2003", heroes))
		{
			System.Collections.Generic.HashSet<string> acted = new System.Collections.Generic.HashSet<string>();
			foreach (WizardController hero in Fighters(Team.Left)) { WizardController h = hero; h.OnAttackBegin += () => acted.Add(h.id); }
			run.Until(() => Fighters(Team.Left).Any(InTurn), 30f);
			Auto(run);
			run.Until(() => Arena.isGameOver, 150f);
			Assert.Equal(heroes.OrderBy(h => h), acted.OrderBy(h => h));
			Assert.Empty(FrameLoop.Errors);
		}
	}

	[Fact]
	public void A_fighter_held_shows_its_abilities_until_the_next_touch()
	{
		using (GameRun run = Battle("o962", "o2001", "o1276"))
		{
			run.Until(() => Fighters(Team.Left).Any(InTurn), 30f);
			GameObject shown = Object.FindObjectOfType<CharacterInfoPanel>().AbilityInfoPopUp;
			Assert.StartsWith("held", run.Cmd("hold " + GameRun.PathOf(Fighters(Team.Right)[0]) + " 1"));
			Assert.True(shown.activeSelf);
			Assert.Equal(new[] { "Tap Tap", "Stun" }, shown.GetComponentsInChildren<AbilityItem>().Select(a => a.abilityName.text));
			run.Cmd("tap " + GameRun.PathOf(Fighters(Team.Right)[0]));
			Assert.False(shown.activeSelf);
		}
	}

	[Fact]
	public void Auto_play_pressed_in_a_heros_turn_plays_that_turn()
	{
		using (GameRun run = Battle("o962", "o2001", "o1276", "o545"))
		{
			WizardController hero = null;
			run.Until(() => (hero = Fighters(Team.Left).FirstOrDefault(InTurn)) != null, 30f);
			int attacks = 0;
			hero.OnAttackBegin += () => attacks++;
			Auto(run);
			run.Until(() => attacks == 1, 2f);
			run.Until(() => attacks == 2 || Arena.isGameOver, 30f);
		}
	}

	[Fact]
	public void A_win_that_levels_the_player_up_shows_the_level_reached_and_its_tap_goes_home_with_the_battle_saved()
	{
		GameRun run = GameRun.ToMainMenu();
		// A player a few XP short of level 2, as a long play reaches it.
		SessionDb.DB.GetCharacterById("o615").xp = Utility.GetCharacterLevelXp(2) - 1;
		using (run = Battle(run, "o962", "o2001", "o1276", "o545"))
		{
			Win(run);
			CCLevelUp levelUp = null;
			for (float t = 0; t < 60 && (levelUp = Object.FindObjectOfType<CCLevelUp>()) == null; t += 1)
			{
				if (Object.FindObjectOfType<BattleRewardDice>() is BattleRewardDice chest) run.Cmd("call " + GameRun.PathOf(chest) + " BattleRewardDice.TapAction");
				run.Wait(1f);
			}
			Assert.NotNull(levelUp);
			Assert.True(SessionDb.DB.isCCleveledUp);
			Assert.Equal("2", levelUp.levelText.text);
			run.Cmd("call " + GameRun.PathOf(levelUp) + " CCLevelUp.TapAction");
			run.UntilMainMenu();
			Assert.False(SessionDb.DB.isCCleveledUp);
			Assert.True(Utility.IsStoryModeBattleCompleted("o962", "o2001"));
			run.Wait(3f);
			Assert.Null(Object.FindObjectOfType<CCLevelUp>());
			Assert.Empty(FrameLoop.Errors);
		}
	}

	[Fact]
	public void The_victory_screen_shows_and_takes_no_tap_in_the_frame_it_opens_as_its_start_waits_for_the_stars()
	{
		using (GameRun run = Battle("o962", "o2001", "o1276"))
		{
			run.Until(() => Fighters(Team.Left).Any(InTurn), 30f);
			Auto(run);
			BattleOver victory = null;
			run.Until(() => (victory = Object.FindObjectOfType<BattleOver>()) != null, 150f);
			// show lists it as a touch meets it: after its Start.
			Assert.Contains(GameRun.PathOf(victory) + " [button, not interactable", run.Cmd("show"));
			Assert.StartsWith("ignored", run.Cmd("call " + GameRun.PathOf(victory) + " BattleOver.OnClickBattleVictory"));
		}
	}

	[Fact]
	public void A_rain_gives_each_enemy_under_it_the_whole_damage_of_its_ability_over_its_time()
	{
		using (GameRun run = Battle("o962", "o2003", "o2109"))
		{
			WizardController hero = Fighters(Team.Left)[0];
			WizardController[] enemies = Fighters(Team.Right);
			float[] before = enemies.Select(e => e.health).ToArray();
			Assert.True(TurnOf(run, hero));
			Play(hero, "o3011", enemies.Aggregate(Vector3.zero, (sum, e) => sum + e.transform.position) / enemies.Length + Vector3.up);
			run.Until(() => enemies[0].health < before[0]);
			float began = Time.time, half = 0;
			run.Until(() => { if (half == 0 && Time.time - began >= 1f) half = enemies[0].health; return !hero.attacking; });
			AttackInfo hail = hero.abilitesInfo.First(a => a.id == "o3011");
			float damage = hail.Damages[0].damage * hero.characterDamage, frame = damage / hail.AttackDuration * Time.deltaTime;
			Assert.InRange(before[0] - half, damage / 2 - 2 * frame, damage / 2 + 2 * frame);
			for (int i = 0; i < enemies.Length; i++)
				Assert.InRange(before[i] - enemies[i].health, damage - frame, damage + 2 * frame);
		}
	}

	[Fact]
	public void A_buff_shortens_its_casters_turns_by_its_share()
	{
		using (GameRun run = Battle("o962", "o2001", "o2110"))
		{
			WizardController hero = Fighters(Team.Left)[0];
			Assert.True(TurnOf(run, hero));
			float timeout = hero.TurnTimer.Timeout;
			Cast(run, hero, "o3012", hero);
			BuffAttack rally = hero.GetComponents<BuffAttack>().First(b => b.AttackCode == "o3012");
			run.Until(() => rally.IsActive);
			run.Until(() => hero.TurnTimer.Timeout != timeout);
			Assert.Equal(timeout * (1f - rally.AttackDuration / 100f), hero.TurnTimer.Timeout, 3);
		}
	}

	[Fact]
	public void A_summon_joins_its_casters_side_hits_the_enemy_with_the_summons_ability_and_leaves()
	{
		using (GameRun run = Battle("o962", "o2001", "o2111"))
		{
			WizardController hero = Fighters(Team.Left)[0], enemy = Fighters(Team.Right)[0];
			Assert.True(TurnOf(run, hero));
			float before = enemy.health;
			Cast(run, hero, "o3013", enemy);
			WizardController wolf = null;
			run.Until(() => (wolf = Fighters(Team.Left).FirstOrDefault(w => w.summonParent == hero)) != null);
			run.Until(() => enemy.health < before);
			Assert.Equal(before - hero.abilitesInfo.First(a => a.id == "o3013").Damages[0].damage * hero.characterDamage, enemy.health, 3);
			run.Until(() => !wolf.gameObject.activeSelf);
			Assert.DoesNotContain(wolf, Fighters(Team.Left));
		}
	}

	[Fact]
	public void A_replacement_takes_its_casters_place_and_fights_with_the_stats_of_its_character()
	{
		using (GameRun run = Battle("o962", "o2001", "o2116"))
		{
			WizardController hero = Fighters(Team.Left)[0], enemy = Fighters(Team.Right)[0];
			Assert.True(TurnOf(run, hero));
			Cast(run, hero, "o3018", hero);
			WizardController shade = null;
			run.Until(() => (shade = Fighters(Team.Left).FirstOrDefault(w => w != hero && w.gameObject.activeInHierarchy)) != null && shade.InBase);
			Assert.False(hero.enabled || hero.GetComponent<MeshRenderer>().enabled);
			Assert.Equal(hero.CurrentBasePosition, (Vector2)shade.transform.position);
			CharacterInfo character = GameDb.DB.GetCharacterById("o1251");
			Assert.Equal(character.id, shade.id);
			Assert.All(shade.GetComponents<IAttack>(), a => Assert.Equal(character.baseAttackInfo.First(i => i.id == a.AttackCode).Damages[0].damage, a.Damages[0].damage));
			// It stands for its caster's share of health (one hit sends it off), and strikes as the Shade does.
			Assert.Equal(hero.HealthPercentage, shade.HealthPercentage);
			run.Until(() => shade.AttackReady && shade.selectionTrigger.selected && Arena.gestureRecognizer.IsGestureSystemEnabled);
			float before = enemy.health;
			DoubleTap(run, enemy);
			run.Until(() => enemy.health < before);
			Assert.Equal(before - character.baseAttackInfo.First(i => i.id == "o3001").Damages[0].damage * character.Damage, enemy.health, 3);
			shade.OnAttackReady += () => turns[shade] = Time.time;
			Fight(run);
			Assert.Empty(FrameLoop.Errors);
		}
	}

	[Fact]
	public void On_auto_play_a_replacement_takes_its_turns_until_it_falls_and_each_shift_brings_a_fighting_one()
	{
		using (GameRun run = Battle("o962", "o2001", "o2116"))
		{
			WizardController hero = Fighters(Team.Left)[0];
			System.Collections.Generic.List<WizardController> shades = new System.Collections.Generic.List<WizardController>();
			run.Until(() => InTurn(hero), 30f);
			Auto(run);
			run.Until(() =>
			{
				shades.AddRange(Fighters(Team.Left).Where(w => w != hero && !shades.Contains(w)));
				return Arena.isGameOver;
			}, 120f);
			Assert.True(shades.Count > 1, "the Shift was cast again");
			Assert.Empty(FrameLoop.Errors);
		}
	}

	[Fact]
	public void A_tap_on_the_block_prompt_cuts_the_hit_it_warns_of()
	{
		using (GameRun run = Battle("o962", "o2001", "o615"))
		{
			WizardController hero = Fighters(Team.Left)[0], enemy = Fighters(Team.Right)[0];
			var hits = Hits(hero);
			Fight(run, () => hits.Any(h => h.blocked > 0), block: () => true);
			var (damage, blocked) = hits.Last();
			Assert.InRange(blocked, GameDb.DB.masterValues.minBlockValue, GameDb.DB.masterValues.maxBlockValue);
			Assert.Equal(enemy.characterDamage * (1f - blocked / 100f), damage, 3);
		}
	}

	[Fact]
	public void A_trick_from_the_bag_played_on_an_enemy_is_spent_and_takes_its_share_of_the_enemys_health_once_charged()
	{
		GameRun run = GameRun.ToMainMenu();
		SessionDb.DB.AddTrick("o3101", 1, 1);
		using (run = Battle(run, "o962", "o2001", "o615"))
		{
			WizardController hero = Fighters(Team.Left)[0], enemy = Fighters(Team.Right)[0];
			TrickInfo fireball = GameDb.DB.GetTrickById("o3101");
			Assert.True(TurnOf(run, hero));
			float before = enemy.health, played = Time.time;
			run.Cmd("drag " + GameRun.PathOf(Arena.ArenaGameUI.trickManager.trickUIItems.Single(c => c.trickData.id == "o3101")) + " " + GameRun.PathOf(enemy));
			Assert.Equal(0, SessionDb.DB.GetAllTricks().Single(t => t.id == "o3101").count);
			run.Until(() => enemy.health < before);
			Assert.True(Time.time - played >= fireball.cooldownTime);
			Assert.Equal(before - enemy.initialHealth * fireball.Damages[0].damage / 100f, enemy.health, 3);
		}
	}

	[Fact]
	public void A_trick_a_hero_carries_is_dealt_once_in_a_story_battle()
	{
		// The Mage carries a Fireball with two uses, the bag empty: what a trick dropped on a hero in a battle leaves, as a
		// long play reaches it.
		GameRun run = PastTheLessons(s => s.AddTrickToCharacter("o545", "o3101", 1, 2, 0));
		using (run = FromTheMap(run, 0, "o2101", "o545"))
		{
			Assert.Empty(SessionDb.DB.GetAllTricks());
			Assert.Single(Arena.ArenaGameUI.trickManager.tricks, t => t.trickModel.id == "o3101");
		}
	}

	[Fact]
	public void Pause_stops_the_battle_and_its_speed_button_until_resumed()
	{
		using (GameRun run = Battle("o962", "o2001", "o1251"))
		{
			MeleeAttack strike = Fighters(Team.Left)[0].GetComponent<MeleeAttack>();
			float speed = strike.velocity;
			// The speed button shows once the start's countdown ends.
			run.Until(() => Arena.animSpeedUpButton.gameObject.activeSelf);
			run.Cmd("call ArenaManager.PauseGame");
			PauseScreen pause = Object.FindObjectOfType<PauseScreen>();
			float now = Time.time;
			run.Wait(1f);
			Assert.Equal(now, Time.time);
			Assert.StartsWith("called", run.Cmd("call BattleArena/animSpeedUpButton ArenaManager.IncreaseTimeScaleValue"));
			Assert.Equal(speed, strike.velocity);
			run.Cmd("call " + GameRun.PathOf(pause) + " PauseScreen.ResumeAction");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(pause.gameObject.activeSelf);
			run.Wait(0.1f);
			Assert.True(Time.time > now);
		}
	}

	[Fact]
	public void Quitting_from_pause_leaves_the_battle_for_the_map_with_the_battle_not_won()
	{
		using (GameRun run = Battle("o962", "o2001", "o1251"))
		{
			SessionDb.DB.GetTutorialSession().IsTutorialCompleted = true;
			run.Cmd("call ArenaManager.PauseGame");
			run.Wait(0.1f);
			run.Cmd("call " + GameRun.PathOf(Object.FindObjectOfType<PauseScreen>()) + " PauseScreen.QuitAction");
			Assert.Equal(1f, Time.timeScale);
			run.Until(() => run.InMainMenu);
			Assert.False(Utility.IsStoryModeBattleCompleted("o962", "o2001"));
		}
	}

	[Fact]
	public void The_speed_button_steps_the_hops_through_2x_and_3x_and_back_to_1x()
	{
		using (GameRun run = Battle("o962", "o2001", "o1251"))
		{
			MeleeAttack strike = Fighters(Team.Left)[0].GetComponent<MeleeAttack>();
			float speed = strike.velocity;
			float[] steps = new float[3];
			run.Until(() => Arena.animSpeedUpButton.gameObject.activeSelf);
			for (int i = 0; i < steps.Length; i++)
			{
				Assert.StartsWith("called", run.Cmd("call BattleArena/animSpeedUpButton ArenaManager.IncreaseTimeScaleValue"));
				steps[i] = strike.velocity;
			}
			Assert.Equal(new[] { speed * 2.5f, speed * 6f, speed }, steps);
		}
	}

	[Fact]
	public void The_arena_command_opens_the_test_arena_as_the_editor_does_and_its_win_leads_home()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			SessionDb.DB.GamePlayTutorialFinish = SessionDb.DB.isHealTutorialDone = true;
			run.Cmd("arena");
			run.Until(() => Arena != null && Arena.isBattleStarted);
			Assert.Equal(new[] { "o545", "o545", "o545" }, Arena.heroWizards.Select(w => w.id));
			Assert.Equal(new[] { "o1251,o1251,o1251", "o130,o565" }, Arena.enemyWizards.Select(wave => string.Join(",", wave.Value.Select(w => w.id).OrderBy(id => id))));
			Assert.All(WizardController.FindAll(Team.Both), w => Assert.All(w.GetComponents<IAttack>(), a => Assert.Equal(8f, a.CooldownTime)));
			run.Until(() => Arena.ArenaGameUI.autoGame.activeInHierarchy, 30f);
			Auto(run);
			BattleOver over = null;
			run.Until(() => (over = Object.FindObjectOfType<BattleOver>()) != null, 300f);
			run.Wait(0.1f);
			run.Until(() => over.GetComponent<UnityEngine.UI.Button>().interactable);
			Assert.Equal(BattleOver.BattleOverType.BattleVictory, over.type);
			run.Cmd("call BattleOver.OnClickBattleVictory");
			run.UntilMainMenu();
			Assert.Empty(FrameLoop.Errors);
		}
	}

	[Fact]
	public void A_shield_absorbs_its_share_of_each_hit()
	{
		using (GameRun run = Battle("o962", "o2001", "o130"))
		{
			WizardController hero = Fighters(Team.Left)[0], enemy = Fighters(Team.Right)[0];
			Assert.True(TurnOf(run, hero));
			Cast(run, hero, "o3005", hero);
			Shield shield = hero.GetComponents<Shield>().First(s => s.AttackCode == "o3005");
			run.Until(() => shield.IsActive);
			var hits = Hits(hero);
			Fight(run, () => hits.Count > 0);
			Assert.Equal(enemy.characterDamage * (1f - shield.Damages[0].damage / 100f) * (1f - hits[0].blocked / 100f), hits[0].damage, 3);
		}
	}

	[Fact]
	public void A_taunt_draws_the_enemies_hits_away_from_the_weakest_hero()
	{
		using (GameRun run = Battle("o962", "o2003", "o2106", "o545", "o1276"))
		{
			WizardController knight = Fighters(Team.Left).First(w => w.id == "o1276");
			WizardController[] others = Fighters(Team.Left).Where(w => w != knight).ToArray();
			// The enemies' aim is the weakest hero: the fight goes on until that is another than the knight, on his turn.
			Fight(run, () => others.Min(w => w.HealthPercentage) < knight.HealthPercentage && InTurn(knight));
			Cast(run, knight, "o3006", knight);
			var knightHits = Hits(knight);
			var otherHits = others.Select(Hits).ToArray();
			Fight(run, () => knightHits.Count + otherHits.Sum(h => h.Count) > 0);
			Assert.Single(knightHits);
			Assert.All(otherHits, Assert.Empty);
		}
	}

	[Fact]
	public void A_stun_holds_the_turn_timer_of_its_target()
	{
		using (GameRun run = Battle("o962", "o2001", "o565"))
		{
			WizardController hero = Fighters(Team.Left)[0], enemy = Fighters(Team.Right)[0];
			Assert.True(TurnOf(run, hero));
			Cast(run, hero, "o3007", enemy);
			run.Until(() => enemy.IsStunning);
			run.Until(() => !hero.attacking);
			float held = enemy.TurnTimer.CurrentTime, heroTime = hero.TurnTimer.CurrentTime;
			run.Wait(0.5f);
			Assert.True(hero.TurnTimer.CurrentTime > heroTime);
			Assert.Equal(held, enemy.TurnTimer.CurrentTime);
			Fight(run, () => !enemy.IsStunning);
			Assert.False(Arena.isGameOver);
		}
	}

	/// <summary>A multi-target ability reaches two enemies from the player as from the AI: its card dropped on one
	/// enemy takes the nearest other too, and a slash across the enemies each one it crosses.</summary>
	[Theory]
	[InlineData("o3003", "o545", true)]
	[InlineData("o3014", "o2112", true)]
	[InlineData("o3010", "o2108", false)]
	public void A_multi_target_ability_dropped_on_an_enemy_or_slashed_across_two_hits_both(string code, string heroId, bool card)
	{
		using (GameRun run = Battle("o962", "o2003", heroId))
		{
			WizardController hero = Fighters(Team.Left)[0];
			WizardController[] enemies = Fighters(Team.Right);
			float[] before = enemies.Select(e => e.health).ToArray();
			Assert.True(TurnOf(run, hero));
			if (card) Cast(run, hero, code, enemies[0]);
			else run.Cmd("drag " + GameRun.PathOf(enemies[0]) + " " + GameRun.PathOf(enemies[1]));
			run.Until(() => Enumerable.Range(0, enemies.Length).All(i => enemies[i].health < before[i]));
			Assert.Empty(FrameLoop.Errors);
		}
	}

	/// <summary>Auto play casts Comet's Meteor where the enemies stand: each enemy under it takes its share.</summary>
	[Fact]
	public void An_aoe_projectile_cast_on_auto_play_hits_each_enemy_where_it_lands()
	{
		using (GameRun run = Battle("o962", "o2003", "o2113"))
		{
			WizardController hero = Fighters(Team.Left)[0];
			WizardController[] enemies = Fighters(Team.Right);
			float[] before = enemies.Select(e => e.health).ToArray();
			Assert.True(TurnOf(run, hero));
			Auto(run);
			run.Until(() => hero.attacking);
			run.Until(() => !hero.attacking);
			AttackInfo meteor = hero.abilitesInfo.First(a => a.id == "o3015");
			float each = meteor.Damages[0].damage * hero.characterDamage / enemies.Length;
			for (int i = 0; i < enemies.Length; i++)
				Assert.Equal(before[i] - each, enemies[i].health, 3);
		}
	}

	[Fact]
	public void A_mend_dropped_on_a_friend_gives_back_its_share_of_the_friends_health()
	{
		using (GameRun run = Battle("o962", "o2002", "o2106", "o1276"))
		{
			WizardController sage = Fighters(Team.Left).First(w => w.id == "o2106"), knight = Fighters(Team.Left).First(w => w.id == "o1276");
			// The knight draws the enemies' hits (Provoke) until hurt.
			bool taunted = false;
			Fight(run, () => knight.health < knight.initialHealth * 0.75f && InTurn(sage), hero =>
			{
				if (hero == knight && !taunted) Cast(run, knight, "o3006", knight);
				else DoubleTap(run, Fighters(Team.Right).OrderBy(w => w.health).First());
				taunted |= hero == knight;
			});
			float before = knight.health, own = sage.health;
			Cast(run, sage, "o3004", knight);
			run.Until(() => knight.health > before);
			Assert.Equal(before + knight.initialHealth * 0.25f, knight.health, 3);
			Assert.Equal(own, sage.health);
		}
	}

	[Fact]
	public void A_heal_keeps_the_health_a_synergy_added()
	{
		using (GameRun run = Battle("o962", "o2001", "o2106", "o615"))
		{
			WizardController sage = Fighters(Team.Left).First(w => w.id == "o2106"), friend = Fighters(Team.Left).First(w => w.id == "o615");
			// Both carry Vigour, whose first level adds 5 % to their health.
			float health = GameDb.DB.GetCharacterById("o615").Health * 1.05f;
			Assert.Equal(health, friend.health, 3);
			bool healed = false;
			friend.OnTakeDamage += (damage, blocked, combo, type, extra) => healed |= type == AttackDamage.DamageType.Heal;
			Assert.True(TurnOf(run, sage));
			Cast(run, sage, "o3004", friend);
			run.Until(() => healed);
			Assert.Equal(health, friend.health, 3);
		}
	}

	[Fact]
	public void A_story_battle_from_the_squad_screen_is_won_wave_by_wave_and_its_stars_progress_and_rewards_are_saved()
	{
		GameRun run = PastTheLessons(s =>
		{
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 3, 0);
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o565"));
			s.GamePlayTutorialFinish = true;
		});
		CharacterSelectionNewV2 squad = HomeTests.OpenSquad(run, HomeTests.Expand(run, HomeTests.OpenStory(run)[0])[1]);
		foreach (string hero in new[] { "o2101", "o545", "o565" }) HomeTests.Tap(run, squad, hero);
		int coins = SessionDb.DB.currency.Get(CurrencyType.Coins);
		squad.BattleButtonClick(false);
		using (run = Joined(run, 3))
		{
			Team winner = Team.None;
			Arena.OnGameOver += team => winner = team;
			Fight(run, () => Arena.currentWaveID == 1);
			run.Until(() => Arena.ArenaGameUI.autoGame.activeInHierarchy, 30f);
			Auto(run);
			run.Until(() => winner != Team.None, 60f);
			Assert.Equal(Team.Left, winner);
			Assert.Equal(1, Arena.currentWaveID);
			Assert.True(Arena.heroWizards.Sum(w => w.health) < Arena.heroWizards.Sum(w => w.initialHealth), "the enemies hit back");
			BattleOver victory = null;
			run.Until(() => (victory = Object.FindObjectOfType<BattleOver>()) != null && Utility.IsStoryModeBattleCompleted("o962", "o2002"));
			run.Until(() => victory.GetComponent<UnityEngine.UI.Button>().interactable);
			Assert.Equal(BattleOver.BattleOverType.BattleVictory, victory.type);
			int stars = Utility.GetStoryModeBattleStar("o962", "o2002");
			Assert.True(stars > 0);
			victory.OnClickBattleVictory();
			BattleRewardDice chest = null;
			run.Until(() => (chest = Object.FindObjectOfType<BattleRewardDice>()) != null);
			chest.TapAction();
			run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu);

			run.Restart();
			run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu && UIManager.Instance != null
				&& UIManager.Instance.DoorManagerInstance != null && UIManager.Instance.DoorManagerInstance.IsDoorOpened, 30f);
			Assert.True(Utility.IsStoryModeBattleCompleted("o962", "o2002"));
			Assert.Equal(stars, Utility.GetStoryModeBattleStar("o962", "o2002"));
			Assert.Equal(coins + 60, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.Single(new[] { "o2101", "o545", "o565" }.Where(h => SessionDb.DB.GetCharacterById(h).tresureChest.Count == 1));
		}
	}

	[Fact]
	public void A_story_battle_lost_shows_the_defeat_counts_the_try_and_leaves_the_battle_to_win()
	{
		using (GameRun run = Battle("o962", "o2003", "o615"))
		{
			Fight(run);
			BattleOver defeat = null;
			run.Until(() => (defeat = Object.FindObjectOfType<BattleOver>()) != null && SessionDb.DB.GetCombatTries("o962", "o2003") > 0);
			Assert.Equal(Team.Right, Arena.winningTeam);
			Assert.Equal(BattleOver.BattleOverType.BattleDefeat, defeat.type);
			Assert.Equal(1, SessionDb.DB.GetCombatTries("o962", "o2003"));
			Assert.False(Utility.IsStoryModeBattleCompleted("o962", "o2003"));
			run.Until(() => defeat.GetComponent<UnityEngine.UI.Button>().interactable);
			defeat.OnClickBattleDefeat();
			run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu);
		}
	}

	[Fact]
	public void A_hard_start_from_its_node_pays_only_the_hard_first_clear_rewards()
	{
		// A player who won the first battle with three stars, as a play reaches it: its node starts it hard.
		GameRun run = PastTheLessons(s => Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 3, 0));
		int[] before = Held();
		using (run = FromTheMap(run, 0, "o2101", "o545"))
		{
			Assert.Equal(CombatDifficulty.Hard, GameManager.Instance.combatDifficulty);
			Win(run);
			run.UntilMainMenu();
			Assert.Equal(new[] { before[0], before[1] + 5, before[2] }, Held());
			Assert.Empty(FrameLoop.Errors);
		}
	}

	[Fact]
	public void A_replayed_win_spins_the_wheel_of_the_replay_rewards_which_pays_what_it_stops_on_and_the_replay_xp_then_the_map_with_no_ad()
	{
		// A player who won the first two battles, the first one's chest and all, as a play reaches it: its node starts a
		// replay, from the ads' start level on (a replay offers no ad).
		GameRun run = PastTheLessons(s =>
		{
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 2, 0);
			s.SetChestGivenInBattle("o962", "o2001", true);
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2002", 2, 0);
		});
		using (run = FromTheMap(run, 0, "o2101", "o545"))
		{
			Win(run);
			SpinWheel wheel = null;
			run.Until(() => (wheel = Object.FindObjectOfType<SpinWheel>()) != null && wheel.spinButton.gameObject.activeInHierarchy && wheel.spinButton.interactable);
			int[] before = Held();
			run.Cmd("call " + GameRun.PathOf(wheel.spinButton) + " SpinWheel.SpinButtonAction");
			run.Until(() => !wheel.isSpinning && wheel.closeButton.gameObject.activeInHierarchy, 15f);
			int[] won = Held();
			Assert.Contains(new[] { won[0] - before[0], won[1] - before[1], won[2] - before[2] }, new[] { new[] { 25, 0, 0 }, new[] { 0, 0, 10 } });
			run.Cmd("call " + GameRun.PathOf(wheel.closeButton) + " SpinWheel.CloseAction");
			run.UntilMainMenu();
			Assert.Equal(new[] { won[0], won[1], won[2] + 10 }, Held());
			Assert.Empty(FrameLoop.Errors);
		}
	}

	[Fact]
	public void A_first_win_of_a_battle_without_a_chest_from_the_ads_level_on_offers_an_ad_which_refused_leads_to_the_map()
	{
		// A player who won the first two battles, as a play reaches it: the third is at the ads' start level.
		GameRun run = PastTheLessons(s => { Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 2, 0); Utility.AddUpdateCompletedStoryModeBattle("o962", "o2002", 2, 0); });
		int[] before = Held();
		using (run = FromTheMap(run, 2, "o2101", "o545"))
		{
			Win(run);
			AdAfterBattles offer = null;
			run.Until(() => (offer = Object.FindObjectOfType<AdAfterBattles>()) != null, 30f);
			Assert.Equal(new[] { before[0] + 80, before[1], before[2] + 30 }, Held());
			run.Cmd("call " + GameRun.PathOf(offer.transform.Find("AdButton")) + " AdAfterBattles.FreeWheelAdButton");
			AdRewardsAlert alert = null;
			run.Until(() => (alert = Object.FindObjectOfType<AdRewardsAlert>()) != null);
			Assert.Equal(LocalizationManager.Instance.GetText("no_ads"), alert.Description.text);
			run.Cmd("call " + GameRun.PathOf(alert) + " AdRewardsAlert.OnOkayButtonClick");
			run.UntilMainMenu();
			Assert.Equal(new[] { before[0] + 80, before[1], before[2] + 30 }, Held());
			Assert.Empty(FrameLoop.Errors);
		}
	}

	[Fact]
	public void Battle_pressed_again_with_the_lives_spent_offers_them_for_an_ad_which_watched_gives_them()
	{
		// A player with one life whose heroes each carry a die, past the ads' start level and the full dice lesson, as a
		// play reaches it.
		GameRun run = PastTheLessons(s =>
		{
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 2, 0);
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2002", 2, 0);
			foreach (string hero in new[] { "o2101", "o545" }) Utility.AddTreasureToCharacter(hero, GameDb.DB.GetCombatById("o2001").rewards.Where(r => r.instantReward == 0).ToList(), 0, 1, "", 0);
			s.currency.Set(CurrencyType.Lives, 1);
			s.GetTutorialSession().isDiceFullTutorialCompleted = true;
		});
		using (run)
		{
			CharacterSelectionNewV2 squad = Squad(run, 2, "o2101", "o545");
			run.Cmd("call " + GameRun.PathOf(squad.BattleButton) + " CharacterSelectionNewV2.BattleButtonClick False");
			Assert.True(squad.ShowWarningPopUp.activeSelf);
			run.Cmd("call " + GameRun.PathOf(squad.ShowWarningPopUp.transform) + " CharacterSelectionNewV2.RemoveWarning");
			run.Cmd("call " + GameRun.PathOf(squad.BattleButton) + " CharacterSelectionNewV2.BattleButtonClick False");
			EnergyAlertPanel offer = Object.FindObjectOfType<EnergyAlertPanel>();
			Assert.Equal("1", offer.energyCountText.text);
			Assert.Equal(0, SessionDb.DB.currency.Get(CurrencyType.Lives));
			UnityEngine.Advertisements.Advertisement.TestFinishNext();
			run.Cmd("call " + GameRun.PathOf(offer.transform.Find("WatchAdButton")) + " EnergyAlertPanel.OnWatchAdClick");
			AdRewardsAlert alert = null;
			run.Until(() => (alert = Object.FindObjectOfType<AdRewardsAlert>()) != null);
			Assert.Equal(1, SessionDb.DB.currency.Get(CurrencyType.Lives));
			run.Cmd("call " + GameRun.PathOf(alert) + " AdRewardsAlert.OnOkayButtonClick");
			run.Wait(2f);
			Assert.Null(Object.FindObjectOfType<EnergyAlertPanel>());
			Assert.Empty(FrameLoop.Errors);
		}
	}

	[Fact]
	public void The_pause_screens_sliders_set_the_volumes_which_its_continue_keeps()
	{
		using (GameRun run = Battle("o962", "o2001", "o1251"))
		{
			run.Cmd("call ArenaManager.PauseGame");
			PauseScreen pause = Object.FindObjectOfType<PauseScreen>();
			run.Cmd("set " + GameRun.PathOf(pause.musicSlider) + " 0.25");
			run.Cmd("set " + GameRun.PathOf(pause.soundSlider) + " 0.5");
			Assert.Equal((0.25f, 0.5f), (ATSoundManager.Instance.MusicVol, ATSoundManager.Instance.SoundVol));
			run.Press(pause.continueButton.transform, "PauseScreen.ResumeAction");
			Assert.False(pause.gameObject.activeSelf);
			Assert.Equal((0.25f, 0.5f), (PlayerPrefs.GetFloat("MusicVol"), PlayerPrefs.GetFloat("SoundVol")));
		}
	}

	[Fact]
	public void The_quest_note_of_a_won_battle_leaves_the_screen()
	{
		using (GameRun run = Battle("o962", "o2001", "o1251"))
		{
			Win(run);
			// The daily quest's note: "Win 3 battles" 1/3.
			run.Until(() => Object.FindObjectOfType<QuestItemNotification>() != null, 10);
			run.Wait(6);
			Assert.Null(Object.FindObjectOfType<QuestItemNotification>());
		}
	}
}
