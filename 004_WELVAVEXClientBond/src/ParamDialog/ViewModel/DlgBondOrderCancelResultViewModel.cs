/*
 * Shows the outcome of a batch of cancel requests in a result dialog. ShowOrderInfoRsps loads
 * copies of the orders, sorted by OrderId, along with the starting success and failure counts, and
 * passes the unsorted copies to OnSendOrderInfo subscribers. Each server reply then goes through
 * Instance_OnReceviedCallBack, which updates the matching row and increments one of the two
 * counters. The counts shown are therefore the starting totals plus one per reply.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.TradingInfo;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgBondOrderCancelResultViewModel : LDWindowViewModel
    {
        #region 属性

        private string titilText;
        /// <summary>
        /// 标题
        /// </summary>
        public string TitilText
        {
            get { return titilText; }
            set { SetProperty(ref titilText, value, "TitilText"); }
        }
        private int failCount;
        /// <summary>
        /// 失败个数
        /// </summary>
        public int FailCount
        {
            get { return failCount; }
            set { SetProperty(ref failCount, value, "FailCount"); }
        }
        private int successCount=0;
        /// <summary>
        /// 成功个数
        /// </summary>
        public int SuccessCount
        {
            get { return successCount; }
            set { SetProperty(ref successCount, value, "SuccessCount"); }
        }
        public event Action<List<OrderInfoRsp>> OnSendOrderInfo;
        private ObservableCollection<OrderInfoRsp> newStockOrderHints = new ObservableCollection<OrderInfoRsp>();
        /// <summary>
        /// 申购明细集合
        /// </summary>
        public ObservableCollection<OrderInfoRsp> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set { SetProperty(ref newStockOrderHints, value, "NewStockOrderHints"); }
        }
        public DlgBondOrderCancelResultViewModel()
        {

        }
        /// <summary>
        /// 确定命令
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            // Each read builds a new DelegateCommand. Executing it calls DoConfirm, which passes
            // true to Close.
            get { return new DelegateCommand(DoConfirm); }
        }
        private void DoConfirm()
        {
            Close(true);
        }
        #endregion
        /// <summary>
        /// 显示撤单请求结果
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        /// <param name="sucessTotal">撤单成功总数</param>
        /// <param name="failTotal">撤单失败总数</param>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps, int sucessTotal, int failTotal)
        {
            // Empties the current collection first, so a view still holding that instance loses
            // the old rows, even though the property is replaced with a new collection below.
            NewStockOrderHints.Clear();
            List<OrderInfoRsp> orderInfoRspsSource = new List<OrderInfoRsp>();
            foreach (OrderInfoRsp o in orderInfoRsps)
            {
                OrderInfoRsp one = new OrderInfoRsp(o);
                orderInfoRspsSource.Add(one);
                LogHelper.Logger.Info("撤单" + o.OrderId + " " + o.Batch_no);
            }
            FailCount = failTotal;
            SuccessCount = sucessTotal;
            // Sorting applies only to the displayed collection; the handler below receives
            // orderInfoRspsSource in input order. Both hold the same copied objects, so reply
            // updates to a row are visible through either.
            NewStockOrderHints = new ObservableCollection<OrderInfoRsp>(orderInfoRspsSource.OrderBy(p => p.OrderId));
            OnSendOrderInfo(orderInfoRspsSource);  
        }
        /// <summary>
        /// 服务器回应
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Rows are matched by comparing OrderId as text with req.StrTag, so the request must
            // have been tagged with that id. When nothing matches, the row update is skipped but a
            // counter still moves.
            OrderInfoRsp orderInfo = this.NewStockOrderHints.FirstOrDefault(p => p.OrderId.ToString() == req.StrTag);
            if (orderInfo != null)
            {
                orderInfo.ReturnFlag = req.IsSuccess;
                orderInfo.OrderMsg = req.ErrorMessage;
                if (req.IsSuccess)
                {
                    orderInfo.OrderMsg = "撤单请求发送成功";
                }
            }
            // Example: starting from totals of 0 and 0, three replies of which two succeed give
            // SuccessCount 2 and FailCount 1.
            if (req.IsSuccess) { SuccessCount++; }
            else { FailCount++; }
           
        }
    }
}
