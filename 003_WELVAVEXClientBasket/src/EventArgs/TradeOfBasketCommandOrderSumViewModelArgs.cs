using WELVAVEX.Client.TradingInfo;
using System;

namespace WELVAVEX.Client.Basket.EventArgs
{
    /// <summary>
    /// 篮子表委托汇总表视图参数
    /// </summary>
    public class TradeOfBasketCommandOrderSumViewModelArgs
    {
        /// <summary>
        /// 选中的委托汇总信息
        /// </summary>
        public StockCommandSumInfo SelectedStockCommandSum { get; set; }
    }
}
