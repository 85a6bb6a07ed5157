/// <summary>
/// The scenes in build order; a value is the scene's build index (None: no scene). Splash holds the loading bar that
/// loads Boot, the scene of the GameManager object; the game then goes to MainMenu and Combat (Cheat: the combat test
/// scene).
/// </summary>
public enum Scenes
{
	None = -1,
	Splash,
	Boot,
	MainMenu,
	Combat,
	Cheat
}
