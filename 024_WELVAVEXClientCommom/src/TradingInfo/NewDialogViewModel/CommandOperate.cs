using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>The operations the command grids apply to the selected commands (the confirm dialog names them).</summary>
    public enum CommandOperate
    {
        下达,
        修改,
        启用,
        撤销,
        暂停,
        暂停并撤单,
    }
}
