// Stand-in for the Google Play in-app billing plug-in's events (GoogleIABManager) and its data
// (GooglePurchase, GoogleSkuInfo). The store's answers are raised as these events on a later frame
// (PluginAnswers).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
	public string purchaseToken;
	public string signature;

	public override string ToString()
	{
		return productId + " " + purchaseToken;
	}
}

public class GoogleSkuInfo
{
	public string productId;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	// The game listens for these two, but here billing is always there and the inventory always
	// answers (with what is owned), so they are never raised.
#pragma warning disable CS0067
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore CS0067
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	private static void Later(Action answer)
	{
		PluginAnswers.Later("GoogleIABManager", answer);
	}

	internal static void BillingSupported()
	{
		Later(() => billingSupportedEvent?.Invoke());
	}

	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Later(() => queryInventorySucceededEvent?.Invoke(purchases, skus));
	}

	internal static void PurchaseFailed(string error, int response)
	{
		Debug.Log("Google billing purchase failed: " + error);
		Later(() => purchaseFailedEvent?.Invoke(error, response));
	}

	/// <summary>
	/// A bought product: first handed over for verification, then reported bought.
	/// </summary>
	internal static void PurchaseSucceeded(string purchaseData, GooglePurchase purchase)
	{
		Later(() =>
		{
			purchaseCompleteAwaitingVerificationEvent?.Invoke(purchaseData, purchase.signature);
			purchaseSucceededEvent?.Invoke(purchase);
		});
	}

	internal static void ConsumePurchaseFailed(string error)
	{
		Later(() => consumePurchaseFailedEvent?.Invoke(error));
	}

	internal static void ConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		Later(() => consumePurchaseSucceededEvent?.Invoke(purchase));
	}
}
