// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    public partial class LDStockCommandModifyConfirmViewModel<T>
    {
        public bool IsFutu { get; set; }
        public bool IsStock { get; set; }
        public dynamic GetNewCommandInfo() { return default; }
        public void ShowCommandInfos(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfo> operateList, int total, int counts, bool arg3) { }
    }
}
