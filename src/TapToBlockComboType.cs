/// <summary>
/// The combo a run of tap-to-blocks earns: none, or the first, second or third combo.
/// </summary>
public enum TapToBlockComboType
{
	None,
	x1,
	x2,
	x3
}
