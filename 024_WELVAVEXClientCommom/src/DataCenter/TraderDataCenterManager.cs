using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// Holds the trading data centers of the desks: InStockTradingDataCenter is the securities
    /// desk's center, typed, so that the screens subscribe its events with their handlers.
    /// </summary>
    public partial class TraderDataCenterManager
    {
        public dynamic InFutuTradingDataCenter { get; set; }
        public static global::WELVAVEX.Client.DataCenter.TraderDataCenterManager Instance { get; set; } = new TraderDataCenterManager();
        public StockTradingDataCenter InStockTradingDataCenter { get; set; } = new StockTradingDataCenter();
        public void Init() { }
    }
}
