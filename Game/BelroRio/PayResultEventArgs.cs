using System;

namespace BelroRio
{
    /// <summary>
    /// 支付结果
    /// </summary>
    public class PayResultEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets 状态
        /// </summary>
        public bool IsSuccess
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets 订单号
        /// </summary>
        public string TradeId
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets 商品编号
        /// </summary>
        public string GoodsId
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets 异常信息
        /// </summary>
        public Exception Exception
        {
            get;
            set;
        }

        /// <summary>
        /// Internal, so only this assembly raises payment results; callers should read Exception
        /// only when IsSuccess is false, though nothing here enforces it.
        /// </summary>
        internal PayResultEventArgs(bool isSuccess, string tradeId, string goodsId, Exception exception)
        {
            this.IsSuccess = isSuccess;
            this.TradeId = tradeId;
            this.GoodsId = goodsId;
            this.Exception = exception;
        }
    }
}
