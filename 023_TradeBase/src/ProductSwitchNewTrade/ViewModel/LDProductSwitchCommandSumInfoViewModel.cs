/*
 * Lists summary commands from the summary data center and filters them by operator, by status
 * visibility flags and, when IsProductSwitchCommand is set, by having dispatched product-switch
 * commands. The selected rows' batches are published as CommandSumSelectionChangedEventArgs, and
 * the product-switch detail grid fills itself from that event. Two further actions are offered: a
 * distribute command that counts a batch's distributable switch commands and opens a preview
 * dialog, and a remark editor that appends a stamped note and sends it to each command of the
 * batch and to the summary. When a selected row is removed, _needPublish carries that fact to the
 * next data change, which republishes the selection.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TradeBase.ProductSwitchNewTrade.View;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.ProductSwitchNewTrade.ViewModel
{
    public class LDProductSwitchCommandSumInfoViewModel : BaseCommandViewModel<StockCommandSumInfo, SumCommandData>
    {
        /// <summary>
        /// Both ICommand fields are created on first read of their properties and reused after
        /// that.
        /// </summary>
        private ICommand disTributeCommand;
        private ICommand _openRemarkChangeCmd;
        /// <summary>
        /// Set by OnRemovedInfoEx and cleared by OnDataChanged, so a selection lost through removal
        /// is published once.
        /// </summary>
        private bool _needPublish;
        private SubscriptionToken _avgPriceSubsriToken;
        private bool _isProductSwitchCommand;

        public LDProductSwitchCommandSumInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {
        }

        public ICommand DisTributeCommand
        {
            get
            {
                if (this.disTributeCommand == null)
                {
                    this.disTributeCommand = new DelegateCommand(new Action(this.DoDisTributeSwitchCmd));
                }
                return this.disTributeCommand;
            }
        }

        /// <summary>
        /// Works on a single summary only. With an empty selection the loop does not run, total_cmd
        /// stays 0, and the "all distributed" alert is shown instead of a dialog.
        /// </summary>
        private void DoDisTributeSwitchCmd()
        {
            if (base.SelectedInfoList.Count > 1)
            {
                base.Alert("暂时只支持一个汇总指令分配！");
            }
            else
            {
                int total_cmd = 0;
                bool needExeInput = false;
                foreach (StockCommandSumInfo selectSumCommand in (IEnumerable<StockCommandSumInfo>)base.SelectedInfoList)
                {
                    // Gathers every product switch command of the selected summary's batch.
                    List<ProductSwitchCommandData> selectCommands = new List<ProductSwitchCommandData>(DC.ProductSwitchCommandDC.Secu.AllData().Where<ProductSwitchCommandData>((Func<ProductSwitchCommandData, bool>)(p => p.BatchNo == selectSumCommand.Batch_no)));
                    string command_status = selectSumCommand.Command_status;
                    // Summary status "4" or "6" stops the whole action with an alert.
                    if (!(command_status == "4") && !(command_status == "6"))
                    {
                        foreach (ProductSwitchCommandData selected in selectCommands)
                        {
                            // Counts only rows dispatched by the current operator.
                            if (selected.DispOpor.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                            {
                                // Set before the status checks, so a CommModel 3 row asks for
                                // executor input even if the row itself is not counted.
                                if (selected.CommModel == 3L)
                                    needExeInput = true;
                                if (selected.SwitchCommStatus != 5L && selected.SwitchCommStatus != 4L && selected.SwitchCommStatus != 6L)
                                {
                                    // Skips rows that already have a nonzero DistributeQty with
                                    // SwitchDispStatus 1. With three of the operator's rows, one
                                    // of status 5, one with DistributeQty 200 and SwitchDispStatus
                                    // 1, and one fresh, total_cmd ends at 1 and the dialog opens.
                                    if (selected.DistributeQty != 0.0 && selected.SwitchDispStatus == 1L)
                                    {
                                        LogHelper.Logger.Warn("调仓指令序号：" + (object)selected.ProductSwitchCommandNo + "已全部分配，将不再分配！");
                                        continue;
                                    }
                                    ++total_cmd;
                                }
                            }
                        }
                    }
                    else
                    {
                        base.Alert("选择的指令的指令状态无法二次分配！");
                        return;
                    }
                }
                if (total_cmd == 0)
                {
                    base.Alert("该指令已全部分配！");
                }
                else
                {
                    ProductSwitchCommandPreViewModel productSwitchCommandPreViewModel = new ProductSwitchCommandPreViewModel(base.SelectedInfoList, needExeInput);
                    base.ShowDialog<ProductSwitchCommandPreView>((object)productSwitchCommandPreViewModel, null);
                }
            }
        }

        public ICommand OpenRemarkChangeCmd
        {
            get
            {
                if (this._openRemarkChangeCmd == null)
                    this._openRemarkChangeCmd = (ICommand)new DelegateCommand<StockCommandSumInfo>(new Action<StockCommandSumInfo>(this.DoOpenRemarkChangeCmd));
                return this._openRemarkChangeCmd;
            }
        }

        /// <summary>
        /// Returns early if the dialog is closed with anything other than true. Otherwise it
        /// appends the note to the summary at once and keeps the earlier remark for a rollback.
        /// </summary>
        private void DoOpenRemarkChangeCmd(StockCommandSumInfo obj)
        {
            if (obj == null)
                return;
            DlgRemarkInfoAppendViewModel content1 = new DlgRemarkInfoAppendViewModel(obj.Remark_Info);
            bool? nullable = this.ShowDialog<DlgRemarkInfoAppendView>((object)content1, (string)null);
            if (nullable != true)
                return;
            string originRemarkInfo = obj.Remark_Info;
            // The entry is the current user name, an eight-digit yyyyMMdd day stamp, the typed
            // text, a semicolon and a newline. Blank input gives an empty entry, but the modify
            // requests are still sent.
            string str = string.IsNullOrWhiteSpace(content1.RemarkInfoAppend) ? "" : ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + content1.RemarkInfoAppend + ";" + Environment.NewLine;
            if (string.IsNullOrWhiteSpace(obj.Remark_Info))
                obj.Remark_Info = "";
            obj.Remark_Info = obj.Remark_Info + (string.IsNullOrWhiteSpace(str) ? "" : str);
            // Every command in the summary's batch receives the same remark as the summary.
            IList<CommandData> commandDataList = DC.CommandDC.Secu.FindAll((CommandData o) => obj.Batch_no == o.BatchNo);
            int allcount = 0;
            int success = 0;
            // Runs after every reply but acts only on the last one, reply number Count+1, with the
            // summary's own reply included. With 2 commands it acts on the third reply, and 2
            // successes out of 3 restore the old remark on the summary.
            Action doSuccess = (Action)(() =>
            {
                if (allcount != commandDataList.Count + 1)
                    return;
                if (allcount != success)
                {
                    obj.Remark_Info = originRemarkInfo;
                    LogHelper.Logger.Debug("指令备注修改:[" + (object)commandDataList.Count + "][" + obj.Batch_no + "]" + obj.Remark_Info);
                }
            });
            for (int index = 0; index < commandDataList.Count; ++index)
            {
                StockCommandInfo stockCommandInfo1 = new StockCommandInfo(commandDataList[index]);
                stockCommandInfo1.Remark_Info = obj.Remark_Info;
                stockCommandInfo1.CommandMsg = "指令修改发送中";
                Action<bool, object> action = (Action<bool, object>)((s, o) =>
                {
                    if (s)
                        ++success;
                    ++allcount;
                    doSuccess();
                });
                // Each command gets its own request; the callback adds to the shared counters.
                stockCommandInfo1.DoModifyRemark(action);
            }
            // The summary's own modify request is the final counted reply.
            obj.DoModify((Action<bool, object>)((s, o) =>
            {
                if (s)
                    ++success;
                ++allcount;
                doSuccess();
            }));
        }

        /// <summary>
        /// Filter reads this flag; SetProperty raises the change notification for it.
        /// </summary>
        public bool IsProductSwitchCommand
        {
            get
            {
                return this._isProductSwitchCommand;
            }
            set
            {
                this.SetProperty<bool>(ref this._isProductSwitchCommand, value, nameof(IsProductSwitchCommand));
            }
        }

        /// <summary>
        /// The detail grid's DoUpdateBySelected keeps this list as its batch filter; null stands
        /// for no selection.
        /// </summary>
        private void PubSelectedInfo()
        {
            CommandSumSelectionChangedEventArgs args = new CommandSumSelectionChangedEventArgs();
            args.ClientType = this._clientType;
            if (base.SelectedInfoList == null || base.SelectedInfoList.Count == 0)
            {
                args.CommandInfos = null;
            }
            else
            {
                foreach (StockCommandSumInfo commandInfo in (IEnumerable<StockCommandSumInfo>)base.SelectedInfoList)
                    args.CommandInfos.Add(new CommInfo() { Comm_Batch_No = commandInfo.Batch_no, Command_executor = commandInfo.Command_executor, Command_operator = commandInfo.Command_operator });
            }
            base.EventAggregator.GetEvent<PubSubEvent<CommandSumSelectionChangedEventArgs>>().Publish(args);
        }

        public override void Init()
        {
            base.Init();
        }

        public override void UnInit()
        {
            // Stops CommandAvgPriceDC before the base teardown.
            DC.CommandAvgPriceDC.Ins.StopRun();
            base.UnInit();
        }

        /// <summary>
        /// Only the removal of a row that is still selected marks the selection for republishing.
        /// </summary>
        protected override void OnRemovedInfoEx(StockCommandSumInfo info)
        {
            if (!base.SelectedInfoList.Contains(info))
                return;
            this._needPublish = true;
        }

        /// <summary>
        /// Publishes on the first data change after such a removal and then resets the flag.
        /// </summary>
        protected override void OnDataChanged(List<SumCommandData> dataList)
        {
            if (!this._needPublish)
                return;
            this._needPublish = false;
            this.PubSelectedInfo();
        }

        protected override void DoubleClickSelected(object obj)
        {
            base.DoubleClickSelected(obj);
            // Double-click and DoCancel both send the selected summaries to base.Cancel with the
            // same true argument.
            base.Cancel((IEnumerable<StockCommandSumInfo>)base.SelectedInfoList, true);
        }

        public override void DoCancel()
        {
            base.DoCancel();
            base.Cancel((IEnumerable<StockCommandSumInfo>)base.SelectedInfoList, true);
        }

        public override void DoModify()
        {
            base.DoModify();
            base.Modify((IEnumerable<StockCommandSumInfo>)base.SelectedInfoList, true);
        }

        public override void DoStop()
        {
            base.DoStop();
            base.Stop((IEnumerable<StockCommandSumInfo>)base.SelectedInfoList);
        }

        public override void DoStopAndCancel()
        {
            base.DoStopAndCancel();
            base.StopAndCancel((IEnumerable<StockCommandSumInfo>)base.SelectedInfoList);
        }

        public override void DoStart()
        {
            base.DoStart();
            base.Start((IEnumerable<StockCommandSumInfo>)base.SelectedInfoList);
        }

        protected override void SelectionChanged(object obj)
        {
            base.SelectionChanged(obj);
            this.PubSelectedInfo();
        }

        public override void Refresh()
        {
            base.Refresh();
            DC.SumCommandDC.Secu.Refresh();
        }

        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            this.GetInfo();
            this.PubSelectedInfo();
        }

        public override void GetInfo()
        {
            // LoadInfo runs through the work dispatcher under this plugin's id.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, new Action(this.LoadInfo));
        }

        protected override bool Filter(SumCommandData data)
        {
            // An empty CommOperWay passes this check; a set one must be in OperWayList.
            if (!string.IsNullOrWhiteSpace(data.CommOperWay) && !this.OperWayList.Contains(data.CommOperWay))
                return false;
            if (this.ConfigType == LdCommonEnumConfigType.ProductSwitchCommandSumInfo)
            {
                if (data.CommOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                    return false;
            }
            else if (this.ConfigType == LdCommonEnumConfigType.ProductSwitchOTCCommandSumInfo && data.CommOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                if (((IEnumerable<ProductSwitchCommandData>)((IEnumerable<ProductSwitchCommandData>)DC.ProductSwitchCommandDC.Secu.AllData()).Where<ProductSwitchCommandData>((Func<ProductSwitchCommandData, bool>)(p => p.BatchNo == data.BatchNo))).Where<ProductSwitchCommandData>((Func<ProductSwitchCommandData, bool>)(p => p.DispOpor.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount)) == null || ((IEnumerable<ProductSwitchCommandData>)((IEnumerable<ProductSwitchCommandData>)DC.ProductSwitchCommandDC.Secu.AllData()).Where<ProductSwitchCommandData>((Func<ProductSwitchCommandData, bool>)(p => p.BatchNo == data.BatchNo))).Where<ProductSwitchCommandData>((Func<ProductSwitchCommandData, bool>)(p => p.DispOpor.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount)).Count<ProductSwitchCommandData>() == 0)
                    return false;
            }
            // Here status "6" is hidden outright, and "5" only when cancelled plus executed equals
            // CommandQty; IsTradCancelCheck keeps both.
            if (!this.IsTradCancelCheck && ((string)data.CommandStatus == "6" || ((string)data.CommandStatus == "5" && data.CancelQty + data.ExecutionQty == data.CommandQty)))
                return false;
            // Unless IsTradExeCheck is set, command status "3" is hidden while ExecutionStatus is
            // not "3"; unless IsTradDoneCheck is set, ExecutionStatus "3" is hidden.
            if (!this.IsTradExeCheck && (string)data.CommandStatus == "3" && (string)data.ExecutionStatus != "3")
                return false;
            if (!this.IsTradDoneCheck && (string)data.ExecutionStatus == "3")
                return false;
            // In product-switch mode the row needs operating way "87" and at least one switch
            // command in its batch with SwitchDispStatus 2 or 3.
            if (this.IsProductSwitchCommand)
            {
                if ((string)data.CommOperWay != "87")
                    return false;
                IEnumerable<ProductSwitchCommandData> dispatchedCommands = new List<ProductSwitchCommandData>(DC.ProductSwitchCommandDC.Secu.AllData().Where<ProductSwitchCommandData>((Func<ProductSwitchCommandData, bool>)(p => p.BatchNo == data.BatchNo))).Where<ProductSwitchCommandData>((Func<ProductSwitchCommandData, bool>)(p =>
                {
                    ProductSwitchCommandData switchCommandData = p;
                    if (switchCommandData.SwitchDispStatus != 3L)
                        return switchCommandData.SwitchDispStatus == 2L;
                    return true;
                }));
                if (dispatchedCommands == null || dispatchedCommands.Count<ProductSwitchCommandData>() == 0)
                    return false;
            }
            // Summaries with zero or negative CommandQty are never shown.
            if (data.CommandQty <= 0d)
                return false;
            return true;
        }

        /// <summary>
        /// Calls base.GetInfo first. A null data set gives an empty list, and the rows are ordered
        /// by Batch_no, highest first, before InfoList is replaced in one assignment.
        /// </summary>
        private void LoadInfo()
        {
            base.GetInfo();
            List<StockCommandSumInfo> tempCommandInfos = new List<StockCommandSumInfo>();
            IList<SumCommandData> sumcommands = DC.SumCommandDC.Secu.AllData();
            if (sumcommands != null)
            {
                foreach (SumCommandData data in (IEnumerable<SumCommandData>)sumcommands)
                {
                    if (this.Filter(data))
                        tempCommandInfos.Add(new StockCommandSumInfo(data));
                }
            }
            this.InfoList = new ObservableCollectionEx<StockCommandSumInfo>((IEnumerable<StockCommandSumInfo>)tempCommandInfos.OrderByDescending<StockCommandSumInfo, long>((Func<StockCommandSumInfo, long>)(p => p.Batch_no)));
        }
    }
}
