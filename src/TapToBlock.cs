using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The tap-to-block prompt (Resources Prefabs/GamePlay/TapToBlock) that an enemy attack places over the hero it is about
/// to hit. The attack lists it in the hero's tapToBlockGos and takes it away after 2 s, or as soon as OnRemove reports a
/// tap on it.
/// </summary>
public class TapToBlock : MonoBehaviour, IPointerDownHandler
{
	/// <summary>
	/// Raised with the prompt's object when the player taps it; the attack that placed it then removes it.
	/// </summary>
	public event Action<GameObject> OnRemove;

	ArenaManager arenaManager;

	/// <summary>
	/// Started by the attack as the prompt appears: asks the arena for its tap-to-block tutorial on this attacker and
	/// hero (the arena shows it once a battle, and only while tap-to-block is on).
	/// </summary>
	public IEnumerator ShowTutorial(WizardController attacker, WizardController opponent)
	{
		arenaManager = attacker.arenaManager;
		arenaManager.ShowTapToBlockTutorial(attacker, opponent);
		yield break;
	}

	/// <summary>
	/// A tap on the prompt blocks as the arena's tap-to-block button does, and reports the prompt for removal.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		arenaManager.TapToBlock();
		if (OnRemove != null)
			OnRemove(gameObject);
	}
}
