// Stand-in for the app store's billing service: it knows the products the game registers with their US-dollar
// prices and shows them plainly ("$4.99"); every purchase request fails (nobody pays) unless a test's own call
// (BillingService.TestCompleteNext) makes the next request for that product report a purchase. Results come at
// the end of the frame, as the store's callback would.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Billing
{
	public static class BillingService
	{
		static readonly Dictionary<string, float> prices = new Dictionary<string, float>();
		static readonly List<string> paidNext = new List<string>();

		static BillingService() { FrameLoop.OnReset += () => { prices.Clear(); paidNext.Clear(); }; }

		/// <summary>Registers the products for sale with their prices in US dollars (the store console's list).</summary>
		public static void RequestProducts(IDictionary<string, float> usdPrices)
		{
			foreach (KeyValuePair<string, float> product in usdPrices) prices[product.Key] = product.Value;
		}

		/// <summary>The product's price as the store shows it, or empty when the store does not know the product.</summary>
		public static string GetLocalizedPrice(string productId)
		{
			float usd;
			if (productId == null || !prices.TryGetValue(productId, out usd)) return string.Empty;
			return "$" + ((decimal)usd).ToString("0.00", CultureInfo.InvariantCulture);
		}

		/// <summary>Asks the store to sell the product; onResult(true) only when it was paid.</summary>
		public static void Purchase(string productId, int quantity, Action<bool> onResult)
		{
			bool paid = quantity > 0 && productId != null && prices.ContainsKey(productId) && paidNext.Remove(productId);
			FrameLoop.pumps.Add(() => { onResult(paid); return true; });
		}

		/// <summary>Test hook, for tests only: the next purchase request for this product is paid.</summary>
		public static void TestCompleteNext(string productId) { paidNext.Add(productId); }
	}
}
