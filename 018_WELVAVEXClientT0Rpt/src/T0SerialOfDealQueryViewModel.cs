/*
 * Runs a query window for deal rows whose order_oper_way is "14" or "91" and whose
 * record_valid_flag is 1. Each row is named through stock, product, exchange group and asset
 * account lookups. DoQuery clears both lists, sets IsBusy, and either sends one live request for
 * today or walks day by day through history requests. A range ending today switches to the live
 * request for today. Each callback resends the same request for the next 500-row page, and only
 * the last callback replaces Infos with tmpList sorted by init_date and strike_time. The preset
 * flags and the two dates stay in step through DateCompare.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using System.Windows;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Telerik.Windows.Data;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo.DataObject;
using WELVAVEX.Client.MessageManager;

namespace WELVAVEX.Client.T0Rpt
{
    public class T0SerialOfDealQueryViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Stays false until Init completes. Until then, DoQuery returns without doing anything.
        /// </summary>
        private bool isload = false;

        /// <summary>
        /// 表格ref对象
        /// </summary>
        private RadGridView gridView;

        /// <summary>
        /// 配置列
        /// </summary>
        private ICommand customColumnsCommand;
        /// <summary>
        /// The lock is static, so every instance of this view model shares it. It guards tmpList
        /// while pages are appended and while the sorted copy is made.
        /// </summary>
        private static readonly object dataLock = new object();

        /// <summary>
        /// Holds kept rows from every page and day of one query until the last callback publishes
        /// them. The live query adds to it without clearing, so history days collected earlier are
        /// kept.
        /// </summary>
        private List<DealModel> tmpList;
        /// <summary>
        /// The single day the history chain is reading. It starts at BeginDate and advances one day
        /// at a time.
        /// </summary>
        private DateTime Querydt;

        /// <summary>
        /// Preset ranges stored as begin and end yyyyMMdd strings joined together. The order is
        /// today, last trading day, seven days ago to yesterday, one month ago to yesterday, and
        /// three months ago to yesterday. The switch in DateCompare relies on that order.
        /// </summary>
        private List<string> dateTimeList = new List<string>();
        public T0SerialOfDealQueryViewModel()
        {
            // The font size comes from config key "t0_fontsize", with 13 as the fallback, and is
            // re-read on every system parameter event.
            FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.System, "t0_fontsize", 13);
            base.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<Commom.EventArgs.SysParamSetArg>>().Subscribe(SetSysParam);

            Init();
        }

        private void SetSysParam(object obj)
        {
            FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.System, "t0_fontsize", 13);
        }

        public void Init()
        {
            isload = false;
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);

            // This writes the field directly, so no change notification is raised for the initial
            // Hidden value.
            crossButtonVisibility = Visibility.Hidden;

            // These strings are fixed when the object is built. Only entry 1 is refreshed
            // afterwards.
            dateTimeList.Add(DateTime.Today.ToString("yyyyMMdd") + DateTime.Today.ToString("yyyyMMdd"));
            bool isAuth = false;
            int lastTradingDay = ConfigCenter.Instance.GetLastTradingDay(ref isAuth);
            dateTimeList.Add(lastTradingDay.ToString() + lastTradingDay.ToString());
            // yyyyMMdd drops the time of day, so these keys equal what the week, month and
            // three-month setters produce on the same day.
            dateTimeList.Add(DateTime.Now.AddDays(-7).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-1).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-3).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));

            IsSelectToday = false;
            // The first DateCompare sees EndDate still at its default and selects Other. Assigning
            // EndDate then matches entry 0, and IsSelectToday rewrites both dates to today. The
            // guards in the setters stop the recursion.
            BeginDate = DateTime.Today;
            EndDate = DateTime.Today;

            AccountInfos.Clear();
            AccountInfoViewModel all = new AccountInfoViewModel();
            // "全部" has no product or group numbers set and is selected by default.
            all.Product_Name = "全部";
            AccountInfos.Add(all);
            List<AccountModel> stockAccounts = new List<AccountModel>();
            List<AccountModel> inAccounts = new List<AccountModel>();
            stockAccounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            inAccounts = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();

            // Groups on group number, group name, CoNo, product number and product name, then
            // leaves CoNo out of the projected key.
            var stockAccountInfos = stockAccounts.GroupBy(l => new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name })
                .Select(g => new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name });
            var inAccountInfos = inAccounts.GroupBy(l => new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name })
                .Select(g => new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name });
            foreach (var item in stockAccountInfos)
            {
                AccountInfoViewModel _accountInfo = new AccountInfoViewModel();
                _accountInfo.Exch_group_No = item.Exch_group_No;
                _accountInfo.ExchGroupName = item.ExchGroupName;
                _accountInfo.Product_Name = item.Product_Name;
                _accountInfo.Product_No = item.Product_No;
                AccountInfos.Add(_accountInfo);
            }

            foreach (var item in inAccountInfos)
            {
                // Adds an account from the second source only when its product number and group
                // number pair is not already listed, so a shared pair keeps the stock-account
                // names.
                if (AccountInfos.FirstOrDefault(o => o.Product_No == item.Product_No && o.Exch_group_No == item.Exch_group_No) == null)
                {
                    AccountInfoViewModel _accountInfo = new AccountInfoViewModel();
                    _accountInfo.Exch_group_No = item.Exch_group_No;
                    _accountInfo.ExchGroupName = item.ExchGroupName;
                    _accountInfo.Product_Name = item.Product_Name;
                    _accountInfo.Product_No = item.Product_No;
                    AccountInfos.Add(_accountInfo);
                }
            }
            AccountInfo = AccountInfos.FirstOrDefault();

            StockExchange = new ObservableCollection<ParamNameValue>();
            ParamNameValue param;
            // "全部" carries an empty ParamValue, and each exchange carries its own number as text.
            // Both request builders send the chosen ParamValue as exch_no_str.
            param = new ParamNameValue("全部", "", 0);
            StockExchange.Add(param);
            param = new ParamNameValue("上海证券交易所", "1", 1);
            StockExchange.Add(param);
            param = new ParamNameValue("深圳证券交易所", "2", 2);
            StockExchange.Add(param);
            param = new ParamNameValue("沪港通证券交易所", "3", 3);
            StockExchange.Add(param);
            param = new ParamNameValue("深港通证券交易所", "4", 4);
            StockExchange.Add(param);
            param = new ParamNameValue("中国金融期货交易所", "11", 11);
            StockExchange.Add(param);
            param = new ParamNameValue("上海商品期货交易所", "12", 12);
            StockExchange.Add(param);
            param = new ParamNameValue("大连商品期货交易所", "13", 13);
            StockExchange.Add(param);
            param = new ParamNameValue("郑州商品期货交易所", "14", 14);
            StockExchange.Add(param);
            // Defaults to "全部".
            Exchange = StockExchange.FirstOrDefault();


            Infos = new ObservableCollection<DealModel>();
            tmpList = new List<DealModel>();
            // Infos and tmpList exist before this flag lets DoQuery run.
            isload = true;
        }

        /// <summary>
        /// The view must call this before export or the column dialog, because both use gridView.
        /// It applies the layout saved under "T0RptOrderDetailView", the same key the column dialog
        /// edits.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("T0RptOrderDetailView", gridView);
        }

        #region 显示列

        public ICommand CustomColumnsCommand
        {
            get
            {
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }

                return this.customColumnsCommand;
            }
        }

        /// <summary>
        /// Opens the column dialog under the same key and grid as SetRadGridView.
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("T0RptOrderDetailView", gridView, null);
            ShowDialog<GridParamDlgView>(vm);
        }

        #endregion

        #region 数据导出

        /// <summary>
        /// 数据导出
        /// </summary>
        private ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (this._exportDataCommand == null)
                {
                    this._exportDataCommand = new DelegateCommand(ExportData);
                }

                return this._exportDataCommand;
            }
        }
        /// <summary>
        /// Passes gridView and this view model to the export helper. gridView is null until
        /// SetRadGridView runs.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper _gridViewExportHelper = new GridViewExportHelper();
            _gridViewExportHelper.Export(gridView, this);
        }

        #endregion

        /// <summary>
        /// Removing the stock hides the clear button through the SelectedStockModel setter.
        /// Requests then send stock code number 0.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedStockModel = null;
            CodeText = "";
        }

        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set
            {
                SetProperty(ref crossButtonVisibility, value);
            }
        }

        private StockCodeInfo selectedstockModel;
        public StockCodeInfo SelectedStockModel
        {
            get { return selectedstockModel; }
            set
            {
                // Ignores a repeat of the same object. Otherwise the clear button is visible only
                // while a stock is chosen.
                if (selectedstockModel != value)
                {
                    SetProperty(ref selectedstockModel, value);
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
        }

        private string codeText;
        /// <summary>
        /// 证券搜索框输入内容
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref codeText, value); }
        }


        private bool isSelectToday;
        public bool IsSelectToday
        {
            get { return isSelectToday; }
            set
            {
                // Only a change to true rewrites the dates to today. The inequality check ends the
                // loop with DateCompare, which sets flags back through these setters.
                if (isSelectToday != value)
                {
                    SetProperty(ref isSelectToday, value);
                    if (value)
                    {
                        BeginDate = DateTime.Today;
                        EndDate = DateTime.Today;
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
                if (isSelectYesDay != value)
                {
                    SetProperty(ref isSelectYesDay, value);
                    if (value)
                    {
                        bool isAuth = false;
                        int lastTradingDay = ConfigCenter.Instance.GetLastTradingDay(ref isAuth);
                        // A last trading day of 0 leaves the dates as they are. When isAuth is
                        // true, entry 1 is rewritten before the dates change, so the DateCompare
                        // runs that follow can match it.
                        if (lastTradingDay != 0)
                        {
                            if (isAuth)
                            {
                                dateTimeList[1] = lastTradingDay.ToString() + lastTradingDay.ToString();
                            }
                            // Turns yyyyMMdd into yyyy-MM-dd. A dash at index 4 gives yyyy-MMdd,
                            // and a dash at index 7 gives yyyy-MM-dd, which then parses to a date
                            // at midnight.
                            string lastDay = lastTradingDay.ToString().Insert(4, "-");
                            lastDay = lastDay.Insert(7, "-");
                            EndDate = BeginDate = Convert.ToDateTime(lastDay);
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
                    SetProperty(ref isSelectWeek, value);
                    if (value)
                    {
                        // The current time of day is kept, but only the yyyyMMdd text is compared,
                        // so this range matches entry 2. It runs from seven days back through
                        // yesterday.
                        BeginDate = DateTime.Now.AddDays(-7);
                        EndDate = DateTime.Now.AddDays(-1);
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
                        // AddMonths uses the last day of the earlier month when that month is
                        // shorter. Init builds entry 3 the same way.
                        BeginDate = DateTime.Now.AddMonths(-1);
                        EndDate = DateTime.Now.AddDays(-1);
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
                        BeginDate = DateTime.Now.AddMonths(-3);
                        EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }

        private bool isSelectOther;
        public bool IsSelectOther
        {
            get { return isSelectOther; }
            // No guard and no date change: DateCompare sets this flag only when nothing else
            // matched.
            set
            {
                SetProperty(ref isSelectOther, value);
            }
        }

        private DateTime beginDate;
        public DateTime BeginDate
        {
            get { return beginDate; }
            set
            {
                // Each assignment reruns DateCompare, so changing both dates passes through a
                // half-changed range before the flags settle.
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
        /// Looks up the current range among the presets and sets exactly one flag through the
        /// setters. Matching the index turns on that preset, and no match selects Other.
        /// </summary>
        private void DateCompare()
        {
            // For example, a range from today to today gives the same 16-character string as entry
            // 0.
            string beginDateendDate = BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd");

            bool isAuth = false;
            int lastTradingDay = ConfigCenter.Instance.GetLastTradingDay(ref isAuth);

            // Refreshes entry 1 from the last trading day on every call when isAuth comes back
            // true, so a later trading day is still recognised.
            if (isAuth)
            {
                dateTimeList[1] = lastTradingDay.ToString() + lastTradingDay.ToString();
            }

            // FindIndex returns -1 when nothing matches, which lands in the default case. Turning
            // a flag on re-enters this method through its setter with the same day values.
            switch (dateTimeList.FindIndex(o => o == (beginDateendDate)))
            {
                case 0: IsSelectToday = true; IsSelectYesDay = false; IsSelectWeek = false; IsSelectMonth = false; IsSelectThreeM = false; IsSelectOther = false;
                    break;
                case 1: IsSelectToday = false; IsSelectYesDay = true; IsSelectWeek = false; IsSelectMonth = false; IsSelectThreeM = false; IsSelectOther = false;
                    break;
                case 2: IsSelectToday = false; IsSelectYesDay = false; IsSelectWeek = true; IsSelectMonth = false; IsSelectThreeM = false; IsSelectOther = false;
                    break;
                case 3: IsSelectToday = false; IsSelectYesDay = false; IsSelectWeek = false; IsSelectMonth = true; IsSelectThreeM = false; IsSelectOther = false;
                    break;
                case 4: IsSelectToday = false; IsSelectYesDay = false; IsSelectWeek = false; IsSelectMonth = false; IsSelectThreeM = true; IsSelectOther = false;
                    break;
                default: IsSelectToday = false; IsSelectYesDay = false; IsSelectWeek = false; IsSelectMonth = false; IsSelectThreeM = false; IsSelectOther = true;
                    break;
            }

        }

        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set { SetProperty(ref accountInfos, value); }
        }

        private AccountInfoViewModel accountInfo;
        public AccountInfoViewModel AccountInfo
        {
            get { return accountInfo; }
            set { SetProperty(ref accountInfo, value); }
        }

        /// <summary>
        /// Replaced by a new sorted collection when a query ends. DoQuery empties the current one
        /// before starting.
        /// </summary>
        private ObservableCollection<DealModel> _Infos;
        public ObservableCollection<DealModel> Infos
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

                return this.queryCommand;
            }
        }

        /// <summary>
        /// Returns without effect before Init finishes or while a query is running. A begin date
        /// after the end date shows a warning and sends nothing. For example, a range from a week
        /// ago to yesterday uses only history requests.
        /// </summary>
        public void DoQuery()
        {
            if (!isload) return;
            if (IsBusy) return;
            if (BeginDate > EndDate)
            {
                AlertWarning("开始时间应该小于等于结束时间，请重新输入。");
                return;
            }

            // Stays set until a callback publishes, a send is refused or an error reply arrives.
            IsBusy = true;
            // Emptying in place leaves the grid blank while pages load.
            if (Infos.Count > 0)
            {
                Infos.Clear();
            }
            if (tmpList.Count > 0)
            {
                tmpList.Clear();
            }

            // A range of only today uses the live query, which sends no dates. A longer range
            // ending today fetches the earlier days as history and then today live.
            if (IsSelectToday)
                QueryDataInfo();
            else if (EndDate.Year == DateTime.Now.Year && EndDate.Month == DateTime.Now.Month && EndDate.Day == DateTime.Now.Day && BeginDate.Date >= DateTime.Today)
                QueryDataInfo();
            else
                HisQueryDataInfoOnce();
        }

        #region 当日Data 
        /// <summary>
        /// Builds the first live page with 500 rows from row_id 0. Company and operator come from
        /// the common DTO, product and group from the chosen account, and stock number 0 is sent
        /// when none is chosen. No dates are set.
        /// </summary>
        private void QueryDataInfo()
        {
            Operator _oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_5_122DTO pBody = new ReqFunctdsecuL_5_122DTO(_oper.CommonDTO);
            // The menu number is looked up from the request's own function code.
            pBody.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(pBody.CommonDTO.func_code);
            pBody.co_no = pBody.CommonDTO.opor_co_no;

            pBody.pd_no = AccountInfo.Product_No;
            pBody.exch_group_no = AccountInfo.Exch_group_No;
            pBody.busi_opor_no = pBody.CommonDTO.operator_no;

            // When Exchange is null, exch_no_str keeps whatever the DTO sets. "全部" sends an empty
            // string.
            if (Exchange != null)
            {
                pBody.exch_no_str = Exchange.ParamValue;
            }

            if (SelectedStockModel == null)
                pBody.stock_code_no = 0;
            else
                pBody.stock_code_no = SelectedStockModel.StockCodeNo;

            pBody.row_count = 500;
            pBody.row_id = 0;
            pBody.ReqCount = pBody.row_count;
            string reqSeq = null;
            // A refused send clears the busy flag, and nothing will publish.
            if (!_oper.TradeLogic.AsyncSend(pBody, out reqSeq, Instance_OnReceviedDataInfo, 5000))
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Handles one live reply. It keeps the matching rows, then requests the next page or
        /// publishes the sorted result.
        /// </summary>
        private void Instance_OnReceviedDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Detaches itself first, and each resend passes the handler again, so one reply runs
            // it once.
            req.OnReceviedCallBack -= Instance_OnReceviedDataInfo;

            if (req.IsSuccess)
            {
                var data = TrdSecuRpt.GetFunctdsecuL_5_122Models(req, unpack);

                // This is the number of rows returned, before filtering, and paging depends on it.
                var count = data.Count();
                lock (dataLock)
                {
                    var dct = data.Where(o => o.order_oper_way == "14" || o.order_oper_way == "91");

                    foreach (var item in dct)
                    {
                        if (item.record_valid_flag == 1)
                        {
                            // A row whose lookups or conversion throw is skipped, and the
                            // remaining rows are still processed.
                            try
                            {
                                StockCodeInfo s = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                                ProductInfoDataModel p = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                                ExchGroupInfoDatasModel e = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                                AssetInfoModel ass=  DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);
                                DealModel tmpOrder = new DealModel(item);
                                // A missing stock gets an empty code and "异常," plus its number as
                                // its name. Product and group use the same pattern, and a missing
                                // asset account shows its number and a not-found note.
                                if (s != null)
                                {
                                    tmpOrder.stock_code = s.StockCode;
                                    tmpOrder.stock_name = s.StockName;
                                }
                                else
                                {
                                    tmpOrder.stock_code = "";
                                    tmpOrder.stock_name = "异常," + item.stock_code_no;
                                }

                                if (p != null)
                                    tmpOrder.pd_name = p.pd_name;
                                else
                                    tmpOrder.pd_name = "异常," + item.pd_no;

                                if (e != null)
                                    tmpOrder.exch_group_name = e.exch_group_name;
                                else
                                    tmpOrder.exch_group_name = "异常," + item.exch_group_no;
                                if (ass != null)
                                {
                                    tmpOrder.asset_acco_name = ass.asset_acco_name;
                                }
                                else
                                {
                                    tmpOrder.asset_acco_name = item.asset_acco_no + "异常,未找到相关信息";
                                }

                                tmpList.Add(tmpOrder);
                            }
                            catch (Exception exception)
                            {
                                string error = exception.Message;
                            }
                        }
                    }
                }

                // The last returned row's row_id is where the next page begins.
                ulong maxMinId = 0;
                if (count > 0)
                {
                    maxMinId = data[count - 1].row_id;
                }

                // A full page of 500 or more rows with a nonzero last row_id is followed by a
                // resend of the same request from that row. For example, 730 returned rows arrive
                // as 500 and then 230, and the second page ends the chain.
                if (count >= req.ReqCount && maxMinId > 0)
                {
                    Operator _oper = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_5_122DTO _req = (ReqFunctdsecuL_5_122DTO)req;
                    _req.row_id = maxMinId;
                    string reqSeq = null;
                    if (!_oper.TradeLogic.AsyncSend(_req, out reqSeq, Instance_OnReceviedDataInfo, 5000))
                    {
                        IsBusy = false;
                    }
                    return;
                }
                else
                {
                    // Publishes everything collected, ordered by init_date and then strike_time.
                    // The busy flag is cleared inside the lock.
                    lock (dataLock)
                    {
                        Infos = new ObservableCollection<DealModel>(
                            tmpList.OrderBy(p => p.init_date).ThenBy(p => p.strike_time)
                            );
                        IsBusy = false;
                    }
                }
            }
            else
            {
                // The error is logged and the busy flag cleared. Collected rows are not shown.
                WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0);
                IsBusy = false;
            }
        }

        #endregion

        #region 历史Data 
        /// <summary>
        /// Starts the history chain at BeginDate. It uses the same filters as the live request,
        /// with begin_date and end_date both set to that single day.
        /// </summary>
        private void HisQueryDataInfoOnce()
        {
            Querydt = BeginDate;

            Operator _oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_5_123DTO pBody = new ReqFunctdsecuL_5_123DTO(_oper.CommonDTO);
            pBody.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(pBody.CommonDTO.func_code);
            pBody.co_no = pBody.CommonDTO.opor_co_no;
            pBody.pd_no = AccountInfo.Product_No;
            pBody.exch_group_no = AccountInfo.Exch_group_No;
            pBody.busi_opor_no = pBody.CommonDTO.operator_no;

            if (Exchange != null)
            {
                pBody.exch_no_str = Exchange.ParamValue;
            }

            if (SelectedStockModel == null)
                pBody.stock_code_no = 0;
            else
                pBody.stock_code_no = SelectedStockModel.StockCodeNo;

            pBody.row_count = 500;
            pBody.row_id = 0;
            pBody.ReqCount = pBody.row_count;

            // The day's yyyyMMdd text becomes an eight-digit integer.
            pBody.begin_date = int.Parse(Querydt.ToString("yyyyMMdd"));
            pBody.end_date = int.Parse(Querydt.ToString("yyyyMMdd"));
            string reqSeq = null;
            if (!_oper.TradeLogic.AsyncSend(pBody, out reqSeq, Instance_OnReceviedHisOnceDataInfo, 5000))
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Pages through one day, then advances to the next day, hands today to the live query, or
        /// publishes.
        /// </summary>
        private void Instance_OnReceviedHisOnceDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedHisOnceDataInfo;

            if (req.IsSuccess)
            {
                var data = TrdSecuRpt.GetFunctdsecuL_5_123Models(req, unpack);

                // Counted before filtering, as in the live handler.
                var count = data.Count();

                lock (dataLock)
                {
                    foreach (var item in data.Where(o => o.order_oper_way == "14" || o.order_oper_way == "91"))
                    {
                        if (item.record_valid_flag == 1)
                        {
                            try
                            {
                                StockCodeInfo s = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                                ProductInfoDataModel p = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                                ExchGroupInfoDatasModel e = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                                AssetInfoModel ass = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);
                                DealModel tmpOrder = new DealModel(item);
                                if (s != null)
                                {
                                    tmpOrder.stock_code = s.StockCode;
                                    tmpOrder.stock_name = s.StockName;
                                }
                                else
                                {
                                    tmpOrder.stock_code = "";
                                    tmpOrder.stock_name = "异常," + item.stock_code_no;
                                }

                                // Here the product and group placeholders do not include the
                                // number.
                                if (p != null)
                                    tmpOrder.pd_name = p.pd_name;
                                else
                                    tmpOrder.pd_name = "异常,未找到相关信息";

                                if (e != null)
                                    tmpOrder.exch_group_name = e.exch_group_name;
                                else
                                    tmpOrder.exch_group_name = "异常,未找到相关信息";

                                if (ass != null)
                                {
                                    tmpOrder.asset_acco_name = ass.asset_acco_name;
                                }
                                else
                                {
                                    tmpOrder.asset_acco_name = item.asset_acco_no + "异常,未找到相关信息";
                                }

                                tmpList.Add(tmpOrder);
                            }
                            catch (Exception exception)
                            {
                                string error = exception.Message;
                            }
                        }
                    }
                }

                ulong maxMinId = 0;
                if (count > 0)
                {
                    maxMinId = data[count - 1].row_id;
                }

                // Requests the next page of the same day. The dates stay unchanged.
                if (count >= req.ReqCount && maxMinId > 0)
                {
                    Operator _oper = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_5_123DTO _req = (ReqFunctdsecuL_5_123DTO)req;
                    _req.row_id = maxMinId;
                    string reqSeq = null;
                    if (!_oper.TradeLogic.AsyncSend(_req, out reqSeq, Instance_OnReceviedHisOnceDataInfo, 5000))
                    {
                        IsBusy = false;
                    }
                    return;
                }
                else if (Querydt < EndDate && !(EndDate.Date == DateTime.Today && Querydt.Date >= DateTime.Today.AddDays(-1)))
                {
                    Querydt = Querydt.AddDays(1);
                    Operator _oper = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_5_123DTO _req = (ReqFunctdsecuL_5_123DTO)req;
                    // Paging restarts at row_id 0 for each new day.
                    _req.row_id = 0;
                    _req.begin_date = int.Parse(Querydt.ToString("yyyyMMdd"));
                    _req.end_date = int.Parse(Querydt.ToString("yyyyMMdd"));
                    string reqSeq = null;
                    if (!_oper.TradeLogic.AsyncSend(_req, out reqSeq, Instance_OnReceviedHisOnceDataInfo, 5000))
                    {
                        IsBusy = false;
                    }
                    return;
                }
                else if (EndDate.Date == DateTime.Today)
                {
                    // Today's deals come from the live query, which publishes all collected rows.
                    QueryDataInfo();
                    return;
                }

                else
                {
                    // The range ended before today, so every collected day is published, ordered
                    // by init_date and then strike_time.
                    lock (dataLock)
                    {
                        Infos = new ObservableCollection<DealModel>(
                            tmpList.OrderBy(p => p.init_date).ThenBy(p => p.strike_time)
                            );
                    }
                    IsBusy = false;
                }
            }
            else
            {
                // The busy flag is cleared and the error logged. Rows gathered so far stay
                // unpublished.
                IsBusy = false;
                WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0);
            }
        }
        #endregion
    }
}
