/*
 * Unity component that starts purchases on three payment routes (the WP8Store, the WFKPaypal SDK
 * route and Google Play) and reports each resulting trade to the game server. Start subscribes to
 * the Google Play billing events and initializes billing, and OnDisable removes those handlers;
 * Google Play purchases are made only after billingSupportedEvent. Trades come from the purchase
 * verification event, the inventory query, the Windows Phone license list and the SDK's unsynced
 * trades. All of them go through the SendTrade coroutine, which Base64-encodes the trade id,
 * records it in mTradeList, waits for the socket and repeats PayCheck until a reply is flagged.
 * PurchaseProduct is static and must be set before Purchase or a purchase callback runs.
 */
using UnityEngine;
using System.Collections;
using BelroRio;
using static BelroRio.SDKManager.MsMarketPurchase;
using System.Collections.Generic;
using System;
using GA;

public class Pay : MonoBehaviour
{
    /// <summary>
    /// Product being bought; Purchase, the Windows Phone purchase callback and the verification
    /// event all read its ProductId.
    /// </summary>
    public static PayTemplate PurchaseProduct;
    /// <summary>
    /// Set only by billingSupportedEvent; until then a Google Play purchase sends only the try
    /// event and opens the wait panel without buying.
    /// </summary>
    private bool mIsSupposePurchase = false;
	/// <summary>
	/// Cleared at the start of SendTrade's retry loop; while it stays false, PayCheck is sent again
	/// every three seconds.
	/// </summary>
	public bool mIsReceivePayCheck = false;
	
    #region GOOGLEPLAY
    private readonly string mPublishKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    #endregion

    /// <summary>
    /// Known trade ids in the Base64 form SendTrade adds; only the keys are read, and every value
    /// stored is false.
    /// </summary>
    private Dictionary<string, bool> mTradeList = new Dictionary<string, bool>();

    void Start()
    {
        //订阅事件
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

        //初始化GooglePlay SDK
        GoogleIAB.init(mPublishKey);
    }

    void Update()
    {
    }

    /// <summary>
    /// Removes each handler that Start added, so a disabled component gets no billing callbacks;
    /// Unity runs Start only once, so re-enabling does not subscribe again.
    /// </summary>
    void OnDisable()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="paymentType"></param>
    public void Purchase(EPaymentType paymentType)
    {
        // mIsPaying is set before the route is chosen, and the wait panel opens after the switch
        // on every route, including the default; PurchaseFail is what closes that panel.
        GameApp.GameWorld.mIsPaying = true;
        Debug.Log("Purchase id:" + PurchaseProduct.ProductId);
        switch (paymentType)
        {
            //WindowsPhone关联支付
            case EPaymentType.WP8Store:
                BelroRio.SDKManager.Business.Pay(PurchaseProduct.ProductId, PaymentType.WPM7);
                API.Design.NewEvent("iap_aciton:" + PurchaseProduct.ProductId + ":try_windows");
                break;
            case EPaymentType.WFKPaypal:
                BelroRio.SDKManager.Business.Pay(PurchaseProduct.ProductId, PaymentType.Unified);
                API.Design.NewEvent("iap_aciton:" + PurchaseProduct.ProductId + ":try_paypal");
                break;
            case EPaymentType.GooglePlay:
                if (mIsSupposePurchase)
                {
                    GoogleIAB.purchaseProduct(PurchaseProduct.ProductId);
                }
                API.Design.NewEvent("iap_aciton:" + PurchaseProduct.ProductId + ":try_googleplay");
                break;
            default:
                break;
        }

        GameApp.GameGui.OpenUI(EUiPanel.BoxColliderWaitting);
    }

    /// <summary>
    /// 检查未处理的内容
    /// </summary>
    public void CheckUnhandlePurchase()
    {
        // Only Google Play is checked here; the Windows Phone license check and the SDK's unsynced
        // trade check are separate public methods.
        CheckUnhandlePurchaseGooglePlay();
    }

