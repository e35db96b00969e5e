// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PanKou
{
    public partial class CommandConfirmViewModel
    {
        public string CodeContem { get; set; }
        public string CodeNameContem { get; set; }
        public dynamic CommandExecutorName { get; set; }
        public dynamic CommandTime { get; set; }
        public global::WELVAVEX.Client.DataCenter.ConfigType configtype { get; set; }
        public dynamic ExchangeName { get; set; }
        public dynamic HedgeType { get; set; }
        public global::System.Windows.Visibility IsFutuShow { get; set; }
        public string OrderAmt { get; set; }
        public string OrderPrice { get; set; }
        public string OrderQty { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }
        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> orderConfirmInfos) { }
    }
}
