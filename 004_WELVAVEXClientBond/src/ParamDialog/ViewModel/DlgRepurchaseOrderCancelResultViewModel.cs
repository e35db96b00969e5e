/*
 * Shows the outcome of cancelling repurchase orders. ShowOrderInfoRsps builds new OrderInfoRsp
 * objects from the given orders, lists them by OrderId and hands the same objects to
 * OnSendOrderInfo subscribers. Afterwards, Instance_OnReceviedCallBack applies each reply to the
 * listed object whose OrderId matches the request tag and updates the counts, so rows must be
 * shown before replies can match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.ContractCode;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgRepurchaseOrderCancelResultViewModel : LDWindowViewModel
    {
        public DlgRepurchaseOrderCancelResultViewModel()
        {
        }
        private string titilText;

        public string TitilText
        {
            get { return titilText; }
            set { SetProperty(ref titilText, value); }
        }

        private int failCount;

        public int FailCount
        {
            get { return failCount; }
            set { SetProperty(ref failCount, value); }
        }
        private int successCount;

        public int SuccessCount
        {
            get { return successCount; }
            set { SetProperty(ref successCount, value); }
        }

        private ObservableCollection<OrderInfoRsp> newStockOrderHints = new ObservableCollection<OrderInfoRsp>();

        public ObservableCollection<OrderInfoRsp> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set { SetProperty(ref newStockOrderHints, value); }
        }

        public event Action<List<OrderInfoRsp>> OnSendOrderInfo;

        /// <summary>
        /// A new command is built on every read; it only closes the window with true.
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(DoConfirm);
            }
        }

        private void DoConfirm()
        {
            Close(true);
        }

        /// <summary>
        /// The counts are set from the caller's totals here and then adjusted by each callback.
        /// </summary>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps, int sucessTotal, int failTotal)
        {
            NewStockOrderHints.Clear();
            List<OrderInfoRsp> list = new List<OrderInfoRsp>();
            foreach (var item in orderInfoRsps)
            {
                // Builds a new OrderInfoRsp from each input through its constructor. The view and
                // the subscribers share these new objects.
                OrderInfoRsp o = new OrderInfoRsp(item);
                list.Add(o);
            }
            FailCount = failTotal;
            SuccessCount = sucessTotal;
            // Sorted by OrderId for display. The collection holds the same objects as list, so
            // subscribers that receive list see updates made later in the callback.
            NewStockOrderHints = new ObservableCollection<OrderInfoRsp>(list.OrderBy(p => p.OrderId));
            // Raised only after NewStockOrderHints has been filled, so any reply that arrives
            // afterwards can find its row.
            OnSendOrderInfo(list);
        }

        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Compares the string form of OrderId with the request's StrTag; for example, OrderId
            // 123 matches the tag "123".
            OrderInfoRsp orderInfoRsp = NewStockOrderHints.FirstOrDefault(p => p.OrderId.ToString() == req.StrTag);
            if (orderInfoRsp != null)
            {
                orderInfoRsp.ReturnFlag = req.IsSuccess;
                orderInfoRsp.OrderMsg = req.ErrorMessage;
                if (req.IsSuccess)
                {
                    // On success, the ErrorMessage copied above is replaced with a fixed success
                    // text.
                    orderInfoRsp.OrderMsg = "撤单请求发送成功";
                }
            }
            // The counts change even when no listed row matched the tag.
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
