/// <summary>
/// Pages of the home screen as the bottom bar numbers them.
/// </summary>
public enum BottomHUDscreen
{
	MainPanel = 1, // the rewards page
}
