/*
 * Lists instructions from the futures command store for the summary rows last selected, following
 * the same path as the futures detail view model. A selection message stores CommInfos and calls
 * GetInfo, which filters on a worker thread and swaps a new list into InfoList on the UI thread.
 * It differs by passing true to Cancel, refreshing only the detail store, and leaving aggregates
 * and status-check handling to the base class.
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

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDOptionCommDetailInfoViewModel : BaseCommandViewModel<StockCommandInfo, CommandData>
    {
        /// <summary>
        /// Null until the first selection message; Filter rejects every row while it is null.
        /// </summary>
        List<CommInfo> CommInfos;
        public LDOptionCommDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {

        }

        private void DoUpdateBySelected(CommandSumSelectionChangedEventArgs args)
        {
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
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                Dispatcher.Invoke(() => { InfoList.Clear(); }, "GetInfo");
                // Reads DC.CommandDC.Futu, not the securities store that the stock view model
                // uses.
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
            // Unlike the futures view model, this does not refresh the summary store.
            DC.CommandDC.Futu.Refresh();
        }

        public override void DoCancel()
        {
            Cancel(SelectedInfoList, true);
        }

        protected override void DoubleClickSelected(object obj)
        {
            // A null or non-instruction argument shows an alert instead. Otherwise the single row
            // is cancelled with the same true flag as DoCancel.
            StockCommandInfo command = obj as StockCommandInfo;
            if (command != null)
            {
                List<StockCommandInfo> lst = new List<StockCommandInfo>();
                lst.Add(command);
                Cancel(lst, true);
            }
            else
            {
                Alert("请选择一条指令");
            }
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
            // A row passes only when a selected summary shares its batch number and executor and
            // its operation way is listed.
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
