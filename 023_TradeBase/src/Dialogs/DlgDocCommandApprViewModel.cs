/*
 * View model for a dialog that lists document commands sent for approval and counts how many
 * succeeded and failed. ShowCommandInfoRsps fills the list sorted by DocCommandId, seeds both
 * counters, then hands the caller's list and the apprs flag to any OnSendCommandInfo subscriber.
 * Each reply then comes through Instance_OnReceviedCommandCallBack, which updates the matching row
 * and bumps one counter. ShowCommandInfoRsps therefore has to run before replies arrive, or no row
 * is updated even though the result is still counted.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.ClientPlugin;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;
using System;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract;
using TradeBase.DocumentCommand.Model;

namespace TradeBase.Dialogs
{
    /// <summary>
    /// 指令审批结果显示
    /// </summary>
    public class DlgDocCommandApprViewModel : LDWindowViewModel
    {
        private string titilText;

        public string TitilText
        {
            get { return titilText; }
            set { SetProperty(ref this.titilText, value); }
        }

        private int failCount;

        public int FailCount
        {
            get { return failCount; }
            set { SetProperty(ref this.failCount, value); }
        }

        private int successCount;

        public int SuccessCount
        {
            get { return successCount; }
            set { SetProperty(ref this.successCount, value); }
        }

        private ObservableCollection<DocumentCommandModel> newStockOrderHints = new ObservableCollection<DocumentCommandModel>();

        /// <summary>
        /// 交割审批的指令列表
        /// </summary>
        public ObservableCollection<DocumentCommandModel> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set { SetProperty(ref this.newStockOrderHints, value); }
        }

        //外部办理指令
        public event Action<List<DocumentCommandModel>, bool> OnSendCommandInfo;

        public DlgDocCommandApprViewModel()
        {
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get
            {
                // Each read of ConfirmCommand builds a new DelegateCommand around DoConfirm.
                return new DelegateCommand(
                     new Action(DoConfirm));
            }
        }

        /// <summary>
        /// 确定下单
        /// </summary>
        private void DoConfirm()
        {
            this.Close(true);
        }

        /// <summary>
        /// 批次交割审批处理
        /// </summary>
        public void ShowCommandInfoRsps(List<DocumentCommandModel> orderInfoRsps, int sucessTotal, int failTotal, bool apprs)
        {
            // Empties the old collection before it is replaced, so anything still holding that
            // instance sees it empty.
            this.NewStockOrderHints.Clear();
            FailCount = failTotal;
            SuccessCount = sucessTotal;
            // A new collection instance replaces the old one, ordered from highest to lowest id;
            // for example, ids 3, 7, 5 are shown as 7, 5, 3.
            NewStockOrderHints = new ObservableCollection<DocumentCommandModel>(orderInfoRsps.OrderByDescending(p => p.DocCommandId));
            // Subscribers get the caller's list in its original order, not the sorted copy.
            if (OnSendCommandInfo != null) this.OnSendCommandInfo(orderInfoRsps, apprs);
        }

        //交割审批回调方法
        public void Instance_OnReceviedCommandCallBack(BaseResponse result, RequesttdsecuL_3_86 req)
        {
            // Matches the reply to a row by comparing req.document_comm_id with DocCommandId, and
            // only the first match is updated.
            var resultTemp = NewStockOrderHints.FirstOrDefault(p => p.DocCommandId == req.document_comm_id);
            if (resultTemp != null)
            {
                resultTemp.ReturnFlag = result.IsSuccess;
                // On failure the text is ErrorCode followed directly by ErrorInfo with no
                // separator; on success it is overwritten just below by a fixed message.
                resultTemp.OrderMsg = result.ErrorCode + result.ErrorInfo;
                if (result.IsSuccess)
                    resultTemp.OrderMsg = "指令审批成功";
            }
            // Counts every reply even when no row matched; for example, starting from 0 and 0, two
            // successes and one failure give SuccessCount 2 and FailCount 1.
            if (result.IsSuccess)
                SuccessCount += 1;
            else
                FailCount += 1;
        }
    }
}
