/*
 * Drives a two-step dialog that cancels futures and spot instructions. The constructor binds the
 * two lists it is given. The first press of ConfirmCommand switches the dialog to a feedback view
 * and sends one asynchronous cancel request per instruction. The second press closes the window.
 * Each request carries its instruction id in StrTag, so the matching callback can find the row
 * again and write its result. SuccessCount and FailCount accumulate across both lists, and a
 * request that cannot be sent is counted as a failure at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using System.Linq;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using System.Windows;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.Collections.ObjectModel;


namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotCommandCancelDlgViewModel : LDWindowViewModel
    {
        /// <summary>
        /// This is a plain field, not a notifying property. DoConfirm uses it to tell the first
        /// press (send the cancels) from the second press (close).
        /// </summary>
        public bool HaveConfirm = false;

        string _HeaderText = "指令撤销二次确认框";
        public string HeaderText
        {
            get { return _HeaderText; }
            set { SetProperty(ref _HeaderText, value, "HeaderText"); }
        }

        /// <summary>
        /// Starts Collapsed and becomes Visible after the first confirm. IsNotOrdered has no
        /// initializer, so it starts at the enum default, Visibility.Visible, which makes the two
        /// views begin in opposite states.
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;
        public Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set { SetProperty(ref _IsOrdered, value, "IsOrdered"); }
        }

        private Visibility _IsNotOrdered;
        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set { SetProperty(ref _IsNotOrdered, value, "IsNotOrdered"); }
        }

        /// <summary>
        /// Turns true on the first confirm, together with the button text change to 确定.
        /// </summary>
        private Boolean _HaveOrdered;
        public Boolean HaveOrdered
        {
            get { return _HaveOrdered; }
            set { SetProperty(ref _HaveOrdered, value, "HaveOrdered"); }
        }

        /// <summary>
        /// 总指令数
        /// </summary>
        private int _TotalCount;
        /// <summary>
        /// Set only in the constructor as the sum of both list sizes. For example, 3 futures and 2
        /// spot instructions give 5.
        /// </summary>
        public int TotalCount
        {
            get { return _TotalCount; }
            set { SetProperty(ref _TotalCount, value, "TotalCount"); }
        }

        /// <summary>
        /// 失败数
        /// </summary>
        private int _FailCount;
        public int FailCount
        {
            get { return _FailCount; }
            set { SetProperty(ref _FailCount, value, "FailCount"); }
        }

        /// <summary>
        /// 成功数
        /// </summary>
        private int _SuccessCount;
        public int SuccessCount
        {
            get { return _SuccessCount; }
            set { SetProperty(ref _SuccessCount, value, "SuccessCount"); }
        }

        /// <summary>
        /// 期货内码委托Model
        /// </summary>
        private ObservableCollection<FutuSpotCommandCancelModel> _FutuCommandList = new ObservableCollection<FutuSpotCommandCancelModel>();
        /// <summary>
        /// Replaced only when the constructor receives a non-empty futures list. Otherwise it stays
        /// the empty collection created above, so the Count checks in DoConfirm never see null.
        /// </summary>
        public ObservableCollection<FutuSpotCommandCancelModel> FutuCommandList
        {
            get { return _FutuCommandList; }
            set { SetProperty(ref _FutuCommandList, value, "FutuCommandList"); }
        }

        /// <summary>
        /// 现货内码委托Model
        /// </summary>
        private ObservableCollection<FutuSpotCommandCancelModel> _SpotCommandList = new ObservableCollection<FutuSpotCommandCancelModel>();
        public ObservableCollection<FutuSpotCommandCancelModel> SpotCommandList
        {
            get { return _SpotCommandList; }
            set { SetProperty(ref _SpotCommandList, value, "SpotCommandList"); }
        }

        string _ConfirmButtonText = "撤销";
        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set { SetProperty(ref _ConfirmButtonText, value, "ConfirmButtonText"); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="futuCommands">期货指令集合</param>
        /// <param name="spotCommands">现货指令集合</param>
        public FutuSpotCommandCancelDlgViewModel(List<FutuSpotCommandCancelModel> futuCommands, List<FutuSpotCommandCancelModel> spotCommands)
        {
            //绑定期货集合
            if (futuCommands.Count > 0)
            {
                // A null list throws here at Count. An empty list adds nothing and keeps the
                // initial empty collection. Each += goes through the setter and raises a change
                // notification.
                TotalCount += futuCommands.Count;
                // The collection copies the list's items into its own storage, so later adds or
                // removes on the caller's list are not reflected. The item objects are shared, so
                // status written to them is visible through both.
                FutuCommandList = new ObservableCollection<FutuSpotCommandCancelModel>(futuCommands);
            }

            //绑定现货集合
            if (spotCommands.Count > 0)
            {
                TotalCount += spotCommands.Count;
                SpotCommandList = new ObservableCollection<FutuSpotCommandCancelModel>(spotCommands);
            }

        }
        private ICommand _ConfirmCommand;
        public ICommand ConfirmCommand
        {
            // Created on first access, and the same instance is returned afterwards.
            get { return _ConfirmCommand ?? (_ConfirmCommand = new DelegateCommand(DoConfirm)); }
        }

        /// <summary>
        /// 确认撤单事件
        /// 1、二次确认不隐藏表格
        /// 2、再次点击关闭窗口
        /// 3、请求撤单
        /// </summary>
        private void DoConfirm()
        {
            // First press: switch to the feedback view, then send the cancels. Spot requests are
            // sent before futures requests.
            if (!HaveConfirm)
            {
                HaveConfirm = true;//点击确认显示反馈
                HeaderText = "指令撤销反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;//确认按钮变成关闭
                ConfirmButtonText = "确定";

                //请求现货指令撤销
                if (SpotCommandList.Count > 0)
                {
                    // Every row is marked as in progress before sending. A send error or a later
                    // callback then overwrites this message with the outcome.
                    foreach (var item in SpotCommandList)
                    {
                        item.OrderMsg = "指令撤销中。。。";
                    }
                    DoCancelSpotCommand();
                }

                //请求期货指令撤销
                if (FutuCommandList.Count > 0)
                {
                    foreach (var item in FutuCommandList)
                    {
                        item.OrderMsg = "指令撤销中。。。";
                    }
                    DoCancelFutuCommand();
                }


            }
            else
            {
                // Second press: the dialog closes with a true result.
                Close(true);
            }
        }


        /// <summary>
        /// 请求期货指令撤销
        /// </summary>
        private void DoCancelFutuCommand()
        {
            // The operator is fetched once and shared by every request in the loop.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            foreach (var item in FutuCommandList)
            {
                var reqf = new ReqFunctdfutuL_3_2DTO(op.CommonDTO);
                // The menu number is looked up from the function code already carried by the
                // request's CommonDTO.
                reqf.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqf.CommonDTO.function_code);
                reqf.comm_id = item.Command_Id;//指令ID
                reqf.is_withdraw = 1;
                reqf.exch_no = item.Exchange_no;//市场编号
                // The callback matches its row by this string. If two rows share a Command_Id,
                // only the first is updated, though the counters still change for each response.
                reqf.StrTag = item.Command_Id.ToString();
                string error;
                // 5000 is passed as the last argument of AsyncSend. A false return means the
                // request was not sent: the row shows the returned error text and FailCount rises
                // immediately.
                bool ret = op.TradeLogic.AsyncSend(reqf, out error, req_OnFutuOrderReceviedCallBack, 5000);
                if (!ret)
                {
                    item.OrderMsg = error;
                    FailCount++;
                }
            }
        }

        /// <summary>
        /// 请求底层期货指令撤销回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches this handler from the request's event, so each request's response is
            // handled once.
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;
            // Compares ids as strings, matching the StrTag format set in DoCancelFutuCommand.
            var order = FutuCommandList.FirstOrDefault(o => o.Command_Id.ToString() == req.StrTag);
            // The counters change even when no row matches, so a response for an unknown id still
            // counts toward the totals.
            if (req.IsSuccess)
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = "指令撤销成功";
                }
                SuccessCount++;
            }
            else
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = req.ErrorInfo;
                }
                FailCount++;

            }


        }

        /// <summary>
        /// 请求现货指令撤销
        /// </summary>
        private void DoCancelSpotCommand()
        {
            // Mirrors DoCancelFutuCommand but builds spot requests (ReqFunctdsecuL_3_2DTO) and
            // routes responses to the spot callback.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            foreach (var item in SpotCommandList)
            {
                var reqs = new ReqFunctdsecuL_3_2DTO(op.CommonDTO);
                reqs.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqs.CommonDTO.function_code);
                reqs.comm_id = item.Command_Id;//指令ID
                reqs.is_withdraw = 1;
                reqs.exch_no = item.Exchange_no;//市场编号
                // The spot callback uses this tag to find the row in SpotCommandList.
                reqs.StrTag = item.Command_Id.ToString();
                string error;
                // As on the futures side, a false return records the error on the row and counts a
                // failure without waiting for a response.
                bool ret = op.TradeLogic.AsyncSend(reqs, out error, req_OnSpotOrderReceviedCallBack, 5000);
                if (!ret)
                {
                    item.OrderMsg = error;
                    FailCount++;
                }
            }
        }

        /// <summary>
        /// 请求底层现货指令撤销回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches this handler so the request's response is handled once.
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            // Looks only in SpotCommandList, so a futures and a spot instruction with the same id
            // do not collide.
            var order = SpotCommandList.FirstOrDefault(o => o.Command_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = "指令撤销成功";
                }
                // The success and failure counters are shared with the futures side, so the dialog
                // totals cover both lists.
                SuccessCount++;
            }
            else
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = req.ErrorInfo;
                }
                FailCount++;

            }

        }

    }
}
