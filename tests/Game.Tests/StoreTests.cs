using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class StoreTests
{
	readonly ITestOutputHelper output;
	public StoreTests(ITestOutputHelper o) { output = o; }

	/// <summary>A returning player of level 4 whose tutorial is done, as the saved game has it, at the main menu.</summary>
	static GameRun ReturningPlayer()
	{
		GameRun run = new GameRun();
		run.Until(() => GameManager.Instance != null && GameManager.Instance.sessionOperationsCompleted);
		SessionDb.DB.GetTutorialSession().FromJsonObject(new JSONObject("{\"GroupCount\":5,\"TutorialCompleted\":true,\"DiceTutorialCompleted\":true,\"BattleRewardTutorialCompleted\":true,\"SpinWheelTutorialCompleted\":true,\"isDailyQuestTutorialCompleted\":true,\"isDailyRewardsTutorialCompleted\":true,\"isDiceFullTutorialCompleted\":true}"));
		CharacterInfo player = SessionDb.DB.GetCharacterById("o615");
		player.xp = 450;
		player.Level = 4;
		run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu
			&& UIManager.Instance != null && UIManager.Instance.DoorManagerInstance != null && UIManager.Instance.DoorManagerInstance.IsDoorOpened, 30f);
		return run;
	}

	static StoreCell Cell(string storeId) { return Object.FindObjectsOfType<StoreCell>().Single(c => c.name.EndsWith("(Clone)") && c.GetType().GetField("storeInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c) is StoreInfo i && i.id == storeId); }

	[Fact]
	public void Coins_bought_with_gems_take_the_price_and_give_the_coins()
	{
		using (GameRun run = ReturningPlayer())
		{
			SessionDb.DB.currency.Set(CurrencyType.Gems, 25);
			UIManager.Instance.HudControllerInstance.OpenStore("Coins");
			run.Wait(0.5f);
			output.WriteLine(Player.Program.Show());
			output.WriteLine(string.Join("\n", FrameLoop.Errors));
			Cell("o1101").BuyButtonClick();
			run.Wait(0.2f);
			AlertView alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
			alert.OnRightButtonClick();
			alert.OnRightButtonClick();
			run.Wait(0.2f);
			Assert.Equal(15, SessionDb.DB.currency.Get(CurrencyType.Gems));
			Assert.Equal(500, SessionDb.DB.currency.Get(CurrencyType.Coins));
		}
	}
}
