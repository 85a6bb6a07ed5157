/*
 * Builds and runs one starter-pack offer card. SetData takes a StoreInfo and optional banner
 * textures, finds or creates the offer's session entry, and fills the card's art, reward tiles and
 * price. It also subscribes to the in-app controller's purchase event. Currency products get one
 * reward tile through setImages; dice products get up to seven tiles through
 * InstantiateRewardItems, SetRewardInfo and scaleRewardItems. A once-a-second countdown, either
 * setTimer/updateTimerText or setTimerNew/updateTimerTextNew, destroys the card when it runs out.
 * BuyButonClick starts a purchase, onInappResult grants the rewards and closes the card, and
 * OnDestroy unsubscribes, so SetData must run before any of these.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StarterPack : MonoBehaviour
{
    public Text cost;
    public  Text discountText;
    public  Text discountPriceText;
    /// <summary>
    /// Product this card shows. SetData sets it, and the buy, purchase-result and timer code all
    /// read it.
    /// </summary>
    private StoreInfo storeInfo;
    /// <summary>
    /// Set only when the product is bought through in-app purchase: either costUsd is above zero,
    /// or the product is free and has no productCostType. Otherwise it stays null. It is cleared
    /// again after the handler is removed.
    /// </summary>
    private InappController inappController;
        

    /// <summary>
    /// Session offer entry whose code equals storeInfo.id. updateTimerText derives the remaining
    /// time from its endTime, and purchases set that endTime to the current server time.
    /// </summary>
    private OfferInfo offerInfo;

    public Button costButton;
    /// <summary>
    /// Tiles created by InstantiateRewardItems, kept so that scaleRewardItems can resize every tile
    /// together as the count grows. The single currency tile made in SetData is not added here.
    /// </summary>
    private List<GameObject> rewardItemList = new List<GameObject>();
    /// <summary>
    /// Name of the background texture looked up in "offerbannerbg". SetData replaces an empty name
    /// with "0".
    /// </summary>
    private string offerPackBG = string.Empty;

    public Text OfferNameText;

    public Text subtitleText;

    public Text timerText;
    public GameObject timerPanel;

    public Image icon;
    public Image packBg;
    public Text heroName;
    public GameObject defaultObj;
    public GameObject mainObject;

    public GameObject ygCreditsObj;

    public Image cardIcon;
    public Image priceBG;
    public Text DefaultTokeName;
    public Text BuyButtonText;

    public GameObject rewardItem;
    public Transform rewardPanelTransform;

    public HorizontalLayoutGroup horizontalLayoutGroup;

    /// <summary>
    /// Reward rows of the dice product. SetRewardInfo sums amounts over the whole list, not just
    /// the row it was given.
    /// </summary>
    private List<CombatReward> rewardList = new List<CombatReward>();
    /// <summary>
    /// Number of tiles created so far. The SetData loop stops at 7, and InstantiateRewardItems
    /// picks the layout from this value before incrementing it.
    /// </summary>
    private int instantiatedObjCount;

    /// <summary>
    /// Seconds remaining until the offer's start and end, computed once in setTimerNew. Only
    /// endTime is decremented on each tick.
    /// </summary>
    private double startTime;
    private double endTime;
    /// <summary>
    /// True when the start time was still ahead when setTimerNew ran. updateTimerTextNew then
    /// formats startTime instead of endTime.
    /// </summary>
    private bool isStart;
    /// <summary>
    /// Seconds left in the countdown run by setTimer. updateTimerText recomputes it on every tick.
    /// </summary>
    private int leftTime;
    /// <summary>
    /// Texture arrays keyed "offerbannercardimage", "offerbannerbg" and "offerbannerrewards". Every
    /// lookup uses the indexer directly, so a missing key throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, Texture2D[]> bannerAssets = new Dictionary<string, Texture2D[]>();


    /// <summary>
    /// Entry point that fills the whole card. offerpackAssets replaces bannerAssets outright, so
    /// the texture lookups later in this method and in the tile helpers depend on the dictionary
    /// passed here.
    /// </summary>
    public void SetData(StoreInfo info, Dictionary<string, Texture2D[]> offerpackAssets = null )
    {
        bannerAssets = offerpackAssets;
        // get offerInfo from session DB.
        offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == info.id);
        storeInfo = info;
        // Creates the missing entry. For a timed offer the end is the server time plus
        // timeForOffer seconds: server time 1000 and "3600" give 4600. Otherwise the end is 0. The
        // entry is looked up again after AddOffer so that offerInfo refers to the stored object.
        // int.Parse throws FormatException on non-numeric text.
        if (offerInfo == null)
        {
            if (!string.IsNullOrEmpty(info.timeForOffer) && info.timeForOffer != "0")
            {
                int time = int.Parse(info.timeForOffer);
                SessionDb.DB.GetOfferSessionInfo().AddOffer(info.id, ServerTimer.Instance.ServerTimeStamp + time, false, 0, null, null);
                offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == info.id);
            }
            else
            {
                SessionDb.DB.GetOfferSessionInfo().AddOffer(info.id, 0, false, 0, null, null);
                offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == info.id);
            }
        }
      
        // updating the product's data
        if (info != null)
        {
            offerPackBG = info.offerPackBG;
            // Install-based offers count down timeForOffer through setTimer. Other offers use
            // setTimerNew, but only when both a start and an end string are present. In every
            // other case no timer panel is turned on.
            if (info.offerBasedOnInstall)
            {
                    if (!string.IsNullOrEmpty(info.timeForOffer) &&  info.timeForOffer != "0")
                    {
                        setTimer(info.timeForOffer);
                    }
            }
            else
            {
                if (!string.IsNullOrEmpty(info.offerStartTime) &&  !string.IsNullOrEmpty(info.offerEndTime))
                {
                    setTimerNew(info.offerStartTime, info.offerEndTime);
                }
            }

            if(subtitleText != null)
            {
                // An empty subtitle blanks the label instead of leaving whatever text the label
                // already had.
                if(!string.IsNullOrEmpty(info.subTitle))
                {
                    subtitleText.text = info.subTitle;
                }
            else
            {
                subtitleText.text = string.Empty;
            }
            }

            // A missing background name becomes "0", which is then used as an ordinary texture
            // name in the "offerbannerbg" lookup.
            if (string.IsNullOrEmpty(offerPackBG))
                offerPackBG = "0";

            // productType has the form "<category>-<id>". For example, "oc58-o1070" gives the
            // category "oc58" and the id "o1070". Dice products may hold a comma-separated list
            // such as "oc78-d1,oc78-d2"; their first part is still "oc78".
            string rewardType = info.productType.Split('-')[0];
            if (rewardType == "oc58")
            {
                ///reward item i.e coin,gems
                GameObject rewarditem = Instantiate(rewardItem) as GameObject;
                // This single tile is created here, not through InstantiateRewardItems. It is
                // therefore neither counted in instantiatedObjCount nor added to rewardItemList.
                // Its padding and spacing match the one- or two-tile layout.
                rewarditem.SetActive(true);
                rewarditem.transform.SetParent(rewardPanelTransform);
                if (horizontalLayoutGroup != null)
                {
                    horizontalLayoutGroup.padding.left = 250;
                    horizontalLayoutGroup.spacing = 300;
                }
                // Tile prefab shape: child 0 is the icon, the first child of child 1 holds the
                // amount, and the third child of child 2 holds the name. SetRewardInfo reads the
                // same indices, so the prefab hierarchy must keep this shape.
                Image rewardbg = rewarditem.transform.GetChild(0).GetComponent<Image>();
                Text rewardAmountText = rewarditem.transform.GetChild(1).GetChild(0).GetComponent<Text>();
                Text rewardName = rewarditem.transform.GetChild(2).GetChild(2).GetComponent<Text>();
                string productId = info.productType.Split('-')[1];


                // for knowing the which type of reward is present in the card
                switch (productId)
                {

                    case "o1070":
                        //Initial bg image setup
                        setImages(rewardbg, rewardAmountText, rewardName, offerPackBG, "Offercoins", "pack_coins",info);
                        break;
                    case "o1069": 
                        setImages(rewardbg, rewardAmountText, rewardName, offerPackBG, "Offergems", "pack_gems", info);
                        break;
                    case "o1068": //xp
                        setImages(rewardbg, rewardAmountText, rewardName, offerPackBG, "OfferXp", "pack_of", info);
                        rewardbg.SetNativeSize();
                        rewardName.text = rewardName.text + " " + LocalizationManager.Instance.GetText("xp");
                        break;
                    case "o1071"://energy
                        setImages(rewardbg, rewardAmountText, rewardName, offerPackBG, "OfferEnergy", "pack_of", info);
                        rewardbg.SetNativeSize();
                        rewardName.text = rewardName.text + " " + LocalizationManager.Instance.GetText("storeEnergyTab");
                        break;
                }
            }
            else if (rewardType == "oc78")
            {
                // For "oc78-d1,oc78-d2", Split('-')[1] gives "d1,oc78". If that finds no dice, the
                // fallback splits on ',' first and takes "d1" from "oc78-d1".
                DiceInfo diceInfo = GameDb.DB.GetDiceById(info.productType.Split('-')[1]);
                if (diceInfo == null)
                {
                    String[] diceType = info.productType.Split(',');
                    diceInfo = GameDb.DB.GetDiceById(diceType[0].Split('-')[1]);
                }
                // rewardList is replaced only when a dice entry was found. Otherwise the loop
                // below is skipped.
                if (diceInfo != null)
                    rewardList = diceInfo.DiceRewardsList;

                if (diceInfo != null && rewardList!=null)
                {
                    // Each flag allows a single tile for its category: unlocked oc24/oc71 cards,
                    // oc50, oc52 and oc88. SetRewardInfo then adds up every row of that category
                    // on that tile. Rows of any other category get one tile each.
                    bool cardTileAdded = false;
                    bool gemFlag = false;
                    bool tricksFlag = false;
                    bool tokenFlag = false;
                    for (int j = 0; j < rewardList.Count; j++)
                    {
                        if (instantiatedObjCount == 7)
                        {
                            break;
                        }
                        // Card rows with UnlockStyle 0 are skipped. Rows with UnlockStyle 1 share
                        // one tile. Card rows with any other UnlockStyle fall through to the final
                        // else and get a tile per row; each of those tiles shows the total over
                        // all rows of that card category.
                        if ((rewardList[j].categoryCode == "oc24" || rewardList[j].categoryCode == "oc71") && rewardList[j].UnlockStyle == 0)
                        {
                            // locked cards are not shown
                            continue;
                        }
                        else if (rewardList[j].categoryCode == "oc24" || rewardList[j].categoryCode == "oc71")
                        {
                            if (rewardList[j].UnlockStyle == 1)
                            {
                                if (!cardTileAdded)
                                {
                                    cardTileAdded = true;
                                    InstantiateRewardItems(j);
                                }
                                continue;
                            }
                        }
                        if (rewardList[j].categoryCode == "oc50")
                        {
                            if (!gemFlag)
                            {
                                gemFlag = true;
                                InstantiateRewardItems(j);
                            }
                            continue;
                        }
                        else if (rewardList[j].categoryCode == "oc52")
                        {
                            if (!tricksFlag)
                            {
                                tricksFlag = true;
                                InstantiateRewardItems(j);
                            }
                            continue;
                        }
                        else if (rewardList[j].categoryCode == "oc88")
                        {
                            if (!tokenFlag)
                            {
                                tokenFlag = true;
                                InstantiateRewardItems(j);
                            }
                            continue;
                        }
                        else
                        {
                            // Rows in categories that are not grouped each get their own tile. If
                            // two such rows share an id, both tiles show the combined total from
                            // SetRewardInfo.
                            InstantiateRewardItems(j);
                        }
                    }
                }
                OfferNameText.text = info.title;
                string characterIamge = info.characterCardImage;
                string tokeName = info.productType.Split('-')[1];
                // A characterCardImage of "0" selects the default layout, whose card icon is
                // looked up by the second part of productType. Any other value selects the main
                // layout, whose icon is looked up by that image name. The description goes into
                // whichever name label is active.
                if (characterIamge == "0")
                {
                    defaultObj.SetActive(true);
                    Texture2D tempTex = getTexture(bannerAssets["offerbannercardimage"], tokeName);
                    if (tempTex != null)
                    {
                        // Sprites are created over the full texture, with the pivot at the centre
                        // and 100 pixels per unit. The same settings are used wherever this class
                        // makes a sprite.
                        cardIcon.sprite = Sprite.Create(tempTex, new Rect(0, 0, tempTex.width,
                                    tempTex.height), Vector2.one * 0.5f, 100);
                    }                    
                    // The generic banner is used only when the image still has no sprite. A sprite
                    // already set on the image in the prefab is therefore kept when the texture
                    // lookup fails.
                    if (cardIcon.sprite == null)
                    {
                        cardIcon.sprite = Utility.GetImageFromPath("OfferPackBanner/Generic");
                    }
                    cardIcon.SetNativeSize();
                    DefaultTokeName.text = info.description;
                }
                else
                {
                    mainObject.SetActive(true);
                    Texture2D tempTex = getTexture(bannerAssets["offerbannercardimage"], characterIamge);
                    if (tempTex != null)
                    {
                        icon.sprite = Sprite.Create(tempTex, new Rect(0, 0, tempTex.width,
                                    tempTex.height), Vector2.one * 0.5f, 100);
                    }                    

                    if (icon.sprite == null)
                    {
                        icon.sprite = Utility.GetImageFromPath("OfferPackBanner/Generic");
                    }
                    heroName.text = info.description;
                }
            }
        }

        Font tempFont = null;
        // Applies the shared font to the price, title and hero-name labels, whichever layout is
        // active. Russian, Japanese and Korean also get tighter line spacing on the two name
        // labels.
        if (Utility.GetFont() != null)
        {
            tempFont = Utility.GetFont();
            cost.font = tempFont;
            OfferNameText.font = tempFont;
            heroName.font = tempFont;
            if (LocalizationManager.Instance.GetCurrentLanguage() == "ru" || LocalizationManager.Instance.GetCurrentLanguage() == "ja" || LocalizationManager.Instance.GetCurrentLanguage() == "ko")
            {
                heroName.lineSpacing = 0.8f;
                OfferNameText.lineSpacing = 0.8f;
            }            
        }

        // This condition is the same one BuyButonClick checks. Any product that can be bought
        // therefore always has a subscribed controller, and other products never get one here.
        if (storeInfo.costUsd > 0 || (storeInfo.costUsd == 0 && string.IsNullOrEmpty(storeInfo.productCostType)) )
        {
            inappController = GameManager.Instance.GetComponent<InappController>();
            inappController.InAppPurchaseAction += onInappResult;
        }


        if (storeInfo.costUsd > 0)
        {

            // Prefers the price text the store returns for this product id. Without it the label
            // shows "$" plus costUsd, for example "$4.99".
            string localizedPrice = inappController.getLocalisedPrice(storeInfo.productIdentifier);
            if (!string.IsNullOrEmpty(localizedPrice))
            {
                cost.text = localizedPrice;
            }
            else
            {
                cost.text = "$" + storeInfo.costUsd;
            }
        }

        //IAP to YG flow added for starter pack
        if (SessionDb.DB != null && SessionDb.DB.isIAPConversion && SessionDb.DB.IapCredits > 0 && Mathf.CeilToInt(storeInfo.costUsd) <= SessionDb.DB.IapCredits)
        {
            // Shown when credit conversion is active and the credits cover the price rounded up. A
            // cost of 4.99 shows as "5" credits. BuyButonClick uses the same test, so the label
            // matches what is deducted.
            ygCreditsObj.SetActive(true);
            cost.text = Mathf.CeilToInt(storeInfo.costUsd).ToString();
        }

        // Free products show "Free" and an empty price. This overwrites any price text set above.
        if (storeInfo.costUsd == 0 && string.IsNullOrEmpty(storeInfo.productCostType))
        {
            BuyButtonText.text = "Free";
            cost.text = string.Empty;
        }

        if(storeInfo != null )
        {
            // A non-empty offerString is shown as a badge on the circle sprite.
            if(!string.IsNullOrEmpty(storeInfo.offerString))
            {
                priceBG.sprite = Utility.GetImageFromPath("OfferPackBanner/New starter pack/Circle");
                priceBG.transform.gameObject.SetActive(true);
                discountText.text = storeInfo.offerString;
            }
            // Discounted packs show the crossed-out original price from the dummy product next to
            // the real price, and the price labels are shifted to make room. When the pack did not
            // subscribe above, the controller is looked up here only to read the price.
            if(storeInfo.discountPercentage > 0)
            {
                // Moves the real price right and places the struck-out price at a fixed offset to
                // its left.
                cost.transform.localPosition = new Vector3(-10f , 0 , 0);
                discountPriceText.transform.gameObject.SetActive(true);
                discountPriceText.transform.localPosition = new Vector3(-335 , 15, 0);

                string localizedPrice = (inappController != null ? inappController : GameManager.Instance.GetComponent<InappController>()).getLocalisedPrice(storeInfo.dummyProductIdentifier);
                if (!string.IsNullOrEmpty(localizedPrice))
                {
                    discountPriceText.text = localizedPrice;
                }
                else
                {
                    // Falls back to "$" plus dummyCostUsd when the store has no localized price
                    // for the dummy product.
                    discountPriceText.text = "$" + storeInfo.dummyCostUsd;
                }

                //IAP to YG flow added for starter pack with discount 
                if (SessionDb.DB != null && SessionDb.DB.isIAPConversion && SessionDb.DB.IapCredits > 0 && Mathf.CeilToInt(storeInfo.costUsd) <= SessionDb.DB.IapCredits)
                {
                    // Moves the credits object left to -135 so it fits beside both prices. Its y
                    // and z positions are kept.
                    ygCreditsObj.transform.localPosition = new Vector3(-135, ygCreditsObj.transform.localPosition.y, ygCreditsObj.transform.localPosition.z);
                }
            }
            else if(!string.IsNullOrEmpty(storeInfo.offerString))
            {
                // With a badge but no discount, only the price moves, to -150.
                cost.transform.localPosition = new Vector3(-150f, 0, 0);
            }
        }
    }    

    /// <summary>
    /// Fills the single currency tile. packBg gets the background named s1, the icon gets the
    /// reward texture named s2, the amount comes from productAmount and the name from localization
    /// key s3. It also hides the default layout and sets the title. All parameters are dereferenced
    /// despite their null defaults. A texture name missing from its array makes the texture null,
    /// and reading its width then throws.
    /// </summary>
    void setImages(Image img = null , Text text_One = null , Text text_Two = null , string s1 = null, string s2 = null, string s3 = null ,StoreInfo storeinfo = null)
    {
        Texture2D t1 = getTexture(bannerAssets["offerbannerbg"], s1);
        packBg.sprite = Sprite.Create(t1, new Rect(0, 0, t1.width,
                            t1.height), Vector2.one * 0.5f, 100);

        Texture2D t2 = getTexture(bannerAssets["offerbannerrewards"], s2);
         img.sprite = Sprite.Create(t2, new Rect(0, 0, t2.width,
                            t2.height), Vector2.one * 0.5f, 100);
        text_One.text = storeinfo.productAmount.ToString();
        text_Two.text = LocalizationManager.Instance.GetText(s3);
        defaultObj.SetActive(false);
        OfferNameText.text = storeinfo.title;
    }

    /// <summary>
    /// Returns the first texture whose name matches texName exactly. Returns null when the array is
    /// null or no name matches.
    /// </summary>
    private Texture2D getTexture(Texture2D[] texArray = null, string texName = null)
    {
        if (texArray != null)
        {
            Texture2D tempTexture = Array.Find(texArray, t => t.name == texName);
            return tempTexture;
        }
        return null;
    }

    /// <summary>
    /// Creates one tile and picks the layout from the number of tiles before this one. The first or
    /// second tile uses padding 250 and spacing 300. The third uses spacing 120, and the fourth
    /// uses no padding or spacing. From the fifth tile on, every tile is also rescaled; adding the
    /// fifth tile, for example, scales all five to 0.8.
    /// </summary>
    void InstantiateRewardItems(int index)
    {
        GameObject rewardItems = Instantiate(rewardItem) as GameObject;
        rewardItems.SetActive(true);
        rewardItems.transform.SetParent(rewardPanelTransform);
        rewardItemList.Add(rewardItems);
        // Only the layout values change here. The tile is parented first, so the layout group
        // arranges it together with the earlier tiles.
        if (instantiatedObjCount <= 1 && horizontalLayoutGroup!=null)
        {
            horizontalLayoutGroup.padding.left = 250; 
            horizontalLayoutGroup.spacing = 300;
        }
        else if (instantiatedObjCount == 2 && horizontalLayoutGroup != null)
        {
            horizontalLayoutGroup.padding.left = 0;
            horizontalLayoutGroup.spacing = 120;
        }
        else if (instantiatedObjCount == 3 && horizontalLayoutGroup != null)
        {
            horizontalLayoutGroup.padding.left = 0;
            horizontalLayoutGroup.spacing = 0;
        }
        else if (instantiatedObjCount > 3 && horizontalLayoutGroup != null)
        {
            horizontalLayoutGroup.padding.left = 0;
            horizontalLayoutGroup.spacing = 0;
            scaleRewardItems(rewardItemList);
        }
        SetRewardInfo(rewardList, rewardItems, index);
        // Incremented after SetRewardInfo, so the SetData loop sees the new count on its next
        // pass.
        instantiatedObjCount++;
    }

    /// <summary>
    /// Scales the children of each tile, not the tile roots: 0.8 for five tiles, 0.7 for six and
    /// 0.6 for seven. Any other count leaves the scale unchanged.
    /// </summary>
    void scaleRewardItems(List<GameObject> infoList)
    {
        if (infoList != null)
        {
            for (int i = 0; i < infoList.Count; i++)
            {
                for (int j = 0, c = infoList[i].transform.childCount; j < c; j++)
                {
                    if (infoList.Count == 5)
                    {
                        infoList[i].transform.GetChild(j).localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    }
                    else if (infoList.Count == 6)
                    {
                        infoList[i].transform.GetChild(j).localScale = new Vector3(0.7f, 0.7f, 0.7f);
                    }
                    else if (infoList.Count == 7)
                    {
                        infoList[i].transform.GetChild(j).localScale = new Vector3(0.6f, 0.6f, 0.6f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works out the amount text for the tile at index. It adds up minAmount and maxAmount over
    /// every matching row, where grouped categories match by categoryCode and other rows match by
    /// id. For example, two oc50 rows of 10–10 and 5–20 give 15 and 30, shown as "15+". Equal
    /// totals show just the number.
    /// </summary>
    void SetRewardInfo(List<CombatReward> info, GameObject obj, int index)
    {
        string compareString = info[index].id;

        string compareString2 = info[index].categoryCode;

        if (compareString2 == "oc88" || compareString2 == "oc50" || compareString2 == "oc52" || compareString2 == "oc24" || compareString2 == "oc71")
        {
            compareString = compareString2;
        }

        int iMinValue = 0;
        int iMaxValue = 0;

        foreach (CombatReward temp in info)
        {
            string id = null;

            id = temp.id;
            // For a grouped category, every row of that category counts its id as the category
            // code, so all of them join the sum. Rows of other categories keep their own id and do
            // not match.
            if (compareString2 == "oc88" || compareString2 == "oc50" || compareString2 == "oc52" || compareString2 == "oc24" || compareString2 == "oc71")
            {
                if (compareString2 == temp.categoryCode)
                {
                    id = compareString2;
                    compareString = id;
                }
            }

            if (compareString == id)
            {
                iMinValue += (int)temp.minAmount;
                iMaxValue += (int)temp.maxAmount;
            }

        }
        
        {
            string actualValue = string.Empty;
            // If the minimum total is above the maximum total, neither branch runs and the amount
            // text is left empty.
            if (iMinValue.Equals("0") || iMinValue == iMaxValue)
            {
                actualValue = iMinValue.ToString();
            }

            else if (iMinValue < iMaxValue)
            {
                actualValue = iMinValue.ToString() + "+";
            }
            Image rewardIcon = obj.transform.GetChild(0).GetComponent<Image>();
            Text rewardAmountText = obj.transform.GetChild(1).GetChild(0).GetComponent<Text>();
            Text rewardName = obj.transform.GetChild(2).GetChild(2).GetComponent<Text>();
            // The key is the category code for grouped rows and the reward id otherwise. A key not
            // listed here leaves the tile's icon, amount and name as the prefab made them.
            switch (compareString)
            {
                case "o1070":
                    setrewardImages(rewardIcon, rewardAmountText, rewardName, offerPackBG, "Offercoins", actualValue, "pack_coins");
                    break;
                case "o1069": 
                    setrewardImages(rewardIcon, rewardAmountText, rewardName, offerPackBG, "Offergems", actualValue, "pack_gems");
                    break;
                case "o1071":
                    setrewardImages(rewardIcon, rewardAmountText, rewardName, offerPackBG, "OfferEnergy", actualValue, "pack_of");
                    rewardName.text = rewardName.text + " " + LocalizationManager.Instance.GetText("storeEnergyTab");
                    break;
                case "oc50":
                    setrewardImages(rewardIcon, rewardAmountText, rewardName, offerPackBG, "OfferTricks", actualValue, "pack_of");
                    rewardName.text = rewardName.text + " " + LocalizationManager.Instance.GetText("tricks");
                    rewardIcon.SetNativeSize();
                    break;
                // The token tile does not call setrewardImages, so packBg is not touched here. Its
                // icon depends on the offer code: "o2016" gets multipleDarkToken and every other
                // code gets DifferentTypeToken. With no offerInfo the icon is left unchanged.
                case "oc88":
                    if (offerInfo != null)
                    {
                        if (offerInfo.code == "o2015")
                        {
                            Texture2D tempTex1 = getTexture(bannerAssets["offerbannerrewards"], "DifferentTypeToken");
                            rewardIcon.sprite = Sprite.Create(tempTex1, new Rect(0, 0, tempTex1.width,
                                    tempTex1.height), Vector2.one * 0.5f, 100);
                        }
                        else if (offerInfo.code == "o2016")
                        {
                            Texture2D tempTex2 = getTexture(bannerAssets["offerbannerrewards"], "multipleDarkToken");
                            rewardIcon.sprite = Sprite.Create(tempTex2, new Rect(0, 0, tempTex2.width,
                                    tempTex2.height), Vector2.one * 0.5f, 100);
                        }
                        else
                        {
                            Texture2D tempTex3 = getTexture(bannerAssets["offerbannerrewards"], "DifferentTypeToken");
                            rewardIcon.sprite = Sprite.Create(tempTex3, new Rect(0, 0, tempTex3.width,
                                    tempTex3.height), Vector2.one * 0.5f, 100);                            
                        }
                    }
                    rewardAmountText.text = actualValue;
                    rewardName.text = LocalizationManager.Instance.GetText("pack_token");
                    break;
                case "oc52":
                    setrewardImages(rewardIcon, rewardAmountText, rewardName, offerPackBG, "OfferArtifacts", actualValue, "pack_of");
                    rewardName.text = rewardName.text + " " + LocalizationManager.Instance.GetText("artifacts");
                    rewardIcon.SetNativeSize();
                    break;
                case "oc24":
                case "oc71":
                    setrewardImages(rewardIcon, rewardAmountText, rewardName, offerPackBG, "offerCards", actualValue, "pack_of");
                    rewardName.text = rewardName.text + " " + LocalizationManager.Instance.GetText("cards");
                    // Card icons get a fixed 256 by 256 size instead of their native size.
                    rewardIcon.rectTransform.sizeDelta = new Vector2(256, 256);
                    break;

                     
            }            
        }
    }

    /// <summary>
    /// Works like setImages, but the amount text is passed in as s3, and it neither hides the
    /// default layout nor sets the title. Every tile sets packBg again from the same offerPackBG
    /// name.
    /// </summary>
    void setrewardImages(Image img = null, Text text_One = null, Text text_Two = null, string s1 = null, string s2 = null, string s3 = null, string s4 = null)
    {
        Texture2D t1 = getTexture(bannerAssets["offerbannerbg"], s1);
        packBg.sprite = Sprite.Create(t1, new Rect(0, 0, t1.width,
                            t1.height), Vector2.one * 0.5f, 100);

        Texture2D t2 = getTexture(bannerAssets["offerbannerrewards"], s2);
        img.sprite = Sprite.Create(t2, new Rect(0, 0, t2.width,
                            t2.height), Vector2.one * 0.5f, 100);
        text_One.text = s3;
        text_Two.text = LocalizationManager.Instance.GetText(s4);
    }

    /// <summary>
    /// Plays the close sound and raises the session's showOfferLevel by the master offerPackLevel
    /// value. It then destroys the card, and OnDestroy removes the purchase handler.
    /// </summary>
    public void CloseButtonAction()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        if (SessionDb.DB != null)
        {
            SessionDb.DB.showOfferLevel += GameDb.DB.masterValues.offerPackLevel;
        }        
        Destroy(gameObject);
    }

    /// <summary>
    /// Acts only on the same condition under which SetData subscribed, so inappController is set
    /// whenever this branch runs. Without internet an alert is shown and nothing is bought.
    /// </summary>
    public void BuyButonClick()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
        if (storeInfo.costUsd > 0 || (storeInfo.costUsd == 0 && string.IsNullOrEmpty(storeInfo.productCostType)))
        {
            if (Utility.IsInternetAvailable())
            {
                //IAP to YG flow added for starter pack
                if (SessionDb.DB != null && SessionDb.DB.isIAPConversion && SessionDb.DB.IapCredits > 0 && Mathf.CeilToInt(storeInfo.costUsd) <= SessionDb.DB.IapCredits)
                {
                    // Credits are deducted here, before PurchaseProduct is called, not in
                    // onInappResult. With 10 credits, a cost of 4.99 takes 5 and leaves 5. A cost
                    // of 9.5 takes 10 and leaves 0, which also turns conversion off.
                    SessionDb.DB.IapCredits = SessionDb.DB.IapCredits - Mathf.CeilToInt(storeInfo.costUsd);
                    if (SessionDb.DB.IapCredits <= 0)
                    {
                        SessionDb.DB.isIAPConversion = false;
                    }
                    // The credit path passes true as the second argument; the normal path passes
                    // false.
                    inappController.PurchaseProduct(storeInfo, true, 1);
                }
                else
                {
                    inappController.PurchaseProduct(storeInfo, false, 1);
                }
                // The tap analytics event is sent only for offers with a non-zero timeForOffer.
                if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
                {
                    GameManager.Instance.OfferTapAnalytics("Store", storeInfo);
                }
            }
            else
            {
                GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
            }

        }
    }
    /// <summary>
    /// Handles the purchase event shared by every subscriber. Results for other product ids are
    /// ignored, and a failed result does nothing, so the card stays open and subscribed.
    /// </summary>
    void onInappResult(StoreInfo purchased, bool status)
    {
        if (purchased.id == storeInfo.id)
        {
            if (status)
            {
                // inAppRewardsAdded lives on the shared controller. If it is already set, this
                // card grants nothing and just closes. Otherwise it is set before the rewards are
                // granted.
                if (inappController.inAppRewardsAdded)
                {
                    Destroy(gameObject);
                    return;
                }
                else
                {
                    inappController.inAppRewardsAdded = true;
                    string[] productData = purchased.productType.Split('-');
                    // Splits productType the same way SetData does. The category picks the branch,
                    // and for "oc58" the id picks the currency.
                    switch (productData[0]) // to know the type of reward
                    {
                        case "oc58":
                        {
                            switch (productData[1])
                            {
                                case "o1070":
                                    // An amountPercentage of 0 grants a flat number of coins. Any
                                    // other value starts or extends a timed coin offer through the
                                    // end-time update below.
                                    if (storeInfo.amountPercentage == 0)
                                    {
                                        SessionDb.DB.currency.Add(CurrencyType.Coins, storeInfo.productAmount);
                                    }
                                    else
                                    {
                                        // Worked example: previous purchase stamp 1000, end 1600,
                                        // server time 1300 and duration "600". The elapsed value
                                        // becomes 300, the end becomes 1600 - 300 + 600 = 1900,
                                        // and both purchase stamps become 1300. On the first
                                        // purchase, when the stamp is 0, the duration is simply
                                        // added to the stored end. long.Parse throws on an empty
                                        // duration.
                                        if (SessionDb.DB.coinOfferPurchaseTime != 0)
                                        {
                                            SessionDb.DB.coinOfferPurchaseTime = ServerTimer.Instance.ServerTimeStamp;
                                            SessionDb.DB.coinOfferPurchaseTime = SessionDb.DB.coinOfferPurchaseTime - SessionDb.DB.coinOfferPurchasedTimePrevious;
                                        }
                                        SessionDb.DB.coinOfferEndTime = SessionDb.DB.coinOfferEndTime - SessionDb.DB.coinOfferPurchaseTime + long.Parse(storeInfo.offerEffectDuration);
                                        SessionDb.DB.isCoinOfferPurchased = true;
                                        SessionDb.DB.coinOfferPurchaseTime = ServerTimer.Instance.ServerTimeStamp;
                                        SessionDb.DB.coinOfferPurchasedTimePrevious = SessionDb.DB.coinOfferPurchaseTime;
                                        SessionDb.DB.coinsCount = storeInfo.amountPercentage;
                                        GameManager.Instance.ShowCoinsOfferTimer();
                                    }

                                    // The coins, gems, lives and XP branches all send a payload of
                                    // the same shape, differing only in the event name.
                                    AnalyticsManager.FireAnalyticsEvent("Purchase_Coins_Buy", new Dictionary<string, object>
                            {
                                 { "currentPlayerLevel", Utility.GetCharacterLevel("o615", true) },
                                { "currentEpisode", SessionDb.DB.GetCurrentEpisodeCode() },
                                { "currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems) },
                                { "IAPAmount", storeInfo.costUsd },
                                { "isProduction", 1 },
                                { "purchasedGems", storeInfo.productAmount },
                                    { "bundleId", storeInfo.productIdentifier },
                                            {"bucketName", SessionDb.DB != null ? SessionDb.DB.userInfo.bucketName: "" },
                                { "bucketCode" , SessionDb.DB != null ? SessionDb.DB.userInfo.bucketCode : ""}
                            });
                                    GameManager.Instance.InAppAnalytics("Store", storeInfo);
                                    // For install-based offers with an effect duration, the
                                    // session entry is marked ended now, the countdown is stopped
                                    // and the timer shows the localized "expired".
                                    if (storeInfo.offerBasedOnInstall)
                                    {
                                        if (!string.IsNullOrEmpty(storeInfo.offerEffectDuration) && storeInfo.offerEffectDuration != "0")
                                        {
                                            offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
                                            CancelInvoke("updateTimerText");
                                            timerText.text = LocalizationManager.Instance.GetText("expired");
                                        }
                                    }
                                    else
                                    {
                                        // For date-based offers with a purchase limit, the
                                        // existing entry's purchase count goes up by one and it
                                        // takes the current start and end dates. AddOffer is then
                                        // called with a count of 1 and the same dates.
                                        if (storeInfo.purchaseCounter > 0)
                                        {
                                            offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == storeInfo.id);
                                            if (offerInfo != null)
                                            {
                                                offerInfo.offerPurchasedCount = offerInfo.offerPurchasedCount + 1;
                                                offerInfo.offerStartDate = storeInfo.offerStartTime;
                                                offerInfo.offerEndDate = storeInfo.offerEndTime;
                                            }
                                            SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, 0, false, 1, storeInfo.offerStartTime, storeInfo.offerEndTime);
                                        }
                                    }
                                    break;
                                case "o1069":
                                    // Gems are always a flat grant; there is no timed branch.
                                    SessionDb.DB.currency.Add(CurrencyType.Gems, storeInfo.productAmount);

                                    AnalyticsManager.FireAnalyticsEvent("Purchase_Gems_Buy", new Dictionary<string, object>
                            {
                                { "currentPlayerLevel", Utility.GetCharacterLevel("o615", true) },
                                { "currentEpisode", SessionDb.DB.GetCurrentEpisodeCode() },
                                { "currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems) },
                                { "IAPAmount", storeInfo.costUsd },
                                { "isProduction", 1 },
                                { "purchasedGems", storeInfo.productAmount },
                               { "bundleId", storeInfo.productIdentifier },
                                 {"bucketName", SessionDb.DB != null ? SessionDb.DB.userInfo.bucketName: "" },
                             { "bucketCode" , SessionDb.DB != null ? SessionDb.DB.userInfo.bucketCode : ""}
                            });
                                    GameManager.Instance.InAppAnalytics("Store", storeInfo);
                                    if (storeInfo.offerBasedOnInstall)
                                    {
                                        // In this branch the expiry condition checks timeForOffer
                                        // rather than offerEffectDuration.
                                        if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
                                        {
                                            offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
                                            CancelInvoke("updateTimerText");
                                            timerText.text = LocalizationManager.Instance.GetText("expired");
                                        }
                                    }
                                    else
                                    {
                                        if (storeInfo.purchaseCounter > 0)
                                        {
                                            offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == storeInfo.id);
                                            if (offerInfo != null)
                                            {
                                                offerInfo.offerPurchasedCount = offerInfo.offerPurchasedCount + 1;
                                                offerInfo.offerStartDate = storeInfo.offerStartTime;
                                                offerInfo.offerEndDate = storeInfo.offerEndTime;
                                            }
                                            SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, 0, false, 1, storeInfo.offerStartTime, storeInfo.offerEndTime);
                                        }
                                    }
                                    break;
                                case "o1071":// energy
                                    // Lives follow the same pattern as coins: a flat grant when
                                    // amountPercentage is 0, otherwise a timed offer using the
                                    // same end-time update on the lives fields.
                                    if (storeInfo.amountPercentage == 0)
                                    {
                                        SessionDb.DB.currency.Add(CurrencyType.Lives, storeInfo.productAmount);
                                    }
                                    else
                                    {
                                        if (SessionDb.DB.livesOfferPurchasedTime != 0)
                                        {
                                            SessionDb.DB.livesOfferPurchasedTime = ServerTimer.Instance.ServerTimeStamp;
                                            SessionDb.DB.livesOfferPurchasedTime = SessionDb.DB.livesOfferPurchasedTime - SessionDb.DB.livesOfferPurchasedTimePrevious;
                                        }
                                        SessionDb.DB.livesOfferEndTime = SessionDb.DB.livesOfferEndTime - SessionDb.DB.livesOfferPurchasedTime + long.Parse(storeInfo.offerEffectDuration);
                                        SessionDb.DB.isLivesOfferPurchased = true;
                                        SessionDb.DB.livesOfferPurchasedTime = ServerTimer.Instance.ServerTimeStamp;
                                        SessionDb.DB.livesOfferPurchasedTimePrevious = SessionDb.DB.livesOfferPurchasedTime;
                                        SessionDb.DB.livesCount = storeInfo.amountPercentage;
                                        GameManager.Instance.ShowLiveOfferTimer();
                                    }

                                    AnalyticsManager.FireAnalyticsEvent("Purchase_Lives_Buy", new Dictionary<string, object>
                            {
                                { "currentPlayerLevel", Utility.GetCharacterLevel("o615", true) },
                                { "currentEpisode", SessionDb.DB.GetCurrentEpisodeCode() },
                                { "currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems) },
                                { "IAPAmount", storeInfo.costUsd },
                                { "isProduction", 1 },
                                { "purchasedGems", storeInfo.productAmount },
                                 {"bucketName", SessionDb.DB != null ? SessionDb.DB.userInfo.bucketName: "" },
                              { "bundleId", storeInfo.productIdentifier },
                                 { "bucketCode" , SessionDb.DB != null ? SessionDb.DB.userInfo.bucketCode : ""}
                            });
                                    GameManager.Instance.InAppAnalytics("Store", storeInfo);
                                    if (storeInfo.offerBasedOnInstall)
                                    {
                                        if (!string.IsNullOrEmpty(storeInfo.offerEffectDuration) && storeInfo.offerEffectDuration != "0")
                                        {
                                            offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
                                            CancelInvoke("updateTimerText");
                                            timerText.text = LocalizationManager.Instance.GetText("expired");
                                        }
                                    }
                                    else
                                    {
                                        if (storeInfo.purchaseCounter > 0)
                                        {
                                            offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == storeInfo.id);
                                            if (offerInfo != null)
                                            {
                                                offerInfo.offerPurchasedCount = offerInfo.offerPurchasedCount + 1;
                                                offerInfo.offerStartDate = storeInfo.offerStartTime;
                                                offerInfo.offerEndDate = storeInfo.offerEndTime;
                                            }
                                            SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, 0, false, 1, storeInfo.offerStartTime, storeInfo.offerEndTime);
                                        }
                                    }
                                    break;
                                case "o1068":// xp
                                    // XP has no flat grant. It always updates the timed XP offer,
                                    // using the same end-time update as coins and lives, and only
                                    // when the session exists.
                                    SessionDb sessionInfo = SessionDb.DB;
                                    if (sessionInfo != null)
                                    {
                                        if (sessionInfo.xpOfferPurchasedTime != 0)
                                        {
                                            sessionInfo.xpOfferPurchasedTime = ServerTimer.Instance.ServerTimeStamp;
                                            sessionInfo.xpOfferPurchasedTime = sessionInfo.xpOfferPurchasedTime - sessionInfo.xpOfferPurchasedTimePrevious;
                                        }
                                        sessionInfo.xpOfferEndTime = sessionInfo.xpOfferEndTime - sessionInfo.xpOfferPurchasedTime + long.Parse(storeInfo.offerEffectDuration);
                                        sessionInfo.isXpOfferPurchased = true;
                                        sessionInfo.xpOfferPurchasedTime = ServerTimer.Instance.ServerTimeStamp;
                                        sessionInfo.xpOfferPurchasedTimePrevious = sessionInfo.xpOfferPurchasedTime;
                                        sessionInfo.xpCount = storeInfo.amountPercentage;
                                        GameManager.Instance.ShowXpOfferTimer();
                                    }

                                    AnalyticsManager.FireAnalyticsEvent("Purchase_Xp_Buy", new Dictionary<string, object>
                            {
                                { "currentPlayerLevel", Utility.GetCharacterLevel("o615", true) },
                                { "currentEpisode", SessionDb.DB.GetCurrentEpisodeCode() },
                                { "currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems) },
                                { "IAPAmount", storeInfo.costUsd },
                                { "isProduction", 1 },
                                { "purchasedGems", storeInfo.productAmount },
                              { "bundleId", storeInfo.productIdentifier },
                                {"bucketName", SessionDb.DB != null ? SessionDb.DB.userInfo.bucketName: "" },
                             { "bucketCode" , SessionDb.DB != null ? SessionDb.DB.userInfo.bucketCode : ""}
                            });
                                    GameManager.Instance.InAppAnalytics("Store", storeInfo);
                                    if (storeInfo.offerBasedOnInstall)
                                    {
                                        if (!string.IsNullOrEmpty(storeInfo.offerEffectDuration) && storeInfo.offerEffectDuration != "0")
                                        {
                                            offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
                                            CancelInvoke("updateTimerText");
                                            timerText.text = LocalizationManager.Instance.GetText("expired");
                                        }
                                    }
                                    else
                                    {
                                        if (storeInfo.purchaseCounter > 0)
                                        {
                                            offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == storeInfo.id);
                                            if (offerInfo != null)
                                            {
                                                offerInfo.offerPurchasedCount = offerInfo.offerPurchasedCount + 1;
                                                offerInfo.offerStartDate = storeInfo.offerStartTime;
                                                offerInfo.offerEndDate = storeInfo.offerEndTime;
                                            }
                                            SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, 0, false, 1, storeInfo.offerStartTime, storeInfo.offerEndTime);
                                        }
                                    }
                                    break;
                            }
                            break;
                        }
                        case "oc78":
                        {
                            // to know the amount of reward
                            for (int i = 0; i < storeInfo.productAmount; i++)
                            {
                                string[] TreasureDetails = storeInfo.productType.Split(new char[2]
                                {
                                    ',' ,
                                    '-'
                                });

                                for (int j = 1; j < TreasureDetails.Length; j = j + 2)
                                {
                                    string tempTreasure = TreasureDetails[j];

                                    TreasureDiceInfo treasureDice = new TreasureDiceInfo();
                                    // The dice's endTime comes from ServerTimer's TimeStamp
                                    // property, not from ServerTimeStamp.
                                    treasureDice.endTime = ServerTimer.Instance.TimeStamp;
                                    treasureDice.tresureCode = tempTreasure;
                                    treasureDice.name = storeInfo.title;
                                    SessionDb.DB.AddTreasureDice(treasureDice);
                                    RewardsSession.Instance.AddTreasureDiceCount(1, "IAP");
                                }
                            }
                            // This branch tests the purchased product's purchaseCounter rather
                            // than storeInfo's. The two are equal here because the ids matched
                            // above.
                            if (purchased.purchaseCounter > 0)
                            {
                                offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == storeInfo.id);
                                if (offerInfo != null)
                                {
                                    offerInfo.offerPurchasedCount = offerInfo.offerPurchasedCount + 1;
                                    offerInfo.offerStartDate = storeInfo.offerStartTime;
                                    offerInfo.offerEndDate = storeInfo.offerEndTime;
                                }
                                SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, 0, false, 1, storeInfo.offerStartTime, storeInfo.offerEndTime);
                            }

                            GameManager.Instance.InAppAnalytics("Store", storeInfo);
                            // The offer is marked ended whatever its timing type.
                            offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
                            break;
                        }
                    }
                }
                // Unsubscribes before destroying. Destroy takes effect at the end of the frame, so
                // the offer count update on the next line still runs.
                if (inappController != null)
                {
                    inappController.InAppPurchaseAction -= onInappResult;
                    inappController = null;
                }
                Destroy(gameObject);
                RewardsSession.Instance.ChangeOfferCount();
            }
        }
    }
    /// <summary>
    /// Removes the handler on every destroy path: close, timer expiry and an already-granted
    /// purchase. Those paths do not unsubscribe themselves, so this stops the controller from
    /// calling a destroyed card.
    /// </summary>
    void OnDestroy()
    {
        if (inappController != null)
        {
            inappController.InAppPurchaseAction -= onInappResult;
            inappController = null;
        }
    }
    /// <summary>
    /// With local time, the remaining seconds come from the session entry's endTime, and the entry
    /// is created first if it is missing. Otherwise the remaining seconds are parsed from
    /// timeForEvent by TimeCalculation. The text is drawn once at once and then refreshed every
    /// second.
    /// </summary>
    void setTimer(string timeForEvent)
    {
        timerPanel.SetActive(true);
        if (storeInfo.isLocalTime)
        {
            offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == storeInfo.id);
            if (offerInfo == null)
            {
                leftTime = int.Parse(storeInfo.timeForOffer);
                SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, ServerTimer.Instance.ServerTimeStamp + leftTime, false, 0, null, null);
                offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == storeInfo.id);
            }
            else
            {
                // Example: an entry ending at 4600 read at server time 1000 leaves 3600 seconds.
                leftTime = (offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp);
            }
        }
        else
        {
            leftTime = (int)TimeCalculation.GetTotalRemainingSeconds(timeForEvent);
        }


        updateTimerText();
        InvokeRepeating("updateTimerText", 1f, 1f);
    }


    /// <summary>
    /// Formats leftTime first and only then recomputes it, so each tick shows the value computed on
    /// the tick before. Some zero units are dropped: 1d 0h 5m 3s shows "1d 5m 3s" and 2h 0m 7s
    /// shows "2h 7s". Seconds are always shown.
    /// </summary>
    void updateTimerText()
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(leftTime);
        int days = timeSpan.Days;
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        int seconds = timeSpan.Seconds;
        string timeString = string.Empty;
        bool hasExpired = false;
        if (days > 0)
        {
            if (hours > 0)
            {
                if (minutes > 0)
                {
                    timeString = days + "d " + hours + "h " + minutes + "m " + seconds + "s";
                }
                else
                {
                    timeString = days + "d " + hours + "h " + seconds + "s";
                }
            }
            else
            {
                if (minutes > 0)
                timeString = days + "d " + minutes + "m " + seconds + "s";
                else
                    timeString = days + "d " + seconds + "s";
            }

        }
        else if (hours > 0)
        {
            if (minutes > 0)
            {
                timeString = hours + "h " + minutes + "m " + seconds + "s";
            }
            else
            {
                timeString = hours + "h " + seconds + "s";
            }
        }
        else if (minutes > 0)
        {
            timeString = minutes + "m " + seconds + "s";
        }
        else
        {
            timeString = seconds + "s";
        }

        // A negative TimeSpan has negative components, so any leftTime below zero, such as -1,
        // marks the offer expired.
        if (days < 0 || hours < 0 || minutes < 0 || seconds < 0)
        {
            hasExpired = true;
        }

        // Without a session entry, the remaining time is parsed again from timeForOffer on each
        // tick.
        if (offerInfo != null)
        {
            leftTime = (offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp);
        }
        else
        {
            leftTime = (int)TimeCalculation.GetTotalRemainingSeconds(storeInfo.timeForOffer);
        }

        if (hasExpired)
        {
            timerText.text = LocalizationManager.Instance.GetText("expired");
            Destroy(gameObject);
            CancelInvoke("updateTimerTextNew");
            return;
        }

        // When the recomputed value drops below zero, the timer is hidden and the card destroyed
        // without showing "expired". The expired path above instead shows it first.
        if (leftTime < 0)
        {
            CancelInvoke("updateTimerTextNew");
            timerText.gameObject.SetActive(false);
            timerPanel.SetActive(false);
            Destroy(gameObject);

        }
        else
        {
            // Both branches show the same text.
            if (isStart)
            {
                timerText.text = timeString;
            }
            else
            {
                timerText.text = timeString;
            }
        }
    }

    /// <summary>
    /// Computes the seconds until start and until end once. isStart records whether the start is
    /// still ahead. The first text is drawn at once and then refreshed every second.
    /// </summary>
    void setTimerNew(string timeForEvent, string timeForEndEvent)
    {
        timerPanel.SetActive(true);

        startTime = TimeCalculation.GetTotalRemainingSeconds(timeForEvent);
        if (startTime > 0)
        {
            isStart = true;
        }
        else
        {
            isStart = false;
        }
        endTime = TimeCalculation.GetTotalRemainingSeconds(timeForEndEvent);

        updateTimerTextNew();
        InvokeRepeating("updateTimerTextNew", 1f, 1f);
    }


    /// <summary>
    /// Shows the time left until start while isStart is set, otherwise the time left until end.
    /// Only endTime counts down, and the card closes when endTime drops below zero, even while the
    /// start time is being shown. For example, with endTime 2 the ticks show "2s", then "1s", and
    /// the third tick destroys the card before any text is shown.
    /// </summary>
    void updateTimerTextNew()
    {
        TimeSpan timeSpan;
        if (isStart)
        {
            timeSpan = TimeSpan.FromSeconds(startTime);
        }
        else
        {
            timeSpan = TimeSpan.FromSeconds(endTime);
        }

        int days = timeSpan.Days;
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        int seconds = timeSpan.Seconds;
        string timeString = string.Empty;
        bool hasExpired = false;
        if (days > 0)
        {
            if (hours > 0)
            {
                if (minutes > 0)
                {
                    timeString = days + "d " + hours + "h " + minutes + "m " + seconds + "s";
                }
                else
                {
                    timeString = days + "d " + hours + "h " + seconds + "s";
                }
            }
            else
            {
                if (minutes > 0)
                    timeString = days + "d " + minutes + "m " + seconds + "s";
                else
                    timeString = days + "d " + seconds + "s";
            }

        }
        else if (hours > 0)
        {
            if (minutes > 0)
            {
                timeString = hours + "h " + minutes + "m " + seconds + "s";
            }
            else
            {
                timeString = hours + "h " + seconds + "s";
            }
        }
        else if (minutes > 0)
        {
            timeString = minutes + "m " + seconds + "s";
        }
        else
        {
            timeString = seconds + "s";
        }

        // A negative value on the side being shown shows "expired" and destroys the card at once.
        if (days < 0 || hours < 0 || minutes < 0 || seconds < 0)
        {
            hasExpired = true;
        }

        endTime--;
        if (hasExpired)
        {
            timerText.text = LocalizationManager.Instance.GetText("expired");
            Destroy(gameObject);
            CancelInvoke("updateTimerTextNew");
            return;
        }
        if (endTime < 0)
        {
            CancelInvoke("updateTimerTextNew");
            timerText.gameObject.SetActive(false);
            timerPanel.SetActive(false);
            Destroy(gameObject);

        }
        else
        {
            // Both branches show the same text.
            if (isStart)
            {
                timerText.text = timeString;
            }
            else
            {
                timerText.text = timeString;
            }
        }
    }
}