    public void PurchaseFail()
    {
        GameApp.GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
    }

    IEnumerator SendTrade(EPaymentType type, string tradeId, string signature, string productId)
    {
        // An empty trade id ends the coroutine at once, so nothing is encoded, recorded or sent.
        if (tradeId.Length == 0)
        {
            yield break;
        }

        Debug.Log("SendTrade : " + type.ToString() + "   : " + productId + "   : " + tradeId + "  : " + signature);

        // The server gets the Base64 of the UTF-8 trade id, and mTradeList keeps the same encoded
        // form, so IsLegalTrade and ClearTradeNo must be given encoded ids; e.g. "abc" becomes
        // "YWJj".
        byte[] byteResult = System.Text.Encoding.UTF8.GetBytes(tradeId);
        tradeId = Convert.ToBase64String(byteResult);
        Debug.Log(tradeId);
        AddTradeNo(tradeId);

        // Polls once a second until the socket connects, then resends PayCheck every three seconds
        // until mIsReceivePayCheck is set and the player is logged in; the loop has no retry
        // limit.
        while (!GameApp.ClientSocket.Connected)
        {
            yield return new WaitForSeconds(1.0f);
        }
		
		mIsReceivePayCheck = false;
        while (!mIsReceivePayCheck || !GameApp.msInstance.mIsLogin)
        {
            GameApp.GameWorld.PayCheck(type, tradeId, signature, PayTemplate.ProductIdDic[productId].TemplateID);
            yield return new WaitForSeconds(3.0f);
        }
    }

    public void AddTradeNo(string tradeNo)
    {
        // An id that is already present is ignored, so adding it twice keeps one entry.
        if (!mTradeList.ContainsKey(tradeNo))
        {
            mTradeList.Add(tradeNo, false);
        }
    }

    public bool IsLegalTrade(string tradeNo)
    {
        return mTradeList.ContainsKey(tradeNo);
    }

    public void ClearTradeNo(string tradeNo)
    {
        // Removing an id that is not present does nothing.
        if (mTradeList.ContainsKey(tradeNo))
        {
            mTradeList.Remove(tradeNo);
        }
    }

    public void CheckUnhandlePurchaseNotWP()
    {
        // Asks the SDK for trades not yet synced and sends each one as a WFKPaypal trade with an
        // empty signature and the trade's goods id as product.
        BelroRio.SDKManager.Business.GetUnSyncTrade(delegate(BelroRio.TradeResultList tradeResultList)
        {
            //检查WindowsPhone
            foreach (BelroRio.TradeResult tr in tradeResultList.traderesult)
            {
                StartCoroutine(SendTrade(EPaymentType.WFKPaypal, tr.trade_no, string.Empty, tr.goods_id));
            }
        });
    }

    public void CheckUnhandlePurchaseWP()
    {
        // For every license that is both consumable and active, it fetches the receipt, sends the
        // receipt text as the trade id, and then reports the product as fulfilled.
        foreach (MsProductLicense temProLicense in MsCurrentApp.LicenseInformation.ProductLicenses.Values)
        {
            MsProductLicense productLicense = temProLicense;
            PayTemplate product = PayTemplate.ProductIdDic[productLicense.ProductId];
                Debug.Log(productLicense.ProductId + " : " + productLicense.IsConsumable + " : " + productLicense.IsActive);
                if (productLicense.IsConsumable && productLicense.IsActive)
                {
                    Debug.Log("ReportProductFulfillment : " + product.ProductId);    
                    // Fulfillment is reported only inside the receipt callback, after SendTrade
                    // has been started for that receipt.
                    MsCurrentApp.GetProductReceipt(productLicense.ProductId, delegate(string p)
                    {
                        Debug.Log("GetProductReceipt : ");
                        StartCoroutine(SendTrade(EPaymentType.WP8Store, p, string.Empty, productLicense.ProductId));
                        MsCurrentApp.ReportProductFulfillment(product.ProductId);
                    });
                }
        }
    }

