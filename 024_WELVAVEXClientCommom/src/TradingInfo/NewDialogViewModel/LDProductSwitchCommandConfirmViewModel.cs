using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The confirmation of an operation on product switch commands (LDProductSwitchCommandConfirmView),
    /// as LDStockCommandConfirmViewModel does it for commands.
    /// </summary>
    public partial class LDProductSwitchCommandConfirmViewModel<T> : LDStockCommandConfirmViewModel<T>
    {
    }
}
