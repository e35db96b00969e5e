using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.Util;
using TradeBase.BaseInfo;

namespace TradeBase.ProductSwitchTrade.EventArg
{
    public class SwitchConditionEventArg
    {
        /// <summary>
        /// 1全部，2产品分拆
        /// </summary>
        public int AccountDimension;
        /// <summary>
        /// 1,书籍下单，默认，接单  2，股数分拆
        /// </summary>
        public int SharesDimension;
        /// <summary>
        /// 篮子
        /// </summary>
        public WELVAVEX.Client.DataCenter.Data.Basket.BasketData Basket;
        /// <summary>
        /// 买入篮子
        /// </summary>
        public WELVAVEX.Client.DataCenter.Data.Basket.BasketData BuyBasket;
        /// <summary>
        /// 卖出篮子
        /// </summary>
        public WELVAVEX.Client.DataCenter.Data.Basket.BasketData SellBasket;

        /// <summary>
        /// true 数量计算；false 金额计算
        /// </summary>
        public bool? CalcModel = true;

    }

    /// <summary>
    /// 债券模型，触发的必须是数量偏离的时候
    /// </summary>
    public class SwitchCalcEventArg
    {
        /// <summary>
        /// 计算类型，1，账户数量计算；2，账户金额计算； 3，以总量为基础计算 
        /// </summary>
        public int CalcModel;
        /// <summary>
        /// 改变类型 0其他，1账户改变（程序化--增加or减少账户），2手动调整
        /// </summary>
        public int ChangeType;
    }

    /// <summary>
    /// Carries no data; it only signals that the account group changed.
    /// </summary>
    public class SwitchAccountEventArg
    {
        public SwitchAccountEventArg()
        {
        }
    }

    public class DistributeSelectEventArg
    {
        public DistributeSelectEventArg()
        {
        }
    }
}

namespace TradeBase.ProductSwitchTrade.EventArg
{
    /// <summary>
    /// SwitchCalcEventArg.ChangeType values: the product switch command screen's own requests are
    /// hand adjustments (2).
    /// </summary>
    public enum UpdateType
    {
        SWITCH_PRODUCT_TYPE = 2,
    }
}
