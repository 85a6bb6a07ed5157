/*
 * Produces an electric burst: ten LightningEffect bolts share StartPos, and their endpoints are
 * re-randomised every 0.05 s inside a box scaled by effectScale. StartEffect sets effectActive and
 * starts a coroutine that builds the bolts, raises the start and loop-begin events, and loops
 * until the flag is cleared or a positive duration runs out. The coroutine then raises the
 * loop-end and end events and destroys the bolts. Update copies the active flag onto every bolt
 * each frame, so the bolts render only while the burst runs.
 */
using UnityEngine;
using System.Collections;

public class LightningImpactEffect : MonoBehaviour, IEffect {

    public event System.Action OnEffectStart;
    public event System.Action OnEffectLoopBegin;
    public event System.Action OnEffectLoopEnd;
    public event System.Action<IEffect> OnEffectEnd;
    public event System.Action<IEffect> OnEffectHitsTarget;

    LightningEffect[] lightningEffects;

    bool effectActive;

    float startAngle;
    public float StartAngle { get { return startAngle; } set { startAngle = value; } }

    [SerializeField]
	private string effectId;
    public string EffectId { get { return effectId; } }

    public float effectScale;
    public bool loop;
    public float duration;
    public Color tintColor;

    private WizardController wizard;
    public WizardController Wizard
    {
        get { return wizard; }
        set { wizard = value; }
    }

    /// <summary>
    /// This is null when the GameObject has no WizardController, and then the burst is not
    /// mirrored.
    /// </summary>
    void Awake() {
        wizard = GetComponent<WizardController>();
    }

    private WizardController opponent;
    public WizardController Opponent
    {
        get { return opponent; }
        set { opponent = value; }
    }

    private Vector2 startPos;
    public Vector2 StartPos { get { return startPos; } set { startPos = value; } }

    /// <summary>
    /// Bolt directions are random, so EndPos is neither stored nor used.
    /// </summary>
    public Vector2 EndPos { get { return new Vector2(); } set { } }

    public float Duration
    {
        get { return duration; }
        set { duration = value; }
    }

    /// <summary>
    /// The bolts are short (20 vertices), thin and fast-jittering, with a large, half-opacity glow.
    /// </summary>
    IEnumerator PlayEffectCoroutine() {
		int numBeams = 10;
		lightningEffects = new LightningEffect[numBeams];
		for (int i = 0; i < numBeams; i++) {
			lightningEffects[i] = new GameObject("LImpact", typeof(LightningEffect)).GetComponent<LightningEffect>();
			lightningEffects[i].width = 0.06f;
			lightningEffects[i].perturbation = 0.6f;
			lightningEffects[i].timeFactor = 12f;
			lightningEffects[i].numVertices = 20;
			lightningEffects[i].tintColor = tintColor;
			lightningEffects[i].numBranches = 0;
			lightningEffects[i].lineLengthFactor = 1;
            lightningEffects[i].glowSize = 4f;
			lightningEffects[i].glowOpacity = 0.5f;
		}

        // Because tLoop starts at 0, the first pass re-targets the bolts at once whenever
        // Time.time is already at least 0.05.
        float tLoop = 0.0f;
        float loopDuration = 0.05f;

		float t = 0.0f;

        if(OnEffectStart != null) {
            OnEffectStart();
        }
        if(OnEffectLoopBegin != null) {
            OnEffectLoopBegin();
        }

		while(effectActive) {
			if(Time.time - tLoop >= loopDuration) {
				for (int i = 0; i < numBeams; i++) {
					LightningEffect lightning = lightningEffects[i];

					lightning.StartPos = startPos;
					// The vertical range is 1.8× the horizontal one: with effectScale 1, x falls
					// in [-1, 1] and y in [-1.8, 1.8].
					float x = Random.Range(-effectScale, effectScale);
					float y = Random.Range(-effectScale*1.8f, effectScale*1.8f);
                    int s = 1;
                    if(wizard != null)
                    {
                        // Wizards not on the Left team mirror the burst by flipping both offsets.
                        s = wizard.team != WizardController.Team.Left ? -1 : 1;
                    }
					lightning.EndPos = new Vector2(startPos.x + s*x, startPos.y + s*y);
				}
				tLoop = Time.time;
			}
			t += Time.deltaTime;
			// With a duration above 0.01 the burst stops on its own; otherwise it
			// runs until EndEffect or deactivation.
			if(duration > 0.01f && t > duration) {
				break;
			}

			yield return null;
		}

		if(OnEffectLoopEnd != null) {
			OnEffectLoopEnd();
		}
        if(OnEffectEnd != null)
        {
            OnEffectEnd(this);
        }
        effectActive = false;
		DestroyEffect();
	}

	/// <summary>
	/// The bolts are switched off before destruction; each bolt's own OnDestroy then removes its
	/// line and particle objects.
	/// </summary>
	void DestroyEffect() {
		if (lightningEffects != null) {
			foreach (LightningEffect lightning in lightningEffects) {
				if (lightning == null) {
					continue;
				}
				lightning.effectActive = false;
				Destroy(lightning.gameObject);
			}
			lightningEffects = null;
		}
	}

    /// <summary>
    /// Only a burst with no usable duration can be ended here; timed bursts end by
    /// themselves.
    /// </summary>
    public void EndEffect()
    {
        if (!effectActive || duration > 0.01f)
        {
            return;
        }
        effectActive = false;
    }

    /// <summary>
    /// The coroutine creates the bolts before its first yield, so they already exist when this
    /// first runs after StartEffect.
    /// </summary>
    void Update() {
		if (lightningEffects != null) {
			foreach (LightningEffect lightning in lightningEffects) {
				lightning.effectActive = effectActive;
			}
		}
	}

	

	/// <summary>
	/// Each activation starts exactly one coroutine, because repeat calls are rejected while
	/// effectActive is set.
	/// </summary>
	public void StartEffect() {
        if (effectActive)
        {
            return;
        }
		effectActive = true;
		StartCoroutine(PlayEffectCoroutine());
	}

	void OnDestroy() {
		DestroyEffect();
	}

    public void DefaultSpeedUpAnimation()
    {
        
    }

    public void DoubleSpeedUpAnimation()
    {
        
    }

    public void TrippleSpeedUpAnimation()
    {
        
    }
}
