using System.Collections.Generic;

namespace BelroRio
{
    /// <summary>
    /// 获取官网发行的商品列表
    /// </summary>
    public class GoodsList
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
        /// 格式：{"goodslits":[{
        /// "id":"商品编号",
        ///	"title":"标识",
        ///	"content":"虚拟币[100]",
        ///	"price":"100",
        ///	"logo":"http://xxxxxxx ",
        ///	"out_goods_id":"AppStore传过来的ID",
        ///	"add_time_str":"2015-04-15 15:37:31"}]}
        /// </summary>
        public IEnumerable<Goods> goods_list { get; set; }
    }
}
