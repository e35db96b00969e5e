/*
 * Shows the outcome of a batch of command modifications and keeps a running tally as replies
 * arrive. ShowOrderInfoRsps must run first: it seeds the success and failure totals, lists the
 * commands sorted by command id, and raises OnSendCommandInfo with the unsorted list. Each later
 * callback is matched to a listed command by the request's StrTag, marks its flag and message, and
 * increments one of the two counters.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using LDsdkDefineEx;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgRepurchaseCommandModifyHintViewModel : LDWindowViewModel
    {
        #region 属性
        /// <summary>
        /// Static, so it is shared by every instance of this class. The callback handler does not
        /// take it.
        /// </summary>
        private readonly static object orderLock = new object();
        private string titilText;

        public string TitilText
        {
            get { return titilText; }
            set
            {
                SetProperty(ref titilText, value);
            }
        }


        private int failCount;
        /// <summary>
        /// 响应失败
        /// </summary>
        public int FailCount
        {
            get { return failCount; }
            set
            {
                SetProperty(ref failCount, value);
            }
        }

        private int successCount;
        /// <summary>
        /// 响应成功
        /// </summary>
        public int SuccessCount
        {
            get { return successCount; }
            set
            {
                SetProperty(ref successCount, value);
            }
        }
        private ObservableCollection<StockModifyCommandInfo> newStockOrderHints = new ObservableCollection<StockModifyCommandInfo>();
        /// <summary>
        /// 修改指令委托
        /// </summary>
        public ObservableCollection<StockModifyCommandInfo> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set
            {
                SetProperty(ref newStockOrderHints, value);
            }
        }
        #endregion

        #region 事件
        //重新发送单子
        public event Action<List<StockModifyCommandInfo>> OnSendCommandInfo;
        #endregion 事件


        #region 构造函数

        /// <summary>
        /// 回购指令修改弹出窗口构造函数
        /// </summary>
        public DlgRepurchaseCommandModifyHintViewModel()
        {
        }
        #endregion

        #region 命令
        /// <summary>
        /// 关闭指令修改弹出窗口命令
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            // A new command object is created on every read, and it only closes the window.
            get { return new DelegateCommand(DoConfirm); }
        }

        private void DoConfirm()
        {
            this.Close(true);
        }
        #endregion 命令

        #region 响应处理
        /// <summary>
        /// The passed totals overwrite any counts accumulated so far. The list is replaced, not
        /// merged.
        /// </summary>
        public void ShowOrderInfoRsps(List<StockModifyCommandInfo> orderInfoRsps, int sucessTotal, int failTotal)
        {
            lock (orderLock)
            {
                NewStockOrderHints.Clear();
                FailCount = failTotal;
                SuccessCount = sucessTotal;
                NewStockOrderHints = new ObservableCollection<StockModifyCommandInfo>(
                       orderInfoRsps.OrderBy(p => ((StockCommandInfo)p).Command_id)
                       );

                // Handlers run inside the lock and receive the caller's original list, not the
                // sorted copy.
                if (OnSendCommandInfo != null)
                {
                    OnSendCommandInfo(orderInfoRsps);
                }
            }
        }

        #endregion
       
        /// <summary>
        /// Compares the command id as text. Command_id 123 matches a StrTag of "123", and a reply
        /// with no match updates no row.
        /// </summary>
        public void Instance_OnReceviedCommandCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            StockModifyCommandInfo order = NewStockOrderHints.FirstOrDefault(p => 
            ((StockCommandInfo)p).Command_id.ToString() == req.StrTag);
            if (order != null)
            {
                ((StockCommandInfo)order).ReturnFlag = req.IsSuccess;
                ((StockCommandInfoRsp)order).OrderMsg = req.ErrorMessage;
                // On success the server's error text is replaced by a fixed success message. On
                // failure it stays.
                if (req.IsSuccess)
                {
                    ((StockCommandInfoRsp)order).OrderMsg = "指令修改成功";
                }
            }
            // Counters move even when no listed command matched, so totals can exceed the number
            // of rows.
            if (req.IsSuccess)
                SuccessCount++;
            else
                FailCount++;
        }
    }
}
