/*
 * Shows the results of sending a batch of order cancel-and-replace requests and tracks their
 * success and failure counts. ShowOrderInfoRsps fills the list sorted by order id, logs each order
 * and raises OnSendOrderInfo with the same orders. Instance_OnReceviedCallBack then takes each
 * response, marks the matching order's result and message, and changes the counters. Confirm
 * simply closes the dialog with true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helpers;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgBondOrderModifyHintViewModel : LDWindowViewModel
    {
        #region 属性
        private string titilText;
        public string TitilText
        {
            get { return this.titilText; }
            set { this.SetProperty(ref this.titilText, value, () => this.TitilText); }
        }
        private int failCount;
        public int FailCount
        {
            get { return this.failCount; }
            set { this.SetProperty(ref this.failCount, value, () => this.FailCount); }
        }
        private int successCount;
        public int SuccessCount
        {
            get { return this.successCount; }
            set { this.SetProperty(ref this.successCount, value, () => this.SuccessCount); }
        }
        #region Reject事件
        public ObservableCollection<ModifyOrderInfo> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value, () => this.NewStockOrderHints); }
        }
        private ObservableCollection<ModifyOrderInfo> newStockOrderHints = new ObservableCollection<ModifyOrderInfo>();
        public ObservableCollection<ModifyOrderInfo> SelectedItems
        {
            get { return this.selectedItems; }
            set { this.SetProperty(ref this.selectedItems, value, () => this.SelectedItems); }
        }
        private ObservableCollection<ModifyOrderInfo> selectedItems = new ObservableCollection<ModifyOrderInfo>();
        #endregion
        #endregion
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
        public event Action<List<ModifyOrderInfo>> OnSendOrderInfo;
        public void ShowOrderInfoRsps(List<ModifyOrderInfo> orderInfoRsps, int sucessTotal, int failTotal)
        {
            NewStockOrderHints.Clear();
            // These starting counts come from the caller, and each later callback adds one to
            // either count.
            this.FailCount = failTotal;
            this.SuccessCount = sucessTotal;
            this.NewStockOrderHints = new ObservableCollection<ModifyOrderInfo>(from p in orderInfoRsps orderby p.OrderId select p);
            foreach (var v in orderInfoRsps)
            {
                LogHelper.Logger.Info("订单撤补" + v.OrderId + " " + v.Batch_no);
            }
            // The event is raised directly, with no null check, so a handler must be subscribed
            // before this method is called.
            OnSendOrderInfo(orderInfoRsps);
        }

        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            var strTag = req.StrTag;
            // Responses are matched to orders by comparing the request's StrTag with the order id
            // as a string; the first match is updated.
            var item = this.NewStockOrderHints.FirstOrDefault(p => p.OrderId.ToString() == strTag);
            if (item != null)
            {
                item.ReturnFlag = req.IsSuccess;
                item.OrderMsg = req.ErrorMessage;
                // On success, the server's message is replaced with a fixed text saying the
                // cancel-and-replace request was sent.
                if (req.IsSuccess)
                    item.OrderMsg = "订单撤补发送成功";
            }
            // The counters change even when no listed order matches the tag.
            if (req.IsSuccess)
                this.SuccessCount++;
            else
                this.FailCount++;

        }
        #endregion


    }
}
