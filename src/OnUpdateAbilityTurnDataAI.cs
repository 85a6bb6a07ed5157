/// <summary>
/// Raised by CombatAILevel2 with an AbilityTurnData each time the AI counts an ability turn.
/// </summary>
public delegate void OnUpdateAbilityTurnDataAI(object abilityTurnData);
