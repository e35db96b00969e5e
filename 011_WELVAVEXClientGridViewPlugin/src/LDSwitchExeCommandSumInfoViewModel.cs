/*
 * Builds the grid of command summary rows that the current operator is to execute, and reports
 * which batches the user selects. GetInfo runs on the work dispatcher under PluginID: it reads
 * every SumCommandData, keeps those that pass Filter, wraps each in a StockCommandSumInfo and
 * replaces InfoList with them, newest batch first. Filter combines the base rules with the
 * operation way, three status checkboxes, the approval status and the executor. Changing a status
 * checkbox reloads the list. A selection change publishes the selected batch numbers and marks
 * unread commands owned by this operator as read.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDSwitchExeCommandSumInfoViewModel
        : BaseCommandViewModel<StockCommandSumInfo, SumCommandData>
    {
        public LDSwitchExeCommandSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        { }

        protected override void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            // Reload after the base handling, so the rows are rebuilt under the current filter
            // flags.
            GetInfo();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                List<StockCommandSumInfo> list = new List<StockCommandSumInfo>();
                IList<SumCommandData> items = SumCommandDC.Secu.AllData();
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        if (Filter(item))
                        {
                            StockCommandSumInfo info = new StockCommandSumInfo();
                            info.Create(item);
                            list.Add(info);
                        }
                    }
                }
                // A new collection replaces InfoList rather than editing it, and stays empty when
                // AllData returns null; batches 12, 7 and 30 show as 30, 12, 7.
                InfoList = new ObservableCollectionEx<StockCommandSumInfo>(list.OrderByDescending(p => p.Batch_no));
            });
        }

        protected override bool Filter(SumCommandData data)
        {
            if (!base.Filter(data)) { return false; }

            if (!OperWayList.Contains(data.CommOperWay)) { return false; }

            // Rows flagged 2 here are always dropped. In the cancel check below, status "5" with
            // CommandQty 1000 is hidden when CancelQty 400 plus ExecutionQty 600 makes 1000, and
            // shown when ExecutionQty is 500.
            if (data.ExterCommFlag == 2) { return false; }

            // 是否排除已经交易全撤的指令
            if (!IsTradCancelCheck)
            {
                // 全部撤销状态的排除
                // 或 排除指令撤量与成交量相加等于指令量的（意即该指令全部成交）
                if (data.CommandStatus == "6"
                    || (
                        data.CommandStatus == "5"
                        && (data.CancelQty + data.ExecutionQty == data.CommandQty)
                       )
                    )
                { return false; }
            }

            // 是否排除未执行交易
            if (!IsTradExeCheck)
            {
                // Only status "3" rows whose execution status is neither "2" nor "3" are dropped.
                if (data.CommandStatus == "3"
                    && data.ExecutionStatus != "3"
                    && data.ExecutionStatus != "2"
                    )
                { return false; }
            }

            // 是否排除已经成交完毕
            if (!IsTradDoneCheck)
            {
                if (data.ExecutionStatus == "3")
                { return false; }
            }

            // Rows with approval status "1" are hidden whatever the checkboxes say.
            if (data.ApprStatus == "1")
            { return false; }

            // Only rows whose executor matches the logged-in operator number remain.
            if (data.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no) { return false; }
            
            return true;
        }

        /// <summary>
        /// 发布选中的指令批号
        /// </summary>
        private void PubSelectedInfo()
        {
            ExeCommandSumSelectionChangedEventArgs args = new ExeCommandSumSelectionChangedEventArgs();
            args.ClientType = _clientType;
            // With no selection the args are still published, carrying no batch numbers.
            if (SelectedInfoList != null && SelectedInfoList.Count() > 0)
            {
                foreach (StockCommandSumInfo item in SelectedInfoList)
                {
                    FlagCommInfoHadRead(item);
                    // Batch_no is cast to int to fit CommandBatchNos.
                    args.CommandBatchNos.Add((int)item.Batch_no);
                }
            }
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Publish(args);
        }

        /// <summary>
        /// 标记已读
        /// </summary>
        /// <param name="obj"></param>
        private static void FlagCommInfoHadRead(StockCommandSumInfo obj)
        {
            // Rows already marked with the read text skip the lookup entirely.
            if (obj != null && obj.ReadFlag != "已读")
            {
                // Only the row's own executor marks it read.
                if (obj.Command_executor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    return;
                }
                // The full command is looked up by batch number, and nothing is marked when no
                // command matches.
                var commData = CommandDC.Secu.Find(o => o.BatchNo == obj.Batch_no);
                if (commData != null)
                {
                    var commInfo = new StockCommandInfo(commData);
                    commInfo.DoRead();
                }
            }
        }
    }
}
