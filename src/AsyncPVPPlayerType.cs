/*
 * AsyncPVPPlayerType.cs
 * Contains enum(s) for different modes of PvP battles
 */


/// <summary>
/// Contains individual mode types for "AsyncPvpPlayer" subclasses
/// </summary>
public enum AsyncPVPPlayerType
{
    /// <summary>
    /// none is zero, so an unset field defaults to it; the others follow as 1, 2 and 3.
    /// </summary>
    none = 0,		// Default option if type is ill-represented
    Player1VS1,     // Player identifies with being in a 1vs1 battle with another player

    Player3VS3,     // Player identifies with being in a 3vs3 squad battle with another player

    LiveEventsPlayer // Identifies that the player is in a LiveEvent
}
