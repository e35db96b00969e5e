/*
 * Builds a futures-versus-spot exposure grid for each product, either live from in-memory account
 * and position data or historically from three paged report queries. Init subscribes quotes for
 * the nearest IF/IC/IH contracts, fills the product picker and the preset date-range table, and
 * arms a timer that re-runs the live query while the "today" preset is on. The four preset flags
 * and BeginDate/EndDate drive each other. Changing a date calls DateCompare, which sets the
 * matching flag, and setting a flag rewrites the dates. The history path fires three asynchronous
 * queries whose callbacks meet in HisQueryCallBeck, which builds rows only once all three report
 * done.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using LogHelper = WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Util;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// One instance serves one window. Init must run before the date presets, PageSize or the timer
    /// are meaningful, and UnInit undoes the timer and quote subscription.
    /// </summary>
    public class FutuStockOpenInfoViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel, IQuotaCallBack
    {
        ConfigType configtype = ConfigType.SetupType_FutuOpenInfoView;
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Drives the live refresh. It is started and stopped only through IsSelectToday, and its
        /// Elapsed handler is attached in Init.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer();
        bool isSelectToday;
        /// <summary>
        /// Turning this on sets both dates to the trading day and starts the periodic live query.
        /// Turning it off only stops the timer and leaves the dates as they are.
        /// </summary>
        public bool IsSelectToday
        {
            get { return isSelectToday; }
            set
            {
                // The inequality guard stops endless recursion. The date setters below call
                // DateCompare, which assigns this flag again, and an unchanged value then returns
                // at once.
                if (isSelectToday != value)
                {
                    SetProperty(ref isSelectToday, value);
                    if (value)
                    {
                        BeginDate = ConfigDataCenter.InitDate;
                        EndDate = ConfigDataCenter.InitDate;
                        timer.Start();
                    }
                    else
                    {
                        timer.Stop();
                    }
                }
            }
        }

        bool isSelectYesDay;
        /// <summary>
        /// Turning this on moves both dates to the last trading day from ConfigCenter. Turning it
        /// off leaves the dates alone.
        /// </summary>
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
                        bool ispre = false;
                        int date = ConfigCenter.Instance.GetLastTradingDay(ref ispre);
                        // A zero result means no last trading day was returned. In that case the
                        // dates stay unchanged even though the flag is now set.
                        if (date != 0)
                        {
                            // When ispre is set, slot 1 of the preset table is refreshed so
                            // DateCompare can still recognise this day as the "previous trading
                            // day" range. This assumes Init has already filled the table.
                            if (ispre)
                            {
                                dateTimeList[1] = date.ToString() + date.ToString();
                            }
                            // Turns the yyyyMMdd integer into yyyy-MM-dd: a dash after the
                            // four-digit year, then another after the month (index 7 once the
                            // first dash is in), so Convert.ToDateTime can parse it.
                            string datetime = date.ToString().Insert(4, "-");
                            datetime = datetime.Insert(7, "-");
                            this.EndDate = this.BeginDate = Convert.ToDateTime(datetime);
                        }
                    }
                }
            }
        }

        bool isSelectWeek;
        /// <summary>
        /// Sets the range to the seven days before the trading day, ending yesterday. This matches
        /// slot 2 of the preset table.
        /// </summary>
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
                        BeginDate = ConfigDataCenter.InitDate.AddDays(-7);
                        EndDate = ConfigDataCenter.InitDate.AddDays(-1);
                    }
                }
            }
        }

        bool isSelectMonth;
        /// <summary>
        /// Sets the range to one month before the trading day through yesterday. This matches slot
        /// 3 of the preset table.
        /// </summary>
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
                        BeginDate = ConfigDataCenter.InitDate.AddMonths(-1);
                        EndDate = ConfigDataCenter.InitDate.AddDays(-1);
                    }
                }
            }
        }

        DateTime beginDate;
        /// <summary>
        /// Each change re-runs DateCompare, so typing dates by hand that happen to equal a preset
        /// lights up that preset's flag.
        /// </summary>
        public DateTime BeginDate
        {
            get { return beginDate; }
            set
            {
                SetProperty(ref beginDate, value);
                DateCompare();
            }
        }
        DateTime endDate;
        /// <summary>
        /// Like BeginDate, every assignment re-syncs the preset flags. While only one of the two
        /// dates has been updated, DateCompare may briefly see a non-matching pair and clear all
        /// flags.
        /// </summary>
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
        /// Preset table of concatenated yyyyMMdd begin+end strings. Init fills slots 0 to 4 in
        /// order: today, previous trading day, last week, last month and last three months.
        /// DateCompare finds the current range by its index here.
        /// </summary>
        List<string> dateTimeList = new List<string>();
        /// <summary>
        /// Maps the current BeginDate/EndDate pair onto the preset flags. The date pair is joined
        /// as two yyyyMMdd strings and looked up in dateTimeList. An exact match turns on that
        /// preset's flag and clears the others. Any other pair, or the three-month slot, clears all
        /// four.
        /// </summary>
        void DateCompare()
        {
            string beginDateendDate = BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd");

            // Re-reads the last trading day on every call so slot 1 follows it whenever ispre is
            // reported.
            bool ispre = false;
            int date = ConfigCenter.Instance.GetLastTradingDay(ref ispre);
            if (ispre)
            {
                dateTimeList[1] = date.ToString() + date.ToString();
            }

            // FindIndex returns -1 when no preset matches, which falls to default. Before Init has
            // filled the table, every pair lands there.
            switch (dateTimeList.FindIndex(o => o == beginDateendDate))
            {
                case 0://当前
                    IsSelectToday = true;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    break;
                case 1://前一交易日
                    IsSelectToday = false;
                    IsSelectYesDay = true;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    break;
                case 2:
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = true;
                    IsSelectMonth = false;
                    break;
                case 3:
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = true;
                    break;
                // The three-month preset has no flag of its own, so matching it behaves like a
                // custom range.
                case 4:
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    break;
                default:
                    IsSelectToday = false;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    break;
            }
        }
        
        /// <summary>
        /// Product picker source. Init puts a placeholder entry named 全部 first, followed by one
        /// entry per product.
        /// </summary>
        ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set { SetProperty(ref accountInfos, value); }
        }

        AccountInfoViewModel accountInfo;
        /// <summary>
        /// The currently chosen product. Its Product_No is sent as pd_no in the historical
        /// futures-position query.
        /// </summary>
        public AccountInfoViewModel AccountInfo
        {
            get { return accountInfo; }
            set { SetProperty(ref accountInfo, value); }
        }

        ObservableCollection<FutuStockOpenInfoModel> _FutuStockOpenInfos = new ObservableCollection<FutuStockOpenInfoModel>();
        public ObservableCollection<FutuStockOpenInfoModel> FutuStockOpenInfos
        {
            get { return _FutuStockOpenInfos; }
            set { SetProperty(ref _FutuStockOpenInfos, value); }
        }

        /// <summary>
        /// Selecting a row broadcasts it to the linked views. Clearing the selection (null)
        /// publishes nothing.
        /// </summary>
        FutuStockOpenInfoModel _SelectedItem;
        public FutuStockOpenInfoModel SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                SetProperty(ref _SelectedItem, value);
                if (value != null)
                {
                    // Three independent thread-pool tasks publish the A-share, futures and
                    // index-open events. IsSelectToday is read when each task runs, not when the
                    // row was clicked. The three may arrive in any order.
                    Task.Factory.StartNew(() =>
                    {
                        EventAggregator.GetEvent<PubSubEvent<FutuStockOpenInfoSelectedChangeAStockArgs>>().Publish(new FutuStockOpenInfoSelectedChangeAStockArgs()
                        {
                            InitDate = value.InitDate,
                            IsCurrData = IsSelectToday,
                            Product_No = value.Product_No,
                            StockAssetAccountNo = value.StockAssetAccountNo,
                            IsIxvaVio = false
                        });
                    });
                    Task.Factory.StartNew(() =>
                    {
                        EventAggregator.GetEvent<PubSubEvent<FutuStockOpenInfoSelectedFutuChangeArgs>>().Publish(new FutuStockOpenInfoSelectedFutuChangeArgs()
                        {
                            InitDate = value.InitDate,
                            IsCurrData = IsSelectToday,
                            Product_No = value.Product_No,
                            FutuAssetAccountNo = value.FutuAssetAccountNo
                        });
                    });

                    Task.Factory.StartNew(() =>
                    {
                        EventAggregator.GetEvent<PubSubEvent<FutuIndexOpenInfoSelectedChangeArgs>>().Publish(new FutuIndexOpenInfoSelectedChangeArgs()
                        {
                            InitDate = value.InitDate,
                            IsCurrData = IsSelectToday,
                            Product_No = value.Product_No
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Quote subscription list shared by Init and every live query. It only grows: codes are
        /// appended when first seen, and the whole list is resubscribed each time.
        /// </summary>
        List<SubQuotationCode> subCodes = new List<SubQuotationCode>();
        /// <summary>
        /// 开仓手数计算使用的合约
        /// </summary>
        List<ContractCodeInfo> openCountCodeInfos = new List<ContractCodeInfo>();
        /// <summary>
        /// Sets the view up. It picks the quote contracts, subscribes them, loads the page size and
        /// template, fills the preset table and starting dates, builds the product list on the
        /// dispatcher, and finally arms the refresh timer.
        /// </summary>
        public void Init()
        {
            string[] contractCodes = new string[] { "IF", "IC", "IH" };
            int nowDay = Convert.ToInt32(ConfigDataCenter.InitDate.ToString("yyyyMMdd"));
            openCountCodeInfos = new List<ContractCodeInfo>();
            // Keeps only IF, IC and IH contracts whose EndDeliDate is still after today, compared
            // as yyyyMMdd integers.
            List<ContractCodeInfo> contractCodeInfolist = ContractCodeCenter.ContractCodeInfos.Where(p => contractCodes.Contains(p.Contract_code.Substring(0, 2)) && p.EndDeliDate > nowDay).ToList();
            if (contractCodeInfolist != null)
            {
                foreach (var codeinfo in contractCodeInfolist)
                {
                    // Keeps one contract per two-letter prefix, the one with the earliest
                    // EndDeliDate. Suppose the list already holds an IF contract ending later than
                    // this one: this one replaces it. If the list holds an earlier one, this
                    // contract is skipped.
                    ContractCodeInfo sourceinfo = openCountCodeInfos.FirstOrDefault(o => o.Contract_code.Substring(0, 2) == codeinfo.Contract_code.Substring(0, 2));
                    if (sourceinfo != null && sourceinfo.EndDeliDate > codeinfo.EndDeliDate)
                    {
                        openCountCodeInfos[openCountCodeInfos.IndexOf(sourceinfo)] = codeinfo;
                        continue;
                    }
                    else if (sourceinfo == null)
                    {
                        openCountCodeInfos.Add(codeinfo);
                    }
                }
                // These nearest contracts become the first subscription entries. QueryCurrInfo
                // later uses them to turn the exposure into a lot count.
                foreach (var item in openCountCodeInfos)
                {
                    subCodes.Add(new SubQuotationCode() { Code = item.Contract_code, ExchangeNo = item.Exchange_no, StockCodeNo = item.Contrc_code_no });
                }
            }
            if (subCodes.Count > 0)
            {
                QuotationDataCenter.Instance.SubQuotation(subCodes, this);
            }
            // Page size comes from the system config key NormalPageSiz and defaults to 30 when the
            // key is missing. RefreshShowInfo reads it again each time.
            PageSize = ConfigCenter.Instance.GetConfigInt(ConfigType.SetupType_System, "NormalPageSiz", 30);
            st = SetupTemplateHelper.LoadFromServer(configtype);
            // Slot order matters: DateCompare's switch treats index 0 as today, 1 as previous
            // trading day, 2 as week, 3 as month and 4 as three months.
            dateTimeList.Add(ConfigDataCenter.InitDate.ToString("yyyyMMdd") + ConfigDataCenter.InitDate.ToString("yyyyMMdd"));
            bool tmppre = false;
            int lastday = ConfigCenter.Instance.GetLastTradingDay(ref tmppre);
            string tmp = lastday.ToString();
            // The previous-trading-day slot repeats the same day twice, so it only matches a
            // one-day range on that day.
            dateTimeList.Add(tmp + tmp);
            dateTimeList.Add(ConfigDataCenter.InitDate.AddDays(-7).ToString("yyyyMMdd") + ConfigDataCenter.InitDate.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(ConfigDataCenter.InitDate.AddMonths(-1).ToString("yyyyMMdd") + ConfigDataCenter.InitDate.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(ConfigDataCenter.InitDate.AddMonths(-3).ToString("yyyyMMdd") + ConfigDataCenter.InitDate.AddDays(-1).ToString("yyyyMMdd"));
            // Setting BeginDate first pairs it with the old EndDate. DateCompare then usually
            // finds no preset and clears the flags, until the next line sets EndDate too.
            BeginDate = ConfigDataCenter.InitDate;
            // Once both dates equal the trading day, DateCompare matches slot 0 and turns
            // IsSelectToday on. That starts the timer before its interval and handler are set just
            // below.
            EndDate = ConfigDataCenter.InitDate;
            AccountInfos.Clear();
            // Placeholder entry shown first in the product list. Only its Product_Name is set.
            AccountInfoViewModel all = new AccountInfoViewModel();
            all.Product_Name = "全部";
            AccountInfos.Add(all);
            List<AccountModel> filters = new List<AccountModel>();
            filters = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
            // Groups the futures accounts into distinct product and exchange-group pairs. CoNo is
            // part of the key but is dropped in the projection, so pairs that differ only by CoNo
            // come out as duplicates.
            var accountgroup = filters.GroupBy(l => new
            {
                Exch_group_No = l.Exch_group_No,
                ExchGroupName = l.ExchGroupName,
                CoNo = l.CoNo,
                Product_No = l.Product_No,
                Product_Name = l.Product_Name
            }).Select(g => new
            {
                Exch_group_No = g.Key.Exch_group_No,
                ExchGroupName = g.Key.ExchGroupName,
                Product_No = g.Key.Product_No,
                Product_Name = g.Key.Product_Name
            });

            // The collection is bound to the UI, so it is filled on the dispatcher. AccountInfo is
            // picked only after the fill, which makes the 全部 placeholder the default choice.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in accountgroup)
                {
                    if (AccountInfos.FirstOrDefault(o => o.Product_No == item.Product_No && o.Exch_group_No == item.Exch_group_No) == null)
                    {
                        AccountInfoViewModel model = new AccountInfoViewModel();
                        model.NeedShowExch_group = false;
                        model.Exch_group_No = item.Exch_group_No;
                        model.ExchGroupName = item.ExchGroupName;
                        model.Product_Name = item.Product_Name;
                        model.Product_No = item.Product_No;
                        // Keeps one entry per Product_No, so a product spread over several
                        // exchange groups is listed once, under whichever group came first.
                        if (AccountInfos.FirstOrDefault(p => p.Product_No == item.Product_No) == null)
                        {
                            AccountInfos.Add(model);
                        }
                    }
                }
                AccountInfo = AccountInfos.FirstOrDefault();
            }));

            int keytemp = 0;
            int.TryParse(System.DateTime.Now.Ticks.ToString(), out keytemp);
            // Interval is 4000 ms plus a random 0 to 1999 ms, so each tick falls 4.0 to 6.0
            // seconds apart.
            timer.Interval = 4000 + new Random(keytemp).Next(2000);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            // Usually already true through EndDate's DateCompare above. In that case the setter's
            // guard makes this a no-op; otherwise it starts the timer here.
            IsSelectToday = true;
        }

        /// <summary>
        /// Re-entrancy flag for the timer: 1 while a live query runs, 0 otherwise. It is read and
        /// written only with Interlocked.
        /// </summary>
        long intTimer = 0;
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            myDispatachInvoke(new Action(() =>
            {
                // Exchange returns the old value. Only a caller that sees 0 runs the query, so a
                // tick arriving while the previous query is still running is skipped instead of
                // queued.
                if (Interlocked.Exchange(ref intTimer, 1) == 0)
                {
                    QueryCurrInfo();
                    Interlocked.Exchange(ref intTimer, 0);
                }
            }));
        }
        /// <summary>
        /// Rows per grid page. It is refreshed from config by Init and by every RefreshShowInfo.
        /// </summary>
        int pageSize = 30;
        /// <summary>
        /// 每页最大行数
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                SetProperty(ref pageSize, value);
            }
        }

        ICommand _refreshShowInfosComm; //刷新展示数据
        public ICommand RefreshShowInfosComm
        {
            get
            {
                if (_refreshShowInfosComm == null)
                    _refreshShowInfosComm = new Microsoft.Practices.Prism.Commands.DelegateCommand(RefreshShowInfo);
                return _refreshShowInfosComm;
            }
        }

        /// <summary>
        /// Entry point of the refresh command. It validates the range, clears the grid, sets
        /// IsBusy, and picks the live or historical path by IsSelectToday alone.
        /// </summary>
        public void RefreshShowInfo()
        {
            PageSize = ConfigCenter.Instance.GetConfigInt(ConfigType.SetupType_System, "NormalPageSiz", 30);
            // Compares calendar dates only, so a time-of-day part on either value cannot trigger
            // the warning.
            if (EndDate.Date < BeginDate.Date)
            {
                AlertWarning("开始时间应该小于等于结束时间，请重新输入。");
                return;
            }
            // A multi-day range that ends on the trading day is refused. For example, begin
            // yesterday and end today gives begin < end with end equal to today, which raises the
            // warning. A single-day range on today passes.
            if (int.Parse(BeginDate.ToString("yyyyMMdd")) < int.Parse(EndDate.ToString("yyyyMMdd")))
            {
                if (int.Parse(EndDate.ToString("yyyyMMdd")) == int.Parse(ConfigDataCenter.InitDate.ToString("yyyyMMdd")))
                {
                    AlertWarning("不能即查历史又查当前，请重新输入。");
                    return;
                }
            }
            // The grid is emptied before the query so old rows never show beside a new range. Both
            // query paths later replace the collection whole.
            FutuStockOpenInfos = new ObservableCollection<FutuStockOpenInfoModel>();

            IsBusy = true;

            // Only the flag matters here: a custom range that happens to cover today without the
            // flag goes to the historical query.
            if (IsSelectToday)
            {
                QueryCurrInfo();
            }
            else
            {
                QueryHisInfo();
            }
        }
        /// <summary>
        /// 查询当前敞口
        /// </summary>
        void QueryCurrInfo()
        {
            // Builds one row per product that has both stock accounts and futures accounts. The
            // row holds summed balances, index-related stock market value, IF/IC/IH long and short
            // market value, the derived exposure, and lot counts for the nearest contracts.
            try
            {
                // Stock accounts and positions are grouped by product. Futures accounts stay a
                // flat list and are filtered per product inside the loop.
                var accountGroupByProduct = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().GroupBy(p => new { p.Product_No });
                LogHelper.Logger.Debug("期现敞口现货账户：" + accountGroupByProduct.Count());

                var stockPosiGroupByProduct = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().GroupBy(p => new { p.Product_No });
                LogHelper.Logger.Debug("期现敞口现货持仓：" + stockPosiGroupByProduct.Count());

                var futuAccount = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
                LogHelper.Logger.Debug("期现敞口期货账户：" + futuAccount.Count);

                var futuPosiGroupByProduct = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().GroupBy(p => new { p.Product_No });
                LogHelper.Logger.Debug("期现敞口期货持仓：" + futuPosiGroupByProduct.Count());

                List<FutuStockOpenInfoModel> templist = new List<FutuStockOpenInfoModel>();
                // Each group's product number is read from its first element. GroupBy never yields
                // an empty group, so FirstOrDefault is never null here.
                foreach (var stockItem in accountGroupByProduct)
                {
                    //获取对应产品的期货账户
                    List<AccountModel> futuAccountItem = futuAccount.Where(o => o.Product_No == stockItem.FirstOrDefault().Product_No).ToList();
                    // Products with no futures account produce no row.
                    if (futuAccountItem != null && futuAccountItem.Count > 0)//选择有期货账户的产品
                    {
                        foreach (AccountModel item in futuAccountItem)
                        {
                            // Called on each futures account before Available, CurrMargin and
                            // FloatBalance are summed into the row below.
                            item.CalcFutuAmt();
                        }

                        // NAV is 0 when the product has no ProductsNav entry. The ratio and the
                        // per-position models below are then computed against 0.
                        var productNavTemp = AccountDataCenterManager.Instance.InStockAccountDataCenter.ProductsNav.FirstOrDefault(o => o.Pd_No == stockItem.FirstOrDefault().Product_No);
                        double stockPosiMarketValue = 0;
                        double futuIFLongPosiMarketValue = 0;
                        double futuIFShortPosiMarketValue = 0;
                        // Position groups are matched to the product by their first element's
                        // Product_No. A product without positions gets a null group and simply
                        // keeps a 0 market value.
                        var stockPosiTemp = stockPosiGroupByProduct.FirstOrDefault(o => o.FirstOrDefault().Product_No == stockItem.FirstOrDefault().Product_No);
                        var futuPosiTemp = futuPosiGroupByProduct.FirstOrDefault(o => o.FirstOrDefault().Product_No == stockItem.FirstOrDefault().Product_No);

                        //资产账户名称
                        string asstNAME = "/";
                        // The account name is shown only when the product's stock accounts all
                        // share one AssetAccoNo; otherwise it stays "/". StockAssetAccountNo below
                        // still takes the first account's number either way.
                        if (stockItem.GroupBy(p => new { p.AssetAccoNo }).Count() == 1)
                            asstNAME = stockItem.FirstOrDefault().AssetAccoName;

                        //资产账户名称            
                        string asstFutuNAME = "/";
                        if (futuAccountItem.GroupBy(p => new { p.AssetAccoNo }).Count() == 1)
                            asstFutuNAME = futuAccountItem.FirstOrDefault().AssetAccoName;

                        #region 赋值页面信息
                        // Everything known before the position loops. The market values, exposure
                        // and lot counts are filled in after them.
                        FutuStockOpenInfoModel vm = new FutuStockOpenInfoModel()
                        {
                            InitDate = OperatorManager.Instance.GetOperatorInfo().InitDate,
                            Product_No = stockItem.FirstOrDefault().Product_No,
                            Product_Name = stockItem.FirstOrDefault().Product_Name,
                            StockAssetAccountNo = stockItem.FirstOrDefault().AssetAccoNo,
                            StockAssetAccountName = asstNAME,
                            StockAvailableAmt = stockItem.Sum(o => o.Available),
                            NAV = productNavTemp == null ? 0 : productNavTemp.Nav,
                            FutuAssetAccountNo = futuAccountItem.FirstOrDefault().AssetAccoNo,
                            FutuAssetAccountName = asstFutuNAME,
                            FutuAvailableAmt = futuAccountItem.Sum(o => o.Available),
                            FutuRiskRadio = futuAccountItem.Sum(o => o.CurrMargin) / futuAccountItem.Sum(o => o.FloatBalance)//风险度为保证金占用和浮动盈亏的比值
                        };
                        #endregion

                        // StockPosiInfos stays null when the product has no stock positions, and
                        // is an empty list when none pass the filter.
                        if (stockPosiTemp != null)//现货持仓信息
                        {
                            vm.StockPosiInfos = new List<FutuStockOpenAStockPositionModel>();
                            foreach (var stockPosiModelItem in stockPosiTemp)
                            {
                                FutuStockOpenAStockPositionModel stockPosiItem = new FutuStockOpenAStockPositionModel(stockPosiModelItem, vm.NAV);
                                // Only positions passing FillterStockPosi count toward the stock
                                // market value and appear in the detail list.
                                if (FillterStockPosi(stockPosiItem))
                                {
                                    stockPosiMarketValue += stockPosiItem.HoldPosiMarketValue;
                                    vm.StockPosiInfos.Add(stockPosiItem);

                                    // Codes are matched by StockCodeNo before being added, so each
                                    // position's code joins the subscription list once.
                                    if (subCodes.FirstOrDefault(o => o.StockCodeNo == stockPosiModelItem.StockCodeNo) == null)
                                    {
                                        subCodes.Add(new SubQuotationCode()
                                        {
                                            Code = stockPosiModelItem.Stock_code,
                                            StockCodeNo = stockPosiModelItem.StockCodeNo,
                                            ExchangeNo = stockPosiModelItem.Exchange_no
                                        });
                                    }
                                }
                            }
                        }
                        // Like the stock side, FutuPosiInfos stays null without positions.
                        if (futuPosiTemp != null)//期货持仓信息
                        {
                            vm.FutuPosiInfos = new List<FutuStockOpenFutuPositionModel>();
                            LogHelper.Logger.Debug(string.Format("期现敞口当前-查询的(产品{0})期货持仓个数:{1}", vm.Product_No, futuPosiTemp.Count()));
                            foreach (var futuPosiModelItem in futuPosiTemp)
                            {
                                LogHelper.Logger.Debug(string.Format("期现敞口当前-查询的(产品{0})期货持仓:交易组编号({1})-资产账户({2})-合约代码({3})-合约代码编号({4}))", vm.Product_No, futuPosiModelItem.Exch_group_No, futuPosiModelItem.AssetAccoNo, futuPosiModelItem.Contract_code, futuPosiModelItem.Contract_code_no));
                                // The try is per position, so a failure logs the position and goes
                                // on with the rest. The product's row is still built from whatever
                                // did succeed.
                                try
                                {
                                    // Positions arriving without a usable two-character code get
                                    // it filled in from Contract_code_no, so the prefix test below
                                    // can run.
                                    if (futuPosiModelItem.Contract_code == null || futuPosiModelItem.Contract_code.Length < 2)
                                    {
                                        var codeInfo = DataToNoMap.Instance.GetContractCodeInfo(futuPosiModelItem.Contract_code_no);
                                        if (codeInfo != null)
                                        {
                                            futuPosiModelItem.Contract_code = codeInfo.Contract_code;
                                        }
                                    }
                                    // Only IF, IC and IH positions count. Anything else, including
                                    // a code that could not be resolved, is left out of the values
                                    // and the detail list.
                                    if (futuPosiModelItem.Contract_code != null && futuPosiModelItem.Contract_code.Length >= 2 && new string[] { "IF", "IC", "IH" }.Contains(futuPosiModelItem.Contract_code.Substring(0, 2)))
                                    {
                                        var futuPosiItem = new FutuStockOpenFutuPositionModel(futuPosiModelItem, vm.NAV);
                                        LogHelper.Logger.Debug(string.Format("期现敞口当前-查询的(产品{0})期货持仓:交易组编号({1})-资产账户({2})-合约代码({3})-合约代码编号({4})-持仓手数({5})-最新价({6})-持仓市值({7})-多空类型({8}))", vm.Product_No, futuPosiModelItem.Exch_group_No, futuPosiModelItem.AssetAccoNo, futuPosiModelItem.Contract_code, futuPosiModelItem.Contract_code_no, futuPosiItem.Current_qty, futuPosiItem.Last_Price, futuPosiItem.HoldPosiMarketValue, futuPosiItem.LongshortType));
                                        // LongshortType 1 is added to the long total and every
                                        // other value to the short total.
                                        if (futuPosiItem.LongshortType == 1)
                                        {
                                            futuIFLongPosiMarketValue += futuPosiItem.HoldPosiMarketValue;
                                        }
                                        else
                                        {
                                            futuIFShortPosiMarketValue += futuPosiItem.HoldPosiMarketValue;
                                        }
                                        vm.FutuPosiInfos.Add(futuPosiItem);

                                        // Futures codes share the subscription list with stock
                                        // codes and are matched on the same StockCodeNo field,
                                        // here holding Contract_code_no.
                                        if (subCodes.FirstOrDefault(o => o.StockCodeNo == futuPosiModelItem.Contract_code_no) == null)
                                        {
                                            subCodes.Add(new SubQuotationCode()
                                            {
                                                Code = futuPosiModelItem.Contract_code,
                                                StockCodeNo = futuPosiModelItem.Contract_code_no,
                                                ExchangeNo = futuPosiModelItem.Exchange_no
                                            });
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogHelper.Logger.Debug(string.Format("期现敞口当前获取出现异常-查询的(产品{0})期货持仓:交易组编号({1})-资产账户({2})-合约代码({3})-合约代码编号({4}))", vm.Product_No, futuPosiModelItem.Exch_group_No, futuPosiModelItem.AssetAccoNo, futuPosiModelItem.Contract_code, futuPosiModelItem.Contract_code_no));
                                    WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage("期现敞口获取期货持仓信息出现异常：" + e.Message);
                                }
                            }
                        }

                        // Rearranged, this is stock × 1.1 + long − short. For example, stock
                        // 1,000,000, long 0 and short 1,000,000 give 1,100,000 − 1,000,000 =
                        // 100,000.
                        double openValue = -1 * (futuIFShortPosiMarketValue - stockPosiMarketValue * 1.1 - futuIFLongPosiMarketValue);
                        // Divides by NAV, or by 0 when there is no NAV entry. The history path
                        // guards that case and this one does not.
                        double openValueRatio = openValue / (productNavTemp == null ? 0 : productNavTemp.Nav);
                        double openValueByStockMarkitValueRadio = openValue / stockPosiMarketValue;

                        vm.StockPosiMarketValue = stockPosiMarketValue;
                        vm.FutuLongPosiMarketValue = futuIFLongPosiMarketValue;
                        vm.FutuShortPosiMarketValue = futuIFShortPosiMarketValue;
                        vm.OpenValue = openValue;
                        vm.OpenValueRadio = openValueRatio;
                        vm.OpenValueByStockMarkitValueRadio = openValueByStockMarkitValueRadio;

                        // Converts the exposure into a lot count for each nearest contract:
                        // openValue / (LastPrice × Contract_unit). A contract with no cached quote
                        // leaves its count at the model default.
                        if (openCountCodeInfos.Count > 0)
                        {
                            foreach (var item in openCountCodeInfos)
                            {
                                string pre = item.Contract_code.Substring(0, 2);
                                QuotationData data = QuotationDataCenter.Instance.GetLastQuotation(item.Contrc_code_no, item.Exchange_no, item.Contract_code);
                                if (data != null)
                                {
                                    switch (pre)
                                    {
                                        case "IF":
                                            // Math.Round uses banker's rounding. Exposure 600,000
                                            // over price 4000 × unit 300 = 1,200,000 gives 0.5,
                                            // which rounds to 0, while 1.5 would round to 2. A
                                            // negative exposure gives a negative count.
                                            vm.OpenCountIF = Math.Round(openValue / (data.futuData.LastPrice * item.Contract_unit));
                                            break;
                                        case "IC":
                                            vm.OpenCountIC = Math.Round(openValue / (data.futuData.LastPrice * item.Contract_unit));
                                            break;
                                        case "IH":
                                            vm.OpenCountIH = Math.Round(openValue / (data.futuData.LastPrice * item.Contract_unit));
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                        // A row is added only after every step above succeeded. An exception
                        // outside the per-position try drops the rest of the loop.
                        templist.Add(vm);

                    }
                }

                // The list swap and the subscription happen on the dispatcher, so the bound
                // collection is replaced whole on the UI side and new codes start streaming for
                // the next tick.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    QuotationDataCenter.Instance.SubQuotation(subCodes, this);
                    FutuStockOpenInfos = new ObservableCollection<FutuStockOpenInfoModel>(templist);
                }));
            }
            catch (Exception e)
            {
                LogHelper.Logger.Debug("初始化当前敞口出现异常：" + e.ToString());
                WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage("期现敞口初始化当前敞口出现异常：" + e.Message);
            }
            // Runs on success and on failure alike. The dispatcher action above may still be
            // pending at this point.
            IsBusy = false;

        }

        /// <summary>
        /// 历史敞口库中数据最大返回行数，仓库统一100条返回
        /// </summary> 
        int maxQueryCount = 100;
        /// <summary>
        /// Collected pages of the historical futures-position report. The list is reset before each
        /// history query.
        /// </summary>
        List<FuncrptL_4_44Model> hisFutuPosiLists = new List<FuncrptL_4_44Model>();
        /// <summary>
        /// Collected pages of the historical stock-position report. It is reset per query and grows
        /// page by page.
        /// </summary>
        List<FuncrptL_4_38Model> hisStockPosiLists = new List<FuncrptL_4_38Model>();
        /// <summary>
        /// Product asset rows for the range. This report is fetched in a single request, with no
        /// paging.
        /// </summary>
        List<FuncrptL_4_33Model> hisProductAssetLists = new List<FuncrptL_4_33Model>();
        /// <summary>
        /// 查询历史敞口
        /// </summary>
        void QueryHisInfo()
        {
            //1、期现敞口期货持仓
            hisQueryFutuPosiDone = false;
            // Each of the three queries first clears its done flag and its buffer, then sends.
            // Their callbacks may arrive in any order, and HisQueryCallBeck waits for all three
            // flags.
            hisFutuPosiLists = new List<FuncrptL_4_44Model>();
            HisQueryFutuPosiDataInfo();

            //2、期现敞口现货持仓
            hisQueryStockPosiDone = false;
            hisStockPosiLists = new List<FuncrptL_4_38Model>();
            HisQueryStockPosiDataInfo();

            //3、期现敞口产品资产查询
            hisQueryProductAssetDone = false;
            hisProductAssetLists = new List<FuncrptL_4_33Model>();
            HisQueryProductDataInfo();
        }
        /// <summary>
        /// Set once the futures-position query has finished, whether by failure, a stale reply or
        /// its last page.
        /// </summary>
        bool hisQueryFutuPosiDone = false;
        /// <summary>
        /// Tag of the latest futures request: the send time as minutes, seconds and milliseconds
        /// (mmssfff). Replies carrying another tag belong to an older query and are not merged.
        /// </summary>
        int hisFutuPosiSendTime = 0;
        /// <summary>
        /// Sends one page request. queryId 0 asks for the first page, and later calls pass the
        /// largest row_id seen so far.
        /// </summary>
        void HisQueryFutuPosiDataInfo(ulong queryId = 0)
        {
            //1、创建查询报文
            WELVAVEX.Client.DataCenter.Operator info = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_44DTO req = new ReqFuncrptL_4_44DTO(info.CommonDTO);
            req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            // Only this report is filtered by the selected product. The stock and asset reports
            // ask for the whole date range without pd_no.
            req.pd_no = AccountInfo.Product_No;
            req.row_count = maxQueryCount;
            req.row_id = queryId;
            req.begin_date = int.Parse(BeginDate.ToString("yyyyMMdd"));
            req.end_date = int.Parse(EndDate.ToString("yyyyMMdd"));
            // Restamped on every page. A reply to an earlier page that arrives late then fails the
            // tag check.
            hisFutuPosiSendTime = int.Parse(System.DateTime.Now.ToString("mmssfff"));
            req.IntTag = hisFutuPosiSendTime;
            //2、发送查询报文
            string error;
            // If the send fails, the query counts as done with whatever pages arrived, so the
            // combined result can still be built.
            if (!info.TradeLogic.AsyncSend(req, out error, Instance_OnReceviedQueryHisFutuPosiData, 5000))
            {
                hisQueryFutuPosiDone = true;
                HisQueryCallBeck();
            }
        }
        /// <summary>
        /// Handles one page of the futures report. It unhooks itself, merges a matching successful
        /// page, asks for the next page when this one was full, and otherwise marks the query done.
        /// </summary>
        void Instance_OnReceviedQueryHisFutuPosiData(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // The handler is removed first so each request invokes it only once.
            req.OnReceviedCallBack -= Instance_OnReceviedQueryHisFutuPosiData;
            bool isQueryAgain = false;
            // A failed reply or a stale tag adds no rows, but still ends the query below.
            if (req.IsSuccess && req.IntTag == hisFutuPosiSendTime)
            {
                List<FuncrptL_4_44Model> lists = RptAsset.GetFuncrptL_4_44Models(req, unpack);
                if (lists != null && lists.Count > 0)
                {
                    // Union merges the new page and drops rows that the model's equality treats as
                    // already present.
                    hisFutuPosiLists = hisFutuPosiLists.Union(lists).ToList();
                    // A full page means there may be more, as for the stock positions: the next
                    // page is requested from the largest row_id received.
                    if (lists.Count >= maxQueryCount)
                    {
                        isQueryAgain = true;
                        HisQueryFutuPosiDataInfo(lists.Max(o => o.row_id));
                    }
                }
            }
            // Reached on an error, an empty page or a short page. Each of these ends paging.
            if (!isQueryAgain)
            {
                hisQueryFutuPosiDone = true;
                HisQueryCallBeck();
            }
        }

        /// <summary>
        /// Done flag for the stock-position query. It follows the same rules as the futures flag.
        /// </summary>
        bool hisQueryStockPosiDone = false;
        /// <summary>
        /// Request tag for the stock query, in the same mmssfff form and checked the same way.
        /// </summary>
        int hisStockPosiSendTime = 0;
        /// <summary>
        /// Pages through the stock-position report in the same way as the futures one, but without
        /// a product filter.
        /// </summary>
        void HisQueryStockPosiDataInfo(ulong queryId = 0)
        {

            //1、创建查询报文
            WELVAVEX.Client.DataCenter.Operator info = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_38DTO req = new ReqFuncrptL_4_38DTO(info.CommonDTO);
            req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_count = maxQueryCount;
            req.row_id = queryId;
            req.begin_date = int.Parse(BeginDate.ToString("yyyyMMdd"));
            req.end_date = int.Parse(EndDate.ToString("yyyyMMdd"));
            //2、发送查询报文
            hisStockPosiSendTime = int.Parse(System.DateTime.Now.ToString("mmssfff"));
            req.IntTag = hisStockPosiSendTime;
            string error;
            if (!info.TradeLogic.AsyncSend(req, out error, Instance_OnReceviedQueryHisStockPosiData, 5000))
            {
                hisQueryStockPosiDone = true;
                HisQueryCallBeck();
            }
        }
        /// <summary>
        /// Same flow as the futures handler: unhook, check success and tag, merge, page again when
        /// full, else mark done.
        /// </summary>
        void Instance_OnReceviedQueryHisStockPosiData(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedQueryHisStockPosiData;
            bool isQueryAgain = false;
            if (req.IsSuccess && req.IntTag == hisStockPosiSendTime && req.IsSuccess && req.IntTag == hisStockPosiSendTime)
            {
                List<FuncrptL_4_38Model> lists = RptAsset.GetFuncrptL_4_38Models(req, unpack);
                if (lists != null && lists.Count > 0)
                {
                    hisStockPosiLists = hisStockPosiLists.Union(lists).ToList();
                    ulong row_id = lists.Max(o => o.row_id);
                    // A page of exactly 100 rows triggers another request even if nothing is left.
                    // The next reply is then empty and ends paging.
                    if (lists.Count >= maxQueryCount)
                    {
                        isQueryAgain = true;
                        HisQueryStockPosiDataInfo(row_id);
                    }
                }
            }
            if (!isQueryAgain)
            {
                hisQueryStockPosiDone = true;
                HisQueryCallBeck();
            }
        }

        /// <summary>
        /// Done flag for the product asset query, set by its single reply or by a failed send.
        /// </summary>
        bool hisQueryProductAssetDone = false;
        int hisProductAssetSendTime = 0;
        /// <summary>
        /// Asks for product asset rows (NAV, futures and stock assets) over the whole range in one
        /// request.
        /// </summary>
        void HisQueryProductDataInfo()
        {
            //1、创建查询报文
            WELVAVEX.Client.DataCenter.Operator info = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_33DTO req = new ReqFuncrptL_4_33DTO(info.CommonDTO);
            req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.begin_date = int.Parse(BeginDate.ToString("yyyyMMdd"));
            req.end_date = int.Parse(EndDate.ToString("yyyyMMdd"));
            //2、发送查询报文
            hisProductAssetSendTime = int.Parse(System.DateTime.Now.ToString("mmssfff"));
            req.IntTag = hisProductAssetSendTime;
            string error;
            if (!info.TradeLogic.AsyncSend(req, out error, Instance_OnReceviedHisQueryProductData, 5000))
            {
                hisQueryProductAssetDone = true;
                HisQueryCallBeck();
            }
        }
        void Instance_OnReceviedHisQueryProductData(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedHisQueryProductData;
            // A stale or failed reply leaves the list empty. The query is still marked done, so
            // the history view ends with no rows.
            if (req.IsSuccess && req.IntTag == hisProductAssetSendTime)
            {
                hisProductAssetLists = RptAsset.GetFuncrptL_4_33Models(req, unpack).ToList();
            }
            hisQueryProductAssetDone = true;
            HisQueryCallBeck();
        }

        /// <summary>
        /// Join point of the three history queries. Every callback and send failure calls it, and
        /// it acts only once all three done flags are set. It then builds one row per product and
        /// day that has both qualifying stock and futures positions.
        /// </summary>
        void HisQueryCallBeck()
        {
            if (hisQueryFutuPosiDone && hisQueryProductAssetDone && hisQueryStockPosiDone)
            {
                List<FutuStockOpenInfoModel> outputlists = new List<FutuStockOpenInfoModel>();
                // Positions are grouped by trading day and product, so each asset row can find its
                // own day's holdings.
                var stockPosiGroupByProductAndDate = hisStockPosiLists.GroupBy(p => new { p.init_date, p.pd_no });
                var futuPosiGroupByProductAndDate = hisFutuPosiLists.GroupBy(p => new { p.init_date, p.pd_no });
                // Asset rows drive the output. A product or day that has positions but no asset
                // row produces nothing.
                foreach (var produceAndDateGroup in hisProductAssetLists.GroupBy(p => p.init_date))//按组查询
                {
                    foreach (var hisProductAssetInfo in produceAndDateGroup)
                    {
                        // Groups are matched through their first element's pd_no and init_date,
                        // which equal the group key.
                        var stockPosiTemp = stockPosiGroupByProductAndDate.Where(o => hisProductAssetInfo.pd_no == o.FirstOrDefault().pd_no && hisProductAssetInfo.init_date == o.FirstOrDefault().init_date).FirstOrDefault();//现货持仓
                        // Same index filter as FillterStockPosi. A row is kept only if its code
                        // resolves and either appears among the futures index stock infos or is
                        // one of the three listed codes. The Where is lazy and re-runs on each
                        // Count, GroupBy and First below.
                        var hisStockPosiCodeTemp = stockPosiTemp == null ? null : stockPosiTemp.Where(p =>
                        {
                            StockCodeInfo codeInfo = DataToNoMap.Instance.GetStockCodeByNo(p.stock_code_no);
                            if (codeInfo == null || (TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuIndexStockInfos().Where(o => o.stock_code_no == p.stock_code_no).FirstOrDefault() == null &&
                        codeInfo.StockCode != "510300" && codeInfo.StockCode != "510500" && codeInfo.StockCode != "510050"))//区分跟踪指数的ETF
                            {
                                return false;
                            }
                            return true;
                        });
                        var futuPosiTemp = futuPosiGroupByProductAndDate.Where(o => hisProductAssetInfo.pd_no == o.FirstOrDefault().pd_no && hisProductAssetInfo.init_date == o.FirstOrDefault().init_date).FirstOrDefault();//期货持仓
                        // Futures rows whose exch_no is 3 or 4 are dropped. The IF/IC/IH prefix is
                        // checked later, in the summing loop.
                        var hisFutuPosiTemp = futuPosiTemp == null ? null : futuPosiTemp.Where(p => p.exch_no != 3 && p.exch_no != 4);//只区分股指中金所的IF\IC\IH产品
                        // A row is produced only when both filtered sides are non-empty. A product
                        // holding only stock or only futures on a day is left out.
                        if (hisStockPosiCodeTemp != null && hisStockPosiCodeTemp.Count() > 0 && hisFutuPosiTemp != null && hisFutuPosiTemp.Count() > 0)
                        {
                            var productInfo = DataToNoMap.Instance.GetProductInfoByNo(hisProductAssetInfo.pd_no);
                            #region 赋值页面信息
                            //资产账户名称
                            string asstNAME = "/";
                            int asstNO = 0;
                            // Name and number come from the asset account map only when every row
                            // shares one asset_acco_no. Otherwise the name is "/" and the number
                            // is 0.
                            if (hisStockPosiCodeTemp.GroupBy(p => new { p.asset_acco_no }).Count() == 1)
                            {
                                asstNAME = DataToNoMap.Instance.GetAssetAccountByNo(hisStockPosiCodeTemp.FirstOrDefault().asset_acco_no).asset_acco_name;
                                asstNO = DataToNoMap.Instance.GetAssetAccountByNo(hisStockPosiCodeTemp.FirstOrDefault().asset_acco_no).asset_acco_no;
                            }
                            string asstFutuNAME = "/";
                            int asstFutuNO = 0;
                            if (hisFutuPosiTemp.GroupBy(p => new { p.asset_acco_no }).Count() == 1)
                            {
                                asstFutuNAME = DataToNoMap.Instance.GetAssetAccountByNo(hisFutuPosiTemp.FirstOrDefault().asset_acco_no).asset_acco_name;
                                asstFutuNO = DataToNoMap.Instance.GetAssetAccountByNo(hisFutuPosiTemp.FirstOrDefault().asset_acco_no).asset_acco_no;
                            }
                            // Historical rows take NAV and the futures and stock asset amounts
                            // straight from the asset report, rather than summing account balances
                            // as the live path does.
                            FutuStockOpenInfoModel vm = new FutuStockOpenInfoModel()
                            {
                                InitDate = hisProductAssetInfo.init_date,
                                FutuAssetAccountName = asstFutuNAME,
                                FutuAssetAccountNo = asstFutuNO,
                                NAV = hisProductAssetInfo.nav_asset,
                                Product_Name = productInfo.pd_name,
                                Product_No = hisProductAssetInfo.pd_no,
                                StockAssetAccountName = asstNAME,
                                StockAssetAccountNo = asstNO,
                                FutuCptiAmt = hisProductAssetInfo.futu_asset,
                                StockCptiAmt = hisProductAssetInfo.stock_asset
                            };
                            #endregion

                            // Repeats the filter above and materialises the rows whose market
                            // values are summed.
                            var result = hisStockPosiCodeTemp.Where(o =>
                            {
                                StockCodeInfo info = DataToNoMap.Instance.GetStockCodeByNo(o.stock_code_no);
                                if (info == null || (TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuIndexStockInfos().Where(p => p.stock_code_no == o.stock_code_no).FirstOrDefault() == null &&
                            info.StockCode != "510300" && info.StockCode != "510500" && info.StockCode != "510050"))//区分跟踪指数的ETF
                                {
                                    return false;
                                }
                                return true;
                            }).ToList();
                            vm.StockPosiMarketValue = result.Sum(o => o.posi_market_value);

                            foreach (var hisFutuPosiItem in hisFutuPosiTemp)
                            {
                                var contractCodeInfo = DataToNoMap.Instance.GetContractCodeInfo(hisFutuPosiItem.contrc_code_no);
                                // Only contracts resolving to an IF, IC or IH code are summed.
                                // Unresolved contract numbers are skipped.
                                if (contractCodeInfo != null && new string[] { "IF", "IC", "IH" }.Contains(contractCodeInfo.Contract_code.Substring(0, 2)))//筛选开仓中的品种（IF/IC/IH）
                                {
                                    // lngsht_type 1 is added to long and any other value to short,
                                    // as in the live path.
                                    if (hisFutuPosiItem.lngsht_type == 1)
                                    {
                                        vm.FutuLongPosiMarketValue += hisFutuPosiItem.posi_market_value;
                                    }
                                    else
                                    {
                                        vm.FutuShortPosiMarketValue += hisFutuPosiItem.posi_market_value;
                                    }
                                }
                            }

                            // Same exposure formula as the live path, written directly: stock ×
                            // 1.1 + long − short.
                            vm.OpenValue = vm.StockPosiMarketValue * 1.1 + vm.FutuLongPosiMarketValue - vm.FutuShortPosiMarketValue;
                            // Both ratios fall back to 0 when their divisor is 0, so a zero NAV or
                            // zero stock value shows 0.
                            vm.OpenValueRadio = hisProductAssetInfo.nav_asset == 0 ? 0 : vm.OpenValue / hisProductAssetInfo.nav_asset;
                            vm.OpenValueByStockMarkitValueRadio = vm.StockPosiMarketValue == 0 ? 0 : vm.OpenValue / vm.StockPosiMarketValue;
                            outputlists.Add(vm);
                        }
                    }
                }
                // Rows from all days are sorted by trading day, and the bound collection is
                // replaced once.
                FutuStockOpenInfos = new ObservableCollection<FutuStockOpenInfoModel>(outputlists.OrderBy(o => o.InitDate));
                IsBusy = false;
            }
        }
        /// <summary>
        /// 过滤股票持仓中的跟踪指数的etf股票
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool FillterStockPosi(FutuStockOpenAStockPositionModel item)
        {
            // Keeps a live stock position only if its StockCodeNo appears among the futures index
            // stock infos, or its code is one of the three listed codes. Everything else is hidden
            // from the exposure view.
            bool needShow = true;
            if (TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuIndexStockInfos().FirstOrDefault(o => o.stock_code_no == item.StockCodeNo) == null &&
                            item.StockCode != "510300" && item.StockCode != "510500" && item.StockCode != "510050")//区分跟踪指数的ETF
            {
                return false;
            }
            return needShow;
        }

        /// <summary>
        /// 行情推送
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(WELVAVEX.Client.Commom.Extensions.QuotationData obj)
        {
        }

        #region 列数据

        /// <summary>
        /// The grid bound to this view, set by SetRadGridView. Column setup and export both act on
        /// it.
        /// </summary>
        RadGridView gridView;
        /// <summary>
        /// 设置grid
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // Applies the saved column layout registered under the key FutuStockOpenInfoView. The
            // same key is used by the column dialog below.
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField("FutuStockOpenInfoView", gridView);
        }
        /// <summary>
        /// Lazily created command that opens the column editor for the grid.
        /// </summary>
        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                    customColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }
        /// <summary>
        /// 自定义列
        /// </summary>
        private void DoCustomColumn()
        {
            // The dialog edits the layout of the same grid under the same key that SetRadGridView
            // loaded.
            WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel vm = new WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel("FutuStockOpenInfoView", gridView);
            ShowDialog<WELVAVEX.Client.SetParamDlg.GridParamDlgView>(vm);
        }
        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }
        //导出数据
        private void ExportData()
        {
            // Exports whatever the grid shows, so gridView must have been set through
            // SetRadGridView first.
            new WELVAVEX.ClientPlugin.GridViewExportHelper().Export(this.gridView, this);
        }
        #endregion

        /// <summary>
        /// 窗口关闭时卸载，(需要时子类重写)
        /// </summary>
        public override void UnInit()
        {
            // Stops the timer before unsubscribing, so no further live query begins while the view
            // is torn down.
            timer.Stop();
            // Removes every quote subscription registered by this instance through Init and
            // QueryCurrInfo.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            // The handler is detached before Dispose, so the timer holds no reference back to this
            // view model.
            timer.Elapsed -= Timer_Elapsed;
            timer.Dispose();
            // Base teardown runs last, after this class has released its own resources.
            base.UnInit();
        }
    }
}
