/*
 * Shows per-order results for a batch and updates them as responses arrive. ShowOrderInfoRsps
 * fills a sorted bound list, sets the totals and passes the built list to OnSendOrderInfo
 * subscribers. Instance_OnReceviedCallBack later finds a row by tag, writes the outcome into it
 * and adds one to a counter. Unlike the confirm dialog, both counters here raise change
 * notifications.
 */
#region Using directives

using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#endregion Using directives

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgReverseCommandTradeHintViewModel : ClientPlugin.LDWindowViewModel
    {
        private string _titilText;

        private ObservableCollection<OrderInfoRsp> newStockOrderHints = new ObservableCollection<OrderInfoRsp>();
        public string TitilText
        {
            get { return _titilText; }
            set { SetProperty(ref _titilText, value, nameof(TitilText)); }
        }
        private int failCount;
        public int FailCount
        {
            get { return failCount; }
            set { SetProperty(ref failCount, value, "FailCount"); }
        }

        private int successCount;
        public int SuccessCount
        {
            get { return successCount; }
            set { SetProperty(ref successCount, value, "SuccessCount"); }
        }

        /// <summary>
        /// 账户指令反馈
        /// </summary>
        public ObservableCollection<OrderInfoRsp> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set { SetProperty(ref newStockOrderHints, value, nameof(NewStockOrderHints)); }
        }

        public DlgReverseCommandTradeHintViewModel() : base()
        {

        }

        /// <summary>
        /// Each read returns a new DelegateCommand whose action only closes the window with true.
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(DoConfirm); }
        }

        public event Action<List<OrderInfoRsp>> OnSendOrderInfo;
        public event Action<List<StockCommandInfoRsp>> OnSendCommandInfo;

        /// <summary>
        /// The lock object is static, so ShowOrderInfoRsps calls on separate instances of this
        /// class are serialized. Instance_OnReceviedCallBack does not take this lock.
        /// </summary>
        private static readonly object orderLock = new object();

        private void DoConfirm()
        {   
            this.Close(true);
        }

        /// <summary>
        /// 指令反馈展示数据赋值
        /// </summary>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps, int sucessTotal, int failTotal)
        {
            // OnSendOrderInfo receives newOrderInfoRsps in input order, not the sorted order
            // shown, and its handlers run while the lock is held.
            lock (orderLock)
            {
                NewStockOrderHints.Clear();
                List<OrderInfoRsp> newOrderInfoRsps = new List<OrderInfoRsp>();
                foreach (var orderInfoRsp in orderInfoRsps)
                {
                    var newRsp = new OrderInfoRsp(orderInfoRsp);
                    newOrderInfoRsps.Add(newRsp);
                }

                FailCount = failTotal;
                SuccessCount = sucessTotal;
                NewStockOrderHints = new ObservableCollection<OrderInfoRsp>(newOrderInfoRsps.OrderBy(p => p.OrderId));
                if (OnSendOrderInfo != null)
                {
                    OnSendOrderInfo(newOrderInfoRsps);
                }
            }
        }

        /// <summary>
        /// Matches the row whose Str_Temp equals req.StrTag, taking the first if several match.
        /// With no match no row changes, but a counter still moves: starting from 0 and 0, two
        /// successful callbacks and one failed callback give SuccessCount 2 and FailCount 1.
        /// </summary>
        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            OrderInfoRsp orderInfoRsp = NewStockOrderHints.FirstOrDefault(p => p.Str_Temp == req.StrTag);
            if (orderInfoRsp != null)
            {
                // The request's error message is written first, so a failed row keeps it. On
                // success the message is replaced, and Command_id is read as a 64-bit integer from
                // field 3010 of the unpacker's body record after TrdSecuAppr has processed the
                // same request.
                orderInfoRsp.ReturnFlag = req.IsSuccess;
                orderInfoRsp.OrderMsg = req.ErrorMessage;
                if (req.IsSuccess)
                {
                    TrdSecuAppr.GetFunctdsecuL_3_1Models(req, unpacker);
                    orderInfoRsp.Command_id = unpacker.GetBizBodyRecord().GetInt64(3010);
                    orderInfoRsp.OrderMsg = "指令下达成功";
                }
            }

            if (req.IsSuccess)
            {
                SuccessCount++;
            }
            else
            {
                FailCount++;
            }

        }
    }
}
