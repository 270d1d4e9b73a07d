// Stand-in for the Google Play in-app billing plug-in's calls (GoogleIAB). There is no store here,
// so billing answers unpaid: a purchase fails and nothing is owned. Only a test may make one
// purchase succeed, through TestGrantPurchase. Answers arrive as GoogleIABManager events on a later
// frame, as they do from the real store.
using System.Collections.Generic;

public static class GoogleIAB
{
	/// <summary>
	/// Error code of a failed purchase: billing is unavailable.
	/// </summary>
	private const int BillingUnavailable = 3;

	private static readonly HashSet<string> msGranted = new HashSet<string>();
	private static readonly List<GooglePurchase> msOwned = new List<GooglePurchase>();
	private static int msNextOrder;

	/// <summary>
	/// Starts billing; it reports itself supported, so purchases can be tried (and fail).
	/// </summary>
	public static void init(string publicKey)
	{
		GoogleIABManager.BillingSupported();
	}

	/// <summary>
	/// Reports the purchases owned and not yet consumed; the store lists no products.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(msOwned), new List<GoogleSkuInfo>());
	}

	/// <summary>
	/// Buys the product: fails unless a test granted it.
	/// </summary>
	public static void purchaseProduct(string sku)
	{
		if (!msGranted.Remove(sku))
		{
			GoogleIABManager.PurchaseFailed("Google Play billing is not available here", BillingUnavailable);
			return;
		}
		msNextOrder++;
		GooglePurchase purchase = new GooglePurchase { productId = sku, purchaseToken = "test-token-" + msNextOrder, signature = string.Empty };
		msOwned.Add(purchase);
		string purchaseData = "{\"productId\":\"" + sku + "\",\"purchaseToken\":\"" + purchase.purchaseToken + "\"}";
		GoogleIABManager.PurchaseSucceeded(purchaseData, purchase);
	}

	/// <summary>
	/// Uses up an owned product so it can be bought again; fails when it is not owned.
	/// </summary>
	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = msOwned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku);
			return;
		}
		msOwned.Remove(purchase);
		GoogleIABManager.ConsumePurchaseSucceeded(purchase);
	}

	/// <summary>
	/// FOR TESTS ONLY: makes the next purchaseProduct of this sku succeed. Nothing in the game or
	/// the Player calls it.
	/// </summary>
	public static void TestGrantPurchase(string sku)
	{
		msGranted.Add(sku);
	}
}
