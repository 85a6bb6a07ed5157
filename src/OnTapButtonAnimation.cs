/*
 * Scales a UI object toward scaleValue while a pointer is held on it, then restores the scale
 * saved in Start. A press starts a coroutine and stores it so the release handler can stop it
 * before snapping back. The exit handler instead eases back to the saved scale if a press was
 * recorded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnTapButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
  
    public Vector3 scaleValue;
    /// <summary>
    /// Resting scale, captured once in Start; both restore paths return to it.
    /// </summary>
    private Vector3 currentScale;
    private bool isPressed;
    IEnumerator coroutine;

    public void Start()
    {
        currentScale = transform.localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.isPressed = true;
        
        coroutine = StartButtonScalDownAnimation();
        StartCoroutine(coroutine);
    }

    IEnumerator StartButtonScalDownAnimation()
    {
        float totaltime = 0.5f;
        // Starting at 0.2 of 0.5 makes the loop run about 0.3 seconds. Each Lerp starts from the
        // current scale, so with a 0.016 s frame the first step covers 0.216/0.5, about 43% of the
        // remaining distance.
        float currentTime = 0.2f;
        while (currentTime < totaltime)
        {
            currentTime += Time.deltaTime;
            Vector3 currentScaleValue = this.transform.localScale;
            this.transform.localScale = Vector3.Lerp(currentScaleValue,scaleValue, currentTime / totaltime);
            yield return true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopCoroutine(coroutine);
        gameObject.transform.localScale = currentScale;
        
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        iTween.Stop(this.transform.gameObject);
        // The flag is cleared so a second exit skips the animation.
        if (isPressed)
        {
            this.isPressed = false;
            StartCoroutine(StartExitAnimation());
        }
    }

    IEnumerator StartExitAnimation()
    {
        Vector3 target = currentScale;

        var totaltime = 0.5f;
        // Starting at 0.35 leaves about 0.15 seconds of easing back.
        float currentTime = 0.35f;
        while (currentTime < totaltime)
        {
            currentTime += Time.deltaTime;
            Vector3 currentScaleValue = this.transform.localScale;
            this.transform.localScale = Vector3.Lerp(currentScaleValue, target, currentTime / totaltime);
            yield return true;
        }

        yield return true;
    }

}
