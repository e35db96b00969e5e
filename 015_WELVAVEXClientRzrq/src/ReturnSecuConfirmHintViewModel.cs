/*
 * Drives the result dialog for margin direct-repayment voucher orders. ShowOrderInfoRsps loads one
 * row per account, resets the counters and raises OnSendOrderInfo so a subscriber can send the
 * requests. Each reply comes back through Instance_OnReceviedCallBack, which matches a row, writes
 * its result on the dispatcher and bumps SuccessCount or FailCount. Confirming closes the dialog
 * with true.
 */
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;

using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Controls;
using WELVAVEX.Client.TradingInfo;


namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券下达直接还款凭证成功的反馈
    /// </summary>
    public class ReturnSecuConfirmHintViewModel : LDWindowViewModel
    {
        public string TitilText { get { return titilText; } set { SetProperty(ref titilText, value, "TitilText"); } }
        public int FailCount { get { return failCount; } set { SetProperty(ref failCount, value, "FailCount"); } }

        public int SuccessCount { get { return successCount; } set { SetProperty(ref successCount, value, "SuccessCount"); } }
        

        public ObservableCollection<DirectRepaymentVoucherAccount> NewStockOrderHints { get { return newStockOrderHints; } set { SetProperty(ref newStockOrderHints, value, "NewStockOrderHints"); } }


        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(DoConfirm);
            }
        }


        //确认
        private void DoConfirm()
        {
            Close(true);
        }

        string titilText = "条件单下达反馈";
        int failCount = 0;
        int successCount = 0;

        public event Action<List<RequesttdsecuL_4_156>> OnSendOrderInfo;

        ObservableCollection<DirectRepaymentVoucherAccount> newStockOrderHints = new ObservableCollection<DirectRepaymentVoucherAccount>();
        

        /// <summary>
        /// 展示 返回 的 委托回报
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        public void ShowOrderInfoRsps(List<DirectRepaymentVoucherAccount> orderInfoRsps, List<RequesttdsecuL_4_156> sendlist)
        {
            // The counters are reset so that results from an earlier batch do not carry into this
            // one.
            NewStockOrderHints.Clear();
            FailCount = 0;
            SuccessCount = 0;

            NewStockOrderHints = new ObservableCollection<DirectRepaymentVoucherAccount>(orderInfoRsps);

            // Requests are raised only after the rows exist, so replies can find their row. With
            // no subscriber, nothing is sent from here.
            if (OnSendOrderInfo != null)
            {
                OnSendOrderInfo(sendlist);
            }
        }

        public void Instance_OnReceviedCallBack(ReqBaseDTO req, ResponsetdsecuL_4_156 ret)
        {
            var data = req as RequesttdsecuL_4_156;

            // Rows are matched on the product, trade-group and asset-account triple, and the first
            // match wins. A reply with no matching row still counts toward the totals below.
            var orderInfoRsp = NewStockOrderHints.FirstOrDefault(p => p.Product_No == data.pd_no && p.Exch_group_No == data.exch_group_no && p.AssetAccoNo == data.asset_acco_no);

            if (orderInfoRsp != null)
            {
                // Row fields are changed through the Dispatcher; the success and failure counters
                // after this block are updated outside it.
                Dispatcher.Invoke(()=> {
                    orderInfoRsp.ReturnFlag = ret.IsSuccess;

                    if (ret.IsSuccess)
                    {
                        orderInfoRsp.OrderMsg = "条件单下达成功";
                    }
                    else
                    {
                        // A failed row shows the response's error text with the "前错误信息=" label
                        // removed.
                        orderInfoRsp.OrderMsg = ret.ErrorInfo.Replace("前错误信息=", "");
                    }
                });
            }

            if (ret.IsSuccess)
            {
                SuccessCount += 1;
            }
            else
            {
                FailCount += 1;
            }
        }
    }

}
