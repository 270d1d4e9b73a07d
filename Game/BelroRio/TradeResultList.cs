using System.Collections.Generic;

namespace BelroRio
{
    /// <summary>
    /// 获取未反馈成功的商品订单列表
    /// </summary>
    public class TradeResultList
    {
        /// <summary>
        /// 请求code，格式：{“code”:32000,"msg":"Call Back"}
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 请求Msg
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 格式：{"traderesult":[{"goods_id":BelroRio商品编号,"code":2,"msg":"第三方商品编号未匹配到商品","trade_no":"支付平台Token"，"status":"success"}]}
        /// </summary>
        public List<TradeResult> traderesult { get; set; }
    }
}
