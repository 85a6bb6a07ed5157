/*
 * Positions, scales, mirrors and rotates an effect object at its first frame, then keeps it alive
 * for a fixed lifetime. StartEffect runs a coroutine that raises OnEffectStart, waits lifeTime
 * seconds and calls EndEffect. EndEffect raises OnEffectEnd and, when killEffect is set, destroys
 * the object. StartPos, Wizard and StartAngle are read in Unity's Start, which runs before the
 * object's first frame rather than during Instantiate, so callers can set them right after
 * creating it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AnimatorEffect : MonoBehaviour, IEffect
{
    private float duration;
    public string EffectId {
        get {
            return effectId;
        }
    }
    /// <summary>
    /// Reading or writing Duration keeps the backing field equal to lifeTime, the value StartEffect
    /// actually waits on.
    /// </summary>
    public float Duration {
        get {
            return duration = lifeTime;
        }
        set {
            duration = lifeTime = value;
        }
    }
    public Vector2 StartPos {
        get {
            return startPos;
        }
        set {
            startPos = value;
        }
    }
    public Vector2 EndPos {
        get {
            return endPos;
        }
        set {
            endPos = value;
        }
    }
    public float StartAngle {
        get {
            return startAngle;
        }
        set {
            startAngle = value;
        }
    }
	public WizardController Wizard {
		get {
			return wizard;
		}
		set {
			wizard = value;
		}
	}
    public WizardController Opponent {
		get {
			return opponent;
		}
		set {
			opponent = value;
		}
	}
    public event Action OnEffectStart;
    public event Action OnEffectLoopBegin;  // None
    public event Action OnEffectLoopEnd;    // None
    public event Action<IEffect> OnEffectEnd;   // OnComplete
    public event Action<IEffect> OnEffectHitsTarget;

    [SerializeField]
    string effectId;

    float startAngle;
    Vector2 startPos;
    Vector2 endPos;

    [SerializeField]
    Vector2 effectOffset;

    [SerializeField]
    float effectScale;

    [SerializeField]
    float lifeTime = 2f;
    public bool killEffect = true;

    WizardController wizard;
	WizardController opponent;

    void Start()
    {
        // startPos comes from StartPos and effectOffset from the inspector; the effect is placed
        // in the z = 0 plane.
        transform.position = new Vector3(startPos.x + effectOffset.x, startPos.y + effectOffset.y, 0);

        // An effectScale of 0, the field's default, keeps the prefab's own scale.
        if(effectScale != 0) {
            transform.localScale = Vector3.one * effectScale;
        }

        // Mirroring on x makes the effect face away from the caster; Left keeps its scale, any other
        // team is flipped.
        if (wizard != null) {
            Vector3 localScale = transform.localScale;
            localScale.x *= wizard.team == WizardController.Team.Left ? 1f : -1f;
            transform.localScale = localScale;
        }

        transform.eulerAngles = new Vector3(0f, 0f, startAngle);
    }

    public void StartEffect()
    {
        // lifeTime is passed in when the coroutine starts, so changing Duration afterwards does
        // not shorten or extend a running effect.
        StartCoroutine(StartEffectCoroutine(lifeTime));
    }

    IEnumerator StartEffectCoroutine(float waitTime)
    {
        if (OnEffectStart != null) {
            OnEffectStart();
        }

        // WaitForSeconds uses scaled time, so the lifetime stretches or shrinks with
        // Time.timeScale.
        yield return new WaitForSeconds(waitTime);

        EndEffect();
    }

    public void EndEffect()
    {
        if (OnEffectEnd != null) {
            OnEffectEnd((IEffect)this);
        }

        // With killEffect false the object survives here, though EffectManager still destroys the
        // effects it tracks when OnEffectEnd fires.
        if (killEffect) {
            KillEffect();
        }
    }

    void OnDisable()
    {
        KillEffect();
    }

    void OnDestroy()
    {
        KillEffect();
    }

    private void KillEffect()
    {
        Destroy(gameObject);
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
