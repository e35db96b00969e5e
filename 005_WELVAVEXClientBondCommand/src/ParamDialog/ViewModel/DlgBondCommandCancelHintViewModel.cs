/*
 * Shows the results of bond command cancel requests, with success and fail counters.
 * ShowCommandInfoRsps seeds the counters, shows the rows sorted by Command_id and passes the
 * unsorted input list to any OnSendCommandInfo subscriber. Each reply then goes to
 * Instance_OnReceviedCommandCallBack, which marks the matching row and bumps one counter. Rows are
 * only found if ShowCommandInfoRsps ran before the replies arrive.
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
    public class DlgBondCommandCancelHintViewModel : LDWindowViewModel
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

        private ObservableCollection<StockCommandInfoRsp> newStockOrderHints = new ObservableCollection<StockCommandInfoRsp>();

        public ObservableCollection<StockCommandInfoRsp> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set { SetProperty(ref newStockOrderHints, value); }
        }

        /// <summary>
        /// Raised from ShowCommandInfoRsps, inside the lock, with the list exactly as the caller
        /// gave it.
        /// </summary>
        public event Action<List<StockCommandInfoRsp>> OnSendCommandInfo;

        public DlgBondCommandCancelHintViewModel()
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

        private static readonly object orderLock = new object();
        public void ShowCommandInfoRsps(List<StockCommandInfoRsp> orderInfoRsps, int sucessTotal, int failTotal)
        {
            lock (orderLock)
            {
                NewStockOrderHints.Clear();
                // The counters start from the caller's totals, and each later reply adds one to
                // one of them.
                FailCount = failTotal;
                SuccessCount = sucessTotal;
                NewStockOrderHints = new ObservableCollection<StockCommandInfoRsp>(orderInfoRsps.OrderBy(p => p.Command_id));
                // With no subscriber the rows are only shown and the event step is skipped.
                if (OnSendCommandInfo != null)
                {
                    this.OnSendCommandInfo(orderInfoRsps);
                }
            }
        }

        /// <summary>
        /// A reply matches a row when the row's Command_id as text equals req.StrTag; for example
        /// Command_id 1024 matches StrTag "1024".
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
                    order.OrderMsg = "指令撤销成功";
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
