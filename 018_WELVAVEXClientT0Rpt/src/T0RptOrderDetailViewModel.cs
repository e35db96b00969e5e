/*
 * Builds the filter choices for an order-detail report (accounts, exchanges, date presets, stock),
 * runs the query the user asks for, and fills a sortable grid with the results. DoQuery checks the
 * date range, then sends one paged request for today or a run of one-day paged requests for past
 * dates. Each response arrives in a callback that adds resolved names to a shared scratch list and
 * either sends the next page or day, or publishes the sorted list into Infos. The date preset
 * flags and BeginDate/EndDate keep each other in step through DateCompare, and IsBusy blocks a new
 * query until the current chain ends.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Framework.Attribute;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo.DataObject;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.DataCenter.Framework;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Model;


namespace WELVAVEX.Client.T0Rpt
{
    /// <summary>
    /// Bindable state for the order-detail report window: the filter lists and selections, the date
    /// preset flags, the grid commands, and the result collection that is filled by the request
    /// callbacks.
    /// </summary>
    class T0RptOrderDetailViewModel : LDWindowViewModel
    {
        #region binding
        RadGridView gridView;
        ICommand customColumnsCommand;
        /// <summary>
        /// Keys for the five date presets, in order: today, last trading day, week, month and three
        /// months. Each key is the begin date and end date in yyyyMMdd joined into one 16-character
        /// string, so DateCompare can find the preset that matches the current range with a single
        /// lookup.
        /// </summary>
        List<string> dateTimeList = new List<string>();
        public T0RptOrderDetailViewModel()
        {
            
            // The grid font size is read from the grid field settings under "t0_fontsize" and
            // falls back to 13 when no value is stored.
            FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.VM_GRIDFIELDSET, "t0_fontsize", 13);
            // When system parameters change, SetSysParam reads the font size again so an open
            // window picks up the new value.
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(this.SetSysParam);
            Init();
        }
        void SetSysParam(Object obj)
        {
            FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.VM_GRIDFIELDSET, "t0_fontsize", 13);
        }

        /// <summary>
        /// Fills the preset keys before it sets any date, because the BeginDate and EndDate setters
        /// call DateCompare, which reads and may overwrite dateTimeList[1]. With an empty list that
        /// write would be out of range. Calling Init a second time appends five more keys; the
        /// account and exchange lists are rebuilt.
        /// </summary>
        public void Init()
        {
            this.ClearSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
            crossButtonVisibility = Visibility.Hidden;
            // Key 0 covers today only, so the same date appears twice in the key.
            dateTimeList.Add(System.DateTime.Today.ToString("yyyyMMdd") + System.DateTime.Today.ToString("yyyyMMdd"));
            bool isLastTradingDay = false;
            // The last trading day comes back as an int in yyyyMMdd form, and ToString turns it
            // straight into a key half. If the value is 0, key 1 becomes "00" and can never match
            // a real range.
            var lastTradingDayInt = ConfigCenter.Instance.GetLastTradingDay(ref isLastTradingDay);
            string lastTradingDay = lastTradingDayInt.ToString();
            dateTimeList.Add(lastTradingDay + lastTradingDay);
            // Keys 2 to 4 use the same ranges that the IsSelectWeek, IsSelectMonth and
            // IsSelectThreeM setters apply: begin 7 days, 1 month or 3 months back, each ending
            // yesterday. The keys are fixed when Init runs.
            dateTimeList.Add(DateTime.Now.AddDays(-7).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-1).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-3).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            // Setting the flag to false while it is already false does nothing. BeginDate = Today
            // then runs DateCompare with EndDate still at its default value, which matches no key
            // and sets IsSelectOther. EndDate = Today then matches key 0, so IsSelectToday becomes
            // true and the window opens on the today preset.
            IsSelectToday = false;
            BeginDate = System.DateTime.Today;
            EndDate = System.DateTime.Today;

            AccountInfos.Clear();

            // The first entry has only a display name, so its Product_No and Exch_group_No keep
            // whatever values a new AccountInfoViewModel holds. Those values are sent when this
            // entry is selected.
            AccountInfoViewModel accountModel0 = new AccountInfoViewModel();
            accountModel0.Product_Name = "全部";
            AccountInfos.Add(accountModel0);
            var list = new List<AccountModel>();
            var accountInfoList = new List<AccountModel>();
            var stockAccountInfoList = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            accountInfoList = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
            // Stock accounts and other accounts are each grouped by exchange group, company,
            // product and names. CoNo is part of the group key but is left out of the projection,
            // so groups that differ only by company give entries that look the same.
            var temp = stockAccountInfoList.GroupBy(l => new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name }).Select(g => new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name });
            var temp1 = accountInfoList.GroupBy(l => new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name }).Select(g => new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name });
            // Entries from the stock accounts are added without any duplicate check.
            foreach (var item in temp)
            {
                AccountInfoViewModel accountModel = new AccountInfoViewModel();
                accountModel.Exch_group_No = item.Exch_group_No;
                accountModel.ExchGroupName = item.ExchGroupName;
                accountModel.Product_Name = item.Product_Name;
                accountModel.Product_No = item.Product_No;
                AccountInfos.Add(accountModel);
            }
            foreach (var item in temp1)
            {
                // An account from the second source is added only if no entry with the same
                // product number and exchange group number is already in the list. Stock-account
                // entries therefore win when both sources have the pair.
                if (AccountInfos.FirstOrDefault(o => (o.Product_No == item.Product_No && o.Exch_group_No == item.Exch_group_No)) == null)
                {
                    AccountInfoViewModel accountModel = new AccountInfoViewModel();
                    accountModel.Exch_group_No = item.Exch_group_No;
                    accountModel.ExchGroupName = item.ExchGroupName;
                    accountModel.Product_Name = item.Product_Name;
                    accountModel.Product_No = item.Product_No;

                    AccountInfos.Add(accountModel);
                }

            }
            // Selects the first entry, the catch-all added above.
            AccountInfo = AccountInfos.FirstOrDefault();


            // Exchange filter options. Each ParamValue is sent as exch_no_str in both query
            // requests. The first entry has an empty value and is the default selection.
            StockExchange = new ObservableCollection<ParamNameValue>();

            ParamNameValue item0 = new ParamNameValue("全部", "", 0);
            StockExchange.Add(item0);
            ParamNameValue item1 = new ParamNameValue("上海证券交易所", "1", 1);
            StockExchange.Add(item1);
            ParamNameValue item2 = new ParamNameValue("深圳证券交易所", "2", 2);
            StockExchange.Add(item2);
            ParamNameValue item3 = new ParamNameValue("沪港通证券交易所", "3", 3);
            StockExchange.Add(item3);
            ParamNameValue item4 = new ParamNameValue("深港通证券交易所", "4", 4);
            StockExchange.Add(item4);
            ParamNameValue item5 = new ParamNameValue("中国金融期货交易所", "11", 11);
            StockExchange.Add(item5);
            ParamNameValue item6 = new ParamNameValue("上海商品期货交易所", "12", 12);
            StockExchange.Add(item6);
            ParamNameValue item7 = new ParamNameValue("大连商品期货交易所", "13", 13);
            StockExchange.Add(item7);
            ParamNameValue item8 = new ParamNameValue("郑州商品期货交易所", "14", 14);
            StockExchange.Add(item8);
            Exchange = StockExchange.FirstOrDefault();
        }

        /// <summary>
        /// Must be called before CustomColumnsCommand or ExportDataCommand runs, because both use
        /// gridView. InitGridField applies the column settings stored under the
        /// "T0RptOrderDetailView" key.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("T0RptOrderDetailView", this.gridView);
        }

        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(this.DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // The column settings dialog works on the same grid under the same key that
            // SetRadGridView used to load the layout.
            var vm = new GridParamDlgViewModel("T0RptOrderDetailView", this.gridView, null);
            this.ShowDialog<GridParamDlgView>(vm, null);
        }
        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }
        private void ExportData()
        {
            // Exports whatever the bound grid currently shows.
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }

    
        /// <summary>
        /// 清空选择
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// 执行清空选择命令。
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Setting the selection to null also hides the clear button through the
            // SelectedStockModel setter. With no selection, both queries send stock_code_no as 0.
            SelectedStockModel = null;
            CodeText = "";
        }
        private Visibility crossButtonVisibility;
        /// <summary>
        /// 叉子的显隐属性
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get
            {
                return crossButtonVisibility;
            }

            set
            {
                SetProperty(ref crossButtonVisibility, value);
            }
        }

        StockCodeInfo selectedstockModel;
        /// <summary>
        /// 已选择的条目
        /// </summary>
        public StockCodeInfo SelectedStockModel
        {
            get
            {
                return selectedstockModel;
            }
            set
            {
                // Returning early when the value is unchanged skips the visibility update.
                if (selectedstockModel == value)
                {
                    return;
                }
                SetProperty(ref selectedstockModel, value);
                // The clear button is shown only while a stock is selected.
                if (value != null)
                {
                    CrossButtonVisibility = Visibility.Visible;
                }
                else
                {
                    CrossButtonVisibility = Visibility.Hidden;
                }
            }
        }
        string codeText;
        public string CodeText
        {
            get { return codeText; }
            set
            {
                SetProperty(ref codeText, value);
            }
        }

        bool isSelectToday;
        public bool IsSelectToday
        {
            get { return isSelectToday; }
            set
            {
                // The inequality check ends the loop with DateCompare: when the new dates lead
                // DateCompare to set this flag to true again, the flag already holds that value,
                // so nothing runs a second time.
                if (isSelectToday != value)
                {
                    SetProperty(ref isSelectToday, value);
                    if (value)
                    {
                        // Setting BeginDate and then EndDate calls DateCompare twice. The second
                        // call sees both dates equal today and confirms this preset.
                        BeginDate = System.DateTime.Today;
                        EndDate = System.DateTime.Today;
                    }
                }
            }
        }
        bool isSelectYesDay;

        public bool IsSelectYesDay
        {
            get { return isSelectYesDay; }
            set
            {
                if (isSelectYesDay != value)
                {
                    SetProperty(ref isSelectYesDay, value);
                    if (value)
                    {
                        bool isLastTradingDay = false;
                        // The last trading day is read again here, so choosing this preset uses
                        // the current value rather than the one captured in Init.
                        var lastTradingDayInt = ConfigCenter.Instance.GetLastTradingDay(ref isLastTradingDay);
                        // A result of 0 leaves the dates as they were, even though the flag is now
                        // set.
                        if (lastTradingDayInt != 0)
                        {
                            if (isLastTradingDay)
                            {
                                // Keeps key 1 in line with the fresh value so that DateCompare,
                                // run by the date setters below, finds this preset at index 1.
                                dateTimeList[1] = lastTradingDayInt.ToString() + lastTradingDayInt.ToString();
                            }
                            // Inserting a dash at index 4 and then at index 7 turns yyyyMMdd into
                            // yyyy-MM-dd. After the first insert the string has nine characters
                            // and the month ends at index 6, so the second dash lands between
                            // month and day. Convert.ToDateTime then parses the result.
                            string lastTradingDay = lastTradingDayInt.ToString().Insert(4, "-");
                            lastTradingDay = lastTradingDay.Insert(7, "-");
                            // The assignment runs right to left: BeginDate is set first and then
                            // EndDate, and each setter runs DateCompare.
                            EndDate = BeginDate = Convert.ToDateTime(lastTradingDay);
                        }
                    }
                }
            }
        }
        bool isSelectWeek;
        public bool IsSelectWeek
        {
            get { return isSelectWeek; }
            set
            {
                if (isSelectWeek != value)
                {
                    SetProperty(ref isSelectWeek, value);
                    if (value)
                    {
                        // These dates keep the current time of day, but the keys compare only
                        // yyyyMMdd, so the range still matches key 2.
                        BeginDate = System.DateTime.Now.AddDays(-7);
                        EndDate = System.DateTime.Now.AddDays(-1);
                    }
                }
            }
        }
        bool isSelectMonth;
        public bool IsSelectMonth
        {
            get { return isSelectMonth; }
            set
            {
                if (isSelectMonth != value)
                {
                    SetProperty(ref isSelectMonth, value);
                    if (value)
                    {
                        // AddMonths clamps to the last day of a shorter month. The key made in
                        // Init used the same call.
                        BeginDate = System.DateTime.Now.AddMonths(-1);
                        EndDate = System.DateTime.Now.AddDays(-1);
                    }
                }
            }
        }
        bool isSelectThreeM;
        public bool IsSelectThreeM
        {
            get { return isSelectThreeM; }
            set
            {
                if (isSelectThreeM != value)
                {
                    SetProperty(ref isSelectThreeM, value);
                    if (value)
                    {
                        // Three-month range that matches key 4, under the same yyyyMMdd
                        // comparison.
                        BeginDate = System.DateTime.Now.AddMonths(-3);
                        EndDate = System.DateTime.Now.AddDays(-1);
                    }
                }
            }
        }
        bool isSelectOther;
        public bool IsSelectOther
        {
            get { return isSelectOther; }
            set
            {
                // Unlike the other flags, this setter has no inequality check and does not change
                // the dates. DateCompare is the code that sets it to true.
                SetProperty(ref isSelectOther, value);
            }
        }
        DateTime beginDate;
        public DateTime BeginDate
        {
            get { return beginDate; }
            set
            {
                // Each date change re-derives which preset the range matches.
                SetProperty(ref beginDate, value);
                DateCompare();
            }
        }
        DateTime endDate;
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                SetProperty(ref endDate, value);
                DateCompare();
            }
        }

        /// <summary>
        /// 日期对比查询选择
        /// </summary>
        private void DateCompare()
        {
            // Builds the 16-character key in the same form as dateTimeList.
            string beginDateendDate = BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd");
            bool isLastTradingDay = false;
            var lastTradingDayInt = ConfigCenter.Instance.GetLastTradingDay(ref isLastTradingDay);
            // When the ref flag comes back true, key 1 is refreshed from the current last trading
            // day before the lookup, as in IsSelectYesDay.
            if (isLastTradingDay)
            {
                dateTimeList[1] = lastTradingDayInt.ToString() + lastTradingDayInt.ToString();
            }
            // FindIndex returns the preset that matches begin and end, or -1. Each case turns
            // exactly one flag on and the rest off. A flag that becomes true sets the dates again,
            // and that calls this method once more; the inequality guards stop the repeat at that
            // point.
            switch (dateTimeList.FindIndex(o => o == beginDateendDate))
            {
                case 0:
                    IsSelectToday = true;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    IsSelectThreeM = false;
                    IsSelectOther = false;
                    break;
                case 1:
                    IsSelectToday = false;
                    IsSelectYesDay = true;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    IsSelectThreeM = false;
                    IsSelectOther = false;
                    break;
                case 2:
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = true;
                    IsSelectMonth = false;
                    IsSelectThreeM = false;
                    IsSelectOther = false;
                    break;
                case 3:
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = true;
                    IsSelectThreeM = false;
                    IsSelectOther = false;
                    break;
                case 4:
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    IsSelectThreeM = true;
                    IsSelectOther = false;
                    break;
                // Any range that matches no key, including -1 from FindIndex, selects "other". The
                // flags for the presets are all cleared and the dates are left as they are.
                default:
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    IsSelectThreeM = false;
                    IsSelectOther = true;
                    break;
            }
        }

        ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get
            {
                return accountInfos;
            }
            set
            {
                SetProperty(ref accountInfos, value);
            }
        }
        AccountInfoViewModel accountInfo;
        //用于下拉列表选中
        public AccountInfoViewModel AccountInfo
        {
            get
            {
                return accountInfo;
            }
            set
            {
                SetProperty(ref accountInfo, value);
            }
        }

        /// <summary>
        /// Replaced as a whole when a query starts and again when all pages have arrived. Results
        /// are never added to it one at a time.
        /// </summary>
        ObservableCollection<OrderModel> _Infos = null;
        public ObservableCollection<OrderModel> Infos
        {
            get { return _Infos; }
            set
            {
                SetProperty(ref _Infos, value);
            }
        }

        /// <summary>
        /// Scratch list that collects rows across every page and every day of one query. DoQuery
        /// creates it fresh, and only the last callback copies it into Infos.
        /// </summary>
        List<OrderModel> tmpList;

        ObservableCollection<ParamNameValue> stockExchange;
        public ObservableCollection<ParamNameValue> StockExchange
        {
            get { return stockExchange; }
            set
            {
                SetProperty(ref stockExchange, value);
            }
        }

        ParamNameValue exchange;
        public ParamNameValue Exchange
        {
            get { return exchange; }
            set
            {
                SetProperty(ref exchange, value);
            }
        }


        ICommand queryCommand;
        public ICommand QueryCommand
        {
            get
            {
                if (queryCommand == null)
                {
                    queryCommand = new DelegateCommand(DoQuery);
                }
                return queryCommand;
            }
        }
        public void DoQuery()
        {
            // While a request chain is running, IsBusy stays true, so another query is ignored
            // rather than mixed into the same tmpList.
            if (IsBusy)
            {
                return;
            }
            // Only the date parts are compared, so a preset's time of day does not affect this
            // check.
            if (EndDate.Date < BeginDate.Date)
            {
                AlertWarning("开始时间应该小于等于结束时间，请重新输入。");
                return;
            }
            // Comparing yyyyMMdd as ints gives the same order as the calendar. A range of more
            // than one day that ends today is rejected, so any query that reaches the current-day
            // branch has both dates set to today.
            if (int.Parse(BeginDate.ToString("yyyyMMdd")) < int.Parse(EndDate.ToString("yyyyMMdd")))
            {
                if (int.Parse(EndDate.ToString("yyyyMMdd")) == int.Parse(DateTime.Now.ToString("yyyyMMdd")))
                {
                    AlertWarning("不能即查历史又查当前，请重新输入。");
                    return;
                }
            }
            // The grid is cleared and a new scratch list is made before any request goes out, so
            // the callbacks never add to the rows of an earlier query.
            Infos = new ObservableCollection<OrderModel>();
            tmpList = new List<OrderModel>();
            this.IsBusy = true;
            // The today preset always uses the current-day request.
            if (IsSelectToday == true)
            {
                QueryDataInfo();
                return;
            }
            // The nested checks are true only when EndDate falls on today's date, which means a
            // custom range of just today also uses the current-day request.
            if (EndDate.Year == DateTime.Now.Year)
            {
                if (EndDate.Month == DateTime.Now.Month)
                {
                    if (EndDate.Day == DateTime.Now.Day)
                    {
                        QueryDataInfo();
                        return;
                    }
                }
            }
            // Every other range lies wholly in the past and is fetched one day at a time.
            QueryHisDataInfo();
        }

        /// <summary>
        /// The day the history chain is fetching now. It is advanced in
        /// Instance_OnReceviedHisDataInfo until it reaches EndDate.
        /// </summary>
        DateTime OrderQuerydt;
        /// <summary>
		/// 查询当前委托信息
		/// </summary>
       
        private void QueryDataInfo()
        {
            var currentOperator = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_101DTO dto = new ReqFunctdsecuL_4_101DTO(currentOperator.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.co_no = dto.CommonDTO.opor_co_no;//公司编码
            // Uses the selected account entry as it is. With the catch-all entry selected, its
            // unset product and exchange group values are sent.
            dto.pd_no = AccountInfo.Product_No;
            dto.exch_group_no = AccountInfo.Exch_group_No;
            dto.busi_opor_no = dto.CommonDTO.operator_no;

            if (this.SelectedStockModel == null)
            {
                dto.stock_code_no = 0;
            }
            else
            {
                dto.stock_code_no = this.SelectedStockModel.StockCodeNo;
            }


            if (Exchange != null)
                dto.exch_no_str = Exchange.ParamValue;
            // Pages hold 500 rows. The first page starts at row_id 0, and ReqCount keeps the page
            // size so the callback can tell whether a full page came back.
            dto.row_count = 500;
            dto.row_id = 0;
            dto.ReqCount = dto.row_count;//发送的请求总数

            // A send that fails right away clears IsBusy so the user can query again, but nothing
            // is reported. When the send succeeds, the callback receives the response and has the
            // 5000 ms wait passed here.
            if (!currentOperator.TradeLogic.AsyncSend(dto, out string msg, this.Instance_OnReceviedDataInfo, 5000))//应答超时5000ms
            {
                this.IsBusy = false;
            }
        }

        private void QueryHisDataInfo()
        {
            // History fetching starts at BeginDate and advances one day at a time in the callback.
            OrderQuerydt = BeginDate;
            var currentOperator = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_102DTO dto = new ReqFunctdsecuL_4_102DTO(currentOperator.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.co_no = dto.CommonDTO.opor_co_no;//公司编码
            dto.pd_no = AccountInfo.Product_No;
            dto.exch_group_no = AccountInfo.Exch_group_No;
            dto.busi_opor_no = dto.CommonDTO.operator_no;
            if (this.SelectedStockModel == null)
            {
                dto.stock_code_no = 0;
            }
            else
            {
                dto.stock_code_no = this.SelectedStockModel.StockCodeNo;
            }

            if (this.Exchange != null)
                dto.exch_no_str = this.Exchange.ParamValue;

            dto.row_count = 500;
            dto.row_id = 0;
            dto.ReqCount = dto.row_count;

            // begin_date and end_date both take BeginDate, so the first request covers a single
            // day. The callback moves the same request forward one day at a time.
            dto.begin_date = Convert.ToInt32(BeginDate.ToString("yyyyMMdd"));
            dto.end_date = Convert.ToInt32(BeginDate.ToString("yyyyMMdd"));
            if (!currentOperator.TradeLogic.AsyncSend(dto, out string msg, this.Instance_OnReceviedHisDataInfo, 5000))
            {
                this.IsBusy = false;
            }
        }
        /// <summary>
        /// Static, so it is shared by every instance of this view model. It guards adding to
        /// tmpList and building Infos from it.
        /// </summary>
        static object dataLock = new object();

        void Instance_OnReceviedDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Detaches this handler from the request first. The request object is reused for the
            // next page, and the AsyncSend call below passes the handler again.
            req.OnReceviedCallBack -= Instance_OnReceviedDataInfo;
            if (req.IsSuccess)
            {
                var models = TrdSecuTrd.GetFunctdsecuL_4_101Models(req, unpack);
                // Counts the whole page before filtering, so rows dropped below still count toward
                // deciding whether another page exists.
                int count = models.Count();
                ulong row_id = 0;

                lock (dataLock)
                {
                    // Keeps only rows whose order_oper_way is "14" or "91". Rows placed by other
                    // operators are skipped when the current operator is known.
                    foreach (var o in models.Where(o => o.order_oper_way == "14" || o.order_oper_way == "91"))
                    {
                        try
                        {
                            var currentOperator = OperatorManager.Instance.GetOperatorInfo();
                            if (currentOperator != null)
                            {
                                if (currentOperator.CommonDTO.operator_no != o.opor_no)
                                {
                                    continue;
                                }
                            }
                            // Each lookup turns a numeric id from the row into display data. A
                            // lookup that finds nothing falls back to a text made of "异常" and, for
                            // most fields, the id number.
                            var stock = DataToNoMap.Instance.GetStockCodeByNo(o.stock_code_no);
                            var pd = DataToNoMap.Instance.GetTotalProductInfoByNo(o.pd_no);
                            var eg = DataToNoMap.Instance.GetTotalExchGroupByNo(o.exch_group_no);
                            var opor1 = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o.comm_opor);
                            var opor2 = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o.opor_no);
                            var stockAccount = DataToNoMap.Instance.GetStockAccountByNo(o.stock_acco_no);
                            var account = DataToNoMap.Instance.GetAssetAccountByNo(o.asset_acco_no);
                            OrderModel m = new OrderModel(o);
                            if (stock != null)
                            {
                                m.stock_code = stock.StockCode;
                                m.stock_name = stock.StockName;
                                m.Step_price = System.Math.Round(stock.Step_price, stock.Precision);
                                m.Precision = stock.Precision;
                                m.MinUnit = stock.MinUnit;
                                m.MinQty = stock.MinQty;
                                m.Qty_Unit = stock.Qty_Unit;
                            }
                            else
                            {
                                // With no stock entry, the code is left empty and the name shows
                                // the marker with the stock number. Step price, precision and
                                // quantity units keep their defaults from OrderModel.
                                m.stock_code = "";
                                m.stock_name = "异常," + o.stock_code_no;
                            }
                            if (pd != null)
                            {
                                m.pd_name = pd.pd_name;
                            }
                            else
                            {
                                m.pd_name = "异常," + o.pd_no;
                            }

                            if (eg != null)
                            {
                                m.exch_group_name = eg.exch_group_name;
                            }
                            else
                            {
                                m.exch_group_name = "异常," + o.exch_group_no;
                            }

                            if (stockAccount != null)
                            {
                                m.stock_acco = stockAccount.stock_acco;
                            }
                            else
                            {
                                m.stock_acco = "异常" + o.stock_acco_no;
                            }

                            if (account != null)
                            {
                                m.asset_acco_name = account.asset_acco_name;
                            }
                            else
                            {
                                m.asset_acco_name = o.asset_acco_no + "异常,未找到相关信息";
                            }
                            // Only the executor name is filled here. The history callback also
                            // fills comm_opor_name.
                            m.comm_executor_name = opor2;
                            tmpList.Add(m);
                        }
                        catch (Exception ex)
                        {
                            // An exception on one row drops that row only. Its message is read
                            // into a local that is not used.
                            string str = ex.Message;
                        }
                    }



                }

                row_id = 0;
                // The row_id of the last row in the page, before filtering, is the cursor for the
                // next page.
                if (count > 0)
                    row_id = models[count - 1].row_id;
                // A full page with a positive cursor means more rows may follow. For 1,200
                // matching rows the pages hold 500, 500 and 200, and the third page ends the chain
                // because 200 is below ReqCount.
                if (count >= req.ReqCount && row_id > 0)
                {
                    var currentOperator = OperatorManager.Instance.GetOperatorInfo();
                    var originDTO = req as ReqFunctdsecuL_4_101DTO;
                    // Only row_id changes, so the next page keeps every filter of the first
                    // request.
                    originDTO.row_id = row_id;
                    if (!currentOperator.TradeLogic.AsyncSend(originDTO, out string msg, this.Instance_OnReceviedDataInfo, 5000))
                    {
                        this.IsBusy = false;
                        return;
                    }
                }
                else
                {
                    // The last page publishes every collected row at once, sorted by order_date,
                    // and clears IsBusy.
                    lock (dataLock)
                    {
                        lock (dataLock)
                        {
                            Infos = new ObservableCollection<OrderModel>(tmpList.OrderBy(p => p.order_date));
                        }
                        this.IsBusy = false;
                    }
                }
            }
            else
            {
                // A failed response logs the server message and ends the query without touching
                // Infos, so the grid stays at the empty collection that DoQuery set.
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0, null, null, false);
                this.IsBusy = false;
            }
        }

        void Instance_OnReceviedHisDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Same paging as the current-day callback, with one more stage: when a day's pages run
            // out, the request moves on to the next day.
            req.OnReceviedCallBack -= Instance_OnReceviedHisDataInfo;
            if (req.IsSuccess)
            {
                var models = TrdSecuTrd.GetFunctdsecuL_4_102Models(req, unpack);
                int count = models.Count();
                ulong row_id = 0;

                lock (dataLock)
                {
                    // Uses the same filter as current-day rows: "14" or "91", and only rows placed
                    // by the current operator.
                    foreach (var o in models.Where(o => o.order_oper_way == "14" || o.order_oper_way == "91"))
                    {
                        try
                        {
                            var currentOperator = OperatorManager.Instance.GetOperatorInfo();
                            if (currentOperator != null)
                            {
                                if (currentOperator.CommonDTO.operator_no != o.opor_no)
                                {
                                    continue;
                                }
                            }
                            var stock = DataToNoMap.Instance.GetStockCodeByNo(o.stock_code_no);
                            var pd = DataToNoMap.Instance.GetTotalProductInfoByNo(o.pd_no);
                            var eg = DataToNoMap.Instance.GetTotalExchGroupByNo(o.exch_group_no);
                            var opor1 = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o.comm_opor);
                            var opor2 = DataToNoMap.Instance.GetOperatorNameByOperatorNo(o.opor_no);
                            var stockAccount = DataToNoMap.Instance.GetStockAccountByNo(o.stock_acco_no);
                            var account = DataToNoMap.Instance.GetAssetAccountByNo(o.asset_acco_no);
                            OrderModel m = new OrderModel(o);
                            if (stock != null)
                            {
                                m.stock_code = stock.StockCode;
                                m.stock_name = stock.StockName;
                                m.Step_price = System.Math.Round(stock.Step_price, stock.Precision);
                                m.Precision = stock.Precision;
                                m.MinUnit = stock.MinUnit;
                                m.MinQty = stock.MinQty;
                                m.Qty_Unit = stock.Qty_Unit;
                            }
                            else
                            {
                                m.stock_code = "";
                                m.stock_name = "异常," + o.stock_code_no;
                            }
                            if (pd != null)
                            {
                                m.pd_name = pd.pd_name;
                            }
                            else
                            {
                                // Here the product and exchange group fallbacks do not include the
                                // id number, unlike the current-day callback.
                                m.pd_name = "异常,未找到相关信息";
                            }

                            if (eg != null)
                            {
                                m.exch_group_name = eg.exch_group_name;
                            }
                            else
                            {
                                m.exch_group_name = "异常,未找到相关信息";
                            }

                            if (stockAccount != null)
                            {
                                m.stock_acco = stockAccount.stock_acco;
                            }
                            else
                            {
                                m.stock_acco = "异常" + o.stock_acco_no;
                            }

                            if (account != null)
                            {
                                m.asset_acco_name = account.asset_acco_name;
                            }
                            else
                            {
                                m.asset_acco_name = o.asset_acco_no + "异常,未找到相关信息";
                            }
                            // History rows show both operator names: the one from comm_opor and
                            // the one from opor_no.
                            m.comm_opor_name = opor1;
                            m.comm_executor_name = opor2;
                            tmpList.Add(m);
                        }
                        catch (Exception ex)
                        {
                            string str = ex.Message;
                        }
                    }

                }

                row_id = 0;
                if (count > 0)
                    row_id = models[count - 1].row_id;
                // There is another page for the same day. The day cursor stays the same and only
                // row_id moves forward.
                if (count >= req.ReqCount && row_id > 0)
                {
                    var currentOperator = OperatorManager.Instance.GetOperatorInfo();
                    var originDTO = req as ReqFunctdsecuL_4_102DTO;
                    originDTO.row_id = row_id;
                    if (!currentOperator.TradeLogic.AsyncSend(originDTO, out string msg, this.Instance_OnReceviedHisDataInfo, 5000))
                    {
                        this.IsBusy = false;
                        return;
                    }

                }
                else
                {
                    // The day's pages are done. If EndDate has not been reached, the chain moves
                    // to the next day. For BeginDate D and EndDate D+2, this runs twice, so days
                    // D, D+1 and D+2 are each fetched.
                    if (OrderQuerydt < EndDate)
                    {
                        OrderQuerydt = OrderQuerydt.AddDays(1);
                        var currentOperator = OperatorManager.Instance.GetOperatorInfo();
                        var originDTO = req as ReqFunctdsecuL_4_102DTO;
                        originDTO.row_id = 0;
                        originDTO.IntTag = req.IntTag;
                        // The next day goes into both date fields, and row_id is reset to 0 just
                        // above so that day starts from its first page.
                        originDTO.begin_date = Convert.ToInt32(OrderQuerydt.ToString("yyyyMMdd"));
                        originDTO.end_date = Convert.ToInt32(OrderQuerydt.ToString("yyyyMMdd"));
                        if (!currentOperator.TradeLogic.AsyncSend(originDTO, out string msg, this.Instance_OnReceviedHisDataInfo, 5000))
                        {
                            this.IsBusy = false;
                            return;
                        }
                        // The chain goes on in the next callback. Infos is published only after
                        // the last day's last page.
                        return;
                    }
                    lock (dataLock)
                    {
                        // All days have been fetched. The rows from every day are sorted together
                        // by order_date and shown at once.
                        Infos = new ObservableCollection<OrderModel>(tmpList.OrderBy(p => p.order_date));

                    }
                    this.IsBusy = false;
                }

            }
            else
            {
                // A failed response on any page or day ends the whole chain. Rows already
                // collected are not shown.
                this.IsBusy = false;
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0, null, null, false);
            }

        }
        #endregion

    }
}
