// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    public partial class LDProductSwitchCommandConfirmViewModel<T>
    {
        public void ShowConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.ProductSwitchCommandInfo> operateList, string arg1) { }
    }
}
