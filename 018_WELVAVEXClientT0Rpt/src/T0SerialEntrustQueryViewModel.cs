/*
 * Runs a query window for entrust rows whose order_oper_way is "14" or "91" and whose
 * record_valid_flag is 1. Each row is given names from stock, product, exchange group and asset
 * account lookups. The chosen account, side, stock, price and date range become request fields.
 * DoQuery clears both lists, sets IsBusy and starts an asynchronous chain. The callbacks of that
 * chain send every further page or day, so IsBusy stays set until the chain publishes, a send is
 * refused or the server returns an error. The preset flags and BeginDate/EndDate keep each other
 * in step through DateCompare.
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
    /// <summary>
    /// View model for the same-day round-trip entrust list. A range of only today is read with one
    /// live query. Any other range is read one day at a time, and a range ending today reads today
    /// with the live query. Both paths page through results into tmpList and publish a sorted
    /// Infos only after the last page arrives.
    /// </summary>
    public class T0SerialEntrustQueryViewModel : LDWindowViewModel
    {
        /// <summary>
        /// False until Init has built every list. While it is false, DoQuery returns at once, so a
        /// query cannot start on a half-built view model.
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
        /// The field is static, so one lock object is shared by every instance of this view model.
        /// It guards tmpList while a page is appended and while the sorted snapshot is taken from
        /// it.
        /// </summary>
        private static readonly object dataLock = new object();

        /// <summary>
        /// Gathers kept rows across every page and every day of one query. DoQuery empties it, and
        /// only the last callback of a chain copies it into Infos. The live query never clears it,
        /// so rows from earlier history days are still here when a range ending today moves on to
        /// today.
        /// </summary>
        private List<EntrustModel> tmpList;
        /// <summary>
        /// The day the history chain is currently asking for. It starts at BeginDate and only moves
        /// forward, one day per step, in OnReceviedHisOnceDataInfo.
        /// </summary>
        private DateTime Querydt;

        /// <summary>
        /// Preset ranges stored as begin and end yyyyMMdd strings joined together. Index 0 is
        /// today, 1 the last trading day, 2 seven days ago to yesterday, 3 one month ago to
        /// yesterday, and 4 three months ago to yesterday. DateCompare maps each index to one flag,
        /// so the Add order in Init must stay in this order.
        /// </summary>
        private List<string> dateTimeList = new List<string>();
        public T0SerialEntrustQueryViewModel()
        {
            // The font size is read from the system config key "t0_fontsize" and falls back to 13.
            // SetSysParam reads the same key again.
            FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.System, "t0_fontsize", 13);
            // Every system parameter change event refreshes the font size through SetSysParam.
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

            // The clear-stock button starts hidden because no stock is selected yet.
            CrossButtonVisibility = Visibility.Hidden;

            // These strings are built once, from the clock at construction. Only entry 1 is
            // rewritten later, and that happens in IsSelectYesDay.
            dateTimeList.Add(DateTime.Today.ToString("yyyyMMdd") + DateTime.Today.ToString("yyyyMMdd"));
            bool isAuth = false;
            // isAuth comes back through ref, but this first entry is stored whatever its value is.
            int lastTradingDay = ConfigCenter.Instance.GetLastTradingDay(ref isAuth);
            dateTimeList.Add(lastTradingDay.ToString() + lastTradingDay.ToString());
            // The yyyyMMdd format drops the time of day. On the same day, these keys therefore
            // equal the strings that the week, month and three-month setters produce.
            dateTimeList.Add(DateTime.Now.AddDays(-7).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-1).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-3).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));

            IsSelectToday = false;
            // BeginDate is assigned while EndDate still holds its default value, so the first
            // DateCompare finds no match and sets IsSelectOther. Assigning EndDate then matches
            // entry 0, and IsSelectToday turns on. Its setter writes today into both dates once
            // more. The inequality checks in the flag setters end this chain of calls.
            BeginDate = DateTime.Today;
            EndDate = DateTime.Today;

            AccountInfos.Clear();
            // The first entry is named "全部" and has no product or group numbers set. It becomes
            // the default selection further down.
            AccountInfoViewModel all = new AccountInfoViewModel();
            all.Product_Name = "全部";
            AccountInfos.Add(all);
            List<AccountModel> stockAccounts = new List<AccountModel>();
            List<AccountModel> inAccounts = new List<AccountModel>();
            stockAccounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            inAccounts = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();

            // Rows are grouped on group number, group name, CoNo, product number and product name.
            // CoNo is then left out of each projected key.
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

            // An account from the second source is added only when no listed entry already has the
            // same product number and group number. A pair present in both sources therefore
            // appears once, with the names taken from the stock accounts.
            foreach (var item in inAccountInfos)
            {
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
            // Selects the first entry, "全部".
            AccountInfo = AccountInfos.FirstOrDefault();

            SideCollection = new ObservableCollection<ParamNameValue>();
            // Both request builders read only the chosen side's ParamValue. A value of "1" sends
            // 1, and any other value sends 2.
            SideCollection.Add(new ParamNameValue(Side_Type.Buy_cn, Side_Type.Buy, 1));
            SideCollection.Add(new ParamNameValue(Side_Type.Sell_cn, Side_Type.Sell, 2));
            Side = SideCollection.FirstOrDefault();

            // Infos and tmpList must exist before isload becomes true, because DoQuery reads Count
            // on both of them.
            Infos = new ObservableCollection<EntrustModel>();
            tmpList = new List<EntrustModel>();
            isload = true;
        }

        /// <summary>
        /// The view must call this before the column dialog or export is used. Both of them read
        /// gridView, and this is the only place it is set. It applies the column layout saved under
        /// "T0RptEntrustView", the same key the column dialog edits.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("T0RptEntrustView", gridView);
        }

        #region 显示列

        /// <summary>
        /// The command is created on first read and reused afterwards.
        /// </summary>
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
        /// Opens the column dialog on the same grid and under the same layout key as
        /// SetRadGridView.
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("T0RptEntrustView", gridView, null);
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
        /// Passes gridView and this view model to the export helper. gridView stays null until
        /// SetRadGridView has run.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper _gridViewExportHelper = new GridViewExportHelper();
            _gridViewExportHelper.Export(gridView, this);
        }

        #endregion

        /// <summary>
        /// Clears the stock filter, which hides the clear button through the SelectedStockModel
        /// setter, and empties the search text. Later requests then send stock code number 0.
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
                // Assigning the same object again does nothing. Otherwise the clear button is
                // shown only while a stock is chosen.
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
                // Turning the flag on writes today into both dates; turning it off leaves the
                // dates unchanged. The inequality check matters because DateCompare sets the flags
                // back through these setters. Without it, each date assignment would start another
                // round.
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
                        // A last trading day of 0 leaves the dates unchanged. When isAuth comes
                        // back true, entry 1 is rewritten before the dates are assigned. The
                        // DateCompare runs that the assignment triggers can then match preset 1.
                        if (lastTradingDay != 0)
                        {
                            if (isAuth)
                            {
                                dateTimeList[1] = lastTradingDay.ToString() + lastTradingDay.ToString();
                            }
                            // The eight-digit yyyyMMdd number becomes yyyy-MM-dd in two steps. A
                            // dash at index 4 gives yyyy-MMdd, and a dash at index 7 then gives
                            // yyyy-MM-dd. Convert.ToDateTime parses that text into a date with no
                            // time of day.
                            string lastDay = lastTradingDay.ToString().Insert(4, "-");
                            lastDay = lastDay.Insert(7, "-");
                            // The chained assignment sets BeginDate first and EndDate second, and
                            // each one triggers DateCompare.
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
                        // Both dates keep the current time of day. DateCompare compares only the
                        // yyyyMMdd text, so the range still matches entry 2: seven days back
                        // through yesterday, without today.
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
                        // AddMonths keeps the day number when the earlier month has it. Otherwise
                        // it uses that month's last day, so the 31st becomes the 30th or an
                        // earlier day. Init builds entry 3 with the same call, so both agree on
                        // the same day.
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
            set
            {
                // This setter has no guard and changes no dates. The flag is only ever an outcome
                // of DateCompare.
                SetProperty(ref isSelectOther, value);
            }
        }

        private DateTime beginDate;
        public DateTime BeginDate
        {
            get { return beginDate; }
            set
            {
                // Every assignment reruns DateCompare. Setting both dates one after the other
                // passes through a state where only one has changed, and the flags settle after
                // the second assignment.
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
        /// The begin and end yyyyMMdd key is rebuilt and looked up in dateTimeList for each test.
        /// The found index turns its flag on and the others off, and no match turns on
        /// IsSelectOther. For example, seven days ago through yesterday gives index 2 and turns on
        /// IsSelectWeek. Switching a flag on re-enters this method through that flag's setter,
        /// which assigns dates with the same day values.
        /// </summary>
        private void DateCompare()
        {
            if (dateTimeList.FindIndex(o => o == (BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd"))) == 0)
            {
                IsSelectToday = true;
                IsSelectYesDay = false;
                IsSelectWeek = false;
                IsSelectMonth = false;
                IsSelectThreeM = false;
                IsSelectOther = false;
            }
            else if (dateTimeList.FindIndex(o => o == (BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd"))) == 1)
            {
                IsSelectToday = false;
                IsSelectYesDay = true;
                IsSelectWeek = false;
                IsSelectMonth = false;
                IsSelectThreeM = false;
                IsSelectOther = false;
            }
            else if (dateTimeList.FindIndex(o => o == (BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd"))) == 2)
            {
                IsSelectToday = false;
                IsSelectYesDay = false;
                IsSelectWeek = true;
                IsSelectMonth = false;
                IsSelectThreeM = false;
                IsSelectOther = false;
            }
            else if (dateTimeList.FindIndex(o => o == (BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd"))) == 3)
            {
                IsSelectToday = false;
                IsSelectYesDay = false;
                IsSelectWeek = false;
                IsSelectMonth = true;
                IsSelectThreeM = false;
                IsSelectOther = false;
            }
            else if (dateTimeList.FindIndex(o => o == (BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd"))) == 4)
            {
                IsSelectToday = false;
                IsSelectYesDay = false;
                IsSelectWeek = false;
                IsSelectMonth = false;
                IsSelectThreeM = true;
                IsSelectOther = false;
            }
            else
            {
                IsSelectToday = false;
                IsSelectYesDay = false;
                IsSelectWeek = false;
                IsSelectMonth = false;
                IsSelectThreeM = false;
                IsSelectOther = true;
            }
        }

        /// <summary>
        /// Holds the "全部" entry followed by one entry per product and group pair. AccountInfo holds
        /// the selection.
        /// </summary>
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
        /// When a query finishes, Infos is replaced with a new collection rather than refilled.
        /// DoQuery empties the old collection first.
        /// </summary>
        private ObservableCollection<EntrustModel> _Infos;
        public ObservableCollection<EntrustModel> Infos
        {
            get { return _Infos; }
            set { SetProperty(ref _Infos, value); }
        }

        private ObservableCollection<ParamNameValue> sideCollection;
        public ObservableCollection<ParamNameValue> SideCollection
        {
            get { return sideCollection; }
            set { SetProperty(ref sideCollection, value); }
        }

        private ParamNameValue side;
        public ParamNameValue Side
        {
            get { return side; }
            set { SetProperty(ref side, value); }
        }

        /// <summary>
        /// Sent scaled by 10000 when it is above zero, and as 0 otherwise.
        /// </summary>
        private decimal price = 0;
        public decimal Price
        {
            get { return price; }
            set { SetProperty(ref price, value); }
        }

        private ObservableCollection<EntrustStatuParamValue> positionKindCollection;
        public ObservableCollection<EntrustStatuParamValue> PositionKindCollection
        {
            get { return positionKindCollection; }
            set { SetProperty(ref positionKindCollection, value); }
        }

        private EntrustStatuParamValue positionKind;
        /// <summary>
        /// When this is null, both request builders leave order_oper_way_str as the DTO sets it.
        /// </summary>
        public EntrustStatuParamValue PositionKind
        {
            get { return positionKind; }
            set { SetProperty(ref positionKind, value); }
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
        /// ago to yesterday runs only the history chain and publishes from its last callback.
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

            // Set before anything is sent. Only the end of a chain clears it again.
            IsBusy = true;
            // Emptying Infos in place keeps the grid blank while pages arrive.
            if (Infos.Count > 0)
            {
                Infos.Clear();
            }
            if (tmpList.Count > 0)
            {
                tmpList.Clear();
            }

            // A range of only today takes the live query, which carries no dates. A longer range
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
        /// Builds the first page of the live request. The company and operator come from the common
        /// DTO, the product and group from the selected account, and the stock number is 0 when no
        /// stock is chosen. Pages hold 500 rows starting at row_id 0. ReqCount keeps the page size
        /// that the callback compares each reply against.
        /// </summary>
        private void QueryDataInfo()
        {
            Operator _oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_2_111DTO pBody = new ReqFunctdsecuL_2_111DTO(_oper.CommonDTO);
            // The menu number is looked up from the request's own function code.
            pBody.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(pBody.CommonDTO.func_code);
            pBody.co_no = pBody.CommonDTO.opor_co_no;
            pBody.pd_no = AccountInfo.Product_No;
            pBody.exch_group_no = AccountInfo.Exch_group_No;
            pBody.busi_opor_no = pBody.CommonDTO.operator_no;

            if (SelectedStockModel == null)
                pBody.stock_code_no = 0;
            else
                pBody.stock_code_no = SelectedStockModel.StockCodeNo;

            // For example, a price of 12.345 is sent as 123450. The cast drops anything past four
            // decimal places, so 1.23456 becomes 12345.
            if (Price != null && Price > 0)
                pBody.price = (long)(Price * 10000);
            else
                pBody.price = (long)0;
            pBody.exch_no = Side.ParamValue == "1" ? 1 : 2;
            if (PositionKind != null)
                pBody.order_oper_way_str = PositionKind.ParamValue;
            pBody.row_count = 500;
            pBody.row_id = 0;
            pBody.ReqCount = pBody.row_count;
            string reqSeq = null;
            // A refused send clears the busy flag at once. No callback will then publish, so Infos
            // stays empty.
            if (!_oper.TradeLogic.AsyncSend(pBody, out reqSeq, OnReceviedDataInfo))
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Handles one reply of the live query. It keeps the matching rows, then either requests
        /// the next page or publishes Infos.
        /// </summary>
        private void OnReceviedDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // The handler detaches itself from the request first. Each resend below passes it
            // again, so it runs once per reply.
            req.OnReceviedCallBack -= OnReceviedDataInfo;

            if (req.IsSuccess)
            {
                var data = TrdSecuRpt.GetFunctdsecuL_2_111Models(req, unpack);

                // count is the number of rows before filtering. Paging follows what the server
                // returned, not how many rows were kept.
                var count = data.Count();

                lock (dataLock)
                {
                    var dct = data.Where(o => o.order_oper_way == "14" || o.order_oper_way == "91");

                    foreach (var item in dct)
                    {
                        if (item.record_valid_flag == 1)
                        {
                            // If a row's lookups or conversion throw, that row is left out and the
                            // loop goes on to the next one.
                            try
                            {
                                StockCodeInfo s = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                                ProductInfoDataModel p = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                                ExchGroupInfoDatasModel e = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                                AssetInfoModel ass = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);
                                EntrustModel tmpOrder = new EntrustModel(item);
                                // Missing lookups become text instead of failures. A missing stock
                                // gets an empty code and "异常," plus its number as its name.
                                // Product and group names follow the same pattern with their
                                // numbers. A missing asset account shows its number followed by a
                                // not-found note.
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

                // The row_id of the last returned row is where the next page starts.
                ulong maxMinId = 0;
                if (count > 0)
                {
                    maxMinId = data[count - 1].row_id;
                }

                // A page of 500 or more rows with a nonzero last row_id may have more behind it.
                // The same request object is then resent with row_id moved to that last row. For
                // example, 1200 returned rows arrive as 500, 500 and 200, and the short third page
                // ends the chain.
                if (count >= req.ReqCount && maxMinId > 0)
                {
                    Operator _oper = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_2_111DTO _req = (ReqFunctdsecuL_2_111DTO)req;
                    _req.row_id = maxMinId;
                    string reqSeq = null;
                    if (!_oper.TradeLogic.AsyncSend(_req, out reqSeq, OnReceviedDataInfo))
                    {
                        IsBusy = false;
                    }
                    return;
                }
                else
                {
                    lock (dataLock)
                    {
                        // The snapshot is taken under the lock and ordered by init_date, then
                        // order_time.
                        Infos = new ObservableCollection<EntrustModel>(
                            tmpList.OrderBy(p => p.init_date).ThenBy(p => p.order_time)
                            );
                    }
                    IsBusy = false;
                }
            }
            else
            {
                // An error reply is logged and the busy flag is cleared. Rows already in tmpList
                // are not published.
                WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0);
                IsBusy = false;
            }
        }

        #endregion

        #region 历史Data 
        /// <summary>
        /// Starts the history chain at BeginDate. It sends the same filters as the live request,
        /// plus begin_date and end_date both set to that one day, so each request covers a single
        /// day.
        /// </summary>
        private void HisQueryDataInfoOnce()
        {
            Querydt = BeginDate;

            Operator _oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_2_112DTO pBody = new ReqFunctdsecuL_2_112DTO(_oper.CommonDTO);
            pBody.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(pBody.CommonDTO.func_code);
            pBody.co_no = pBody.CommonDTO.opor_co_no;
            pBody.pd_no = AccountInfo.Product_No;
            pBody.exch_group_no = AccountInfo.Exch_group_No;
            pBody.busi_opor_no = pBody.CommonDTO.operator_no;

            if (SelectedStockModel == null)
                pBody.stock_code_no = 0;
            else
                pBody.stock_code_no = SelectedStockModel.StockCodeNo;

            if (Price != null && Price > 0)
                pBody.price = (long)(Price * 10000);
            else
                pBody.price = (long)0;
            pBody.exch_no = Side.ParamValue == "1" ? 1 : 2;
            if (PositionKind != null)
                pBody.order_oper_way_str = PositionKind.ParamValue;
            pBody.row_count = 500;
            pBody.row_id = 0;
            pBody.ReqCount = pBody.row_count;

            // The day's yyyyMMdd text is parsed into an eight-digit integer.
            pBody.begin_date = int.Parse(Querydt.ToString("yyyyMMdd"));
            pBody.end_date = int.Parse(Querydt.ToString("yyyyMMdd"));
            string reqSeq = null;
            if (!_oper.TradeLogic.AsyncSend(pBody, out reqSeq, OnReceviedHisOnceDataInfo))
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Pages and filters rows the same way as the live handler. After a day's last page it does
        /// one of three things: moves to the next day, hands today to the live query, or publishes.
        /// </summary>
        private void OnReceviedHisOnceDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= OnReceviedHisOnceDataInfo;

            if (req.IsSuccess)
            {
                var data = TrdSecuRpt.GetFunctdsecuL_2_112Models(req, unpack);

                // As in the live handler, count is taken before filtering.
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
                                EntrustModel tmpOrder = new EntrustModel(item);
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

                                // Unlike the live handler, the product and group placeholders here
                                // leave out the number.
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

                // Requests the next page of the same day and leaves begin_date and end_date as
                // they are.
                if (count >= req.ReqCount && maxMinId > 0)
                {
                    Operator _oper = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_2_112DTO _req = (ReqFunctdsecuL_2_112DTO)req;
                    _req.row_id = maxMinId;
                    string reqSeq = null;
                    if (!_oper.TradeLogic.AsyncSend(_req, out reqSeq, OnReceviedHisOnceDataInfo))
                    {
                        IsBusy = false;
                    }
                    return;
                }
                else if (Querydt < EndDate && !(EndDate.Date == DateTime.Today && Querydt.Date >= DateTime.Today.AddDays(-1)))
                {
                    // row_id goes back to 0 because paging starts over for the new day.
                    Querydt = Querydt.AddDays(1);
                    Operator _oper = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_2_112DTO _req = (ReqFunctdsecuL_2_112DTO)req;
                    _req.row_id = 0;
                    _req.begin_date = int.Parse(Querydt.ToString("yyyyMMdd"));
                    _req.end_date = int.Parse(Querydt.ToString("yyyyMMdd"));
                    string reqSeq = null;
                    if (!_oper.TradeLogic.AsyncSend(_req, out reqSeq, OnReceviedHisOnceDataInfo))
                    {
                        IsBusy = false;
                    }
                    return;
                }
                else if (EndDate.Date == DateTime.Today)
                {
                    // Today's orders come from the live query, which publishes all collected rows.
                    QueryDataInfo();
                    return;
                }

                else
                {
                    // The range ended before today, so every collected day is published, ordered
                    // by init_date and then order_time.
                    lock (dataLock)
                    {
                        Infos = new ObservableCollection<EntrustModel>(
                            tmpList.OrderBy(p => p.init_date).ThenBy(p => p.order_time)
                            );
                    }
                    IsBusy = false;
                }
            }
            else
            {
                // On an error, the busy flag is cleared and the message is logged. Rows gathered
                // so far are not shown.
                IsBusy = false;
                WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0);
            }
        }
        #endregion
    }
}
