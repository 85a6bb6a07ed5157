/*
 * Stretches an object along x from StartPos toward EndPos and back, moving a connected object
 * along with it, using a DOTween sequence. Start places, scales, mirrors and rotates the effect
 * from values set before its first frame. StartEffect builds the sequence, and its completion
 * calls EndEffect, which raises OnEffectEnd and destroys the object when killEffect is set.
 */
using System;
using UnityEngine;
using DG.Tweening;

public partial class ExpansionEffect : MonoBehaviour, IEffect
{
    public Transform expansionObject;
    public Transform connectedObject;
    public float endOffset;

    private float duration;
    public string EffectId {
        get {
            return effectId;
        }
    }

    /// <summary>
    /// Duration mirrors lifeTime, the total time of the grow-and-return tween.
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

	public float effectScale;

	public float lifeTime = 2f;
    public bool killEffect = true;

	WizardController wizard;
	WizardController opponent;

    void Start()
    {
        transform.position = new Vector3(startPos.x, startPos.y, 0);

		if(effectScale != 0) {
			transform.localScale = Vector3.one * effectScale;
		}

		if(wizard != null) {
			Vector3 localScale = transform.localScale;
			localScale.x *= wizard.team == WizardController.Team.Left ? 1f : -1f;
			transform.localScale = localScale;
		}

		transform.eulerAngles = new Vector3(0f, 0f, startAngle);
    }

    public void StartEffect()
    {
        // Example: StartPos (0,0), EndPos (3,4) and endOffset 1 give a distance of 6, used both as
        // the target x scale and as the target local x position.
        float distance = Vector2.Distance(StartPos, EndPos) + endOffset;

        var mySeq = DOTween.Sequence();

		if (expansionObject != null) {
            // Each tween runs lifeTime/2 and plays twice as a yoyo, so it reaches distance and
            // returns to its start value over lifeTime; Join makes both run together.
            mySeq.Join(expansionObject.DOScaleX(distance, lifeTime/2f).SetLoops(2, LoopType.Yoyo));
		}

        if (connectedObject != null) {
            mySeq.Join(connectedObject.DOLocalMoveX(distance, lifeTime/2f).SetLoops(2, LoopType.Yoyo));
        }

        // The linear ease applies to the whole sequence; OnEffectStart comes from its start
        // callback and EndEffect from its completion, so the end follows the return half.
        mySeq.SetEase(Ease.Linear).Play().OnStart(()=> {
            if (OnEffectStart != null) {
                OnEffectStart();
            }
        }).OnComplete(()=> { EndEffect(); });
    }

    public void EndEffect()
    {
        if (OnEffectEnd != null) {
            OnEffectEnd((IEffect)this);
        }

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
