/*
 * Drives a trading grid that lists the current operator's quantitative execution instructions.
 * They are shown one row per instruction, or merged into rows by security, product and direction
 * (IsCheckByPdCode), or merged by batch number (IsCheckByCommBatchNo). GetInfo rebuilds the whole
 * list on the plugin's work dispatcher, while OnDataChanged and AvgPriceChanged patch it as
 * changes arrive; every individual instruction is kept in RealCommandInfos and merged rows are
 * derived from it. Row selection is published as a list of instruction ids, and the right-click
 * actions expand merged rows back to their instructions through GetSelectedDetailList. The two
 * merge flags exclude each other, and each change rewrites the saved column layout through
 * InitRadGridView.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Print;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.Dialogs;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Commom.UI;
using Application = System.Windows.Forms.Application;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 量化执行指令概要信息界面视图模型
    /// </summary>
    public class CommandManagerCommandInfoViewModel : BaseCommandViewModel<StockCommandInfo, CommandData>
    {
        /// <summary>
        /// Backing field for product merging; the setters below clear one merge flag whenever the
        /// other is switched on, so both are never true together.
        /// </summary>
        private bool isCheckByPdCode;

        private bool isCheckByCommBatchNo;

        public CommandManagerCommandInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
            // The average price figures read by GetInfo, OnDataChanged and AvgPriceChanged come
            // from this data center, which UnInit stops again with StopRun, so the two calls stay
            // paired.
            DataCenter.DC.CommandAvgPriceDC.Ins.Run();
        }
        /// <summary>
        /// 按产品指令批次合并
        /// </summary>
        public bool IsCheckByPdCode
        {
            get { return isCheckByPdCode; }
            set
            {
                // Turning product merging on first turns batch merging off through its own setter,
                // which already runs InitRadGridView once; the call below runs it again with the
                // final flags. Turning product merging off leaves batch merging as it is.
                if (value && IsCheckByCommBatchNo)
                {
                    IsCheckByCommBatchNo = false;
                }
                SetProperty(ref isCheckByPdCode, value);
                // The column layout is rewritten on every assignment, even when the value does not
                // change; the rows themselves are only rebuilt by GetInfo, which this setter does
                // not call.
                InitRadGridView();
            }
        }
        /// <summary>
        /// 按指令批次合并
        /// </summary>
        public bool IsCheckByCommBatchNo
        {
            get { return isCheckByCommBatchNo; }
            set
            {
                // Mirror of the product setter: switching batch merging on clears product merging
                // first, so at most one merge mode is active when InitRadGridView and GetInfo read
                // the flags.
                if (value && IsCheckByPdCode)
                {
                    IsCheckByPdCode = false;
                }
                SetProperty(ref isCheckByCommBatchNo, value);
                InitRadGridView();
            }
        }
        /// <summary>
        /// Every individual instruction of the current operator, whatever the merge mode. Merged
        /// rows in InfoList are recomputed from this list, GetSelectedDetailList maps their ids
        /// back to entries here, and in the unmerged mode its entries are the very objects shown in
        /// InfoList. GetInfo replaces it and OnDataChanged inserts new instructions at index 0.
        /// </summary>
        private List<StockCommandInfo> RealCommandInfos = new List<StockCommandInfo>();//存储实际的指令


        /// <summary>
        /// One converter instance renders every remark text placed in Remark_Info, both in GetInfo
        /// and in OnDataChanged.
        /// </summary>
        CommandRemarkInfoShowConverter commandRemarkInfoShowConverter = new CommandRemarkInfoShowConverter();

        /// <summary>
        /// Set by the two collect commands: true only when neither merge mode is active.
        /// </summary>
        private bool _showAvaPrice;
        /// <summary>
        /// 如何显示有效均价 占比 执行价差
        /// </summary>
        public bool ShowAvaPrice
        {
            get { return _showAvaPrice; }
            set { SetProperty(ref _showAvaPrice, value); }
        }

        /// <summary>
        /// Set by the two collect commands: false in batch mode, true in the other two modes.
        /// </summary>
        private bool _showAllRatio;
        /// <summary>
        /// 是否显示全天相关信息 有效占比 有效数量
        /// </summary>
        public bool ShowAllRatio
        {
            get { return _showAllRatio; }
            set { SetProperty(ref _showAllRatio, value); }
        }

        #region 设置指令表列是否显示
        /// <summary>
        /// 根据按产品指令批次合并和按指令批次合并设置指令表列是否显示
        /// </summary>
        public void InitRadGridView()
        {
            // Without an attached grid there is no grid name to key the saved layout by, so
            // nothing is read, changed or saved.
            if (_gridView == null)
            {
                return;
            }
            // The layout key has two values: batch mode uses its own saved layout, while product
            // merging and the unmerged view share the base key and differ only in the widths set
            // below.
            string fieldname = "CommandManagerInfoView";
            if (IsCheckByCommBatchNo)
            {
                fieldname = fieldname + "IsCheckByCommBatchNo";
            }
            // When no saved layout exists yet for this key and grid, a default one is created and
            // saved first, so the query below finds columns to adjust.
            if (ConfigCenter.Instance.GridFieldModels.Where(p => p.Parent_panel == fieldname && p.DBGrid_name == _gridView.Name).Count() == 0)
            {
                GridParamDlgViewModel gridview = new GridParamDlgViewModel(fieldname, _gridView);
                gridview.DoSave();
            }
            var model = ConfigCenter.Instance.GridFieldModels.Where(p => p.Parent_panel == fieldname && p.DBGrid_name == _gridView.Name).ToList();
            if (model != null && model.Count > 0)
            {
                foreach (var item in model)
                {
                    // The buy and sell progress headers also contain the plain progress texts, so
                    // they must be tested before the generic progress branch; swapping the
                    // branches would treat them as plain progress columns.
                    if (item.DBGrid_column.Contains("买入成交进度") || item.DBGrid_column.Contains("买入执行进度") || item.DBGrid_column.Contains("卖出成交进度") || item.DBGrid_column.Contains("卖出执行进度"))
                    {
                        if (IsCheckByCommBatchNo)
                        {
                            // A width of 1 marks a visible column and 0 a hidden one; the
                            // reordering below relies only on zero versus nonzero. Batch rows
                            // carry separate buy and sell ratios, so these columns are shown only
                            // in batch mode.
                            item.Column_width = 1;
                            continue;
                        }
                        item.Column_width = 0;
                    }
                    else if (item.DBGrid_column.Contains("成交进度") || item.DBGrid_column.Contains("执行进度"))
                    {
                        // The combined progress columns follow the reverse rule: hidden in batch
                        // mode, shown in the other modes.
                        if (IsCheckByCommBatchNo)
                        {
                            item.Column_width = 0;
                            continue;
                        }
                        item.Column_width = 1;
                    }
                    else if (item.DBGrid_column.Contains("有效均价") || item.DBGrid_column.Contains("执行价差(%)") || item.DBGrid_column.Contains("有效占比(%)") || item.DBGrid_column.Contains("全天有效均价") || item.DBGrid_column.Contains("全天执行价差(%)") || item.DBGrid_column.Contains("全天有效占比(%)") || item.DBGrid_column.Contains("有效数量") || item.DBGrid_column.Contains("审批后有效均价") || item.DBGrid_column.Contains("审批后执行价差(%)") || item.DBGrid_column.Contains("审批后有效占比(%)") || item.DBGrid_column.Contains("审批后有效数量") || item.DBGrid_column.Contains("全天有效数量") || item.DBGrid_column.Contains("市场总成交量"))
                    {
                        // Product-merged rows are not given average price figures by GetInfo or
                        // AvgPriceChanged, so the average price, spread, ratio and volume columns
                        // are hidden in that mode and shown otherwise.
                        if (IsCheckByPdCode)
                        {
                            item.Column_width = 0;
                            continue;
                        }
                        item.Column_width = 1;
                    }
                }

                ConfigCenter.Instance.SaveGridField(fieldname, _gridView.Name);
            }

            // Columns are renumbered with all visible ones first, in their previous order, and
            // hidden ones after them. Example: A (order 0, visible), B (1, hidden), C (2, visible)
            // become A=0, C=1, B=2.
            model = ConfigCenter.Instance.GridFieldModels.Where(p => p.Parent_panel == fieldname && p.DBGrid_name == _gridView.Name).OrderBy(x => x.Column_order).ToList();
            int i = 0;
            foreach (var item in model)
            {
                if (item.Column_width != 0)
                {
                    item.Column_order = i;
                    i++;
                }
            }

            // i continues from the count of visible columns, so hidden columns take the remaining
            // order numbers at the end.
            foreach (var item in model)
            {
                if (item.Column_width == 0)
                {
                    item.Column_order = i;
                    i++;
                }
            }
            ConfigCenter.Instance.SaveGridField(fieldname, _gridView.Name);
            // Applies the saved widths and order to the live grid, after both saves have been made
            // under the same key and grid name.
            GridFieldManager.InitGridField(fieldname, _gridView);
        }
        #endregion

        #region 选中相关
        /// <summary>
        /// After the base class resets selection, listeners are told about the new, possibly empty,
        /// selection.
        /// </summary>
        protected override void ReSetSelect()
        {
            base.ReSetSelect();
            SelectionChanged();
        }
        /// <summary>
        /// Keeps the select-all box tri-state: false when the list is empty or nothing is selected,
        /// null when only some rows are selected, true when all are. Example: 3 rows with 2
        /// selected gives null.
        /// </summary>
        protected override void InfoIsSelectedChanged(object sender, bool isFresh)
        {
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
            {
                IsAllSelected = null;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }
            SelectionChanged();
        }

        /// <summary>
        /// Publishes the selected instruction ids to other views. Merged rows have Command_id 0, so
        /// in either merge mode their ids come from CommandidList; unmerged rows contribute their
        /// own Command_id.
        /// </summary>
        protected void SelectionChanged()
        {
            // An empty selection is published as a null payload rather than an empty id list, so
            // subscribers must handle null.
            if (SelectedInfoListEx == null || SelectedInfoListEx.Count == 0)
            {
                EventAggregator.GetEvent<PubSubEvent<SelectCommandManagerEventArgs>>().Publish(null);
                return;
            }
            var args = new SelectCommandManagerEventArgs();
            args.OperatorID = 1;
            if (IsCheckByPdCode || IsCheckByCommBatchNo)
            {
                foreach (var sci_obj in SelectedInfoListEx)
                {
                    args.CommandidList.AddRange(sci_obj.CommandidList);
                }
            }
            else
            {
                foreach (var sci_obj in SelectedInfoListEx)
                {
                    args.CommandidList.Add(sci_obj.Command_id);
                }
            }
            EventAggregator.GetEvent<PubSubEvent<SelectCommandManagerEventArgs>>().Publish(args);
        }
        #endregion
        #region 订阅退订
        /// <summary>
        /// Token kept so UnSubscribe can remove exactly the average price subscription added in
        /// Subscribe.
        /// </summary>
        private SubscriptionToken _avgPriceSubsriToken;

        /// <summary>
        /// 订阅
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();
            // Average price changes are subscribed to as running data, in addition to the
            // instruction changes the base class subscribes to.
            _avgPriceSubsriToken = DataChangedHelper.Subscribe<CommandAvgPriceData>(FilterData.RunningData, AvgPriceChanged);
        }
        /// <summary>
        /// 退订
        /// </summary>
        protected override void UnSubscribe()
        {
            // Removes the base subscriptions first, then the average price subscription made in
            // Subscribe.
            base.UnSubscribe();
            DataChangedHelper.Unsubscribe(_avgPriceSubsriToken);
        }
        #endregion

        /// <summary>
        /// Copies new average price and executed quantity figures onto displayed rows. Batch rows
        /// are matched by batch number and unmerged rows by instruction id; in product merging mode
        /// the handler changes nothing.
        /// </summary>
        private void AvgPriceChanged(DataChangedEventArgs<CommandAvgPriceData> obj)
        {
            if (IsCheckByPdCode || IsCheckByCommBatchNo)
            {
                if (IsCheckByCommBatchNo)
                {
                    // The update runs on the plugin's work dispatcher, the same one GetInfo and
                    // OnDataChanged use to change InfoList.
                    DataCenter.Threading.WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
                    {
                        foreach (var item in obj.Datas)
                        {
                            // Only the first row with the batch number is updated; an item with no
                            // matching row is skipped, for example a batch that GetInfo left out
                            // for lacking a summary instruction.
                            var commandInfo = InfoList.FirstOrDefault(p => p.Batch_no == item.CommandBatchNo);

                            if (commandInfo != null)
                            {
                                commandInfo.UpdateCommandAnaly(item.AskAvgPrice1, item.AskAvgPrice2, item.AskAvgPrice3,
                                                                item.AskExecQty, item.AskExecQty1, item.AskExecQty2, item.AskExecQty3, item.AskExecQty4, item.AskExecQty5, item.AskExecQty6);
                            }
                        }
                    });
                }
            }
            else
            {
                DataCenter.Threading.WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
               {
                   foreach (var item in obj.Datas)
                   {
                       // Matched by instruction id; updates for instructions that are not in the
                       // list are dropped.
                       var commandInfo = InfoList.FirstOrDefault(p => p.Command_id == item.CommandId);

                       if (commandInfo != null)
                       {
                           commandInfo.UpdateCommandAnaly(item.AskAvgPrice1, item.AskAvgPrice2, item.AskAvgPrice3,
                                                           item.AskExecQty, item.AskExecQty1, item.AskExecQty2, item.AskExecQty3, item.AskExecQty4, item.AskExecQty5, item.AskExecQty6);
                       }
                   }
               });
            }
        }
        #region IsCheckByCommBatchNo 记忆功能
        /// <summary>
        /// 显示配置
        /// </summary>
        public override void Init()
        {
            // The saved merge choice is applied after the base initialisation and through the
            // property, so the column layout is set up again for that choice.
            base.Init();
            InitCheckByCommBatchNo();
        }

        /// <summary>
        /// 显示配置
        /// </summary>
        public void InitCheckByCommBatchNo()
        {
            int num = ConfigCenter.Instance.GetConfigInt(ConfigType.CurrentRunning, "IsCheckByCommBatchNo", 0);
            // A stored 0, which is also the default when nothing is stored, turns batch merging
            // on; any other value turns it off. Turning it on clears product merging through the
            // setter.
            IsCheckByCommBatchNo = (num == 0);
        }
        #endregion
        #region 获取、更新

        /// <summary>
        /// Rebuilds the whole list on the plugin's work dispatcher. It waits for the instruction
        /// data center, clears the old rows, builds new rows for the current merge mode from the
        /// operator's instructions, then swaps in a new collection and republishes the selection.
        /// </summary>
        public override void GetInfo()
        {
            DataCenter.Threading.WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Spins with Application.DoEvents until the instruction data center reports
                // Inited, so the FindAll below does not read a partly loaded set.
                while (!DataCenter.DC.CommandDC.Secu.Inited)
                {
                    Application.DoEvents();
                }
                IList<CommandData> commandInfos;

                // Old rows are unhooked from InfoIsSelectedChanged before they are cleared, so
                // they no longer drive the select-all state or selection events.
                foreach (var item in InfoList)
                {
                    item.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                }
                // The clear runs through the UI dispatcher because InfoList is bound to the grid.
                Dispatcher.Invoke(() =>
                {
                    InfoList.Clear();
                }, "GetInfo", 281);
                // A new list rather than a cleared one, so entries from the previous load are
                // dropped with it.
                RealCommandInfos = new List<StockCommandInfo>();
                // Same criteria as Filter: only instructions whose CommOpor is the current
                // operator and whose CommOperWay is not "79".
                commandInfos = DataCenter.DC.CommandDC.Secu.FindAll(o => o.CommOpor == DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no && o.CommOperWay != "79");
                List<StockCommandInfo> tempCommandInfos = new List<StockCommandInfo>();
                if (IsCheckByPdCode)
                {
                    // The instructions stored in RealCommandInfos in this mode get no selection
                    // handler; only the merged rows are shown and selectable.
                    foreach (var item in commandInfos)
                    {
                        StockCommandInfo newSCI_obj = new StockCommandInfo(item);
                        RealCommandInfos.Add(newSCI_obj);
                    }
                    //按产品、指令方向、证券代码进行分组，对合并的指令进行计算
                    foreach (var info in commandInfos.GroupBy(p => new { p.Code.CodeInfo.CodeNo, p.ProductNo, p.CommDir }))
                    {
                        // Identity fields come from the first instruction of the group, since all
                        // share security, product and direction. Quantities and amounts are
                        // summed, and fields that can differ inside the group show "/".
                        StockCommandInfo s = new StockCommandInfo();//合并后的指令
                        s.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                        s.StockCodeNo = info.FirstOrDefault().Code.CodeInfo.CodeNo;
                        s.StockCode = info.FirstOrDefault().Code.CodeInfo.Code;
                        s.StockName = info.FirstOrDefault().Code.CodeInfo.Name;
                        s.Product_No = info.FirstOrDefault().ProductNo;
                        s.Product_Name = info.FirstOrDefault().ProductName;
                        s.Exchange_no = info.FirstOrDefault().ExchNo;
                        s.Command_amt = info.Sum(o => o.CommandAmt);
                        s.Exch_group_name = "/";
                        s.Command_dir = info.FirstOrDefault().CommDir;
                        s.Command_qty = (long)info.Sum(p => p.CommandQty);
                        s.Order_qty = (long)info.Sum(p => p.OrderQty);
                        s.Execution_qty = (long)info.Sum(p => p.ExecutionQty);
                        s.Cancel_qty = (long)info.Sum(p => p.CancelQty);
                        s.Frozen_amt = info.Sum(p => p.FrozenAmt);
                        s.Execution_amt = info.Sum(p => p.ExecutionAmt);
                        s.Command_oper_way_Name = "/";
                        s.ComboCode = info.FirstOrDefault().ComboCode;
                        // The status is derived from the group's own instruction statuses and the
                        // summed quantities of the merged row, see GetCommStatus.
                        s.Command_status = GetCommStatus(s, info.ToList());
                        // Execution status from summed quantities: "1" when nothing is executed,
                        // "2" when some quantity is still unexecuted, otherwise "3". Example:
                        // command 1000 with 0, 400 or 1000 executed gives "1", "2" or "3".
                        s.Execution_status = (s.Execution_qty < 0.000001) ? "1" : ((s.Command_qty - s.Execution_qty) > 0.000001 ? "2" : "3");
                        double qty2 = 0;
                        s.CommandidList = new List<ulong>();
                        // Builds the amount-weighted execution ratio and collects every
                        // instruction id, which SelectionChanged and GetSelectedDetailList use in
                        // place of Command_id.
                        foreach (var ii in info)
                        {
                            // An instruction with zero quantity adds nothing to the weighted sum
                            // but its amount still counts in Command_amt.
                            if (ii.CommandQty != 0)
                            {
                                qty2 += ii.ExecutionQty / ii.CommandQty * ii.CommandAmt;
                            }
                            s.CommandidList.Add(ii.CommandId);
                        }
                        if (s.Command_amt != 0)
                        {
                            // Example: A has quantity 1000, 500 executed, amount 10000; B has
                            // 2000, all executed, amount 30000. qty2 = 0.5*10000 + 1*30000 =
                            // 35000, and the ratio is 35000/40000 = 0.875.
                            s.StrikeRatioAmt = qty2 / s.Command_amt;
                        }
                        if (s.Command_qty != 0)
                        {
                            // Unlike the execution ratio, the order ratio is a plain quantity
                            // ratio: summed order quantity over summed command quantity.
                            s.DealRatioAmt = s.Order_qty / (double)s.Command_qty;
                        }
                        // The account type is kept when every instruction agrees and set to -1
                        // when they differ.
                        s.AssetAccoType = info.All(o => o.AssetAccoType == info.FirstOrDefault().AssetAccoType) ? info.FirstOrDefault().AssetAccoType : -1;
                        s.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_appr_status", s.Comm_appr_status);
                        // Each non-blank remark is prefixed with its instruction id in braces and
                        // the remarks are joined by newlines. Example: ids 11 and 12 give
                        // "{11}..." and "{12}..." on two lines.
                        s.Remark_Info = string.Join(Environment.NewLine, info.Where(p => !string.IsNullOrWhiteSpace(p.RemarkInfo)).Select(p => "{" + p.CommandId + "}" + commandRemarkInfoShowConverter.Convert(p.RemarkInfo, null, null, CultureInfo.CurrentCulture)));
                        s.SumComm_Info = "/";
                        tempCommandInfos.Add(s);
                    }
                }
                else if (IsCheckByCommBatchNo)
                {
                    // Batch merging: every instruction goes to RealCommandInfos, and each batch
                    // number becomes at most one row.
                    if (commandInfos != null && commandInfos.Count > 0)
                    {
                        RealCommandInfos.AddRange(commandInfos.Select(o => new StockCommandInfo(o)));
                    }
                    //根据指令批次分组，取出汇总指令信息，计算值更换为直接取汇总指令
                    foreach (var info in commandInfos.GroupBy(p => new { p.BatchNo }))
                    {
                        CommandData item_command = info.FirstOrDefault();
                        // The batch's summary instruction supplies command status, execution
                        // status and approval status. A batch with no summary instruction of
                        // positive quantity gets no row, although its instructions stay in
                        // RealCommandInfos.
                        SumCommandData sChangeData = DataCenter.DC.SumCommandDC.Secu.Find(p => p.BatchNo == item_command.BatchNo && p.CommandQty > 0);
                        if (sChangeData != null)
                        {
                            StockCommandInfo s = new StockCommandInfo();//合并后的指令
                            s.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                            s.Batch_no = item_command.BatchNo;
                            // Each identity field keeps the first instruction's value only when no
                            // instruction in the batch differs from it; otherwise it shows 0 for
                            // numbers or "/" for text. Example: a batch over two securities gets
                            // StockCodeNo 0 and StockCode "/".
                            s.StockCodeNo = info.Where(p => p.Code.CodeInfo.CodeNo != item_command.Code.CodeInfo.CodeNo).FirstOrDefault() != null ? 0 : item_command.Code.CodeInfo.CodeNo;
                            s.StockCode = info.Where(p => p.Code.CodeInfo.CodeNo != item_command.Code.CodeInfo.CodeNo).FirstOrDefault() != null ? "/" : item_command.Code.CodeInfo.Code;
                            s.StockName = info.Where(p => p.Code.CodeInfo.CodeNo != item_command.Code.CodeInfo.CodeNo).FirstOrDefault() != null ? "/" : item_command.Code.CodeInfo.Name;
                            s.Product_No = info.Where(p => p.ProductNo != item_command.ProductNo).FirstOrDefault() != null ? 0 : item_command.ProductNo;
                            s.Product_Name = info.Where(p => p.ProductNo != item_command.ProductNo).FirstOrDefault() != null ? "/" : item_command.ProductName;
                            // The exchange number follows the security comparison, so it becomes 0
                            // exactly when the security columns show placeholders.
                            s.Exchange_no = info.Where(p => p.Code.CodeInfo.CodeNo != item_command.Code.CodeInfo.CodeNo).FirstOrDefault() != null ? 0 : item_command.Code.CodeInfo.ExchangeNo;
                            s.Command_amt = info.Sum(o => o.CommandAmt);
                            s.Exch_group_name = info.Where(p => p.ExchGroupNo != item_command.ExchGroupNo).FirstOrDefault() != null ? "/" : item_command.ExchGroupName;
                            s.Command_status = sChangeData.CommandStatus;
                            s.Execution_status = sChangeData.ExecutionStatus;
                            s.Command_dir = info.Where(p => p.CommDir != item_command.CommDir).FirstOrDefault() != null ? 0 : item_command.CommDir;
                            s.Command_qty = (long)info.Sum(p => p.CommandQty);
                            s.Order_qty = (long)info.Sum(p => p.OrderQty);
                            s.Execution_qty = (long)info.Sum(p => p.ExecutionQty);
                            s.Cancel_qty = (long)info.Sum(p => p.CancelQty);
                            s.Frozen_amt = info.Sum(p => p.FrozenAmt);
                            s.Execution_amt = info.Sum(p => p.ExecutionAmt);
                            s.Comm_appr_status = sChangeData.ApprStatus;
                            // Batch rows name their approval status from the summary approval
                            // dictionary field, while unmerged and product-merged rows use the
                            // instruction one.
                            s.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_sum_approve_status", s.Comm_appr_status);
                            s.Command_oper_way_Name = "/";
                            s.ComboCode = info.FirstOrDefault().ComboCode;
                            //根据方向区分后，进行百分比的计算
                            double qty2 = 0d;
                            double order2 = 0d;
                            double qty3 = 0d;
                            double order3 = 0d;
                            double amt1 = 0d;
                            double amt2 = 0d;
                            s.CommandidList = new List<ulong>();
                            // Buy and sell instructions are weighted separately because a batch
                            // can hold both directions; IsBuyDir decides the side of each
                            // instruction.
                            foreach (var ii in info)
                            {
                                if (IsBuyDir(ii.CommDir))
                                {
                                    amt1 += ii.CommandAmt;
                                    if (ii.CommandQty != 0)
                                    {
                                        qty2 += ii.ExecutionQty / ii.CommandQty * ii.CommandAmt;
                                        order2 += ii.OrderQty / (double)ii.CommandQty * ii.CommandAmt;
                                    }
                                }
                                else
                                {
                                    amt2 += ii.CommandAmt;
                                    if (ii.CommandQty != 0)
                                    {
                                        qty3 += ii.ExecutionQty / ii.CommandQty * ii.CommandAmt;
                                        order3 += ii.OrderQty / (double)ii.CommandQty * ii.CommandAmt;
                                    }
                                }
                                s.CommandidList.Add(ii.CommandId);
                            }
                            if (amt1 != 0)
                            {
                                // Example: buys of amount 10000 with half executed and 30000 fully
                                // executed give (5000+30000)/40000 = 0.875; the deal ratio is
                                // built the same way from ordered quantity.
                                s.BuyStrikeRatioAmt = qty2 / amt1;
                                s.BuyDealRatioAmt = order2 / amt1;
                            }
                            if (amt2 != 0)
                            {
                                s.SellStrikeRatioAmt = qty3 / amt2;
                                s.SellDealRatioAmt = order3 / amt2;
                            }
                            //方向一致的百分比
                            if (s.CommandQty != 0)
                            {
                                // The overall ratios here are unweighted: summed executed and
                                // ordered quantity over summed command quantity.
                                s.StrikeRatioAmt = s.Execution_qty / (double)s.Command_qty;
                                s.DealRatioAmt = s.Order_qty / (double)s.Command_qty;
                            }
                            s.AssetAccoType = info.All(o => o.AssetAccoType == info.FirstOrDefault().AssetAccoType) ? info.FirstOrDefault().AssetAccoType : -1;
                            // A merged row has no single instruction id; its ids are in
                            // CommandidList.
                            s.Command_id = 0;
                            s.Remark_Info = string.Join(Environment.NewLine, info.Where(p => !string.IsNullOrWhiteSpace(p.RemarkInfo)).Select(p => "{" + p.CommandId + "}" + commandRemarkInfoShowConverter.Convert(p.RemarkInfo, null, null, CultureInfo.CurrentCulture)));
                            // The instruction remark column shows the shared value when every
                            // instruction has the same one, otherwise "/".
                            List<string> commNameList = info.Select(o => o.CommRemarkInfo).Distinct().ToList();
                            s.Comm_Remark_Info = commNameList.Count == 1 ? commNameList.First() : "/";
                            s.SumComm_Info = s.Comm_Info;
                            // Date and time fields are filled only when the whole batch shares the
                            // value; otherwise they keep whatever the new object holds.
                            if (info.GroupBy(o => o.CommandDate).Count() == 1)
                            {
                                s.Command_date = info.FirstOrDefault().CommandDate;
                            }
                            if (info.GroupBy(o => o.CommandTime).Count() == 1)
                            {
                                s.Command_time = info.FirstOrDefault().CommandTime;
                            }
                            if (info.GroupBy(o => o.EndDate).Count() == 1)
                            {
                                s.Command_end_date = info.FirstOrDefault().EndDate;
                            }
                            if (info.GroupBy(o => o.EndTime).Count() == 1)
                            {
                                s.Command_end_time = info.FirstOrDefault().EndTime;
                            }
                            //取横比均价进行计算计划均价，计划成本等
                            var commandAvgPriceData = DataCenter.DC.CommandAvgPriceDC.Ins.FastFindFirst(s.Batch_no + "-" + 0);
                            // Batch-level average prices are stored under the key "<batch>-0".
                            // Example: batch 123 gives "123-0".
                            if (commandAvgPriceData != null)
                            {
                                s.UpdateCommandAnaly(commandAvgPriceData.AskAvgPrice1, commandAvgPriceData.AskAvgPrice2, commandAvgPriceData.AskAvgPrice3,
                                                    commandAvgPriceData.AskExecQty, commandAvgPriceData.AskExecQty1, commandAvgPriceData.AskExecQty2, commandAvgPriceData.AskExecQty3, commandAvgPriceData.AskExecQty4, commandAvgPriceData.AskExecQty5, commandAvgPriceData.AskExecQty6);
                            }
                            tempCommandInfos.Add(s);
                        }
                    }
                }
                else
                {
                    // Unmerged: each instruction is its own row, hooked to the selection handler.
                    foreach (var item in commandInfos)
                    {
                        StockCommandInfo newSCI_obj = new StockCommandInfo(item);
                        newSCI_obj.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                        // Per-instruction average prices use the key "0-<id>". Example: id 456
                        // gives "0-456".
                        var commandAvgPriceData = DataCenter.DC.CommandAvgPriceDC.Ins.FastFindFirst("0-" + item.CommandId);
                        if (commandAvgPriceData != null)
                        {
                            newSCI_obj.UpdateCommandAnaly(commandAvgPriceData.AskAvgPrice1, commandAvgPriceData.AskAvgPrice2, commandAvgPriceData.AskAvgPrice3,
                                                            commandAvgPriceData.AskExecQty, commandAvgPriceData.AskExecQty1, commandAvgPriceData.AskExecQty2, commandAvgPriceData.AskExecQty3, commandAvgPriceData.AskExecQty4, commandAvgPriceData.AskExecQty5, commandAvgPriceData.AskExecQty6);
                        }
                        newSCI_obj.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_appr_status", newSCI_obj.Comm_appr_status);
                        newSCI_obj.Remark_Info = commandRemarkInfoShowConverter.Convert(item.RemarkInfo, null, null, CultureInfo.CurrentCulture).ToString();
                        // The same object goes into both lists, so an Update on the
                        // RealCommandInfos entry in OnDataChanged also changes the shown row.
                        RealCommandInfos.Add(newSCI_obj);
                        tempCommandInfos.Add(newSCI_obj);
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    // A new collection replaces the cleared one, built on the UI dispatcher.
                    InfoList = new ObservableCollectionEx<StockCommandInfo>(tempCommandInfos);
                }, "GetInfo", 500);
                // Runs after the list is swapped, so the published ids come from the new rows.
                SelectionChanged();
            });
        }

        /// <summary>
        /// Besides the base refresh, asks the instruction data center to refresh its data.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            DataCenter.DC.CommandDC.Secu.Refresh();
        }

        /// <summary>
        /// Applies incoming instruction changes. Each item first updates or adds its entry in
        /// RealCommandInfos; then the shown row of the current mode is patched, recomputed from
        /// RealCommandInfos or inserted at the top. Afterwards grid aggregates are refreshed and
        /// the time taken is recorded.
        /// </summary>
        protected override void OnDataChanged(DataChangedEventArgs<CommandData> obj)
        {
            if (obj == null || obj.Datas == null || obj.Datas.Count() == 0)
            {
                return;
            }

            // Before the data center has loaded, changes are dropped; GetInfo waits for the same
            // flag and then loads the full list.
            if (!DataCenter.DC.CommandDC.Secu.Inited)
            {
                return;
            }
            DataCenter.Threading.WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
           {
               foreach (var item in obj.Datas)
               {
                   #region 数据更新
                   // Known instructions are found by id together with the current operator number.
                   var commandInfo = RealCommandInfos.FirstOrDefault(p => p.Command_id == item.CommandId && p.Command_operator == DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no);

                   if (commandInfo != null)
                   {
                       NeedUpdate = true;
                       // The individual instruction is updated first, so the merged sums below
                       // already include the new values.
                       commandInfo.Update(item);
                       if (IsCheckByPdCode)
                       {
                           // The merged row is found by the same security, product and direction
                           // key that GetInfo groups by.
                           StockCommandInfo sci_obj1 = InfoList.FirstOrDefault(p => p.StockCodeNo == item.Code.CodeInfo.CodeNo && p.Product_No == item.ProductNo && p.Command_dir == item.CommDir);
                           if (sci_obj1 != null)
                           {
                               // All group members are recomputed from RealCommandInfos, not only
                               // the changed one, by the same rules as GetInfo; the query is lazy
                               // and runs again for each use below.
                               var tempcommandinfo = RealCommandInfos.Where(p => p.StockCodeNo == item.Code.CodeInfo.CodeNo && p.Product_No == item.ProductNo && p.Command_dir == item.CommDir);
                               sci_obj1.StockCodeNo = tempcommandinfo.FirstOrDefault().StockCodeNo;
                               sci_obj1.StockCode = tempcommandinfo.FirstOrDefault<StockCommandInfo>().StockCode;
                               sci_obj1.StockName = tempcommandinfo.FirstOrDefault<StockCommandInfo>().StockName;
                               sci_obj1.Product_No = tempcommandinfo.FirstOrDefault<StockCommandInfo>().Product_No;
                               sci_obj1.Product_Name = tempcommandinfo.FirstOrDefault<StockCommandInfo>().Product_Name;
                               sci_obj1.Exchange_no = tempcommandinfo.FirstOrDefault<StockCommandInfo>().Exchange_no;
                               sci_obj1.Command_dir = tempcommandinfo.FirstOrDefault<StockCommandInfo>().Command_dir;
                               sci_obj1.Exch_group_name = "/";
                               sci_obj1.Command_amt = tempcommandinfo.Sum(o => o.Command_amt);
                               sci_obj1.Command_qty = tempcommandinfo.Sum(p => p.Command_qty);
                               sci_obj1.Order_qty = tempcommandinfo.Sum(p => p.Order_qty);
                               sci_obj1.Execution_qty = tempcommandinfo.Sum(p => p.Execution_qty);
                               sci_obj1.Cancel_qty = tempcommandinfo.Sum(p => p.Cancel_qty);
                               sci_obj1.Frozen_amt = tempcommandinfo.Sum(p => p.Frozen_amt);
                               sci_obj1.Execution_amt = tempcommandinfo.Sum(p => p.Execution_amt);
                               sci_obj1.Command_oper_way_Name = "/";
                               // Uses the overload for display rows, whose order of status rules
                               // differs from the one GetInfo uses.
                               sci_obj1.Command_status = GetCommStatus(sci_obj1, tempcommandinfo.ToList());//需要汇总指令算出指令状态
                               sci_obj1.Execution_status = (sci_obj1.Execution_qty < 0.000001) ? "1" : ((sci_obj1.Command_qty - sci_obj1.Execution_qty) > 0.000001 ? "2" : "3");
                               double qty2 = 0;
                               sci_obj1.CommandidList = new List<ulong>();
                               foreach (var ii in tempcommandinfo)
                               {
                                   if (ii.Command_qty != 0)
                                   {
                                       qty2 += ii.ExecutionQty / ii.Command_qty * ii.Command_amt;
                                   }

                                   sci_obj1.CommandidList.Add(ii.Command_id);
                               }
                               if (sci_obj1.Command_amt != 0)
                               {
                                   sci_obj1.StrikeRatioAmt = qty2 / sci_obj1.Command_amt;
                               }
                               if (sci_obj1.Command_qty != 0)
                               {
                                   sci_obj1.DealRatioAmt = sci_obj1.Order_qty / (double)sci_obj1.Command_qty;
                               }
                               // The merged row keeps its instruction ids in CommandidList, filled
                               // by the loop above.
                               sci_obj1.Command_id = 0;
                               sci_obj1.AssetAccoType = tempcommandinfo.All(o => o.AssetAccoType == tempcommandinfo.FirstOrDefault().AssetAccoType) ? tempcommandinfo.FirstOrDefault().AssetAccoType : -1;
                               sci_obj1.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_appr_status", sci_obj1.Comm_appr_status);
                               sci_obj1.Remark_Info = string.Join(Environment.NewLine, tempcommandinfo.Where(p => !string.IsNullOrWhiteSpace(p.Remark_Info)).Select(p => "{" + p.Command_id + "}" + commandRemarkInfoShowConverter.Convert(p.Remark_Info, null, null, CultureInfo.CurrentCulture)));
                               sci_obj1.SumComm_Info = "/";
                           }
                           else
                           {
                               // No merged row exists yet for this key, so the instruction is
                               // shown on its own at the top of the list.
                               Dispatcher.Invoke(() =>
                               {
                                   sci_obj1 = new StockCommandInfo(item);
                                   sci_obj1.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_appr_status", sci_obj1.Comm_appr_status);
                                   sci_obj1.Remark_Info = commandRemarkInfoShowConverter.Convert(sci_obj1.Remark_Info, null, null, CultureInfo.CurrentCulture).ToString();
                                   InfoList.Insert(0, sci_obj1);
                               }, "OnDataChanged", 589);
                           }
                       }
                       else if (IsCheckByCommBatchNo)
                       {
                           // Batch rows are found by batch number, as in AvgPriceChanged.
                           StockCommandInfo sci_obj1 = InfoList.FirstOrDefault(p => p.Batch_no == item.BatchNo);
                           if (sci_obj1 != null)
                           {
                               // Recomputes the batch row from RealCommandInfos with the same
                               // rules as GetInfo.
                               var tempcommandinfo = RealCommandInfos.Where(p => p.Batch_no == item.BatchNo);
                               var firstCommandInfo = tempcommandinfo.FirstOrDefault();
                               var sChangeData = DataCenter.DC.SumCommandDC.Secu.Find(p => p.BatchNo == firstCommandInfo.Batch_no && p.CommandQty != 0);
                               // Without a summary instruction that has a non-zero quantity, this
                               // item is skipped. The remaining items and the aggregate refresh
                               // still run.
                               if (sChangeData == null)
                               {
                                   continue;
                               }
                               sci_obj1.Batch_no = firstCommandInfo.Batch_no;
                               sci_obj1.StockCodeNo = tempcommandinfo.Where(p => p.StockCodeNo != firstCommandInfo.StockCodeNo).FirstOrDefault() != null ? 0 : firstCommandInfo.StockCodeNo;
                               sci_obj1.StockCode = tempcommandinfo.Where(p => p.StockCodeNo != firstCommandInfo.StockCodeNo).FirstOrDefault() != null ? "/" : firstCommandInfo.StockCode;
                               sci_obj1.StockName = tempcommandinfo.Where(p => p.StockCodeNo != firstCommandInfo.StockCodeNo).FirstOrDefault() != null ? "/" : firstCommandInfo.StockName;
                               sci_obj1.Product_No = tempcommandinfo.Where(p => p.Product_No != firstCommandInfo.Product_No).FirstOrDefault() != null ? 0 : firstCommandInfo.Product_No;
                               sci_obj1.Product_Name = tempcommandinfo.Where(p => p.Product_No != firstCommandInfo.Product_No).FirstOrDefault() != null ? "/" : firstCommandInfo.Product_Name;
                               sci_obj1.Exchange_no = tempcommandinfo.Where(p => p.StockCodeNo != firstCommandInfo.StockCodeNo).FirstOrDefault() != null ? 0 : firstCommandInfo.Exchange_no;
                               sci_obj1.Command_amt = tempcommandinfo.Sum(o => o.Command_amt);
                               sci_obj1.Exch_group_name = tempcommandinfo.Where(p => p.Exch_group_No != firstCommandInfo.Exch_group_No).FirstOrDefault() != null ? "/" : firstCommandInfo.Exch_group_name;
                               sci_obj1.Command_status = sChangeData.CommandStatus;
                               sci_obj1.Execution_status = sChangeData.ExecutionStatus;
                               sci_obj1.Command_dir = tempcommandinfo.Where(p => p.Command_dir != firstCommandInfo.Command_dir).FirstOrDefault() != null ? 0 : firstCommandInfo.Command_dir;
                               sci_obj1.Command_qty = tempcommandinfo.Sum(p => p.Command_qty);
                               sci_obj1.Order_qty = tempcommandinfo.Sum(p => p.Order_qty);
                               sci_obj1.Execution_qty = tempcommandinfo.Sum(p => p.Execution_qty);
                               sci_obj1.Cancel_qty = tempcommandinfo.Sum(p => p.Cancel_qty);
                               sci_obj1.Frozen_amt = tempcommandinfo.Sum(p => p.Frozen_amt);
                               sci_obj1.Execution_amt = tempcommandinfo.Sum(p => p.Execution_amt);
                               sci_obj1.Comm_appr_status = sChangeData.ApprStatus;
                               sci_obj1.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_sum_approve_status", sci_obj1.Comm_appr_status);
                               sci_obj1.Command_oper_way_Name = "/";
                               sci_obj1.ComboCode = tempcommandinfo.FirstOrDefault().ComboCode;
                               sci_obj1.ComboName = tempcommandinfo.FirstOrDefault().ComboName;
                               // Command_id is cleared so the row keeps relying on CommandidList
                               // for selection and actions.
                               sci_obj1.Command_id = 0;
                               double qty2 = 0d;
                               double order2 = 0d;
                               double qty3 = 0d;
                               double order3 = 0d;
                               double amt1 = 0d;
                               double amt2 = 0d;
                               sci_obj1.CommandidList = new List<ulong>();
                               foreach (var ii in tempcommandinfo)
                               {
                                   if (IsBuyDir(ii.Command_dir))
                                   {
                                       amt1 += ii.Command_amt;
                                       if (ii.Command_qty != 0)
                                       {
                                           qty2 += ii.ExecutionQty / ii.Command_qty * ii.Command_amt;
                                           order2 += ii.Order_qty / (double)ii.Command_qty * ii.Command_amt;
                                       }
                                   }
                                   else
                                   {
                                       amt2 += ii.Command_amt;
                                       if (ii.Command_qty != 0)
                                       {
                                           qty3 += ii.ExecutionQty / ii.Command_qty * ii.Command_amt;
                                           order3 += ii.Order_qty / (double)ii.Command_qty * ii.Command_amt;
                                       }
                                   }
                                   // Ids whose security matches the merged row's StockCodeNo are
                                   // collected. When a batch mixes securities, that StockCodeNo is
                                   // 0 and every id is collected.
                                   if (sci_obj1.StockCodeNo == 0 || ii.StockCodeNo == sci_obj1.StockCodeNo)
                                   {
                                       sci_obj1.CommandidList.Add(ii.Command_id);
                                   }
                               }
                               if (amt1 != 0)
                               {
                                   sci_obj1.BuyStrikeRatioAmt = qty2 / amt1;
                                   sci_obj1.BuyDealRatioAmt = order2 / amt1;
                               }
                               if (amt2 != 0)
                               {
                                   sci_obj1.SellStrikeRatioAmt = qty3 / amt2;
                                   sci_obj1.SellDealRatioAmt = order3 / amt2;
                               }

                               sci_obj1.AssetAccoType = tempcommandinfo.All(o => o.AssetAccoType == tempcommandinfo.FirstOrDefault().AssetAccoType) ? tempcommandinfo.FirstOrDefault().AssetAccoType : -1;
                               sci_obj1.Remark_Info = string.Join(Environment.NewLine, tempcommandinfo.Where(p => !string.IsNullOrWhiteSpace(p.Remark_Info)).Select(p => "{" + p.Command_id + "}" + commandRemarkInfoShowConverter.Convert(p.Remark_Info, null, null, CultureInfo.CurrentCulture)));
                           }
                           else
                           {
                               // No batch row exists yet: one is built from this instruction
                               // alone, with its id as the only entry in CommandidList.
                               sci_obj1 = new StockCommandInfo(item);
                               sci_obj1.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_sum_approve_status", item.ApprStatus);
                               sci_obj1.Command_oper_way_Name = "/";
                               double qty2 = 0;
                               double order2 = 0;
                               double qty3 = 0;
                               double order3 = 0;
                               double amt1 = 0;
                               double amt2 = 0;
                               // With one instruction, each weighted ratio reduces to that
                               // instruction's own ratio. Example: quantity 1000, 250 executed,
                               // 600 ordered gives a strike ratio of 0.25 and a deal ratio of 0.6
                               // on the instruction's side.
                               if (IsBuyDir(sci_obj1.Command_dir))
                               {
                                   amt1 += sci_obj1.Command_amt;
                                   if (sci_obj1.CommandQty != 0)
                                   {
                                       qty2 += sci_obj1.ExecutionQty / sci_obj1.CommandQty * sci_obj1.Command_amt;
                                       order2 += sci_obj1.Order_qty / (double)sci_obj1.Command_qty * sci_obj1.Command_amt;
                                   }
                               }
                               else
                               {
                                   amt2 += sci_obj1.Command_amt;
                                   if (sci_obj1.CommandQty != 0)
                                   {
                                       qty3 += sci_obj1.ExecutionQty / sci_obj1.CommandQty * sci_obj1.Command_amt;
                                       order3 += sci_obj1.Order_qty / (double)sci_obj1.Command_qty * sci_obj1.Command_amt;
                                   }
                               }
                               if (amt1 != 0)
                               {
                                   sci_obj1.BuyStrikeRatioAmt = qty2 / amt1;
                                   sci_obj1.BuyDealRatioAmt = order2 / amt1;
                               }
                               if (amt2 != 0)
                               {
                                   sci_obj1.SellStrikeRatioAmt = qty3 / amt2;
                                   sci_obj1.SellDealRatioAmt = order3 / amt2;
                               }
                               sci_obj1.Command_id = 0;
                               sci_obj1.CommandidList = new List<ulong>();
                               sci_obj1.CommandidList.Add(item.CommandId);
                               // A blank remark becomes a single space rather than an empty
                               // string.
                               sci_obj1.Remark_Info = (!string.IsNullOrWhiteSpace(item.RemarkInfo)) ? ("{" + item.CommandId + "}" + commandRemarkInfoShowConverter.Convert(item.RemarkInfo, null, null, CultureInfo.CurrentCulture)) : " ";
                               Dispatcher.Invoke(() =>
                              {
                                  InfoList.Insert(0, sci_obj1);
                              }, "OnDataChanged", 730);
                           }
                       }
                       else
                       {
                           // Unmerged rows are looked up again on the UI dispatcher; the row found
                           // can be the same object already updated above, and its remark and
                           // approval text are refreshed here.
                           Dispatcher.Invoke(() =>
                           {
                               StockCommandInfo sci_obj1 = InfoList.FirstOrDefault(p => p.Command_id == item.CommandId && p.Command_operator == DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no);
                               if (sci_obj1 != null)
                               {
                                   sci_obj1.Update(item);
                                   sci_obj1.Remark_Info = commandRemarkInfoShowConverter.Convert(item.RemarkInfo, null, null, CultureInfo.CurrentCulture).ToString();
                                   sci_obj1.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_appr_status", sci_obj1.Comm_appr_status);
                               }
                           }, "OnDataChanged", 738);
                       }
                   }
                   else
                   {
                       // Unknown instructions are added only when they belong to the current
                       // operator; others are ignored.
                       if (item.CommOpor == DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no)//界面需要展示的订阅信息
                       {
                           commandInfo = new StockCommandInfo(item);
                           // Inserted at index 0, so the first entries used for identity fields
                           // below come from the newest instruction.
                           RealCommandInfos.Insert(0, commandInfo);
                           if (IsCheckByPdCode)
                           {
                               StockCommandInfo sci_obj1 = InfoList.FirstOrDefault(p => p.StockCodeNo == item.Code.CodeInfo.CodeNo && p.Product_No == item.ProductNo && p.Command_dir == item.CommDir);
                               if (sci_obj1 != null)
                               {
                                   // Same recomputation as for a changed instruction, now
                                   // including the new one.
                                   List<StockCommandInfo> tempcommandinfo = RealCommandInfos.Where(p => p.StockCodeNo == item.Code.CodeInfo.CodeNo && p.Product_No == item.ProductNo && p.Command_dir == item.CommDir).ToList();
                                   sci_obj1.StockCodeNo = tempcommandinfo.FirstOrDefault().StockCodeNo;
                                   sci_obj1.StockCode = tempcommandinfo.FirstOrDefault().StockCode;
                                   sci_obj1.StockName = tempcommandinfo.FirstOrDefault().StockName;
                                   sci_obj1.Product_No = tempcommandinfo.FirstOrDefault().Product_No;
                                   sci_obj1.Product_Name = tempcommandinfo.FirstOrDefault().Product_Name;
                                   sci_obj1.Exchange_no = tempcommandinfo.FirstOrDefault().Exchange_no;
                                   sci_obj1.Exch_group_name = "/";
                                   sci_obj1.Command_dir = tempcommandinfo.FirstOrDefault().Command_dir;
                                   sci_obj1.Command_amt = tempcommandinfo.Sum(o => o.Command_amt);
                                   sci_obj1.Command_qty = tempcommandinfo.Sum(p => p.Command_qty);
                                   sci_obj1.Order_qty = tempcommandinfo.Sum(p => p.Order_qty);
                                   sci_obj1.Execution_qty = tempcommandinfo.Sum(p => p.Execution_qty);
                                   sci_obj1.Cancel_qty = tempcommandinfo.Sum(p => p.Cancel_qty);
                                   sci_obj1.Frozen_amt = tempcommandinfo.Sum(p => p.Frozen_amt);
                                   sci_obj1.Execution_amt = tempcommandinfo.Sum(p => p.Execution_amt);
                                   sci_obj1.Command_oper_way_Name = "/";
                                   sci_obj1.Command_status = GetCommStatus(sci_obj1, tempcommandinfo.ToList());//需要汇总指令算出指令状态
                                   sci_obj1.Execution_status = (sci_obj1.Execution_qty < 0.000001) ? "1" : ((sci_obj1.Command_qty - sci_obj1.Execution_qty) > 0.000001 ? "2" : "3");

                                   double qty2 = 0;
                                   sci_obj1.CommandidList = new List<ulong>();
                                   foreach (var ii in tempcommandinfo)
                                   {
                                       if (ii.Command_qty != 0)
                                       {
                                           qty2 += ii.ExecutionQty / ii.Command_qty * ii.Command_amt;
                                       }
                                       sci_obj1.CommandidList.Add(ii.Command_id);
                                   }
                                   if (sci_obj1.Command_amt != 0)
                                   {
                                       sci_obj1.StrikeRatioAmt = qty2 / sci_obj1.Command_amt;
                                   }
                                   if (commandInfo.Command_qty != 0)
                                   {
                                       sci_obj1.DealRatioAmt = sci_obj1.Order_qty / (double)sci_obj1.Command_qty;
                                   }
                                   sci_obj1.Command_id = 0;
                                   sci_obj1.AssetAccoType = tempcommandinfo.All(o => o.AssetAccoType == tempcommandinfo.FirstOrDefault().AssetAccoType) ? tempcommandinfo.FirstOrDefault().AssetAccoType : -1;
                                   sci_obj1.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_appr_status", sci_obj1.Comm_appr_status);
                                   sci_obj1.Remark_Info = string.Join(Environment.NewLine, tempcommandinfo.Where(p => !string.IsNullOrWhiteSpace(p.Remark_Info)).Select(p => "{" + p.Command_id + "}" + commandRemarkInfoShowConverter.Convert(p.Remark_Info, null, null, CultureInfo.CurrentCulture)));
                               }
                               else
                               {
                                   // First instruction for this key: shown on its own at the top,
                                   // with a selection handler attached.
                                   Dispatcher.Invoke(() =>
                                   {
                                       sci_obj1 = new StockCommandInfo(item);
                                       sci_obj1.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                       sci_obj1.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_appr_status", sci_obj1.Comm_appr_status);
                                       sci_obj1.Remark_Info = commandRemarkInfoShowConverter.Convert(sci_obj1.Remark_Info, null, null, CultureInfo.CurrentCulture).ToString();
                                       InfoList.Insert(0, sci_obj1);
                                   }, "OnDataChanged", 810);
                               }
                           }
                           else if (IsCheckByCommBatchNo)
                           {
                               DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfoByOperator(DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no);
                               // Batch handling follows the changed-instruction branch above.
                               StockCommandInfo sci_obj1 = InfoList.FirstOrDefault(p => p.Batch_no == item.BatchNo);
                               if (sci_obj1 != null)
                               {
                                   List<StockCommandInfo> tempcommandinfo = RealCommandInfos.Where(p => p.Batch_no == item.BatchNo).ToList();
                                   var firstCommandInfo = tempcommandinfo.FirstOrDefault();
                                   var sChangeData = DataCenter.DC.SumCommandDC.Secu.Find(p => p.BatchNo == firstCommandInfo.Batch_no && p.CommandQty != 0);
                                   // The new instruction stays in RealCommandInfos even when the
                                   // batch row is left unchanged, so a later change in the batch
                                   // includes it.
                                   if (sChangeData == null)
                                   {
                                       continue;
                                   }
                                   sci_obj1.Batch_no = firstCommandInfo.Batch_no;
                                   sci_obj1.StockCodeNo = tempcommandinfo.Where(p => p.StockCodeNo != firstCommandInfo.StockCodeNo).FirstOrDefault() != null ? 0 : firstCommandInfo.StockCodeNo;
                                   sci_obj1.StockCode = tempcommandinfo.Where(p => p.StockCodeNo != firstCommandInfo.StockCodeNo).FirstOrDefault() != null ? "/" : firstCommandInfo.StockCode;
                                   sci_obj1.StockName = tempcommandinfo.Where(p => p.StockCodeNo != firstCommandInfo.StockCodeNo).FirstOrDefault() != null ? "/" : firstCommandInfo.StockName;
                                   sci_obj1.Product_No = tempcommandinfo.Where(p => p.Product_No != firstCommandInfo.Product_No).FirstOrDefault() != null ? 0 : firstCommandInfo.Product_No;
                                   sci_obj1.Product_Name = tempcommandinfo.Where(p => p.Product_No != firstCommandInfo.Product_No).FirstOrDefault() != null ? "/" : firstCommandInfo.Product_Name;
                                   sci_obj1.Exchange_no = tempcommandinfo.Where(p => p.StockCodeNo != firstCommandInfo.StockCodeNo).FirstOrDefault() != null ? 0 : firstCommandInfo.Exchange_no;
                                   sci_obj1.Command_amt = tempcommandinfo.Sum(o => o.Command_amt);
                                   sci_obj1.Exch_group_name = tempcommandinfo.Where(p => p.Exch_group_No != firstCommandInfo.Exch_group_No).FirstOrDefault() != null ? "/" : firstCommandInfo.Exch_group_name;
                                   sci_obj1.Command_status = sChangeData.CommandStatus;
                                   sci_obj1.Execution_status = sChangeData.ExecutionStatus;
                                   sci_obj1.Command_dir = tempcommandinfo.Where(p => p.Command_dir != firstCommandInfo.Command_dir).FirstOrDefault() != null ? 0 : firstCommandInfo.Command_dir;
                                   sci_obj1.Command_qty = tempcommandinfo.Sum(p => p.Command_qty);
                                   sci_obj1.Order_qty = tempcommandinfo.Sum(p => p.Order_qty);
                                   sci_obj1.Execution_qty = tempcommandinfo.Sum(p => p.Execution_qty);
                                   sci_obj1.Cancel_qty = tempcommandinfo.Sum(p => p.Cancel_qty);
                                   sci_obj1.Frozen_amt = tempcommandinfo.Sum(p => p.Frozen_amt);
                                   sci_obj1.Execution_amt = tempcommandinfo.Sum(p => p.Execution_amt);
                                   sci_obj1.Comm_appr_status = sChangeData.ApprStatus;
                                   sci_obj1.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_sum_approve_status", sci_obj1.Comm_appr_status);
                                   sci_obj1.Command_oper_way_Name = "/";
                                   sci_obj1.ComboCode = tempcommandinfo.FirstOrDefault().ComboCode;
                                   sci_obj1.ComboName = tempcommandinfo.FirstOrDefault().ComboName;
                                   sci_obj1.Command_id = 0;
                                   double qty2 = 0d;
                                   double order2 = 0d;
                                   double qty3 = 0d;
                                   double order3 = 0d;
                                   double amt1 = 0d;
                                   double amt2 = 0d;
                                   sci_obj1.CommandidList = new List<ulong>();
                                   foreach (var ii in tempcommandinfo)
                                   {
                                       if (IsBuyDir(ii.Command_dir))
                                       {
                                           amt1 += ii.Command_amt;
                                           if (ii.Command_qty != 0)
                                           {
                                               qty2 += ii.ExecutionQty / ii.Command_qty * ii.Command_amt;
                                               order2 += ii.Order_qty / (double)ii.Command_qty * ii.Command_amt;
                                           }
                                       }
                                       else
                                       {
                                           amt2 += ii.Command_amt;
                                           if (ii.Command_qty != 0)
                                           {
                                               qty3 += ii.ExecutionQty / ii.Command_qty * ii.Command_amt;
                                               order3 += ii.Order_qty / (double)ii.Command_qty * ii.Command_amt;
                                           }
                                       }
                                       if (sci_obj1.StockCodeNo == 0 || ii.StockCodeNo == sci_obj1.StockCodeNo)
                                       {
                                           sci_obj1.CommandidList.Add(ii.Command_id);
                                       }
                                   }
                                   if (amt1 != 0)
                                   {
                                       sci_obj1.BuyStrikeRatioAmt = qty2 / amt1;
                                       sci_obj1.BuyDealRatioAmt = order2 / amt1;
                                   }
                                   if (amt2 != 0)
                                   {
                                       sci_obj1.SellStrikeRatioAmt = qty3 / amt2;
                                       sci_obj1.SellDealRatioAmt = order3 / amt2;
                                   }
                                   sci_obj1.AssetAccoType = tempcommandinfo.All(o => o.AssetAccoType == tempcommandinfo.FirstOrDefault().AssetAccoType) ? tempcommandinfo.FirstOrDefault().AssetAccoType : -1;
                                   sci_obj1.Remark_Info = string.Join(Environment.NewLine, tempcommandinfo.Where(p => !string.IsNullOrWhiteSpace(p.Remark_Info)).Select(p => "{" + p.Command_id + "}" + commandRemarkInfoShowConverter.Convert(p.Remark_Info, null, null, CultureInfo.CurrentCulture)));
                               }
                               else
                               {
                                   // A new batch row is built from this instruction alone, as for
                                   // a changed instruction, but here with a selection handler
                                   // attached.
                                   sci_obj1 = new StockCommandInfo(item);
                                   sci_obj1.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                   sci_obj1.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_sum_approve_status", item.ApprStatus);
                                   sci_obj1.Command_oper_way_Name = "/";
                                   double qty2 = 0;
                                   double order2 = 0;
                                   double qty3 = 0;
                                   double order3 = 0;
                                   double amt1 = 0;
                                   double amt2 = 0;
                                   if (IsBuyDir(sci_obj1.Command_dir))
                                   {
                                       amt1 += sci_obj1.Command_amt;
                                       if (sci_obj1.CommandQty != 0)
                                       {
                                           qty2 += sci_obj1.ExecutionQty / sci_obj1.CommandQty * sci_obj1.Command_amt;
                                           order2 += sci_obj1.Order_qty / (double)sci_obj1.Command_qty * sci_obj1.Command_amt;
                                       }
                                   }
                                   else
                                   {
                                       amt2 += sci_obj1.Command_amt;
                                       if (sci_obj1.CommandQty != 0)
                                       {
                                           qty3 += sci_obj1.ExecutionQty / sci_obj1.CommandQty * sci_obj1.Command_amt;
                                           order3 += sci_obj1.Order_qty / (double)sci_obj1.Command_qty * sci_obj1.Command_amt;
                                       }
                                   }
                                   if (amt1 != 0)
                                   {
                                       sci_obj1.BuyStrikeRatioAmt = qty2 / amt1;
                                       sci_obj1.BuyDealRatioAmt = order2 / amt1;
                                   }
                                   if (amt2 != 0)
                                   {
                                       sci_obj1.SellStrikeRatioAmt = qty3 / amt2;
                                       sci_obj1.SellDealRatioAmt = order3 / amt2;
                                   }
                                   sci_obj1.Command_id = 0;
                                   sci_obj1.CommandidList = new List<ulong>();
                                   sci_obj1.CommandidList.Add(item.CommandId);
                                   sci_obj1.Remark_Info = (!string.IsNullOrWhiteSpace(item.RemarkInfo)) ? ("{" + item.CommandId + "}" + commandRemarkInfoShowConverter.Convert(item.RemarkInfo, null, null, CultureInfo.CurrentCulture)) : " ";
                                   Dispatcher.Invoke(() =>
                                   {
                                       InfoList.Insert(0, sci_obj1);
                                   }, "OnDataChanged", 952);
                               }
                           }
                           else
                           {
                               // A new instruction's average price is looked up under
                               // "<batch>-<id>", not the "0-<id>" key used by GetInfo. Example:
                               // batch 7 and id 456 give "7-456".
                               string batchNo = item.BatchNo + "-" + item.CommandId;

                               var commandAvgPriceData = DataCenter.DC.CommandAvgPriceDC.Ins.FastFindFirst(batchNo);
                               if (commandAvgPriceData != null)
                               {
                                   commandInfo.UpdateCommandAnaly(commandAvgPriceData.AskAvgPrice1, commandAvgPriceData.AskAvgPrice2, commandAvgPriceData.AskAvgPrice3,
                                                                   commandAvgPriceData.AskExecQty, commandAvgPriceData.AskExecQty1, commandAvgPriceData.AskExecQty2, commandAvgPriceData.AskExecQty3, commandAvgPriceData.AskExecQty4, commandAvgPriceData.AskExecQty5, commandAvgPriceData.AskExecQty6);
                               }
                               // The new RealCommandInfos entry is also the shown row; it is
                               // hooked for selection and inserted at the top.
                               Dispatcher.Invoke(() =>
                               {
                                   commandInfo.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                   commandInfo.Comm_appr_status_str = DataDictionaryCenter.Instance.GetNameByFieldValue("comm_appr_status", commandInfo.Comm_appr_status);
                                   commandInfo.Remark_Info = commandRemarkInfoShowConverter.Convert(commandInfo.Remark_Info, null, null, CultureInfo.CurrentCulture).ToString();
                                   InfoList.Insert(0, commandInfo);
                               }, "OnDataChanged", 968);
                           }
                       }
                   }
                   #endregion
               }
               // After all items are handled, the list overload refreshes the grid aggregates; its
               // duration is logged when above 50 ms and always added to the statistics.
               var sw = new Stopwatch();
               sw.Start();//耗时统计
               OnDataChanged(obj.Datas);
               sw.Stop();
               if (sw.ElapsedMilliseconds > 50)
               {
                   LogHelper.Logger.Debug(this.GetType().FullName + obj.ToString() + ".UpdateInfo.OnDataChanged" + sw.ElapsedMilliseconds);
               }
               PrintHelper.AddBussinesStatistics(this.GetType().FullName + obj.ToString() + ".UpdateInfo.OnDataChanged", sw.ElapsedMilliseconds);
           });
        }

        /// <summary>
        /// 根据  汇总指令 判断  合并后的指令 指令状态
        /// 需要根据合并后的组合指令计算指令状态
        /// </summary>
        string GetCommStatus(StockCommandInfo comm, List<StockCommandInfo> info)
        {
            // Status for a merged row recomputed in OnDataChanged. Any abandoned "4" instruction
            // makes the whole group "4"; next, "7" applies when every other instruction is "3",
            // "5" or "6"; otherwise the summed quantities decide.
            if (info.FirstOrDefault(o => o.Command_status == "4") != null)
            {
                return "4";//废弃，一个废弃则全部废弃
            }
            if (info.FirstOrDefault(o => o.Command_status == "7") != null)//部分合同全部已成
            {
                // Example: statuses 7, 3, 6 give 3 - 1 = 2 others, both among 3/5/6, so "7";
                // statuses 7, 2 give 1 other and none matching, so the quantity rules run.
                if (info.Count() - info.Count(o => o.Command_status == "7") == info.Count(o => o.Command_status == "3" || o.Command_status == "5" || o.Command_status == "6"))
                {
                    return "7";
                }
            }
            // Quantity rules on the merged row, first match wins. Example with command 1000:
            // nothing ordered, executed or cancelled gives "1"; 400 ordered and none cancelled
            // "2"; 1000 ordered "3"; 300 cancelled "5"; 1000 cancelled "6".
            if (CalculateHelper.IsZero(comm.Order_qty) && CalculateHelper.IsZero(comm.ExecutionQty) && CalculateHelper.IsZero(comm.Cancel_qty))
            {
                return "1";
            }
            else if (comm.Order_qty > 0.000001 && comm.Command_qty > comm.Order_qty && CalculateHelper.IsZero(comm.Cancel_qty))
            {
                return "2";
            }
            else if (CalculateHelper.IsZero(comm.Command_qty - comm.Order_qty) && CalculateHelper.IsZero(comm.Cancel_qty))
            {
                return "3";
            }
            else if (!CalculateHelper.IsZero(comm.Cancel_qty) && comm.Cancel_qty < comm.Command_qty)
            {
                return "5";
            }
            else if (!CalculateHelper.IsZero(comm.Cancel_qty) && CalculateHelper.IsZero(comm.Command_qty - comm.Cancel_qty))
            {
                return "6";
            }
            else if (info.Count() == info.Count(o => o.Command_status == "10"))
            {
                // "10" applies only when every instruction is "10" and no quantity rule matched;
                // anything else falls back to "1".
                return "10";
            }
            return "1";
        }

        /// <summary>
        /// 如果只有一条指令的时候  指令状态通过实际指令状态 判断
        /// </summary>
        string GetCommStatus(StockCommandInfo comm, List<CommandData> info)
        {
            // Same rules applied to raw instruction data, used by GetInfo, with two differences:
            // the all-"10" test runs before the quantity rules, and the "1" rule does not look at
            // executed quantity.
            if (info.FirstOrDefault(o => o.CommandStatus == "4") != null)
            {
                return "4";
            }
            if (info.FirstOrDefault(o => o.CommandStatus == "7") != null)//部分合同全部已成
            {
                if (info.Count() - info.Count(o => o.CommandStatus == "7") == info.Count(o => o.CommandStatus == "3" || o.CommandStatus == "5" || o.CommandStatus == "6"))
                {
                    return "7";
                }
            }
            if (info.Count() == info.Count(o => o.CommandStatus == "10"))
            {
                return "10";
            }
            if (CalculateHelper.IsZero(comm.Order_qty) && CalculateHelper.IsZero(comm.Cancel_qty))
            {
                return "1";
            }
            else if (comm.Order_qty > 0.000001 && comm.Command_qty > comm.Order_qty && CalculateHelper.IsZero(comm.Cancel_qty))
            {
                return "2";
            }
            else if (CalculateHelper.IsZero(comm.Command_qty - comm.Order_qty) && CalculateHelper.IsZero(comm.Cancel_qty))
            {
                return "3";
            }
            else if (!CalculateHelper.IsZero(comm.Cancel_qty) && comm.Cancel_qty < comm.Command_qty)
            {
                return "5";
            }
            else if (!CalculateHelper.IsZero(comm.Cancel_qty) && CalculateHelper.IsZero(comm.Command_qty - comm.Cancel_qty))
            {
                return "6";
            }
            return "1";
        }

        /// <summary>
        /// Direction codes counted as buy for the split ratios of batch rows; any other code,
        /// including 0, lands in the callers' sell branch.
        /// </summary>
        private bool IsBuyDir(int command_dir)
        {
            switch (command_dir)
            {
                case 1:
                case 3:
                case 5:
                case 8:
                case 9:
                case 11:
                case 14:
                case 22:
                case 23:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs after each set of changes in OnDataChanged and refreshes the grid's aggregate
        /// values on the UI dispatcher.
        /// </summary>
        protected override void OnDataChanged(List<CommandData> dataList)
        {
            Dispatcher.BeginInvoke(() =>
            {
                ViewModelBase.UpdateAggregates(_gridView, PluginID, this);
            }, "OnDataChanged", 1085);
        }

        /// <summary>
        /// After the base status check the whole list is reloaded.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            GetInfo();
        }
        #endregion
        #region 过滤

        /// <summary>
        /// Narrows the instructions the base filter accepts to the ones GetInfo loads: CommOperWay
        /// not "79" and owned by the current operator.
        /// </summary>
        protected override bool Filter(CommandData data)
        {
            if (!base.Filter(data))
            {
                return false;
            }
            if (data.CommOperWay == "79")
            {
                return false;
            }
            if (data.CommOpor != DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no)
            {
                return false;
            }
            return true;
        }
        #endregion

        public override void UnInit()
        {
            // Stops the average price data center started in the constructor before the base
            // teardown runs.
            DataCenter.DC.CommandAvgPriceDC.Ins.StopRun();
            base.UnInit();
        }

        #region 收集
        private ICommand _collectCmd;

        /// <summary>
        /// The command is created on first read and reused afterwards.
        /// </summary>
        public ICommand CollectCmd
        {
            get
            {
                if (_collectCmd == null)
                {
                    _collectCmd = new DelegateCommand(CollectStockCodeCmd);
                }
                return _collectCmd;
            }
        }

        /// <summary>
        /// Sets the display flags for the current merge mode, then reloads the list. Example: batch
        /// mode gives ShowAllRatio false and ShowAvaPrice false; unmerged gives both true; product
        /// mode gives true and false.
        /// </summary>
        private void CollectStockCodeCmd()
        {
            if (IsCheckByCommBatchNo)
            {
                ShowAllRatio = false;
            }
            else
            {
                ShowAllRatio = true;
            }
            if (IsCheckByCommBatchNo || IsCheckByPdCode)
            {
                ShowAvaPrice = false;
            }
            else
            {
                ShowAvaPrice = true;
            }
            GetInfo();
        }
        #endregion
        #region 收集母批次ID
        private ICommand _collectBatchNoCmd;

        public ICommand CollectBatchNoCmd
        {
            get
            {
                if (_collectBatchNoCmd == null)
                {
                    _collectBatchNoCmd = new DelegateCommand(CollecBatchCmd);
                }
                return _collectBatchNoCmd;
            }
        }

        /// <summary>
        /// Same steps as CollectStockCodeCmd: display flags for the current mode, then a full
        /// reload.
        /// </summary>
        private void CollecBatchCmd()
        {
            if (IsCheckByCommBatchNo)
            {
                ShowAllRatio = false;
            }
            else
            {
                ShowAllRatio = true;
            }
            if (IsCheckByCommBatchNo || IsCheckByPdCode)
            {
                ShowAvaPrice = false;
            }
            else
            {
                ShowAvaPrice = true;
            }
            GetInfo();
        }
        #endregion

        /// <summary>
        /// Turns the selection into the individual instructions the right-click actions work on.
        /// </summary>
        private List<StockCommandInfo> GetSelectedDetailList()
        {
            List<StockCommandInfo> newOBCI_list = new List<StockCommandInfo>();

            if (IsCheckByPdCode || IsCheckByCommBatchNo)
            {
                // Merged rows are expanded through CommandidList into their RealCommandInfos
                // entries, and a row without a list contributes nothing. After a batch row is
                // updated in OnDataChanged, its list holds only ids on the row's security unless
                // the batch mixes securities.
                foreach (var sci_obj in SelectedInfoListEx)
                {
                    if (sci_obj.CommandidList != null)
                    {
                        foreach (var commid in sci_obj.CommandidList)
                        {
                            var data = RealCommandInfos.Where(p => p.Command_id == commid);
                            newOBCI_list.AddRange(data);
                        }
                    }
                }
            }
            else
            {
                // Unmerged rows are already individual instructions and are passed on as they are.
                newOBCI_list = SelectedInfoListEx.ToList();
            }
            return newOBCI_list;
        }

        #region 右键修改
        public override void DoModify()
        {
            // Modify, cancel, stop, stop-and-cancel and start each receive the expanded list from
            // GetSelectedDetailList, never a merged row.
            Modify(GetSelectedDetailList());
        }
        #endregion

        #region 右键取消
        public override void DoCancel()
        {
            Cancel(GetSelectedDetailList(), true);
        }
        #endregion

        #region 右键终止
        public override void DoStop()
        {
            Stop(GetSelectedDetailList());
        }
        #endregion

        #region 右键废单
        public override void DoStopAndCancel()
        {
            StopAndCancel(GetSelectedDetailList());
        }
        #endregion

        #region 右键启动
        public override void DoStart()
        {
            Start(GetSelectedDetailList());
        }
        #endregion
        #region TM0156添加指令备注信息OpenRemarkChangeCmd
        /// <summary>
        /// 打开备注修改界面
        /// </summary>
        private ICommand _openRemarkChangeCmd;

        /// <summary>
        /// 打开备注修改界面
        /// </summary>
        public ICommand OpenRemarkChangeCmd
        {
            get
            {
                if (_openRemarkChangeCmd == null)
                {
                    _openRemarkChangeCmd = new DelegateCommand<StockCommandInfo>(DoOpenRemarkChangeCmd);
                }
                return _openRemarkChangeCmd;
            }
        }

        /// <summary>
        /// 打开指令备注界面
        /// </summary>
        private void DoOpenRemarkChangeCmd(StockCommandInfo sci_obj)
        {
            // The summary instruction is found by the clicked row's executor and batch number; a
            // row without one opens no dialog.
            StockCommandSumInfoModel sumInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockCommandSumInfo().FirstOrDefault(o => { return sci_obj.Command_executor == o.Command_executor && sci_obj.Batch_no == o.Batch_no; });
            if (sumInfo == null)
            {
                return;
            }
            var sci_obj_need = new StockCommandSumInfo(sumInfo);
            if (sci_obj_need == null)
            {
                return;
            }
            var dataContext = new DlgRemarkInfoAppendViewModel(sci_obj_need.Remark_Info);
            var result = ShowDialog<DlgRemarkInfoAppendView>(dataContext);
            // Only an accepted dialog changes anything.
            if (result.HasValue && result.Value == true)
            {
                // The old remark is kept so it can be restored if any send fails.
                string remarkInfo = sci_obj_need.Remark_Info;
                // The appended entry is the current user name, the date as yyyyMMdd, the typed
                // text, a semicolon and a newline; blank input appends nothing.
                string temp = string.IsNullOrWhiteSpace(dataContext.RemarkInfoAppend) ? "" : Commom.ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + dataContext.RemarkInfoAppend + ";" + Environment.NewLine;
                if (string.IsNullOrWhiteSpace(sci_obj_need.Remark_Info))
                {
                    sci_obj_need.Remark_Info = "";
                }
                sci_obj_need.Remark_Info = sci_obj_need.Remark_Info + (string.IsNullOrWhiteSpace(temp) ? "" : temp);
                // Every instruction with the same executor and batch receives the new remark, and
                // the summary itself is sent as well below.
                var commandInfos = DataCenter.DC.CommandDC.Secu.FindAll(o => sci_obj_need.Command_executor == o.CommExecutor && sci_obj_need.Batch_no == o.BatchNo);
                int allcount = 0;
                int success = 0;
                // Runs after each reply but acts only once all commandInfos.Count + 1 replies have
                // arrived. Example: 3 instructions mean 4 replies; if only 3 succeed, the summary
                // object's remark is set back to the old text and the attempt is logged.
                Action doSuccess = () =>
                {
                    if (allcount != commandInfos.Count + 1)
                    {
                        return;
                    }
                    if (allcount != success)
                    {
                        sci_obj_need.Remark_Info = remarkInfo;
                        LogHelper.Logger.Debug(string.Format("指令备注修改:[{0}][{1}]{2}", commandInfos.Count, sci_obj_need.Batch_no, sci_obj_need.Remark_Info));
                    }
                };
                for (int x = 0; x < commandInfos.Count; x++)
                {
                    // Each instruction is sent through a new wrapper that carries the combined
                    // remark and a sending message.
                    var buffer = new StockCommandInfo(commandInfos[x]);
                    buffer.Remark_Info = sci_obj_need.Remark_Info;
                    buffer.CommandMsg = "指令修改发送中";
                    buffer.DoModifyRemark((s, o) =>
                    {
                        if (s) success++;
                        allcount++;
                        doSuccess();
                    });
                }
                // The summary's own modify reply is the extra one that doSuccess counts on top of
                // the instructions.
                sci_obj_need.DoModify((s, o) =>
                {
                    if (s) success++;
                    allcount++;
                    doSuccess();
                });
            }
        }
        #endregion
    }
}
