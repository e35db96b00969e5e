/*
 * Grid view model for stock commands, filtered by selections made in two other views. Subscribe
 * registers handlers for command-sum and switch-command selection events. Each handler stores the
 * selected list and calls GetInfo. GetInfo scans CommandDC.Secu on the work dispatcher and keeps
 * the rows that pass Filter. It then swaps in a new InfoList on the UI dispatcher. Cancel, stop
 * and start actions run on the selected rows or on a double-clicked row.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.TradingInfo;
using System.Collections.Generic;
using System.Linq;

namespace TradeBase.ProductSwitchNewTrade.ViewModel
{
    public class LDProductSwitchCommandDetailInfoViewModel : BaseCommandViewModel<StockCommandInfo, CommandData>
    {
        /// <summary>
        /// CommInfos stays null until the first command-sum selection arrives, and while it is null
        /// Filter rejects every command.
        /// </summary>
        private List<CommInfo> CommInfos;
        /// <summary>
        /// A null SwitchCommandInfos means no switch selection was made yet, so Filter skips the
        /// switch check.
        /// </summary>
        private List<SwitchCommandInfo> SwitchCommandInfos;

        public LDProductSwitchCommandDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {

        }

        /// <summary>
        /// Each selection replaces the stored list outright and triggers a full rebuild, not an
        /// incremental update.
        /// </summary>
        private void DoUpdateBySelected(CommandSumSelectionChangedEventArgs args)
        {
            this.CommInfos = args.CommandInfos;
            this.GetInfo();
        }

        private void DoUpdateBySwitchSelected(SwitchCommandSelectionChangedEventArgs args)
        {
            this.SwitchCommandInfos = args.CommandInfos;
            this.GetInfo();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            base.Subscribe<CommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected);
            base.Subscribe<SwitchCommandSelectionChangedEventArgs>(this.DoUpdateBySwitchSelected);

        }

        /// <summary>
        /// Unsubscribe must pass the same handler methods that Subscribe registered, or the
        /// handlers stay attached.
        /// </summary>
        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            base.Unsubscribe<CommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected);
            base.Unsubscribe<SwitchCommandSelectionChangedEventArgs>(this.DoUpdateBySwitchSelected);
        }

        public override void Init()
        {

            base.Init();
        }

        public override void GetInfo()
        {
            // The scan runs off the UI thread, and InfoList is touched only inside
            // Dispatcher.Invoke calls.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    base.InfoList.Clear();
                }, "GetInfo");

                // Every command in CommandDC.Secu is checked again on each call.
                var data = CommandDC.Secu.AllData();

                var tempCommandInfos = new List<StockCommandInfo>();

                foreach (var item in data)
                {
                    if (this.Filter(item))
                    {
                        tempCommandInfos.Add(new StockCommandInfo(item));
                    }
                }

                // The new collection is assigned in one step after the scan, rather than adding
                // rows one at a time to the bound list.
                this.Dispatcher.Invoke(() =>
                {
                    base.InfoList = new WELVAVEX.Client.Commom.ObservableCollectionEx<StockCommandInfo>(tempCommandInfos);

                }, "GetInfo");
            });
        }

        /// <summary>
        /// This refreshes the underlying data centre and does not itself call GetInfo.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            CommandDC.Secu.Refresh();
        }

        public override void DoCancel()
        {
            //找出选中的数据
            this.Cancel(this.SelectedInfoList, true);
        }

        protected override void DoubleClickSelected(object obj)
        {
            // A null or non-StockCommandInfo argument triggers the alert instead of a cancel.
            var data = obj as StockCommandInfo;
            if (data != null)
            {
                List<StockCommandInfo> list = new List<StockCommandInfo>();

                list.Add(data);

                this.Cancel(list, true);
            }
            else
            {
                this.Alert("请选择一条指令");
            }

        }

        public override void DoStop()
        {
            base.DoStop();
            this.Stop(this.SelectedInfoList);
        }

        public override void DoStopAndCancel()
        {
            base.DoStopAndCancel();
            this.StopAndCancel(this.SelectedInfoList);
        }

        public override void DoStart()
        {
            base.DoStart();
            this.Start(this.SelectedInfoList);
        }

        /// <summary>
        /// Checks run in this order and stop at the first failure. For example, a command with
        /// BatchNo 5 and CommOpor 12 passes the CommInfos check when some entry has Comm_Batch_No 5
        /// and either its executor equals CommExecutor, or its operator is 12, or its executor is
        /// 12.
        /// </summary>
        protected override bool Filter(CommandData data)
        {
            if (this.CommInfos == null)
            {
                return false;
            }

            if (!base.Filter(data))
            {
                return false;
            }

            if (!this.OperWayList.Contains(data.CommOperWay))
            {
                return false;
            }

            if (
                this.CommInfos.FirstOrDefault(p => 
                    p.Comm_Batch_No == data.BatchNo && 
                    (p.Command_executor == data.CommExecutor || 
                    p.Command_operator == data.CommOpor || 
                    p.Command_executor== data.CommOpor)) == null)
            {
                return false;
            }

            if (this.SwitchCommandInfos != null)
            {
                // The command id is matched as text contained anywhere in Command_id_str, together
                // with the same batch number and operator.
                if (this.SwitchCommandInfos.FirstOrDefault(p => 
                    p.Comm_Batch_No == data.BatchNo &&
                    p.Command_id_str.Contains(data.CommandId.ToString()) && 
                    p.Command_operator == data.CommOpor) == null)
                {
                    return false;
                }
            }

            // In product switch mode, only commands issued by the logged-in operator remain.
            if ((int)ConfigType == (int)LDTradeConfigType.EnumLDTradeConfigType_ProductSwitch)
            {
                if (data.CommOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                {
                    return false;
                }
            }
            else if((int)ConfigType == (int)LDTradeConfigType.EnumLDTradeConfigType_ProductSwitchMonitor)
            {
                // In monitor mode, another operator's command is kept only when a product switch
                // record whose CommIdStr contains its id has DispOpor equal to the logged-in
                // operator. Other config types skip this step.
                if (data.CommOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                {
                    var switchData = ProductSwitchCommandDC.Secu.AllData().Where(p => p.CommIdStr.Contains(data.CommandId.ToString()));
                    if (switchData != null&& switchData.Count()!=0)
                    {
                        var switchData2 = switchData.Where(p => p.DispOpor.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount);
                        if (switchData2 == null || switchData2.Count() == 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }



            return true;
        }


        public override void UnInit()
        {
           base.UnInit();

        }



        /// <summary>
        /// This performs the same rebuild as GetInfo, but synchronously on the calling thread
        /// rather than on the work dispatcher.
        /// </summary>
        void Update_Switch()
        {

            this.Dispatcher.Invoke(() =>
            {
                base.InfoList.Clear();
            }, "GetInfo");

            var data = CommandDC.Secu.AllData();

            var tempCommandInfos = new List<StockCommandInfo>();

            foreach (var item in data)
            {
                if (this.Filter(item))
                {
                    tempCommandInfos.Add(new StockCommandInfo(item));
                }
            }

            this.Dispatcher.Invoke(() =>
            {
                base.InfoList = new WELVAVEX.Client.Commom.ObservableCollectionEx<StockCommandInfo>(tempCommandInfos);

            }, "GetInfo");

        }

        void Clear()
        {
            // This clears InfoList directly, without Dispatcher.Invoke, unlike GetInfo.
            base.InfoList.Clear();
        }
    }
}
