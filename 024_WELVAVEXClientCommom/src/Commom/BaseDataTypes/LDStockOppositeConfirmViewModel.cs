// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BaseDataTypes
{
    public partial class LDStockOppositeConfirmViewModel
    {
        public LDStockOppositeConfirmViewModel(bool arg0) { }
        public dynamic GetNewOrderInfo() { return default; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> batchOperatorAward, int arg1, object stock_Opposite) { }
        public void UnInit() { }
    }
}
