/*
 * Backs a confirmation dialog that lists positions about to be closed. ShowOrderInfoRsps turns
 * each T0PositionInfo into a T0AlgorithmPosiOrderModel and publishes them sorted by product
 * number. ConfirmCommand closes the dialog with a true result. The caller fills the list before
 * showing the dialog.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.T0Trade
{
    public class T0AlgorithmPosiConfirmDlgViewModel : LDWindowViewModel
    {
        #region field
        private System.Collections.ObjectModel.ObservableCollection<T0AlgorithmPosiOrderModel> _StockOrderHints = new System.Collections.ObjectModel.ObservableCollection<T0AlgorithmPosiOrderModel>();
        public System.Collections.ObjectModel.ObservableCollection<T0AlgorithmPosiOrderModel> StockOrderHints
        {
            get { return _StockOrderHints; }
            set { SetProperty(ref _StockOrderHints, value); }
        }

        #endregion

        public T0AlgorithmPosiConfirmDlgViewModel()
        {

        }

        #region Command
        /// <summary>
        /// 确认平仓
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get
            {
                // A new DelegateCommand is created on every get; DoConfirm holds no state, so each
                // instance behaves the same.
                return new DelegateCommand(new Action(DoConfirm));
            }
        }

        private void DoConfirm()
        {
            Close(true);
        }
        #endregion
        public void ShowOrderInfoRsps(List<WELVAVEX.Client.DataCenter.T0PositionInfo> orderInfoRsps)
        {
            // Clears the collection the view may still be bound to, then replaces it with a new
            // sorted one. OrderBy is stable, so rows with equal Product_No keep their input order.
            StockOrderHints.Clear();
            List<T0AlgorithmPosiOrderModel> list = new List<T0AlgorithmPosiOrderModel>();
            foreach (var item in orderInfoRsps)
            {
                T0AlgorithmPosiOrderModel model = new T0AlgorithmPosiOrderModel(item);
                list.Add(model);
            }
            StockOrderHints = new System.Collections.ObjectModel.ObservableCollection<T0AlgorithmPosiOrderModel>(list.OrderBy(p => p.Product_No));
        }
    }
}
