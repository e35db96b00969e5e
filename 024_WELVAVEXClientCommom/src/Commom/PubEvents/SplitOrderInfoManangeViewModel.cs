/*
 * Lists the splits that SplitOrderDataCenter reports as still sending, and stops the selected one
 * on request. The constructor and each stop reload the list through Refresh. Refresh replaces the
 * whole collection rather than editing it, so the bound grid receives a new collection through
 * SetProperty.
 */
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.DB;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.PubEvents
{
    /// <summary>
    /// The single order screen's split management (SplitOrderInfoManangeView): the splits still
    /// sending (SplitOrderDataCenter); stopping the chosen one leaves its orders not yet sent
    /// unsent; OK closes.
    /// </summary>
    public partial class SplitOrderInfoManangeViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<SplitOrderModel> splitOrders;

        public SplitOrderInfoManangeViewModel(bool arg0)
        {
            this.TitilText = "拆单管理";
            this.Refresh();
        }

        public ObservableCollection<SplitOrderModel> SplitOrders
        {
            get { return this.splitOrders; }
            set { this.SetProperty(ref this.splitOrders, value); }
        }

        public SplitOrderModel SelectedSplitOrder { get; set; }

        public DelegateCommand StopCommand
        {
            get { return new DelegateCommand(this.DoStop); }
        }

        /// <summary>
        /// Stops only when a row is selected. The list is reloaded either way, so a split that
        /// finished meanwhile drops out of it.
        /// </summary>
        private void DoStop()
        {
            if (this.SelectedSplitOrder != null)
            {
                SplitOrderDataCenter.GetInstance().Stop(this.SelectedSplitOrder);
            }
            this.Refresh();
        }

        /// <summary>
        /// Takes a fresh snapshot of the sending splits on each call.
        /// </summary>
        private void Refresh()
        {
            this.SplitOrders = new ObservableCollection<SplitOrderModel>(SplitOrderDataCenter.GetInstance().GetSendingSplits());
        }
    }
}
