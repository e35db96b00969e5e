/*
 * Backs a grid report that sums position values, realized profit and fees per trade date, product,
 * exchange group and asset account, for one day or a date range. Init fills the account picker
 * from the stock and futures account data centers, with a catch-all entry first. It also stores
 * five preset date ranges in dateTimeList. Setting BeginDate or EndDate runs DateCompare, which
 * matches the pair against those presets and raises exactly one IsSelect flag. DoQuery checks the
 * range and sends either a current-day or a history request asynchronously. The matching callback
 * groups and totals the rows, resolves names, replaces Infos and clears IsBusy.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.T0Rpt.DataObject;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.T0Rpt
{
    class T0RptAccountPandlViewModel: LDWindowViewModel
    {
        /// <summary>
        /// Static, so every instance of this view model shares it. It serializes the two receive
        /// callbacks while they rebuild tmpList and Infos.
        /// </summary>
        private static readonly object dataLock = new object();
        RadGridView gridView;
        ICommand                customColumnsCommand;
        ICommand                _exportDataCommand;
        private Visibility crossButtonVisibility;
        private StockCodeInfo selectedstockModel;
        private string codeText;
        private bool isSelectToday = false;
        private bool isSelectYesDay = false;
        private bool isSelectWeek = false;
        private bool isSelectMonth = false;
        private bool isSelectThreeM = false;
        private bool isSelectOther = false;
        /// <summary>
        /// Preset ranges, each stored as begin and end dates in yyyyMMdd form joined into one
        /// 16-character string. The index order (today, last trading day, week, month, three
        /// months) must match the case numbers in DateCompare.
        /// </summary>
        private List<string> dateTimeList = new List<string>();
        private DateTime beginDate;
        private DateTime endDate;
        private AccountInfoViewModel accountInfo;
        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();


        private ObservableCollection<AccountPandlModel> _Infos;
        /// <summary>
        /// Rows being built by a receive callback before they are published to Infos. DoQuery
        /// replaces it before each request.
        /// </summary>
        private List<AccountPandlModel> tmpList = new List<AccountPandlModel>();

        public T0RptAccountPandlViewModel()
        {
            // Reads the report font size from the browser config key "t0_fontsize", falling back
            // to 13. SetSysParam re-reads the same key whenever a system-parameter event is
            // published.
            FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.Browser, "t0_fontsize", 13);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(SetSysParam);
            Init();
        }
        void SetSysParam(object obj)
        {
            FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.Browser, "t0_fontsize", 13);
        }
        public void Init()
        {
            this.ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            this.crossButtonVisibility = System.Windows.Visibility.Hidden;

            // Index 0, today: the same date is used for begin and end.
            dateTimeList.Add(DateTime.Today.ToString("yyyyMMdd") + DateTime.Today.ToString("yyyyMMdd"));

            bool isToday = false;
            // Index 1 uses the last trading day that config returns, as an integer in yyyyMMdd
            // form. IsSelectYesDay and DateCompare overwrite this entry when the call reports
            // isToday.
            int LastTradingDay = ConfigCenter.Instance.GetLastTradingDay(ref isToday);
            dateTimeList.Add(LastTradingDay.ToString() + LastTradingDay.ToString());
            // Indexes 2 to 4 end yesterday and start 7 days, 1 month or 3 months back. They are
            // fixed here, so a view model kept open past midnight still compares against the dates
            // it was built on.
            dateTimeList.Add(DateTime.Now.AddDays(-7).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-1).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-3).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));



            this.IsSelectToday = false;
            // BeginDate and EndDate both run DateCompare. BeginDate comes first, while EndDate is
            // still DateTime.MinValue, so that pass matches no preset and sets IsSelectOther.
            // Setting EndDate then matches index 0 and sets IsSelectToday, so the screen opens on
            // the today preset.
            this.BeginDate = DateTime.Today;
            this.EndDate = DateTime.Today;
            AccountInfos.Clear();
            AccountInfoViewModel allAcconunt = new AccountInfoViewModel();
            // Catch-all entry with only a name set. It is added first and later chosen as
            // AccountInfo, so by default a query carries whatever the model's other fields default
            // to.
            allAcconunt.Product_Name = "全部";
            AccountInfos.Add(allAcconunt);
            List<AccountModel> InAccountModels = new List<AccountModel>();

            var InStockAccountList = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            InAccountModels = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
            //原股票
            var persons = InStockAccountList.GroupBy(l => new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name })
                             .Select(g => new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name });

            //原期货
            var persons1 = InAccountModels.GroupBy(l => new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name })
                             .Select(g => new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name });

            foreach (var item in persons)
            {
                AccountInfoViewModel acctmp = new AccountInfoViewModel();
                acctmp.Exch_group_No = item.Exch_group_No;
                acctmp.ExchGroupName = item.ExchGroupName;
                acctmp.Product_Name = item.Product_Name;
                acctmp.Product_No = item.Product_No;
                
                AccountInfos.Add(acctmp);
            }
            

            foreach (var item in persons1)
            {
                //检测要添加的操作员（事业部，产品）如果不存在对应操作员，那么就添加，否则就continue
                var mbmTmp = AccountInfos.FirstOrDefault(o => o.Product_No == item.Product_No && o.Exch_group_No == item.Exch_group_No);
                if (mbmTmp == null)
                {
                    AccountInfoViewModel acctmp = new AccountInfoViewModel();
                    acctmp.Exch_group_No = item.Exch_group_No;
                    acctmp.ExchGroupName = item.ExchGroupName;
                    acctmp.Product_Name = item.Product_Name;
                    acctmp.Product_No = item.Product_No;

                    AccountInfos.Add(acctmp);
                }
                else
                {
                    continue;
                }
            }
            // Selects the first entry, which is the catch-all added above.
            this.AccountInfo = AccountInfos.FirstOrDefault();
            
        }

        /// <summary>
        /// Stores the grid used by the custom-column and export commands; gridView stays null until
        /// this runs. The layout key "T0RptAccountPandlView" must match the one DoCustomColumn
        /// passes to the column dialog.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("T0RptAccountPandlView", gridView);
        }

        /// <summary>
        /// Created lazily on first read and then reused, as are ExportDataCommand and QueryCommand.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }

                return customColumnsCommand;
            }
        }

        void DoCustomColumn()
        {
            // Opens the column-settings dialog against the same grid and layout key that
            // SetRadGridView registered.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("T0RptAccountPandlView", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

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

        void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }

        
        

        /// <summary>
        /// Clears both the selected code and the typed text. Through SelectedStockModel this also
        /// hides the cross button.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            this.SelectedStockModel = null;
            this.CodeText = "";
        }

        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        public System.Windows.Visibility CrossButtonVisibility
        {
            get { return this.crossButtonVisibility; }
            set { this.SetProperty(ref crossButtonVisibility, value); }
        }

        public StockCodeInfo SelectedStockModel
        {
            get
            {
                return this.selectedstockModel;
            }
            set
            {
                // Only a real change updates the cross button: visible while a code is selected,
                // hidden after it is cleared.
                if (this.selectedstockModel != value)
                {
                    this.SetProperty(ref this.selectedstockModel, value);
                    if (value != null)
                    {
                        this.CrossButtonVisibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        this.CrossButtonVisibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }
        public string CodeText
        {
            get
            {
                return this.codeText;
            }
            set
            {
                this.SetProperty(ref this.codeText, value);
            }
        }
        public bool IsSelectToday
        {
            get
            {
                return this.isSelectToday;
            }
            set
            {
                // The equality guard stops endless re-entry. Setting the dates calls DateCompare,
                // which assigns IsSelectToday = true again; the second assignment does nothing
                // because the value no longer changes.
                if (this.isSelectToday != value)
                {
                    this.SetProperty(ref this.isSelectToday, value);
                    if (value)
                    {
                        this.BeginDate = DateTime.Today;
                        this.EndDate = DateTime.Today;
                    }
                }
            }
        }
        public bool IsSelectYesDay
        {
            get
            {
                return this.isSelectYesDay;
            }
            set
            {
                if (this.isSelectYesDay != value)
                {
                    this.SetProperty(ref this.isSelectYesDay, value);
                    if (value)
                    {
                        bool isToday = false;
                        int LastTradingDay = ConfigCenter.Instance.GetLastTradingDay(ref isToday);
                        // If config returns 0, the dates are left as they are, and the flag stays
                        // set without matching any range.
                        if (LastTradingDay != 0)
                        {
                            // Refreshes preset 1 so that the DateCompare calls run by the date
                            // assignments below find this day at index 1.
                            if (isToday)
                            {
                                dateTimeList[1] = LastTradingDay.ToString() + LastTradingDay.ToString();
                            }
                            string strLastTradingDay = LastTradingDay.ToString();
                            // Turns yyyyMMdd into yyyy-MM-dd by inserting a dash after the year
                            // (index 4) and then after the month (index 7, counting the first
                            // dash), so Convert.ToDateTime can parse it.
                            strLastTradingDay = strLastTradingDay.Insert(4, "-");
                            strLastTradingDay = strLastTradingDay.Insert(7, "-");
                            // Assigns BeginDate first, then EndDate, so DateCompare runs twice.
                            // Only the second run sees the finished single-day range.
                            this.EndDate = this.BeginDate = Convert.ToDateTime(strLastTradingDay);
                        }
                    }
                }
            }
        }
        public bool IsSelectWeek
        {
            get
            {
                return this.isSelectWeek;
            }
            set
            {
                if (this.isSelectWeek != value)
                {
                    this.SetProperty(ref this.isSelectWeek, value);
                    if (value)
                    {
                        // BeginDate changes first. The DateCompare it triggers usually matches
                        // nothing, which switches IsSelectOther on and this flag off. EndDate then
                        // completes the range, DateCompare matches index 2, and the flag turns
                        // back on. That re-entry sets both dates again to the same days, and then
                        // the flags stop changing.
                        this.BeginDate = DateTime.Now.AddDays(-7);
                        this.EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }
        public bool IsSelectMonth
        {
            get
            {
                return this.isSelectMonth;
            }
            set
            {
                if (this.isSelectMonth != value)
                {
                    this.SetProperty(ref this.isSelectMonth, value);
                    if (value)
                    {
                        // Follows the same two-step re-entry as IsSelectWeek, settling on preset
                        // index 3.
                        this.BeginDate = DateTime.Now.AddMonths(-1);
                        this.EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }
        public bool IsSelectThreeM
        {
            get
            {
                return this.isSelectThreeM;
            }
            set
            {
                if (this.isSelectThreeM != value)
                {
                    this.SetProperty(ref this.isSelectThreeM, value);
                    if (value)
                    {
                        // Follows the same two-step re-entry as IsSelectWeek, settling on preset
                        // index 4.
                        this.BeginDate = DateTime.Now.AddMonths(-3);
                        this.EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }
        public bool IsSelectOther
        {
            get
            {
                return this.isSelectOther;
            }
            set
            {
                // Has no change guard and moves no dates. DateCompare sets it for any range that
                // matches no preset.
                this.SetProperty(ref this.isSelectOther, value);
            }
        }
        public DateTime BeginDate
        {
            get
            {
                return this.beginDate;
            }
            set
            {
                this.SetProperty(ref this.beginDate, value);
                // Every date change runs DateCompare, so a date typed by hand that equals a preset
                // also selects that preset's flag.
                DateCompare();
            }
        }
        public DateTime EndDate
        {
            get
            {
                return this.endDate;
            }
            set
            {
                this.SetProperty(ref this.endDate, value);
                DateCompare();
            }
        }

        /// <summary>
        /// 用于选定日期比较
        /// </summary>
        private void DateCompare()
        {
            // Only the day counts: time of day is dropped, so a DateTime.Now-based value taken
            // later the same day still matches its preset.
            string beginDateendDate = this.BeginDate.ToString("yyyyMMdd") + this.EndDate.ToString("yyyyMMdd");
            bool isToday = false;
            int LastTradingDay = ConfigCenter.Instance.GetLastTradingDay(ref isToday);
            // Refreshes preset 1 on every comparison, but only when config reports isToday.
            if (isToday)
            {
                dateTimeList[1] = LastTradingDay.ToString() + LastTradingDay.ToString();
            }
            // FindIndex returns the first match or -1. If preset strings are equal, the lower
            // index wins; -1 falls through to default and selects IsSelectOther.
            switch (dateTimeList.FindIndex(o => o == beginDateendDate))
            {
                case 0:
                    // Every case writes all six flags. The setters with a guard change dates only
                    // when the flag really switches on, so the selected flag is left alone here.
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

        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get
            {
                return this.accountInfos;
            }
            set
            {
                SetProperty(ref this.accountInfos, value);
            }
        }

        /// <summary>
        /// Read by both query methods. The catch-all entry sends its fields at their defaults.
        /// </summary>
        public AccountInfoViewModel AccountInfo
        {
            get
            {
                return this.accountInfo;
            }
            set
            {
                SetProperty(ref this.accountInfo, value);
            }
        }


        /// <summary>
        /// Replaced with a new collection on every query and in every successful callback, never
        /// edited in place. Bindings therefore see a property change, not item changes.
        /// </summary>
        public ObservableCollection<AccountPandlModel> Infos
        {
            get
            {
                return _Infos;
            }
            set
            {
                SetProperty(ref _Infos, value);
            }
        }


        ICommand                queryCommand;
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
            // Compares dates only, so a same-day range passes whatever the times are.
            if (this.EndDate.Date < this.BeginDate.Date)
            {
                AlertWarning("开始时间应该小于等于结束时间，请重新输入。");
                return;
            }

            // A range longer than one day may not end today. Together with the check above, today
            // can only be queried as a single day.
            if (int.Parse(this.BeginDate.ToString("yyyyMMdd")) < int.Parse(this.EndDate.ToString("yyyyMMdd")))
            {
                if (int.Parse(this.EndDate.ToString("yyyyMMdd")) == int.Parse(DateTime.Now.ToString("yyyyMMdd")))
                {
                    AlertWarning("不能即查历史又查当前，请重新输入。");
                    return;
                }
            }
            // Cleared again in both receive callbacks, or right away if AsyncSend refuses the
            // request.
            IsBusy = true; //点击的时候就禁用，号就启用，异常就启用

            Infos = new ObservableCollection<AccountPandlModel>();
            tmpList = new List<AccountPandlModel>();
            // With IsSelectToday, or any range that passes the checks above and ends today (in
            // practice a single day, today), the current-day request is used. Any other range goes
            // to the history request.
            if (IsSelectToday)
            {
                QueryDataInfo();
            }
            else
            {
                if(this.EndDate.Year == DateTime.Now.Year)
                {
                    if(this.EndDate.Month == DateTime.Now.Month)
                    {
                        if(this.EndDate.Day == DateTime.Now.Day)
                        {
                            QueryDataInfo();
                            return;
                        }
                    }
                }
                QueryHisDataInfo();
            }
        }

        void QueryDataInfo()
        { 
            var tradeLogic = OperatorManager.Instance.GetOperatorInfo();
            // The request starts from the logged-in operator's common fields. The menu number is
            // looked up from the request's own function code, and the queried operator is the
            // sender.
            ReqFuncrptL_4_2DTO pReq = new ReqFuncrptL_4_2DTO(tradeLogic.CommonDTO);
            pReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(pReq.CommonDTO.func_code);
            pReq.query_opor_no = pReq.CommonDTO.operator_no;
            if (AccountInfo != null)
            {
                //过个状态
                pReq.pd_no = AccountInfo.Product_No;
                // Product, asset account and exchange group all come from the picked entry. The
                // current-day request carries no dates.
                pReq.asset_acco_no = AccountInfo.AssetAccoNo;
                pReq.exch_group_no = AccountInfo.Exch_group_No;
            }

            string tips;
            // Sends with a 5-second timeout. A false return means the request was not sent, so the
            // busy state is cleared here and the returned tips are shown.
            if (!tradeLogic.TradeLogic.AsyncSend(pReq, out tips, Instance_OnReceviedDataInfo, 5 * 1000))
            {
                IsBusy = false;
                Alert(tips);
            }
        }

        void QueryHisDataInfo()
        {
            var tradeLogic = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_5DTO pReq = new ReqFuncrptL_4_5DTO(tradeLogic.CommonDTO);
            pReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(pReq.CommonDTO.func_code);
            pReq.query_opor_no = pReq.CommonDTO.operator_no;
            //过个状态
            if(AccountInfo != null)
            {
                pReq.pd_no = AccountInfo.Product_No;
                pReq.asset_acco_no = AccountInfo.AssetAccoNo;
                pReq.exch_group_no = AccountInfo.Exch_group_No;
            }
            // The history request sends the chosen range as integers in yyyyMMdd form.
            pReq.begin_date = int.Parse(this.BeginDate.ToString("yyyyMMdd"));
            pReq.end_date = int.Parse(this.EndDate.ToString("yyyyMMdd"));

            string tips;
            if (!tradeLogic.TradeLogic.AsyncSend(pReq, out tips, Instance_OnReceviedHisDataInfo, 5 * 1000))
            {
                IsBusy = false;
                Alert(tips);
            }
        }

        
        void Instance_OnReceviedDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Detaches this handler from the request's callback event, so this request does not
            // call it again.
            req.OnReceviedCallBack -= Instance_OnReceviedDataInfo;
            tmpList = new List<AccountPandlModel>();
            if (req.IsSuccess)
            {
                List<FuncrptL_4_2Model> information = RptAsset.GetFuncrptL_4_2Models(req, unpack);
                lock (dataLock)
                {
                    // Merges rows with the same date, product, exchange group and asset account.
                    // Each sum field is added up. yield_rate is recomputed as the summed realized
                    // profit over the summed long plus short close value, not summed. Example:
                    // closes of 600 and 400 with profits of 30 and 20 give 50 / 1000 = 0.05. A
                    // zero close total gives 0.
                    var persons = information.GroupBy(o => new { o.init_date, o.pd_no, o.exch_group_no, o.asset_acco_no })
                                   .Select(p => new FuncrptL_4_2Model()
                                   {
                                       init_date = p.FirstOrDefault().init_date,
                                       pd_no = p.FirstOrDefault().pd_no,
                                       exch_group_no = p.FirstOrDefault().exch_group_no,
                                       asset_acco_no = p.FirstOrDefault().asset_acco_no,
                                       total_long_open_posi_value = p.Sum(x => x.total_long_open_posi_value),
                                       total_short_open_posi_value = p.Sum(x => x.total_short_open_posi_value),
                                       total_long_close_posi_value = p.Sum(x => x.total_long_close_posi_value),
                                       total_short_close_posi_value = p.Sum(x => x.total_short_close_posi_value),
                                       total_realize_pandl = p.Sum(x => x.total_realize_pandl),
                                       all_fee = p.Sum(x => x.all_fee),
                                       yield_rate = p.Sum(x => x.total_long_close_posi_value + x.total_short_close_posi_value) == 0 ? 0 : (p.Sum(x => x.total_realize_pandl) / (p.Sum(x => x.total_long_close_posi_value + x.total_short_close_posi_value))),
                                       sum_realize_pandl = p.Sum(x => x.sum_realize_pandl)
                                   });
                    foreach (var item in persons.ToList())
                    {
                        ProductInfoDataModel productInfo = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                        ExchGroupInfoDatasModel exchGroupInfo = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                        AssetInfoModel assetInfo = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);

                        // Replaces the server's date with the operator's current InitDate. The
                        // history callback keeps the date each group came with.
                        item.init_date = OperatorManager.Instance.GetOperatorInfo().InitDate;
                        // Each name below is set on the row just added through Last(); a failed
                        // lookup gets a fixed marker text instead.
                        tmpList.Add(new AccountPandlModel(item));

                        if (productInfo != null)
                        {
                            tmpList.Last().pd_name = productInfo.pd_name;
                        }
                        else
                        {
                            tmpList.Last().pd_name = "异常,未找到相关信息";
                        }

                        if (exchGroupInfo != null)
                        {
                            tmpList.Last().exch_group_name = exchGroupInfo.exch_group_name;
                        }
                        else
                        {
                            tmpList.Last().exch_group_name = "异常,未找到相关信息";
                        }

                        if (assetInfo != null)
                        {
                            tmpList.Last().asset_acco_name = assetInfo.asset_acco_name;
                        }
                        else
                        {
                            // The asset-account marker is prefixed with the account number, unlike
                            // the product and exchange-group markers.
                            tmpList.Last().asset_acco_name = item.asset_acco_no + "异常,未找到相关信息";
                        }
                    };
                    // Published while the lock is held, so the two callbacks cannot interleave
                    // their lists.
                    Infos = new ObservableCollection<AccountPandlModel>(tmpList);

                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);//menu_no错误封装在ErrorMessage里面了
            }
            // Runs on success and on failure, so the busy state always ends once a response
            // callback runs.
            IsBusy = false;
        }
        void Instance_OnReceviedHisDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Unlike the current-day callback, this one does not reset tmpList. It relies on
            // DoQuery having replaced it before the request.
            req.OnReceviedCallBack -= Instance_OnReceviedHisDataInfo;


            if (req.IsSuccess)
            {
                List<FuncrptL_4_5Model> information = RptAsset.GetFuncrptL_4_5Models(req, unpack);
                lock (dataLock)
                {
                    // Uses the same grouping, sums and yield_rate rule as the current-day
                    // callback, applied to the history model.
                    var persons = information.GroupBy(o => new { o.init_date, o.pd_no, o.exch_group_no, o.asset_acco_no })
                                   .Select(p => new FuncrptL_4_5Model()
                                   {
                                       init_date = p.FirstOrDefault().init_date,
                                       pd_no = p.FirstOrDefault().pd_no,
                                       exch_group_no = p.FirstOrDefault().exch_group_no,
                                       asset_acco_no = p.FirstOrDefault().asset_acco_no,
                                       total_long_open_posi_value = p.Sum(x => x.total_long_open_posi_value),
                                       total_short_open_posi_value = p.Sum(x => x.total_short_open_posi_value),
                                       total_long_close_posi_value = p.Sum(x => x.total_long_close_posi_value),
                                       total_short_close_posi_value = p.Sum(x => x.total_short_close_posi_value),
                                       total_realize_pandl = p.Sum(x => x.total_realize_pandl),
                                       all_fee = p.Sum(x => x.all_fee),
                                       yield_rate = p.Sum(x => x.total_long_close_posi_value + x.total_short_close_posi_value) == 0 ? 0 : (p.Sum(x => x.total_realize_pandl) / (p.Sum(x => x.total_long_close_posi_value + x.total_short_close_posi_value))),
                                       sum_realize_pandl = p.Sum(x => x.sum_realize_pandl)
                                   });
                    foreach (var item in persons.ToList())
                    {
                        // Name lookups and their fallback markers match the current-day callback.
                        ProductInfoDataModel productInfo = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                        ExchGroupInfoDatasModel exchGroupInfo = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                        AssetInfoModel assetInfo = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);

                        tmpList.Add(new AccountPandlModel(item));

                        if (productInfo != null)
                        {
                            tmpList.Last().pd_name = productInfo.pd_name;
                        }
                        else
                        {
                            tmpList.Last().pd_name = "异常,未找到相关信息";
                        }

                        if (exchGroupInfo != null)
                        {
                            tmpList.Last().exch_group_name = exchGroupInfo.exch_group_name;
                        }
                        else
                        {
                            tmpList.Last().exch_group_name = "异常,未找到相关信息";
                        }

                        if (assetInfo != null)
                        {
                            tmpList.Last().asset_acco_name = assetInfo.asset_acco_name;
                        }
                        else
                        {
                            tmpList.Last().asset_acco_name = item.asset_acco_no + "异常,未找到相关信息";
                        }


                    };
                    

                    // Replaces the grid's data with the merged history rows.
                    Infos = new ObservableCollection<AccountPandlModel>(tmpList);
                    
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
            // Ends the busy state whether or not the history request succeeded.
            IsBusy = false;
        }
    }
}
