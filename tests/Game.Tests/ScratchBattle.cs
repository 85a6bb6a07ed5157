using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchBattle
{
	readonly ITestOutputHelper o;
	public ScratchBattle(ITestOutputHelper o) { this.o = o; }

	static void DoubleTap(Vector3 world)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(world);
		for (int i = 0; i < 2; i++)
		{
			Input.SetMouseButton(0, true); FrameLoop.Step();
			Input.SetMouseButton(0, false); FrameLoop.Step();
		}
	}

	[Fact]
	public void Scratch()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			FrameLoop.Errors.Clear();
			RewardsHandler.Instance.episodeCode = "o962";
			RewardsHandler.Instance.battleCode = "o2001";
			GameManager.Instance.CombatType = CombatGamePlayType.NormalCombat;
			GameManager.Instance.combatDifficulty = CombatDifficulty.Normal;
			SessionDb.DB.SelectedHeroesCodes = new[] { "o615", "o545" };
			RewardsHandler.Instance.BattleReward = GameDb.DB.GetCombatById("o2001").rewards.ToList();
			GameManager.Instance.LoadScene(Scenes.Combat);
			for (int i = 0; i < 40; i++)
			{
				run.Wait(1f);
				WizardController ready = WizardController.FindAll(WizardController.Team.Left).FirstOrDefault(w => w.AttackReady && !w.attacking);
				WizardController enemy = WizardController.FindAll(WizardController.Team.Right).FirstOrDefault(w => !w.IsDead);
				if (ready != null && enemy != null) { o.WriteLine("tap " + enemy.name + " for " + ready.name); DoubleTap(enemy.transform.position + Vector3.up); }
				ArenaManager a = UnityEngine.Object.FindObjectOfType<ArenaManager>();
				string state = a == null ? "no arena" : "started=" + a.isBattleStarted + " over=" + a.isGameOver + " " + string.Join(", ", WizardController.FindAll().Select(w => w.name + ":" + w.health + (w.AttackReady ? "R" : "") + (w.attacking ? "A" : "") + " t=" + w.TurnTimer.CurrentTime.ToString("0.0") + "/" + w.TurnTimer.Timeout));
				o.WriteLine(i + "s " + state);
				BattleOver bo = UnityEngine.Object.FindObjectOfType<BattleOver>();
				if (bo != null) { o.WriteLine("battle over screen " + bo.type); if (i % 5 == 0) bo.OnClickBattleVictory(); }
				foreach (string e in FrameLoop.Errors.Distinct()) o.WriteLine("  ERR " + e.Substring(0, Math.Min(e.Length, 1500)));
				FrameLoop.Errors.Clear();
			}
		}
	}
}
