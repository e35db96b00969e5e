/*
 * Builds the same kind of summed-command grid as the futures view, reading from
 * DC.SumCommandDC.Futu, but matches the operator by account text rather than operator number.
 * GetInfo filters and wraps each record on the work dispatcher, then replaces InfoList sorted by
 * Batch_no descending. Selection changes, status-check refreshes and the removal of a selected row
 * publish the selected batches. A removal sets _needPublish, which the next OnDataChanged turns
 * into one publish. This view has no modify override and does not recompute aggregates on data
 * changes.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDOptionCommSumInfoViewModel : BaseCommandViewModel<StockCommandSumInfo, SumCommandData>
    {

        /// <summary>
        /// True between the removal of a selected row and the next OnDataChanged, which clears it
        /// and republishes.
        /// </summary>
        private bool _needPublish = false;

        public LDOptionCommSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        #region PubSub
        private void PubSelectedInfo()
        {
            CommandSumSelectionChangedEventArgs arg = new CommandSumSelectionChangedEventArgs();
            arg.ClientType = _clientType;

            // An empty or missing selection publishes CommandInfos as null rather than as an empty
            // list.
            if (SelectedInfoList == null || SelectedInfoList.Count == 0)
            {
                arg.CommandInfos = null;
            }
            else
            {
                foreach (var sinfo in SelectedInfoList)
                {
                    // Each selected row becomes one CommInfo holding its batch number and
                    // executor.
                    arg.CommandInfos.Add(new CommInfo { Comm_Batch_No = sinfo.Batch_no, Command_executor = sinfo.Command_executor });
                }
            }
            EventAggregator.GetEvent<PubSubEvent<CommandSumSelectionChangedEventArgs>>().Publish(arg);
        }
        #endregion

        protected override void Subscribe()
        {
            base.Subscribe();
            // Paired with the Unsubscribe below; SaveConfig runs on the stop-work event.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
        }

        protected override void OnRemovedInfoEx(StockCommandSumInfo info)
        {
            // Removing an unselected row leaves the published selection valid, so only a selected
            // one sets the flag.
            if (SelectedInfoList.Contains(info))
            {
                _needPublish = true;
            }
        }
        protected override void OnDataChanged(List<SumCommandData> dataList)
        {
            if (_needPublish)
            {
                // Reset first, so the pending publish is sent once.
                _needPublish = false;
                PubSelectedInfo();
            }
        }

        protected override void DoubleClickSelected(object obj)
        {
            base.DoubleClickSelected(obj);
            // A double-click cancels the whole selection, not only the clicked row.
            Cancel(SelectedInfoList, false);
        }

        public override void DoCancel()
        {
            base.DoCancel();
            Cancel(SelectedInfoList, false);
        }

        protected override void SelectionChanged(object obj)
        {
            base.SelectionChanged(obj);
            PubSelectedInfo();
        }

        public override void Refresh()
        {
            base.Refresh();
            // Asks the futures sum-command data center to reload after the base refresh.
            DC.SumCommandDC.Futu.Refresh();
        }

        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            // GetInfo hands the rebuild to the work dispatcher, and the current selection is
            // published right after.
            GetInfo();
            PubSelectedInfo();
        }

        public override void GetInfo()
        {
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
                // Ordered by Batch_no descending and swapped in as a new collection.
                InfoList = new ObservableCollectionEx<StockCommandSumInfo>(tmpSumCmdList.OrderByDescending(p => p.Batch_no));
            });
        }

        protected override bool Filter(SumCommandData data)
        {
            // Operation-way check: a blank value passes, otherwise OperWayList must contain it.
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

            // CommOpor is compared as text with OperatorAccount, so a command from another account
            // is hidden.
            if (data.CommOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                return false;
            }

            #region 1 取消查询
            if (!IsTradCancelCheck)
            {
                // Status "6" is hidden while the cancel option is off. Status "5" is hidden only
                // when CancelQty plus ExecutionQty equals CommandQty: 30 + 70 against 100 is
                // hidden, while 30 + 50 is shown.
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
                // While the processing option is off, status "3" rows are hidden unless
                // ExecutionStatus is also "3".
                if (data.CommandStatus == "3" && data.ExecutionStatus != "3")
                {
                    return false;
                }
            }
            #endregion


            #region 3 已成交查询
            if (!IsTradDoneCheck)
            {
                // ExecutionStatus "3" is hidden whenever the done option is off, including rows
                // that passed the check above.
                if (data.ExecutionStatus == "3")
                {
                    return false;
                }
            }
            #endregion

            // Non-positive quantities are always dropped.
            if (data.CommandQty <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
