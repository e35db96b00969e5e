/*
 * Drives a WPF report window that queries trade detail rows for the current operator and shows
 * them in a Telerik grid, filtered by the chosen account entry. init fills the account list from
 * two account data centers, builds the exchange list and the preset date-range keys; after that
 * the date setters and the preset flags keep each other in step through DateCompare. DoQuery
 * checks the range, sends either a current-day or a historical request, and the reply callback
 * turns rows into TradeDetail objects with looked-up names, gathers them in tmpList and
 * republishes Infos through FiterViewInfos. IsBusy is raised before each send and lowered only
 * when the send fails or a reply arrives, so a second query cannot start meanwhile. Picking
 * another AccountInfo re-filters rows already received without sending a new request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System.Collections.ObjectModel;
using System.Windows;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.DataCenter;
using System.Windows.Input;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.T0Rpt.DataObject;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.T0Rpt
{
    /// <summary>
    /// View model for the trade detail report window: it owns the query parameters, the preset
    /// date-range flags, the received rows and the grid commands.
    /// </summary>
    class T0RptTraderDetailViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Preset range keys, each the yyyyMMdd of a begin date followed by the yyyyMMdd of an end
        /// date, 16 digits in all. Index 0 is today to today, 1 the last trading day twice, 2 the
        /// last week, 3 the last month and 4 the last three months, all ending yesterday.
        /// DateCompare matches the current BeginDate/EndDate pair against this list by position, so
        /// the order of entries must match its switch cases.
        /// </summary>
        List<string> dateTimeList = new List<string>();
        public T0RptTraderDetailViewModel()
        {
            FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.DealDlg,"t0_fontsize",13);
            // Re-reads the font size whenever a SysParamSetArg event is published, so a settings
            // change reaches an already open window.
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SysParamSetArg>>().Subscribe(SetSysParam);
            init();
        }
        
        /// <summary>
        /// The event payload is ignored; only the "t0_fontsize" setting is read again, with 13 as
        /// the fallback.
        /// </summary>
        private void SetSysParam( object obj)
        {
            FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.DealDlg,"t0_fontsize",13);
        }
        /// <summary>
        /// Builds all initial state. The order matters: dateTimeList must already hold at least two
        /// entries before BeginDate or EndDate is assigned, because their setters call DateCompare,
        /// which writes dateTimeList[1].
        /// </summary>
        public void init()
        {
            this.ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            this.CrossButtonVisibility = Visibility.Hidden;
            // Entry 0: today's date written twice. These keys are computed once here, so a window
            // left open past midnight keeps the old values, except entry 1, which DateCompare and
            // IsSelectYesDay may overwrite.
            dateTimeList.Add(DateTime.Today.ToString("yyyyMMdd") + DateTime.Today.ToString("yyyyMMdd"));
            bool isAfterTrading = false;
            // GetLastTradingDay returns the day as an int in yyyyMMdd form and also reports
            // isAfterTrading through the ref argument; only the day is used here.
            int tradingday = ConfigCenter.Instance.GetLastTradingDay(ref isAfterTrading);
            string tradingstr = tradingday.ToString();
            dateTimeList.Add(tradingstr + tradingstr);
            // Entries 2 to 4 use the same begin offsets as the IsSelectWeek, IsSelectMonth and
            // IsSelectThreeM setters, with yesterday as the end, so choosing a preset yields a
            // pair that DateCompare recognises.
            dateTimeList.Add(DateTime.Now.AddDays(-7).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-1).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-3).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            // BeginDate is assigned while EndDate still holds its default value, so the first
            // DateCompare finds no match and selects Other. Assigning EndDate then produces today
            // twice, which matches entry 0 and switches IsSelectToday on.
            this.IsSelectToday = false;
            this.BeginDate = DateTime.Today;
            this.EndDate = DateTime.Today;
            this.AccountInfos.Clear();
            AccountInfoViewModel accInfo = new AccountInfoViewModel();
            // The first account entry carries only a product name and no numbers. FiterViewInfos
            // treats this name as "no account filter", and since AccountInfo starts on this entry,
            // the grid starts unfiltered.
            accInfo.Product_Name = "全部";
            this.AccountInfos.Add(accInfo);
            System.Collections.Generic.List<AccountModel> accountInfos = new List<AccountModel>();
            accountInfos = new List<AccountModel>();
            // Accounts come from two sources. The stock account center is listed first; the
            // general account center only adds product and exchange-group pairs that are not
            // already present.
            System.Collections.Generic.List<AccountModel> accountTmpsInfos = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            accountInfos = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
            // Groups on five fields including CoNo but projects only four, so groups that differ
            // only in CoNo produce entries that look the same. The first loop below adds them
            // without checking for duplicates.
            var groupbyaccount = from l in accountTmpsInfos
                                 group l by new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name } into g
                                 select new { Exch_group_No = g.Key.Exch_group_No, ExchGroupName = g.Key.ExchGroupName, Product_No = g.Key.Product_No, Product_Name = g.Key.Product_Name };
            var groupbyaccounts = from l in accountInfos
                                  group l by new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name } into g
                                  select new { Exch_group_No = g.Key.Exch_group_No, ExchGroupName = g.Key.ExchGroupName, Product_No = g.Key.Product_No, Product_Name = g.Key.Product_Name };
            foreach(var item in groupbyaccount)
            {
                AccountInfoViewModel accInfo1 = new AccountInfoViewModel();
                accInfo1.Exch_group_No = item.Exch_group_No;
                accInfo1.ExchGroupName = item.ExchGroupName;
                accInfo1.Product_Name = item.Product_Name;
                accInfo1.Product_No = item.Product_No;
                AccountInfos.Add(accInfo1);
            }
            // Entries from the second source are skipped when an existing entry already has the
            // same Product_No and Exch_group_No; ExchGroupName and Product_Name are not compared.
            foreach (var item in groupbyaccounts)
            {
                if (this.AccountInfos.FirstOrDefault(o => o.Product_No == item.Product_No && o.Exch_group_No == item.Exch_group_No) == null)
                {
                    AccountInfoViewModel accInfo1 = new AccountInfoViewModel();
                    accInfo1.Exch_group_No = item.Exch_group_No;
                    accInfo1.ExchGroupName = item.ExchGroupName;
                    accInfo1.Product_Name = item.Product_Name;
                    accInfo1.Product_No = item.Product_No;
                    AccountInfos.Add(accInfo1);
                }
            }
            // Selects the "全部" entry. Its setter calls FiterViewInfos while tmpList is still null,
            // which returns null and is then replaced by the empty collection assigned at the end
            // of init.
            this.AccountInfo = AccountInfos.FirstOrDefault();
            // Each ParamNameValue holds a display name, a tag and a number. The tag is what the
            // query sends as exch_no, so the leading entry sends an empty exchange.
            this.StockExchange = new ObservableCollection<ParamNameValue>();
            ParamNameValue tmp = new ParamNameValue("全部", "", 0);
            StockExchange.Add(tmp);
            tmp = new ParamNameValue("上海证券交易所", "1", 1);
            StockExchange.Add(tmp);
            tmp = new ParamNameValue("深圳证券交易所", "2", 2);
            StockExchange.Add(tmp);
            tmp = new ParamNameValue("沪港通证券交易所", "3", 3);
            StockExchange.Add(tmp);
            tmp = new ParamNameValue("深港通证券交易所", "4", 4);
            StockExchange.Add(tmp);
            tmp = new ParamNameValue("中国金融期货交易所", "11", 11);
            StockExchange.Add(tmp);
            tmp = new ParamNameValue("上海商品期货交易所", "12", 12);
            StockExchange.Add(tmp);
            tmp = new ParamNameValue("大连商品期货交易所", "13", 13);
            StockExchange.Add(tmp);
            tmp = new ParamNameValue("郑州商品期货交易所", "14", 14);
            StockExchange.Add(tmp);
            this.Exchange = StockExchange.FirstOrDefault();
            // tmpList holds every row received for the current query, while Infos is the filtered
            // view of it bound to the grid.
            tmpList = new List<TradeDetail>();
            Infos = new ObservableCollection<TradeDetail>(); 
        }
        private RadGridView gridView;
        /// <summary>
        /// The view passes its grid in here. The "T0RptOrderDetailView" key applies the saved
        /// column layout; the same key is used by DoCustomColumn, and export uses the same grid, so
        /// both depend on this call being made first.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField("T0RptOrderDetailView", gridView);
        }
        private ICommand customColumnsCommand;
        /// <summary>
        /// Created on first access and cached, so bindings always get the same command instance;
        /// ExportDataCommand and QueryCommand follow the same pattern.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get 
            {
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        /// <summary>
        /// Opens the column settings dialog for the same grid and layout key that SetRadGridView
        /// registered.
        /// </summary>
        private void DoCustomColumn()
        {
            WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel dlgViewModel = new WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel("T0RptOrderDetailView", gridView, null);
            ShowDialog<GridParamDlgView>(dlgViewModel, null);
        }

        private ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (this._exportDataCommand == null)
                    this._exportDataCommand = new DelegateCommand(ExportData);
                return this._exportDataCommand;
            }
        }
        /// <summary>
        /// Hands the grid and this view model to GridViewExportHelper, which performs the export.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }
        /// <summary>
        /// Setting SelectedStockModel to null through its setter also hides the clear button, and
        /// clearing CodeText empties the code input, so a later query no longer sends a
        /// stock_code_no.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            this.SelectedStockModel = null;
            this.CodeText = "";
        }

        public DelegateCommand<Object> ClearSelectionCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Visibility of the clear button next to the stock code box. It is driven only by
        /// SelectedStockModel: Visible when a stock is chosen, Hidden otherwise.
        /// </summary>
        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set { SetProperty(ref crossButtonVisibility, value); }
        }

        private StockCodeInfo selectedstockModel;
        public StockCodeInfo SelectedStockModel
        {
            get { return selectedstockModel; }
            set
            {
                // Skips both the notification and the button update when the same object is
                // assigned again.
                if (this.selectedstockModel != value)
                {
                    SetProperty(ref selectedstockModel, value);
                    if (value != null)
                    {
                        this.CrossButtonVisibility = Visibility.Visible;
                    }
                    else
                    {
                        this.CrossButtonVisibility = Visibility.Hidden;
                    }
                }
            }
        }

        private string codeText;
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref codeText, value); }
        }


        /// <summary>
        /// The five preset flags behave like radio buttons. Setting one to true rewrites
        /// BeginDate/EndDate, and those setters run DateCompare, which sets the flags again. The
        /// change guard in each setter ends this re-entry once the flags match the dates.
        /// </summary>
        private bool isSelectToday;
        public bool IsSelectToday
        {
            get { return isSelectToday; }
            set
            {
                if (isSelectToday != value)
                {
                    SetProperty(ref isSelectToday, value);
                    if (value)
                    {
                        this.BeginDate = DateTime.Today;
                        this.EndDate = DateTime.Today;
                    }
                }
            }
        }

        /// <summary>
        /// Selecting yesterday uses the last trading day from ConfigCenter rather than the calendar
        /// day before today. A returned day of 0 leaves the dates unchanged.
        /// </summary>
        private bool isSelectYesDay;
        public bool IsSelectYesDay
        {
            get { return isSelectYesDay; }
            set
            {
                if (isSelectYesDay != value)
                {
                    SetProperty(ref isSelectYesDay, value);
                    if (value == true)
                    {
                        bool isAfterTrading = false;
                        int tradingday = ConfigCenter.Instance.GetLastTradingDay(ref isAfterTrading);
                        if(tradingday!=0)
                        {
                            if(isAfterTrading==true)
                            {
                                // Entry 1 of the key list is refreshed only when isAfterTrading is
                                // true, so the key DateCompare compares against follows the same
                                // day this setter is about to apply.
                                dateTimeList[1] = tradingday.ToString() + tradingday.ToString();
                            }
                            // Turns the 8-digit yyyyMMdd value into yyyy-MM-dd: a dash inserted at
                            // position 4 gives yyyy-MMdd, and a second at position 7 gives
                            // yyyy-MM-dd, which Convert.ToDateTime can parse.
                            string tradingstr = tradingday.ToString().Insert(4, "-");
                            tradingstr=tradingstr.Insert(7, "-");
                           
                            // Assigns EndDate first and then BeginDate, each followed by a
                            // DateCompare pass. Both end equal to the trading day, which matches
                            // entry 1 when that entry holds the same day.
                            this.EndDate = this.BeginDate = Convert.ToDateTime(tradingstr);
                        }
                    }
                }
            }
        }

        private bool isSelectWeek;
        public bool IsSelectWeek
        {
            get { return isSelectWeek; }
            set
            {
                if (isSelectWeek != value)
                {
                    // The flag is stored before the dates move. Setting BeginDate first leaves a
                    // pair that usually matches no preset, so DateCompare briefly switches this
                    // flag off and Other on. Setting EndDate then matches entry 2, which switches
                    // this flag back on; the month and three-month setters follow the same path.
                    SetProperty(ref isSelectWeek, value);
                    if (value)
                    {
                        this.BeginDate = DateTime.Now.AddDays(-7);
                        this.EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }

        private bool isSelectMonth;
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
                        this.BeginDate = DateTime.Now.AddMonths(-1);
                        this.EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }

        private bool isSelectThreeM;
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
                        this.BeginDate = DateTime.Now.AddMonths(-3);
                        this.EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }


        /// <summary>
        /// Has no side effects of its own; DateCompare sets it when the date pair matches no
        /// preset.
        /// </summary>
        private bool isSelectOther;
        public bool IsSelectOther
        {
            get { return isSelectOther; }
            set { SetProperty(ref isSelectOther, value); }
        }
        private DateTime beginDate;
        public DateTime BeginDate
        {
            get { return beginDate; }
            set
            {
                // Runs DateCompare on every assignment, including a value equal to the current
                // one, so the preset flags always follow the dates, whether they were picked in
                // the UI or set by a preset.
                SetProperty(ref beginDate, value);
                DateCompare();
            }
        }

        
        private DateTime endDate;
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
        /// Maps the current date pair onto the preset flags. It builds the 16-digit key, looks it
        /// up in dateTimeList, and turns on exactly one flag: the preset at the matching index, or
        /// Other when there is no match.
        /// </summary>
        private void DateCompare()
        {
            // Only the calendar parts are compared. A BeginDate of DateTime.Now minus seven days,
            // which still carries the time of day, gives the same key as the same day at midnight.
            string beginDateendDate = BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd");
            bool isAfterTrading = false;
            int tradingday = ConfigCenter.Instance.GetLastTradingDay(ref isAfterTrading);
            if(isAfterTrading==true)
            {
                dateTimeList[1] = tradingday.ToString() + tradingday.ToString();
            }
            // FindIndex returns -1 when no key matches, which lands in the default case. When two
            // entries hold equal keys, the lower index wins.
            switch(dateTimeList.FindIndex(o=>o==beginDateendDate))
            {
                // The flags are written in order, and a true value here re-enters the dates and
                // then DateCompare once more. That nested pass finds the same key and changes
                // nothing, because each setter ignores a value it already holds.
                case 0:
                    this.IsSelectToday = true;
                    this.IsSelectYesDay = false;
                    this.IsSelectWeek = false;
                    this.IsSelectMonth = false;
                    this.IsSelectThreeM = false;
                    this.IsSelectOther = false;
                    break;
                case 1:
                    this.IsSelectToday = false;
                    this.IsSelectYesDay = true;
                    this.IsSelectWeek = false;
                    this.IsSelectMonth = false;
                    this.IsSelectThreeM = false;
                    this.IsSelectOther = false;
                    break;
                case 2:
                    this.IsSelectToday = false;
                    this.IsSelectYesDay = false;
                    this.IsSelectWeek = true;
                    this.IsSelectMonth = false;
                    this.IsSelectThreeM = false;
                    this.IsSelectOther = false;
                    break;
                case 3:
                    this.IsSelectToday = false;
                    this.IsSelectYesDay = false;
                    this.IsSelectWeek = false;
                    this.IsSelectMonth = true;
                    this.IsSelectThreeM = false;
                    this.IsSelectOther = false;
                    break;
                case 4:
                    this.IsSelectToday = false;
                    this.IsSelectYesDay = false;
                    this.IsSelectWeek = false;
                    this.IsSelectMonth = false;
                    this.IsSelectThreeM = true;
                    this.IsSelectOther = false;
                    break;
                default:
                    this.IsSelectToday = false;
                    this.IsSelectYesDay = false;
                    this.IsSelectWeek = false;
                    this.IsSelectMonth = false;
                    this.IsSelectThreeM = false;
                    this.IsSelectOther = true;
                    break;
            }
        }

        
        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set { SetProperty(ref accountInfos, value); }
        }

        /// <summary>
        /// The account entry used both as query parameters and as the display filter over the rows
        /// already received.
        /// </summary>
        private AccountInfoViewModel accountInfo;
        public AccountInfoViewModel AccountInfo
        {
            get { return accountInfo; }
            set
            {
                SetProperty(ref accountInfo, value);
                // Re-filters tmpList straight away, so switching accounts changes the grid without
                // a new request. The result can be null when no rows have been received.
                this.Infos = FiterViewInfos(tmpList);
            }
        }

        /// <summary>
        /// Static, so one lock is shared by every instance of this view model. In the reply
        /// callbacks the inner lock on the same object is taken by the thread that already holds
        /// it, which .NET monitors allow.
        /// </summary>
        private static readonly object dataLock = new object();

        private ObservableCollection<TradeDetail> _Infos;
        public ObservableCollection<TradeDetail> Infos
        {
            get { return _Infos; }
            set { SetProperty(ref _Infos, value); }
        }
        private ObservableCollection<ParamNameValue> stockExchange;
        public ObservableCollection<ParamNameValue> StockExchange
        {
            get { return stockExchange; }
            set { SetProperty(ref stockExchange, value); }
        }

        private ParamNameValue exchange;
        public ParamNameValue Exchange
        {
            get { return exchange; }
            set { SetProperty(ref exchange, value); }
        }
        private ICommand queryCommand;
        public ICommand QueryCommand
        {
            get
            {
                
                if (this.queryCommand == null)
                {
                    
                    this.queryCommand = new DelegateCommand(DoQuery);
                }
                return queryCommand;
            }
        }
        /// <summary>
        /// Checks the range, clears the previous results and sends one request. Begin and end both
        /// today is allowed and goes out as a current-day query; a range ending today that starts
        /// earlier is refused; any range ending before today goes out as a historical query.
        /// </summary>
        public void DoQuery()
        {
            // IsBusy stays true from the send until the reply callback or a failed send, so
            // repeated clicks meanwhile do nothing.
            if (IsBusy)
                return;
            if (this.EndDate.Date < this.BeginDate.Date)
            {
                AlertWarning("开始时间应该小于等于结束时间，请重新输入。");
                return;
            }
            // Here BeginDate is at or before EndDate, so this is true only for a multi-day range,
            // and such a range may not end today.
            if(int.Parse(this.BeginDate.ToString("yyyyMMdd"))<int.Parse(this.EndDate.ToString("yyyyMMdd")))
            {
                if (int.Parse(this.EndDate.ToString("yyyyMMdd"))==int.Parse(DateTime.Now.ToString("yyyyMMdd")))
                {
                    AlertWarning("不能即查历史又查当前，请重新输入。");
                    return;
                }
            }
            // Both collections are replaced before sending, so rows from the previous query are
            // gone even if this one fails.
            Infos = new ObservableCollection<TradeDetail>();
            tmpList = new List<TradeDetail>();
            // From here on every path sends a request, and IsBusy is lowered only by a failed send
            // or by the reply callback.
            IsBusy = true;
            if (this.IsSelectToday)
            {
                QueryDataInfo();
            }
            else
            {
                // The year, month and day checks together test whether EndDate falls on today;
                // only then is the current-day query used instead of the historical one.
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
                QueryHisDataInfo();
            }
        }
        /// <summary>
        /// Unfiltered rows of the current query, newest inserted first. It is replaced by DoQuery
        /// and filled by the reply callback under dataLock.
        /// </summary>
        List<TradeDetail> tmpList;
        /// <summary>
        /// Sends the current-day request without date fields. AccountInfo must not be null here,
        /// and OperatorAccount must parse as an int or int.Parse throws.
        /// </summary>
        private void QueryDataInfo()
        {
            DataCenter.Operator OpInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_46DTO dto = new ReqFuncrptL_4_46DTO(OpInfo.CommonDTO);

            // The menu number is looked up from the function code the DTO already carries, so it
            // is set after the DTO is built from the operator's common DTO.
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.pd_no = this.AccountInfo.Product_No;
            dto.exch_group_no = this.AccountInfo.Exch_group_No;
            dto.asset_acco_no = this.AccountInfo.AssetAccoNo;
            dto.query_opor_no = int.Parse(OpInfo.OperatorAccount);
            // When no exchange or stock is selected, exch_no and stock_code_no keep whatever
            // values the new DTO starts with.
            if (Exchange != null)
                dto.exch_no = this.Exchange.ParamTag;
            if (this.SelectedStockModel != null)
                dto.stock_code_no = this.SelectedStockModel.StockCodeNo;
            string error;
            // Sends asynchronously with Instance_OnReceviedDataInfo as the reply handler, and 5000
            // as the last argument. A false return means nothing was sent and no callback will
            // run, so IsBusy is lowered here.
            if (!OpInfo.TradeLogic.AsyncSend(dto, out error, Instance_OnReceviedDataInfo, 5000))
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Same request as QueryDataInfo, with the begin and end dates added as yyyyMMdd integers.
        /// The reply is handled by Instance_OnReceviedDataInfo as well.
        /// </summary>
        private void QueryHisDataInfo()
        {
            DataCenter.Operator OpInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_46DTO dto = new ReqFuncrptL_4_46DTO(OpInfo.CommonDTO);

            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.pd_no = this.AccountInfo.Product_No;
            dto.exch_group_no = this.AccountInfo.Exch_group_No;
            dto.asset_acco_no = this.AccountInfo.AssetAccoNo;
            dto.query_opor_no = int.Parse(OpInfo.OperatorAccount);
            if (Exchange != null)
                dto.exch_no = this.Exchange.ParamTag;
            if (this.SelectedStockModel != null)
                dto.stock_code_no = this.SelectedStockModel.StockCodeNo;
            dto.qry_begin_date = int.Parse(BeginDate.ToString("yyyyMMdd"));
            dto.qry_end_date = int.Parse(EndDate.ToString("yyyyMMdd"));
            string error;
            if (!OpInfo.TradeLogic.AsyncSend(dto, out error, Instance_OnReceviedDataInfo, 5000))
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reply handler for both queries. It detaches itself from the request, parses the rows,
        /// keeps only those of the current operator, attaches display names, prepends each row to
        /// tmpList and republishes the filtered Infos. A failed request is logged, and IsBusy is
        /// lowered on either path.
        /// </summary>
        private void Instance_OnReceviedDataInfo(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            // Detaches from this request's callback event so the handler does not run again for
            // it.
            req.OnReceviedCallBack -= Instance_OnReceviedDataInfo;
            if (req.IsSuccess)
            {
                var list = RptAsset.GetFuncrptL_4_46Models(req, unpack);
                int count = list.Count();
                lock (dataLock)
                {
                    foreach (var item in list)
                    {
                        try
                        {
                            DataCenter.Operator tempOpInfo = OperatorManager.Instance.GetOperatorInfo();
                            // Rows with another operator number are skipped. When no operator info
                            // is available, every row is kept.
                            if (tempOpInfo != null && tempOpInfo.CommonDTO.operator_no != item.opor_no)
                                continue;
                            // Numbers are resolved to names through DataToNoMap. A missing entry
                            // does not drop the row; the name field is instead filled with the
                            // "异常," marker followed by the raw number.
                            var code = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                            var product = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                            var exchGrp = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                            var account = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);

                            TradeDetail ipo = new TradeDetail(item);
                            if (code != null)
                            {
                                ipo.stock_code_name = code.StockName;
                            }
                            else
                            {
                                ipo.stock_code_name = "异常," + item.stock_code_no;
                            }
                            if (product != null)
                            {
                                ipo.pd_name = product.pd_name;
                            }
                            else
                            {
                                ipo.pd_name = "异常," + item.pd_no;
                            }
                            if (exchGrp != null)
                            {
                                ipo.exch_group_name = exchGrp.exch_group_name;
                            }
                            else
                            {
                                ipo.exch_group_name = "异常," + item.exch_group_no;
                            }
                            if (account != null)
                            {
                                ipo.asset_acco_name = account.asset_acco_name;
                            }
                            else
                            {
                                ipo.asset_acco_name = item.asset_acco_no + "异常,未找到相关信息";
                            }

                            // Inserting at index 0 reverses the order in which the rows arrived.
                            tmpList.Insert(0, ipo);

                        }
                        catch (Exception ex)
                        {
                            // An exception while building one row skips only that row; the loop
                            // continues with the next.
                            string str = ex.Message;
                        }
                    }

                    // Runs once after the loop, so the grid is refreshed with all rows of the
                    // reply at once rather than row by row.
                    lock (dataLock)
                    {
                        this.Infos = FiterViewInfos(tmpList);
                    }

                    this.IsBusy = false;
                }
            }
            else
            {
                // The error text goes to the message log, and the previous results, already
                // cleared by DoQuery, stay empty.
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0);
                this.IsBusy = false;
            }
        }
        /// <summary>
        /// Works like Instance_OnReceviedDataInfo but parses the reply with
        /// TrdSecuT0.GetFunctdsecuL_6_201Models and also fills stock_code.
        /// </summary>
        private void Instance_OnReceviedHisDataInfo(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedHisDataInfo;
            if (req.IsSuccess)
            {
                var list = TrdSecuT0.GetFunctdsecuL_6_201Models(req, unpack);
                int count = list.Count();
                lock (dataLock)
                {
                    foreach (var item in list)
                    {
                        try
                        {
                            DataCenter.Operator tempOpInfo = OperatorManager.Instance.GetOperatorInfo();
                            if (tempOpInfo != null && tempOpInfo.CommonDTO.operator_no != item.opor_no)
                                continue;
                            var code = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                            var product = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                            var exchGrp = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                            var account = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);

                            TradeDetail ipo = new TradeDetail(item);
                            if (code != null)
                            {
                                // Unlike the other handler, this one also sets stock_code: the
                                // looked-up code when found, otherwise an empty string.
                                ipo.stock_code = code.StockCode;
                                ipo.stock_code_name = code.StockName;
                            }
                            else
                            {
                                ipo.stock_code = "";
                                ipo.stock_code_name = "异常," + item.stock_code_no;
                            }
                            if (product != null)
                            {
                                ipo.pd_name = product.pd_name;
                            }
                            else
                            {
                                ipo.pd_name = "异常," + item.pd_no;
                            }
                            if (exchGrp != null)
                            {
                                ipo.exch_group_name = exchGrp.exch_group_name;
                            }
                            else
                            {
                                ipo.exch_group_name = "异常," + item.exch_group_no;
                            }
                            if (account != null)
                            {
                                ipo.asset_acco_name = account.asset_acco_name;
                            }
                            else
                            {
                                ipo.asset_acco_name = item.asset_acco_no + "异常,未找到相关信息";
                            }
                            tmpList.Insert(0, ipo);

                        }
                        catch (Exception ex)
                        {
                            string str = ex.Message;
                        }
                    }
                    lock (dataLock)
                    {
                        this.Infos = FiterViewInfos(tmpList);
                    }
                    this.IsBusy = false;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0);
                this.IsBusy = false;
            }
        }
        /// <summary>
        /// Produces the collection bound to the grid from the given rows and the current
        /// AccountInfo.
        /// </summary>
        private ObservableCollection<TradeDetail> FiterViewInfos(List<TradeDetail> mList)
        {
            // Returns null rather than an empty collection when there is no account entry or no
            // rows, so Infos can become null.
            if ((this.AccountInfo == null) || (mList == null || mList.Count == 0))
                return null;
            else if (this.AccountInfo.Product_Name == "全部")
            {
                // The "全部" entry is recognised by its product name and returns every row.
                return new ObservableCollection<TradeDetail>(mList);
            }
            else
            {
                // Any other entry filters on exchange group number only; the entry's product
                // number is not compared.
                return new ObservableCollection<TradeDetail>(mList.Where(o => (o.exch_group_no == this.AccountInfo.Exch_group_No)));
            }
        }
    }
}
