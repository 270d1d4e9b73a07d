/*
 * Records which products have given their first-purchase gift and how many times each product's
 * purchase gift was given, keyed by product id. The two Init methods fill these from server
 * strings of PayTemplate template ids, mapping each id to its ProductId. CanFirstPayed and
 * CanPurchasePayed decide whether a gift is still due, and PaySuccess grants the gifts that are
 * due and updates the records. FirstPay consults CanFirstPayed when it is constructed.
 */
using UnityEngine;

using System.Collections.Generic;
public class PayManager
{

    /// <summary>
    /// 首次已经充值的产品Id
    /// </summary>
    public List<string> mFirstPayed = new List<string>();

    /// <summary>
    /// 支付礼品卡片ProductId与已经充值次数
    /// </summary>
    public Dictionary<string, int> mPurchasePayed = new Dictionary<string, int>();

    /// <summary>
    /// 初始化首次奖励
    /// </summary>
    /// <param name="firstPayedStr"></param>
    public void InitFirstPayed(string firstPayedStr)
    {
        // Comma-separated template ids, e.g. "12,15", are added to the existing list; an empty
        // string adds nothing, and a repeated id or two templates with the same product leave one
        // entry.
        if (firstPayedStr.Length > 0)
        {
            string[] firstPayeds = firstPayedStr.Split(',');
            foreach (string firstPayed in firstPayeds)
            {
                int templateId = int.Parse(firstPayed);
                PayTemplate tmpPayTemplate = PayTemplate.GetTemplate(templateId);
                
                if (!mFirstPayed.Contains(tmpPayTemplate.ProductId))
                {
                    mFirstPayed.Add(tmpPayTemplate.ProductId);
                    Debug.Log("已经首次充值:" + tmpPayTemplate.ProductId);
                }
            }
        }
    }

    /// <summary>
    /// 格式:Prodecut_Count,Prodecut_Count,...
    /// </summary>
    /// <param name="purchasePayedStr"></param>
    public void InitPurchasePayed(string purchasePayedStr)
    {
        if (purchasePayedStr.Length > 0)
        {
            string[] purchasePayeds = purchasePayedStr.Split(',');
            foreach (string purchasePayed in purchasePayeds)
            {
                // Each entry is templateId_count, e.g. "12_2" stores 2; the count replaces any
                // earlier value for that product, so when two entries share a product the last one
                // wins.
                string[] idCount = purchasePayed.Split('_');
                int templateId = int.Parse(idCount[0]);
                PayTemplate tmpPayTemplate = PayTemplate.GetTemplate(templateId);
                if (!mPurchasePayed.ContainsKey(tmpPayTemplate.ProductId))
                {
                    mPurchasePayed.Add(tmpPayTemplate.ProductId, 0);
                }
                mPurchasePayed[tmpPayTemplate.ProductId] = int.Parse(idCount[1]);
                Debug.Log("支付奖励:" + tmpPayTemplate.ProductId + " 已经支付" + int.Parse(idCount[1])+"次");
            }
        }
    }

    /// <summary>
    /// 首次充值是否已经获得
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    public bool CanFirstPayed(string productId)
    {
        return !mFirstPayed.Contains(productId);
    }

    /// <summary>
    /// 是否还能参加支付活动
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    public bool CanPurchasePayed(string productId)
    {
        // The gift is due only when the product's PurchaseGiftCount is positive and its recorded
        // count is below it, and a product with no record counts as zero; e.g. with a limit of 3,
        // a count of 2 gives true and a count of 3 gives false.
        PayTemplate tmpPayTemplate = PayTemplate.ProductIdDic[productId];
        if (tmpPayTemplate == null)//有效
        {
            return false;
        }

        if (tmpPayTemplate.PurchaseGiftCount > 0)//支持参加支付活动
        {
            //支付活动是否已经参加
            if (!mPurchasePayed.ContainsKey(productId) || mPurchasePayed[productId] < tmpPayTemplate.PurchaseGiftCount)
            {
                return true;
            }
        }
        return false;
    }

    public void PaySuccess(string productId)
    {
        PayTemplate tmpPayTemplate = PayTemplate.ProductIdDic[productId];
        if (tmpPayTemplate == null)//有效
        {
            return;
        }

        //首次充值是否已经获得
        if (CanFirstPayed(productId))
        {
            ///添加首次充值
            GameApp.GameWorld.PlayerTown.AddResources((ECurrencyType)tmpPayTemplate.FirstGiftType, tmpPayTemplate.FirstGift, "first_gift");
            mFirstPayed.Add(productId);
            Debug.Log("Add First Gift!!" + tmpPayTemplate.FirstGift);
        }

        //充值活动
        if (CanPurchasePayed(productId))
        {
            if (!mPurchasePayed.ContainsKey(productId))
            {
                mPurchasePayed.Add(productId, 0);
            }
            mPurchasePayed[productId]++;

            //增加玩家的资源
            GameApp.GameWorld.PlayerTown.AddResources((ECurrencyType)tmpPayTemplate.PurchaseGiftType, tmpPayTemplate.PurchaseGift, "purchase_gift");
            Debug.Log("Add Purchase Gift!!" + tmpPayTemplate.PurchaseGift);
        }
    }
}
