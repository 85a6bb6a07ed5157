// The fighters of the shipped game info: a prefab each at "Characters/<name>/<id>.<name>" (the fighter's components, one
// attack and trigger per ability of its AttackInfo, the effects those attacks fire) and its asset bundle (skeleton data,
// texture and the animator controller whose clips send the animation events the attacks wait on).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Spine.Unity;
using UnityEngine;
using Gesture = GestureRecognizer.GestureType;
using Target = AttackTrigger.TriggerType;

namespace Player
{
	public static partial class PrefabTable
	{
		/// <summary>An attack kind: what it adds to a fighter, and the clips (trigger, clip) its animator plays.</summary>
		sealed class AttackKind
		{
			public Action<GameObject> add;
			public object[] clips;
		}

		/// <summary>The attack kind each AttackInfo id of the game info stands for.</summary>
		static readonly Dictionary<string, AttackKind> AttackKinds = new Dictionary<string, AttackKind>
		{
			// Strike: a melee hop to one enemy (double tap on the enemy).
			["o3001"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<MeleeAttack>().Set("attackId", "Strike", "attackCode", "o3001", "startTriggerName", "StrikeStart",
					"executeTriggerName", "Strike", "velocity", 14f, "jumpHeight", 1f, "returnVelocity", 14f, "returnHeight", 1f, "startMovementDelay", 0.2f,
					"endMovementDelay", 0.2f, "targetBoneName", "ImpactChestFx", "reactTriggerName", "ReactMajor"), Gesture.DoubleTap, Target.Enemy),
				clips = new object[] { "Strike", Clip(0.2f, "DispatchImpactEffect", "Strike", 0.5f, "DispatchAttackNext", "Strike") },
			},
			// Shot: a projectile at one enemy.
			["o3002"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<ProjectileAttack>().Set("attackId", "Shot", "attackCode", "o3002", "triggerName", "Shot",
					"targetBoneName", "ImpactChestFx", "reactTriggerName", "ReactMajor", "afterImpactDelay", 0.2f, "attackEffect", Projectile(go)), Gesture.DoubleTap, Target.Enemy),
				clips = new object[] { "Shot", Clip(0.3f, "DispatchExecuteAttack", "Shot") },
			},
			// Fury: a volley, one projectile at each enemy slashed (its card: the enemy it is dropped on and the nearest other).
			["o3003"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<MultiProjectileAttack>().Set("attackId", "Fury", "attackCode", "o3003", "triggerName", "Fury",
					"targetBoneName", "ImpactChestFx", "reactTriggerName", "ReactMajor", "attackType", AttackType.Multi, "attackEffect", Projectile(go)), Gesture.Slash, Target.Enemy),
				clips = new object[] { "Fury", Clip(0.3f, "DispatchExecuteAttack", "Fury", 1.0f, "DispatchExecuteAttack", "Fury", 1.7f, "DispatchExecuteAttack", "Fury", 2.4f, "DispatchEndAttack", "Fury") },
			},
			// Mend: a heal of the friend it is played on. A non-gesture active ability (2), as Provoke: a TrickAttack heals
			// the target (an attack's heal is its caster's sap of health).
			["o3004"] = new AttackKind { add = go => { }, clips = new object[0] },
			// Guard: a shield on the fighter itself (double tap on it).
			["o3005"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<Shield>().Set("attackId", "Guard", "attackCode", "o3005", "attackTrigger", "Guard", "attackRadius", 1.5f), Gesture.DoubleTap, Target.Self),
				clips = new object[] { "Guard", Clip(0.3f, "DispatchExecuteAttack", "Guard", 0.8f, "LateExecuteAttack", null) },
			},
			// Provoke: a taunt that draws the enemies' attacks onto the fighter. A non-gesture active ability (2): the
			// arena adds its attack component when it loads the fighter, and a TrickAttack taunts the enemies.
			["o3006"] = new AttackKind { add = go => { }, clips = new object[0] },
			// Daze: a beam that stuns one enemy.
			["o3007"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<BeamAttack>().Set("attackId", "Daze", "attackCode", "o3007", "triggerName", "Daze", "attackDuration", 3f,
					"targetBoneName", "ImpactChestFx", "reactTriggerName", "Stun", "attackEffect", Beam(go)), Gesture.DoubleTap, Target.Enemy),
				clips = new object[] { "Daze", Clip(0.3f, "DispatchExecuteAttack", "Daze") },
			},
			// Quake: a leap onto a spot that hits every enemy around it.
			["o3008"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<MeleeAOEAttack>().Set("attackId", "Quake", "attackCode", "o3008", "startTriggerName", "QuakeStart",
					"executeTriggerName", "Quake", "velocity", 14f, "jumpHeight", 2f, "returnVelocity", 14f, "returnHeight", 1f, "startMovementDelay", 0.2f,
					"endMovementDelay", 0.2f, "reactTriggerName", "ReactMajor", "effectRadius", 3f), Gesture.Slash, Target.AOE),
				clips = new object[] { "Quake", Clip(0.3f, "DispatchImpactEffect", "Quake") },
			},
			// Bolt: a ranged shot at one enemy.
			["o3009"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<SingleShotRangeAttack>().Set("attackId", "Bolt", "attackCode", "o3009", "triggerName", "Bolt",
					"targetBoneName", "ImpactChestFx", "reactTriggerName", "ReactMajor", "attackEffect", Projectile(go)), Gesture.DoubleTap, Target.Enemy),
				clips = new object[] { "Bolt", Clip(0.3f, "DispatchExecuteAttack", "Bolt") },
			},
			// Ray: a beam swept across the enemies slashed.
			["o3010"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<BeamAttack>().Set("attackId", "Ray", "attackCode", "o3010", "triggerName", "Ray", "attackDuration", 2f,
					"targetBoneName", "ImpactChestFx", "reactTriggerName", "ReactMajor", "attackEffect", Beam(go)), Gesture.Slash, Target.Enemy),
				clips = new object[] { "Ray", Clip(0.3f, "DispatchExecuteAttack", "Ray") },
			},
			// Hail: a rain on a spot that hits every enemy around it for the attack's time.
			["o3011"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<RainAttack>().Set("attackId", "Hail", "attackCode", "o3011", "triggerName", "Hail",
					"reactTriggerName", "ReactMajor", "attackDuration", 2f, "effectRadius", 3f, "ballDelayRange", new Vector2(0.1f, 0.3f)), Gesture.Slash, Target.AOE),
				clips = new object[] { "Hail", Clip(0.3f, "DispatchExecuteAttack", "Hail") },
			},
			// Rally: a buff on the fighter itself that shortens its turns (double tap on it).
			["o3012"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<BuffAttack>().Set("attackId", "Rally", "attackCode", "o3012", "attackTrigger", "Rally"), Gesture.DoubleTap, Target.Self),
				clips = new object[] { "Rally", Clip(0.3f, "DispatchExecuteAttack", "Rally", 0.8f, "LateExecuteAttack", null) },
			},
			// Howl: a wolf summoned beside the fighter that shoots the enemy once and leaves.
			["o3013"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<SummonAttack>().Set("attackId", "Howl", "attackCode", "o3013", "triggerName", "Howl", "initialAlpha", 0f,
					"finalAlpha", 1f, "attackCount", 1, "summonHealth", 50f, "spawnPoint", SummonAttack.ESpawnPoint.FrontOfCharacter,
					"finalOffset", new Vector2(0.5f, 0f), "summonPrefab", Wolf), Gesture.DoubleTap, Target.Enemy),
				clips = new object[] { "Howl", Clip(0.3f, "DispatchExecuteAttack", "Howl") },
			},
			// Volley: a shot at each enemy slashed (its card: the enemy it is dropped on and the nearest other), one per cast
			// event.
			["o3014"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<MultipleProjectileAttack>().Set("attackId", "Volley", "attackCode", "o3014", "triggerName", "Volley",
					"targetBoneName", "ImpactChestFx", "reactTriggerName", "ReactMajor", "attackEffects", new MonoBehaviour[] { Projectile(go) },
					"attackStartBoneName", new[] { "Weapon 1" }), Gesture.Slash, Target.Enemy),
				clips = new object[] { "Volley", Clip(0.3f, "DispatchExecuteAttack", "Volley", 1.0f, "DispatchExecuteAttack", "Volley", 1.7f, "DispatchEndAttack", "Volley") },
			},
			// Meteor: a projectile onto a spot that hits every enemy around it.
			["o3015"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<AOEProjectileAttack>().Set("attackId", "Meteor", "attackCode", "o3015", "triggerName", "Meteor",
					"targetBoneName", "ImpactChestFx", "reactTriggerName", "ReactMajor", "effectRadius", 3f, "attackEffect", Projectile(go)), Gesture.Slash, Target.AOE),
				clips = new object[] { "Meteor", Clip(0.3f, "DispatchExecuteAttack", "Meteor") },
			},
			// Flare: a beam onto a spot that hits every enemy around it.
			["o3016"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<BeamAOEAttack>().Set("attackId", "Flare", "attackCode", "o3016", "triggerName", "Flare",
					"targetBoneName", "ImpactChestFx", "reactTriggerName", "ReactMajor", "effectRadius", 3f, "attackEffect", Beam(go)), Gesture.Slash, Target.AOE),
				clips = new object[] { "Flare", Clip(0.3f, "DispatchExecuteAttack", "Flare") },
			},
			// Wall: a beam that raises a wall sweeping through the enemies.
			["o3017"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<LaserWallAttack>().Set("attackId", "Wall", "attackCode", "o3017", "triggerName", "Wall",
					"targetBoneName", "ImpactChestFx", "reactTriggerName", "ReactMajor", "beamEffect", Beam(go), "wallEffectPrefab", Wall), Gesture.Slash, Target.AOE),
				clips = new object[] { "Wall", Clip(0.3f, "DispatchExecuteAttack", "Wall") },
			},
			// Shift: the fighter turns into a Shade (the game info's o1251) until the Shade falls (double tap on itself).
			["o3018"] = new AttackKind
			{
				add = go => Trigger(go, go.AddComponent<ReplaceWizardAttack>().Set("attackId", "Shift", "attackCode", "o3018", "triggerName", "Shift",
					"replaceWizardID", "o1251", "replacePrefab", Shade, "gestureTrigger", true), Gesture.DoubleTap, Target.Self),
				clips = new object[] { "Shift", Clip(0.3f, "DispatchExecuteAttack", "Shift") },
			},
		};

		static partial void RegisterCharacters()
		{
			Effect = Resources.Prefab(() => new GameObject("Effect", typeof(SpriteEffect)));
			Sprite frame = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
			Wall = Resources.Prefab(() => new GameObject("Wall", typeof(SpriteEffect)).GetComponent<SpriteEffect>().Set("loopSpriteList", new[] { frame }, "loop", true, "duration", 1f).gameObject);
			JsonDocument info = JsonDocument.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.Folder, "LocalGameInfo", "GameInfo.json")));
			// The Shade character's prefab, with the inspector values of its character (id, type, first-level damage and
			// health) and its turn's time, as ReplaceWizardAttack instantiates it.
			JsonElement o1251 = info.RootElement.GetProperty("characters").EnumerateArray().First(c => c.GetProperty("id").GetString() == "o1251");
			Shade = Resources.Prefab(() =>
			{
				GameObject shade = Fighter("Shade", new List<string> { "o3001", "o3007" });
				shade.GetComponent<Animator>().runtimeAnimatorController = Controller(new List<string> { "o3001", "o3007" });
				float health = o1251.GetProperty("healthValues")[0].GetSingle();
				shade.GetComponent<WizardController>().Set("id", "o1251", "characterType", Enum.Parse<WizardController.CharacterType>(o1251.GetProperty("characterType").GetString()),
					"characterDamage", o1251.GetProperty("damageValues")[0].GetSingle(), "health", health, "initialHealth", health, "level", 1, "rank", 1,
					"initialReadyTime", 1f);
				return shade;
			});
			Wolf = Resources.Prefab(() =>
			{
				GameObject wolf = Fighter("Wolf", new List<string> { "o3002" });
				wolf.GetComponent<Animator>().runtimeAnimatorController = Controller(new List<string> { "o3002" });
				wolf.GetComponent<WizardController>().Set("initialReadyTime", 1f);
				return wolf;
			});
			foreach (JsonElement character in info.RootElement.GetProperty("characters").EnumerateArray())
			{
				string id = character.GetProperty("id").GetString(), name = character.GetProperty("name").GetString();
				List<string> codes = character.GetProperty("baseAttackInfo").EnumerateArray().Select(a => a.GetProperty("id").GetString()).ToList();
				Resources.RegisterPrefab("Characters/" + name + "/" + id + "." + name, () => Fighter(name, codes));
				RuntimeAnimatorController controller = Controller(codes);
				AssetBundle.Register(id, asset => asset == id ? new Texture2D(512, 512) { name = id }
					: asset == id + "_SkeletonData" ? ScriptableObject.CreateInstance<SkeletonDataAsset>()
					: asset == id + "_Controller" ? controller : (UnityEngine.Object)null);
			}
		}

		/// <summary>The animator controller of a fighter with these abilities: their clips, and its death.</summary>
		static RuntimeAnimatorController Controller(List<string> codes)
		{
			RuntimeAnimatorController controller = new RuntimeAnimatorController().OnTrigger("Death", Clip(1f, "DispatchDeathAnimationComplete", null));
			foreach (string code in codes)
				for (int i = 0; i < AttackKinds[code].clips.Length; i += 2) controller.OnTrigger((string)AttackKinds[code].clips[i], (AnimationClip)AttackKinds[code].clips[i + 1]);
			return controller;
		}

		/// <summary>A fighter: its body (animator, skeleton, collider, sound), its battle components, its attacks, and its UI.</summary>
		static GameObject Fighter(string name, List<string> codes)
		{
			GameObject go = new GameObject(name, typeof(Animator), typeof(SkeletonAnimator), typeof(MeshRenderer), typeof(BoxCollider2D), typeof(AudioSource),
				typeof(SoundEffect), typeof(SpineFader), typeof(EffectManager), typeof(WizardController), typeof(DamageHandler), typeof(CombatAI), typeof(SelectionTrigger));
			BoxCollider2D box = go.GetComponent<BoxCollider2D>();
			box.size = new Vector2(1.5f, 2.5f);
			box.offset = new Vector2(0f, 1.25f);
			foreach (string code in codes) AttackKinds[code].add(go);
			// Every effect an attack spawns is the one effect prefab; tap-to-block prompts are the shared Resources prefab.
			foreach (MonoBehaviour attack in go.GetComponents<MonoBehaviour>())
				if (attack is IAttack)
					foreach (FieldInfo field in attack.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (field.FieldType == typeof(GameObject) && field.GetValue(attack) == null && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
							field.SetValue(attack, field.Name.StartsWith("tapToBlock") ? Resources.Load<GameObject>("Prefabs/GamePlay/TapToBlock") : Effect);
			go.AddComponent<AnimationEventDispatcher>();
			GameObject ui = SceneTable.Child(go, "WizardUI", typeof(WizardUI));
			ui.GetComponent<WizardUI>().GesturePanel = SceneTable.Child(ui, "GesturePanel");
			return go;
		}

		static void Trigger(GameObject go, MonoBehaviour attack, Gesture gesture, Target target)
		{
			go.AddComponent<AttackTrigger>().Set("attack", attack, "gestureType", gesture, "triggerType", target);
		}

		/// <summary>A projectile the attack fires (a sprite flown to the target).</summary>
		static ProjectileEffect Projectile(GameObject go)
		{
			return go.AddComponent<ProjectileEffect>().Set("moveSpeed", 30f);
		}

		/// <summary>A beam the attack casts (a line textured frame by frame).</summary>
		static BeamEffect Beam(GameObject go)
		{
			Texture[] frames = { new Texture2D(64, 64) };
			return go.AddComponent<BeamEffect>().Set("beamStartSpriteList", frames, "beamRunSpriteList", frames, "beamEndSpriteList", frames);
		}

		/// <summary>The effect prefab the attacks' inspector fields point at: a sprite effect without frames, which plays
		/// its start, loop and end and is gone.</summary>
		static GameObject Effect;

		/// <summary>A laser wall: a sprite effect that lasts the wall's sweep.</summary>
		static GameObject Wall;

		/// <summary>The fighter a ReplaceWizardAttack puts in its caster's place.</summary>
		static GameObject Shade;

		/// <summary>The summon a SummonAttack calls: a fighter outside the game info with a shot of its own.</summary>
		static GameObject Wolf;
	}
}
