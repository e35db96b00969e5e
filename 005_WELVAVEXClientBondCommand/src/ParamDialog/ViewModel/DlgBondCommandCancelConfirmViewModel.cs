/*
 * Shows a confirmation list of bond commands that are about to be cancelled, together with a total
 * count. The caller passes the commands and total to ShowOrderInfoRsps, which rebuilds the bound
 * list sorted by Product_No. ConfirmCommand closes the window with a true result.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgBondCommandCancelConfirmViewModel : LDWindowViewModel
    {
        private int totalCount;

        /// <summary>
        /// 合计
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set { SetProperty(ref totalCount, value); }
        }

        private ObservableCollection<StockCommandInfoRsp> stockOrderHints = new ObservableCollection<StockCommandInfoRsp>();

        public ObservableCollection<StockCommandInfoRsp> StockOrderHints
        {
            get { return stockOrderHints; }
            set { SetProperty(ref stockOrderHints, value); }
        }

        public DlgBondCommandCancelConfirmViewModel()
        {
        }

        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(DoConfirm);
            }
        }
        private void DoConfirm()
        {
            this.Close(true);
        }

        /// <summary>
        /// Static, so one lock is shared by every instance of this view model rather than held per
        /// dialog.
        /// </summary>
        private static readonly object orderLock = new object();
        public void ShowOrderInfoRsps(List<StockCommandInfoRsp> orderInfoRsps, int Total)
        {
            lock (orderLock)
            {
                StockOrderHints.Clear();
                List<StockCommandInfoRsp> newOrderInfoRsps = new List<StockCommandInfoRsp>();
                foreach (var item in orderInfoRsps)
                {
                    // Each input item is passed to the StockCommandInfoRsp constructor, so the
                    // list shown holds new instances rather than the caller's objects.
                    StockCommandInfoRsp newOrder = new StockCommandInfoRsp(item);
                    newOrderInfoRsps.Add(newOrder);
                }
                // Taken from the Total argument, not from the list size, so the two can differ.
                TotalCount = Total;
                // Replaces the collection through SetProperty, sorted ascending by Product_No.
                this.StockOrderHints = new ObservableCollection<StockCommandInfoRsp>(newOrderInfoRsps.OrderBy(p => p.Product_No));
            }
        }


    }
}