    public void SDKManager_PayCompleted(object sender, PayResultEventArgs e)
    {
        Debug.Log("SDKManager_PayCompleted");

        // After a payment completes, every unsynced SDK trade is sent, not only the one just paid.
        BelroRio.SDKManager.Business.GetUnSyncTrade(delegate(BelroRio.TradeResultList tradeResultList)
        {
            foreach (BelroRio.TradeResult tr in tradeResultList.traderesult)
            {
                StartCoroutine(SendTrade(EPaymentType.WFKPaypal, tr.trade_no, string.Empty, tr.goods_id));
            }
        });
    }

    /// <summary>
    /// 弹出购买界面
    /// </summary>
    /// <param name="info"></param>
    public void ShowMarketPurchase(string info)
    {
        Debug.Log("ShowMarketPurchase : " + info);

        // Shows the store purchase for info; in the callback the product is reported fulfilled
        // first, and the returned string p is then sent as the trade id under PurchaseProduct's id
        // rather than info.
        MsCurrentApp.RequestProductPurchase(info, true, delegate(string p)
        {
            Debug.Log("RequestProductPurchase : " + p + " = " + PurchaseProduct.ProductId);
            Debug.Log(MsCurrentApp.LicenseInformation.IsTrial + " : " + MsCurrentApp.LicenseInformation.IsActive);

            //这样处理消耗品
            Debug.Log("ReportProductFulfillment : " + PurchaseProduct.ProductId);
            MsCurrentApp.ReportProductFulfillment(PurchaseProduct.ProductId);

            StartCoroutine(SendTrade(EPaymentType.WP8Store, p, string.Empty, PurchaseProduct.ProductId));
        });
    }

    /// <summary>
    /// 谷歌支付检查未完成支付
    /// </summary>
    public void CheckUnhandlePurchaseGooglePlay()
    {
        // Queries ownership of this fixed list of Google Play product ids; the results arrive in
        // queryInventorySucceededEvent or queryInventoryFailedEvent.
        string[] productIds = new string[] 	{ "android.test.purchased", "mc_store_0.99", "mc_store_1.99", "mc_store_2.99", "mc_store_9.99", "mc_store_19.99", "mc_store_49.99", "mc_store_99.99" };
        GoogleIAB.queryInventory(productIds);
    }

    /// <summary>
    /// 谷歌支付，标记消费
    /// </summary>
    /// <param name="productId"></param>
    public void ConsumePurchase(string productId)
    {
        // The result arrives through the consume events, which only log it.
        GoogleIAB.consumeProduct(productId);
    }

    void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
        mIsSupposePurchase = true;
    }

    void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));

        // Every owned purchase except the test product is sent with its purchase token and
        // signature; the test product is consumed instead of being sent.
        foreach (GooglePurchase purchase in purchases)
        {
            Debug.Log("-" + purchase.productId);
            if (!purchase.productId.Equals("android.test.purchased"))
            {
                StartCoroutine(SendTrade(EPaymentType.GooglePlay, purchase.purchaseToken, purchase.signature, purchase.productId));
            }
            else
            {
                ConsumePurchase(purchase.productId);
            }
        }
        foreach (GoogleSkuInfo sku in skus)
        {
            Debug.Log("+" + sku.productId);
        }
    }

    void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
    }

    /// <summary>
    /// The purchase data and signature go straight to SendTrade under PurchaseProduct's id; the
    /// wait panel is not closed here.
    /// </summary>
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);

        //购买成功，发送给服务器
        StartCoroutine(SendTrade(EPaymentType.GooglePlay, purchaseData, signature, PurchaseProduct.ProductId));
    }

    /// <summary>
    /// Logs only; the trade is sent from the verification event above.
    /// </summary>
    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("purchaseSucceededEvent: " + purchase);
    }

    /// <summary>
    /// On failure only the wait panel is closed, through PurchaseFail.
    /// </summary>
    void purchaseFailedEvent(string error, int response)
    {
        Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
        PurchaseFail();
    }

    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }

    void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
    }

}
