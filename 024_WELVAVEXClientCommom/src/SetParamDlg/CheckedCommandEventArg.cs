using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// A command summary row's check box changed (StockCommandSumInfo.AddEventHandler); the
    /// sender is the row, whose IsSelect the handlers read.
    /// </summary>
    public partial class CheckedCommandEventArg
    {
    }
}
