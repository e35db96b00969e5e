using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// Holds the trading data centers of the desks: InStockTradingDataCenter is the securities
    /// desk's center, InFutuTradingDataCenter the futures desk's, both typed, so that the screens
    /// subscribe their events with their handlers.
    /// </summary>
    public partial class TraderDataCenterManager
    {
        public FutuTradingDataCenter InFutuTradingDataCenter { get; set; } = new FutuTradingDataCenter();
        public static global::WELVAVEX.Client.DataCenter.TraderDataCenterManager Instance { get; set; } = new TraderDataCenterManager();
        public StockTradingDataCenter InStockTradingDataCenter { get; set; } = new StockTradingDataCenter();
        public void Init() { }
    }
}
