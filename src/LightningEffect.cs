/*
 * Draws an animated 2D lightning bolt from StartPos toward EndPos as a LineRenderer with a
 * particle glow along it, both created lazily in Update and destroyed whenever the effect is
 * inactive. StartEffect raises the looping and active flags and starts three chained coroutines:
 * one grows lineLengthFactor to 0.95, one waits until EndEffect clears the looping flag, and one
 * shrinks the factor below 0.05 before disabling the line, clearing effectActive and raising
 * OnEffectEnd. Each frame, vertices and particles are pushed sideways by fractal noise under a
 * sine envelope. Child branches are instances of this same class, copy the parent's active flag
 * and get their endpoints from the parent every frame.
 */
using UnityEngine;
using System.Collections;

public class LightningEffect : MonoBehaviour, IEffect {

	LineRenderer line;
	ParticleSystem particleEffect;

	ParticleSystem.Particle[] particles;

	Material lineMat;
	Material particleMat;

	public float perturbation = 0.4f;
	public float width = 0.1f;
	public float timeFactor = 1;
	public int numVertices = 100;

	public Color tintColor = Color.white;

	public int numBranches;
	public float branchStart = 0.4f;
	public float branchInterval = 0.8f;
	public float branchSpread = 1f;
	public float glowSize = 1;
	public float glowOpacity = 1;

	public bool effectActive;

	private bool effectLooping;

	public float lineLengthFactor;

	LightningEffect[] branches;
	float[] branchStartPositions;

	[SerializeField]
	private string effectId;
    public string EffectId { get { return effectId; } }

    private float duration = 0.0f;
    public float Duration
    {
        get { return duration; }
        set { duration = value; }
    }


    private WizardController wizard;
    public WizardController Wizard
    {
        get { return wizard; }
        set { wizard = value; }
    }

    private WizardController opponent;
    public WizardController Opponent
    {
        get { return opponent; }
        set { opponent = value; }
    }

    /// <summary>
    /// Starting with an empty array rather than null means the first active frame with numBranches
    /// 0 matches the length check in Update and builds no branches.
    /// </summary>
    public LightningEffect() {
		branches = new LightningEffect[0];
	}

	/// <summary>
	/// Each branch gets one attachment fraction between branchStart and 1 of the parent's length;
	/// it is redrawn only when branches are rebuilt, so branches stay put between frames.
	/// </summary>
	void CalcBranchStart() {
		branchStartPositions = new float[branches.Length];
		for (int i = 0; i < branchStartPositions.Length; i++) {
			branchStartPositions[i] = Random.Range(branchStart , 1f);
		}
	}

	/// <summary>
	/// After this, branches is null, so the next active Update rebuilds the branches. Once Unity
	/// finishes destroying the line and particle objects, their null checks in Update recreate
	/// them.
	/// </summary>
	void DestroyEffect() {
		if (line != null) {
			Destroy(line.gameObject);
		}
		if (particleEffect != null) {
			Destroy(particleEffect.gameObject);
		}

		if (branches != null) {
			foreach (LightningEffect branch in branches) {
				if (branch != null) {
					Destroy(branch.gameObject);
				}
			}
			branches = null;
		}
	}
	void OnDestroy() {
		DestroyEffect();
	}
	/// <summary>
	/// Only applies when this GameObject also has a WizardController; a dead wizard goes through
	/// EndEffect, so the bolt fades out rather than vanishing.
	/// </summary>
	void DestroyIfDead() {
		WizardController controller = GetComponent<WizardController>();
		if (controller == null) {
			return;
		}
		if (effectActive && controller.IsDead) {
			EndEffect();
		}
	}

