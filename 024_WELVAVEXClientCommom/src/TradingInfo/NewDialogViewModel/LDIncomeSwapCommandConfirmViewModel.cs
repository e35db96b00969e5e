using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The income swap commands' dialog before they are issued (top-up) or modified
    /// (LDIncomeSwapCommandConfirmView): the editable copies of the commands, as the command
    /// modify dialog shows them, under the operation's name.
    /// </summary>
    public partial class LDIncomeSwapCommandConfirmViewModel : LDStockCommandModifyConfirmViewModel<StockCommandInfo>
    {
        public void ShowCommandInfos(List<StockCommandInfo> operateList, int total, int counts, CommandOperate operate, bool arg4)
        {
            this.ShowCommandInfos(operateList, total, counts, arg4);
            this.TitilText = "收益互换指令" + operate + "确认";
        }
    }
}
