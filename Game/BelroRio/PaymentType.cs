using System;

namespace BelroRio
{
    /// <summary>
    /// 支付方式
    /// </summary>
    public enum PaymentType
    {
        /// <summary>
        /// 支付宝
        /// </summary>
        Alipay = 0x00,
        /// <summary>
        /// 信用卡
        /// </summary>
        Credit = 0x01,
        /// <summary>
        /// 借记卡
        /// </summary>
        Debit = 0x02,
        /// <summary>
        /// Paypal
        /// </summary>
        Paypal = 0x03,
        /// <summary>
        /// 微软市场
        /// </summary>
        [Obsolete]
        Market = 0x04,
        /// <summary>
        /// 微软市场 (Windows Phone Marketplace): the current name of Market, with its value
        /// </summary>
        WPM7 = 0x04,
        /// <summary>
        /// 统一支付: the SDK's own payment page, where the player picks any supported way to pay
        /// </summary>
        Unified = 0x05
    }
}
