/*
 * Backs a dialog that shows a list of orders with a total count: ShowOrderInfoRsps fills the bound
 * collection, and the confirm command closes the dialog with a true result.
 */
using WELVAVEX.Client.SetParamDlg;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Linq;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgBondOrderCancelConfirmViewModel : LDWindowViewModel
    {
        private int totalCount;
        /// <summary>
        /// Set from the Total argument of ShowOrderInfoRsps, not from the list's count, so it can
        /// differ from the number of rows shown.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                SetProperty(ref totalCount, value);
            }
        }

        #region 交易数据
        private ObservableCollection<OrderInfoRsp> stockOrderHints = new ObservableCollection<OrderInfoRsp>();

        public ObservableCollection<OrderInfoRsp> StockOrderHints
        {
            get
            {
                return stockOrderHints;
            }
            set
            {
                SetProperty(ref stockOrderHints, value);
            }
        }
        #endregion
        public DlgBondOrderCancelConfirmViewModel()
        {
        }

        /// <summary>
        /// Each read builds a new DelegateCommand around DoConfirm.
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(DoConfirm);
            }
        }
        void DoConfirm()
        {
            Close(true);
        }

        #region 数据
        /// <summary>
        /// Builds a new OrderInfoRsp from each input, then assigns a fresh collection sorted by
        /// Product_No; an empty list gives an empty collection with TotalCount still set from
        /// Total.
        /// </summary>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps,int Total)
        {
            StockOrderHints.Clear();
            List<OrderInfoRsp> tempAll = new List<OrderInfoRsp>();
            foreach (var dataDefine in orderInfoRsps)
            {
                OrderInfoRsp orderData = new OrderInfoRsp(dataDefine);
                tempAll.Add(orderData);
            }
            this.TotalCount = Total;
            StockOrderHints = (new ObservableCollection<OrderInfoRsp>(tempAll.OrderBy(p => p.Product_No)));
        }
        #endregion
    }
}
