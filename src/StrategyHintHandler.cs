/*
 * Holds five fixed strategy hint texts and filters hint requests by the attacker's team. A request
 * from a right-team attacker returns before reaching the type-only overload.
 */
using UnityEngine;

public class StrategyHintHandler 
{
    public enum StrategyHintType
	{
		MaximumEffect,
		DontWasteOnShieldedOpponent,
		DontWasteOnMovedOpponent,
		DrawCicleForShieldOrHeal,
		TapForTaunt,
        None
    };
	
	string[] hints;

    public StrategyHintHandler(ArenaManager arena)
    {
		// The texts are listed in the same order as the first five StrategyHintType values; None
		// has no text.
		hints = new string[]{
		"Attack one opponent at a time for maximum effect",
		"Do not waste your attack on an opponent who's shield is up",
		"Do not waste your attack on an opponent who is on the move",
		"Draw a circle over your heroes to heal or shield",
		"Tap on your hero to taunt"
		};

	}

    ~StrategyHintHandler()
    {
		hints = null;
	}

    /// <summary>
    /// attacker must not be null, since its team is read first.
    /// </summary>
    public void ShowStrategyHelp(WizardController attacker, StrategyHintHandler.StrategyHintType hintType)
    {
        if (attacker.team == WizardController.Team.Right)
        {
            return;
        }
        ShowStrategyHelp(hintType);
	}

    public void ShowStrategyHelp(StrategyHintHandler.StrategyHintType hintType)
    {
	}
}
