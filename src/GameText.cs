using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The floating text bubble of the arena (ArenaManager.GenerateGameText). For a bonus on a character type, the
/// bubble is tinted with that type's colour when it shows.
/// </summary>
public class GameText : MonoBehaviour
{
	public Color typeColor = Color.white;

	void Start()
	{
		GetComponent<Image>().color = typeColor;
	}
}
