/*
 * Plays a GAF-animated effect through an Animator. Awake caches the attached WizardController and
 * Animator and sets the GAF sprite layer. StartEffect and EndEffect fire Animator triggers and
 * raise the matching events. Start then places and mirrors the effect once from StartPos, so
 * StartPos must be set before Start runs.
 */
using UnityEngine;
using System;
using P31.MiniJson;
using GAF.Core;

public class GafEffect : MonoBehaviour, IEffect
{
    #region Gaffs Parameters

    WizardController wizard;
	Animator animator;

    #endregion

    public event Action OnEffectStart;
	public event Action OnEffectLoopBegin;
	public event Action OnEffectLoopEnd;
	public event Action<IEffect> OnEffectEnd;
	public event Action<IEffect> OnEffectHitsTarget;

	#region Interface Implementation Variables

    [SerializeField] Vector2 effectOffset;

    Vector2 startPos;

	float duration;

	[SerializeField] string effectId;

    [SerializeField] float effectScale;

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

	void Awake()
	{
		wizard = GetComponent<WizardController>();

		animator = GetComponent<Animator>();

        GetComponent<GAFAnimator>().settings.spriteLayerName = "Forground";

    }

    public void StartEffect()
	{
		animator.SetTrigger("StartEffect");

		if(OnEffectStart != null)
			OnEffectStart();
	}

	/// <summary>
	/// OnEffectLoopEnd is raised before OnEffectEnd, so listeners see the loop close before the
	/// effect ends.
	/// </summary>
	public void EndEffect()
	{
		animator.SetTrigger("EndEffect");

		if(OnEffectLoopEnd != null)
			OnEffectLoopEnd();

		if(OnEffectEnd != null)
			OnEffectEnd(this);
	}

	/// <summary>
	/// Raises the event only and sets no Animator trigger, unlike StartEffect.
	/// </summary>
	public void DispatchEffectLoopBegin()
	{
		if(OnEffectLoopBegin != null)
			OnEffectLoopBegin();
	}

	/// <summary>
	/// Unlike EndEffect, this sends no trigger and skips OnEffectLoopEnd.
	/// </summary>
	public void DispatchEffectEnd()
	{
		if(OnEffectEnd != null)
			OnEffectEnd(this);
	}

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

	public Vector2 EndPos
	{
		get
		{
			// Always reports the zero vector and ignores assignments.
			return default(Vector2);
		}

		set
		{
		}
	}

	#endregion

	void Start()
	{
        int flip = 1;  // Flip Is required With Respect To X axis.

		// Right-team wizards always face left. Otherwise the side of the start point decides: x =
		// -3 gives flip 1 and x = 2 gives flip -1.
		if(wizard != null && wizard.team == WizardController.Team.Right)
            flip = -1;
        else
            flip = (startPos.x < 0) ? 1 : -1;

		// The x offset is mirrored with the effect, so it points the way the effect faces.
		transform.position = new Vector3(startPos.x + (effectOffset.x * flip), startPos.y + effectOffset.y, 0);

        float tempEffectScaleY;

        // The y scale uses the absolute value of effectScale, so a negative serialized scale
        // mirrors only along x. effectScale -2 with flip 1 gives scale (-2, 2, 1).
        if (Mathf.Sign(effectScale) == -1)
            tempEffectScaleY = effectScale * -1;
        else
            tempEffectScaleY = effectScale;
        transform.localScale = new Vector3(flip * effectScale, tempEffectScaleY, 1);
    }

	WizardController opponent;
	float startAngle;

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
