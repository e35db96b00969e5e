/*
 * Runs a holding profit-and-loss report screen with account, exchange, stock and date-range
 * filters, and shows the results in a Telerik grid. Init fills the filter lists and a table of
 * preset date ranges. The BeginDate and EndDate setters call DateCompare, which matches the
 * current range against that table and sets exactly one of the quick-pick flags; setting a flag in
 * turn writes the dates. DoQuery checks the range and sends either a same-day request (L_4_1) or a
 * historical request (L_4_4) through the operator's TradeLogic. The matching callback detaches
 * itself, resolves names for each returned row into tmpList and replaces Infos, and clears IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.T0Rpt.DataObject;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
namespace WELVAVEX.Client.T0Rpt
{
    public class T0RptHoldPandlViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// Set only by SetRadGridView; DoCustomColumn and ExportData use it, so the view must call
        /// SetRadGridView before either command runs.
        /// </summary>
        RadGridView gridView;
        ICommand customColumnsCommand;

        private ICommand _exportDataCommand;
        /// <summary>
        /// The font size comes from the T0 config key "t0_fontsize", falling back to 13. The same
        /// read runs again each time a SysParamSetArg event is published, so changed system
        /// settings reach an open window.
        /// </summary>
        public T0RptHoldPandlViewModel()
        {
            this.FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.T0, "t0_fontsize", 13);

            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SysParamSetArg>>().Subscribe(SetSysParam);
            Init();
        }
        private void SetSysParam(object obj)
        {
            this.FontSize = ConfigCenter.Instance.GetConfigInt(ConfigType.T0, "t0_fontsize", 13);
        }

        /// <summary>
        /// Bound to the clear button next to the stock code box; runs
        /// OnClearSelectionCommandExecuted.
        /// </summary>
        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> ClearSelectionCommand { get; private set; }

        Visibility crossButtonVisibility;
        StockCodeInfo selectedstockModel;
        string codeText;
        bool isSelectToday;
        bool isSelectYesDay;
        bool isSelectWeek;
        bool isSelectMonth;
        bool isSelectThreeM;
        bool isSelectOther;
        DateTime beginDate;
        DateTime endDate;
        AccountInfoViewModel accountInfo;

        ObservableCollection<HoldingPandlModel> _Infos;

        /// <summary>
        /// Preset ranges, each stored as begin and end in yyyyMMdd joined into one 16-character
        /// string. The index order is today, last trading day, the 7 days up to yesterday, one
        /// month up to yesterday, and three months up to yesterday. It must match the case numbers
        /// in DateCompare.
        /// </summary>
        List<string> dateTimeList = new List<string>();

        public void Init()
        {
            this.ClearSelectionCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(OnClearSelectionCommandExecuted);
            CrossButtonVisibility = Visibility.Hidden;

            // Index 0 is today twice. DateTime.Now is used for the later entries, but the yyyyMMdd
            // format drops the time, so only the calendar day counts.
            dateTimeList.Add(DateTime.Today.ToString("yyyyMMdd") + DateTime.Today.ToString("yyyyMMdd"));
            bool isUpdatedTradingDayFinish = false;
            // Index 1 starts from whatever trading day the config center reports now. DateCompare
            // and IsSelectYesDay overwrite it once that value is reported as updated.
            int lastTradingDay = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetLastTradingDay(ref isUpdatedTradingDayFinish);
            dateTimeList.Add(lastTradingDay.ToString() + lastTradingDay.ToString());
            dateTimeList.Add(DateTime.Now.AddDays(-7).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-1).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(DateTime.Now.AddMonths(-3).ToString("yyyyMMdd") + DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));


            // BeginDate is set while EndDate still holds default(DateTime), so the first
            // DateCompare finds no match and sets IsSelectOther. The EndDate assignment then
            // yields today+today, index 0, which sets IsSelectToday.
            IsSelectToday = false;
            BeginDate = DateTime.Today;
            EndDate = DateTime.Today;
            AccountInfos.Clear();

            // The "全部" entry is inserted first and never has its product or group numbers set, so
            // it reaches the requests with its default values.
            var infoAll = new AccountInfoViewModel();
            infoAll.Product_Name = "全部";
            AccountInfos.Add(infoAll);


            //按照资金帐号模型进行分组，将分组后的结果从新构造为客户端的账户模型
            List<AccountModel> listStock = new List<AccountModel>();
            List<AccountModel> listIn = new List<AccountModel>();

            listStock = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            listIn = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();

            // CoNo is part of the grouping key but is not copied into the result. Two groups that
            // differ only in CoNo therefore produce two entries with the same product and exchange
            // group.
            var accountStockInfos = from l in listStock
                                    group l by new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name } into g
                                    select new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name };
            var accountInInfos = from l in listIn
                                 group l by new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name } into g
                                 select new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name };

            foreach (var item in accountStockInfos)
            {
                AccountInfoViewModel info = new AccountInfoViewModel();
                info.Exch_group_No = item.Exch_group_No;
                info.ExchGroupName = item.ExchGroupName;
                info.Product_Name = item.Product_Name;
                info.Product_No = item.Product_No;

                AccountInfos.Add(info);
            }

            // Groups from the second account source are added only when no entry with the same
            // Product_No and Exch_group_No is present yet. Groups from the first source win, and
            // repeats within the second source are skipped because the check runs against the
            // growing list.
            foreach (var item in accountInInfos)
            {
                if (AccountInfos.FirstOrDefault(o => o.Product_No == item.Product_No && o.Exch_group_No == item.Exch_group_No) == null)
                {
                    AccountInfoViewModel info = new AccountInfoViewModel();
                    info.Exch_group_No = item.Exch_group_No;
                    info.ExchGroupName = item.ExchGroupName;
                    info.Product_Name = item.Product_Name;
                    info.Product_No = item.Product_No;

                    AccountInfos.Add(info);
                }
            }

            // Selects the "全部" entry, because it was added first.
            AccountInfo = AccountInfos.FirstOrDefault();

            // Each ParamNameValue pairs a display name with a string and a numeric code.
            // QueryDataInfo and QueryHisDataInfo send the selected entry's ParamTag as exch_no.
            StockExchange = new ObservableCollection<ParamNameValue>();
            ParamNameValue param1 = new ParamNameValue("全部", "", 0);
            StockExchange.Add(param1);

            ParamNameValue param2 = new ParamNameValue("上海证券交易所", "1",1);
            StockExchange.Add(param2);

            ParamNameValue param3 = new ParamNameValue("深圳证券交易所", "2",2);
            StockExchange.Add(param3);

            ParamNameValue param4 = new ParamNameValue("沪港通证券交易所", "3",3);
            StockExchange.Add(param4);

            ParamNameValue param5 = new ParamNameValue("深港通证券交易所", "4",4);
            StockExchange.Add(param5);

            ParamNameValue param6 = new ParamNameValue("中国金融期货交易所", "11", 11);
            StockExchange.Add(param6);

            ParamNameValue param7 = new ParamNameValue("上海商品期货交易所", "12", 12);
            StockExchange.Add(param7);

            ParamNameValue param8 = new ParamNameValue("大连商品期货交易所", "13", 13);
            StockExchange.Add(param8);

            ParamNameValue param9 = new ParamNameValue("郑州商品期货交易所", "14", 14);
            StockExchange.Add(param9);

            // Defaults to the first entry, the "全部" option.
            Exchange = StockExchange.FirstOrDefault();


        }

        /// <summary>
        /// Applies the saved column layout registered under "T0RptHoldPandlView". DoCustomColumn
        /// uses the same key, so edits made in the column dialog affect this layout.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("T0RptHoldPandlView", gridView);
 

        }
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

        /// <summary>
        /// Opens the column settings dialog for the same grid and layout key that SetRadGridView
        /// initialised.
        /// </summary>
        private void DoCustomColumn()
        {
            var vm = new GridParamDlgViewModel("T0RptHoldPandlView", gridView, null);//添加网格列的Header的表头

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

        /// <summary>
        /// Exports whatever the bound grid currently shows, so the columns hidden by the user are
        /// reflected in the export.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }


        /// <summary>
        /// Nulling SelectedStockModel also hides the cross button through that property's setter.
        /// Clearing CodeText empties the search box, and later queries then omit stock_code_no.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedStockModel = null;
            CodeText = "";
        }
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set
            {
                SetProperty<Visibility>(ref crossButtonVisibility, value);
            }
        }

        /// <summary>
        /// The equality guard skips redundant updates. Any non-null selection shows the clear
        /// button and null hides it, so the button tracks whether a stock filter is active.
        /// </summary>
        public StockCodeInfo SelectedStockModel
        {
            get { return selectedstockModel; }
            set
            {
                if (selectedstockModel != value)
                {
                    SetProperty<StockCodeInfo>(ref selectedstockModel, value);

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

        public string CodeText
        {
            get { return codeText; }
            set
            {
                SetProperty<string>(ref codeText, value);
            }
        }

        /// <summary>
        /// Only a change to true writes the dates. Both date setters call DateCompare, which sets
        /// this flag back through the same setter, and the != guard stops that from recursing.
        /// </summary>
        public bool IsSelectToday
        {
            get
            {
                return isSelectToday;
            }
            set
            {
                if (isSelectToday != value)
                {
                    SetProperty<bool>(ref isSelectToday, value);
                    if (value)
                    {
                        BeginDate = DateTime.Today;
                        EndDate = DateTime.Today;
                    }
                }
            }
        }

        /// <summary>
        /// Selecting this uses the config center's last trading day, not the calendar day before
        /// today. If that value is 0, the flag is set but the dates are left unchanged.
        /// </summary>
        public bool IsSelectYesDay
        {
            get
            {
                return isSelectYesDay;
            }
            set
            {
                if (isSelectYesDay != value)
                {
                    SetProperty<bool>(ref isSelectYesDay, value);
                    if (value)
                    {
                        bool isUpdatedTradingDayFinish = false;
                        int lastTradingDay = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetLastTradingDay(ref isUpdatedTradingDayFinish);
                        // Refreshes preset index 1 once the trading day update is reported
                        // finished, so DateCompare can match the new day.
                        if (lastTradingDay != 0)
                        {
                            if (isUpdatedTradingDayFinish == true)
                            {
                                dateTimeList[1] = lastTradingDay.ToString() + lastTradingDay.ToString();
                            }
                            // The trading day is an eight-digit yyyyMMdd integer. Inserting '-' at
                            // index 4 and then at index 7, since the first insert shifts the rest,
                            // gives yyyy-MM-dd for Convert.ToDateTime.
                            string date = lastTradingDay.ToString().Insert(4,"-");
                            date = date.Insert(7,"-");

                            // The chained assignment sets BeginDate first, so DateCompare runs
                            // once with the old EndDate and then again after EndDate is set. Only
                            // the second run sees the finished range.
                            EndDate = BeginDate = Convert.ToDateTime(date);

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Setting BeginDate first makes DateCompare see a range with the old EndDate, which
        /// usually matches nothing. It briefly flips this flag off and IsSelectOther on; the
        /// EndDate assignment then matches index 2 and turns this flag back on.
        /// </summary>
        public bool IsSelectWeek
        {
            get
            {
                return isSelectWeek;
            }
            set
            {
                if (isSelectWeek != value)
                {
                    SetProperty<bool>(ref isSelectWeek, value);
                    if (value)
                    {
                        BeginDate = DateTime.Now.AddDays(-7);
                        EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }

        public bool IsSelectMonth
        {
            get
            {
                return isSelectMonth;
            }
            set
            {
                if (isSelectMonth != value)
                {
                    SetProperty<bool>(ref isSelectMonth, value);
                    if (value)
                    {
                        BeginDate = DateTime.Now.AddMonths(-1);
                        EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }

        public bool IsSelectThreeM
        {
            get
            {
                return isSelectThreeM;
            }
            set
            {
                if (isSelectThreeM != value)
                {
                    SetProperty<bool>(ref isSelectThreeM, value);
                    if (value)
                    {
                        BeginDate = DateTime.Now.AddMonths(-3);
                        EndDate = DateTime.Now.AddDays(-1);
                    }
                }
            }
        }
        /// <summary>
        /// Has no equality guard and changes no dates. DateCompare sets it whenever the range
        /// matches no preset.
        /// </summary>
        public bool IsSelectOther
        {
            get
            {
                return isSelectOther;
            }
            set
            {
                SetProperty<bool>(ref isSelectOther, value);
            }
        }

        /// <summary>
        /// Every assignment, including those made by the quick-pick flags and by Init, re-runs
        /// DateCompare to keep the flags in step with the range.
        /// </summary>
        public DateTime BeginDate
        {
            get
            {
                return beginDate;
            }
            set
            {
                SetProperty<DateTime>(ref beginDate, value);
                DateCompare();
            }
        }

        public DateTime EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                SetProperty<DateTime>(ref endDate, value);
                DateCompare();
            }
        }

        /// <summary>
        /// Derives the quick-pick flags from the dates rather than the other way round, so a range
        /// typed by hand that equals a preset still lights that preset. Each case sets one flag
        /// true and the rest false.
        /// </summary>
        private void DateCompare()
        {
            // The date portion only is compared. For example, if both dates are today, the key is
            // today's yyyyMMdd written twice, which equals entry 0.
            string beginDateendDate = BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd");

            bool isUpdatedTradingDayFinish = false;
            int lastTradingDay = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetLastTradingDay(ref isUpdatedTradingDayFinish);
            if (isUpdatedTradingDayFinish == true)
            {
                dateTimeList[1] = lastTradingDay.ToString() + lastTradingDay.ToString();
            }
            // FindIndex returns -1 when no preset matches, which falls to default and marks the
            // range as custom.
            switch (dateTimeList.FindIndex(o => o == beginDateendDate))
            {
                case 0:
                    //今天
                    IsSelectToday = true;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    IsSelectThreeM = false;
                    IsSelectOther = false;
                    break;
                case 1:
                    //昨天
                    IsSelectToday = false;
                    IsSelectYesDay = true;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    IsSelectThreeM = false;
                    IsSelectOther = false;
                    break;
                case 2:
                    //本周
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = true;
                    IsSelectMonth = false;
                    IsSelectThreeM = false;
                    IsSelectOther = false;
                    break;
                case 3:
                    //本月
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = true;
                    IsSelectThreeM = false;
                    IsSelectOther = false;
                    break;
                case 4:
                    //本季度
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

        ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set
            {
                SetProperty<ObservableCollection<AccountInfoViewModel>>(ref accountInfos, value);
            }
        }

        /// <summary>
        /// DoQuery's request builders read Product_No, Exch_group_No and AssetAccoNo from this
        /// selection, so it has to be set before a query runs; Init sets it to the first entry.
        /// </summary>
        public AccountInfoViewModel AccountInfo
        {
            get { return accountInfo; }
            set
            {
                SetProperty<AccountInfoViewModel>(ref accountInfo, value);
            }
        }

        public ObservableCollection<HoldingPandlModel> Infos
        {
            get { return _Infos; }
            set
            {
                SetProperty<ObservableCollection<HoldingPandlModel>>(ref _Infos, value);
            }
        }

        ObservableCollection<ParamNameValue> stockExchange;
        public ObservableCollection<ParamNameValue> StockExchange
        {
            get { return stockExchange; }
            set
            {
                SetProperty<ObservableCollection<ParamNameValue>>(ref stockExchange, value);
            }
        }

        ParamNameValue exchange;
        public ParamNameValue Exchange
        {
            get { return exchange; }
            set
            {
                SetProperty<ParamNameValue>(ref exchange, value);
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

        /// <summary>
        /// Rejects a reversed range and any multi-day range ending today. Today's data and history
        /// are served by different requests, so a valid range is either today alone or entirely in
        /// the past.
        /// </summary>
        public void DoQuery()
        {

            if (EndDate.Date < BeginDate.Date)
            {
                AlertWarning("开始时间应该小于等于结束时间，请重新输入。");
                return;
            }
            // Comparing the yyyyMMdd integers orders the days correctly. For example, a range from
            // seven days ago to today is multi-day and ends today, so it is refused.
            if (int.Parse(BeginDate.ToString("yyyyMMdd")) < int.Parse(EndDate.ToString("yyyyMMdd")))
            {
                if (int.Parse(EndDate.ToString("yyyyMMdd")) == int.Parse(DateTime.Now.ToString("yyyyMMdd")))
                {
                    AlertWarning("不能即查历史又查当前，请重新输入。");
                    return;
                }
            }



            // Fresh containers are made before sending. The historical callback appends to tmpList
            // without recreating it, so it depends on this reset.
            tmpList = new List<HoldingPandlModel>();
            Infos = new ObservableCollection<HoldingPandlModel>();

            base.IsBusy = true;

            // A range of today alone goes to the same-day request. The date check below catches
            // that range even if IsSelectToday has not been set.
            if (IsSelectToday)
            {
                QueryDataInfo();
            }
            else
            {
                if(EndDate.Year == DateTime.Now.Year)
                {
                    if (EndDate.Month == DateTime.Now.Month)
                    {
                        if(EndDate.Day == DateTime.Now.Day)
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
        /// Builds a same-day L_4_1 request from the current operator's common header, the selected
        /// account, an optional stock and the exchange, and sends it asynchronously. The reply
        /// arrives in Instance_OnReceviedDataInfo.
        /// </summary>
        private void QueryDataInfo()
        {
            Operator currentOper = OperatorManager.Instance.GetOperatorInfo();
            var dto = new ReqFuncrptL_4_1DTO(currentOper.CommonDTO);
            // The menu number is looked up from the function code the DTO already carries, so it
            // has to run after the DTO is constructed.
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.pd_no = this.AccountInfo.Product_No;
            dto.exch_group_no = this.AccountInfo.Exch_group_No;
            dto.asset_acco_no = this.AccountInfo.AssetAccoNo;


            dto.query_opor_no = dto.CommonDTO.operator_no;

            if (SelectedStockModel != null)
            {
                dto.stock_code_no = SelectedStockModel.StockCodeNo;
            }
            if (Exchange != null)
            {
                dto.exch_no = Exchange.ParamTag;
            }
            string errorMsg;
            // If sending fails no callback will arrive, so the busy flag is cleared here and the
            // error text is shown.
            if (!currentOper.TradeLogic.AsyncSend(dto, out errorMsg, Instance_OnReceviedDataInfo, 5000))
            {
                IsBusy = false;
                Alert(errorMsg);
            }
        }
        /// <summary>
        /// Same request building as QueryDataInfo, plus the begin and end dates as yyyyMMdd
        /// integers, sent as an L_4_4 history request. The reply arrives in
        /// Instance_OnReceviedHisDataInfo.
        /// </summary>
        private void QueryHisDataInfo()
        {
            Operator currentOper = OperatorManager.Instance.GetOperatorInfo();
            var dto = new ReqFuncrptL_4_4DTO(currentOper.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.pd_no = this.AccountInfo.Product_No;
            dto.exch_group_no = this.AccountInfo.Exch_group_No;
            dto.asset_acco_no = this.AccountInfo.AssetAccoNo;


            dto.query_opor_no = dto.CommonDTO.operator_no;

            if (SelectedStockModel != null)
            {
                dto.stock_code_no = SelectedStockModel.StockCodeNo;
            }
            if (Exchange != null)
            {
                dto.exch_no = Exchange.ParamTag;
            }
            dto.begin_date = int.Parse(this.BeginDate.ToString("yyyyMMdd"));// int 成交开始日期
            dto.end_date = int.Parse(this.EndDate.ToString("yyyyMMdd"));//     int 成交结束日期


            string errorMsg;
            if (!currentOper.TradeLogic.AsyncSend(dto, out errorMsg, Instance_OnReceviedHisDataInfo, 5000))
            {
                IsBusy = false;
                Alert(errorMsg);
            }
        }

        /// <summary>
        /// Static, so one lock is shared by every instance of this view model, and the two
        /// callbacks never build and publish results at the same time.
        /// </summary>
        private static readonly object dataLock = new object();
        private void Instance_OnReceviedDataInfo(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            // The handler removes itself first so that the same request does not invoke it again.
            req.OnReceviedCallBack -= Instance_OnReceviedDataInfo;//取消委托事件

            // Unlike the historical callback, this one starts its own list and discards any rows
            // already gathered.
            tmpList = new List<HoldingPandlModel>();
            if (req.IsSuccess)
            {


                var finishList = RptAsset.GetFuncrptL_4_1Models(req, unpack);

                int count = finishList.Count();

                lock (dataLock)
                {
                    foreach (var item in finishList)
                    {
                        Operator currentOper = OperatorManager.Instance.GetOperatorInfo();
                        // Rows belonging to other operators are dropped. When no operator is
                        // available, every row passes this check.
                        if (currentOper == null || currentOper.CommonDTO.operator_no == item.opor_no)//增量推送时不是某操作员的数据，不保存
                        {
                            //产品
                            var tempPro = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                            //交易组
                            var tempEx = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                            //股票代码
                            var tempStock = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                            //资产账号
                            var tempAssetAcount = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);

                            tmpList.Add(new HoldingPandlModel(item));
                            // Same-day rows get the operator's init date; historical rows keep
                            // what HoldingPandlModel copies from the reply.
                            tmpList.Last().init_date = OperatorManager.Instance.GetOperatorInfo().InitDate;


                            if (tempPro != null)
                            {
                                tmpList.Last().pd_name = tempPro.pd_name;
                            }
                            else
                            {
                                // Each failed lookup leaves a visible marker text instead of an
                                // empty cell. For stocks, the code number is appended so the row
                                // can still be traced.
                                tmpList.Last().pd_name = "异常,未找到相关信息";
                            }
                            if (tempEx != null)
                            {
                                tmpList.Last().exch_group_name = tempEx.exch_group_name;
                            }
                            else
                            {
                                tmpList.Last().exch_group_name = "异常,未找到相关信息";
                            }
                            if (tempStock != null)
                            {
                                tmpList.Last().stock_code = tempStock.StockCode;
                                tmpList.Last().stock_code_name = tempStock.StockName;
                            }
                            else
                            {
                                tmpList.Last().stock_code = "";
                                tmpList.Last().stock_code_name = "异常,未找到相关信息"+item.stock_code_no;
                            }    
                            if (tempAssetAcount != null)
                            {
                                tmpList.Last().asset_acco_name = tempAssetAcount.asset_acco_name;
                            }
                            else
                            {
                                tmpList.Last().asset_acco_name = item.asset_acco_no + "异常,未找到相关信息";
                            }
                        }
                    }
                    // Infos is replaced with a new collection instead of being filled item by
                    // item, so the grid receives a single property change with the full result.
                    Infos = new ObservableCollection<HoldingPandlModel>(tmpList);
                }

            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }

            // Runs on both success and failure, so a failed reply, which is only logged and not
            // alerted, still ends the busy state.
            base.IsBusy = false;
        }





        private void Instance_OnReceviedHisDataInfo(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            // Detaches first for the same reason as the same-day callback. It appends to the
            // tmpList created by DoQuery.
            req.OnReceviedCallBack -= Instance_OnReceviedHisDataInfo;//取消委托事件

            if (req.IsSuccess)
            {

                var finishList = RptAsset.GetFuncrptL_4_4Models(req, unpack);

                int count = finishList.Count();

                lock (dataLock)
                {
                    foreach (var item in finishList)
                    {
                        Operator currentOper = OperatorManager.Instance.GetOperatorInfo();
                        if (currentOper == null || currentOper.CommonDTO.operator_no == item.opor_no)//增量推送时不是某操作员的数据，不保存
                        {
                            //产品
                            var tempPro = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                            //交易组
                            var tempEx = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                            //股票代码
                            var tempStock = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                            //资产账号
                            var tempAssetAcount = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);

                            // Name lookups and fallback markers are the same as for same-day rows,
                            // but no init_date is set here.
                            tmpList.Add(new HoldingPandlModel(item));


                            if (tempPro != null)
                            {
                                tmpList.Last().pd_name = tempPro.pd_name;
                            }
                            else
                            {
                                tmpList.Last().pd_name = "异常,未找到相关信息";
                            }
                            if (tempEx != null)
                            {
                                tmpList.Last().exch_group_name = tempEx.exch_group_name;
                            }
                            else
                            {
                                tmpList.Last().exch_group_name = "异常,未找到相关信息";
                            }
                            if (tempStock != null)
                            {
                                tmpList.Last().stock_code = tempStock.StockCode;
                                tmpList.Last().stock_code_name = tempStock.StockName;
                            }
                            else
                            {
                                tmpList.Last().stock_code = "";
                                tmpList.Last().stock_code_name = "异常,未找到相关信息" + item.stock_code_no;
                            }    
                            if (tempAssetAcount != null)
                            {
                                tmpList.Last().asset_acco_name = tempAssetAcount.asset_acco_name;
                            }
                            else
                            {
                                tmpList.Last().asset_acco_name = item.asset_acco_no + "异常,未找到相关信息";
                            }
                        }
                    }
                    // Published under dataLock; the rows come from the list DoQuery reset before
                    // sending.
                    Infos = new ObservableCollection<HoldingPandlModel>(tmpList);
                }

            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }

            base.IsBusy = false;
        }

        /// <summary>
        /// Working list shared between DoQuery, which resets it, and whichever callback fills it
        /// before it is copied into Infos.
        /// </summary>
        List<HoldingPandlModel> tmpList;
    }
}
