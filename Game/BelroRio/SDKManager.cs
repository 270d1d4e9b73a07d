using System;
using System.Collections.Generic;

namespace BelroRio
{
    /// <summary>
    /// 页面旋转方向
    /// </summary>
    public enum PageOrientation
    {
        /// <summary>
        /// The members are bit values 0x01 and 0x02, but nothing in this code combines them as
        /// flags.
        /// </summary>
        None = 0,
        LandscapeLeft = 0x01,
        LandscapeRight = 0x02
    }

    public class SDKManager
    {
        /// <summary>
        /// 开发者密钥
        /// </summary>
        public static string AppKey
        {
            get;
            private set;
        }
        public static string AppId
        {
            get;
            private set;
        }

        /// <summary>
        /// 设置开发者秘钥
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="appid"></param>
        public static void SetKey(string appkey, string appid)
        {
        }

        /// <summary>
        /// 页面旋转方向
        /// </summary>
        public static PageOrientation Orientation
        {
            get;
            private set;
        }

        /// <summary>
        /// Sets 页面方向
        /// </summary>
        /// <param name="orientation"></param>
        public static void SetOrientation(PageOrientation orientation)
        {
            // Any PageOrientation value is stored without validation, including values outside the
            // declared members.
            Orientation = orientation;
        }

        private SDKManager()
        { }

        /// <summary>
        /// SDK 版本信息
        /// </summary>
        public static string Version
        {
            get
            {
                // Fixed text; the last segment reads as a date stamp, so change it whenever the
                // SDK is rebuilt.
                return "1.49.20161227";
            }
        }

        /// <summary>
        /// 设备信息
        /// </summary>
        public static DeviceInfo Device
        {
            get
            {
                // Always null here; callers must check for null before reading any device field.
                return null;
            }
        }

        /// <summary>
        /// 商业模块
        /// </summary>
        public static class Business
        {
            /// <summary>
            /// 支付结果通知
            /// </summary>
            public static event EventHandler<PayResultEventArgs> PayCompleted;
            #region PayAPI
            /// <summary>
            /// 获取商品列表
            /// </summary>
            /// <param name="action">请求结果Action  GoodsList.code  表示提交结果，Action 将固定返回 GoodsList</param>
            public static void GetGoods(Action<GoodsList> action)
            {
            }

            /// <summary>
            /// 获取未反馈成功的商品订单列表  订单状态success（表示已经消耗，可以发放商品）
            /// </summary>
            /// <param name="action">消耗请求结果Action  TradeResultList.code  表示提交结果，Action 将固定返回 TradeResultList</param>
            public static void GetUnSyncTrade(Action<TradeResultList> action)
            {
            }
			#endregion
			#region 支付
			/// <summary>
            /// 选择支持的支付方式进行支付(注：不指定支付方式默认为全支持)
            /// </summary>
            /// <param name="goodsId">商品ID</param>
            public static void Pay(string goodsId)
            {
            }
            /// <summary>
            /// 选择支持的支付方式进行支付(注：不指定支付方式默认为全支持)
            /// </summary>
            /// <param name="goodsId">商品ID</param>
            /// <param name="paymentType">支付方式   IEnumerable 如果为空支持 所有的支付方式</param>
            public static void Pay(string goodsId, IEnumerable<PaymentType> paymentType)
            {
            }

            /// <summary>
            /// 选择支付方式进行支付(注：不指定支付方式默认为全支持)
            /// </summary>
            /// <param name="goodsId">商品ID</param>
            /// <param name="paymentType">支付方式   如果为空支持 所有的支付方式</param>
            public static void Pay(string goodsId, PaymentType paymentType)
            {
            }
            #endregion
        }

		/// <summary>
		/// 微软应用市场Purchase功能
		/// </summary>
		public static class MsMarketPurchase
		{
			/// <summary>
			/// 跳转到唤起用户点击Marketplace按钮触发
			/// </summary>
			public static event Action<string> ToMarketPurchase;

