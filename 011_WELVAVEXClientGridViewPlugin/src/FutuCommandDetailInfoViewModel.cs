/*
 * Lists instructions from the futures command store for the summary rows last selected. A
 * CommandSumSelectionChangedEventArgs message stores the selected CommInfos and calls GetInfo,
 * which filters the store on a worker thread and swaps a new collection into InfoList on the UI
 * thread. Until a selection arrives, CommInfos is null and Filter rejects every row, so the grid
 * stays empty. Cancelling, by action or by double-click, passes false as Cancel's second argument.
 */
using System.Collections.Generic;
using System.Linq; 
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuCommandDetailInfoViewModel : BaseCommandViewModel<StockCommandInfo, CommandData>
    {
        /// <summary>
        /// Summary rows last selected elsewhere; null until the first selection message arrives.
        /// </summary>
        List<CommInfo> CommInfos;
        public FutuCommandDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {

        }

        private void DoUpdateBySelected(CommandSumSelectionChangedEventArgs args)
        {
            // Replaces the previous selection outright. An empty list is non-null, so Filter runs
            // but matches nothing and the grid clears.
            CommInfos = args.CommandInfos;
            GetInfo();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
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
            // Work runs on the worker dispatcher under this plugin's id. The old rows are cleared
            // synchronously on the UI thread first, the filtered list is built off the UI thread,
            // and a new collection is assigned in one step.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                Dispatcher.Invoke(() => { InfoList.Clear(); }, "GetInfo");
                IList<CommandData> comms = DC.CommandDC.Futu.AllData();
                List<StockCommandInfo> tempCommandInfos = new List<StockCommandInfo>();
                foreach (CommandData item in comms)
                {
                    if (Filter(item))
                    {
                        tempCommandInfos.Add(new StockCommandInfo(item));
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    InfoList = new ObservableCollectionEx<StockCommandInfo>(tempCommandInfos);
                }, "GetInfo");
            });
        }

        public override void Refresh()
        {
            base.Refresh();
            // Reloads both futures stores, summary and detail, after the base refresh.
            DC.SumCommandDC.Futu.Refresh();
            DC.CommandDC.Futu.Refresh();
        }

        public override void DoCancel()
        {
            Cancel(SelectedInfoList, false);
        }

        protected override void OnDataChanged(List<CommandData> dataList)
        {
            Dispatcher.BeginInvoke(() =>
            {
                _gridView.UpdateAggregates(PluginID, this);
            }, "OnDataChanged");
        }

        protected override void DoubleClickSelected(object obj)
        {
            StockCommandInfo command = obj as StockCommandInfo;
            if (command != null)
            {
                List<StockCommandInfo> lst = new List<StockCommandInfo>();
                lst.Add(command);
                Cancel(lst, false);
            }
            else
            {
                Alert("请选择一条指令");
            }
        }

        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            GetInfo();
        }

        protected override bool Filter(CommandData data)
        {
            if (CommInfos == null)
            {
                return false;
            }
            if (!base.Filter(data))
            {
                return false;
            }
            // A kept row needs a selected summary with the same batch number and executor, and its
            // operation way must be in OperWayList. For example, a row for batch 12 run by
            // executor 7 shows only if a selected summary also has batch 12 and executor 7.
            if (CommInfos.FirstOrDefault(p => p.Comm_Batch_No == data.BatchNo && p.Command_executor == data.CommExecutor) == null
                || !OperWayList.Contains(data.CommOperWay))
            {
                return false;
            }
            return true;
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
