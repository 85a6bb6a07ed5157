using System;
using System.Collections.Generic;
using UnityEngine;
using Billing;

/// <summary>
/// In-app purchases, a component on the GameManager object. Prices and purchases go to the app store's billing
/// service; every result is reported to every listener through InAppPurchaseAction, and the listener showing that
/// product grants it.
/// </summary>
public class InappController : MonoBehaviour
{
	/// <summary>
	/// Raised with the product and whether it was paid. Listeners compare the product id with their own.
	/// </summary>
	public event Action<StoreInfo, bool> InAppPurchaseAction;

	/// <summary>
	/// Set by the listener that grants the current purchase, so a second listener for the same product grants
	/// nothing; cleared before each result is reported.
	/// </summary>
	public bool inAppRewardsAdded;

	bool productsRequested;

	/// <summary>
	/// The store's price text for the product, or empty when the store does not know it (callers then show
	/// "$" + costUsd).
	/// </summary>
	public string getLocalisedPrice(string productId)
	{
		RequestProducts();
		return BillingService.GetLocalizedPrice(productId);
	}

	/// <summary>
	/// Buys the product from the store. With fromIapCredits the caller has already taken the price from the IAP
	/// credits, so the purchase is reported as paid without the store.
	/// </summary>
	public void PurchaseProduct(StoreInfo info, bool fromIapCredits, int quantity = 1)
	{
		if (fromIapCredits)
		{
			Report(info, true);
			return;
		}
		RequestProducts();
		BillingService.Purchase(info.productIdentifier, quantity, paid => Report(info, paid));
	}

	void Report(StoreInfo info, bool paid)
	{
		inAppRewardsAdded = false;
		if (InAppPurchaseAction != null)
		{
			InAppPurchaseAction(info, paid);
		}
	}

	/// <summary>
	/// Tells the store, once, which products the game sells: each store item's product identifier at costUsd,
	/// and its dummy identifier (the undiscounted price) at dummyCostUsd. Items sharing an identifier share the
	/// first one's price, as the store holds one price a product.
	/// </summary>
	void RequestProducts()
	{
		if (productsRequested)
			return;
		Dictionary<string, float> products = new Dictionary<string, float>();
		foreach (StoreInfo store in GameDb.DB.stores)
		{
			if (!string.IsNullOrEmpty(store.productIdentifier))
				products.TryAdd(store.productIdentifier, store.costUsd);
			if (!string.IsNullOrEmpty(store.dummyProductIdentifier))
				products.TryAdd(store.dummyProductIdentifier, store.dummyCostUsd);
		}
		BillingService.RequestProducts(products);
		productsRequested = true;
	}
}
