/*
 * Backs a report window that lists source holdings for the selected product, exchange group,
 * exchange, stock and date range. The constructor reads the font size, subscribes to
 * system-parameter events and runs init, which builds the date presets, the account list and the
 * exchange list. The date preset flags and BeginDate/EndDate keep each other in step: setting a
 * flag moves the dates, and each date change runs DateCompare, which sets the flags again from
 * dateTimeList. DoQuery checks the range and sends either a current-day or a history request; the
 * matching callback turns each reply row into a SourceHoldingModel, fills in names through
 * DataToNoMap lookups and replaces Infos. The view must hand over its grid through SetRadGridView
 * before the custom-column or export commands are used.
 */
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.T0Rpt.DataObject;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.T0Rpt
{
    public class T0RptSourceHoldViewModel : LDWindowViewModel
    {
        #region 构造
        /// <summary>
        /// Reads the font size from the t0rpt config with 13 as the default. It subscribes so later
        /// parameter changes can update it, then calls init to fill the filter lists.
        /// </summary>
        public T0RptSourceHoldViewModel()
        {
            this.FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.t0rpt, "t0_fontsize", 13);
            EventAggregator.GetEvent<PubSubEvent<Commom.EventArgs.SysParamSetArg>>().Subscribe(SetSysParam); 
            init();
        }

        //动态设置字体
        private void SetSysParam(object obj)
        {
            // Re-reads the same config key each time system parameters are set, so the font
            // follows settings without reopening the window.
            this.FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.t0rpt, "t0_fontsize", 13);
        }

        /// <summary>
        /// Builds the filter state. dateTimeList must be filled before BeginDate and EndDate are
        /// first set, because each date change runs DateCompare, which may write dateTimeList[1].
        /// </summary>
        public void init()
        {
            this.ClearSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
            this.crossButtonVisibility = Visibility.Hidden;

            // Entries are two yyyyMMdd strings run together as begin plus end, 16 characters in
            // all. Their order (today, last trading day, week, month, three months) must match the
            // case numbers in DateCompare.
            dateTimeList.Add(DateTime.Today.ToString("yyyyMMdd") + DateTime.Today.ToString("yyyyMMdd"));
            bool isDayBegin = false;
            // The isDayBegin result is ignored here. DateCompare and IsSelectYesDay later refresh
            // entry 1 when it comes back true.
            int yDate = ConfigCenter.Instance.GetLastTradingDay(ref isDayBegin);
            string strYDay = yDate.ToString();
            dateTimeList.Add(strYDay + strYDay);

            // These ranges use the same offsets as the IsSelectWeek, IsSelectMonth and
            // IsSelectThreeM setters, so DateCompare can recognise a range those setters produce.
            // Time of day does not matter because only the yyyyMMdd form is compared.
            dateTimeList.Add(DateTime.Now.AddDays(-7).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-1).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-3).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            // Trace: setting BeginDate runs DateCompare while EndDate is still default(DateTime)
            // ("00010101"), so nothing matches and IsSelectOther turns true. Setting EndDate then
            // matches entry 0, which selects IsSelectToday and clears the rest.
            IsSelectToday = false;
            this.BeginDate = System.DateTime.Today;
            this.EndDate = System.DateTime.Today;
            // The "全部" entry leaves product and group numbers unset, so when it is chosen the
            // query copies those unset values into the request.
            this.AccountInfos.Clear();
            AccountInfoViewModel allInfo = new AccountInfoViewModel();
            allInfo.Product_Name = "全部";
            this.AccountInfos.Add(allInfo);

            //默认为全部查询，从产品方面查询所有的人员，组装产品列表和席位组合的数据
            List<AccountModel> allAccountModels = new List<AccountModel>();
            List<AccountModel> nInAccountModels = new List<AccountModel>();
            // Accounts come from two data centres and are merged into one product and
            // exchange-group list.
            allAccountModels = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
             nInAccountModels = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
            // Grouping includes CoNo but the projection drops it. Two groups that differ only in
            // CoNo therefore give two identical rows.
            var distinctProductList = allAccountModels
                    .GroupBy(l => new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name })
                    .Select(g => new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name });

            var distinctList = nInAccountModels
                   .GroupBy(l => new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name })
                   .Select(g => new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name });
            foreach (var item in distinctProductList)
            {
                AccountInfoViewModel accountInfo = new AccountInfoViewModel();
                accountInfo.Exch_group_No = item.Exch_group_No;
                accountInfo.ExchGroupName = item.ExchGroupName;
                accountInfo.Product_Name = item.Product_Name;
                accountInfo.Product_No = item.Product_No;
                AccountInfos.Add(accountInfo);
            }
            // The second source adds only product and exchange-group pairs not already in
            // AccountInfos, including rows just added from the first source.
            foreach (var item in distinctList)
            {
                if (AccountInfos.FirstOrDefault((o) => { return o.Product_No == item.Product_No && o.Exch_group_No == item.Exch_group_No; }) == null)
                {
                    AccountInfoViewModel accountInfo = new AccountInfoViewModel();
                    accountInfo.Exch_group_No = item.Exch_group_No;
                    accountInfo.ExchGroupName = item.ExchGroupName;
                    accountInfo.Product_Name = item.Product_Name;
                    accountInfo.Product_No = item.Product_No;
                    AccountInfos.Add(accountInfo);
                }
            }
            // Defaults the selection to the "全部" entry because it was added first.
            AccountInfo = AccountInfos.FirstOrDefault();
            this.StockExchange = new ObservableCollection<ParamNameValue>();
            // The first entry, "全部", is selected by default at the end of init. QueryDataInfo
            // copies the selected entry's ParamTag into the request's exch_no.
            ParamNameValue all = new ParamNameValue("全部", "", 0);
            this.StockExchange.Add(all);
            ParamNameValue a1 = new ParamNameValue("上海证券交易所", "1", 1);
            this.StockExchange.Add(a1);
            ParamNameValue a2 = new ParamNameValue("深圳证券交易所", "2", 2);
            this.StockExchange.Add(a2);
            ParamNameValue a3 = new ParamNameValue("沪港通证券交易所", "3", 3);
            this.StockExchange.Add(a3);
            ParamNameValue a4 = new ParamNameValue("深港通证券交易所", "4", 4);
            this.StockExchange.Add(a4);
            ParamNameValue a11 = new ParamNameValue("中国金融期货交易所", "11", 11);
            this.StockExchange.Add(a11);
            ParamNameValue a12 = new ParamNameValue("上海商品期货交易所", "12", 12);
            this.StockExchange.Add(a12);
            ParamNameValue a13 = new ParamNameValue("大连商品期货交易所", "13", 13);
            this.StockExchange.Add(a13);
            ParamNameValue a14 = new ParamNameValue("郑州商品期货交易所", "14", 14);
            this.StockExchange.Add(a14);
            Exchange = this.StockExchange.FirstOrDefault();
        }
        #endregion
        #region 命令处理

        /// <summary>
        /// Called by the view to hand over its grid. Both the custom-column dialog and export read
        /// gridView, so this must happen first. The layout is registered under
        /// "T0RptSourceHoldView", the same key the dialog uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("T0RptSourceHoldView", gridView);
        }

        private ICommand customColumnsCommand;
        /// <summary>
        /// Created on first read and cached, so bindings always get the same command instance.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(() => DoCustomColumn());
                }
                return this.customColumnsCommand;
            }
        }

        /// <summary>
        /// 自定义列
        /// </summary>
        private void DoCustomColumn()
        {
            // Opens the column settings dialog on the same key and grid that SetRadGridView
            // registered.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("T0RptSourceHoldView", this.gridView, null);
            base.ShowDialog<GridParamDlgView>(vm);
        }

        private RadGridView gridView;

     
        private ICommand _exportDataCommand;

        /// <summary>
        /// 导出
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (this._exportDataCommand == null)
                {
                    this._exportDataCommand = new DelegateCommand(() => this.ExportData());
                }
                return this._exportDataCommand;
            }
        }


        /// <summary>
        /// 导出方法
        /// </summary>
        private void ExportData()
        {
            // Exports the grid's current rows through the shared helper, passing this view model
            // as owner.
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(this.gridView, this);
        }
        #endregion

        #region 代码变幻相关属性
        /// <summary>
        /// 清空按钮
        /// </summary>
        /// <param name="obj"></param>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Setting null goes through the SelectedStockModel setter, which hides the clear
            // button. Clearing CodeText empties the text typed in the code box.
            this.SelectedStockModel = null;
            CodeText = "";
        }

        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        private Visibility crossButtonVisibility;

        public Visibility CrossButtonVisibility
        {
            get { return this.crossButtonVisibility; }
            set { this.SetProperty(ref this.crossButtonVisibility, value); }
        }

        private StockCodeInfo selectedstockModel;
        /// <summary>
        /// The setter acts only on a change. A non-null stock shows the clear button and null hides
        /// it. Queries send stock_code_no only when this is non-null.
        /// </summary>
        public StockCodeInfo SelectedStockModel
        {
            get { return this.selectedstockModel; }
            set
            {
                if (this.selectedstockModel != value)
                {
                    this.SetProperty(ref this.selectedstockModel, value);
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
        /// <summary>
        /// 代码文本
        /// </summary>
        private string codeText;
        public string CodeText
        {
            get { return this.codeText; }
            set
            {
                this.SetProperty(ref this.codeText, value);
            }
        }

        #endregion

        #region 日期相关
        private bool isSelectToday;

        /// <summary>
        /// Acts only on a change. Turning it on sets both dates to today. Each date set runs
        /// DateCompare, so flags can briefly flip: the first date change may see an unmatched range
        /// and clear this flag, and the second one matches entry 0 and sets it again. The
        /// inequality checks keep this re-entry finite.
        /// </summary>
        public bool IsSelectToday
        {
            get { return isSelectToday; }
            set
            {
                if (this.isSelectToday != value)
                {
                    this.SetProperty(ref this.isSelectToday, value);
                    if (value)
                    {
                        this.BeginDate = System.DateTime.Today;
                        this.EndDate = System.DateTime.Today;
                    }
                }
            }
        }

        private bool isSelectYesDay;

        public bool IsSelectYesDay
        {
            get { return isSelectYesDay; }
            set
            {
                if (this.isSelectYesDay != value)
                {
                    this.SetProperty(ref this.isSelectYesDay, value);
                    if (value)
                    {
                        bool isDayBegin = false;
                        // A zero trading day skips everything. When the day is beginning, entry 1
                        // of dateTimeList is refreshed so DateCompare matches the new value.
                        int yDate = ConfigCenter.Instance.GetLastTradingDay(ref isDayBegin);
                        if (yDate != 0)
                        {
                            string strYDay = yDate.ToString();
                            if (isDayBegin)
                            {
                                dateTimeList[1] = strYDay + strYDay;
                            }
                            // Inserting "-" at positions 4 and 7 turns a yyyyMMdd string into
                            // yyyy-MM-dd, which Convert.ToDateTime parses. The chained assignment
                            // sets BeginDate first, then EndDate.
                            strYDay = strYDay.Insert(4, "-");
                            strYDay = strYDay.Insert(7, "-");
                            EndDate = BeginDate = Convert.ToDateTime(strYDay);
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
                if (this.isSelectWeek != value)
                {
                    this.SetProperty(ref this.isSelectWeek, value);
                    if (value)
                    {
                        // Uses DateTime.Now, so the time of day is kept in the dates. DateCompare
                        // and the query only use the yyyyMMdd form.
                        this.BeginDate = System.DateTime.Now.AddDays(-7);
                        this.EndDate = System.DateTime.Now.AddDays(-1);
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
                if (this.isSelectMonth != value)
                {
                    this.SetProperty(ref this.isSelectMonth, value);
                    if (value)
                    {
                        this.BeginDate = System.DateTime.Now.AddMonths(-1);
                        this.EndDate = System.DateTime.Now.AddDays(-1);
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
                if (this.isSelectThreeM != value)
                {
                    this.SetProperty(ref this.isSelectThreeM, value);
                    if (value)
                    {
                        this.BeginDate = System.DateTime.Now.AddMonths(-3);
                        this.EndDate = System.DateTime.Now.AddDays(-1);
                    }
                }
            }
        }

        private bool isSelectOther;
        /// <summary>
        /// No change check and no effect on the dates. It is set by DateCompare whenever the range
        /// matches no preset.
        /// </summary>
        public bool IsSelectOther
        {
            get { return isSelectOther; }
            set
            {
                this.SetProperty(ref this.isSelectOther, value);
            }
        }
        private DateTime beginDate;

        /// <summary>
        /// DateCompare runs on every set, even when the value does not change, so preset flags
        /// always follow the current range.
        /// </summary>
        public DateTime BeginDate
        {
            get { return beginDate; }
            set
            {
                this.SetProperty(ref this.beginDate, value);
                DateCompare();
            }
        }

        private DateTime endDate;

        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                this.SetProperty(ref this.endDate, value);
                DateCompare();
            }
        }

        /// <summary>
        /// Preset ranges indexed as in DateCompare's switch. init fills all five entries, and only
        /// entry 1 is rewritten later.
        /// </summary>
        private List<string> dateTimeList = new List<string>();

        /// <summary>
        /// Builds the begin-plus-end key and looks it up in dateTimeList. FindIndex returns the
        /// first match or -1; -1 goes to the default case and selects IsSelectOther. If two presets
        /// hold the same range, the earlier index wins.
        /// </summary>
        private void DateCompare()
        {
            string beginDateendDate = BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd");
            bool isBegin = false;
            int yDate = ConfigCenter.Instance.GetLastTradingDay(ref isBegin);
            // When the trading day is beginning, entry 1 is set to the latest last-trading-day
            // before matching, so the "yesterday" preset follows the day boundary.
            if (isBegin)
            {
                string strYDay = yDate.ToString();
                dateTimeList[1] = strYDay + strYDay;
            }
            // Setting a flag to true can set the dates again and re-enter this method. That stops
            // because each flag setter acts only on an actual change.
            switch (dateTimeList.FindIndex((o) => { return o == beginDateendDate; }))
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
        #endregion

        #region 账号相关数据
        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return this.accountInfos; }
            set { this.SetProperty(ref this.accountInfos, value); }
        }
        private AccountInfoViewModel accountInfo;
        public AccountInfoViewModel AccountInfo
        {
            get { return this.accountInfo; }
            set { this.SetProperty(ref this.accountInfo, value); }
        }

        private ObservableCollection<ParamNameValue> stockExchange;
        public ObservableCollection<ParamNameValue> StockExchange
        {
            get { return this.stockExchange; }
            set { this.SetProperty(ref this.stockExchange, value); }
        }
        private ParamNameValue exchange;
        public ParamNameValue Exchange
        {
            get { return this.exchange; }
            set { this.SetProperty(ref this.exchange, value); }
        }
        #endregion

        #region 数据处理
        private ObservableCollection<SourceHoldingModel> _Infos;
        public ObservableCollection<SourceHoldingModel> Infos
        {
            get { return _Infos; }
            set
            {
                SetProperty(ref _Infos, value);
            }
        }
        private List<SourceHoldingModel> tmpList;
        private ICommand queryCommand;
        public ICommand QueryCommand
        {
            get
            {
                if (this.queryCommand == null)
                {
                    this.queryCommand = new DelegateCommand(() => DoQuery());
                }
                return this.queryCommand;
            }
        }
        /// <summary>
        /// Checks the range, resets the result collections, sets IsBusy and sends one of the two
        /// requests. The callback or a send failure clears IsBusy.
        /// </summary>
        public void DoQuery()
        {
            // Rejects an end before the begin; both are compared by date only.
            if (EndDate.Date < this.BeginDate.Date)
            {
                this.AlertWarning("开始时间应该小于等于结束时间，请重新输入。", 13);
                return;
            }
            // Rejects a multi-day range ending today. Comparing yyyyMMdd as integers gives
            // calendar order, because a later day always has a larger eight-digit number.
            if (int.Parse(BeginDate.ToString("yyyyMMdd")) < int.Parse(EndDate.ToString("yyyyMMdd")))
            {
                if (int.Parse(EndDate.ToString("yyyyMMdd")) == int.Parse(DateTime.Now.ToString("yyyyMMdd")))
                {
                    this.AlertWarning("不能即查历史又查当前，请重新输入。", 13);
                    return;
                }
            }
            // Infos is cleared before sending, so a failed reply leaves an empty grid rather than
            // the previous results.
            this.Infos = new ObservableCollection<SourceHoldingModel>();
            this.tmpList = new List<SourceHoldingModel>();
            this.IsBusy = true;
            if (IsSelectToday)
            {
                QueryDataInfo();
                return;
            }
            else
            {
                // The year, month and day checks together mean EndDate is today. After the checks
                // above, that can only be a one-day range of today, which goes to the current-day
                // request. Every other range uses the history request.
                if (EndDate.Year == System.DateTime.Now.Year)
                {
                    if (EndDate.Month == System.DateTime.Now.Month)
                    {
                        if (EndDate.Day == System.DateTime.Now.Day)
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
        /// Builds the current-day request from the operator's common data and adds filters only for
        /// selections that are not null. The menu number is looked up from the request's function
        /// code. The stock filter comes from SelectedStockModel, not CodeText.
        /// </summary>
        private void QueryDataInfo()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_2DTO req = new ReqFuncrptL_4_2DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            if (AccountInfo != null)
            {
                req.pd_no = AccountInfo.Product_No;
                req.exch_group_no = AccountInfo.Exch_group_No;
            }
            if (Exchange != null)
            {
                req.exch_no = Exchange.ParamTag;
            }
            if (SelectedStockModel != null)
            {
                req.stock_code_no = SelectedStockModel.StockCodeNo;
            }
            
            if (Exchange != null)
            {
                req.exch_no = Exchange.ParamTag;
            }
            // The querying operator is the logged-in operator taken from the common data.
            req.query_opor_no = req.CommonDTO.operator_no;
            string error;
            // Sends asynchronously with a timeout of 5000 and registers
            // Instance_OnReceviedDataInfo as the callback. If the send is refused, there is no
            // callback, so IsBusy is cleared and the error shown here.
            bool bres = op.TradeLogic.AsyncSend(req, out error, Instance_OnReceviedDataInfo, 5000);
            if (!bres)
            {
                this.IsBusy = false;
                this.Alert(error);
            }
        }
        /// <summary>
        /// Same as QueryDataInfo but uses the history request and adds begin_date and end_date as
        /// yyyyMMdd integers. Replies go to Instance_OnReceviedHisDataInfo.
        /// </summary>
        private void QueryHisDataInfo()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_5DTO req = new ReqFuncrptL_4_5DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            if (AccountInfo != null)
            {
                req.pd_no = AccountInfo.Product_No;
                req.exch_group_no = AccountInfo.Exch_group_No;
            }
            if (Exchange != null)
            {
                req.exch_no = Exchange.ParamTag;
            }
            if (SelectedStockModel != null)
            {
                req.stock_code_no = SelectedStockModel.StockCodeNo;
            }
            req.query_opor_no = req.CommonDTO.operator_no;
            req.begin_date = Int32.Parse(BeginDate.ToString("yyyyMMdd"));
            req.end_date = Int32.Parse(EndDate.ToString("yyyyMMdd"));
            string error;
            bool bres = op.TradeLogic.AsyncSend(req, out error, Instance_OnReceviedHisDataInfo, 5000);
            if (!bres)
            {
                this.IsBusy = false;
                this.Alert(error);
            }
        }
        /// <summary>
        /// Static, so one lock is shared by every instance of this view model. Callbacks from
        /// different windows building results do so one at a time.
        /// </summary>
        private static readonly object dataLock = new object();
        /// <summary>
        /// Unhooks itself first so the request does not call it again. On success each reply row
        /// becomes a SourceHoldingModel and Infos is replaced by a new collection. On failure the
        /// error goes to the message log and Infos stays empty. IsBusy is cleared either way.
        /// </summary>
        private void Instance_OnReceviedDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedDataInfo;
            this.tmpList = new List<SourceHoldingModel>();
            if (req.IsSuccess)
            {
                List<FuncrptL_4_2Model> FuncrptL_4_2ModelList = RptAsset.GetFuncrptL_4_2Models(req, unpack);
                int count = FuncrptL_4_2ModelList.Count();
                lock (dataLock)
                {
                    foreach (var m in FuncrptL_4_2ModelList)
                    {
                        this.tmpList.Add(new SourceHoldingModel(m));
                        // Only the current-day path stamps init_date, taking it from the
                        // operator's current info.
                        this.tmpList.Last().init_date = OperatorManager.Instance.GetOperatorInfo().InitDate;
                        ProductInfoDataModel pm = DataToNoMap.Instance.GetTotalProductInfoByNo(m.pd_no);
                        ExchGroupInfoDatasModel em = DataToNoMap.Instance.GetTotalExchGroupByNo(m.exch_group_no);
                        // Looks up each number's display names. A missing stock gives an empty
                        // code and a name of "异常," followed by the raw stock number. A missing
                        // product or group gets a fixed marker text. A missing asset account gets
                        // the raw account number followed by the marker.
                        StockCodeInfo scodef = DataToNoMap.Instance.GetStockCodeByNo(m.stock_code_no);
                        AssetInfoModel am = DataToNoMap.Instance.GetAssetAccountByNo(m.asset_acco_no);
                        if (scodef != null)
                        {
                            this.tmpList.Last().stock_code = scodef.StockCode;
                            this.tmpList.Last().stock_code_name = scodef.StockName;
                        }
                        else
                        {
                            this.tmpList.Last().stock_code = "";
                            this.tmpList.Last().stock_code_name = "异常," + m.stock_code_no;
                        }
                        if (pm != null)
                        {
                            this.tmpList.Last().pd_name = pm.pd_name;
                        }
                        else
                        {
                            this.tmpList.Last().pd_name = "异常,未找到相关信息";
                        }

                        if (em != null)
                        {
                            this.tmpList.Last().exch_group_name = em.exch_group_name;
                        }
                        else
                        {
                            this.tmpList.Last().exch_group_name = "异常,未找到相关信息";
                        }
                        if (am != null)
                        {
                            this.tmpList.Last().asset_acco_name = am.asset_acco_name;
                        }
                        else
                        {
                            this.tmpList.Last().asset_acco_name = m.asset_acco_no + "异常,未找到相关信息";
                        }
                    }

                    // Publishes a new collection built from tmpList instead of adding to the bound
                    // one, so the grid gets one property change.
                    this.Infos = new ObservableCollection<SourceHoldingModel>(tmpList);
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
            this.IsBusy = false;
        }
        /// <summary>
        /// History counterpart of Instance_OnReceviedDataInfo: the same unhooking, name lookups,
        /// fallback texts, logging and IsBusy handling, but without setting init_date.
        /// </summary>
        private void Instance_OnReceviedHisDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedHisDataInfo;
            this.tmpList = new List<SourceHoldingModel>();
            if (req.IsSuccess)
            {
                List<FuncrptL_4_5Model> FuncrptL_4_5ModelList = RptAsset.GetFuncrptL_4_5Models(req, unpack);
                int count = FuncrptL_4_5ModelList.Count();
                lock (dataLock)
                {
                    foreach (var m in FuncrptL_4_5ModelList)
                    {
                        this.tmpList.Add(new SourceHoldingModel(m));
                        ProductInfoDataModel pm = DataToNoMap.Instance.GetTotalProductInfoByNo(m.pd_no);
                        ExchGroupInfoDatasModel em = DataToNoMap.Instance.GetTotalExchGroupByNo(m.exch_group_no);
                        StockCodeInfo scodef = DataToNoMap.Instance.GetStockCodeByNo(m.stock_code_no);
                        AssetInfoModel am = DataToNoMap.Instance.GetAssetAccountByNo(m.asset_acco_no);
                        if (scodef != null)
                        {
                            this.tmpList.Last().stock_code = scodef.StockCode;
                            this.tmpList.Last().stock_code_name = scodef.StockName;
                        }
                        else
                        {
                            this.tmpList.Last().stock_code = "";
                            this.tmpList.Last().stock_code_name = "异常," + m.stock_code_no;
                        }
                        if (pm != null)
                        {
                            this.tmpList.Last().pd_name = pm.pd_name;
                        }
                        else
                        {
                            this.tmpList.Last().pd_name = "异常,未找到相关信息";
                        }

                        if (em != null)
                        {
                            this.tmpList.Last().exch_group_name = em.exch_group_name;
                        }
                        else
                        {
                            this.tmpList.Last().exch_group_name = "异常,未找到相关信息";
                        }
                        if (am != null)
                        {
                            this.tmpList.Last().asset_acco_name = am.asset_acco_name;
                        }
                        else
                        {
                            this.tmpList.Last().asset_acco_name = m.asset_acco_no + "异常,未找到相关信息";
                        }
                    }
                    // Replaces Infos wholesale under the same shared lock used by the current-day
                    // callback.
                    this.Infos = new ObservableCollection<SourceHoldingModel>(tmpList);
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
            this.IsBusy = false;
        }
        #endregion
    }
}
