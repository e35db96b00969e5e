/*
 * Shows a grid of summed commands from the futures data center, limited to the logged-in operator
 * and to the status options the view has switched on. GetInfo reads every SumCommandData on the
 * work dispatcher. It keeps those Filter accepts, wraps each in a StockCommandSumInfo and swaps in
 * a new InfoList ordered by Batch_no descending. Selection changes, status-check refreshes and the
 * removal of a selected row all lead to PubSelectedInfo, which broadcasts the selected batches
 * through the event aggregator. The _needPublish flag carries a removal over to the next data
 * change.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuCommandSumInfoViewModel : BaseCommandViewModel<StockCommandSumInfo, SumCommandData>
    {

        /// <summary>
        /// Set when a selected row is removed. The next OnDataChanged clears it after republishing
        /// the selection; false means no publish is pending.
        /// </summary>
        private bool _needPublish = false;

        public FutuCommandSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        #region PubSub
        private void PubSelectedInfo()
        {
            CommandSumSelectionChangedEventArgs arg = new CommandSumSelectionChangedEventArgs();
            arg.ClientType = _clientType;

            // No selection is sent as a null CommandInfos rather than an empty list, so
            // subscribers must check for null.
            if (SelectedInfoList == null || SelectedInfoList.Count == 0)
            {
                arg.CommandInfos = null;
            }
            else
            {
                foreach (var sinfo in SelectedInfoList)
                {
                    // One CommInfo per selected row, carrying only its batch number and executor;
                    // two selected rows with the same batch are both sent.
                    arg.CommandInfos.Add(new CommInfo { Comm_Batch_No = sinfo.Batch_no, Command_executor = sinfo.Command_executor });
                }
            }
            EventAggregator.GetEvent<PubSubEvent<CommandSumSelectionChangedEventArgs>>().Publish(arg);
        }
        #endregion

        public override void Init()
        {
            base.Init();
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            // SaveConfig runs on the stop-work event; UnSubscribe removes the same handler, so the
            // two must stay paired.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
        }

        protected override void OnRemovedInfoEx(StockCommandSumInfo info)
        {
            // Only a removal that touches the selection needs a republish, and it is deferred to
            // OnDataChanged rather than sent here.
            if (SelectedInfoList.Contains(info))
            {
                _needPublish = true;
            }
        }
        protected override void OnDataChanged(List<SumCommandData> dataList)
        {
            if (_needPublish)
            {
                // Cleared before publishing, so one removal gives one publish even if several data
                // changes follow.
                _needPublish = false;
                PubSelectedInfo();
            }
            // Aggregates are recomputed on every data change, queued through the Dispatcher rather
            // than run on the calling thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ViewModelBase.UpdateAggregates(_gridView, PluginID, this);
            }));
        }

        protected override void DoubleClickSelected(object obj)
        {
            base.DoubleClickSelected(obj);
            // A double-click cancels every selected row, not only the clicked one.
            Cancel(SelectedInfoList, false);
        }

        public override void DoCancel()
        {
            base.DoCancel();
            Cancel(SelectedInfoList, false);
        }

        public override void DoModify()
        {
            base.DoModify();
            Modify(SelectedInfoList, false);
        }

        protected override void SelectionChanged(object obj)
        {
            base.SelectionChanged(obj);
            PubSelectedInfo();
        }

        public override void Refresh()
        {
            base.Refresh();
            DC.SumCommandDC.Futu.Refresh();
        }

        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            GetInfo();
            PubSelectedInfo();
        }

        public override void GetInfo()
        {
            // The rebuild runs as a work item keyed by PluginID, with base.GetInfo called inside
            // it.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                base.GetInfo();
                var tmpSumCmdList = new List<StockCommandSumInfo>();

                var cmdList = DC.SumCommandDC.Futu.AllData();
                if (cmdList != null)
                {
                    foreach (var cmdItem in cmdList)
                    {
                        if (Filter(cmdItem))
                        {
                            var sumCommand = new StockCommandSumInfo(cmdItem);

                            tmpSumCmdList.Add(sumCommand);
                        }
                    }
                }
                // InfoList is replaced whole, not updated in place, so rows that Filter now
                // rejects vanish on the next rebuild.
                InfoList = new ObservableCollectionEx<StockCommandSumInfo>(tmpSumCmdList.OrderByDescending(p => p.Batch_no));
            });
        }

        protected override bool Filter(SumCommandData data)
        {
            // Only commands whose CommOpor equals the logged-in operator's operator_no are listed.
            if (data.CommOpor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }
            // A blank CommOperWay always passes; a non-blank one must be in OperWayList.
            if (!string.IsNullOrWhiteSpace(data.CommOperWay))
            {
                if (!OperWayList.Contains(data.CommOperWay))
                {
                    return false;
                }
            }

            if (data.Code == null || data.Code.CodeInfo == null)
            {
                return false;
            }
            #region 1 取消查询
            // With the cancel option off, status "6" is hidden. Status "5" is hidden only when the
            // cancelled plus executed amount equals the ordered amount: CommandQty 100 with
            // CancelQty 40 and ExecutionQty 60 is hidden, while 40 and 50 is shown.
            if (!IsTradCancelCheck)
            {
                if (data.CommandStatus == "6")
                {
                    return false;
                }
                else if (data.CommandStatus == "5")
                {
                    if (data.CancelQty + data.ExecutionQty == data.CommandQty)
                    {
                        return false;
                    }
                }
            }
            #endregion
            #region 2 处理查询
            if (!IsTradExeCheck)
            {
                // With the processing option off, status "3" is hidden unless ExecutionStatus is
                // also "3"; that case falls through to the done check below.
                if (data.CommandStatus == "3" && data.ExecutionStatus != "3")
                {
                    return false;
                }
            }
            #endregion


            #region 3 已成交查询
            if (!IsTradDoneCheck)
            {
                if (data.ExecutionStatus == "3")
                {
                    return false;
                }
            }
            #endregion

            // Zero or negative command quantities are never shown, whatever the options.
            if (data.CommandQty <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
