using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchBattle
{
	readonly ITestOutputHelper o;
	public ScratchBattle(ITestOutputHelper o) { this.o = o; }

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
			GameManager.Instance.LoadScene(Scenes.Combat);
			for (int i = 0; i < 40; i++)
			{
				run.Wait(1f);
				ArenaManager a = UnityEngine.Object.FindObjectOfType<ArenaManager>();
				string state = a == null ? "no arena" : "started=" + a.isBattleStarted + " over=" + a.isGameOver + " " + string.Join(", ", WizardController.FindAll().Select(w => w.name + ":" + w.health + (w.AttackReady ? "R" : "") + (w.attacking ? "A" : "") + " t=" + w.TurnTimer.CurrentTime.ToString("0.0") + "/" + w.TurnTimer.Timeout));
				o.WriteLine(i + "s " + state);
				foreach (string e in FrameLoop.Errors.Distinct()) o.WriteLine("  ERR " + e.Substring(0, Math.Min(e.Length, 1500)));
				FrameLoop.Errors.Clear();
			}
		}
	}
}
