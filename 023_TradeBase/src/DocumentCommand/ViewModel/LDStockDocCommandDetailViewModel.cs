/*
 * Shows the command-detail rows for whatever is selected in the summary grid. It listens for the
 * summary's selection message and keeps the batch/executor pairs that message carries. It then
 * rebuilds its list from the command data center, passing each record through the Filter override.
 * The action buttons and double-click act on the selected detail rows through the base class's
 * Cancel, Stop, StopAndCancel and Start helpers. Until a message with pairs arrives, the list
 * stays empty.
 */
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.DataCenter.Data;
using System.Windows;
    using TradeBase.DocumentCommand.EventArg;

namespace TradeBase.DocumentCommand.ViewModel
{
    /// <summary>
    /// 指令明细ViewModel
    /// </summary>
    public class LDStockDocCommandDetailViewModel : BaseCommandViewModel<StockCommandInfo, CommandData>
    {
        #region Prop

        /// <summary>
        /// Batch/executor pairs from the last summary selection. Null means nothing is selected,
        /// and Filter then rejects every row, so the list is empty.
        /// </summary>
        List<CommInfo> CommInfos;

        #endregion

        #region Cons
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="param">初始化参数</param>
        public LDStockDocCommandDetailViewModel(BaseGridViewModelInitParam param) : base(param) { }

        #endregion
        
        #region Methods

        private void DoUpdateBySelected(CommandSumSelectionChangedEventArgs args)
        {
            // The pairs must be stored before GetInfo runs, because the rebuild reads them through
            // Filter.
            CommInfos = args.CommandInfos;
            GetInfo();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            // Paired with the unsubscribe in UnSubscribe, so the handler goes away when the view
            // tears down.
            Subscribe<CommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            Unsubscribe<CommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        public override void Init()
        {
            base.Init();
        }

        public override void GetInfo()
        {
            // The scan runs on the plugin's work dispatcher. Only the changes to InfoList go
            // through Dispatcher.Invoke: once to clear the old rows and once to install the new
            // collection. The grid therefore shows no rows while the data center is being scanned.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                Dispatcher.Invoke(() =>
                {
                    InfoList.Clear();
                }, "GetInfo");
                var commandInfos = CommandDC.Secu.AllData();
                var tempCommandInfos = new List<StockCommandInfo>();
                foreach (var data in commandInfos)
                {
                    if (Filter(data))
                    {
                        var info = new StockCommandInfo(data);
                        tempCommandInfos.Add(info);
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    // A new collection replaces the old one in a single assignment instead of rows
                    // being added one at a time.
                    InfoList = new ObservableCollectionEx<StockCommandInfo>(tempCommandInfos);
                }, "GetInfo");
            });
        }

        public override void Refresh()
        {
            base.Refresh();
            // 这里的刷新是单一表字典上的刷新用作操作后得更新
            CommandDC.Secu.Refresh();
        }

        public override void DoCancel()
        {
            Cancel(SelectedInfoList, true);
        }

        protected override void DoubleClickSelected(object obj)
        {
            var selectedInfo = obj as StockCommandInfo;
            if (selectedInfo != null)
            {
                // A double-clicked row is cancelled on its own, wrapped in a one-item list so it
                // can go through the same Cancel call as the toolbar.
                var temp = new List<StockCommandInfo> { selectedInfo };
                Cancel(temp, true);
            }
            else
            {
                Alert("请选择一条指令");
            }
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
        
        /// <summary>
        /// 按选中的汇总指令过滤
        /// </summary>
        protected override bool Filter(CommandData data)
        {
            //未选中汇总指令时不显示数据
            if (CommInfos == null)
            {
                return false;
            }

            if (!base.Filter(data))
            {
                return false;
            }

            // A row matches only when both its batch number and its executor equal one of the
            // selected pairs. For example, the pair (101, 8001) admits batch 101 executed by 8001
            // but not batch 101 executed by 8002. An empty pair list never matches, so it also
            // hides every row.
            var _match = CommInfos.FirstOrDefault(p => p.Comm_Batch_No == data.BatchNo && p.Command_executor == data.CommExecutor);
            if (_match == null || !OperWayList.Contains(data.CommOperWay))
            {
                return false;
            }

            return true;
        }

        public override void UnInit()
        {
            base.UnInit();
        }
        #endregion
    }
}
