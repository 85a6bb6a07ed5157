using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TutorialTests
{
	readonly ITestOutputHelper output;
	public TutorialTests(ITestOutputHelper output) { this.output = output; }
	static TutorialController Tc { get { return TutorialController.Instance; } }

	/// <summary>Taps the tutorial box on screen and lets its closing animation end.</summary>
	static void TapDialogue(GameRun run)
	{
		run.Until(() => Object.FindObjectOfType<TutorialDialogueView>() != null);
		Object.FindObjectOfType<TutorialDialogueView>().ButtonAction();
		run.Wait(1.2f);
	}

	[Fact]
	public void A_new_player_picks_the_leader_hero_in_group_2()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			Assert.Equal(2, Tc.GetTutorialCurrentGroup());
			run.Until(() => Object.FindObjectOfType<TutorialDialogueView>() != null);
			Assert.Equal(LocalizationManager.Instance.GetText("tutorialLeaderWelcome"), Object.FindObjectOfType<TutorialDialogueView>().descriptionText.text);
			TapDialogue(run);
			Assert.Equal(2, Tc.GetTutorialCurrentStep());
			TapDialogue(run);
			Assert.Equal(3, Tc.GetTutorialCurrentStep());
			HeroSelectionController pick = Object.FindObjectOfType<HeroSelectionController>();
			Assert.Equal("o1276", pick.id);
			pick.OnClickOk();
			run.Wait(0.5f);
			Assert.Equal(3, Tc.GetTutorialCurrentGroup());
			Assert.Equal(2, SessionDb.DB.GetTutorialSession().groupCompleted);
			Assert.NotNull(SessionDb.DB.GetCharacterById("o1276"));
		}
	}
}
