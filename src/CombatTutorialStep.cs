/*
 * Holds one combat tutorial step: where and when it appears, its text, the speaker's expression,
 * whether it is a dialogue or a hint popup, and which gesture or feature it teaches.
 */
using System;

/// <summary>
/// Json Response Format for Combat Tutorial Step
/// </summary> 
[Serializable]
public class CombatTutorialStep
{
    public enum TutorialType
    {
        Swipe,
        MultiSwipe,
        DoubleTap,
        ActiveAbility,
        TapToBlock,
        Artifact,
        GestureDisplay,
		CooldownDisplay
    }

    public enum PopUpType
    {
        DialogueType,
        HintType
    }

    public int id;
    public int position;
    public string header;
    public string description;
    public int popUpStyle;
    public int buttonText;
    public DialogueData.CharacterExpression expression;
    public PopUpType popUpType;
    public TutorialType tutorialType;
    public int triggersAtHealth;
    public string onCharacter;
}
