using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The confirmation of a command grid's operation (LDStockCommandConfirmView, the summaries'
    /// LDStockCommandSumConfirmView): the rows it will run on, the operation's name and their
    /// number; OK closes it with true (run it), Cancel with false.
    /// </summary>
    public partial class LDStockCommandConfirmViewModel<T> : BaseOrderHintViewModel
    {
        private ObservableCollection<T> commandHints = new ObservableCollection<T>();
        private string operateName;
        private int totalCount;

        public bool IsFutu { get; set; }

        public ObservableCollection<T> CommandHints
        {
            get { return this.commandHints; }
            set { this.SetProperty(ref this.commandHints, value); }
        }

        /// <summary>The operation's name as the grid gives it (撤销, 暂停, 重启, …).</summary>
        public string OperateName
        {
            get { return this.operateName; }
            set { this.SetProperty(ref this.operateName, value); }
        }

        public int TotalCount
        {
            get { return this.totalCount; }
            set { this.SetProperty(ref this.totalCount, value); }
        }

        public void ShowConfirm(List<T> operateList, string arg1)
        {
            this.CommandHints = new ObservableCollection<T>(operateList);
            this.OperateName = arg1;
            this.TotalCount = operateList.Count;
            this.TitilText = "指令" + arg1 + "确认";
        }
    }
}
