using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
	[Fact]
	public void The_boot_reaches_the_main_menu_with_the_new_players_HUD()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			HudController hud = UIManager.Instance.HudControllerInstance;
			Assert.Equal(SessionDb.DB.currency.Get(CurrencyType.Coins).ToString(), hud.CoinText.text);
			Assert.Equal(SessionDb.DB.currency.Get(CurrencyType.Gems).ToString(), hud.GemsText.text);
			Assert.StartsWith(SessionDb.DB.currency.Get(CurrencyType.Lives) + "/", hud.LivesText.text);
		}
	}
}
