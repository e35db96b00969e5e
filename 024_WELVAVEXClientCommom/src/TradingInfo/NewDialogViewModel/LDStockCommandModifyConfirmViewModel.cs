using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The modify dialog of the command grids (LDStockCommandModifyConfirmView): one editable
    /// copy of each command (StockModifyCommandInfo: new quantity, price, dates and times,
    /// starting at the command's own), the number selected and the number that can be modified;
    /// OK closes it with true and GetNewCommandInfo hands the edited copies to the feedback.
    /// </summary>
    public partial class LDStockCommandModifyConfirmViewModel<T> : BaseOrderHintViewModel
    {
        private ObservableCollection<StockModifyCommandInfo> commandHints = new ObservableCollection<StockModifyCommandInfo>();
        private int totalCount;
        private int availableCount;

        public bool IsFutu { get; set; }

        public ObservableCollection<StockModifyCommandInfo> CommandHints
        {
            get { return this.commandHints; }
            set { this.SetProperty(ref this.commandHints, value); }
        }

        public int TotalCount
        {
            get { return this.totalCount; }
            set { this.SetProperty(ref this.totalCount, value); }
        }

        public int AvailableCount
        {
            get { return this.availableCount; }
            set { this.SetProperty(ref this.availableCount, value); }
        }

        public List<StockModifyCommandInfo> GetNewCommandInfo()
        {
            return this.CommandHints.ToList();
        }

        public void ShowCommandInfos(List<StockCommandInfo> operateList, int total, int counts, bool arg3)
        {
            this.CommandHints = new ObservableCollection<StockModifyCommandInfo>(
                operateList.Select(p => new StockModifyCommandInfo(p, null) { CommandMsg = p.CommandMsg, OrderMsg = p.CommandMsg }));
            this.TotalCount = total;
            this.AvailableCount = counts;
            this.TitilText = "指令修改确认";
        }
    }
}
