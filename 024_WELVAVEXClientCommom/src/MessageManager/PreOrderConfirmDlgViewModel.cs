// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class PreOrderConfirmDlgViewModel
    {
        public dynamic PreOrderList { get; set; }
        public void LoaderPreOrderInfos(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.PreOrderInfo> preOrderConfirmInfos, global::WELVAVEX.Client.DataCenter.SetupTemplateModel st, double arg2, bool isOverBuyingPower, bool isSHKC, bool isCredit) { }
        public void LoaderPreOrderInfos(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.PreOrderInfo> preOrderConfirmInfos, global::WELVAVEX.Client.DataCenter.SetupTemplateModel localConfig, double arg2, bool arg3, bool isSpecialExchange, bool isSpecialStockType, object arg6) { }
    }
}
