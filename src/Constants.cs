/// <summary>
/// The game's fixed codes: currency and token object codes, category codes, and the kinds used by effects and the
/// store.
/// </summary>
public static class Constants
{
	public enum Shake { None, Big }
	public enum CriticalFxType { None, GeneralType, WeaponSlashType, AOEType }
	/// <summary>
	/// Store_Type members take 0 to 4 in order, Gems 0 through Xp 4, so a member inserted before
	/// others shifts their numbers.
	/// </summary>
	public enum Store_Type { Gems, Coins, Lives, Dice, Xp }

	public static class Store_Category_ID
	{
		public static class Categories
		{
			/// <summary>
			/// These three repeat top-level codes: COST_TYPE_CODE equals Currency_category,
			/// COINS_CODE equals CoinsCode and GEMS_CODE equals GemsCode. A change to one needs the
			/// same change to its twin.
			/// </summary>
			public const string COST_TYPE_CODE = "oc58";
			public const string COINS_CODE = "o1070";
			public const string GEMS_CODE = "o1069";
		}
	}

	public const string XpCode = "o1068";
	public const string GemsCode = "o1069";
	public const string CoinsCode = "o1070";
	public const string LivesCode = "o1071";

	public const string MightTokenCode = "o1441";
	public const string MysticTokenCode = "o1442";
	public const string ScienceTokenCode = "o1443";
	public const string FireTokenCode = "o1444";
	public const string DarkTokenCode = "o1445";

	public const string CHARACTER_CARD_CATEGORY = "oc24";
	public const string Trick_category = "oc50";
	public const string Artifact_category = "oc52";
	public const string Currency_category = "oc58";
	public const string Unlock_category = "oc71";
	public const string TREASURE_DICE_category = "oc78";
	public const string TOKEN_CATEGORY = "oc88";

	public const string LootDice = "o1470";
	public const string SimpleLootDice = "o1471";
}
