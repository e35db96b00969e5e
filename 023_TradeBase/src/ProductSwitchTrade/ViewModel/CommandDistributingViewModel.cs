/*
 * Drives a window that splits a rebalancing plan into per-account trade instructions, sends them,
 * and exports them to Excel. The constructor stores the policy parameters and rows, then fills the
 * allocation-type list. Picking the first allocation type queues a distribution, so the split rows
 * appear shortly after construction. Calculate, send and export all first copy the on-screen
 * choices (end date and time, executor, allocation type, OTC filter) into the shared PolicyParam.
 * Sending takes one of two paths: normal stock commands or switch requests. Both report back
 * through callbacks that update shared success and failure counters and each row's send status.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchTrade.Center;
using TradeBase.ProductSwitchTrade.EventArg;


namespace TradeBase.ProductSwitchTrade.ViewModel
{
    public class CommandDistributingViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Shared policy parameters that GetParam overwrites from the UI before every distribution
        /// or send; the same instance is passed to every PdSwitchModel call.
        /// </summary>
        private PolicyParam param;
        private string _volumeUnit;
        private bool _filterOTC;
        private bool _isAssociatedModification;
        private ObservableCollection<DateTime> blackoutDates;
        /// <summary>
        /// Helper that builds the operator list, distributes rows across accounts, and turns split
        /// rows into commands or switch requests.
        /// </summary>
        private PdSwitchModel Model = new PdSwitchModel();
        private OperatorInfoModel _operatorInfo;
        private DateTime commandEndDate;
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        /// <summary>
        /// Starts visible only when the configuration requires an executor on commands;
        /// SelectionChanged passes this value on when building the operator list.
        /// </summary>
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;
        private OrderQtyTypeInfo _allotTypeInfo;
        private ObservableCollection<OrderQtyTypeInfo> _allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private ObservableCollection<ProductSwitchInfo> _unDealInfos;
        private ObservableCollection<ProductSwitchInfo> _selectedUnDealInfos = new ObservableCollection<ProductSwitchInfo>();
        private ObservableCollection<ProductSwitchInfo> _dealInfos = new ObservableCollection<ProductSwitchInfo>();
        private ObservableCollection<ProductSwitchInfo> _selectedDealInfos = new ObservableCollection<ProductSwitchInfo>();
        private ICommand _selectionChangedCommand;
        private ICommand _doCommand;
        /// <summary>
        /// Counters shared between DoOk and the asynchronous callbacks; DoOk resets them before
        /// each send so the final alert compares against the current batch only.
        /// </summary>
        private int totalCommandCount;
        private int SucessCount;
        private int FaildCount;
        #endregion

        #region Construct

        public CommandDistributingViewModel(PolicyParam param, List<ProductSwitchInfo> infos, string volumeUnit)
        {
            // Two separate collections over the same items, so every pending row starts out
            // selected; SelectedUnDealInfos must be set before init, because the allocation-type
            // change in init checks it.
            UnDealInfos = new ObservableCollection<ProductSwitchInfo>(infos);
            SelectedUnDealInfos = new ObservableCollection<ProductSwitchInfo>(infos);
            this.param = param;
            _volumeUnit = volumeUnit;
            // Runs after param is assigned, since init reads AccountDimension and AccountGroupType
            // from it.
            init();
        }
        #endregion

        #region Property
        public bool FilterOTC
        {
            get { return _filterOTC; }
            set
            {
                SetProperty(ref _filterOTC, value, "FilterOTC");
            }
        }

        /// <summary>
        /// Defaults to true, so DoOk takes the normal stock command path unless the user switches
        /// to switch requests.
        /// </summary>
        private bool _isOrderNomalCmd = true;
        public bool IsOrderNomalCmd
        {
            get { return _isOrderNomalCmd; }
            set
            {
                SetProperty(ref _isOrderNomalCmd, value, "IsOrderNomalCmd");
            }
        }

        public bool IsAssociatedModification
        {
            get { return _isAssociatedModification; }
            set
            {
                SetProperty(ref _isAssociatedModification, value, "IsAssociatedModification");
            }
        }

        public ObservableCollection<DateTime> BlackoutDates
        {
            get
            {
                // A null backing field yields a fresh empty collection on each read without
                // storing it, so the field stays null until the setter runs.
                if (blackoutDates == null)
                {
                    return new ObservableCollection<DateTime>();
                }
                return blackoutDates;
            }
            set
            {
                SetProperty(ref blackoutDates, value, "BlackoutDates");
            }
        }
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {
                SetProperty(ref _operatorInfo, value, "OperatorInfo");
            }
        }
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set
            {
                SetProperty(ref operatorInfos, value, "OperatorInfos");
            }
        }
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                SetProperty(ref commandEndDate, value, "CommandEndDate");
            }
        }

        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set { SetProperty(ref isOperatorVisiable, value, "IsOperatorVisiable"); }
        }

        public OrderQtyTypeInfo AllotTypeInfo
        {
            get { return _allotTypeInfo; }
            set
            {
                // SetProperty reports whether the value actually changed, and that decides whether
                // the allocation is recalculated.
                var isChanged = SetProperty(ref _allotTypeInfo, value, "AllotTypeInfo");
                OnAllotTypeInfoChanged(isChanged, value);
            }
        }
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            get { return _allotTypeInfos; }
            set
            {
                SetProperty(ref _allotTypeInfos, value, "AllotTypeInfos");
            }
        }
        public ObservableCollection<ProductSwitchInfo> UnDealInfos
        {
            get { return _unDealInfos; }
            set
            {
                SetProperty(ref _unDealInfos, value, "UnDealInfos");
            }
        }
        public ObservableCollection<ProductSwitchInfo> SelectedUnDealInfos
        {
            get { return _selectedUnDealInfos; }
            set
            {
                SetProperty(ref _selectedUnDealInfos, value, "SelectedUnDealInfos");
            }
        }
        public ObservableCollection<ProductSwitchInfo> DealInfos
        {
            get { return _dealInfos; }
            set
            {
                SetProperty(ref _dealInfos, value, "DealInfos");
            }
        }
        public ObservableCollection<ProductSwitchInfo> SelectedDealInfos
        {
            get { return _selectedDealInfos; }
            set
            {
                SetProperty(ref _selectedDealInfos, value, "SelectedDealInfos");
            }
        }

        #endregion

        #region Command

        public ICommand SelectionChangedCommand
        {
            get
            {
                if (_selectionChangedCommand == null)
                {
                    _selectionChangedCommand = new DelegateCommand(SelectionChanged);
                }
                return _selectionChangedCommand;
            }
        }

        private void SelectionChanged()
        {
            // Builds executor choices from the currently selected split rows; a null result leaves
            // the previous list and choice untouched.
            List<OperatorInfoModel> models = Model.GetOperatorInfoModels(SelectedDealInfos.ToList(), IsOperatorVisiable);
            if (models != null)
            {
                OperatorInfos = new ObservableCollection<OperatorInfoModel>(models);
                // Selects the first executor by default, because DoOk refuses to send while
                // OperatorInfo is null.
                OperatorInfo = operatorInfos.FirstOrDefault();
            }
        }

        public ICommand DoCommand
        {
            get
            {
                if (_doCommand == null)
                {
                    _doCommand = new DelegateCommand(DoOk);
                }
                return _doCommand;
            }
        }
        private void DoOk()
        {
            // Stops before building anything when param or the executor is missing; on success the
            // UI values have already been copied into param.
            if (!GetCommandParam())
            {
                return;
            }
            if (IsOrderNomalCmd)
            {
                var command = Model.GetCommandInfos(SelectedDealInfos.ToList(), param, _volumeUnit);
                // Only commands with a positive quantity count toward the total, so the final
                // alert fires once exactly those callbacks have returned; for example, 4 commands
                // with one zero quantity give a total of 3.
                totalCommandCount = command == null ? 0 : command.Where(p => p.Command_qty > 0).Count();
                SucessCount = FaildCount = 0;
                if (totalCommandCount == 0)
                {
                    Alert("可发送指令数量为0!");
                    return;
                }
                // Every command is logged, but only positive quantities are sent; each send
                // reports back through AfterCommand.
                foreach (var item in command)
                {
                    AddDoCommandLog(item);
                    if (item.Command_qty > 0)
                    {
                        item.DoCommand(AfterCommand);
                    }
                }
            }
            else
            {
                // Every request counts toward the total here, because SendSwtichCommand sends all
                // of them without a quantity filter.
                var requests = Model.GetSwitchCommandInofs(SelectedDealInfos.ToList(), param);
                totalCommandCount = requests.Count;
                SucessCount = FaildCount = 0;
                if (totalCommandCount == 0)
                {
                    Alert("可发送指令数量为0!");
                    return;
                }
                SendSwtichCommand(requests);
            }
        }

        /// <summary>
        /// Both branches log the same sixteen fields and differ only in the message text; the
        /// second branch covers zero as well as negative quantities.
        /// </summary>
        private void AddDoCommandLog(WELVAVEX.Client.TradingInfo.StockCommandInfo command)
        {
            if (command.Command_qty > 0)
            {
                LogHelper.Logger.Debug(string.Format("{0}" +"产品调仓普通指令下达" + ",账户:{1},市场:{2},证券代码:{3},指令方向:{4},指令数量:{5}," +
                                                 "指令限价:{6},指令实际限价:{7},指令执行人:{8},指令金额:{9},指令开始日期:{10},指令结束日期:{11}," +
                                                 "指令开始时间:{12},指令结束时间:{13},指令批号:{14},组合代码:{15}", command.Command_oper_way,
                    command.Product_No + "_" + command.AssetAccoNo + "_" + command.Exch_group_No, command.Exchange_no, command.StockCode,
                    command.Command_dir, command.Command_qty, command.Limit_price, command.LimitActualPrice, command.Command_executor,
                    command.Command_amt, command.Command_begin_date, command.Command_end_date, command.Command_begin_time, command.Command_end_time,
                    command.Batch_no, command.ComboCode));
            }
            else
            {
                LogHelper.Logger.Debug(string.Format("{0}"+  "产品调仓普通指令下达过滤 指令数量<0" + ",账户:{1},市场:{2},证券代码:{3},指令方向:{4},指令数量:{5}," +
                                                 "指令限价:{6},指令实际限价:{7},指令执行人:{8},指令金额:{9},指令开始日期:{10},指令结束日期:{11}," +
                                                 "指令开始时间:{12},指令结束时间:{13},指令批号:{14},组合代码:{15}", command.Command_oper_way,
                    command.Product_No + "_" + command.AssetAccoNo + "_" + command.Exch_group_No, command.Exchange_no, command.StockCode,
                    command.Command_dir, command.Command_qty, command.Limit_price, command.LimitActualPrice, command.Command_executor,
                    command.Command_amt, command.Command_begin_date, command.Command_end_date, command.Command_begin_time, command.Command_end_time,
                    command.Batch_no, command.ComboCode));
            }
        }

        private void SendSwtichCommand(List<WELVAVEX.Client.Contract.NewRequest.RequesttdsecuL_3_8> requests)
        {
            foreach (var req in requests)
            {
                // Each request runs asynchronously with 10000 as the last argument, and the
                // callback updates the counters, row statuses and the final alert.
                CommServiceHelper.Ins[Channel.Active].AsyncExecute(req, (result) =>
                 {
                     // The match is evaluated lazily against SelectedDealInfos at callback time; a
                     // request ties back to rows by group, asset account and product, with its
                     // remark text compared to the row direction's string form.
                     var model = SelectedDealInfos == null ? null
                     : SelectedDealInfos.Where(p => p.ExchGroupNo == req.exch_group_no && p.AssetAccoNo == req.asset_acco_no
                     && p.ProductNo == req.pd_no && req.comm_remark_info == p.Dir.ToString());
                     if (result.IsSuccess)
                     {

                         SucessCount++;
                         if (model != null && model.Count() > 0)
                         {
                             foreach (var item in model)
                             {
                                 item.SendStatus = "发送成功";
                             }
                         }

                     }
                     else
                     {

                         MessageLogCenter.Instance.AddErrorMessage(result.ErrorInfo);
                         FaildCount++;
                         if (model != null && model.Count() > 0)
                         {
                             foreach (var item in model)
                             {
                                 item.SendStatus = "发送失败";
                             }
                         }
                     }
                     // Only the callback that completes the batch reaches an alert, for example
                     // total 3 with results success, failure, success ends at 2 + 1 = 3 and shows
                     // the partial message; with total 2 and two failures the failure message
                     // shows after the second.
                     if (SucessCount == totalCommandCount)
                     {
                         // The callback may not run on the UI thread, so the alert is queued on
                         // the dispatcher.
                         Dispatcher.BeginInvoke(new Action(() => Alert("指令下达成功")));
                     }
                     else if (SucessCount > 0 && (SucessCount + FaildCount) == totalCommandCount)
                     {
                         Dispatcher.BeginInvoke(new Action(() => Alert("部分指令下达成功")));
                     }
                     else if (FaildCount == totalCommandCount)
                     {
                         Dispatcher.BeginInvoke(new Action(() => Alert("指令下达失败")));
                     }
                 }, 10000);
            }
        }

        private void AfterCommand(bool isSucess, object obj)
        {
            // The callback gets the sent command as object; a row is updated only when the cast
            // succeeds.
            var command = obj as WELVAVEX.Client.TradingInfo.StockCommandInfo;
            if (command != null)
            {
                // Matches on product, group, account, security code, direction and send id, so
                // only the row that produced this command gets the status.
                var model = SelectedDealInfos.FirstOrDefault(p =>
                                                    p.ProductNo == command.Product_No
                                                    && p.ExchGroupNo == command.Exch_group_No
                                                    && p.AssetAccoNo == command.AssetAccoNo
                                                    && p.CodeNo == command.StockCodeNo
                                                    && p.Dir == command.Command_dir
                                                    && p.SendId == command.sendId);
                if (model != null)
                {
                    model.SendStatus = isSucess ? "发送成功" : "发送失败";
                }
            }
            if (isSucess)
            {
                SucessCount++;
            }
            else
            {
                FaildCount++;
                WELVAVEX.Client.TradingInfo.StockCommandInfo stockCommand = command as WELVAVEX.Client.TradingInfo.StockCommandInfo;
                if (stockCommand != null)
                {
                    MessageLogCenter.Instance.AddErrorMessage(stockCommand.CommandMsg);
                }
            }
            // Same completion rules as the switch-request path; the counters are shared with that
            // path and reset by DoOk before either runs.
            if (SucessCount == totalCommandCount)
            {
                Dispatcher.BeginInvoke(new Action(() => Alert("指令下达成功")));
            }
            else if (SucessCount > 0 && (SucessCount + FaildCount) == totalCommandCount)
            {
                Dispatcher.BeginInvoke(new Action(() => Alert("部分指令下达成功")));
            }
            else if (FaildCount == totalCommandCount)
            {
                Dispatcher.BeginInvoke(new Action(() => Alert("指令下达失败" + command.CommandMsg)));
            }
        }
        private bool GetCommandParam()
        {
            // A null param means the window was opened without allocation parameters, and the user
            // is told to reopen it.
            if (param == null)
            {
                Alert("获取分配参数错误，请重新打开分配界面！");
                return false;
            }
            if (OperatorInfo == null)
            {
                Alert("请选择指令执行人！");
                return false;
            }
            GetParam();
            return true;
        }
        private void GetParam()
        {
            
            // In a PB system the end date is the operator's init date and the date picker is
            // ignored; otherwise the picker date is stored as a yyyyMMdd integer.
            param.Command_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd"));
            // The time part is always taken from the picker, for example 17:00:00 becomes 170000.
            param.Command_end_time = int.Parse(CommandEndDate.ToString("HHmmss"));
            param.Command_operator = OperatorInfo == null ? 0 : OperatorInfo.OperatorNo;
            // Without a selected allocation type, it falls back to type 1, the first entry added
            // in AllotTypeInfosInit.
            param.DistType = AllotTypeInfo == null ? 1 : AllotTypeInfo.Qty_type;
            param.DistTypeName = AllotTypeInfo == null ? "平均分配" : AllotTypeInfo.Name_type;
            param.FilterOTC = FilterOTC;
        }

        private ICommand _calcCommand;
        public ICommand CalcCommand
        {
            get
            {
                if (_calcCommand == null)
                {
                    _calcCommand = new DelegateCommand(CommandDistribution);
                }
                return _calcCommand;
            }
        }
        private void CommandDistribution()
        {
            // Copies the current UI choices into param before the split, so a recalculation uses
            // the latest end date, executor, allocation type and OTC filter.
            GetParam();
            if (SelectedUnDealInfos == null)
            {
                Alert("请选中待分配指令再操作");
                return;
            }
            var usedInfos = SelectedUnDealInfos.ToList();
            // The distributed rows replace DealInfos as a new collection, so any earlier split is
            // discarded.
            var usingInfos = Model.DistributeCommand(usedInfos, param);
            foreach (var p in usingInfos)
            {
                // Each new row reports remark edits here, so with linked modification on, one edit
                // can be pushed to all rows.
                p.OnReMarkInfoChanged += ReMarkInfoChanged;
            }
            DealInfos = new ObservableCollection<ProductSwitchInfo>(usingInfos);
            SelectedGrid();
        }

        /// <summary>
        /// When linked modification is on, the edited remark is copied to every split row, the
        /// sender included.
        /// </summary>
        private void ReMarkInfoChanged(string value)
        {
            if (IsAssociatedModification)
            {
                foreach (ProductSwitchInfo item in DealInfos)
                {
                    item.SetReMarkInfo(value);
                }
            }
        }

        private void SelectedGrid()
        {
            // Publishes an empty event after DealInfos is replaced, so subscribers can react to
            // the new split.
            this.EventAggregator.GetEvent<PubSubEvent<DistributeSelectEventArg>>().Publish(new DistributeSelectEventArg());
        }

        private ICommand _doExportCommand;
        public ICommand DoExportCommand
        {
            get
            {
                if (_doExportCommand == null)
                {
                    _doExportCommand = new DelegateCommand(ExportCommand);
                }
                return _doExportCommand;
            }
        }
        private void ExportCommand()
        {
            List<ProductSwitchInfo> list = new List<ProductSwitchInfo>();
            // Only selected rows with a positive quantity contribute, and each row may expand into
            // several exported command rows through GetCommands.
            foreach (var item in SelectedDealInfos)
            {
                if (item.Qty > 0)
                {
                    var commands = item.GetCommands();
                    if (commands != null && commands.Count() > 0)
                    {
                        list.AddRange(commands);
                    }
                }
            }
            if (list.Count == 0)
            {
                Alert("暂无可导出数据，请生成后再导出");
                return;
            }
            string directory = "";
            // Reuses the last export folder from configuration, but only when it still exists;
            // otherwise the dialog starts with an empty initial directory.
            string dbPath = ConfigCenter.Instance.GetConfigStr(configtype, "outport_path");//加载excel文件的路径  
            if (Directory.Exists(dbPath))
            {
                directory = dbPath;
            }
            string Path = "";
            System.Windows.Forms.SaveFileDialog ofd = new System.Windows.Forms.SaveFileDialog();
            ofd.Filter = "Excel Files (*.xls,*.xlsm,*.xlsx)|*.xls;*xlsm;*xlsx";
            ofd.InitialDirectory = directory;
            ofd.DefaultExt = "xlsx";
            // Cancelling clears the busy flag and writes nothing.
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                base.IsBusy = false;
                return;
            }
            Path = ofd.FileName;
            DataTable dt = new DataTable("Command");
            dt.Columns.Add(new DataColumn("产品名称", typeof(string)));
            dt.Columns.Add(new DataColumn("资产账户名称", typeof(string)));
            dt.Columns.Add(new DataColumn("证券代码", typeof(string)));
            dt.Columns.Add(new DataColumn("指令数量", typeof(double)));
            dt.Columns.Add(new DataColumn("方向", typeof(string)));
            dt.Columns.Add(new DataColumn("指令价格", typeof(string)));
            dt.Columns.Add(new DataColumn("指令金额(CNY)", typeof(string)));
            dt.Columns.Add(new DataColumn("市场", typeof(string)));
            dt.Columns.Add(new DataColumn("交易币种", typeof(string)));
            dt.Columns.Add(new DataColumn("备注信息", typeof(string)));
            dt.Columns.Add(new DataColumn("参与集合竞价", typeof(string)));
            foreach (var item in list)
            {
                DataRow dr = dt.NewRow();
                dr["产品名称"] = item.ProductName;
                dr["资产账户名称"] = item.AssetAccoName;
                dr["证券代码"] = item.StockCode;
                dr["指令数量"] = item.Qty;
                // Direction 1 is exported as buy and any other value as sell.
                dr["方向"] = item.Dir == 1 ? "买入" : "卖出";
                // The price comes from the parameters held by ProductSwitchCenter rather than from
                // this window's param, formatted to three decimals.
                dr["指令价格"] = string.Format("{0:N3}", PdSwitchModel.GetPriceByType(item, ProductSwitchCenter.GetInstance().GetParam()));
                dr["指令金额(CNY)"] = string.Format("{0:N3}", item.Amt);
                dr["市场"] = item.ExchangeName;
                dr["交易币种"] = item.CurrencyType;
                dr["备注信息"] = item.ReMarkInfo;
                // An IsOpen value of 0 is exported as taking part in the call auction.
                dr["参与集合竞价"] = ProductSwitchCenter.GetInstance().GetParam().IsOpen == 0 ? "是" : "否";
                dt.Rows.Add(dr);
            }
            int result = 0;
            string fileName = Path; //保存的最终路径  
            using (ExcelHelper helper = new ExcelHelper(Path))
            {
                try
                {
                    result = helper.DataTableToExcel(dt, "指令导出", true);
                }
                catch (Exception ex)
                {
                    Alert("导出失败" + ex.Message);
                }
            }
            // The returned count is treated as one more than the data rows written, for example 6
            // is reported as 5 rows; an exception leaves it at 0, so the generic failure alert
            // follows the exception alert.
            if (result > 1)
            {
                Alert("文件导出成功，共导出" + (result - 1) + "条数据");
            }
            else
            {
                Alert("文件导出失败，请联系系统管理员帮助解决");
            }

            // The chosen folder is saved for the next export whether or not the write succeeded.
            string path = System.IO.Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(path))
            {
                ConfigCenter.Instance.SetConfigStr(configtype, "outport_path", path);
            }
        }

        #endregion

        #region Method
        private ConfigType configtype = ConfigType.ProductRebalancingTrade;
        private void init()
        {
            var initdate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            // InitDate is read as a yyyyMMdd number and split into year, month and day, and the
            // default end time is 17:00:00; this needs at least eight digits.
            CommandEndDate = new DateTime(int.Parse(initdate.Substring(0, 4)), int.Parse(initdate.Substring(4, 2)), int.Parse(initdate.Substring(6, 2)), 17, 0, 0);
            AllotTypeInfosInit();
            // For account dimension 1, the pending rows are shown as split rows at once and the
            // executor list is built from them.
            if (param.AccountDimension == 1)
            {
                DealInfos = new ObservableCollection<ProductSwitchInfo>(UnDealInfos);
                SelectionChanged();
            }
        }

        private void AllotTypeInfosInit()
        {
            List<OrderQtyTypeInfo> lst = new List<OrderQtyTypeInfo>();
            lst.Add(new OrderQtyTypeInfo("平均分配", 1));
            // The account-weight type is offered only when the account group type is non-zero.
            if (param.AccountGroupType != 0)
            {
                lst.Add(new OrderQtyTypeInfo("账户权重", 2));
            }
            lst.Add(new OrderQtyTypeInfo("净值权重", 3));
            lst.Add(new OrderQtyTypeInfo("持仓权重", 4));
            lst.Add(new OrderQtyTypeInfo("期初权重", 5));
            lst.Add(new OrderQtyTypeInfo("可用权重", 6));
            // SystemFunctionCenter filters the candidate types, and the first remaining one is
            // selected; this runs the change handler, which may queue a distribution.
            lst = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetVaildList(lst);
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(lst);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
        }
        private void OnAllotTypeInfoChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            if (isChanged)
            {
                // Recalculates only on a real change and only when there are selected pending rows
                // to distribute.
                if (SelectedUnDealInfos != null && SelectedUnDealInfos.Count > 0)
                {
                    // BeginInvoke defers the distribution, so during construction it runs after
                    // the constructor returns and replaces any DealInfos set by init.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CommandDistribution();
                    }));
                }
            }
        }

        #endregion

    }
}
