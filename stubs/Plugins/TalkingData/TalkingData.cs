// Stand-in for the TalkingData game analytics SDK (TalkingData, TDGAAccount, TDGAVirtualCurrency,
// TDGAItem): events are written to the log; nothing is sent.
using UnityEngine;

/// <summary>
/// GetInstance makes one shared TalkingData on its first call, while SetAccount makes a new
/// TDGAAccount on every call and keeps its id only to label that account's later log lines.
/// </summary>
public class TalkingData
{
	private static TalkingData msInstance;

	/// <summary>
	/// The player's account, once it is set.
	/// </summary>
	public TDGAAccount account;

	public static TalkingData GetInstance()
	{
		if (msInstance == null) msInstance = new TalkingData();
		return msInstance;
	}
}

public class TDGAAccount
{
	private string mAccountId;

	public static TDGAAccount SetAccount(string accountId)
	{
		Debug.Log("TalkingData account: " + accountId);
		return new TDGAAccount { mAccountId = accountId };
	}

	public void SetAccountName(string name)
	{
		Debug.Log("TalkingData account " + mAccountId + " name: " + name);
	}

	public void SetLevel(int level)
	{
		Debug.Log("TalkingData account " + mAccountId + " level: " + level);
	}
}

public static class TDGAVirtualCurrency
{
	public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
	{
		Debug.Log("TalkingData charge request: " + orderId + " " + iapId + " " + currencyAmount + " " + currencyType + " for " + virtualCurrencyAmount + " by " + paymentType);
	}

	public static void OnChargeSuccess(string orderId)
	{
		Debug.Log("TalkingData charge success: " + orderId);
	}

	public static void OnReward(double amount, string reason)
	{
		Debug.Log("TalkingData reward: " + amount + " for " + reason);
	}
}

public static class TDGAItem
{
	public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
	{
		Debug.Log("TalkingData item purchase: " + itemNumber + " x " + item + " for " + priceInVirtualCurrency);
	}
}