			#region internval
			/// <summary>
			/// Copying to a local before the null check keeps a handler removed on another thread
			/// from causing a null call between the check and the invoke.
			/// </summary>
			internal static void OnToMarketPurchase(string goodsId)
			{
				Action<string> handler = ToMarketPurchase;
				if (handler != null)
				{
					handler(goodsId);
				}
			}
			#endregion

			/// <summary>
			/// 用于Purchase功能的唤起用户点击Marketplace按钮触发ToMarketPurchase事件
			/// </summary>
			public static void GetMsMarketPurchaseDoc()
			{

			}

			#region 32 current msapp api
			#region 表示当前 IMMutableApp 接口的只读属性。
			/// <summary>
			/// 表示当前 IMMutableApp 接口的只读属性。
			/// </summary>
			public static class MsCurrentApp
			{
				/// <summary>
				/// 获取或设置应用的唯一标识。
				/// </summary>
				public static Guid AppId { get; set; }
				/// <summary>
				/// 获取当前应用程序的产品许可证。
				/// </summary>
				public static MsLicenseInformation LicenseInformation { get; set; }
				/// <summary>
				/// 获取或设置应用程序的链接URI。此属性的默认值是null。
				/// </summary>
				public static Uri LinkUri { get; set; }
				/// <summary>
				/// 报告一个产品从Windows Phone Marketplace中购买，产品被设置为消耗品产品已经完成处理。
				/// </summary>
				/// <param name="productId">已经被入口点履行的产品ID的字符串。</param>
				public static void ReportProductFulfillment(string productId)
				{
				}
				/// <summary>
				/// 从Windows Phone marketplace 异步获取加密的产品收据。
				/// </summary>
				/// <param name="productId"></param>
				/// <param name="action"></param>
				public static void GetProductReceipt(string productId, Action<string> action)
				{
					// Invokes the callback synchronously with null, and throws
					// NullReferenceException if action itself is null.
					action.Invoke(null);
				}
				/// <summary>
				/// 检索产品的产品信息
				/// </summary>
				/// <param name="action"></param>
				public static void LoadListingInformation(Action<MsListingInformation> action)
				{
					// The callback always receives null, so callers must handle a missing listing.
					action.Invoke(null);
				}
				/// <summary>
				/// 检索关键字匹配当前应用程序关联优于经营者的库存产品的产品信息
				/// </summary>
				/// <param name="keywords"></param>
				/// <param name="action"></param>
				public static void LoadListingInformationByKeywords(IEnumerable<string> keywords, Action<MsListingInformation> action)
				{
					// The keywords are ignored; the callback receives null straight away.
					action.Invoke(null);
				}
				/// <summary>
				/// 检索产品的产品信息
				/// </summary>
				/// <param name="productIds"></param>
				/// <param name="action"></param>
				public static void LoadListingInformationByProductIds(IEnumerable<string> productIds, Action<MsListingInformation> action)
				{
					// The productIds are ignored; the callback receives null straight away.
					action.Invoke(null);
				}
				/// <summary>
				/// 异步初始化产品采购
				/// </summary>
				/// <param name="productId"></param>
				/// <param name="includeReceipt"></param>
				/// <param name="action"></param>
				public static void RequestProductPurchase(string productId, bool includeReceipt, Action<string> action)
				{
					// Neither productId nor includeReceipt is used; the callback receives null at
					// once, as if there were no receipt.
					action.Invoke(null);
				}
			}
			#endregion

