/*
 * Runs a two-stage confirmation dialog that withdraws margin-trading commands. ShowOrderInfoRsps
 * loads the commands. The first ConfirmCommand execution switches to feedback mode and sends one
 * asynchronous cancel request per row. The second execution closes the window. Each request
 * carries the Command_Id as text in StrTag, and the callback uses it to find the row, write
 * ReturnFlag and OrderMsg, and increment SuccessCount or FailCount.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Rzrq;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;

using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券->指令撤销二次确认界面
    /// </summary>
    public class MultiRzrqCommandCancelViewModel : LDWindowViewModel
    {
        private string _HeaderText = "指令撤销二次确认框";

        public string HeaderText
        {
            get { return _HeaderText; }
            set { SetProperty(ref _HeaderText, value); }
        }

        private Visibility _IsOrdered = Visibility.Collapsed;

        public Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set { SetProperty(ref _IsOrdered, value); }
        }

        /// <summary>
        /// Has no initializer, so it starts as Visible and is collapsed on the first confirm, while
        /// IsOrdered goes the other way.
        /// </summary>
        private Visibility _IsNotOrdered;

        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set { SetProperty(ref _IsNotOrdered, value); }
        }

        private bool _HaveOrdered;

        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set { SetProperty(ref _HaveOrdered, value); }
        }

        private int _TotalCount;

        public int TotalCount
        {
            get { return _TotalCount; }
            set { SetProperty(ref _TotalCount, value); }
        }

        /// <summary>
        /// FailCount grows both when AsyncSend rejects a request and when a callback reports
        /// failure. SuccessCount grows only from successful callbacks.
        /// </summary>
        private int _FailCount;

        public int FailCount
        {
            get { return _FailCount; }
            set { SetProperty(ref _FailCount, value); }
        }

        private int _SuccessCount;

        public int SuccessCount
        {
            get { return _SuccessCount; }
            set { SetProperty(ref _SuccessCount, value); }
        }

        private ObservableCollection<MultiRzrqCommandModel> _CommandList = new ObservableCollection<MultiRzrqCommandModel>();

        public ObservableCollection<MultiRzrqCommandModel> CommandList
        {
            get { return _CommandList; }
            set { SetProperty(ref _CommandList, value); }
        }

        private string _ConfirmButtonText = "撤销";

        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set { SetProperty(ref _ConfirmButtonText, value); }
        }

        /// <summary>
        /// 展示融资融券指令撤销二次确认框内容
        /// </summary>
        /// <param name="Commands"></param>
        public void ShowOrderInfoRsps(List<MultiRzrqCommandModel> Commands)
        {
            // TotalCount accumulates across calls while CommandList is replaced, so calling twice
            // with 2 rows each gives TotalCount 4 and a list of 2.
            TotalCount += Commands.Count;
            CommandList = new ObservableCollection<MultiRzrqCommandModel>(Commands);
        }
        /// <summary>
        /// A plain, non-notifying field: false makes the next DoConfirm send the cancel requests,
        /// true makes it close the window.
        /// </summary>
        public bool HaveConfirm = false;

        private ICommand _ConfirmCommand = null;
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                {
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                }
                return _ConfirmCommand;
            }
        }

        void DoConfirm()
        {
            // The early return keeps the sending click from also closing the window. Only a later
            // execution reaches Close(true).
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "指令撤销反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                // Every row shows the cancelling text until its callback or a local send failure
                // replaces it.
                foreach (var item in CommandList)
                {
                    item.OrderMsg = "指令撤销中。。。";
                }
                DoCancelCommand();
                return;
            }
            Close(true);
        }
        //撤销指令
        private void DoCancelCommand()
        {
            Operator o = OperatorManager.Instance.GetOperatorInfo();
            // Unlike the designated return dialog, every row is sent with no quantity filter and
            // no batch number.
            foreach (var command in CommandList)
            {
                // Each request is built from the operator's CommonDTO, and menu_no is looked up
                // from its function code. is_withdraw is set to 1 on every request.
                ReqFunctdsecuL_3_67DTO Command_Cancel = new ReqFunctdsecuL_3_67DTO(o.CommonDTO);
                Command_Cancel.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(Command_Cancel.CommonDTO.function_code);
                Command_Cancel.comm_id = command.Command_Id;
                Command_Cancel.is_withdraw = 1;
                Command_Cancel.exch_no = command.Exchange_no;
                // StrTag holds the Command_Id text for the callback's lookup. If two rows share a
                // Command_Id, the callback always updates the first matching row.
                Command_Cancel.StrTag = command.Command_Id.ToString();
                string MsgFeedback = string.Empty;
                // A false return records MsgFeedback on the row and counts a failure. A true
                // return leaves the outcome to the callback.
                if (!o.TradeLogic.AsyncSend(Command_Cancel, ref MsgFeedback, req_OnOrderReceviedCallBack, 5000))
                {
                    command.OrderMsg = MsgFeedback;
                    FailCount++;
                }
            }
        }

        private void req_OnOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself so this handler runs only once per request.
            req.OnReceviedCallBack -= req_OnOrderReceviedCallBack;
            // Counters are updated even when no row matches, so the totals still reflect every
            // response.
            var command = CommandList.FirstOrDefault(o => { return o.Command_Id.ToString() == req.StrTag; });
            if (req.IsSuccess)
            {
                if (command != null)
                {
                    command.ReturnFlag = req.IsSuccess;
                    command.OrderMsg = "指令撤销成功";
                }
                SuccessCount++;
            }
            else//否则会返回错误信息
            {
                if (command != null)
                {
                    command.ReturnFlag = req.IsSuccess;
                    command.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }
    }
}
