/*
 * Shows one tutorial dialogue box and handles the tap that closes it. SetData fills the text,
 * layout, position and character image from a step, and stores four flags. ButtonAction reads
 * those flags to decide whether the step is marked completed and what follows removal: opening the
 * next dialogue through ShowNextStep, switching to the map, or raising onCallBack. A follow-up
 * view receives this view's onCallBack subscribers, so the callback is passed along the chain.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialogueView : MonoBehaviour 
{
	public Transform parent;
	public Transform boxSize;
	public Image characterImage;
	public Text descriptionText;
	public AudioSource audioSource;
	public Animator tutorialAnimator;
	public Button tapAnywhere;

	public bool _changeScene;
	public bool _needToTriggerNext;
	public bool _needToCompleteBefore;
	public bool _noStepCompletion;


	/// <summary>
	/// Raised only from Remove, and only when neither a next step nor a scene change applies; the
	/// path without an animator never raises it.
	/// </summary>
	public event Action onCallBack;


	public void SetData(TutorialStep step, bool changeScene = false, bool needToTriggerNext = false, bool needToCompleteBefore = false, bool noStepCompletion = false, bool dontBringUp = false)
	{
			
		// dontBringUp selects the "Pop" trigger instead of "Up"; with no animator, neither trigger
		// is set.
		if (tutorialAnimator != null && !dontBringUp) {
			tutorialAnimator.SetTrigger ("Up");
		} else if (tutorialAnimator != null) 
		{
			if (dontBringUp) {
				tutorialAnimator.SetTrigger ("Pop");
			}
		}

		descriptionText.text = LocalizationManager.Instance.GetText(step.localizationKey);
		// Line spacing depends on the language: ru, tr and fr use 0.7, ko and ja use 1, and all
		// others use 0.6.
		if(LocalizationManager.Instance.GetCurrentLanguage() == "ru") {
			descriptionText.lineSpacing = 0.7f;
		}
		else if(LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja") 
		{
			descriptionText.lineSpacing = 1;
		}
		else if(LocalizationManager.Instance.GetCurrentLanguage() == "tr" || LocalizationManager.Instance.GetCurrentLanguage() == "fr") 
		{
			descriptionText.lineSpacing = 0.7f;
		}
		else {
			descriptionText.lineSpacing = 0.6f;

		}

		if (Utility.GetFont() != null)
		{
			descriptionText.font = Utility.GetFont();
		}

		if(LocalizationManager.Instance.GetCurrentLanguage() == "ja") {
			descriptionText.resizeTextMinSize = 85;
			descriptionText.resizeTextMaxSize = 170;
		}
		else {
			descriptionText.resizeTextMinSize = 0;

			descriptionText.resizeTextMaxSize = 170;
		}

		if (boxSize != null) {

			RectTransform boxRectTransform = boxSize.GetComponent<RectTransform> ();
			// The box width follows the text's preferred width, capped at 1260, and the box keeps
			// its height: a preferred width of 1500 becomes 1260, and 800 stays 800.
			float textWidth = descriptionText.preferredWidth;
			if (textWidth > 1260f) {
				textWidth = 1260;
			}

			boxSize.GetComponent<RectTransform> ().sizeDelta = new Vector2 (textWidth, boxRectTransform.sizeDelta.y);
		}

		// position must be "x,y" with at least two numeric parts. A missing comma throws
		// IndexOutOfRange and a bad number throws FormatException. The numbers are parsed with the
		// invariant culture, so the device locale does not affect them.
		Vector2 pos = new Vector2 ();
		pos.x = float.Parse (step.position.Split (',')[0], System.Globalization.CultureInfo.InvariantCulture);
		pos.y = float.Parse (step.position.Split (',')[1], System.Globalization.CultureInfo.InvariantCulture);
		// On the IPad aspect ratio the box shifts 156 to the left, so "0,200" becomes (-156, 200).
		if (Utility.AspectRatio == EAspectRatio.IPad) {
			pos.x = pos.x - 156f;
		}
		parent.GetComponent<RectTransform> ().anchoredPosition = pos;

		_changeScene = changeScene;
		_needToCompleteBefore = needToCompleteBefore;
		_needToTriggerNext = needToTriggerNext;
		_noStepCompletion = noStepCompletion;

		if (characterImage != null) 
		{
			// Smug shares the Happy sprite and None shares the Normal one; any other expression
			// keeps the current sprite, which SetNativeSize then sizes to.
			switch (step.expression) 
			{
			case DialogueData.CharacterExpression.Angry:
				characterImage.sprite = Resources.Load <Sprite> ("Images/UI/Dialogue/o1340_2_1");
				break;
			case DialogueData.CharacterExpression.Excited:
				characterImage.sprite = Resources.Load <Sprite>("Images/UI/Dialogue/o1340_4_1");
				break;
			case DialogueData.CharacterExpression.Smug:
			case DialogueData.CharacterExpression.Happy:
				characterImage.sprite = Resources.Load <Sprite> ("Images/UI/Dialogue/o1340_6_1");
				break;
			case DialogueData.CharacterExpression.None:
                case DialogueData.CharacterExpression.Normal:
                    characterImage.sprite = Resources.Load <Sprite> ("Images/UI/Dialogue/o1340_1_1");
				break;
			case DialogueData.CharacterExpression.Sad:
				characterImage.sprite = Resources.Load <Sprite> ("Images/UI/Dialogue/o1340_3_1");
				break;
			}

			characterImage.SetNativeSize ();
		}

		ATSoundManager.Instance.PlaySound (audioSource, audioSource.clip, false, 0);

		// The step is completed here, at display time, which is why ButtonAction skips completion
		// when this flag is set.
		if (_needToCompleteBefore) {
			TutorialController.Instance.SetTutorialStepCompleted (null);
		}
	}


	public virtual void ButtonAction()
	{
		if (tapAnywhere != null)
		{
			tapAnywhere.interactable = false;
		}

		// Either flag suppresses completion on tap; _needToCompleteBefore does so because SetData
		// already completed the step.
		if (!_needToCompleteBefore && !_noStepCompletion)
		{
			TutorialController.Instance.SetTutorialStepCompleted(null);
		}

		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_General_Effect);

		if (tutorialAnimator != null) 
		{
			if (_needToTriggerNext)
			{
				Remove();
			}
			else
			{
				tutorialAnimator.SetTrigger("Down");
				// Invoke finds Remove by name after one second, giving the Down animation time to
				// play; renaming Remove breaks this call without a compile error.
				Invoke("Remove", 1);
			}
		} 
		else 
		{
			// Destroy takes effect at the end of the frame, so the calls below still run on this
			// instance.
			Destroy (gameObject);
			if (_needToTriggerNext)
			{
				ShowNextStep();
			}
			else if (_changeScene)
			{
				UIManager.Instance.SwitchToMap ();
			}
		}
	}

	protected void Remove()
	{
		if (_needToTriggerNext)
		{
			ShowNextStep();
		}
		else if (_changeScene) 
		{
			UIManager.Instance.SwitchToMap();
		}
		else if (onCallBack != null) 
		{
			onCallBack();
		}
		Destroy (gameObject);
	}

	protected void ShowNextStep()
	{
		// A follow-up dialogue opens only while the tutorial is incomplete, the current group is 2
		// and the step index is 2; otherwise nothing is shown.
		if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted && TutorialController.Instance.GetTutorialCurrentGroup() == 2)
		{
			int stepIndex = TutorialController.Instance.GetTutorialCurrentStep();
			if (stepIndex == 2) {
				GameObject tutorialDialogueInstance = Instantiate (Resources.Load ("Prefabs/UI/Tutorial/TutorialDialogueView1")) as GameObject;
				tutorialDialogueInstance.transform.SetParent (TopMostCanvas.Instance.levelTransforms [0], false);
				tutorialDialogueInstance.transform.SetAsLastSibling ();
				TutorialStep step = TutorialController.Instance.GetStep ();
				// Because dontBringUp is true, the new view pops in instead of sliding up, and
				// since its other flags are false, its step is completed on tap.
				tutorialDialogueInstance.transform.GetComponent<TutorialDialogueView> ().SetData (step, false, false, false, false,true);
				tutorialDialogueInstance.transform.GetComponent<TutorialDialogueView> ().onCallBack += onCallBack;
			}
		}
	}
}
