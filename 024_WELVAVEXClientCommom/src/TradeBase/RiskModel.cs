// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradeBase
{
    public partial class RiskModel
    {
        public void OrderConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> splitOrders, object arg1, object calcParam, long selectAllQty, bool fromRisk, global::WELVAVEX.Client.DataCenter.ConfigType configtype, bool arg6) { }
    }
}
