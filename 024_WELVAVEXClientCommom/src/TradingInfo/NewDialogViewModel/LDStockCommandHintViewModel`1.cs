// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    public partial class LDStockCommandHintViewModel<T>
    {
        public bool IsFutu { get; set; }
        public bool IsStock { get; set; }
        public void ShowHint(object operateList, global::WELVAVEX.Client.TradingInfo.NewDialogViewModel.CommandOperate commandOperate, int arg2, int arg3) { }
    }
}
