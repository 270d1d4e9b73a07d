// Stand-in for the Google Play in-app billing plug-in's event object (GoogleIABManager) and its
// data (GooglePurchase, GoogleSkuInfo). The store's answers are queued on a GameObject and raised
// as these events on its next Update.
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

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	private List<Action> mAnswers = new List<Action>();

	/// <summary>
	/// Queues a store answer on the manager object (made when missing) for its next Update.
	/// </summary>
	private static void Later(Action answer)
	{
		GameObject go = GameObject.Find("GoogleIABManager");
		if (go == null) go = new GameObject("GoogleIABManager");
		GoogleIABManager manager = go.GetComponent<GoogleIABManager>();
		if (manager == null) manager = go.AddComponent<GoogleIABManager>();
		manager.mAnswers.Add(answer);
	}

	void Update()
	{
		List<Action> answers = new List<Action>(mAnswers);
		mAnswers.Clear();
		foreach (Action answer in answers) answer();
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
