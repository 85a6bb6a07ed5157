/*
 * Places a particle effect at a start position plus offset, mirrors it for the owning wizard's
 * team, plays its particle systems for a set lifetime, then stops them, raises end events and
 * destroys itself. Awake gathers the systems, Start positions and flips the object, and
 * StartEffect runs a coroutine that plays, waits and calls EndEffect. With killEffect set, ending
 * detaches the systems so their particles can finish and may spawn nextEffect with the same start
 * position and wizard. Disabling or destroying the object only destroys it, without detaching or
 * chaining.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public partial class ParticleEffect : MonoBehaviour, IEffect
{
    [SerializeField] private float lifeTime = 2;
    [SerializeField] private float effectScale;
    [SerializeField] private string effectId;
    [SerializeField] private Vector2 effectOffset;
    public FlippingPolicy flippingPolicy;
    public GameObject nextEffect;
    public bool killEffect = true;
    public bool dontKillChildrens = true;

    private float duration;
    private float startAngle;
    private Vector2 startPos;
    private Vector2 endPos;
    private WizardController wizard;
    private WizardController opponent;
    private List<ParticleSystem> particleSystems;
    
    public event Action OnEffectStart;
    public event Action OnEffectLoopBegin;
    public event Action OnEffectLoopEnd;
    public event Action<IEffect> OnEffectEnd;
    public event Action<IEffect> OnEffectHitsTarget;

    public enum FlippingPolicy
    {
        Self,
        Parent
    }

    public string EffectId => effectId;
    /// <summary>
    /// Reading copies lifeTime into duration, so the getter always returns lifeTime; the setter
    /// writes both fields.
    /// </summary>
    public float Duration { get => duration = lifeTime; set => duration = lifeTime = value; }
    public Vector2 StartPos { get => startPos; set => startPos = value; }
    public Vector2 EndPos { get => endPos; set => endPos = value; }
    public float StartAngle { get => startAngle; set => startAngle = value; }
    public WizardController Wizard { get => wizard; set => wizard = value; }
    public WizardController Opponent { get => opponent; set => opponent = value; }

    void Awake()
    {
        // Gathered once here; the list can include a ParticleSystem on this object itself.
        particleSystems = GetComponentsInChildren<ParticleSystem>().ToList();
    }

    void Start()
    {
        // startPos must be set before Unity runs Start, as the chained effect below does right
        // after Instantiate; z is forced to 0.
        transform.position = new Vector3(startPos.x + effectOffset.x, startPos.y + effectOffset.y, 0);

        if (wizard != null)
        {
            // Self flips each system's own scale; Parent flips this transform once and the
            // children inherit it.
            if (flippingPolicy == FlippingPolicy.Self)
            {
                if (particleSystems != null)
                {
                    foreach (ParticleSystem particleSystem in particleSystems)
                    {
                        if (particleSystem != null)
                        {
                            Vector3 scale = particleSystem.transform.localScale;
                            // Mirroring is done with a negative x scale: Left keeps the authored
                            // direction and any other team is flipped.
                            scale.x *= (wizard.team == WizardController.Team.Left) ? 1 : -1;
                            particleSystem.transform.localScale = scale;
                        }
                    }
                }

                // The angle is negated along with the scale so the rotation mirrors too, e.g. 30
                // becomes -30 for a non-Left team.
                startAngle *= (wizard.team == WizardController.Team.Left) ? 1 : -1;
            }
            else if(flippingPolicy == FlippingPolicy.Parent)
            {
                Vector3 scale = transform.localScale;
                scale.x *= (wizard.team == WizardController.Team.Left) ? 1 : -1;
                transform.localScale = scale;
            }
        }

        // With no wizard the angle is applied unflipped.
        transform.eulerAngles = new Vector3(0, 0, startAngle);
    }

    public void StartEffect()
    {
        // lifeTime is read now, so a later Duration change does not alter a wait already running.
        StartCoroutine(StartEffectCoroutine(lifeTime));
    }

    IEnumerator StartEffectCoroutine(float waitTime)
    {
        if(particleSystems != null)
        {
            foreach(ParticleSystem particleSystem in particleSystems)
            {
                if(particleSystem != null)
                {
                    particleSystem.Play();
                }
            }
        }

        if(OnEffectStart != null)
        {
            OnEffectStart();
        }

        yield return new WaitForSeconds(waitTime);

        EndEffect();
    }

    public void EndEffect()
    {
        if(particleSystems != null)
        {
            foreach(ParticleSystem particleSystem in particleSystems)
            {
                if (particleSystem != null)
                {
                    particleSystem.Stop();
                }
            }
        }

        // Loop end is raised before end; OnEffectEnd passes this so listeners can tell which
        // effect finished.
        if (OnEffectLoopEnd != null)
        {
            OnEffectLoopEnd();
        }

        if(OnEffectEnd != null)
        {
            OnEffectEnd(this);
        }

        // Without killEffect the object stays alive with its systems stopped.
        if (killEffect)
        {
            KillEffect(true);
        }
    }

    public void DispatchEffectLoopBegin()
    {
        if(OnEffectLoopBegin != null)
        {
            OnEffectLoopBegin();
        }
    }

    /// <summary>
    /// Raises the end event only; nothing is stopped or destroyed.
    /// </summary>
    public void DispatchEffectEnd()
    {
        if(OnEffectEnd != null)
        {
            OnEffectEnd(this);
        }
    }

    private void OnDisable()
    {
        // endEffect is false here, so no detaching and no next effect.
        KillEffect();
    }

    private void OnDestroy()
    {
        KillEffect();
    }

    private void KillEffect(bool endEffect = false)
    {
        if (endEffect)
        {
            if (dontKillChildrens && particleSystems != null)
            {
                foreach (ParticleSystem particleSystem in particleSystems)
                {
                    if (particleSystem != null)
                    {
                        // No new particles are emitted, while ones already alive keep moving.
                        particleSystem.enableEmission = false;
                        Vector3 scale = particleSystem.transform.localScale;
                        particleSystem.transform.SetParent(null);
                        // Restoring the saved local scale after detaching drops any scale
                        // inherited from this object.
                        particleSystem.transform.localScale = scale;
                        // The detached system outlives this object and is removed after its own
                        // duration.
                        Destroy(particleSystem.gameObject, particleSystem.duration);
                    }
                }
            }

            if (nextEffect != null)
            {
                // Only startPos and wizard are passed on; angle, end position and opponent keep
                // the prefab's values.
                ParticleEffect particleEffect = Instantiate(nextEffect).GetComponent<ParticleEffect>();
                particleEffect.StartPos = startPos;
                particleEffect.Wizard = wizard;
                particleEffect.StartEffect();
            }
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// These have empty bodies, so calls to them change nothing here.
    /// </summary>
    public void DefaultSpeedUpAnimation() { }
    public void DoubleSpeedUpAnimation() { }
    public void TrippleSpeedUpAnimation() { }
}
