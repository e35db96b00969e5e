using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// The confirmation before the futures pre-order grids cancel their pre-orders
    /// (DlgCancelPreFutuOrderConfirmView): the caller's question, the pre-orders and their number;
    /// OK closes it with true (cancel them), Cancel with false.
    /// </summary>
    public partial class DlgCancelPreFutuOrderConfirmViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<PreFutuOrderInfo> preOrderInfos = new ObservableCollection<PreFutuOrderInfo>();
        private string confirmMsg;
        private int totalCount;

        /// <summary>The dialog's title, as the caller sets it.</summary>
        public string Header
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }

        /// <summary>The question the caller asks (e.g. "请确认取消该条件单？").</summary>
        public string ConfirmMsg
        {
            get { return this.confirmMsg; }
            set { this.SetProperty(ref this.confirmMsg, value); }
        }

        public ObservableCollection<PreFutuOrderInfo> PreOrderInfos
        {
            get { return this.preOrderInfos; }
            set { this.SetProperty(ref this.preOrderInfos, value); }
        }

        public int TotalCount
        {
            get { return this.totalCount; }
            set { this.SetProperty(ref this.totalCount, value); }
        }

        public void ShowOrderInfoRsps(List<PreFutuOrderInfo> arg0, int arg1)
        {
            this.PreOrderInfos = new ObservableCollection<PreFutuOrderInfo>(arg0);
            this.TotalCount = arg1;
        }
    }
}
