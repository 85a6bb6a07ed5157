using System;
using System.Collections.Generic;

/// <summary>
/// Enemies the player marked by sweeping the finger across them. While targets are marked, a hero whose turn
/// comes lets his AI attack on his own (WizardController.HandleAttackReady), and each marked enemy shows its
/// selection ring (CharacterBase). Made by ArenaManager.Awake.
/// </summary>
public class GestureTargets
{
	/// <summary>
	/// Raised with the marked enemies whenever they change.
	/// </summary>
	public static event Action<List<WizardController>> OnTargetsUpdated;

	/// <summary>
	/// The last marked enemies, kept for the attack counter after the targets are cleared.
	/// </summary>
	public List<WizardController> copyOfWizards = new List<WizardController>();
	/// <summary>
	/// Set by the recognizer when a slash across the enemy team marked the targets.
	/// </summary>
	public bool teamRightBool;

	ArenaManager arenaManager;
	List<WizardController> targets = new List<WizardController>();

	public GestureTargets(ArenaManager arenaManager)
	{
		this.arenaManager = arenaManager;
	}

	/// <summary>
	/// Marking works for the player's heroes only, and not in auto play, where the AI picks every target.
	/// </summary>
	public bool IsAutoGestureTargetEnabled(WizardController.Team team = WizardController.Team.Left)
	{
		return team == WizardController.Team.Left && !arenaManager.IsAutoPlayEnabled;
	}

	/// <summary>
	/// The marked enemies still alive.
	/// </summary>
	public List<WizardController> Targets()
	{
		targets.RemoveAll(w => w == null || w.IsDead);
		return targets;
	}

	/// <summary>
	/// Replaces the marked enemies.
	/// </summary>
	public void UpdateTargets(List<WizardController> wizards)
	{
		targets = new List<WizardController>(wizards);
		Updated();
	}

	/// <summary>
	/// Marks more enemies.
	/// </summary>
	public void Add(WizardController[] wizards)
	{
		foreach (WizardController wizard in wizards)
		{
			if (!targets.Contains(wizard))
				targets.Add(wizard);
		}
		Updated();
	}

	/// <summary>
	/// Unmarks every enemy; copyOfWizards is left to its own users.
	/// </summary>
	public void Clear()
	{
		targets.Clear();
		teamRightBool = false;
		if (OnTargetsUpdated != null)
			OnTargetsUpdated(targets);
	}

	void Updated()
	{
		copyOfWizards = new List<WizardController>(targets);
		if (OnTargetsUpdated != null)
			OnTargetsUpdated(targets);
	}
}
