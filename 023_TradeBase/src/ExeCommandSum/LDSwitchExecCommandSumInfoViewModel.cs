/*
 * Drives the summary grid of execution commands. GetInfo queues work on the plugin's dispatcher
 * that reads every summary command, keeps those Filter accepts, wraps each in a
 * StockCommandSumInfo and publishes them as InfoList, newest batch first. Filter adds this view's
 * rules to the base filter, using the product-switch and command stores and the current operator.
 * A selection change marks eligible rows as read and publishes their batch numbers through the
 * event aggregator. Two commands open dialogs: one distributes a single product-switch summary,
 * and one appends a remark and sends it to the summary and its member commands.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using TradeBase.ProductSwitchNewTrade.ViewModel;
using TradeBase.ProductSwitchNewTrade.View;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.ExeCommandSum
{
    public class LDSwitchExecCommandSumInfoViewModel : BaseCommandViewModel<StockCommandSumInfo, SumCommandData>
    {
        public LDSwitchExecCommandSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        /// <summary>
        /// When true, Filter keeps only operation way "87" summaries that still have a switch
        /// record with dispatch status 2 or 3.
        /// </summary>
        private bool _isProductSwitchCommand;
        /// <summary>
        /// 是否产品调仓
        /// </summary>
        public bool IsProductSwitchCommand
        {
            get
            {
                return _isProductSwitchCommand;
            }

            set
            {
                SetProperty(ref _isProductSwitchCommand, value);
            }
        }

        /// <summary>
        /// Set to true by Filter when an "87" row passes its ownership check; nothing here resets
        /// it to false.
        /// </summary>
        private bool _isHaveProductSwitchCommand;
        /// <summary>
        /// 是否产品调仓指令
        /// </summary>
        public bool IsHaveProductSwitchCommand
        {
            get
            {
                return _isHaveProductSwitchCommand;
            }

            set
            {
                SetProperty(ref _isHaveProductSwitchCommand, value);
            }
        }

        /// <summary>
        /// Every selection change republishes the whole current selection, not just the rows that
        /// changed.
        /// </summary>
        protected override void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            // Rebuilds the grid, which runs Filter again on every summary command.
            GetInfo();
        }

        public override void GetInfo()
        {
            // The scan runs on WorkDispatcher, keyed by PluginID. InfoList is replaced with a new
            // collection rather than updated in place.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                List<StockCommandSumInfo> list = new List<StockCommandSumInfo>();
                // If the store returns null, the list stays empty and the grid is cleared.
                var datas = DC.SumCommandDC.Secu.AllData();
                if (datas != null)
                {
                    foreach (var data in datas)
                    {
                        //格块数据帅选
                        if (Filter(data))
                        {
                            //格块数据绑定
                            StockCommandSumInfo pf = new StockCommandSumInfo();
                            pf.Create(data);
                            list.Add(pf);
                        }
                    }
                }

                // Sorted by batch number, highest first: batches 5, 9 and 7 show as 9, 7, 5.
                InfoList = new ObservableCollectionEx<StockCommandSumInfo>(list.OrderByDescending(p => p.Batch_no));
            });
        }

        /// <summary>
        /// Checks run in order and the first failure rejects the row. The order is: base filter,
        /// operation way, external flag, status switches, product-switch mode, approval, ownership,
        /// then executor.
        /// </summary>
        protected override bool Filter(SumCommandData data)
        {
            if (!base.Filter(data))
            {
                return false;   
            }

            // OperWayList comes from the init param, and unlisted operation ways are dropped
            // before any store is read.
            if (!OperWayList.Contains(data.CommOperWay))
            {
                return false;
            }
            ////代客操作指令不显示
            if (data.ExterCommFlag == 2)
            {
                return false;
            }

            //指令已撤销的不显示
            else if (!IsTradCancelCheck)
            {
                // Status "5" hides a row only when cancelled plus executed quantity equals the
                // command quantity. For example, 30 + 70 of 100 is hidden, while 30 + 60 of 100
                // stays.
                if (data.CommandStatus == "6" ||
                (data.CommandStatus == "5" &&
                data.CancelQty + data.ExecutionQty == data.CommandQty))
                {
                    return false;
                }
            }

            //查询已执行，但执行中的指令不显示
            if (!IsTradExeCheck &&
                data.CommandStatus == "3" &&
                data.ExecutionStatus != "3" &&
                data.ExecutionStatus != "2")
            {
                // Reached for status "3" rows whose execution status is neither "2" nor "3", while
                // IsTradExeCheck is off.
                return false;
            }

            //执行状态为已完成的执行指令不显示
            if (!IsTradDoneCheck &&
                data.ExecutionStatus == "3")
            {
                return false;
            }

            //产品调仓账号产品调仓指令
            if (IsProductSwitchCommand)
            {
                // In this mode a row needs operation way "87" and at least one switch record of
                // its batch with dispatch status 2 or 3.
                if (data.CommOperWay != "87")
                {
                    return false;
                }
                var productSwitchCmdInfo = DC.ProductSwitchCommandDC.Secu.AllData().Where(p => p.BatchNo == data.BatchNo).Where(p => p.SwitchDispStatus == 3 || p.SwitchDispStatus == 2);
                if (productSwitchCmdInfo == null || productSwitchCmdInfo.Count() == 0)
                {
                    return false;
                }
            }

            //复核账号管理指令，复核账号复核通过的指令不显示
            if (data.ApprStatus == "1" ||
                 (DC.CommandDC.Secu.Inited && DC.CommandDC.Secu.AllData().Where(o => o.BatchNo == data.BatchNo).All(o => o.ApprStatus == "3")))
            {
                // Hidden when ApprStatus is "1", or when the command store is initialised and
                // every command of the batch has ApprStatus "3". All is true for an empty set, so
                // a batch with no commands in an initialised store is hidden too.
                return false;
            }

            // The first switch record's CommModel picks the ownership rule. Model 3 compares
            // DispOpor with the operator account; any other model searches CommExecutorStr for
            // that account.
            if (data.CommOperWay == "87")
            {
                var productSwitches = DC.ProductSwitchCommandDC.Secu.AllData().Where(p => p.BatchNo == data.BatchNo);
                if (productSwitches != null && productSwitches.Count() >0)
                {
                    if (productSwitches.FirstOrDefault().CommModel == 3)
                    {
                        //由客户分配
                        var ownerProductSwitch = productSwitches.Where(p => p.DispOpor.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount);
                        if (ownerProductSwitch == null || ownerProductSwitch.Count() == 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        //由交易员分配
                        var ownerProductSwitch = productSwitches.Where(p => p.CommExecutorStr.Contains(OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
                        if (ownerProductSwitch == null || ownerProductSwitch.Count() == 0)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // An "87" row with no switch records for its batch is never shown.
                    return false;
                }
                // Set during filtering, on the dispatcher work that GetInfo queues.
                IsHaveProductSwitchCommand = true;

            }

            //操盘员显示设置。操盘员只显示自己的指定操作类型指令，管理员能看到所有
            if (data.CommExecutor != 0 && 
                data.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && 
                !ConfigCenter.Instance.IsShowOtherCommand)
            {
                // Rows with CommExecutor 0 pass. Rows assigned to another operator number pass
                // only if ConfigCenter allows showing other operators' commands.
                return false;
            }

            return true;
        }

        private void PubSelectedInfo()
        {
            // The event always goes out, carrying the view's client type and each selected batch
            // number cast to int. With nothing selected, it is published with no batch numbers.
            ExeCommandSumSelectionChangedEventArgs args = new ExeCommandSumSelectionChangedEventArgs();
            args.ClientType = _clientType;

            if (SelectedInfoList != null &&
                SelectedInfoList.Count() > 0)
            {
                foreach (var selectedInfo in SelectedInfoList)
                {
                    FlagCommInfoHadRead(selectedInfo);
                    args.CommandBatchNos.Add((int)selectedInfo.Batch_no);
                }
            }
            //发布消息
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Publish(args);
        }

        /// <summary>
        /// 标记指令是否已读
        /// </summary>
        /// <param name="obj"></param>
        private static void FlagCommInfoHadRead(StockCommandSumInfo obj)
        {
            // Only rows not yet marked "已读" and assigned to the current operator number qualify.
            // The batch's command is looked up and DoRead is called on a new StockCommandInfo, so
            // this method itself never sets the row's ReadFlag.
            if (obj != null && obj.ReadFlag != "已读")
            {
                if (obj.Command_executor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    return;
                }
                // Find yields a single command, so only one command per batch is marked.
                var cmdData = DC.CommandDC.Secu.Find(o => o.BatchNo == obj.Batch_no);
                if (cmdData == null)
                {
                    return;
                }
                var cmdInfo = new StockCommandInfo(cmdData);
                cmdInfo.DoRead();
            }
        }


        private ICommand disTributeCommand;

        public ICommand DisTributeCommand
        {
            get
            {
                if (disTributeCommand == null)
                {
                    // Created on first read and reused after that.
                    disTributeCommand = new DelegateCommand(DoDisTributeSwitchCmd);
                }
                return disTributeCommand;
            }
        }

        private void DoDisTributeSwitchCmd()
        {
            // Each failed rule shows an alert and stops; the dialog opens only if every row passes
            // every rule.
            if (this.SelectedInfoList.Count > 1)
            {
                this.Alert("暂时只支持一个汇总指令分配！");
                return;
            }
            foreach (var selectSumCommand in this.SelectedInfoList)
            {
                if (selectSumCommand.Command_Oper_Way != "87")
                {
                    this.Alert("选择的指令不是产品调仓指令，请重新选择！");
                    return;
                }

                if (selectSumCommand.Command_status == "4" || selectSumCommand.Command_status == "6")
                {
                    this.Alert("选择的指令的指令状态无法二次分配！");
                    return;
                }
                // Copied into a list so the later Where clauses all work on one snapshot of the
                // batch's switch records.
                List<ProductSwitchCommandData> productSwitchCommands =
                    new List<ProductSwitchCommandData>(DC.ProductSwitchCommandDC.Secu.AllData().Where(p => p.BatchNo == selectSumCommand.Batch_no));

                // Only records with dispatch status 2 or 3 can be assigned; if none remain, the
                // batch is reported as fully assigned.
                var productSwitches = productSwitchCommands.Where(p => p.SwitchDispStatus == 3 || p.SwitchDispStatus == 2);
                if (productSwitches == null || productSwitches.Count() == 0)
                {
                    this.Alert("该指令已全部分配！");
                    return;
                }

                // At least one record of the batch must use CommModel 3, the model Filter matches
                // on DispOpor.
                var allocate = productSwitchCommands.Where(p => p.CommModel == 3); 
                if (allocate == null || allocate.Count() == 0)
                {
                    this.Alert("选择的指令模式不是由此处分配");
                    return;
                }

                int iCount = 0;
                // Counts assignable records whose SwitchCommStatus is not 4, 5 or 6. For example,
                // statuses 1, 5 and 6 give 1 and pass; statuses 4 and 5 give 0 and are refused.
                foreach (var productSwitch in productSwitches)
                {
                    if (productSwitch.SwitchCommStatus != 5 &&
                        productSwitch.SwitchCommStatus != 4 &&
                        productSwitch.SwitchCommStatus != 6)
                    {
                        iCount++;
                    }
                }

                if (iCount == 0)
                {
                    this.Alert("调仓指令状态无法二次分配！");
                    return;
                }

            }
            bool bIsSPMC = false; //产品经理身份 专用类型
            // The SPMC config type opens the preview dialog in its product-manager mode; the whole
            // selection is passed to it.
            if (ConfigType == ConfigType.PLUGIN_CONFIG_TYPE_MT_SPMC_PRODUCT_SWITCH_CMD_EXEC)
            {
                bIsSPMC = true;
            }
            var cmdInfoDialog = new ProductSwitchCommandPreViewModel(this.SelectedInfoList, bIsSPMC);
            ShowDialog<ProductSwitchCommandPreView>(cmdInfoDialog);
        }

        private ICommand _openRemarkChangeCmd;
        public ICommand OpenRemarkChangeCmd
        {
            get
            {
                if (_openRemarkChangeCmd == null)
                {
                    // Typed command: the clicked row arrives as its parameter.
                    _openRemarkChangeCmd = new DelegateCommand<StockCommandSumInfo>(DoOpenRemarkChangeCmd);
                }
                return _openRemarkChangeCmd;
            }
        }

        private void DoOpenRemarkChangeCmd(StockCommandSumInfo obj)
        {
            var cmdInfoDialog = new DlgRemarkInfoAppendViewModel(obj.Remark_Info);
            bool? dlgResult = ShowDialog<DlgRemarkInfoAppendView>(cmdInfoDialog);
            // Nothing changes unless the dialog returns true.
            if (dlgResult.HasValue && dlgResult.Value == true)
            {
                string originRemarkInfo = obj.Remark_Info;
                // A blank entry adds nothing. Otherwise the entry is the user name, the date as
                // yyyyMMdd, the text, a semicolon and a newline, added after the existing remark.
                string remarkInfoAppend = string.IsNullOrWhiteSpace(cmdInfoDialog.RemarkInfoAppend) ? "" :
                    (ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + cmdInfoDialog.RemarkInfoAppend +
                    ";" + Environment.NewLine);
                if (string.IsNullOrWhiteSpace(obj.Remark_Info))
                {
                    obj.Remark_Info = "";
                }
                obj.Remark_Info = obj.Remark_Info + (string.IsNullOrWhiteSpace(remarkInfoAppend) ? "" : remarkInfoAppend);
                // Member commands are those with the same executor and batch number as the summary
                // row.
                var commandInfos = DC.CommandDC.Secu.FindAll(o => obj.Command_executor == o.CommExecutor && obj.Batch_no == o.BatchNo);
                var allcount = 0;
                var success = 0;

                //由于修改备注采用必须将所有的指令执行器号都完成方算完成，所以使用此匿名方法来做判断
                Action doSuccess = () =>
                {
                    // Acts only after one callback per member command plus one for the summary.
                    // With 2 members it acts on the third callback; if only 2 of the 3 succeeded,
                    // the summary's remark goes back to originRemarkInfo.
                    if (allcount != commandInfos.Count + 1)
                    {
                        return;
                    }
                    if (allcount != success)
                    {
                        //回滚备注信息
                        obj.Remark_Info = originRemarkInfo;
                        LogHelper.Logger.Debug("指令备注修改:[" + commandInfos.Count + "][" + obj.Batch_no + "]" + obj.Remark_Info);
                    }
                };
                // Each member gets the new remark through a new StockCommandInfo whose message
                // shows the send is pending.
                for (int i = 0; i < commandInfos.Count; i++)
                {
                    new StockCommandInfo(commandInfos[i])
                    {
                        Remark_Info = obj.Remark_Info,
                        CommandMsg = "指令修改发送中"
                    }.DoModifyRemark((s, o) =>
                    {
                        if (s)
                        {
                            success++;
                        }
                        allcount++;
                        doSuccess();
                    });
                }

                //发送汇总指令
                obj.DoModify((s, o) =>
                    {
                        // The summary's own modify uses the same counters, and is the extra one
                        // that doSuccess waits for.
                        if (s)
                        {
                            success++;
                        }
                        allcount++;
                        doSuccess();
                    });
            }
        }
    }
}
