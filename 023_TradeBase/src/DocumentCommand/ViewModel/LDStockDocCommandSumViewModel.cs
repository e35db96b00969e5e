/*
 * Lists command summary rows for the current operator, filtered by batch, operation way and the
 * status switches, and tells the detail grid which rows are selected. GetInfo rebuilds the list on
 * the plugin's work dispatcher from the summary data center. It attaches average-price figures
 * from CommandAvgPriceDC, which the constructor starts and UnInit stops. A selection change, a
 * full reload, or the removal of a selected row all lead to PubSelectedInfo, which publishes the
 * selected batch/executor pairs over the event aggregator. Incoming average-price and command-data
 * changes update the matching rows in place by batch number instead of rebuilding the list.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter.Data.Key;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Commom.EventArgs;
using System.Windows;
using TradeBase.DocumentCommand.EventArg;

namespace TradeBase.DocumentCommand.ViewModel
{
    /// <summary>
    /// 指令汇总ViewModel
    /// </summary>
    public class LDStockDocCommandSumViewModel : BaseCommandViewModel<StockCommandSumInfo, SumCommandData>
    {
        #region Prop
        /// <summary>
        /// Set when a selected row is removed, so that the next OnDataChanged republishes the
        /// selection once.
        /// </summary>
        bool _needPublish;

        SubscriptionToken _avgPriceSubsriToken;
        //指令成交汇总均价推送
        private SubscriptionToken _commandSubsriToken;

        /// <summary>
        /// Batch numbers taken from a document-command message. When null or empty, Filter applies
        /// no batch restriction.
        /// </summary>
        List<int> CommBatchNos;
        #endregion
        
        #region Cons
        public LDStockDocCommandSumViewModel(BaseGridViewModelInitParam param) : base(param)
        {
            // Starts the average-price data center that GetInfo reads from. UnInit stops it again.
            CommandAvgPriceDC.Ins.Run();
        }

        #endregion

        #region 事件处理
        private void AvgPriceChanged(DataChangedEventArgs<CommandAvgPriceData> obj)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
           {
               foreach (var item in obj.Datas)
               {
                   // Rows are matched by batch number. Price changes for batches not in the list
                   // are dropped.
                   var info = InfoList.FirstOrDefault(p => p.Batch_no == item.CommandBatchNo);
                   if (info != null)
                   {
                       info.UpdateCommandAnaly(item.AskAvgPrice1, item.AskAvgPrice2, item.AskAvgPrice3, item.AskExecQty, item.AskExecQty1, item.AskExecQty2, item.AskExecQty3, item.AskExecQty4, item.AskExecQty5, item.AskExecQty6);
                   }
               }
           });
        }

        void PubSelectedInfo()
        {
            // The message carries this view's client type along with the pairs.
            var arg = new CommandSumSelectionChangedEventArgs() { ClientType = _clientType };

            if (SelectedInfoList == null || SelectedInfoList.Count == 0)
            {
                // With no selection the pairs are published as null, and the detail view's Filter
                // then shows nothing.
                arg.CommandInfos = null;
            }
            else
            {
                foreach (var item in SelectedInfoList)
                {
                    // One pair per selected row, holding the batch number and executor, which are
                    // the two fields the detail filter matches on.
                    arg.CommandInfos.Add(new CommInfo() { Comm_Batch_No = item.Batch_no, Command_executor = item.Command_executor });
                }
            }

            EventAggregator.GetEvent<PubSubEvent<CommandSumSelectionChangedEventArgs>>().Publish(arg);
        }

        /// <summary>
        /// 指令数据变化
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateCommandData(DataChangedEventArgs<CommandData> obj)
        {
            var datas = obj.Datas;
            if (datas == null || datas.Count <= 0)
            {
                return;
            }
            // Only distinct positive batch numbers are kept. For example, batches 7, 7, 0 and 9
            // yield 7 and 9. A change containing only batch 0 returns before any work is queued.
            var batchNos = from o in datas where o.BatchNo > 0 select o.BatchNo;
            var datas1 = batchNos?.Distinct();
            if (datas1 == null || datas1.Count() <= 0)
            {
                return;
            }
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var item in datas1)
                {
                    StockCommandSumInfo info = InfoList.FirstOrDefault(o => o.Batch_no == item);
                    if (info != null)
                    {
                        // Only the execution amount of the existing row is recomputed; no rows are
                        // added or removed.
                        info.UpdateExecutionAmtHK();
                    }
                }
            });
        }

        #endregion

        #region Methods
        public override void Init()
        {
            base.Init();
        }

        public override void UnInit()
        {
            // Stopped before the base teardown, pairing with Run in the constructor.
            CommandAvgPriceDC.Ins.StopRun();
            base.UnInit();
        }

        public void DoUpdateBySelected(DocCommandDetailEventArgs args)
        {
            // The batch list is adopted only when the message's client type matches this view. The
            // list is still rebuilt and the selection republished in either case.
            if(args.ClientType == _clientType)
            {
                CommBatchNos = args.CommandBatchList;
            }
            
            GetInfo();
            PubSelectedInfo();
        }

        protected override void OnRemovedInfoEx(StockCommandSumInfo info)
        {
            // This only sets a flag; the actual publish is deferred to OnDataChanged.
            if (SelectedInfoList.Contains(info))
            {
                _needPublish = true;
            }
        }

        protected override void OnDataChanged(List<SumCommandData> dataList)
        {
            if(_needPublish)
            {
                // The flag is cleared before publishing, so one removal leads to exactly one
                // publish.
                _needPublish = false;
                PubSelectedInfo();
            }
        }
        
        protected override void DoubleClickSelected(object obj)
        {
            base.DoubleClickSelected(obj);
            Cancel(SelectedInfoList, true);
        }

        public override void DoCancel()
        {
            base.DoCancel();
            Cancel(SelectedInfoList, true);
        }

        public override void DoModify()
        {
            base.DoModify();
            Modify(SelectedInfoList, true);
        }

        public override void DoStop()
        {
            base.DoStop();
            Stop(SelectedInfoList);
        }

        public override void DoStopAndCancel()
        {
            base.DoStopAndCancel();
            StopAndCancel(SelectedInfoList);
        }

        public override void DoStart()
        {
            base.DoStart();
            Start(SelectedInfoList);
        }

        protected override void SelectionChanged(object obj)
        {
            base.SelectionChanged(obj);

            //选择改变者发布消息，下面订阅的明细表格接收该消息进行指令明细筛选显示。

            PubSelectedInfo();
        }
        
        public override void Refresh()
        {
            base.Refresh();
            // Refreshes both the summary store and the command store that the detail view reads
            // its rows from.
            SumCommandDC.Secu.Refresh();
            CommandDC.Secu.Refresh();
        }
        
        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            // 这里进行全部刷新
            GetInfo();
            // The selection is published again together with the reload, so the detail grid can
            // follow the rebuilt summary.
            PubSelectedInfo();
        }

        public override void GetInfo()
        {
            // Scanning and building both happen on the work dispatcher, and InfoList is assigned
            // there at the end.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                base.GetInfo();
                var tempInfoList = new List<StockCommandSumInfo>();
                var datas = SumCommandDC.Secu.AllData();
                if (datas != null)
                {
                    foreach (var data in datas)
                    {
                        if (Filter(data))
                        {
                            var info = new StockCommandSumInfo(data);

                            // Average-price entries are keyed as the batch number, a dash and 0,
                            // so batch 205 looks up "205-0". Rows with no entry are added without
                            // the price update.
                            CommandAvgPriceData adata = CommandAvgPriceDC.Ins.FastFindFirst(data.BatchNo + "-" + 0);

                            if (adata != null)
                            {
                                info.UpdateCommandAnaly(adata.AskAvgPrice1, adata.AskAvgPrice2, adata.AskAvgPrice3, adata.AskExecQty, adata.AskExecQty1, adata.AskExecQty2, adata.AskExecQty3, adata.AskExecQty4, adata.AskExecQty5, adata.AskExecQty6);
                            }
                            tempInfoList.Add(info);
                        }
                    }
                }
                // Sorted with the highest batch number first, for example 205, 204, 198.
                InfoList = new ObservableCollectionEx<StockCommandSumInfo>(tempInfoList.OrderByDescending(p => p.Batch_no));
            });
        }

        #endregion
        protected override bool Filter(SumCommandData data)
        {
            // For example, with CommBatchNos {101, 102} a row of batch 103 is dropped. With null
            // or an empty list, every batch passes this check.
            if (CommBatchNos != null && CommBatchNos.Count() != 0 && !CommBatchNos.Contains(data.BatchNo))
            {
                return false;
            }
            // A blank operation way passes; any other value must be in OperWayList.
            if (!string.IsNullOrWhiteSpace(data.CommOperWay) && !OperWayList.Contains(data.CommOperWay))
            {
                return false;
            }
           
            // For the 中台 client type, a row needs a document command with the same batch whose
            // CommApprOper, compared as text, equals the current operator account. For other
            // client types, the account must equal either CommOpor or CommExecutor.
            if (_clientType == ClientType.中台)
            {
                var documentCommandData = DocumentCommandDC.Ins.Find(p => p.CommBatchNo == data.BatchNo);
                if (documentCommandData == null)
                {
                    return false;
                }
                else
                {
                    if (documentCommandData.CommApprOper.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (data.CommOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                {
                    if (data.CommExecutor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                    {
                        return false;
                    }
                }
            }
            // With the cancel switch off, status "6" rows are hidden. So are status "5" rows whose
            // cancelled plus executed quantity equals the command quantity. For example, quantity
            // 1000 with 400 cancelled and 600 executed is hidden, while 400 cancelled and 500
            // executed stays visible.
            if (!IsTradCancelCheck)
            {
                if (data.CommandStatus == "6")
                {
                    return false;
                }
                if (data.CommandStatus == "5" && data.CancelQty + data.ExecutionQty == data.CommandQty)
                {
                    return false;
                }
            }
            // With the execution switch off, rows with command status "3" are hidden unless their
            // execution status is also "3".
            if (!IsTradExeCheck)
            {
                if (data.CommandStatus == "3"
                    && data.ExecutionStatus != "3")
                {
                    return false;
                }
            }
            // With the done switch off, every row whose execution status is "3" is hidden.
            if (!IsTradDoneCheck)
            {
                if (data.ExecutionStatus == "3")
                {
                    return false;
                }
            }
            // Rows with zero or negative quantity never show, whatever the switches are set to.
            if (data.CommandQty <= 0)//过滤撤销的条数
            {
                return false;
            }

            return true;
        }
    }
}
