/*
 * Shows the results of bond command modify requests, with success and fail counters.
 * ShowOrderInfoRsps seeds the counters, shows the rows sorted by Command_id and passes the
 * unsorted input list to any OnSendCommandInfo subscriber. Each reply goes to
 * Instance_OnReceviedCommandCallBack, which marks the row whose Command_id text equals the reply's
 * StrTag and adds one to a counter. Rows are only matched if ShowOrderInfoRsps ran first.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgBondCommandModifyHintViewModel : LDWindowViewModel
    {
        private string titilText;

        /// <summary>
        /// 标题
        /// </summary>
        public string TitilText
        {
            get { return titilText; }
            set { SetProperty(ref titilText, value); }
        }

        private int failCount;

        /// <summary>
        /// 失败数量
        /// </summary>
        public int FailCount
        {
            get { return failCount; }
            set { SetProperty(ref failCount, value); }
        }

        private int successCount;

        /// <summary>
        /// 成功数量
        /// </summary>
        public int SuccessCount
        {
            get { return successCount; }
            set { SetProperty(ref successCount, value); }
        }

        private ObservableCollection<StockModifyCommandInfo> newStockOrderHints = new ObservableCollection<StockModifyCommandInfo>();

        public ObservableCollection<StockModifyCommandInfo> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set { SetProperty(ref newStockOrderHints, value); }
        }

        private ObservableCollection<StockModifyCommandInfo> selectedItems = new ObservableCollection<StockModifyCommandInfo>();

        public ObservableCollection<StockModifyCommandInfo> SelectedItems
        {
            get { return selectedItems; }
            set { SetProperty(ref selectedItems, value); }
        }

        public DlgBondCommandModifyHintViewModel()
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
        /// Static, so one lock is shared by every instance of this class.
        /// </summary>
        private static readonly object orderLock = new object();
        public void ShowOrderInfoRsps(List<StockModifyCommandInfo> orderInfoRsps, int sucessTotal, int failTotal)
        {
            lock (orderLock)
            {
                NewStockOrderHints.Clear();
                // The counters start from the caller's totals, and each later reply adds one to
                // one of them.
                FailCount = failTotal;
                SuccessCount = sucessTotal;
                // The rows are sorted by Command_id, while the event below receives the original
                // order.
                NewStockOrderHints = new ObservableCollection<StockModifyCommandInfo>(orderInfoRsps.OrderBy(p => p.Command_id));
                if (OnSendCommandInfo != null)
                {
                    this.OnSendCommandInfo(orderInfoRsps);
                }
            }
        }

        /// <summary>
        /// Raised from ShowOrderInfoRsps inside the lock, and only when a subscriber is attached.
        /// </summary>
        public event Action<List<StockModifyCommandInfo>> OnSendCommandInfo;

        /// <summary>
        /// Matching uses Command_id.ToString() against req.StrTag; for example Command_id 77
        /// matches StrTag "77".
        /// </summary>
        public void Instance_OnReceviedCommandCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            var order = NewStockOrderHints.FirstOrDefault(p => p.Command_id.ToString() == req.StrTag);

            if (order != null)
            {
                order.ReturnFlag = req.IsSuccess;
                // The error message is stored first and is replaced by the fixed success text only
                // when the request succeeded.
                order.OrderMsg = req.ErrorMessage;
                if (req.IsSuccess)
                {
                    order.OrderMsg = "指令修改成功";
                }
            }
            // The counters move even when no row matched, so their sum can exceed the number of
            // rows.
            if (req.IsSuccess)
            {
                ++SuccessCount;
            }
            else
            {
                ++FailCount;
            }
        }
    }
}
