using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The feedback of a command grid's operation (LDStockCommandHintView, LDProductSwitchCommandHintView,
    /// LDStockCommandSumHintView): it lists the rows and runs the operation on each itself
    /// (CommandOperateSender: cancel, modify, pause, pause and withdraw, start, issue), each
    /// row's outcome setting its CommandMsg (the server's message when refused) and counting it.
    /// </summary>
    public partial class LDStockCommandHintViewModel<T> : BaseOrderHintViewModel
    {
        private ObservableCollection<T> commandHints = new ObservableCollection<T>();

        public bool IsFutu { get; set; }

        public ObservableCollection<T> CommandHints
        {
            get { return this.commandHints; }
            set { this.SetProperty(ref this.commandHints, value); }
        }

        public void ShowHint(List<T> operateList, CommandOperate commandOperate, int arg2, int arg3)
        {
            this.CommandHints = new ObservableCollection<T>(operateList);
            this.SuccessCount = arg2;
            this.FailCount = arg3;
            this.TitilText = "指令" + commandOperate + "反馈";
            foreach (T row in operateList)
            {
                T current = row;
                CommandOperateSender.Send(current, commandOperate, this.IsFutu, (taken, message) =>
                {
                    SetMessage(current, taken ? commandOperate + "成功" : message);
                    this.CountReply(taken);
                });
            }
        }

        private static void SetMessage(object row, string message)
        {
            var command = row as StockCommandInfo;
            var sum = row as StockCommandSumInfo;
            var productSwitch = row as ProductSwitchCommandInfo;
            if (command != null)
            {
                command.CommandMsg = message;
                var rsp = command as StockCommandInfoRsp;
                if (rsp != null)
                {
                    rsp.OrderMsg = message;
                }
            }
            else if (sum != null)
            {
                sum.CommandMsg = message;
            }
            else if (productSwitch != null)
            {
                productSwitch.CommandMsg = message;
            }
        }
    }
}
