/// <summary>
/// Raised by TouchController when the player taps an enemy to make it the target.
/// </summary>
public delegate void OnCharacterSelected();