			/// <summary>
			/// ms应用市场的应用程序列表返回信息。见LoadListingInformation方法获取返回值
			/// </summary>
			public class MsListingInformation
			{
				/// <summary>
				/// 获取应用程序的描述返回信息
				/// </summary>
				public string Description { get; private set; }
				/// <summary>
				/// 获取应用程序的本地化格式的价格返回信息
				/// </summary>
				public string FormattedPrice { get; private set; }
				/// <summary>
				/// 获取应用程序的名称返回信息
				/// </summary>
				public string Name { get; private set; }
				/// <summary>
				/// 获取与商业模式相关的每个产品的列表返回信息
				/// </summary>
				public Dictionary<string, MsProductListing> ProductListings { get; private set; }
				/// <summary>
				/// 初始化MsListingInformation类的新实例
				/// </summary>
				public MsListingInformation() { }
			}

			/// <summary>
			/// MsListingInformation 类的属性MsListingInformation.ProductListings每个产品的产品列表返回信息
			/// </summary>
			public class MsProductListing
			{
				/// <summary>
				/// 产品的描述返回信息
				/// </summary>
				public string Description { get; private set; }
				/// <summary>
				/// 产品的本地化格式的价格返回信息
				/// </summary>
				public string FormattedPrice { get; private set; }
				/// <summary>
				/// 获取产品图标的图像Uri返回信息
				/// </summary>
				public Uri ImageUri { get; private set; }
				/// <summary>
				/// 获取的产品返回信息的原始列表关键字
				/// </summary>
				public IEnumerable<string> Keywords { get; private set; }
				/// <summary>
				/// 获取产品名称返回信息
				/// </summary>
				public string Name { get; private set; }
				/// <summary>
				/// 获取产品标识符返回信息
				/// </summary>
				public string ProductId { get; private set; }
				/// <summary>
				/// 获取产品的类型返回信息
				/// </summary>
				public MsProductType ProductType { get; private set; }
				/// <summary>
				/// 获取用户变量返回值
				/// </summary>
				public string Tag { get; private set; }
				/// <summary>
				/// 初始化MsProductListing类的新实例
				/// </summary>
				public MsProductListing() { }
			}

			/// <summary>
			/// MsCurrentApp.LicenseInformation 类的属性
			/// </summary>
			public class MsLicenseInformation
			{
				/// <summary>
				/// MsCurrentApp.LicenseInformation.IsActive 布尔类型
				///如果购买了应用程序和一个非trial产品许可证可用，则为 true；否则为 false。
				/// </summary>
				public bool IsActive { get; private set; }
				/// <summary>
				/// 获取一个值，该值指示应用程序是否已经使用工具激活之外的方式获得了一个暂时的许可。布尔返回值
				/// </summary>
				public bool IsTrial { get; private set; }
				/// <summary>
				/// 应用程序的产品许可证列表
				/// </summary>
				public Dictionary<string, MsProductLicense> ProductLicenses { get; private set; }
				/// <summary>
				/// 初始化MsLicenseInformation类的新实例
				/// </summary>
				public MsLicenseInformation() { }
			}

			/// <summary>
			/// 产品许可证信息
			/// </summary>
			public class MsProductLicense
			{
				/// <summary>
				/// 获取一个值，该值指示如果试用模式结束，则产品许可证是否仍然可用。
				/// </summary>
				public bool IsActive { get; private set; }
				/// <summary>
				/// 获取一个值表明，产品是否是消耗品。 
				/// </summary>
				public bool IsConsumable { get; private set; }
				/// <summary>
				/// 获取产品标识符。
				/// </summary>
				public string ProductId { get; private set; }
				/// <summary>
				/// 初始化MsProductLicense类的新实例
				/// </summary>
				public MsProductLicense() { }
			}

			/// <summary>
			/// 产品类型枚举
			/// </summary>
			public enum MsProductType
			{
				/// <summary>
				/// 该产品的类型是unknow
				/// </summary>
				Unknown = 0,
				/// <summary>
				/// 该产品的类型是durable
				/// </summary>
				Durable = 0x1,
				/// <summary>
				/// 该产品的类型是 Consumable
				/// </summary>
				Consumable = 0x2,
			}
		}
			#endregion
	}
}
