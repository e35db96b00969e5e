// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    public partial class LDIncomeSwapCommandConfirmViewModel
    {
        public dynamic GetNewCommandInfo() { return default; }
        public void ShowCommandInfos(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfo> operateList, int total, int counts, global::WELVAVEX.Client.TradingInfo.NewDialogViewModel.CommandOperate operate, bool arg4) { }
    }
}
