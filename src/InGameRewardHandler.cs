using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drops during the battle. Each of the battle's in-game rewards is carried by an enemy (collectableEnemy, a
/// character id) and drops once a hit takes that enemy's health to its percentage or below: it joins the battle's
/// rewards, which the victory screen hands out (a chestIndex ties it to a chest, as for the other rewards), and its
/// icon shows over the enemy, flying to the hero whose hit knocked it out. A component of the arena object
/// (ArenaManager adds it when the scene has none).
/// </summary>
public class InGameRewardHandler : MonoBehaviour
{
	/// <summary>
	/// The last drop shown on the field (the collectables tutorial points at it).
	/// </summary>
	public GameObject latestCollectable;

	List<InGameReward> rewards = new List<InGameReward>();
	List<KeyValuePair<WizardController, GameObject>> drops = new List<KeyValuePair<WizardController, GameObject>>();

	public void Init(CombatInfo combatInfo)
	{
		rewards = new List<InGameReward>(Array.ConvertAll(combatInfo.inGameRewards, r => r.Duplicate()));
	}

	/// <summary>
	/// Started after each hit that landed on wizard. A drop nobody collected goes away after a second.
	/// </summary>
	public IEnumerator SpawnReward(WizardController wizard)
	{
		List<InGameReward> due = rewards.FindAll(r => r.collectableEnemy == wizard.id && wizard.HealthPercentage <= r.triggerAtHealthPercentage);
		foreach (InGameReward reward in due)
		{
			rewards.Remove(reward);
			RewardsHandler.Instance.BattleReward.Add(new CombatReward()
			{
				categoryCode = reward.categoryCode,
				id = reward.id,
				rewardLevel = reward.rewardLevel,
				rewardCount = reward.rewardCount,
				collectableEnemy = reward.collectableEnemy,
				triggerAtHealthPercentage = reward.triggerAtHealthPercentage,
				chestindex = reward.chestIndex
			});
			latestCollectable = new GameObject(reward.id);
			SpriteRenderer icon = latestCollectable.AddComponent<SpriteRenderer>();
			icon.sprite = Resources.Load<Sprite>("UI/Icons/" + reward.id + "_1");
			icon.sortingLayerName = "Effects";
			latestCollectable.transform.position = wizard.transform.position + Vector3.up;
			drops.Add(new KeyValuePair<WizardController, GameObject>(wizard, latestCollectable));
		}
		if (due.Count == 0)
			yield break;
		yield return new WaitForSeconds(1f);
		foreach (var drop in drops.FindAll(d => d.Key == wizard))
		{
			drops.Remove(drop);
			Destroy(drop.Value);
		}
	}

	/// <summary>
	/// Sends the drops over target to the hero whose hit knocked them out.
	/// </summary>
	public void SpwanCollectables(WizardController target, WizardController attacker)
	{
		foreach (var drop in drops.FindAll(d => d.Key == target))
		{
			drops.Remove(drop);
			StartCoroutine(Collect(drop.Value, attacker.transform));
		}
	}

	/// <summary>
	/// A type bonus rolled on a hit (DamageHandler.ApplyFavoriteDamage): the opponent's turn moves by value times
	/// its timeout, never below 0, as DamageHandler applies a type haste; the bonus values here are 0 or less, so
	/// the opponent loses that share of its turn.
	/// </summary>
	public void SpawnEnergyPoints(WizardController opponent, WizardController attacker, float value)
	{
		Timer turnTimer = opponent.TurnTimer;
		turnTimer.CurrentTime = Mathf.Max(0f, turnTimer.CurrentTime + turnTimer.Timeout * value);
	}

	IEnumerator Collect(GameObject drop, Transform hero)
	{
		while (drop != null && hero != null && drop.transform.position != hero.position)
		{
			drop.transform.position = Vector3.MoveTowards(drop.transform.position, hero.position, 10f * Time.deltaTime);
			yield return null;
		}
		if (drop != null)
			Destroy(drop);
	}
}
