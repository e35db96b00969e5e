/*
 * Shows the result of each T0 strategy request sent from the confirmation dialog and counts
 * successes and failures. ShowOrderInfoRsps resets the counters, takes over the rows and then
 * raises OnSendOrderInfo with the requests so its subscriber can send them.
 * Instance_OnReceviedCallBack is called once per reply, matches it to a row through SendId and
 * StrTag, and updates that row's message and flag. Confirm only closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Util;
using System.Windows.Threading;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Resources;
using System.Windows;
using System.Windows.Media.Animation;
using WELVAVEX.Client.MessageManager;
using System.Windows.Controls;
using LDsdkDefineEx;

namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// T0算法交易 下单结果提示页面ViewModel
    /// </summary>
    public class T0AlgorithmOrderHintViewModel : LDWindowViewModel
    {
        private string titilText = "策略下达反馈";
        public string TitilText
        {
            get
            {
                return titilText;
            }
            set
            {
                this.SetProperty(ref this.titilText, value, "TitilText");
            }
        }

        private int failCount;
        public int FailCount
        {
            get
            {
                return failCount;
            }
            set
            {
                this.SetProperty(ref this.failCount, value, "FailCount");
            }
        }

        private int successCount;
        public int SuccessCount
        {
            get
            {
                return successCount;
            }
            set
            {
                this.SetProperty(ref this.successCount, value, "SuccessCount");
            }
        }

        /// <summary>
        /// T0单
        /// </summary>
        private ObservableCollection<T0AlgorithmOrderModel> _T0AlgorithmOrderHints = new ObservableCollection<T0AlgorithmOrderModel>();
        public ObservableCollection<T0AlgorithmOrderModel> T0AlgorithmOrderHints
        {
            get
            {
                return this._T0AlgorithmOrderHints;
            }
            set
            {
                this.SetProperty(ref this._T0AlgorithmOrderHints, value, "T0AlgorithmOrderHints");
            }
        }

        /// <summary>
        /// Raised synchronously inside ShowOrderInfoRsps, so handlers must be attached before that
        /// call.
        /// </summary>
        public event Action<List<ReqFunctdsecuL_11_11DTO>> OnSendOrderInfo;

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
        /// 显示反馈信息
        /// </summary>
        /// <param name="orderInfoRsps">反馈信息列表</param>
        public void ShowOrderInfoRsps(ObservableCollection<T0AlgorithmOrderModel> orderInfoRsps, List<ReqFunctdsecuL_11_11DTO> sendlist)
        {
            this.T0AlgorithmOrderHints.Clear();
            this.FailCount = 0;
            this.SuccessCount = 0;
            // The new collection holds the caller's row objects, so the status updates below also
            // change the rows in the caller's list.
            this.T0AlgorithmOrderHints = new ObservableCollection<T0AlgorithmOrderModel>(orderInfoRsps);
            if (this.OnSendOrderInfo != null)
            {
                OnSendOrderInfo(sendlist);
            }
        }

        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // A row matches when its SendId as text equals the request's StrTag, so SendId 3
            // matches StrTag "3".
            T0AlgorithmOrderModel orderInfoRsp = T0AlgorithmOrderHints.FirstOrDefault(p => p.SendId.ToString() == req.StrTag);
            if (orderInfoRsp != null)
            {
                // The row is updated through the Dispatcher; a failed reply shows ErrorInfo with
                // the text "前错误信息=" removed.
                this.Dispatcher.Invoke(() =>
                {
                    orderInfoRsp.ReturnFlag = req.IsSuccess;
                    if (req.IsSuccess)
                        orderInfoRsp.OrderMsg = "策略下达成功";
                    else
                        orderInfoRsp.OrderMsg = req.ErrorInfo.Replace("前错误信息=", "");
                }, "Instance_OnReceviedCallBack");
            }
            // Counted for every reply, even one that matched no row, and outside the Dispatcher
            // call.
            if (req.IsSuccess)
                this.SuccessCount++;
            else
                this.FailCount++;
        }
    }
}
