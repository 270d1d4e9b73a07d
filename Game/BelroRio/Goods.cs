namespace BelroRio
{
    /// <summary>
    /// Every field, price included, is a string, so numeric values arrive as text and callers must
    /// parse them, handling malformed values themselves.
    /// </summary>
    public class Goods
    {
        /// <summary>
        /// 商品编号
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 标识
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 虚拟币[100]
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// logo
        /// </summary>
        public string logo { get; set; }

        /// <summary>
        /// AppStore传过来的ID
        /// </summary>
        public string out_goods_id { get; set; }

        /// <summary>
        /// 添加商品时间
        /// </summary>
        public string add_time_str { get; set; }

    }
}
