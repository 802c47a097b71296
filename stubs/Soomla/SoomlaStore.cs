// Stand-in for the Soomla store (the platform's in-app billing): every purchase ends "not paid"
// (cancelled) unless a test itself has set TestPurchasesPaid.
using System;

namespace Soomla.Store
{
	public static class SoomlaStore
	{
		public static bool TestPurchasesPaid;

		public static void BuyMarketItem(string productId, string payload)
		{
			if (TestPurchasesPaid)
			{
				StoreEvents.OnMarketPurchase?.Invoke(productId, payload);
			}
			else
			{
				StoreEvents.OnMarketPurchaseCancelled?.Invoke(productId);
			}
		}
	}

	public static class StoreEvents
	{
		public static Action<string, string> OnMarketPurchase;
		public static Action<string> OnMarketPurchaseCancelled;
	}
}
