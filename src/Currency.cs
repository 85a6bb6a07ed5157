/*
 * Holds a player's coins, gems and lives in a dictionary keyed by currency type, with methods to
 * set, add, deduct, test and save those amounts. Add and both Deduct overloads clamp or change
 * balances and then call OnUpdateCurrency for each type they touch, if a listener is attached. The
 * single-type Deduct also sends analytics events and raises session spend counters for coins and
 * gems. The amount-checking Contains overload shows shortfall or purchase-confirmation alerts
 * through the game's alert controller. FromJsonObject and ToJsonObject exchange the three balances
 * and LivesEndTime, using the enum names as JSON keys.
 */
using System;
using System.Collections.Generic;

public class Currency
{
    public Action<CurrencyType> OnUpdateCurrency;
    /// <summary>
    /// Both constructors fill Coins, Lives and Gems. Any other type, such as IAP, is absent, so
    /// Get, Add and Deduct throw KeyNotFoundException for it.
    /// </summary>
    private Dictionary<CurrencyType,int> data = new Dictionary<CurrencyType, int>();

    /// <summary>
    /// Within this class it is only loaded and saved with the JSON form. No lives logic here reads
    /// it.
    /// </summary>
    public int LivesEndTime;

    public Currency()
    {
        data[CurrencyType.Coins] = 0;
        data[CurrencyType.Lives] = 0;
        data[CurrencyType.Gems] = 0;
    }

    /// <summary>
    /// The parameter order is coins, gems, lives, so callers must pass gems second even though
    /// lives is stored before gems.
    /// </summary>
    public Currency(int coins, int gems, int lives)
    {
        data[CurrencyType.Coins] = coins;
        data[CurrencyType.Lives] =  lives;
        data[CurrencyType.Gems] = gems;
    }

    ~Currency()
    {
        OnUpdateCurrency = null;
    }

    /// <summary>
    /// Replaces the balance outright. Unlike Add and Deduct, it does not call OnUpdateCurrency.
    /// </summary>
    public void Set(CurrencyType type, int value)
    {
        data[type] = value;
    }

    public int Get(CurrencyType type)
    {
        return data[type];
    }

    /// <summary>
    /// Subtracts every amount in other and clamps any negative result to zero, but keeps deducting
    /// the remaining types. A shortfall therefore still spends what it can. For example, 30 coins
    /// minus 50 leaves 0 coins and returns false. Contains(Currency) runs the same per-type test
    /// without changing anything.
    /// </summary>
    public bool Deduct(Currency other)
    {
        bool hasResult = true;

        foreach (CurrencyType type in other.data.Keys)
        {
            data[type] -= other.data[type];
            if (data[type] < 0) 
            {
                data[type] = 0;
                hasResult = false;
            }

            // The listener is called for every type in other, even one whose amount was zero.
            if (OnUpdateCurrency != null)
                OnUpdateCurrency(type);
        }

        return hasResult;
    }

    /// <summary>
    /// Clamps at zero and reports no shortfall. Analytics and the listener run only when
    /// OnUpdateCurrency is set. The spend counters add the requested value, not the amount actually
    /// removed. For example, 20 coins minus 30 sends usedCoins 30 and currentCoins 0, and adds 30
    /// to AnalyticsCoinsSpent.
    /// </summary>
    public void Deduct(CurrencyType type, int value, string drivenType)
    {
        data[type] -= value;
        if (data[type] < 0)
        {
            data[type] = 0;
        }

        if (OnUpdateCurrency != null)
        {
            Dictionary<string, object> dictEvent = new Dictionary<string, object>();

            // Lives fall through the switch, so a lives deduction sends no analytics event but
            // still notifies the listener.
            switch (type)
            {
                case CurrencyType.Coins:
                    dictEvent.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
                    dictEvent.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
                    dictEvent.Add("usedCoins", value);
                    dictEvent.Add("currentCoins", data[type]);
                    dictEvent.Add("drivenType", drivenType);
                    dictEvent.Add("bucketName",SessionDb.DB.userInfo.bucketName);
                    dictEvent.Add("bucketCode",SessionDb.DB.userInfo.bucketCode);

                    AnalyticsManager.FireAnalyticsEvent("Used_Coins", dictEvent);
                    SessionDb.DB.AnalyticsCoinsSpent += value;
                    break;
                case CurrencyType.Gems:
                    dictEvent.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
                    dictEvent.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
                    dictEvent.Add("usedGems", value);
                    dictEvent.Add("currentGems", data[type]);
                    dictEvent.Add("drivenType", drivenType);
                    dictEvent.Add("bucketName",SessionDb.DB.userInfo.bucketName);
                    dictEvent.Add("bucketCode",SessionDb.DB.userInfo.bucketCode);

                    AnalyticsManager.FireAnalyticsEvent("Used_Gems", dictEvent);
                    SessionDb.DB.gemsSpent += value;
                    SessionDb.DB.AnalyticsGemsSpent += value;
                    break;
            }
            OnUpdateCurrency(type);
        }
    }

    /// <summary>
    /// No clamping or upper bound applies. A negative value lowers the balance and can take it
    /// below zero.
    /// </summary>
    public void Add(CurrencyType type, int value)
    {
        data[type] += value;
        if (OnUpdateCurrency != null)
            OnUpdateCurrency(type);
    }

    /// <summary>
    /// Returns true only if this balance covers every type present in other. It shows no alert.
    /// </summary>
    public bool Contains(Currency other)
    {
        bool hasResult = true;
        foreach (CurrencyType type in other.data.Keys)
        {
            if (data[type] < other.data[type])
                hasResult = false;
        }

        return hasResult;
    }

