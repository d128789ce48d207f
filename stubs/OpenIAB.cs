// Stand-in for OpenIAB (OnePF), the in-app billing service behind OpenIABGoogleInappManager: not rebuilt. Every purchase is refused (unpaid).
using System;

namespace OnePF
{
	public class Purchase
	{
		public string Sku;
	}

	public static class OpenIABEventManager
	{
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<string> purchaseFailedEvent;

		internal static void RaiseSucceeded(Purchase purchase)
		{
			Action<Purchase> handler = purchaseSucceededEvent;
			if (handler != null)
				handler(purchase);
		}

		internal static void RaiseFailed(string message)
		{
			Action<string> handler = purchaseFailedEvent;
			if (handler != null)
				handler(message);
		}
	}

	public static class OpenIAB
	{
		static bool payNext;

		// Answers at once, through OpenIABEventManager: refused, unless a test has called PayNextPurchaseForTest.
		public static void purchaseProduct(string sku)
		{
			if (payNext)
			{
				payNext = false;
				OpenIABEventManager.RaiseSucceeded(new Purchase { Sku = sku });
				return;
			}
			OpenIABEventManager.RaiseFailed("Purchase of " + sku + " refused: billing unavailable");
		}

		// For tests only (nothing in the game calls it): the next single purchase is paid.
		public static void PayNextPurchaseForTest()
		{
			payNext = true;
		}
	}
}
