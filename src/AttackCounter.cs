/*
 * Drives an attack-counter display. changeCounterValue writes the counter number and shows or
 * hides each of its parts separately. displayText shows a popup above a wizard's chest bone, plays
 * its slide animation, and hides it again after one second through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class AttackCounter : MonoBehaviour
{


    public GameObject attackCounterObj;

    public Text attackCounterText;

    public Text attackText;

    public Image attackCounterInfinityImage;

    public Text selectTargetText;

    public bool isOnlyOne;

    public Animator counterAnimator;

    public Animator textAnimator;
    public GameObject AlreadySelectedTextObj;
    /// <summary>
    /// Each bool controls one element on its own. The number is written even when its text is
    /// hidden, and isOnlyOne only stores the flag passed in.
    /// </summary>
    public void changeCounterValue(int val, bool attackCounterObjBool, bool attackCounterTextBool, bool attackCounterInfinityImageBool,
                    bool selectTargetTextBool, bool isOnlyOneBool, bool attackTextBool)
    {
        attackCounterObj.SetActive(attackCounterObjBool);
        attackCounterText.text = val.ToString();

        attackCounterText.gameObject.SetActive(attackCounterTextBool);
        attackCounterInfinityImage.gameObject.SetActive(attackCounterInfinityImageBool);
        selectTargetText.gameObject.SetActive(selectTargetTextBool);
        attackText.gameObject.SetActive(attackTextBool);
        isOnlyOne = isOnlyOneBool;

    }

    public void displayText(Vector2 pos, WizardController wizard)
    {
        if (AlreadySelectedTextObj != null)
        {
            AlreadySelectedTextObj.SetActive(true);
            // Without a SkeletonAnimator, the popup keeps its previous position but is still shown
            // and animated.
            if (wizard.GetComponent<SkeletonAnimator>() != null)
            {
                var spawnPosBone = wizard.GetComponent<SkeletonAnimator>().skeleton.FindBone("ImpactChestFx");
                var spawnWorldPos = wizard.transform.TransformPoint(new Vector3(spawnPosBone.WorldX, spawnPosBone.WorldY));
                // Places the text 0.75 world units above the bone, at z 0.
                Vector3 text_Pos = new Vector3(spawnWorldPos.x, spawnWorldPos.y + 0.75f, 0);

                AlreadySelectedTextObj.transform.position = text_Pos;
            }
            TriggerAnimation("SlideUpwards", textAnimator);
            StartCoroutine(disableText(1));
        }
    }

    /// <summary>
    /// After waiting the given number of seconds, the popup object is deactivated.
    /// </summary>
    IEnumerator disableText(float time)
    {
        yield return new WaitForSeconds(time);
        AlreadySelectedTextObj.SetActive(false);
        yield return null;
    }
    /// <summary>
    /// If the animator is null, the trigger is skipped without error.
    /// </summary>
    public void TriggerAnimation(string param, Animator animator)
    {
        if (animator != null)
        {
            animator.SetTrigger(param);
        }

    }
}