	void Update()
    {
		DestroyIfDead();

		// The flag is pushed to the branches before the inactive early return, so branches tear
		// themselves down in the same frames as the parent.
		if (branches != null) {
			foreach (LightningEffect branch in branches) {
				branch.effectActive = effectActive;
			}
		}

		if(!effectActive) {
			DestroyEffect();
			return;
		}
		if(line == null) {
			GameObject lineObj = new GameObject("Line", typeof(LineRenderer));
			line = lineObj.GetComponent<LineRenderer>();
			// Each effect works on its own copy of the material, so the tint set every frame does
			// not change the shared asset.
			lineMat = Material.Instantiate( Resources.Load<Material>("Effects/LightningEffect/LightningMaterial") );
			line.material = lineMat;
			line.sortingLayerName = "Effects";
		}
		if(particleEffect == null) {
			GameObject particleObj = new GameObject("Particles", typeof(ParticleSystem));
			particleEffect = particleObj.GetComponent<ParticleSystem>();
			particleMat = Material.Instantiate( Resources.Load<Material>("Effects/LightningEffect/LightningGlowMaterial") );
			ParticleSystemRenderer r = particleEffect.GetComponent<ParticleSystemRenderer>();
			r.material = particleMat;
			r.sortingLayerName = "Effects";

			// An emission rate of zero and a disabled shape keep the system from spawning anything
			// itself; particles are emitted once by hand below and then moved every frame.
			var emission = particleEffect.emission;
			var legacy    = emission.rate;
			legacy.mode      = ParticleSystemCurveMode.Constant;
			legacy.constantMax = 0;
			legacy.constantMin = 0;
			emission.rate = legacy;

			var shape = particleEffect.shape;
			shape.enabled = false;

		}

		line.SetWidth(width, width);
		line.SetVertexCount(numVertices);
		lineMat.SetColor("_TintColor", tintColor);
		particleMat.SetColor("_TintColor", new Color(tintColor.r, tintColor.g, tintColor.b, tintColor.a * 0.1f * glowOpacity));
		// 1.5 glow particles per vertex, truncated: 100 vertices give 150 particles, 15 give 22.
		int particleCount = (int)((float)numVertices * 1.5f);
		// Clear then Emit leaves exactly particleCount live particles, which GetParticles copies
		// into the buffer; this runs again only when the count changes.
		if (particles == null || particles.Length != particleCount) {
			particles = new ParticleSystem.Particle[particleCount];
			particleEffect.Clear();
			particleEffect.Emit(particleCount);
			particleEffect.GetParticles(particles);
			for (int i = 0; i < particleCount; i++) {
				var particle = particles[i];
				particle.startSize = width * 10;
				particle.startLifetime = -1;
				particle.position = new Vector3();
				particles[i] = particle;
			}
		}

		// Rebuilt branches are thinner (0.8×) and more jittery (1.2× perturbation and time
		// factor), have no sub-branches and use their full length.
		if (branches == null || branches.Length != numBranches) {
			if (branches != null) {
				foreach (LightningEffect branch in branches) {
					Destroy(branch.gameObject);
				}
			}
			branches = new LightningEffect[numBranches];
			for (int i = 0; i < numBranches; i++) {
				branches[i] = new GameObject("Branch", typeof(LightningEffect)).GetComponent<LightningEffect>();
				branches[i].width = width * 0.8f;
				branches[i].perturbation = perturbation * 1.2f;
				branches[i].timeFactor = timeFactor * 1.2f;
				branches[i].numVertices = numVertices;
				branches[i].tintColor = tintColor;
				branches[i].numBranches = 0;
				branches[i].lineLengthFactor = 1;
				branches[i].transform.SetParent(transform);
			}
			CalcBranchStart();
		}

		// Length is scaled by lineLengthFactor, which is how the coroutines grow and shrink the
		// bolt. Crossing with +Z gives the in-plane perpendicular: direction (1,0) yields (0,-1).
		Vector2 direction = endPos - startPos;
		float length = direction.magnitude * lineLengthFactor;
		direction.Normalize();
		Vector3 cross = Vector3.Cross(new Vector3(direction.x, direction.y), new Vector3(0, 0, 1));
		Vector2 crossDirection = new Vector2(cross.x, cross.y);

		// Longer bolts wobble more: a length of 10 gives 0.2 + 0.8 = 1.0.
		float perturbationFactor = 0.2f + length*0.08f;

		Vector2 pos = startPos;
		// n runs from 0 to (numVertices-1)/numVertices. The envelope sin(1.57n) is 0 at the start
		// and nearly 1 at the far end (about 0.707 at n = 0.5), so the start stays pinned and the
		// tip moves most.
		for (int i = 0; i < numVertices; i++) {
			float n = (float)(i) / (float)numVertices;
			pos = startPos + n * length * direction;
			pos += perturbationFactor * crossDirection * perturbation *
				   Mathf.Sin(3.14f * n*0.5f) * Noise2D.Fbm(new Vector2(n,Time.time*timeFactor));
			line.SetPosition(i, new Vector3(pos.x, pos.y, 0));
		}

		// Particles use the same offset formula so the glow follows the line; the point is
		// converted into the particle object's local space before it is assigned.
		for (int i = 0; i < particleCount; i++) {
			float n = (float)(i) / (float)particleCount;
			Vector2 p = startPos + n * length * direction;
			float t = Mathf.Sin(3.14f * n*0.5f);
			p += perturbationFactor * crossDirection * perturbation *
				t * Noise2D.Fbm(new Vector2(n,Time.time*timeFactor));
			var particle = particles[i];
			particle.position = particleEffect.transform.InverseTransformPoint(p);
			// Size is a base width term plus an envelope term plus a slower noise term, then
			// scaled by perturbationFactor and glowSize.
			particle.startSize = t * width * 10 + width*2f + width*10f * Noise2D.Noise(new Vector2(n, Time.time * timeFactor/2));
			particle.startSize *= perturbationFactor * glowSize;
			particles[i] = particle;
		}

		// A branch starts on the parent's displaced curve at bPos and ends 0.35 further along,
		// clamped to 1. Its sideways spread is redrawn every frame, so branch tips flicker.
		for (int itBranch = 0; itBranch < branches.Length; itBranch++) {
			LightningEffect branch = branches[itBranch];

			float bPos = branchStartPositions[itBranch];

			Vector2 startPos = this.startPos + bPos * length * direction;

			startPos += perturbationFactor * crossDirection * perturbation *
				Mathf.Sin(3.14f * bPos*0.5f) * Noise2D.Fbm(new Vector2(bPos,Time.time*timeFactor));
			
			branch.startPos = startPos;
			branch.endPos = this.startPos +  Mathf.Min(1, bPos + 0.35f) * length * direction;
			branch.endPos += crossDirection * Random.Range(-branchSpread, branchSpread);
		}

		particleEffect.SetParticles(particles, particleCount);

	}

