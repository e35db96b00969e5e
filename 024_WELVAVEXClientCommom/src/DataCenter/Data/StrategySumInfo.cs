using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class StrategySumInfo
    {
        public dynamic Acco_concat_info { get; set; }
        public int exch_no { get; set; }
        public dynamic LastPrice { get; set; }
        public int order_batch_no { get; set; }
        public int price_type { get; set; }
        public dynamic stock_code_no { get; set; }
        public string StockCode { get; set; }
        public string stock_code { get; set; }
        public dynamic strategy_date { get; set; }
        public string strategy_exec_broker { get; set; }
        public double strategy_price { get; set; }
        public string strategy_price_str { get; set; }
        public int StrategyBatchNo { get; set; }
        public string StrategyId { get; set; }
        public string StrategySumStatus { get; set; }
        public string target_strategy_type { get; set; }
        public global::WELVAVEX.Client.Commom.Command.StrategyParam TargetStrategyParam { get; set; }
        public void GetLastPrice() { }
        public global::WELVAVEX.Client.Commom.Extensions.CopyStockSumHKStrategyToDoHKOrderArgs NewGetCopyHKStrategyInfo(ref string errorStr) { return default; }
        public dynamic NewGetCopyStrategyInfo(ref string errorStr) { return default; }
        public void SetPosiNav() { }
    }
}