    /// <summary>
    /// Tests without deducting. A shortfall returns false. Enough balance returns true, whether or
    /// not a confirmation alert is shown. canShowPopUp governs only the shortfall alert, and
    /// canShowStore governs only the confirmation alert for gems and coins.
    /// </summary>
    public bool Contains(CurrencyType type, int value, bool canShowStore = true, string description = "", string tittle = "", bool canShowPopUp = true, int amount = 0)
    {
        if (data[type] < value)
        {
            // When no description is given, the title is replaced with the generic alert title
            // even if the caller passed one.
            if (string.IsNullOrEmpty(description))
            {
                tittle = LocalizationManager.Instance.GetText("alertTitle");
                string str = string.Empty;
                switch (type)
                {
                    case CurrencyType.Gems:
                        {
                            str = "moreGems";
                        }
                        break;
                    case CurrencyType.Lives:
                        {
                            str = "moreEnergy";
                        }
                        break;
                    default:
                        {
                            str = "moreCoins";
                        }
                        break;
                }
                description = LocalizationManager.Instance.GetText(str);
            }

            if (string.IsNullOrEmpty(tittle))
            {
                tittle = LocalizationManager.Instance.GetText("alertTitle");
            }
            // The alert gets the missing amount. For example, needing 50 gems with 20 held passes
            // 30.
            if (canShowPopUp)
                GameManager.Instance.alertController.ShowCurrencyAlert(tittle, string.Empty, description,AlertType.NotEnough,type, value-data[type], 0);
            return false;
        }

        if(type == CurrencyType.Gems || type == CurrencyType.Coins)
        {
            if (canShowStore)
            {
                if (string.IsNullOrEmpty(description))
                {
                    string str = string.Empty;
                    switch (type)
                    {
                        case CurrencyType.Gems:
                            {
                                str = "storeGemsTab";
                            }
                            break;
                        case CurrencyType.Lives:
                            {
                                str = "storeEnergyTab";
                            }
                            break;
                        default:
                            {
                                str = "storeCoinsTab";
                            }
                            break;
                    }
                    tittle = LocalizationManager.Instance.GetText("alertTitle");
                    description = LocalizationManager.Instance.GetText("aboutToSpend") + " " + LocalizationManager.Instance.GetText(str) + "!";
                }

                // The confirmation passes both the price value and the caller's amount through to
                // the alert.
                if (type == CurrencyType.Gems)
                    GameManager.Instance.alertController.ShowCurrencyAlert(tittle, string.Empty, description, AlertType.GemsPurchaseConformation,type, value, amount);
                else
                    GameManager.Instance.alertController.ShowCurrencyAlert(tittle, string.Empty, description, AlertType.CoinsPurchaseConformation,type, value, amount);
            }
        }
        return true;
    }

    /// <summary>
    /// Coins and gems are read as raw integers. Lives and LivesEndTime go through
    /// Utility.JSONObjectInt with a second argument: the level-1 maxLives for lives and 0 for
    /// LivesEndTime. The keys match those written by ToJsonObject.
    /// </summary>
    public void FromJsonObject(JSONObject json)
    {
        data[CurrencyType.Coins] = (int)json[CurrencyType.Coins.ToString()].i;
        data[CurrencyType.Gems] = (int)json[CurrencyType.Gems.ToString()].i;
        data[CurrencyType.Lives] = Utility.JSONObjectInt(json[CurrencyType.Lives.ToString()], GameDb.DB.livesValues.GetLevelLivesData(1).maxLives);
        LivesEndTime = Utility.JSONObjectInt(json["LivesEndTime"], 0);
    }

    public JSONObject ToJsonObject()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField(CurrencyType.Coins.ToString(), data[CurrencyType.Coins]);
        json.AddField(CurrencyType.Gems.ToString(), data[CurrencyType.Gems]);
        json.AddField(CurrencyType.Lives.ToString(), data[CurrencyType.Lives]);
        json.AddField("LivesEndTime", LivesEndTime);

        return json;
    }

    /// <summary>
    /// 2 maps to Gems. 1 and every other number map to Coins, so no number yields Lives.
    /// </summary>
    public static CurrencyType GetCurrencyType(int currencyType)
    {
        CurrencyType type = CurrencyType.Coins; 
        switch(currencyType)
        {
            case 1:
                type = CurrencyType.Coins;
                break;
            case 2:
                type = CurrencyType.Gems;
                break;
            default:
                type = CurrencyType.Coins;
                break;
        }
        return type;
    }

    /// <summary>
    /// Codes matching none of the currency codes give Coins.
    /// </summary>
    public static CurrencyType GetCurrencyType(string currencyType)
    {
        CurrencyType type = CurrencyType.Coins;
        // Switching on a string requires each Constants code used as a case label to be a
        // compile-time constant.
        switch (currencyType)
        {
            case Constants.CoinsCode:
                type = CurrencyType.Coins;
                break;
            case Constants.GemsCode:
                type = CurrencyType.Gems;
                break;
            case Constants.LivesCode:
                type = CurrencyType.Lives;
                break;
            default:
                type = CurrencyType.Coins;
                break;
        }
        return type;
    }

    /// <summary>
    /// Returns GemsPurchaseConformation only for IAP and NotEnough for every other type.
    /// </summary>
    AlertType GetAlertType(CurrencyType type)
    {
        AlertType alertType = AlertType.NotEnough;
        if (type == CurrencyType.IAP)
            alertType = AlertType.GemsPurchaseConformation;

        return alertType;
    }
}
