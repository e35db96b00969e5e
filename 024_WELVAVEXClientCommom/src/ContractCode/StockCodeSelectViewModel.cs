// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode
{
    public partial class StockCodeSelectViewModel
    {
        public StockCodeSelectViewModel(object stockCode, object stockTrade) { }
        public dynamic Input { get; set; }
        public event global::System.Action<global::WELVAVEX.Client.ContractCode.StockCodeSelectViewModel, global::WELVAVEX.Client.DataCenter.StockCodeInfo> OnSelectCode;
    }
}
