using UnityEngine;


/// <summary>
/// Refresh takes no arguments, so each implementer must look up the current language itself.
/// </summary>
public interface ILocalizable
{

	// For any functionality that must refresh itself on each language change
	void Refresh();
}