    public event System.Action OnEffectStart;
    public event System.Action OnEffectLoopBegin;
    public event System.Action OnEffectLoopEnd;
    public event System.Action<IEffect> OnEffectEnd;
    public event System.Action<IEffect> OnEffectHitsTarget;

    private Vector2 startPos = new Vector2(0, 0);
    public Vector2 StartPos { get { return startPos; } set { startPos = value; } }

    private Vector2 endPos = new Vector2(0, 1);
    public Vector2 EndPos { get { return endPos; } set { endPos = value; } }

    private float startAngle;
    public float StartAngle { get { return startAngle; } set { startAngle = value; } }

    /// <summary>
    /// Grows at 3 per second, so going from 0 to 0.95 takes about 0.32 s. If EndEffect comes first,
    /// the loop exits early, OnEffectLoopBegin still fires and the play coroutine passes straight
    /// through.
    /// </summary>
    IEnumerator StartBeamCoroutine() {
		while (effectLooping) {
			lineLengthFactor += 3f * Time.deltaTime;
			if (lineLengthFactor > 0.95f) {
				lineLengthFactor = 0.95f;
				break;
			}
			yield return null;
		}
        if (OnEffectLoopBegin != null) { OnEffectLoopBegin(); }
        StartCoroutine(PlayBeamCoroutine());
	}

	IEnumerator PlayBeamCoroutine() {

		while (effectLooping) {
			yield return null;
		}
        if (OnEffectLoopEnd != null) { OnEffectLoopEnd(); }

        StartCoroutine(EndBeamCoroutine());
	}

	/// <summary>
	/// Runs whatever the looping flag is; shrinking from 0.95 below 0.05 takes about 0.3 s.
	/// </summary>
	IEnumerator EndBeamCoroutine() {
		while (true) {
			lineLengthFactor -= 3f * Time.deltaTime;
			if (lineLengthFactor < 0.05f) {
				break;
			}
			yield return null;
		}
        line.enabled = false;
		effectActive = false;
		if (OnEffectEnd != null) {
			OnEffectEnd(this);
		}
	}

	/// <summary>
	/// Clearing this flag is all that is needed, because PlayBeamCoroutine polls it and moves on to
	/// the fade-out.
	/// </summary>
	public void EndEffect() {
		if (!effectLooping) {
			return;
		}
		Debug.Log("EndEffect");
		effectLooping = false;
	}

	/// <summary>
	/// Calls are ignored until EndBeamCoroutine clears effectActive, so a restart during the
	/// fade-out does nothing.
	/// </summary>
	public void StartEffect() {
        if (effectActive)
        {
            return;
        }
        effectLooping = true;
		effectActive = true;

        if(OnEffectStart != null) {
            OnEffectStart();
        }

		
		StartCoroutine(StartBeamCoroutine());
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
