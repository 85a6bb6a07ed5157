/// <summary>
/// Undo scope of a battle in the live-tournament arena (ArenaManager.DeathsAndWaves). The session records no undo steps, so ending
/// the scope rolls nothing back.
/// </summary>
public class UndoManager
{
	public void UnInit()
	{
	}
}
