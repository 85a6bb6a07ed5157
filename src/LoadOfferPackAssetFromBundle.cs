using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The art of the offer-pack banners, by group: backgrounds ("offerbannerbg"), reward pictures ("offerbannerrewards")
/// and hero and token cards ("offerbannercardimage"). The game downloads them in asset bundles; here they come from
/// Resources/OfferPackBanner/&lt;group&gt;.
/// </summary>
public class LoadOfferPackAssetFromBundle
{
	static readonly string[] Groups = { "offerbannerbg", "offerbannerrewards", "offerbannercardimage" };
	static LoadOfferPackAssetFromBundle instance;

	public static LoadOfferPackAssetFromBundle Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LoadOfferPackAssetFromBundle();
			}
			return instance;
		}
	}

	public Dictionary<string, Texture2D[]> GetOfferBannerAssets()
	{
		Dictionary<string, Texture2D[]> assets = new Dictionary<string, Texture2D[]>();
		foreach (string group in Groups)
		{
			assets[group] = Resources.LoadAll<Texture2D>("OfferPackBanner/" + group);
		}
		return assets;
	}
}
