using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// Holds the trading data centers of the desks. InStockTradingDataCenter stays typed
    /// dynamic until StockTradingDataCenter declares every member its callers use; the object
    /// behind it is the real center.
    /// </summary>
    public partial class TraderDataCenterManager
    {
        public dynamic InFutuTradingDataCenter { get; set; }
        public static global::WELVAVEX.Client.DataCenter.TraderDataCenterManager Instance { get; set; } = new TraderDataCenterManager();
        public dynamic InStockTradingDataCenter { get; set; } = new StockTradingDataCenter();
        public void Init() { }
    }
}
