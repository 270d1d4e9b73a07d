namespace BelroRio
{
    /// <summary>
    /// 消耗商品交易结果反馈
    /// </summary>
    public class TradeResult 
    {
        /// <summary>
        /// 请求code,32001 ： {"code":32001,"msg":"SUCCESS"} 
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 请求Msg
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// BelroRio商品编号
        /// </summary>
        public string goods_id { get; set; }

        /// <summary>
        /// 支付平台的商品订单号
        /// </summary>
        public string trade_no { get; set; }

        /// <summary>
        /// 支付结果   ：  success    include   paypal  alipay  
        /// </summary>
        public string status { get; set; }

    }
}
