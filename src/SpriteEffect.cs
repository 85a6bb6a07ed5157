/*
 * Plays a three-phase sprite animation (start, loop, end) on a SpriteRenderer that lives on its
 * own GameObject, running one coroutine per phase, each starting the next. StartEffect sets
 * effectActive and launches the start phase. Each phase resets the shared frame counters and swaps
 * currentSpriteList, then calls UpdateEffect every frame until the list runs out (canBreak) or
 * effectActive is cleared. If the following list is empty, effectActive is cleared, so the next
 * coroutine skips its frame loop and goes straight to its events and cleanup. OnDisable and
 * OnDestroy destroy the renderer early through KillEffect.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class SpriteEffect : MonoBehaviour, IEffect
{
    /// <summary>
    /// Applied to both axes; the x axis is also multiplied by flip.
    /// </summary>
    public float effectScale = 1.0f;

    /// <summary>
    /// Sprites per second; frameTime is 1 / frameRate, so 60 gives about 0.0167 s per sprite.
    /// </summary>
    public float frameRate = 60.0f;

    public string layerName = "Effects";

    public Sprite[] startSpriteList;
    public Sprite[] loopSpriteList;
    public Sprite[] endSpriteList;

    private Sprite[] currentSpriteList;

    public bool loop;
    public float duration;

    public int sortingOrder;
    public float angle;
    public Vector2 effectOffset;
    /// <summary>
    /// Set to -1 for a Right-team wizard, which mirrors both the x scale and the x offset.
    /// </summary>
    private float flip = 1.0f;
    private Vector2 startPos;

    [HideInInspector]
    public WizardController wizard;

    SpriteRenderer spriteRenderer;

    public float Duration
    {
        get
        {
            return this.duration;
        }
        set
        {
            this.duration = value;
        }
    }

    public event Action OnEffectStart;

    public event Action OnEffectLoopBegin;

    public event Action OnEffectLoopEnd;

    public event Action<IEffect> OnEffectEnd;

    public event Action<IEffect> OnEffectHitsTarget;

    /// <summary>
    /// Fetches the WizardController on the same object. It then assigns every sprite of the three
    /// lists in turn to a temporary renderer and destroys that renderer's GameObject, so nothing
    /// from this remains in the scene.
    /// </summary>
    void Awake()
    {
        wizard = GetComponent<WizardController>();

        SpriteRenderer sr = new GameObject("Effect", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

        Action<Sprite> assignSprite = delegate (Sprite spr)
        {
            sr.sprite = spr;
        };

        Array.ForEach(startSpriteList, assignSprite);
        Array.ForEach(loopSpriteList, assignSprite);
        Array.ForEach(endSpriteList, assignSprite);

        Destroy(sr.gameObject);
    }

    [SerializeField]
    string effectId;
    public string EffectId
    {
        get
        {
            return this.effectId;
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
            return default(Vector2);
        }

        set
        {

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
            return this.wizard;
        }

        set
        {
            this.wizard = value;
        }
    }
    public WizardController Opponent
    {
        get
        {
            return this.opponent;
        }

        set
        {
            this.opponent = value;
        }
    }

    bool effectActive = false;

    float startAngle;
    private WizardController opponent;

    private float lastFrameTime;
    private float frameTime;
    private int spriteId;
    private float time;
    private bool canBreak;

    /// <summary>
    /// Replaces any previous renderer with a fresh one, then steps through startSpriteList once
    /// without wrapping.
    /// </summary>
    IEnumerator StartEffectCoroutine()
    {
        if (spriteRenderer != null)
        {
            Destroy(spriteRenderer.gameObject);
        }
        spriteRenderer = new GameObject("Effect", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        spriteRenderer.sortingLayerName = layerName;

        if (wizard != null && wizard.team == WizardController.Team.Right)
        {
            flip = -1.0f;
        }

        lastFrameTime = 0;
        frameTime = 1f / frameRate;

        spriteId = 0;

        time = 0;

        canBreak = false;
        currentSpriteList = startSpriteList;

        // Exits after the last start frame (canBreak), at once if the start list is empty, or when
        // effectActive is cleared.
        while (effectActive)
        {
            if (startSpriteList.Length > 0)
            {
                if (canBreak == false)
                {
                    UpdateEffect();
                }
                else
                {
                    break;
                }
            }
            else
            { break; }

            time += Time.deltaTime;
            yield return null;
        }

        // With no loop sprites the effect is marked inactive here, so the loop and end coroutines
        // only raise their events and clean up.
        if (loopSpriteList == null || loopSpriteList.Length <= 0)
        { effectActive = false; }

        StartCoroutine(LoopEffectCoroutine());
    }

    IEnumerator LoopEffectCoroutine()
    {
        if (OnEffectLoopBegin != null) { OnEffectLoopBegin(); }

        lastFrameTime = 0;
        frameTime = 1f / frameRate;

        spriteId = 0;
        time = 0;

        canBreak = false;
        // Passes loop to UpdateEffect, so a looping effect wraps its frames and a non-looping one
        // plays the list once.
        currentSpriteList = loopSpriteList;
        while (effectActive)
        {
            if (loopSpriteList.Length > 0)
            {
                if (canBreak == false)
                {
                    UpdateEffect(loop);
                }
                else
                { break; }

            }
            time += Time.deltaTime;

            // Only a looping effect with duration above 0.01 s stops on time; for example,
            // duration 2 at 60 fps is about 120 frames. With duration 0 it runs until EndEffect
            // clears effectActive. The end coroutine then skips its frames, so no end sprites are
            // shown in that case.
            if (loop && duration > 0.01f && time > duration)
            { break; }
            yield return null;
        }

        if (OnEffectLoopEnd != null) { OnEffectLoopEnd(); }

        if (endSpriteList == null || endSpriteList.Length <= 0)
        { effectActive = false; }

        StartCoroutine(EndEffectCoroutine());
    }

    /// <summary>
    /// Plays endSpriteList once, then raises OnEffectEnd and destroys the renderer object.
    /// </summary>
    IEnumerator EndEffectCoroutine()
    {
        lastFrameTime = 0;
        frameTime = 1f / frameRate;

        spriteId = 0;

        time = 0;

        canBreak = false;
        currentSpriteList = endSpriteList;
        while (effectActive)
        {
            if (endSpriteList.Length > 0)
            {
                if (canBreak == true)
                {
                    break;
                }
                else
                {
                    UpdateEffect(false);
                }

            }
            time += Time.deltaTime;
            yield return null;
        }

        if (OnEffectEnd != null)
        { OnEffectEnd(this); }

        effectActive = false;

        if (spriteRenderer != null)
        {
            Destroy(spriteRenderer.gameObject);
        }
    }

    /// <summary>
    /// Advances spriteId once at least frameTime has passed since lastFrameTime. Without looping,
    /// reaching Length sets canBreak and returns without drawing, so the last frame shown is Length
    /// - 1. With looping the index wraps: with 4 sprites, 3 becomes 4 and then 0. Transform and
    /// sorting values are rewritten on every call, so field changes show on the next frame.
    /// </summary>
    private void UpdateEffect(bool loop = false)
    {
        if (Time.time - lastFrameTime >= frameTime)
        {
            spriteId++;
            if (loop == false)
            {
                if (spriteId == currentSpriteList.Length)
                {
                    canBreak = true;
                    return;
                }
            }
            spriteId = spriteId % currentSpriteList.Length;
            lastFrameTime = Time.time;
        }
        spriteRenderer.sortingLayerName = layerName;
        spriteRenderer.sortingOrder = sortingOrder;
        spriteRenderer.transform.localScale = new Vector3(flip * effectScale, effectScale, 1.00f);
        // The x offset is mirrored by flip, the y offset is not, and z is 0.
        spriteRenderer.transform.position = new Vector3(startPos.x + effectOffset.x * (flip * 1f), startPos.y + effectOffset.y);

        spriteRenderer.transform.eulerAngles = new Vector3(0, 0, angle);

        spriteRenderer.sprite = currentSpriteList[spriteId];
    }

    /// <summary>
    /// Only an active looping effect can be stopped here; non-looping effects finish by running out
    /// of frames.
    /// </summary>
    public void EndEffect()
    {
        if (effectActive == false)
        {
            return;
        }

        if (loop == false)
        {
            return;
        }

        effectActive = false;
    }

    /// <summary>
    /// Calls made while the effect is already active are ignored, so the coroutines are never
    /// stacked.
    /// </summary>
    public void StartEffect()
    {
        if (this.effectActive == true)
        {
            return;
        }

        this.effectActive = true;

        if (this.OnEffectStart != null)
        {
            this.OnEffectStart();
        }

        StartCoroutine(StartEffectCoroutine());
    }

    /// <summary>
    /// effectActive is cleared only when a renderer exists. Clearing it makes any running phase
    /// coroutine exit its loop on its next step.
    /// </summary>
    private void KillEffect()
    {
        if (spriteRenderer != null)
        {
            Destroy(spriteRenderer.gameObject);
            spriteRenderer = null;
            effectActive = false;
        }
    }

    private void OnDisable()
    {
        KillEffect();
    }

    private void OnDestroy()
    {
        KillEffect();
    }

    /// <summary>
    /// Sets alpha to startAlpha, then changes it by (endAlpha - startAlpha) / alphaDuration per
    /// second. For example, 0 to 1 over 1 s adds Time.deltaTime each frame, and the loop runs while
    /// alpha is at or below endAlpha.
    /// </summary>
    IEnumerator StartAlphaCoroutine(SpriteRenderer renderer, float startAlpha, float endAlpha = 1f, float alphaDuration = 1f)
    {
        Color color = renderer.color;
        color.a = startAlpha;
        renderer.color = color;

        float veocity = (endAlpha - startAlpha) / alphaDuration;

        while (color.a <= endAlpha)
        {
            color.a = color.a + veocity * Time.deltaTime;
            renderer.color = color;
            yield return null;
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
