/*
 * Shows the repurchase orders to be cancelled so the user can confirm. ShowOrderInfoRsps copies
 * each order into a new list sorted by product number and records the total passed in. Confirm
 * closes the dialog with true, and the caller reads that result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.TradingInfo;

using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgRepurchaseOrderCancelConfirmViewMode : LDWindowViewModel
    {
        #region 属性
        private int totalCount;
        public int TotalCount
        {
            get { return totalCount; }
            set { this.SetProperty(ref totalCount, value, () =>this.TotalCount); }
        }

        public ObservableCollection<OrderInfoRsp> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value, () => this.StockOrderHints); }
        }
        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();
        #endregion


        public DlgRepurchaseOrderCancelConfirmViewMode()
        {

        }
        #region 方法
        // 确认
        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(this.DoConfirm); }
        }
        private void DoConfirm()
        {
            this.Close(true);
        }
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps, int Total)
        {
            // The old collection is emptied before it is replaced, so anything still holding it
            // does not keep stale rows.
            StockOrderHints.Clear();
            var mordList = new List<OrderInfoRsp>();
            foreach (var v in orderInfoRsps)
            {
                // Each order is wrapped with the OrderInfoRsp constructor rather than added
                // directly, so the list holds new objects built from the inputs.
                var mord = new OrderInfoRsp(v);
                mordList.Add(mord);
            }
            // The total comes from the caller, not from the number of rows.
            TotalCount = Total;
            StockOrderHints = new ObservableCollection<OrderInfoRsp>(from p in mordList orderby p.Product_No select p);
        }
        #endregion

    }
}
