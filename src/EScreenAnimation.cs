/// <summary>
/// Screen transition directions; each reverse variant takes the odd value after its direction, and
/// None is -1.
/// </summary>
public enum EScreenAnimation
{
    None                      = -1,
    Right                     = 0,
    RightReverse              = 1,
    Left                      = 2,
    LeftReverse               = 3,
    Top                       = 4,
    TopReverse                = 5,
    Bottom                    = 6,
    BottomReverse             = 7,
}
