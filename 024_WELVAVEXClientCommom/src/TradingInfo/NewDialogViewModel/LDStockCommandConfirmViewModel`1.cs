// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    public partial class LDStockCommandConfirmViewModel<T>
    {
        public bool IsFutu { get; set; }
        public bool IsStock { get; set; }
        public void ShowConfirm(object operateList, string arg1) { }
    }
}
