/*
 * Lists securities instructions for the detail grid and carries the most client-specific filtering
 * in this plugin. Selection messages store CommInfos and call GetInfo, which filters the
 * securities command store on a worker thread and swaps a new list into InfoList on the UI thread.
 * Filter first applies the summary match and the operation-way rule, then the Jalvabex operator
 * and status rules, then exchange permissions for the two trader editions. The stop, start,
 * cancel, supplement and modify actions act on SelectedInfoList.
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
    public class LDStockCommandDetailInfoViewModel : BaseCommandViewModel<StockCommandInfo, CommandData>
    {
        List<CommInfo> CommInfos;
        public LDStockCommandDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {

        }

        private void DoUpdateBySelected(CommandSumSelectionChangedEventArgs args)
        {
            // Jalvabex clients ignore this selection and filter by operator instead, so this field
            // may stay null for them.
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
            // Old rows are cleared synchronously on the UI thread, the list is built off that
            // thread from DC.CommandDC.Secu, and the result is assigned as a new collection in one
            // step.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                Dispatcher.Invoke(() => { InfoList.Clear(); }, "GetInfo");
                IList<CommandData> comms = DC.CommandDC.Secu.AllData();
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
            // Reloads the securities summary and detail stores after the base refresh.
            DC.SumCommandDC.Secu.Refresh();
            DC.CommandDC.Secu.Refresh();
        }
        public override void DoCancel()
        {
            Cancel(SelectedInfoList, true);
        }

        protected override void OnDataChanged(List<CommandData> dataList)
        {
            // Only the grid aggregates are recomputed here, queued on the UI dispatcher; rows are
            // reloaded by GetInfo, not here.
            Dispatcher.BeginInvoke(() =>
            {
                _gridView.UpdateAggregates(PluginID, this);
            }, "OnDataChanged");
        }

        /// <summary>
        /// Double-clicking cancels just that row, with the same true flag DoCancel uses. A null or
        /// non-instruction argument shows an alert instead.
        /// </summary>
        protected override void DoubleClickSelected(object obj)
        {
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

        /// <summary>
        /// Stop, stop-and-cancel and start each run the base handler first and then apply the
        /// operation to the selected rows.
        /// </summary>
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
        /// After the base status check, the whole list is rebuilt through GetInfo.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            GetInfo();
        }

        protected override bool Filter(CommandData data)
        {
            // Jalvabex clients show rows without any summary selection; every other edition needs
            // one first.
            if (_clientType != Client.Commom.Enums.ClientType.Jalvabex && CommInfos == null)
            {
                return false;
            }
            // The base filter runs before any client-specific rule, so a row it rejects never
            // reaches the checks below.
            if (!base.Filter(data))
            {
                return false;
            }
            // Because && binds tighter than ||, the operation-way check applies to every client
            // edition, Jalvabex included.
            if (_clientType != Client.Commom.Enums.ClientType.Jalvabex && CommInfos.FirstOrDefault(p => p.Comm_Batch_No == data.BatchNo && p.Command_executor == data.CommExecutor) == null
                || !OperWayList.Contains(data.CommOperWay))
            {
                return false;
            }
            if (_clientType == Client.Commom.Enums.ClientType.Jalvabex)
            {
                // Jalvabex shows only instructions whose operator matches the logged-in operator
                // account.
                if (data.CommOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                {
                    return false;
                }
                // With IsTradCancelCheck off, command statuses 6 and 5 are dropped, and each drop
                // is logged with the time and command id.
                if (!IsTradCancelCheck)
                {
                    if (data.CommandStatus == "6" || data.CommandStatus == "5")
                    {
                        LogHelper.Logger.Info("指令信息界面过滤指令：" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 过滤指令已撤销：" + data.CommandId.ToString());
                        return false;
                    }
                }
                // These checks are independent. With IsTradExeCheck and IsTradDoneCheck off, a row
                // with command status 3 and execution status 2 drops here. A row with command
                // status 3 and execution status 3 passes here but drops at the next check.
                if (!IsTradExeCheck && data.CommandStatus == "3" && data.ExecutionStatus != "3")
                {
                    LogHelper.Logger.Info("指令信息界面过滤指令：" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 过滤指令执行但未成交：" + data.CommandId.ToString());
                    return false;
                }
                if (!IsTradDoneCheck && data.ExecutionStatus == "3")
                {
                    LogHelper.Logger.Info("指令信息界面过滤指令：" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 过滤指令全部成交：" + data.CommandId.ToString());
                    return false;
                }
            }

            // Trader editions hide rows on exchange numbers 3 and 4 unless the operator holds the
            // menu number paired with that exchange. For example, a ClientTrader lacking 10011010
            // loses exchange-3 rows but keeps exchange-4 rows if it has 10011020.
            if (_clientType == Client.Commom.Enums.ClientType.ClientTrader)
            {
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10011010) && data.Code.CodeInfo.ExchangeNo == 3)
                {
                    return false;
                }

                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10011020) && data.Code.CodeInfo.ExchangeNo == 4)
                {
                    return false;
                }
            }

            // BaiduGengDanTrader follows the same rule with its own two menu numbers.
            if (_clientType == Client.Commom.Enums.ClientType.BaiduGengDanTrader)
            {
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10012011) && data.Code.CodeInfo.ExchangeNo == 3)
                {
                    return false;
                }

                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10012012) && data.Code.CodeInfo.ExchangeNo == 4)
                {
                    return false;
                }
            }
            // A row that clears every applicable rule is shown.
            return true;
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        /// <summary>
        /// Supplementing logs a debug line and hands the whole selection to AdditionalOrder;
        /// modifying passes the selection to Modify.
        /// </summary>
        public override void DoSupplement()
        {
            LogHelper.Logger.Debug("点击补单");
            AdditionalOrder(SelectedInfoList);
        }

        public override void DoModify()
        {
            Modify(SelectedInfoList);
        }
    }
}
