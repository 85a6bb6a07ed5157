using UnityEngine.UI;

/// <summary>
/// The store as it opens in combat, where there is no top HUD: the tabs and cells of StoreScreen, with a dice counter
/// of its own.
/// </summary>
public class StoreScreenWithHud : StoreScreen
{
	public Text diceText;

	void Start()
	{
		UpdateDiceText();
	}

	/// <summary>
	/// The dice the player holds, stored dice and heroes with a die, as the top HUD counts them; "buy more" when none.
	/// </summary>
	public void UpdateDiceText()
	{
		int count = SessionDb.DB.GetAllTreasureDice().Count + SessionDb.DB.GetAllTreasureCharacters().Count;
		diceText.text = count > 0 ? count.ToString() : LocalizationManager.Instance.GetText("buyMoreButton");
	}
}
