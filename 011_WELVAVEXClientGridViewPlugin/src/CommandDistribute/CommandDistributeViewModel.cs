/*
 * Backs the detail grid where individual commands are distributed to, or rejected from, an
 * operator. Init subscribes to the summary grid's selection event, and DoUpdateBySelected stores
 * the published batch and executor pairs and calls GetInfo. GetInfo rebuilds the rows through the
 * work dispatcher, ticks every new row and fills the operator list. ShowOperatorInfo offers only
 * operators that belong to every exchange group of the given commands. DoDistribute and DoReject
 * send one asynchronous request per ticked row and share counters with the reply callbacks, so one
 * summary message is logged once every request has either succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin.MessageBox;
using WELVAVEX.Client.DataCenter.Threading;
using LDsdkDefineEx;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.GridViewPlugin.CommandDistribute
{
    public class CommandDistributeViewModel : BaseCommandViewModel<StockCommandInfo, CommandData>
    {
        public CommandDistributeViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        /// <summary>
        /// Operators offered as executors. ShowOperatorInfo either clears this collection or
        /// replaces it through the setter, so bindings see both kinds of change.
        /// </summary>
        ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set
            {
                SetProperty(ref operatorInfos, value, "OperatorInfos");
            }
        }

        /// <summary>
        /// Operator chosen as executor. DoDistribute refuses to send while it is null, and
        /// ShowOperatorInfo tries to keep the same operator number across rebuilds.
        /// </summary>
        OperatorInfoModel _operatorInfo;
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set { SetProperty(ref _operatorInfo, value, "OperatorInfo"); }
        }

        /// <summary>
        /// Subscribes DoUpdateBySelected to the summary grid's selection event; UnInit removes the
        /// same handler.
        /// </summary>
        public override void Init()
        {
            EventAggregator.GetEvent<PubSubEvent<CurrentCommandDistributeSumEventArgs>>().Subscribe(DoUpdateBySelected);
        }

        /// <summary>
        /// When false, Filter hides commands whose DispStatus is 1, the same value that
        /// distribution requests send as disp_status. OrderPassSelectCmd runs GetInfo again so that
        /// a change takes effect.
        /// </summary>
        bool _IsDispPass;
        public bool IsDispPass
        {
            get { return _IsDispPass; }
            set
            {
                SetProperty(ref _IsDispPass, value, "IsDispPass");
            }
        }

        /// <summary>
        /// Batch and executor pairs last published by the summary grid; it is null when nothing is
        /// ticked there, which makes Filter reject every command.
        /// </summary>
        List<CommInfo> CommInfos;
        public override void GetInfo()
        {
            var worker = WorkDispatcher.CurrWorkDispatcher;
            worker.BeginInvoke(
                PluginID,
                () =>
                {
                    // Unhooking the old rows first stops replaced rows from still driving
                    // ShowOperatorInfo.
                    foreach (var info in InfoList)
                    {
                        info.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }

                    List<StockCommandInfo> Temp = new List<StockCommandInfo>();
                    var stms = WELVAVEX.Client.DataCenter.DC.CommandDC.Secu.AllData();
                    if (stms != null)
                    {
                        foreach (var pair in stms)
                        {
                            if (this.Filter(pair))
                            {
                                StockCommandInfo info = new StockCommandInfo(pair);
                                info.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                // Every row that passes the filter starts ticked, so all matching
                                // commands of the chosen batches are selected by default.
                                info.MultiChangeIsSelected(true);
                                Temp.Add(info);
                            }
                        }
                    }

                    InfoList = new ObservableCollectionEx<StockCommandInfo>(
                        Temp.OrderByDescending(p => p.Batch_no)
                        );

                    // Calls the base handler directly and skips this class's override;
                    // ShowOperatorInfo is then given the whole new list rather than only the
                    // ticked subset.
                    base.InfoIsSelectedChanged(null, false);
                    ShowOperatorInfo(InfoList);
                }
                );
        }

        protected override bool Filter(CommandData data)
        {
            if (CommInfos == null)
                return false;

            // A command matches a published pair when its batch equals the pair's batch and either
            // the executors are equal or the command's executor is 0. With the pair (batch 100,
            // executor 5), commands (100, 5) and (100, 0) pass, while (100, 7) and (101, 5) do
            // not.
            if (CommInfos.FirstOrDefault(p => p.Comm_Batch_No == data.BatchNo && (p.Command_executor == data.CommExecutor || data.CommExecutor == 0)) == null)
                return false;

            if (data.ApprStatus == "1" || data.ApprStatus == "3" || data.ApprStatus == "5")
            {
                return false;
            }

            //撤销的指令过滤掉
            if ((data.CommandStatus == "6" || data.CommandStatus == "3"))
            {
                return false;
            }

            //全成、全撤的指令不做分发处理
            if(data.ExecutionStatus =="3")
            {
                return false;
            }

            //分发状态决定显示
            if (!IsDispPass && data.DispStatus == 1)
            {
                return false;
            }
            return true;
        }

        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<CurrentCommandDistributeSumEventArgs>>().Unsubscribe(DoUpdateBySelected);
            base.UnInit();
        }
        /// <summary>
        /// CommInfos has to be replaced before GetInfo runs because Filter reads it during the
        /// rebuild.
        /// </summary>
        private void DoUpdateBySelected(CurrentCommandDistributeSumEventArgs obj)
        {
            CommInfos = obj.CommInfos;
            GetInfo();
        }

        /// <summary>
        /// Unlike the summary grid, this override does not call the base handler; it only
        /// recomputes the operator list from the rows that are ticked now.
        /// </summary>
        protected override void InfoIsSelectedChanged(object sender, bool noUse)
        {
            ShowOperatorInfo(this.SelectedInfoListEx);
        }

        /// <summary>
        /// Progress of the current batch of distribute or reject requests. DoDistribute and
        /// DoReject reset these fields, and both the immediate-failure path and the reply callbacks
        /// add to them. A summary is logged only when successes plus failures reach TotalCount.
        /// </summary>
        int TotalCount;
        int SecussCount;
        int FailCount;
        public ICommand _DistributeCommand;
        string errorInfo = "";
        private void ShowOperatorInfo(IList<StockCommandInfo> list)
        {
            // Runs through the UI dispatcher because it edits the bound operator collections, and
            // it is also called from the work that GetInfo queues on the work dispatcher.
            Dispatcher.Invoke(() =>
            {
                if (list.Count == 0)
                {
                    OperatorInfo = null;
                    OperatorInfos.Clear();
                    return;
                }

                // 0 stands for no earlier choice. The old number is remembered so the same
                // operator can be selected again after the list is rebuilt.
                int oldoper = OperatorInfo == null ? 0 : OperatorInfo.OperatorNo;
                OperatorInfo = null;
                OperatorInfos.Clear();

                // Collects the distinct exchange groups of all commands whose batch numbers appear
                // in the list, looking those commands up again in CommandDC.
                List<long> BatchNoList = list.Select(o => o.Batch_no).ToList();
                List<CommandData> comList = WELVAVEX.Client.DataCenter.DC.CommandDC.Secu.AllData().Where(o => BatchNoList.Contains(o.BatchNo)).ToList();

                List<int> exchgrouplist = comList.Select(o => o.ExchGroupNo).Distinct().ToList();

                // The first group's operators seed the list, and duplicate numbers are skipped;
                // the loop below then keeps only operators that are present in every group.
                var item = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.ExchGroupDatas.FirstOrDefault(o => o.No == exchgrouplist[0]);
                if (item != null)
                {
                    foreach (var itemOp in item.OperatorInfoDatas)
                    {
                        if (OperatorInfos.FirstOrDefault(p => p.OperatorNo == itemOp.No) == null)
                        {
                            OperatorInfos.Add(new OperatorInfoModel
                            {
                                OperatorNo = itemOp.No,
                                Operator_name = itemOp.Name
                            });
                        }
                    }
                }

                var tempList = OperatorInfos.ToList();
                var iteml = WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.ExchGroupDatas.Where(o => exchgrouplist.Contains(o.No));
                // For group 7 with operators {1, 2, 3} and group 9 with {2, 3}, operator 1 is
                // removed while group 9 is checked, which leaves {2, 3}. Removal works on tempList
                // so that OperatorInfos can still be enumerated.
                foreach (var i in iteml)
                {
                    foreach (var itemOp in OperatorInfos)
                    {
                        if (i.OperatorInfoDatas.FirstOrDefault(p => p.No == itemOp.OperatorNo) == null)
                        {
                            tempList.Remove(itemOp);
                        }
                    }
                }

                OperatorInfos = new ObservableCollection<OperatorInfoModel>(tempList);
                // With no earlier choice, the first operator is selected; otherwise the earlier
                // operator is selected again, or none at all if it is no longer eligible.
                OperatorInfo = oldoper == 0 ? OperatorInfos.FirstOrDefault() : OperatorInfos.FirstOrDefault(o => o.OperatorNo == oldoper);
            });
        }

        public ICommand DistributeCommand
        {
            get
            {
                if (_DistributeCommand == null)
                {
                    _DistributeCommand = new DelegateCommand(DoDistribute);
                }
                return _DistributeCommand;
            }
        }

        private void DoDistribute()
        {
            if (SelectedInfoListEx.Count == 0)
            {
                MessageLogCenter.Instance.AddErrorMessage("请勾选中要分发的指令");
                return;
            }

            if (this.OperatorInfo == null)
            {
                MessageLogCenter.Instance.AddErrorMessage("请选择交易员");
                return;
            }

            // The counters are reset before any send so that results from an earlier batch do not
            // mix in.
            TotalCount = SelectedInfoListEx.Count;
            SecussCount = 0;
            FailCount = 0;
            errorInfo = "";

            var oper = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();

            foreach (var item in SelectedInfoListEx)
            {
                // Each ticked row becomes its own request, which names the chosen operator as
                // executor and carries disp_status 1.
                ReqFunctdsecuL_3_69DTO reqDto = new ReqFunctdsecuL_3_69DTO(oper.CommonDTO);
                reqDto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqDto.CommonDTO.func_code);
                reqDto.exch_no = item.Exchange_no;
                reqDto.co_no = oper.CommonDTO.operator_company_no;
                reqDto.exch_group_no = item.Exch_group_No;
                reqDto.comm_id = item.Command_id;
                reqDto.comm_executor = this.OperatorInfo.OperatorNo;
                reqDto.is_withdraw = 0;
                reqDto.disp_remark = " ";
                reqDto.disp_status = 1;

                string ErrInfo;
                // A send that fails at once gets no reply, so it is counted here; if it is the
                // last outstanding result, this path logs the summary instead of a callback.
                if (!oper.TradeLogic.AsyncSend(reqDto, out ErrInfo, Req_OnReceviedCallBack, 5000))
                {
                    FailCount++;
                    errorInfo += ErrInfo;
                    if (FailCount + SecussCount == TotalCount)
                    {
                        if (SecussCount == 0)
                        {
                            MessageLogCenter.Instance.AddErrorMessage("指令分发失败" + errorInfo);
                        }
                        else
                            MessageLogCenter.Instance.AddErrorMessage("部分指令分发失败" + errorInfo);
                    }
                }
            }
        }

        private void Req_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter arg2)
        {
            // Detaches itself from the request's OnReceviedCallBack before reading the outcome.
            // Example with three ticked rows: one send fails at once and two replies succeed, so
            // after the last reply 1 plus 2 equals 3 and the partial-failure message with the
            // collected error text is logged.
            req.OnReceviedCallBack -= Req_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                SecussCount++;

                if (FailCount + SecussCount == TotalCount)
                {
                    if (FailCount == 0)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("指令分发成功");
                    }
                    else
                        MessageLogCenter.Instance.AddErrorMessage("部分指令分发失败" + errorInfo);
                }
            }
            else
            {
                FailCount++;
                errorInfo += req.ErrorInfo;
                if (FailCount + SecussCount == TotalCount)
                {
                    if (SecussCount == 0)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("指令分发失败" + errorInfo);
                    }
                    else
                        MessageLogCenter.Instance.AddErrorMessage("部分指令分发失败" + errorInfo);
                }
            }
        }

        public ICommand RejectCommand
        {
            get
            {
                if (_RejectCommand == null)
                {
                    _RejectCommand = new DelegateCommand(DoReject);
                }
                return _RejectCommand;
            }
        }
        public ICommand _RejectCommand;
        /// <summary>
        /// 指令拒绝
        /// </summary>
        private void DoReject()
        {
            if (SelectedInfoListEx.Count == 0)
            {
                MessageLogCenter.Instance.AddErrorMessage("请勾选中要拒绝的指令");
                return;
            }

            TotalCount = SelectedInfoListEx.Count;
            SecussCount = 0;
            FailCount = 0;
            errorInfo = "";

            var oper = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();

            foreach (var item in SelectedInfoListEx)
            {
                // Rejection needs no chosen operator: the same request type is sent with executor
                // 0 and disp_status 2, and the results are counted in the shared counters just as
                // for distribution.
                ReqFunctdsecuL_3_69DTO reqDto = new ReqFunctdsecuL_3_69DTO(oper.CommonDTO);
                reqDto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqDto.CommonDTO.func_code);
                reqDto.exch_no = item.Exchange_no;
                reqDto.co_no = oper.CommonDTO.operator_company_no;
                reqDto.exch_group_no = item.Exch_group_No;
                reqDto.comm_id = item.Command_id;
                reqDto.comm_executor = 0;
                reqDto.is_withdraw = 0;
                reqDto.disp_remark = " ";
                reqDto.disp_status = 2;

                string ErrInfo;
                if (!oper.TradeLogic.AsyncSend(reqDto, out ErrInfo, Req_OnRejectReceviedCallBack, 5000))
                {
                    FailCount++;
                    errorInfo += ErrInfo;
                    if (FailCount + SecussCount == TotalCount)
                    {
                        if (SecussCount == 0)
                        {
                            MessageLogCenter.Instance.AddErrorMessage("指令拒绝失败" + errorInfo);
                        }
                        else
                            MessageLogCenter.Instance.AddErrorMessage("部分指令拒绝失败" + errorInfo);
                    }
                }
            }
        }

        private void Req_OnRejectReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter arg2)
        {
            // Mirrors Req_OnReceviedCallBack but logs the rejection messages, counting into the
            // same fields as distribution.
            req.OnReceviedCallBack -= Req_OnRejectReceviedCallBack;
            if (req.IsSuccess)
            {
                SecussCount++;

                if (FailCount + SecussCount == TotalCount)
                {
                    if (FailCount == 0)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("指令拒绝成功");
                    }
                    else
                        MessageLogCenter.Instance.AddErrorMessage("部分指令拒绝失败" + errorInfo);
                }
            }
            else
            {
                FailCount++;
                errorInfo += req.ErrorInfo;
                if (FailCount + SecussCount == TotalCount)
                {
                    if (SecussCount == 0)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("指令拒绝失败" + errorInfo);
                    }
                    else
                        MessageLogCenter.Instance.AddErrorMessage("部分指令拒绝失败" + errorInfo);
                }
            }
        }

        public ICommand OrderPassSelectCmd
        {
            get
            {
                if (_orderPassSelectCmd == null)
                {
                    _orderPassSelectCmd = new DelegateCommand(DoCheckStatusPassCommand);
                }
                return _orderPassSelectCmd;
            }
        }

        private ICommand _orderPassSelectCmd;
        /// <summary>
        /// Rebuilding is how a change to IsDispPass reaches the grid, because Filter reads it only
        /// during GetInfo.
        /// </summary>
        private void DoCheckStatusPassCommand()
        {
            GetInfo();
        }

    }
}
