/*
 * Draws a beam from StartPos toward EndPos with a LineRenderer in three chained coroutines: it
 * grows showing beamStartSpriteList, loops beamRunSpriteList near full length, then shrinks
 * showing beamEndSpriteList. StartEffect sets effectActive and effectLooping and starts the grow
 * phase. EndEffect only clears effectLooping, and the running phase moves on at its next frame.
 * lineLengthFactor is the share of the distance drawn, and UpdateBeam turns it and currentSpriteId
 * into line points and a texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class BeamEffect : MonoBehaviour, IEffect
{
    #region Public Variables
    public float width;
    public Vector2 offset;
    public Texture[] beamStartSpriteList;
    public Texture[] beamRunSpriteList;
    public Texture[] beamEndSpriteList;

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
    #endregion

    #region IEffect driven
    float duration;
    public float Duration {
        get {
            return duration;
        }
        set {
            duration = value;
        }
    }
    [SerializeField]
    string effectId;
    public string EffectId {
        get {
            return effectId;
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
    public event Action OnEffectStart;      // Call before beamStart
    public event Action OnEffectLoopBegin;  // Call after beamStart finished but before beamRun
    public event Action OnEffectLoopEnd;    // Call before beamEnd
    public event Action<IEffect> OnEffectEnd;   // Call after beamEnd finished
    public event Action<IEffect> OnEffectHitsTarget;    // Call when beamRun begins
    #endregion

    #region IEffect not driven
    float startAngle;
    Vector2 startPos;
    Vector2 endPos;
    #endregion

    private LineRenderer line;

    public BeamEffectType type = BeamEffectType.Reveal;
    public enum BeamEffectType
    {
        Stretch,
        Reveal
    }

    bool effectActive;
    bool effectLooping;
    float lineLengthFactor;
    public Vector2 actualEndPos;

    int currentSpriteId;
    Texture[] currentBeamSpriteList;

    WizardController wizard;
    WizardController opponent;

    void Awake()
    {
        // The line sits on its own new GameObject named BEAM, and the material is copied so
        // texture changes here leave the shared asset untouched.
        line = new GameObject("BEAM", typeof(LineRenderer)).GetComponent<LineRenderer>();
        line.SetVertexCount(2);
        Material material = Resources.Load("Materials/BeamMaterial") as Material;
        line.material = Instantiate(material);
        line.sortingLayerName = "Effects";

        line.enabled = false;

        // A width of 0 leaves the LineRenderer's default width.
        if(width != 0) {
            line.SetWidth(width, width);
        }
    }

    void UpdateBeam() {
        // Example: startPos (0,0), endPos (10,0) and lineLengthFactor 0.5 give actualEndPos (5,0);
        // only the start point gets offset, with its x mirrored for a non-Left wizard.
        Vector2 dir = endPos - startPos;
        float dirLength = dir.magnitude;
        dir.Normalize();

        int flip = 1;
        if(Wizard != null) {
            flip = (Wizard.team == WizardController.Team.Left ? 1 : -1);
        }
        actualEndPos = startPos + dir * dirLength * lineLengthFactor;
        line.SetPosition(0, new Vector3(startPos.x + offset.x * flip, startPos.y + offset.y, 0));
        line.SetPosition(1, new Vector3(actualEndPos.x, actualEndPos.y, 0));

        // Clamping keeps the texture lookup inside the current list whatever index a phase
        // computed.
        if(currentSpriteId < 0) {
            currentSpriteId = 0;
        }
        else if(currentSpriteId > currentBeamSpriteList.Length - 1) {
            currentSpriteId = currentBeamSpriteList.Length - 1;
        }

        line.material.mainTexture = currentBeamSpriteList[currentSpriteId];

        // Reveal scales the texture's x by the drawn share so it is uncovered rather than
        // squeezed; in the example above scaleX is 5 / 10 = 0.5, while Stretch fits the whole
        // texture to the drawn length.
        if(type == BeamEffectType.Reveal) {
            float actualEndPosMagnitude = Vector2.Distance(startPos, actualEndPos);
            float endPosMagnitude = Vector2.Distance(startPos, endPos);
            float scaleX = actualEndPosMagnitude / endPosMagnitude;
            line.material.mainTextureScale = new Vector2(scaleX, 1);
        }
        else{
            line.material.mainTextureScale = new Vector2(1, 1);
        }
    }

    IEnumerator StartBeamCoroutine() {
        line.enabled = true;
        const float startSpeed = 3f;
        currentBeamSpriteList = beamStartSpriteList;
        // Growing at 3 per second from 0 reaches the 0.98 cap in about a third of a second; if
        // effectLooping is cleared first, the loop exits early and the run and shrink phases still
        // follow.
        while(effectLooping) {
            lineLengthFactor += startSpeed * Time.deltaTime;

            if(lineLengthFactor > 0.98f) {
                lineLengthFactor = 0.98f;
                break;
            }

            // Example: 8 start sprites and lineLengthFactor 0.5 show index 4.
            currentSpriteId = (int)(lineLengthFactor * beamStartSpriteList.Length);
            UpdateBeam();

            yield return null;
        }

        if(OnEffectLoopBegin != null) {
            OnEffectLoopBegin();
        }

        StartCoroutine(PlayBeamCoroutine());
    }

    IEnumerator PlayBeamCoroutine() {
        line.enabled = true;
        float time = 0;
        float spriteSwitchTime = 0;
        currentBeamSpriteList = beamRunSpriteList;
        currentSpriteId = 0;

        // This fires once, at the start of the run phase, even when the grow phase ended early.
        if(OnEffectHitsTarget != null) {
            OnEffectHitsTarget((IEffect)this);
        }

        while(effectLooping) {
            time += Time.deltaTime;

            spriteSwitchTime += Time.deltaTime;
            // The run sprite advances after more than 0.05 s and wraps by modulo, so with 4
            // sprites index 3 returns to 0.
            if(spriteSwitchTime > 0.05f) {
                spriteSwitchTime = 0f;
                currentSpriteId++;
                currentSpriteId %= beamRunSpriteList.Length;
            }

            UpdateBeam();

            yield return null;
        }

        if(OnEffectLoopEnd != null) {
            OnEffectLoopEnd();
        }
        StartCoroutine(EndBeamCoroutine());
    }

    IEnumerator EndBeamCoroutine() {
        currentBeamSpriteList = beamEndSpriteList;

        while(true) {
            // Shrinking at 3 per second, sprites follow the share already removed:
            // lineLengthFactor 0.98 gives index 0, and 0.5 with 8 sprites gives 4.
            lineLengthFactor -= 3f * Time.deltaTime;

            currentSpriteId = (int)((1 - lineLengthFactor) * beamEndSpriteList.Length);

            // The break comes before UpdateBeam, so the last drawn frame still has a factor of at
            // least 0.05 before the line is hidden.
            if(lineLengthFactor < 0.05f) {
                break;
            }

            UpdateBeam();

            yield return null;
        }

        line.enabled = false;

        // StartEffect stays ignored until this point, after the shrink phase has fully finished.
        effectActive = false;
        IEffect iEffect = (IEffect)this;
        if(OnEffectEnd != null) {
            OnEffectEnd(iEffect);
        }
    }


    public void EndEffect()
    {
        if(!effectLooping) {
            return;
        }
        effectLooping = false;
    }

    public void StartEffect()
    {
        // A second call while the beam is active is ignored, so only one phase chain runs at a
        // time.
        if(effectActive) {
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
