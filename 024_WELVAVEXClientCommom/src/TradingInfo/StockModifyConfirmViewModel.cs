using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The confirmation before a screen's own modify (the standard-basket orders;
    /// StockModifyConfirmView): the orders, all ticked, each with its new price and quantity
    /// (starting at the order's own), which the operator edits; OK closes it with true, Cancel with
    /// false. GetNewOrderInfo gives the ticked rows with a new quantity, for the screen's send.
    /// </summary>
    public partial class StockModifyConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<ModifyOrderInfo> stockOrderHints = new ObservableCollection<ModifyOrderInfo>();
        private int totalCount;

        public StockModifyConfirmViewModel()
        {
            this.TitilText = "改单确认";
        }

        public ObservableCollection<ModifyOrderInfo> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        public int TotalCount
        {
            get { return this.totalCount; }
            set { this.SetProperty(ref this.totalCount, value); }
        }

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderModifyInfoReps, int arg1)
        {
            this.StockOrderHints = new ObservableCollection<ModifyOrderInfo>(orderModifyInfoReps.Select(p =>
            {
                var row = new ModifyOrderInfo(p, null) { NewOrderVolume = p.VolumeTotalOriginal };
                row.IsSelected = true;
                return row;
            }));
            this.TotalCount = arg1;
        }

        public List<ModifyOrderInfo> GetNewOrderInfo()
        {
            return this.StockOrderHints.Where(p => p.IsSelected && p.NewOrderVolume > 0).ToList();
        }
    }
}
