/// <summary>
/// Main tutorial groups by their number (TutorialController.GetTutorialCurrentGroup, 1-based).
/// </summary>
public enum TutorialGroup
{
	// Group 2: the leader pick that opens the first episode.
	Episode = 2
}
