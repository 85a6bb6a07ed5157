/// <summary>
/// Screen states, with None at -1 and Count one past MainMenu.
/// </summary>
public enum EScreenState
{
    None                                = -1,
    MainMenu                            = 0,
    Count                               = 1,
}
