/// <summary>
/// Helpers over plain arrays.
/// </summary>
public static class UtilityStatic
{
	/// <summary>
	/// Puts the array in a random order in place (Fisher-Yates), as ArenaManager.Shuffle does for lists.
	/// </summary>
	public static void Shuffle<T>(T[] array)
	{
		for (int count = array.Length; count > 1; count--)
		{
			int index = UnityEngine.Random.Range(0, count);
			T temp = array[index];
			array[index] = array[count - 1];
			array[count - 1] = temp;
		}
	}
}
