/// <summary>
/// Raised by TouchController with the enemy the player tapped, which ends the target selection tutorial.
/// </summary>
public delegate void OnCharacterSelectionTutorialDone(WizardController wizard);
