/*
 * Launches a visual projectile from a start point to an end point and reports its arrival through
 * events. StartEffect picks one of four render paths: a sprite animated frame by frame and moved
 * by ProjectileMovement, an instantiated particle prefab, a DOTween sequence that spawns a
 * projectile prefab along a straight or curved path, or an instantiated spine object. Callers set
 * StartPos, EndPos and the wizards before StartEffect, and moveSpeed is rescaled from the Awake
 * value to match the arena's speed text. Arrival runs ProjectileReachedCallback, while EndEffect
 * raises the end events once per activation. When a right-team wizard fires, a half-way hook can
 * place a tap-to-block prompt on the opponent, removed after two seconds or when the prompt
 * reports removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

public partial class ProjectileEffect : MonoBehaviour, IEffect
{
	/// <summary>
	/// Captured in Awake from moveSpeed; the speed-up methods derive moveSpeed from this value, so
	/// switching between modes never compounds the multipliers.
	/// </summary>
	private float defaultMoveSpeed;

	/// <summary>
	/// The ProjectileMovement paths are given half of this value, while the projectile-prefab path
	/// uses it whole as distance per second unless constantTime is positive.
	/// </summary>
	public float moveSpeed;

	public float moveHeight;

	public bool isRotationEnabled;

	public bool isStartRotationEnabled;

	public float attackDuration;

	public float effectScale;

	public float startScale;

	public Vector2 offsetPosition;

	/// <summary>
	/// Read only by the sprite path, and 0 there means no scale tween. For -1 the time is the
	/// horizontal gap between endPos and this object's own position over half moveSpeed: a gap of 6
	/// with moveSpeed 14 gives 6 / 7 ≈ 0.86 s.
	/// </summary>
	[Tooltip("duration to scale from start to effect scale, \nif duration is -1, duration will be taime taken from source to target")]
	public float scaleDuration;

	/// <summary>
	/// Only the start phase uses this rate; the loop and end phases use a fixed interval of 1/45 s.
	/// </summary>
	public float frameRate;

	public float delay;

	/// <summary>
	/// The sprite path subtracts deltaTime × value × 10 from z each frame. The prefab path spins by
	/// value × 1000 × smoothDeltaTime per update, with the sign negated for teams other than Left.
	/// </summary>
	public float velocityRotation;

	/// <summary>
	/// Set true by StartEffect and false by EndEffect, so EndEffect raises its events only once per
	/// activation and the frame coroutines stop when it turns false.
	/// </summary>
	private bool effectActive;

	[HideInInspector]
	private WizardController wizard;

	public Sprite[] startSpriteList;

	public Sprite[] loopSpriteList;

	public Sprite[] endSpriteList;

	/// <summary>
	/// The list UpdateEffect reads from; each phase coroutine swaps it in and resets spriteId and
	/// lastFrameTime first.
	/// </summary>
	private Sprite[] currentSpriteList;

	public GameObject spineWizard;

	public GameObject gafEffect;

	public GameObject particleSystemEffect;

	private ProjectileMovement projectileMovement;

	private GameObject TapToBlock;

	/// <summary>
	/// Sprites and spines still in flight are tracked here so OnDestroy can remove any that have
	/// not yet reached the target.
	/// </summary>
	private List<SpriteRenderer> spriteRenderers;

	private List<GameObject> spines;

	/// <summary>
	/// Set by UpdateEffect when a non-looping list has shown its last frame, which makes the
	/// running phase coroutine exit and start the next one.
	/// </summary>
	private bool canBreak;

	[SerializeField]
	private string effectId;

	[Header("Projectile System")]
	public GameObject projectileEffect;

	public float generationDelay;

	/// <summary>
	/// A positive value fixes the flight time of the projectile prefab regardless of distance.
	/// </summary>
	public float constantTime;

	/// <summary>
	/// Extends the target along the start-to-end direction: start (0,0), end (4,0) and offset 1
	/// give a target of (5,0).
	/// </summary>
	public float endOffset;

	[Range(0f, 0.5f)]
	public float heightPercent;

	public float startingScale;

	public float endingScale;

	/// <summary>
	/// 0 turns scaling off, and -1 makes the scale tween last as long as the move.
	/// </summary>
	public float scalingTime;

	public Ease movementEase;

	public ProjectileEffect.FlippingPolicy flippingPolicy;

	public bool dontKillChildrens;

	public bool isStampede;

	private float duration;

	private float startAngle;

	private Vector2 startPos;

	private Vector2 endPos;

	private WizardController opponent;

	private ArenaManager arenaManager;

	private GameObject preloader;

	/// <summary>
	/// +1 or -1; mirrors x offsets and x scales so effects point toward the opposing side.
	/// </summary>
	private int teamSign;

	private float lastFrameTime;

	private float frameTime;

	private int spriteId;

	private float time;

	/// <summary>
	/// Accumulated sprite spin angle; it is never reset, so it carries over between effects.
	/// </summary>
	private float z;

	public float AttackDuration
	{
		get
		{
			return attackDuration;
		}
		set
		{
			attackDuration = value;
		}
	}

	public event Action OnEffectStart;

	public event Action OnEffectLoopBegin;

	public event Action OnEffectLoopEnd;

	public event Action<IEffect> OnEffectEnd;

	public event Action<IEffect> OnEffectHitsTarget;

	public string EffectId
	{
		get
		{
			return effectId;
		}
	}

	public Vector2 StartPos
	{
		get
		{
			return startPos;
		}
		set
		{
			startPos = value;
		}
	}

	public float Duration
	{
		get
		{
			return duration;
		}
		set
		{
			duration = value;
		}
	}

	public Vector2 EndPos
	{
		get
		{
			return endPos;
		}
		set
		{
			endPos = value;
		}
	}

	public float StartAngle
	{
		get
		{
			return startAngle;
		}
		set
		{
			startAngle = value;
		}
	}

	public WizardController Wizard
	{
		get
		{
			return wizard;
		}
		set
		{
			wizard = value;
		}
	}

	public WizardController Opponent
	{
		get
		{
			return opponent;
		}
		set
		{
			opponent = value;
		}
	}

	/// <summary>
	/// Sets the serialized defaults; the initial frameTime is 1/45 s.
	/// </summary>
	public ProjectileEffect()
	{
		moveSpeed = 14f;
		isRotationEnabled = true;
		isStartRotationEnabled = true;
		effectScale = 1f;
		startScale = 1f;
		offsetPosition = Vector2.zero;
		frameRate = 45f;
		spriteRenderers = new List<SpriteRenderer>();
		spines = new List<GameObject>();
		startingScale = 1f;
		endingScale = 1f;
		movementEase = global::DG.Tweening.Ease.Linear;
		dontKillChildrens = true;
		frameTime = 0.0222222228f;
	}

	/// <summary>
	/// Finds the arena, reads any WizardController on this object, and loads the tap-to-block
	/// prefab. If a spine prefab is set, one copy is instantiated, activated and destroyed at once;
	/// otherwise the same is done for the gaf prefab. defaultMoveSpeed is taken here, after
	/// serialized values are applied.
	/// </summary>
	private void Awake()
	{
		arenaManager = UnityEngine.Object.FindObjectOfType<ArenaManager>();
		wizard = GetComponent<WizardController>();
		if (spineWizard != null)
		{
			preloader = UnityEngine.Object.Instantiate<GameObject>(spineWizard).gameObject;
			if (!preloader.activeSelf)
			{
				preloader.SetActive(true);
			}
			UnityEngine.Object.Destroy(preloader.gameObject);
		}
		else if (gafEffect != null)
		{
			preloader = UnityEngine.Object.Instantiate<GameObject>(gafEffect).gameObject;
			if (!preloader.activeSelf)
			{
				preloader.SetActive(true);
			}
			UnityEngine.Object.Destroy(preloader.gameObject);
		}
		this.TapToBlock = Resources.Load("Prefabs/GamePlay/TapToBlock") as GameObject;
		defaultMoveSpeed = moveSpeed;
	}

	/// <summary>
	/// Every render path calls this on arrival. It does not clear effectActive or raise the end
	/// events; in the sprite path the frame coroutines reach EndEffect afterwards.
	/// </summary>
	public void ProjectileReachedCallback()
	{
		if (OnEffectLoopBegin != null)
		{
			OnEffectLoopBegin();
		}
		if (OnEffectHitsTarget != null)
		{
			OnEffectHitsTarget(this);
		}
	}

	/// <summary>
	/// The effectActive guard makes repeated calls harmless: the second call returns before raising
	/// any event.
	/// </summary>
	public void EndEffect()
	{
		if (!effectActive)
		{
			return;
		}
		effectActive = false;
		if (OnEffectLoopEnd != null)
		{
			OnEffectLoopEnd();
		}
		if (OnEffectEnd != null)
		{
			OnEffectEnd(this);
		}
	}

	public void StartEffect()
	{
		// Any text other than the three known labels leaves moveSpeed as it was last set.
		if (arenaManager.animSpeedUpText.text == "X1")
		{
			DefaultSpeedUpAnimation();
		}
		else if (arenaManager.animSpeedUpText.text == "X2")
		{
			DoubleSpeedUpAnimation();
		}
		else if (arenaManager.animSpeedUpText.text == "X3")
		{
			TrippleSpeedUpAnimation();
		}
		// Without a wizard the side comes from endPos.x: -3 gives -1, while 0 or any positive
		// value gives 1.
		if (wizard == null)
		{
			teamSign = ((!(endPos.x < 0f)) ? 1 : (-1));
		}
		else
		{
			teamSign = ((wizard.team != WizardController.Team.Right) ? 1 : (-1));
		}
		// Angle in degrees from start to end (57.29578 converts from radians); start (0,0) and end
		// (1,1) give 45.
		float angle = Mathf.Atan2(endPos.y - startPos.y, endPos.x - startPos.x) * 57.29578f;
		if (offsetPosition != Vector2.zero)
		{
			// Only the x offset is mirrored for the team; the y offset applies as given.
			startPos = new Vector2(startPos.x + offsetPosition.x * (float)teamSign, startPos.y + offsetPosition.y);
		}
		effectActive = true;
		// The sprite path runs only when no spine, particle or projectile prefab is assigned.
		if (spineWizard == null && particleSystemEffect == null && projectileEffect == null)
		{
			SpriteRenderer spriteRenderer = new GameObject("ProjectileEffect", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			spriteRenderer.sortingLayerName = "Effects";
			// A zero startScale gives a zero scale, so the sprite stays invisible until a scale
			// tween grows it; any other value starts at effectScale.
			if (startScale == 0f)
			{
				spriteRenderer.transform.localScale = new Vector3((float)teamSign * startScale, startScale, startScale);
			}
			else
			{
				spriteRenderer.transform.localScale = new Vector3((float)teamSign * effectScale, effectScale, effectScale);
			}
			if (startSpriteList.Length > 0)
			{
				spriteRenderer.sprite = startSpriteList[0];
			}
			// extents.x is half the sprite's width, so the start moves half a width toward the
			// target and the sprite's rear edge sits at the launch point.
			startPos = new Vector2(startPos.x + spriteRenderer.bounds.extents.x * (float)teamSign, startPos.y);
			spriteRenderer.transform.position = startPos;
			// The x scale is mirrored for team -1, so the travel angle is turned by 180 to match.
			if (teamSign == -1)
			{
				angle += 180f;
			}
			if (isStartRotationEnabled && spriteRenderer.sprite != null)
			{
				// Rotation pivots on the sprite's visual centre in world space, not on the
				// transform origin.
				Vector3 point = spriteRenderer.transform.TransformPoint(spriteRenderer.sprite.bounds.center);
				spriteRenderer.transform.RotateAround(point, Vector3.forward, angle);
			}
			spriteRenderers.Add(spriteRenderer);
			projectileMovement = new ProjectileMovement(spriteRenderer.transform, endPos, moveSpeed * 0.5f, moveHeight, isRotationEnabled, delay);
			// The arrival handler reports the hit first, then drops the renderer from tracking and
			// destroys it.
			projectileMovement.OnMovementComplete += delegate
			{
				ProjectileReachedCallback();
				spriteRenderers.Remove(spriteRenderer);
				UnityEngine.Object.Destroy(spriteRenderer.gameObject);
			};
			// In this path the half-way prompt also needs tap-to-block enabled; the other paths
			// check only the team.
			if (Utility.IsTapToBlockEnabled() && wizard != null && wizard.team == WizardController.Team.Right)
			{
				projectileMovement.OnMovementHalfDone += OnMovementHalfDone;
			}
			StartCoroutine(projectileMovement.MoveCoroutine());
			if (OnEffectStart != null)
			{
				OnEffectStart();
			}
			if (scaleDuration == -1f)
			{
				spriteRenderer.transform.localScale = new Vector3(startScale * (float)teamSign, startScale, startScale);
				float scaleTime = Mathf.Abs(endPos.x - base.transform.position.x) / (moveSpeed * 0.5f);
				Go.to(spriteRenderer.transform, scaleTime, new GoTweenConfig().scale((float)teamSign * effectScale, false));
			}
			else if (scaleDuration > 0f)
			{
				spriteRenderer.transform.localScale = new Vector3(startScale * (float)teamSign, startScale, startScale);
				Go.to(spriteRenderer.transform, scaleDuration, new GoTweenConfig().scale((float)teamSign * effectScale, false));
			}
			// The frame phases, and through them EndEffect, start only when startSpriteList has
			// frames.
			if (startSpriteList != null && startSpriteList.Length > 0)
			{
				StartCoroutine(StartEffectCoroutine(spriteRenderer));
			}
		}
		else if (particleSystemEffect != null)
		{
			GameObject particleEffect = UnityEngine.Object.Instantiate<GameObject>(particleSystemEffect).gameObject;
			particleEffect.transform.position = startPos;
			Vector3 eulerAngles = particleEffect.transform.eulerAngles;
			if (teamSign == -1)
			{
				angle += 180f;
			}
			if (isStartRotationEnabled)
			{
				particleEffect.transform.localEulerAngles = new Vector3(0f, 0f, angle);
			}
			if (wizard != null && wizard.team == WizardController.Team.Right)
			{
				// Rotation is assigned here whatever isStartRotationEnabled says, replacing the
				// value set above, with x and y kept from the prefab. For a right-team wizard
				// angle already carries +180, so it ends at the raw direction plus 360.
				particleEffect.transform.rotation = Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, angle + 180f));
			}
			else
			{
				particleEffect.transform.rotation = Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, angle));
			}
			projectileMovement = new ProjectileMovement(particleEffect.transform, endPos, moveSpeed * 0.5f, moveHeight, isRotationEnabled, delay);
			projectileMovement.OnMovementComplete += delegate
			{
				ProjectileReachedCallback();
				UnityEngine.Object.Destroy(particleEffect.gameObject);
			};
			if (wizard != null && wizard.team == WizardController.Team.Right)
			{
				projectileMovement.OnMovementHalfDone += OnMovementHalfDone;
			}
			StartCoroutine(projectileMovement.MoveCoroutine());
			if (OnEffectStart != null)
			{
				OnEffectStart();
			}
		}
		else if (projectileEffect != null)
		{
			// The spawn waits generationDelay seconds, and everything below runs inside that
			// callback.
			Sequence sequence = DOTween.Sequence();
			sequence.SetDelay(generationDelay);
			sequence.AppendCallback(delegate
			{
				// Both branches write the fields themselves, so calling StartEffect again reuses
				// the shifted start or the extended end. This path reads wizard.team, so a wizard
				// must be set.
				if (isStampede)
				{
					startPos += new Vector2(0f, UnityEngine.Random.Range(-1f, 1f));
				}
				else if (endOffset != 0f)
				{
					Vector2 normalized = (endPos - startPos).normalized;
					Vector2 vector = normalized * endOffset;
					endPos += vector;
				}
				// This scales a local copy of the field, so the stored value stays as set.
				float velocityRotation = this.velocityRotation * ((wizard.team != WizardController.Team.Left) ? (-1f) : 1f);
				GameObject effect = UnityEngine.Object.Instantiate<GameObject>(projectileEffect).gameObject;
				effect.transform.position = startPos;
				// startingScale replaces the prefab's scale only when a scale tween will follow.
				if (scalingTime != 0f)
				{
					effect.transform.localScale = Vector3.one * startingScale;
				}
				// Parent mirrors the root's x scale, Child mirrors each particle system's
				// transform, and ParentWithChild does both; mirroring applies to teams other than
				// Left.
				if (flippingPolicy == ProjectileEffect.FlippingPolicy.Parent)
				{
					Vector3 localScale = effect.transform.localScale;
					localScale.x *= ((wizard.team != WizardController.Team.Left) ? (-1f) : 1f);
					effect.transform.localScale = localScale;
				}
				else if (flippingPolicy == ProjectileEffect.FlippingPolicy.Child)
				{
					ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
					if (particleSystems != null)
					{
						foreach (ParticleSystem particleSystem in particleSystems)
						{
							if (particleSystem != null)
							{
								Vector3 localScale = particleSystem.transform.localScale;
								localScale.x *= ((wizard.team != WizardController.Team.Left) ? (-1f) : 1f);
								particleSystem.transform.localScale = localScale;
							}
						}
					}
				}
				else if (flippingPolicy == ProjectileEffect.FlippingPolicy.ParentWithChild)
				{
					Vector3 localScale = effect.transform.localScale;
					localScale.x *= ((wizard.team != WizardController.Team.Left) ? (-1f) : 1f);
					effect.transform.localScale = localScale;
					ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
					if (particleSystems != null)
					{
						foreach (ParticleSystem particleSystem in particleSystems)
						{
							if (particleSystem != null)
							{
								localScale = particleSystem.transform.localScale;
								localScale.x *= ((wizard.team != WizardController.Team.Left) ? (-1f) : 1f);
								particleSystem.transform.localScale = localScale;
							}
						}
					}
				}
				if (isStartRotationEnabled)
				{
					effect.transform.eulerAngles = new Vector3(0f, 0f, Utility.GetAngle(startPos, endPos));
				}
				// Example: distance 10 and heightPercent 0.2 give a curve height of 2; with
				// constantTime 0 and moveSpeed 14 the flight lasts 10 / 14 ≈ 0.71 s.
				float distance = Vector3.Distance(startPos, endPos);
				float curveHeight = distance * heightPercent;
				float moveTime = ((!(constantTime > 0f)) ? (distance / moveSpeed) : constantTime);
				// Holds the previous position so each update can face the effect along the step it
				// just moved.
				Vector2 lastPosition = startPos;
				Sequence sequence2 = DOTween.Sequence();
				sequence2.SetDelay(delay);
				// The instance has no parent, so the local move reaches endPos in world space;
				// OnEffectStart fires when this tween starts, after both delays.
				sequence2.Append((curveHeight != 0f ? new Bezier(effect.transform, endPos, curveHeight, moveTime, wizard.team).Start() : effect.transform.DOLocalMove(endPos, moveTime).SetEase(movementEase)).OnStart(delegate
				{
					if (OnEffectStart != null)
					{
						OnEffectStart();
					}
				}).OnUpdate(delegate
				{
					if (isRotationEnabled)
					{
						// A nonzero velocityRotation spins the effect; otherwise it is turned to
						// face its direction of travel.
						if (velocityRotation != 0f)
						{
							effect.transform.Rotate(new Vector3(0f, 0f, velocityRotation * 1000f * Time.smoothDeltaTime), Space.Self);
						}
						else
						{
							effect.transform.eulerAngles = new Vector3(0f, 0f, Utility.GetAngle(lastPosition, effect.transform.position));
							lastPosition = effect.transform.position;
						}
					}
				}).OnComplete(delegate
				{
					// A stampede effect is kept alive for the second leg below, but the hit is
					// reported in both cases.
					if (!isStampede)
					{
						if (dontKillChildrens)
						{
							ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
							if (particleSystems != null)
							{
								foreach (ParticleSystem particleSystem in particleSystems)
								{
									if (particleSystem != null)
									{
										particleSystem.enableEmission = false;
										Vector3 localScale = particleSystem.transform.localScale;
										// Detaching keeps world scale by changing local scale, so
										// the old local value is written back. Emission stops and
										// each system is destroyed after its own duration, letting
										// particles already out finish.
										particleSystem.transform.SetParent(null);
										particleSystem.transform.localScale = localScale;
										UnityEngine.Object.Destroy(particleSystem.gameObject, particleSystem.duration);
									}
								}
							}
						}
						UnityEngine.Object.Destroy(effect.gameObject);
					}
					ProjectileReachedCallback();
				}));
				if (scalingTime != 0f)
				{
					// The target keeps the x sign set by flipping, and the tween runs alongside
					// the first move.
					sequence2.Join(effect.transform.DOScale(new Vector3(Mathf.Sign(effect.transform.localScale.x), 1f, 1f) * endingScale, (scalingTime != -1f) ? scalingTime : moveTime).SetEase(movementEase));
				}
				if (isStampede)
				{
					// The second leg runs past the target; its time is the offset length over
					// moveSpeed, so offset 3 with speed 14 gives ≈0.21 s. With no offset it reuses
					// the first leg's time and destination.
					if (endOffset != 0f)
					{
						Vector2 vector2 = (endPos - startPos).normalized * endOffset;
						endPos += vector2;
						moveTime = vector2.magnitude / moveSpeed;
					}
					sequence2.Append(effect.transform.DOLocalMove(endPos, moveTime).SetEase(movementEase).OnStart(delegate
					{
						SpineFader component = effect.GetComponent<SpineFader>();
						if (component != null)
						{
							// Fades SpineFader alpha from 1 to 0 over the leg; SetUpdate(true)
							// makes the fade ignore the time scale.
							DOVirtual.Float(1f, 0f, moveTime, delegate(float alpha)
							{
								component.Alpha = alpha;
							}).SetEase(movementEase).SetUpdate(true);
                        }

                    }).OnUpdate(delegate
					{
						if (isRotationEnabled)
						{
							if (velocityRotation != 0f)
							{
								effect.transform.Rotate(new Vector3(0f, 0f, velocityRotation * 1000f * Time.smoothDeltaTime), Space.Self);
							}
							else
							{
                                effect.transform.eulerAngles = new Vector3(0f, 0f, Utility.GetAngle(lastPosition, effect.transform.position));
                                lastPosition = effect.transform.position;
                            }
						}
                    }).OnComplete(delegate
					{
						if (dontKillChildrens)
						{
							ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
							if (particleSystems != null)
							{
								foreach (ParticleSystem particleSystem in particleSystems)
								{
									if (particleSystem != null)
									{
										particleSystem.enableEmission = false;
										Vector3 localScale = particleSystem.transform.localScale;
										particleSystem.transform.SetParent(null);
										particleSystem.transform.localScale = localScale;
										UnityEngine.Object.Destroy(particleSystem.gameObject, particleSystem.duration);
									}
								}
							}
						}
						UnityEngine.Object.Destroy(effect.gameObject);
					}));
				}
				sequence2.Play();
			});
			sequence.Play();
		}
		else
		{
			GameObject spine = UnityEngine.Object.Instantiate<GameObject>(spineWizard).gameObject;
			if (!spine.activeSelf)
			{
				spine.SetActive(true);
			}
			spine.transform.position = startPos;
            // This path uses wizard.team directly, so a wizard must be set before StartEffect.
            if (wizard.team == WizardController.Team.Right)
            {
                angle += 180f;
            }
			if (isStartRotationEnabled)
			{
				spine.transform.localEulerAngles = new Vector3(0f,0f, angle);
			}
			MeshRenderer component = spine.GetComponent<MeshRenderer>();
			if (component != null)
			{
				component.sortingLayerName = "Effects";
				SpineFader component2 = spine.GetComponent<SpineFader>();
				if (component2 != null)
				{
					// Starts transparent and fades in over 0.25 s through a Go tween on the Alpha
					// property.
					component2.Alpha = 0f;
					Go.to(component2, 0.25f, new GoTweenConfig().floatProp("Alpha", 1f));
				}
			}
			spine.transform.localScale = new Vector3(spine.transform.localScale.x * (float)teamSign, spine.transform.localScale.y, spine.transform.localScale.z);
			spines.Add(spine);
			// The target is pulled back by half the renderer's width so the spine's front edge
			// meets endPos: endPos.x 5, half width 0.5 and teamSign 1 give 4.5.
			Vector2 footPos = new Vector2(endPos.x - spine.transform.GetComponent<Renderer>().bounds.extents.x * (float)teamSign, endPos.y);
			projectileMovement = new ProjectileMovement(spine.transform, footPos, moveSpeed * 0.5f, moveHeight, isRotationEnabled, delay);
			projectileMovement.OnMovementComplete += delegate
			{
				ProjectileReachedCallback();
				spines.Remove(spine);
				UnityEngine.Object.Destroy(spine);
			};
			if (wizard != null && wizard.team == WizardController.Team.Right)
			{
				projectileMovement.OnMovementHalfDone += OnMovementHalfDone;
			}
			StartCoroutine(projectileMovement.MoveCoroutine());
			if (OnEffectStart != null)
			{
				OnEffectStart();
			}
		}
	}

	/// <summary>
	/// Runs once per movement because it unsubscribes itself. If the opponent is in base it enables
	/// blocking, places the prompt at the ImpactHeadFx bone (or the origin if the bone is missing),
	/// registers it with the opponent and starts its tutorial. Removal is scheduled for two seconds
	/// later in every case, and the Contains check skips a prompt that RemoveTapToBlock already
	/// removed.
	/// </summary>
	private void OnMovementHalfDone()
	{
		GameObject varObject = null;
		Vector2 pos = Vector2.zero;
		if (opponent != null && opponent.InBase)
		{
			opponent.damageHandler.isBlockAvailable = true;
			if (opponent.GetComponent<SkeletonAnimator>() != null)
			{
				Bone bone = opponent.GetComponent<SkeletonAnimator>().skeleton.FindBone("ImpactHeadFx");
				if (bone != null)
				{
					// Bone coordinates are in skeleton space, so they are turned into world space
					// through the opponent's transform.
					Vector3 vector = opponent.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY));
					pos = new Vector2(vector.x, vector.y);
				}
			}
			varObject = UnityEngine.Object.Instantiate(this.TapToBlock);
			wizard.arenaManager.BlockReady();
			varObject.transform.position = pos;
			opponent.tapToBlockGos.Add(varObject);
			TapToBlock component = varObject.transform.GetComponent<TapToBlock>();
			component.StartCoroutine(component.ShowTutorial(wizard, opponent));
			component.OnRemove += RemoveTapToBlock;
		}
		projectileMovement.OnMovementHalfDone -= OnMovementHalfDone;
		StartCoroutine(DestroyTapToBlock(delegate
		{
			if (opponent != null && opponent.tapToBlockGos.Contains(varObject))
			{
				wizard.arenaManager.StopTapToBlockTutorial();
				opponent.tapToBlockGos.Remove(varObject);
				UnityEngine.Object.Destroy(varObject);
				varObject = null;
			}
		}));
	}

	/// <summary>
	/// Waits two seconds of scaled game time before invoking the callback.
	/// </summary>
	private IEnumerator DestroyTapToBlock(Action callBack)
	{
		yield return new WaitForSeconds(2f);
		if (callBack != null)
		{
			callBack();
		}
	}

	/// <summary>
	/// Called by the prompt's OnRemove. It unsubscribes first and acts only while the prompt is
	/// still listed, so it and the timed removal never destroy it twice.
	/// </summary>
	public void RemoveTapToBlock(GameObject varObject)
	{
		varObject.transform.GetComponent<TapToBlock>().OnRemove -= RemoveTapToBlock;
		if (opponent.tapToBlockGos.Contains(varObject))
		{
			wizard.arenaManager.StopTapToBlockTutorial();
			opponent.tapToBlockGos.Remove(varObject);
			UnityEngine.Object.Destroy(varObject);
			varObject = null;
		}
	}

	/// <summary>
	/// Plays the start frames once at frameRate, so 30 gives about 0.033 s per frame, then always
	/// chains into the loop phase, even if stopped early.
	/// </summary>
	private IEnumerator StartEffectCoroutine(SpriteRenderer spriteRenderer)
	{
		lastFrameTime = 0f;
		frameTime = 1f / frameRate;
		spriteId = 0;
		time = 0f;
		currentSpriteList = startSpriteList;
		while (effectActive && spriteRenderer != null)
		{
			if (startSpriteList.Length > 0)
			{
				if (canBreak)
				{
					break;
				}
				UpdateEffect(spriteRenderer);
			}
			else
			{
				break;
			}
			yield return null;
		}
		StartCoroutine(LoopEffectCoroutine(spriteRenderer));
	}

	/// <summary>
	/// loop=true keeps UpdateEffect from setting canBreak, so this phase runs until effectActive
	/// clears or the renderer is destroyed on arrival. The end phase then finds a null renderer and
	/// goes straight to EndEffect.
	/// </summary>
	private IEnumerator LoopEffectCoroutine(SpriteRenderer spriteRenderer)
	{
		lastFrameTime = 0f;
		frameTime = 0.0222222228f;
		spriteId = 0;
		time = 0f;
		bool loop = true;
		canBreak = false;
		currentSpriteList = loopSpriteList;
		while (effectActive && spriteRenderer != null)
		{
			if (loopSpriteList != null && loopSpriteList.Length > 0)
			{
				if (canBreak)
				{
					break;
				}
				UpdateEffect(spriteRenderer, loop);
			}
			else
			{
				break;
			}
			yield return null;
		}
		StartCoroutine(EndEffectCoroutine(spriteRenderer));
	}

	private IEnumerator EndEffectCoroutine(SpriteRenderer spriteRenderer)
	{
		lastFrameTime = 0f;
		frameTime = 0.0222222228f;
		spriteId = 0;
		time = 0f;
		canBreak = false;
		currentSpriteList = endSpriteList;
		while (effectActive && spriteRenderer != null)
		{
			if (endSpriteList != null && endSpriteList.Length > 0)
			{
				if (canBreak)
				{
					break;
				}
				UpdateEffect(spriteRenderer);
			}
			else
			{
				break;
			}
			yield return null;
		}
		EndEffect();
	}

	/// <summary>
	/// Advances at most one frame per call, once frameTime has passed. Because lastFrameTime starts
	/// at 0, the first call moves straight to index 1. With three frames a non-looping list shows 1
	/// and 2, then reaching 3 sets canBreak and returns without drawing, while a looping list wraps
	/// 3 to 0.
	/// </summary>
	private void UpdateEffect(SpriteRenderer spriteRenderer, bool loop = false)
	{
		if (velocityRotation != 0f)
		{
			z -= Time.deltaTime * velocityRotation * 10f;
			spriteRenderer.transform.rotation = Quaternion.Euler(0f, 0f, z);
		}
		if (Time.time - lastFrameTime >= frameTime)
		{
			spriteId++;
			if (!loop && spriteId == currentSpriteList.Length)
			{
				canBreak = true;
				return;
			}
			spriteId %= currentSpriteList.Length;
			lastFrameTime = Time.time;
		}
		spriteRenderer.sprite = currentSpriteList[spriteId];
		time += Time.deltaTime;
	}

	/// <summary>
	/// Destroys any sprite or spine still in flight when this component goes away.
	/// </summary>
	private void OnDestroy()
	{
		foreach (SpriteRenderer spriteRenderer in spriteRenderers)
		{
			if (spriteRenderer != null)
			{
				UnityEngine.Object.Destroy(spriteRenderer.gameObject);
			}
		}
		foreach (GameObject spine in spines)
		{
			if (spine != null)
			{
				UnityEngine.Object.Destroy(spine);
			}
		}
	}

	/// <summary>
	/// The three modes set moveSpeed to 1, 1.5 and 5 times the Awake value.
	/// </summary>
	public void DefaultSpeedUpAnimation()
	{
		moveSpeed = defaultMoveSpeed;
	}

	public void DoubleSpeedUpAnimation()
	{
		moveSpeed = defaultMoveSpeed * 1.5f;
	}

	public void TrippleSpeedUpAnimation()
	{
		moveSpeed = defaultMoveSpeed * 5f;
	}

	/// <summary>
	/// Selects which transforms of a spawned projectile prefab get their x scale mirrored.
	/// </summary>
	public enum FlippingPolicy
	{
		Parent = 0,
		Child = 1,
		ParentWithChild = 2,
	}
}
