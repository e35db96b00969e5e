/*
 * Builds a per-product exposure table that compares stock holdings with IF, IC and IH
 * index-futures positions. For the current day the data comes from the in-memory account and
 * trading data centers; for a past date range it comes from three paged report queries.
 * DateCompare keeps the date presets in sync with BeginDate and EndDate by matching their joined
 * yyyyMMdd pair against a list that Init fills, so Init must run first. While the today preset is
 * on, a timer reruns the current query every four to six seconds. Rows pass FiliterShowInfo before
 * replacing FutuStockOpenInfos, and selecting a row publishes its product and accounts through the
 * event aggregator.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack so the instance can be passed to SubQuotation; the subscribed
    /// quotes are read back on demand in QueryCurrInfo.
    /// </summary>
    public class FutuStockOpenInfoIxvaVioViewModel : LDWindowViewModel,IQuotaCallBack
    {
        /// <summary>
        /// Key under which the hide-zero settings template is loaded and saved, and under which the
        /// ShowProductConfig string is read.
        /// </summary>
        private ConfigType configtype = ConfigType.期现对冲_红枪查询;
        /// <summary>
        /// Settings template shared by both hide-zero setters. Init replaces this default instance
        /// with the one loaded from the server, and each setter writes its flag into it and saves
        /// the whole template again.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// 是否不显示股票市值为0
        /// </summary>
        private bool _IsNotShowStockValueZero;

        public bool IsNotShowStockValueZero
        {
            get { return _IsNotShowStockValueZero; }
            set
            {
                // The inequality check skips the server save when nothing changes, including when
                // Init restores a stored false. The shown rows are not filtered again here, so the
                // new value takes effect at the next query or timer tick.
                if (_IsNotShowStockValueZero != value)
                {
                    SetProperty(ref _IsNotShowStockValueZero, value, "IsNotShowStockValueZero");
                    st.IsNotShowStockValueZero = value;
                    SetupTemplateHelper.SaveToServer(st,configtype);
                }
            }
        }

        /// <summary>
        /// 是否不显示期货市值为0
        /// </summary>
        private bool _IsNotShowFutuValueZero;

        public bool IsNotShowFutuValueZero
        {
            get { return _IsNotShowFutuValueZero; }
            set
            {
                // As with the stock flag, only a real change is saved, and the visible rows change
                // at the next query.
                if (_IsNotShowFutuValueZero != value)
                {
                    SetProperty(ref _IsNotShowFutuValueZero, value, "IsNotShowFutuValueZero");
                    st.IsNotShowFutuValueZero = value;
                    SetupTemplateHelper.SaveToServer(st, configtype);
                }
            }
        }

        /// <summary>
        /// Today preset. It also governs the timer and the kind of query, because RefreshShowInfo
        /// runs the current query only while this flag is true and history otherwise.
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
                    SetProperty(ref isSelectToday, value, () => IsSelectToday);
                    // Turning it on sets both dates to the init date, so DateCompare finds index
                    // 0. The setters and DateCompare call each other, and the inequality guards
                    // end the cycle because a flag that already holds its value does nothing.
                    if (value)
                    {
                        BeginDate = ConfigDataCenter.InitDate;
                        EndDate = ConfigDataCenter.InitDate;
                        // The view refreshes itself only while today is selected; turning the flag
                        // off by any path, including DateCompare's default branch, stops the
                        // timer.
                        timer.Start();
                    }
                    else
                    {
                        timer.Stop();
                    }
                }
            }
        }


        /// <summary>
        /// Yesterday preset; it needs dateTimeList to hold at least two entries, which Init
        /// provides.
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
                    SetProperty(ref isSelectYesDay, value, () => IsSelectYesDay);
                    if (value)
                    {
                        bool isYesterday = false;
                        // The returned value is handled as a yyyyMMdd integer, and a return of 0
                        // leaves the dates untouched.
                        int lastTradingDay = ConfigCenter.Instance.GetLastTradingDay(ref isYesterday);
                        if (lastTradingDay != 0)
                        {
                            if(isYesterday==true)
                            {
                                // When isYesterday is set, entry 1 is rewritten as that day twice,
                                // the begin+end form DateCompare looks for, so the dates set below
                                // match index 1.
                                this.dateTimeList[1] = lastTradingDay.ToString() + lastTradingDay.ToString();
                            }
                            // Inserting at 4 and then at 7 turns yyyyMMdd into yyyy-MM-dd: after
                            // the first insert the string is yyyy-MMdd, and position 7 then falls
                            // between month and day.
                            string dateStr = lastTradingDay.ToString().Insert(4, "-");
                            dateStr = dateStr.Insert(7, "-");
                            // The chained assignment sets BeginDate first and EndDate second; only
                            // after the second does DateCompare see a pair equal to entry 1.
                            this.EndDate =this.BeginDate= Convert.ToDateTime(dateStr);
                        }
                    }
                }
            }
        }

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
                    SetProperty(ref isSelectWeek, value, () => IsSelectWeek);
                    if (value)
                    {
                        // Seven days before the init date up to the day before it, matching entry
                        // 2. The range excludes today, so the refresh goes to the history query.
                        BeginDate = ConfigDataCenter.InitDate.AddDays(-7);
                        EndDate = ConfigDataCenter.InitDate.AddDays(-1);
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
                    SetProperty(ref isSelectMonth, value, () => IsSelectMonth);
                    if (value)
                    {
                        // One month back up to the day before the init date, matching entry 3 of
                        // dateTimeList.
                        BeginDate = ConfigDataCenter.InitDate.AddMonths(-1);
                        EndDate = ConfigDataCenter.InitDate.AddDays(-1);
                    }
                }
            }
        }

        /// <summary>
        /// Each set reruns DateCompare, so a date typed by hand selects or clears the matching
        /// preset.
        /// </summary>
        public DateTime BeginDate
        {
            get
            {
                return beginDate;
            }
            set
            {
                SetProperty(ref beginDate, value, () => BeginDate);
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
                SetProperty(ref endDate, value, () => EndDate);
                DateCompare();
            }
        }

        /// <summary>
        /// Builds the begin+end key from the current dates and sets the preset flags by the key's
        /// position in dateTimeList: 0 today, 1 last trading day, 2 week, 3 month. Index 4 and any
        /// unmatched pair clear all four flags, which also stops the timer through IsSelectToday.
        /// </summary>
        private void DateCompare()
        {
            // For example, a single-day range on the init date gives that day's yyyyMMdd written
            // twice, a 16-character key equal to entry 0.
            string beginDateendDate = BeginDate.ToString("yyyyMMdd") + EndDate.ToString("yyyyMMdd");
            bool isYesterday = false;
            // Entry 1 is rewritten from a fresh GetLastTradingDay result when isYesterday is set,
            // so the match below uses that day.
            int lastTradingDay = ConfigCenter.Instance.GetLastTradingDay(ref isYesterday);
            if (isYesterday)
            {
                this.dateTimeList[1] = lastTradingDay.ToString() + lastTradingDay.ToString();
            }
            // FindIndex returns -1 when no entry matches, which falls to the default branch.
            switch (this.dateTimeList.FindIndex(o => o == beginDateendDate))
            {
                case 0:
                    IsSelectToday = true;
                    IsSelectYesDay = false;
                    IsSelectWeek = false;
                    IsSelectMonth = false;
                    break;
                case 1:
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
                // Index 4 is the three-month range, which has no preset flag of its own.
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
        /// Product choices. Init puts a 全部 entry first, then adds one entry per product found in
        /// the futures accounts.
        /// </summary>
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get
            {
                return accountInfos;
            }
            set
            {
                SetProperty(ref accountInfos, value, () => AccountInfos);
            }
        }

        /// <summary>
        /// Selected product. Only HisQueryFutuPosiDataInfo reads its Product_No, so the stock and
        /// asset history queries are not narrowed by it.
        /// </summary>
        public AccountInfoViewModel AccountInfo
        {
            get
            {
                return accountInfo;
            }
            set
            {
                SetProperty(ref accountInfo, value, () => AccountInfo);
            }
        }

        /// <summary>
        /// Rows shown in the grid. Each query replaces the whole collection instead of editing it,
        /// and RefreshShowInfo empties it before querying.
        /// </summary>
        public ObservableCollection<FutuStockOpenInfoModel> FutuStockOpenInfos
        {
            get
            {
                return _FutuStockOpenInfos;
            }
            set
            {
                SetProperty(ref _FutuStockOpenInfos, value, () => FutuStockOpenInfos);
            }
        }

        public FutuStockOpenInfoModel SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            set
            {
                SetProperty(ref _SelectedItem, value, () => SelectedItem);
                // A null selection, as happens when the collection is replaced, publishes nothing.
                // Otherwise three events go out, each from its own task so the setter returns at
                // once: stock holdings with IsIxvaVio set, futures holdings keyed by the futures
                // asset account, and index-futures info for the product. IsCurrData reads
                // IsSelectToday when each task runs.
                if (value != null)
                {
                    Task.Factory.StartNew(() => EventAggregator.GetEvent<PubSubEvent< FutuStockOpenInfoSelectedChangeAStockArgs>>().Publish(new FutuStockOpenInfoSelectedChangeAStockArgs(){ InitDate=value.InitDate, IsCurrData=IsSelectToday, Product_No=value.Product_No, StockAssetAccountNo = value.StockAssetAccountNo, IsIxvaVio=true}));
                    Task.Factory.StartNew(() => EventAggregator.GetEvent<PubSubEvent<FutuStockOpenInfoSelectedFutuChangeArgs>>().Publish(new FutuStockOpenInfoSelectedFutuChangeArgs() { InitDate = value.InitDate, IsCurrData = IsSelectToday, Product_No = value.Product_No, FutuAssetAccountNo=value.FutuAssetAccountNo }));
                    Task.Factory.StartNew(() => EventAggregator.GetEvent<PubSubEvent<FutuIndexOpenInfoSelectedChangeArgs>>().Publish(new FutuIndexOpenInfoSelectedChangeArgs() { InitDate = value.InitDate, IsCurrData = IsSelectToday, Product_No=value.Product_No}));
                }
            }
        }

        /// <summary>
        /// Must run once before the view is used. It picks the nearest contracts and subscribes
        /// them, loads settings and product visibility, builds the five date keys, sets today's
        /// range, fills the product choices on the dispatcher, and starts the refresh timer.
        /// </summary>
        public void Init()
        {
            string[] contractCodes = { "IF", "IC", "IH" };
            var day = ConfigDataCenter.InitDate.ToString("yyyyMMdd");
            int nowDay = Convert.ToInt32(day);
            openCountCodeInfos = new List<ContractCodeInfo>();
            // EndDeliDate is compared with the init date as a yyyyMMdd integer, so a contract
            // whose delivery falls on the init date itself is excluded.
            var allCodeInfos = ContractCodeCenter.ContractCodeInfos.Where(p => contractCodes.Contains(p.Contract_code.Substring(0, 2)) && p.EndDeliDate > nowDay).ToList();
            if (allCodeInfos != null)
            {
                foreach(ContractCodeInfo codeinfo in allCodeInfos)
                {
                    // One contract is kept per prefix. The first one seen is added as is, and a
                    // later one replaces it only if its EndDeliDate is earlier. If an IF contract
                    // with a later delivery comes first and one with an earlier delivery follows,
                    // the second wins; in the reverse order the later one is ignored.
                    var item=openCountCodeInfos.FirstOrDefault(o => o.Contract_code.Substring(0, 2) == codeinfo.Contract_code.Substring(0, 2));
                    if (item != null && item.EndDeliDate>codeinfo.EndDeliDate)
                    {
                        // A nearer contract replaces the kept entry: a new object takes its place
                        // in the list and every writable property is copied onto it, so the
                        // contract shared through ContractCodeCenter stays as it is.
                        openCountCodeInfos[openCountCodeInfos.IndexOf(item)] = item = new ContractCodeInfo();
                        foreach (var fi in typeof(ContractCodeInfo).GetProperties())
                        {
                            if (fi.CanWrite)
                            {
                                fi.SetValue(item, fi.GetValue(codeinfo, null), null);
                            }
                        }
                    }
                    else if(item==null)
                    {
                        openCountCodeInfos.Add(codeinfo);
                    }
                }
                // These nearest contracts are subscribed so that QueryCurrInfo can read their last
                // price when turning the open value into contract counts.
                foreach (var obj in openCountCodeInfos)
                {
                    subCodes.Add(new SubQuotationCode() { Code = obj.Contract_code, ExchangeNo = obj.Exchange_no, StockCodeNo = obj.Contrc_code_no });
                }
            }
            if (subCodes.Count > 0)
            {
                QuotationDataCenter.Instance.SubQuotation(subCodes, this);
            }
            // The page size is read from the hedge query screen config, with 30 used when the key
            // is absent.
            PageSize = ConfigCenter.Instance.GetConfigInt(ConfigType.期现对冲查询界面配置, "NormalPageSiz", 30);
            st = SetupTemplateHelper.LoadFromServer(configtype);
            // Assigning through the setters updates bindings; a value equal to the current one is
            // neither set nor saved.
            IsNotShowFutuValueZero = st.IsNotShowFutuValueZero;
            IsNotShowStockValueZero = st.IsNotShowStockValueZero;
            InitShowProductInfoList();
            // The five keys are built in the fixed order that DateCompare's switch relies on:
            // today, last trading day, week, month and three months. Each key is the begin and end
            // yyyyMMdd joined with no separator.
            dateTimeList.Add(ConfigDataCenter.InitDate.ToString("yyyyMMdd") + ConfigDataCenter.InitDate.ToString("yyyyMMdd"));
            var dd = false;
            var lastTradDay =  ConfigCenter.Instance.GetLastTradingDay(ref dd);
            string lastTradStr = lastTradDay.ToString();
            dateTimeList.Add(lastTradStr + lastTradStr);
            dateTimeList.Add(ConfigDataCenter.InitDate.AddDays(-7).ToString("yyyyMMdd") + ConfigDataCenter.InitDate.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(ConfigDataCenter.InitDate.AddMonths(-1).ToString("yyyyMMdd") + ConfigDataCenter.InitDate.AddDays(-1).ToString("yyyyMMdd"));
            dateTimeList.Add(ConfigDataCenter.InitDate.AddMonths(-3).ToString("yyyyMMdd") + ConfigDataCenter.InitDate.AddDays(-1).ToString("yyyyMMdd"));
            // The dates are set only now that the keys exist, so DateCompare can select today.
            // BeginDate first meets an EndDate that may not match yet, and the EndDate assignment
            // completes the pair.
            BeginDate = ConfigDataCenter.InitDate;
            EndDate = ConfigDataCenter.InitDate;
            // The 全部 entry goes first and becomes the default selection below.
            AccountInfos.Clear();
            var startModel = new AccountInfoViewModel();
            startModel.Product_Name = "全部";
            AccountInfos.Add(startModel);
            List<AccountModel> q = new List<AccountModel>();
            q = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
            // Groups the futures accounts by trading group and product, keeping both numbers and
            // names for the list built on the UI thread.
            var cc = q.GroupBy(l => new { l.Exch_group_No, l.ExchGroupName, l.CoNo, l.Product_No, l.Product_Name }).Select(g => new { g.Key.Exch_group_No, g.Key.ExchGroupName, g.Key.Product_No, g.Key.Product_Name });

            Dispatcher.BeginInvoke(() =>
            {
                foreach (var item in cc) //截取一级核算单元、产品
                {
                    if (AccountInfos.FirstOrDefault(o => o.Product_No == item.Product_No && o.Exch_group_No == item.Exch_group_No) == null)//判断列表中是否存在产品信息，没有则进行添加
                    {
                        AccountInfoViewModel model = new AccountInfoViewModel();
                        model.NeedShowExch_group = false;
                        model.Exch_group_No = item.Exch_group_No;
                        model.ExchGroupName = item.ExchGroupName;
                        model.Product_Name = item.Product_Name;
                        model.Product_No = item.Product_No;
                        // This second check makes products unique: the first trading group seen
                        // for a product supplies its group number and name, and later groups of
                        // the same product are skipped.
                        if (AccountInfos.FirstOrDefault(p => p.Product_No == item.Product_No) == null)
                        {
                            AccountInfos.Add(model);
                        }
                    }
                }
                // Selects the first entry, 全部, after the list is filled on the UI thread.
                AccountInfo = AccountInfos.FirstOrDefault();
            }, "Init", 412);
            int timeInterval = 0;
            int.TryParse(DateTime.Now.Ticks.ToString(), out timeInterval);
            // 4000 ms plus a value from 0 to 1999, so ticks come every 4 seconds to just under 6.
            timer.Interval = 4000 + new Random(timeInterval).Next(2000);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            // Turning today on starts the timer again and sets both dates to the init date. The
            // Elapsed handler is already attached, so ticks now run QueryCurrInfo.
            IsSelectToday = true;
        }

        /// <summary>
        /// Rebuilds the per-product visibility list from the ShowProductConfig string. Every
        /// product in ProductsNav gets an entry, marked hidden only when its config entry says so.
        /// </summary>
        private void InitShowProductInfoList()
        {
            ShowProductInfoList = new List<ProductForFutuStockOpenShowModel>();
            var str = ConfigCenter.Instance.GetConfigStr(configtype, "ShowProductConfig");
            var proNavs = AccountDataCenterManager.Instance.InStockAccountDataCenter.ProductsNav;
            if (proNavs != null)
            {
                // Entries are separated by |. The first entry whose text contains the product
                // number is used, and its part after - is the flag, where 1 means hidden.
                string[] oo = str.Split('|');
                foreach (var item in proNavs)
                {
                    bool ishide = false;
                    var pro = DataToNoMap.Instance.GetProductInfoByNo(item.Pd_No);
                    ProductForFutuStockOpenShowModel s = new ProductForFutuStockOpenShowModel();
                    if (oo != null && oo.Length != 0)
                    {
                        var itemStr = oo.FirstOrDefault(o => o.Contains(item.Pd_No.ToString()));
                        if (itemStr != null)
                        {
                            var flag = itemStr.Split('-')[1];
                            ishide = flag == "1" ? true : false;
                        }
                    }
                    // A product number unknown to DataToNoMap still gets an entry, with an empty
                    // name.
                    s.ProductName = pro == null ? "" : pro.pd_name;
                    s.ProductNo = item.Pd_No;
                    s.Is_Hide = ishide;
                    ShowProductInfoList.Add(s);
                }
            }
        }

        /// <summary>
        /// Runs on the timer's thread and hands the work to myDispatachInvoke.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            myDispatachInvoke(() =>
            {
                // Exchange returns the old value. 0 means no query was running, so this tick
                // claims the flag; 1 means one still runs, so the tick is dropped. The flag is
                // reset after QueryCurrInfo returns.
                if (Interlocked.Exchange(ref intTimer, 1) == 0)
                {
                    QueryCurrInfo();
                    Interlocked.Exchange(ref intTimer, 0);
                }

            }, "Timer_Elapsed");
        }

        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                SetProperty(ref pageSize, value, () => PageSize);
            }
        }

        public ICommand SetParamCommand
        {
            get
            {
                if (_setParamCommand == null)
                {
                    _setParamCommand = new Telerik.Windows.Controls.DelegateCommand((p) =>
                    {
                        FutuStockOpenInfoViewParamDlgViewModel vm = new FutuStockOpenInfoViewParamDlgViewModel();
                        var dr=ShowDialog<FutuStockOpenInfoParamDlgView>(vm);
                        // On a confirmed close the visibility list is read again and the query
                        // reruns, so newly hidden products drop out at once.
                        if (dr == true)
                        {
                            InitShowProductInfoList();
                            RefreshShowInfo();
                        }

                    });
                }
                return _setParamCommand;
            }
        }

        public ICommand RefreshShowInfosComm
        {
            get
            {
                if (_refreshShowInfosComm == null)
                {
                    _refreshShowInfosComm = new Microsoft.Practices.Prism.Commands.DelegateCommand(RefreshShowInfo);
                }
                return _refreshShowInfosComm;
            }
        }

        /// <summary>
        /// Entry point for the refresh command and the settings dialog. It rejects an end date
        /// before the begin date, and a multi-day range ending on the init date, because each range
        /// is answered either from live data or from history.
        /// </summary>
        public void RefreshShowInfo()
        {
            // The page size is read again on every refresh, so a changed setting takes effect
            // without reopening the view.
            PageSize = ConfigCenter.Instance.GetConfigInt(ConfigType.期现对冲查询界面配置, "NormalPageSiz", 30);
            if (EndDate.Date < BeginDate.Date)
            {
                AlertWarning("开始时间应该小于等于结束时间，请重新输入。");
                return;
            }
            // A single-day range passes this check even on the init date; a multi-day range ending
            // before the init date is pure history.
            if (int.Parse(BeginDate.ToString("yyyyMMdd")) < int.Parse(EndDate.ToString("yyyyMMdd")))
            {
                if (int.Parse(EndDate.ToString("yyyyMMdd")) == int.Parse(ConfigDataCenter.InitDate.ToString("yyyyMMdd")))
                {
                    AlertWarning("不能即查历史又查当前，请重新输入。");
                    return;
                }
            }
            // The rows are cleared and IsBusy set before querying; QueryCurrInfo or
            // HisQueryCallBeck clears IsBusy again.
            FutuStockOpenInfos = new ObservableCollection<FutuStockOpenInfoModel>();
            IsBusy = true;
            // The query kind follows the today flag, not the dates: a hand-typed range that
            // matches no preset clears the flag and goes to history.
            if (IsSelectToday)
            {
                QueryCurrInfo();
            }
            else//说明是查历史
            {
                QueryHisInfo();
            }
        }

        /// <summary>
        /// Builds one row per product from the live data centers; only a product with both stock
        /// and futures accounts gets a row. Positions are summed into market values, and the open
        /// value is stock plus long futures minus short futures. Counts per index contract come
        /// from the nearest contracts' last prices. The rows replace the shown list on the
        /// dispatcher after filtering.
        /// </summary>
        private void QueryCurrInfo()
        {
            try
            {
                // Stock accounts, stock positions and futures positions are each grouped by
                // product, so the groups can be matched by Product_No below.
                var stockItems = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().GroupBy(p => new { p.Product_No });

                LogHelper.Logger.Debug("期现敞口现货账户：" + stockItems.Count());
                var stockPosiItems = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().GroupBy(p => new { p.Product_No });
                LogHelper.Logger.Debug("期现敞口现货持仓：" + stockPosiItems.Count());
                var allFutuAccounts = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
                LogHelper.Logger.Debug("期现敞口期货账户：" + allFutuAccounts.Count);
                var futuPosiItems = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().GroupBy(p => new { p.Product_No });
                LogHelper.Logger.Debug("期现敞口期货持仓：" + futuPosiItems.Count());
                var templist = new List<FutuStockOpenInfoModel>();
                foreach (var stockItem in stockItems)
                {
                    // A product with stock accounts but no futures account produces no row.
                    var futuAccounts = allFutuAccounts.Where(o => o.Product_No == stockItem.FirstOrDefault().Product_No).ToList();
                    if (futuAccounts != null && futuAccounts.Count > 0)
                    {
                        foreach (var accountModel in futuAccounts)
                        {
                            // CalcFutuAmt runs on every futures account of the product before
                            // FutuAsset is summed into FutuCptiAmt below.
                            accountModel.CalcFutuAmt();
                        }

                        //现货产品资产信息
                        var proNav = AccountDataCenterManager.Instance.InStockAccountDataCenter.ProductsNav.FirstOrDefault(o => o.Pd_No == stockItem.FirstOrDefault().Product_No);

                        // Market-value totals for this product; the position loops fill them and
                        // the open value uses them.
                        double totalStockPosiMarkitValue = 0;
                        double totalFutuLongPosiMarkitValue = 0;
                        double totalFutuShortPosiMarkitValue = 0;

                        //现货持仓信息
                        var stockPosiItem = stockPosiItems.FirstOrDefault(o => o.FirstOrDefault().Product_No == stockItem.FirstOrDefault().Product_No);

                        //期货持仓信息
                        var futuPosiItem = futuPosiItems.FirstOrDefault(o => o.FirstOrDefault().Product_No == stockItem.FirstOrDefault().Product_No);
                        string stockName = "/";
                        // An account name is shown only when the product uses exactly one asset
                        // account; with two or more, / is shown.
                        if (stockItem.GroupBy(p => new { p.AssetAccoNo }).Count() == 1)
                        {
                            stockName = stockItem.FirstOrDefault().AssetAccoName;
                        }
                        string futuName = "/";
                        if (futuAccounts.GroupBy(p => new { p.AssetAccoNo }).Count() == 1)
                        {
                            futuName = futuAccounts.FirstOrDefault().AssetAccoName;
                        }
                        // Stock accounts of the product grouped by trading group. After the row is
                        // created, the asset fields of the first account in each group are added
                        // to StockCptiAmt.
                        var exch_InitData = from o in stockItem
                                            group o by o.Exch_group_No;
                        // InitDate comes from the operator info, not from the date range.
                        // FutuRiskRadio divides the summed current margin by the summed float
                        // balance across the product's futures accounts.
                        var xx =new  FutuStockOpenInfoModel()
                        {
                            InitDate = OperatorManager.Instance.GetOperatorInfo().InitDate,
                            Product_No = stockItem.FirstOrDefault().Product_No,
                            Product_Name = stockItem.FirstOrDefault().Product_Name,
                            StockAssetAccountNo = stockItem.FirstOrDefault().AssetAccoNo,
                            StockAssetAccountName= stockName,
                            StockAvailableAmt = stockItem.Sum(o => o.Available),
                            NAV = proNav == null ? 0 : proNav.Nav,
                            FutuAssetAccountNo = futuAccounts.FirstOrDefault().AssetAccoNo,
                            FutuAssetAccountName=futuName,
                            FutuAvailableAmt = futuAccounts.Sum(o => o.Available),
                            StockCptiAmt = stockItem.Sum(o => o.CurrentAmt) ,
                            FutuCptiAmt = futuAccounts.Sum(o=>o.FutuAsset),
                            FutuRiskRadio= futuAccounts.Sum(o => o.CurrMargin)/futuAccounts.Sum(o => o.FloatBalance)
                        };
                        foreach(var item in exch_InitData)
                        {
                            var model = item.FirstOrDefault();
                            // Stock, bond, fund, other, repo and hk_thrgh_stock_asset of one
                            // account per trading group add to the summed CurrentAmt.
                            double dtStockFundValue = model.StockAsset + model.BondAsset + model.FundAsset + model.OtherAsset + model.RepoAsset+ model.hk_thrgh_stock_asset;
                            xx.StockCptiAmt += dtStockFundValue;
                        }

                        //循环设置现货持仓信息
                        if (stockPosiItem != null)
                        {
                            xx.StockPosiInfos = new List<FutuStockOpenAStockPositionModel>();
                            foreach (var stockPosiModelItem in stockPosiItem)
                            {
                                var vm1 = new FutuStockOpenAStockPositionModel(stockPosiModelItem, xx.NAV);
                                // Only Stock_type 1 outside exchange numbers 3 and 4 counts toward
                                // the stock market value and is listed; other holdings are skipped
                                // entirely.
                                if (stockPosiModelItem.Stock_type == 1 && stockPosiModelItem.Exchange_no != 3 && stockPosiModelItem.Exchange_no != 4)
                                {
                                    totalStockPosiMarkitValue += vm1.HoldPosiMarketValue;
                                    xx.StockPosiInfos.Add(vm1);
                                    // Codes are added once, by StockCodeNo. subCodes only grows,
                                    // so each position seen stays subscribed until UnInit removes
                                    // the subscription.
                                    if (subCodes.FirstOrDefault(o => o.StockCodeNo == stockPosiModelItem.StockCodeNo) == null)
                                    {
                                        subCodes.Add(new SubQuotationCode() { Code = stockPosiModelItem.Stock_code, StockCodeNo = stockPosiModelItem.StockCodeNo, ExchangeNo = stockPosiModelItem.Exchange_no });
                                    }
                                }
                            }
                        }
                        //循环设置期货持仓信息
                        if (futuPosiItem != null)
                        {
                            xx.FutuPosiInfos = new List<FutuStockOpenFutuPositionModel>();
                            LogHelper.Logger.Debug(string.Format("期现敞口当前-查询的(产品{0})期货持仓个数:{1}", xx.Product_No, futuPosiItem.Count()));
                            foreach (var futuPosiModelItem in futuPosiItem)
                            {
                                LogHelper.Logger.Debug(string.Format("期现敞口当前-查询的(产品{0})期货持仓:交易组编号({1})-资产账户({2})-合约代码({3})-合约代码编号({4}))", xx.Product_No, futuPosiModelItem.Exch_group_No, futuPosiModelItem.AssetAccoNo, futuPosiModelItem.Contract_code, futuPosiModelItem.Contract_code_no));
                                try
                                {
                                    // A missing or too-short code is looked up by its code number
                                    // and written back into the position object, so the prefix
                                    // test below can work.
                                    if (futuPosiModelItem.Contract_code == null || futuPosiModelItem.Contract_code.Length < 2) // 自己获取contract_code
                                    {
                                        var codeInfo = DataToNoMap.Instance.GetContractCodeInfo(futuPosiModelItem.Contract_code_no);
                                        if (codeInfo != null)
                                        {
                                            futuPosiModelItem.Contract_code = codeInfo.Contract_code;
                                        }
                                    }

                                    // Only IF, IC and IH positions count; the length check keeps
                                    // Substring from throwing when the lookup found nothing.
                                    if (futuPosiModelItem.Contract_code != null && futuPosiModelItem.Contract_code.Length >= 2 && new string[] { "IF", "IC", "IH" }.Contains(futuPosiModelItem.Contract_code.Substring(0, 2)))
                                    {
                                        var vm2 = new FutuStockOpenFutuPositionModel(futuPosiModelItem, xx.NAV);
                                        LogHelper.Logger.Debug(string.Format("期现敞口当前-查询的(产品{0})期货持仓:交易组编号({1})-资产账户({2})-合约代码({3})-合约代码编号({4})-持仓手数({5})-最新价({6})-持仓市值({7})-多空类型({8}))", xx.Product_No, futuPosiModelItem.Exch_group_No, futuPosiModelItem.AssetAccoNo, futuPosiModelItem.Contract_code, futuPosiModelItem.Contract_code_no, vm2.Current_qty, vm2.Last_Price, vm2.HoldPosiMarketValue, vm2.LongshortType));
                                        // LongshortType 1 adds to the long total; any other value
                                        // adds to the short total.
                                        if (vm2.LongshortType == 1) //做多
                                        {
                                            totalFutuLongPosiMarkitValue += vm2.HoldPosiMarketValue;
                                        }
                                        else
                                        {
                                            totalFutuShortPosiMarkitValue += vm2.HoldPosiMarketValue;
                                        }
                                        xx.FutuPosiInfos.Add(vm2);
                                        if (subCodes.FirstOrDefault(o => o.StockCodeNo == futuPosiModelItem.Contract_code_no) == null)
                                        {
                                            subCodes.Add(new SubQuotationCode() { Code = futuPosiModelItem.Contract_code, StockCodeNo = futuPosiModelItem.Contract_code_no, ExchangeNo=futuPosiModelItem.Exchange_no});
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure on one position is logged and reported, and the
                                    // loop goes on, so the row still appears with the positions
                                    // that succeeded.
                                    LogHelper.Logger.Debug(string.Format("期现敞口当前获取出现异常-查询的(产品{0})期货持仓:交易组编号({1})-资产账户({2})-合约代码({3})-合约代码编号({4}))", xx.Product_No, futuPosiModelItem.Exch_group_No, futuPosiModelItem.AssetAccoNo, futuPosiModelItem.Contract_code, futuPosiModelItem.Contract_code_no));
                                    MessageLogCenter.Instance.AddErrorMessage("期现敞口获取期货持仓信息出现异常：" + ex.Message);
                                }
                            }
                        }
                        //统计处理
                        var openValue = -1 * (totalFutuShortPosiMarkitValue - totalStockPosiMarkitValue - totalFutuLongPosiMarkitValue);
                        // The open value just above works out to stock + long − short: with
                        // 10,000,000 in stocks, no long futures and 9,000,000 short, it is
                        // 1,000,000. It is then divided by NAV and by the stock market value to
                        // give the two ratios.
                        var openValueRadio = openValue / (proNav == null ? 0 : proNav.Nav);
                        var openValueByStockMarkitValueRadio = openValue / totalStockPosiMarkitValue;
                        xx.StockPosiMarketValue = totalStockPosiMarkitValue;
                        xx.FutuLongPosiMarketValue = totalFutuLongPosiMarkitValue;
                        xx.FutuShortPosiMarketValue = totalFutuShortPosiMarkitValue;
                        xx.OpenValue = openValue;
                        xx.OpenValueRadio = openValueRadio;
                        xx.OpenValueByStockMarkitValueRadio = openValueByStockMarkitValueRadio;
                        // For each nearest contract with a quote, the open value becomes a number
                        // of contracts: value / (last price × Contract_unit), rounded. 1,000,000
                        // at a price of 4,000 and a unit of 300 gives 1,000,000 / 1,200,000 =
                        // 0.83, which rounds to 1. Math.Round sends halves to the even number. A
                        // contract with no quote leaves its count unset.
                        if (openCountCodeInfos.Count > 0)
                        {
                            foreach (var item in openCountCodeInfos)
                            {
                                string codeHead = item.Contract_code.Substring(0, 2);
                                var latestQuotation = QuotationDataCenter.Instance.GetLastQuotation(item.Contrc_code_no, item.Exchange_no, item.Contract_code);
                                if (latestQuotation != null)
                                {
                                    switch (codeHead)
                                    {
                                        case "IF":
                                            xx.OpenCountIF = Math.Round(openValue / (latestQuotation.futuData.LastPrice * item.Contract_unit));
                                            break;
                                        case "IC":
                                            xx.OpenCountIC = Math.Round(openValue / (latestQuotation.futuData.LastPrice * item.Contract_unit));
                                            break;
                                        case "IH":
                                            xx.OpenCountIH = Math.Round(openValue / (latestQuotation.futuData.LastPrice * item.Contract_unit));
                                            break;
                                    }
                                }
                            }
                        }
                        templist.Add(xx);
                    }
                }
                // templist is complete before this is queued, so the subscription update and the
                // collection swap both happen on the UI thread with the whole result.
                Dispatcher.BeginInvoke(() =>
                {
                    //订阅合约
                    QuotationDataCenter.Instance.SubQuotation(subCodes, this);
                    FutuStockOpenInfos = new ObservableCollection<FutuStockOpenInfoModel>(templist.Where(o => FiliterShowInfo(o)));


                }, "QueryCurrInfo", 778);
            }
            catch (Exception e)
            {
                LogHelper.Logger.Error("初始化当前敞口出现异常：" + e.ToString());
                MessageLogCenter.Instance.AddErrorMessage("期现敞口初始化当前敞口出现异常：" + e.Message);
            }
            // IsBusy clears once the update is queued, or after an exception has been logged.
            IsBusy = false;
        }

        /// <summary>
        /// Hides a row with zero stock market value when IsNotShowStockValueZero is on, or with
        /// zero long and zero short futures value when IsNotShowFutuValueZero is on. Any other row
        /// shows unless its product's entry in ShowProductInfoList is hidden; a product with no
        /// entry shows.
        /// </summary>
        private bool FiliterShowInfo(FutuStockOpenInfoModel o)
        {
            var isShow = true;
            //判断股票市值是否为0且不显示
            if (o.StockPosiMarketValue == 0 && IsNotShowStockValueZero)
            {
                return false;
            }
            //判断期货市值是否为0且不显示
            if (o.FutuShortPosiMarketValue == 0 && o.FutuLongPosiMarketValue == 0 && IsNotShowFutuValueZero)
            {
                return false;
            }
            //判断是否隐藏
            var proconfig = ShowProductInfoList.FirstOrDefault(p => p.ProductNo == o.Product_No);
            if (proconfig != null)
            {
                isShow = !proconfig.Is_Hide;
            }
            return isShow;
        }

        /// <summary>
        /// History results gathered across pages; QueryHisInfo replaces each list with a new one at
        /// the start of a history query.
        /// </summary>
        private List<FuncrptL_4_44Model> hisFutuPosiLists = new List<FuncrptL_4_44Model>();
        private List<FuncrptL_4_38Model> hisStockPosiLists = new List<FuncrptL_4_38Model>();
        private List<FuncrptL_4_33Model> hisProductAssetLists = new List<FuncrptL_4_33Model>();
        /// <summary>
        /// Rows requested per page; a reply with at least this many rows triggers a request for the
        /// next page.
        /// </summary>
        private int maxQueryCount = 100;

        /// <summary>
        /// Starts three independent requests at once after resetting each one's done flag and
        /// result list. Each reply or failed send sets its flag and calls HisQueryCallBeck, which
        /// works only once all three are set, so the order of replies does not matter.
        /// </summary>
        private void QueryHisInfo()
        {
            hisQueryFutuPosiDone = false;
            hisFutuPosiLists = new List<FuncrptL_4_44Model>();
            HisQueryFutuPosiDataInfo();

            hisQueryStockPosiDone = false;
            hisStockPosiLists = new List<FuncrptL_4_38Model>();
            HisQueryStockPosiDataInfo();

            hisQueryProductAssetDone = false;
            hisProductAssetLists = new List<FuncrptL_4_33Model>();
            HisQueryProductDataInfo();
        }



        #region 查询历史期货持仓信息
        /// <summary>
        /// queryId is the row_id to continue after; 0 asks for the first page.
        /// </summary>
        private void HisQueryFutuPosiDataInfo(ulong queryId = 0)
        {
            var info = OperatorManager.Instance.GetOperatorInfo();
            //持仓明细
            var req = new ReqFuncrptL_4_44DTO(info.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            // Only this history request is narrowed to the selected product.
            req.pd_no = AccountInfo.Product_No;
            req.row_count = maxQueryCount;
            req.row_id = queryId;
            req.begin_date =int.Parse(BeginDate.ToString("yyyyMMdd"));
            req.end_date = int.Parse(EndDate.ToString("yyyyMMdd"));
            // The send time as minutes, seconds and milliseconds tags the request: minute 05,
            // second 12, millisecond 345 gives 0512345, the integer 512345. Every page send
            // overwrites the stamp, so only the reply to the latest request is used.
            hisFutuPosiSendTime = int.Parse(DateTime.Now.ToString("mmssfff"));
            req.IntTag = hisFutuPosiSendTime;
            string msg;
            // A failed send marks this query done at once, so HisQueryCallBeck can still finish
            // with what the other two return.
            if (!info.TradeLogic.AsyncSend(req, out msg, Instance_OnReceviedQueryHisFutuPosiData, 5000))
            {
                hisQueryFutuPosiDone = true;
                HisQueryCallBeck();
            }
        }

        private void Instance_OnReceviedQueryHisFutuPosiData(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedQueryHisFutuPosiData;
            // A stale or failed reply adds nothing but still counts as done.
            bool queryFutuAgain = false;
            if (req.IsSuccess && req.IntTag == hisFutuPosiSendTime)
            {
                var result = RptAsset.GetFuncrptL_4_44Models(req, unpack);
                if (result != null && result.Count > 0)
                {
                    // Union appends the page and drops elements that are equal under the model's
                    // default equality.
                    hisFutuPosiLists = hisFutuPosiLists.Union(result).ToList();
                    // A full page means more rows may exist, as for the stock positions: the next
                    // page is requested from the highest row_id, and that reply signals done.
                    if (result.Count >= maxQueryCount)
                    {
                        queryFutuAgain = true;
                        HisQueryFutuPosiDataInfo(result.Max(o => o.row_id));
                    }
                }
            }
            // The done flag is set only when no further page was requested, so HisQueryCallBeck
            // waits for the last page.
            if (!queryFutuAgain)
            {
                hisQueryFutuPosiDone = true;
                HisQueryCallBeck();
            }
        }

        #endregion

        #region 查询现货持仓历史情况

        /// <summary>
        /// Pages like the futures query, but without a product filter, so stock history for every
        /// product is fetched.
        /// </summary>
        private void HisQueryStockPosiDataInfo(ulong queryId=0)
        {
            var info = OperatorManager.Instance.GetOperatorInfo();

            //持仓明细
            var req = new ReqFuncrptL_4_38DTO(info.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_count = maxQueryCount;
            req.row_id = queryId;
            req.begin_date = int.Parse(BeginDate.ToString("yyyyMMdd"));
            req.end_date = int.Parse(EndDate.ToString("yyyyMMdd"));
            // Stamped like the futures request; only the reply to the latest page request is
            // accepted.
            hisStockPosiSendTime = int.Parse(DateTime.Now.ToString("mmssfff"));
            req.IntTag = hisStockPosiSendTime;
            string msg;
            if (!info.TradeLogic.AsyncSend(req, out msg, Instance_OnReceviedQueryHisStockPosiData, 5000))
            {
                hisQueryStockPosiDone = true;
                HisQueryCallBeck();
            }
        }

        private void Instance_OnReceviedQueryHisStockPosiData(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedQueryHisStockPosiData;
            // queryStockDone is set when another page is requested, and the done flag then waits
            // for that page's reply. A short page, or a failed or stale reply, completes this
            // query.
            bool queryStockDone = false;
            if (req.IsSuccess && req.IntTag == hisStockPosiSendTime)
            {
                if (req.IsSuccess && req.IntTag == hisStockPosiSendTime)
                {
                    var result = RptAsset.GetFuncrptL_4_38Models(req, unpack);
                    if (result != null && result.Count > 0)
                    {
                        hisStockPosiLists = hisStockPosiLists.Union(result).ToList();
                        // The next page starts after the highest row_id in this one.
                        var row_id = result.Max(o => o.row_id);
                        if (result.Count >= maxQueryCount)
                        {
                            queryStockDone = true;
                            HisQueryStockPosiDataInfo(row_id);
                        }
                    }
                }
            }
            if (!queryStockDone)
            {
                hisQueryStockPosiDone = true;
                HisQueryCallBeck();
            }
        }
        #endregion

        #region 查历史资产
        /// <summary>
        /// A single request with no paging. Its asset rows decide which dates and products appear
        /// in the history result.
        /// </summary>
        private void HisQueryProductDataInfo()
        {
            var info = OperatorManager.Instance.GetOperatorInfo();
            //前端持仓
            var req = new ReqFuncrptL_4_33DTO(info.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.begin_date = int.Parse(BeginDate.ToString("yyyyMMdd"));
            req.end_date = int.Parse(EndDate.ToString("yyyyMMdd"));
            hisProductAssetSendTime = int.Parse(DateTime.Now.ToString("mmssfff"));
            req.IntTag = hisProductAssetSendTime;
            string msg;
            if (!info.TradeLogic.AsyncSend(req, out msg, Instance_OnReceviedHisQueryProductData, 5000))
            {
                hisQueryProductAssetDone = true;
                HisQueryCallBeck();
            }
        }

        private void Instance_OnReceviedHisQueryProductData(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedHisQueryProductData;
            // A stale or failed reply leaves the list as QueryHisInfo reset it, empty, yet the
            // query is still marked done.
            if (req.IsSuccess && req.IntTag == hisProductAssetSendTime)
            {
                hisProductAssetLists = RptAsset.GetFuncrptL_4_33Models(req, unpack).ToList();
            }
            hisQueryProductAssetDone = true;
            HisQueryCallBeck();
        }
        #endregion

        /// <summary>
        /// Completion flags for the three history queries. QueryHisInfo clears each one, and its
        /// reply handler or a failed send sets it.
        /// </summary>
        bool hisQueryFutuPosiDone = false;
        bool hisQueryStockPosiDone = false;
        bool hisQueryProductAssetDone = false;

        /// <summary>
        /// Send-time tags of the latest request of each kind, compared with the IntTag of each
        /// reply.
        /// </summary>
        private int hisFutuPosiSendTime = 0;
        private int hisStockPosiSendTime = 0;
        private int hisProductAssetSendTime = 0;

        /// <summary>
        /// Joins the three history results once all are done. Positions are grouped by date and
        /// product, and each product-asset row looks up its own groups. A row is built only when
        /// that product has qualifying stock and futures positions on that date. The rows are
        /// filtered and sorted by date before replacing the shown list.
        /// </summary>
        private void HisQueryCallBeck()
        {
            // Called after each of the three queries completes; the earlier calls find a flag
            // unset and return without doing anything.
            if (hisQueryFutuPosiDone && hisQueryProductAssetDone && hisQueryStockPosiDone)
            {
                //开始处理历史数据
                var templist = new List<FutuStockOpenInfoModel>();
                //计算
                var allStockPosi = from p in hisStockPosiLists
                                   group p by new { p.init_date, p.pd_no };
                var allFutuPosi = from p in hisFutuPosiLists
                                  group p by new { p.init_date, p.pd_no };
                // Asset rows grouped by date drive the loops, so a product-date missing from the
                // asset reply gives no row, even if it has positions.
                var initDateGroups = from p in hisProductAssetLists
                                     group p by p.init_date;
                foreach (var daysubItem in initDateGroups)//日期
                {
                    foreach (var hisProductAssetInfo in daysubItem)//产品
                    {
                        // The position group for the same product and date, matched through the
                        // first element of each group, which carries the group key.
                        var query_stock_info = allStockPosi.Where(o => hisProductAssetInfo.pd_no == o.FirstOrDefault().pd_no&&hisProductAssetInfo.init_date==o.FirstOrDefault().init_date).FirstOrDefault();
                        // Stock positions count only with stock_type 1 outside exchange numbers 3
                        // and 4, as in the current query.
                        var stockItem = query_stock_info == null ? null : query_stock_info.Where(p => p.exch_no != 3 && p.exch_no != 4 && p.stock_type == 1);//基金不算在现货市值
                        var query_futu_info = allFutuPosi.Where(o => hisProductAssetInfo.pd_no == o.FirstOrDefault().pd_no && hisProductAssetInfo.init_date == o.FirstOrDefault().init_date).FirstOrDefault();
                        // Futures positions keep anything outside exchange numbers 3 and 4; the
                        // IF, IC and IH test comes later, so a product holding only other futures
                        // still gets a row, with zero futures values.
                        var futuItem = query_futu_info == null ? null : query_futu_info.Where(p => p.exch_no != 3 && p.exch_no != 4);
                        // Both filtered sets must be non-empty, so a product-date with only stocks
                        // or only futures is left out.
                        if (stockItem != null && stockItem.Count() > 0 && futuItem != null && futuItem.Count() > 0)
                        {
                            var pro1 = DataToNoMap.Instance.GetProductInfoByNo(hisProductAssetInfo.pd_no);

                            var stockName = "/";
                            var stockNo = 0;
                            // As in the current query, an asset account number and name are shown
                            // only when one account holds all the positions; otherwise / and 0 are
                            // shown.
                            if (stockItem.GroupBy(p => new { p.asset_acco_no }).Count() == 1)
                            {
                                var proj = DataToNoMap.Instance.GetAssetAccountByNo(stockItem.FirstOrDefault().asset_acco_no);
                                stockName = proj.asset_acco_name;
                                stockNo = proj.asset_acco_no;
                            }
                            var futuName = "/";
                            var futuNo = 0;
                            if (futuItem.GroupBy(p => new { p.asset_acco_no }).Count() == 1)
                            {
                                var pro2 = DataToNoMap.Instance.GetAssetAccountByNo(futuItem.FirstOrDefault().asset_acco_no);
                                futuName = pro2.asset_acco_name;
                                futuNo = pro2.asset_acco_no;
                            }
                                // StockCptiAmt adds every stock-side asset field of the asset row,
                                // including stock_cash_asset. FutuRiskRadio is margin over futures
                                // cash plus margin, so 2,000,000 margin with 8,000,000 cash gives
                                // 0.2.
                                var vm = new FutuStockOpenInfoModel()
                            {
                                InitDate = hisProductAssetInfo.init_date,
                                FutuAssetAccountName = futuName,
                                FutuAssetAccountNo = futuNo,
                                NAV = hisProductAssetInfo.nav_asset,
                                Product_Name = pro1.pd_name,
                                Product_No = hisProductAssetInfo.pd_no,
                                StockAssetAccountName = stockName,
                                StockAssetAccountNo = stockNo,
                                FutuCptiAmt = hisProductAssetInfo.futu_asset,
                                StockCptiAmt = hisProductAssetInfo.stock_asset + hisProductAssetInfo.bond_asset + hisProductAssetInfo.stock_cash_asset + hisProductAssetInfo.fund_asset + hisProductAssetInfo.other_asset + hisProductAssetInfo.repo_asset + hisProductAssetInfo.hk_thrgh_stock_asset,
                                FutuRiskRadio = hisProductAssetInfo.capt_margin / (hisProductAssetInfo.futu_cash_asset + hisProductAssetInfo.capt_margin),
                            };

                            // Sums posi_market_value over the stock positions that passed the
                            // filter above.
                            vm.StockPosiMarketValue = stockItem.Sum(o =>
                            {
                                var ss = DataToNoMap.Instance.GetStockCodeByNo(o.stock_code_no);
                                if ( o.exch_no != 3 && o.exch_no != 4 && o.stock_type == 1)
                                    return o.posi_market_value;
                                return 0;
                            });
                            // Contract codes come from DataToNoMap by code number; a position
                            // whose code is unknown adds nothing.
                            foreach (var item in futuItem)
                            {
                                var codeInfo = DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no);
                                if (codeInfo != null)
                                {
                                    if (new string[] { "IF", "IC", "IH" }.Contains(codeInfo.Contract_code.Substring(0,2)))
                                    {
                                        // lngsht_type 1 is long; any other value adds to the short
                                        // side.
                                        if (item.lngsht_type == 1)
                                        {
                                            vm.FutuLongPosiMarketValue += item.posi_market_value;
                                        }
                                        else
                                        {
                                            vm.FutuShortPosiMarketValue += item.posi_market_value;
                                        }
                                    }
                                }
                            }
                            // Same open value as the current query, stock + long − short. Each
                            // ratio is 0 when its divisor is 0, and no contract counts are
                            // computed for history rows.
                            vm.OpenValue = vm.StockPosiMarketValue + vm.FutuLongPosiMarketValue - vm.FutuShortPosiMarketValue;
                            vm.OpenValueRadio = hisProductAssetInfo.nav_asset == 0 ? 0 : vm.OpenValue / hisProductAssetInfo.nav_asset;
                            vm.OpenValueByStockMarkitValueRadio = vm.StockPosiMarketValue == 0 ? 0 : vm.OpenValue / vm.StockPosiMarketValue;
                            templist.Add(vm);
                        }
                    }
                }
                // Rows pass the same display filter as current rows and are sorted by date, so a
                // multi-day range lists its days in order.
                FutuStockOpenInfos = new ObservableCollection<FutuStockOpenInfoModel>(templist.Where(o => FiliterShowInfo(o)).OrderBy(o=>o.InitDate));

                IsBusy = false;
            }
        }



        /// <summary>
        /// Required by IQuotaCallBack; pushed quotes are not used here, because QueryCurrInfo reads
        /// the last quote on demand.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {

        }

        /// <summary>
        /// Called by the view with its grid. It stores the grid, which the column and export
        /// commands use, and applies the saved column setup under FutuStockOpenInfoView.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuStockOpenInfoView", gridView);
        }

        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        /// <summary>
        /// Opens the column dialog with the same grid key, so changes apply to the layout
        /// SetRadGridView loaded.
        /// </summary>
        private void DoCustomColumn()
        {
            var win = new GridParamDlgViewModel("FutuStockOpenInfoView", gridView);
            ShowDialog<GridParamDlgView>(win);
        }

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        /// <summary>
        /// Exports the grid stored by SetRadGridView, which must have run first.
        /// </summary>
        private void ExportData()
        {
            var helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }

        /// <summary>
        /// Stops the timer, drops the quote subscription made with this instance and detaches the
        /// Elapsed handler before the base cleanup, so QueryCurrInfo is no longer called.
        /// </summary>
        public override void UnInit()
        {
            timer.Stop();
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            timer.Elapsed -= Timer_Elapsed;
            base.UnInit();
        }

        /// <summary>
        /// Nearest-delivery IF, IC and IH contracts chosen in Init, at most one per prefix; used
        /// for the contract counts.
        /// </summary>
        private List<ContractCodeInfo> openCountCodeInfos = new List<ContractCodeInfo>();

        private List<ProductForFutuStockOpenShowModel> ShowProductInfoList = new List<ProductForFutuStockOpenShowModel>();
        /// <summary>
        /// Begin+end date keys in the order today, last trading day, week, month and three months;
        /// DateCompare depends on this order.
        /// </summary>
        private List<string> dateTimeList = new List<string>();
        /// <summary>
        /// Refresh timer for the current query, started and stopped by the today preset.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer();
        private bool isSelectToday;
        private bool isSelectYesDay;
        private bool isSelectWeek;
        private bool isSelectMonth;
        private DateTime beginDate;
        private DateTime endDate;

        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        private AccountInfoViewModel accountInfo;
        /// <summary>
        /// Codes subscribed for quotes: the nearest contracts from Init plus each stock and futures
        /// position seen by QueryCurrInfo, added once per StockCodeNo.
        /// </summary>
        private List<SubQuotationCode> subCodes = new List<SubQuotationCode>();

        private ObservableCollection<FutuStockOpenInfoModel> _FutuStockOpenInfos = new ObservableCollection<FutuStockOpenInfoModel>();
        private FutuStockOpenInfoModel _SelectedItem;
        /// <summary>
        /// 0 when no timer-driven query runs and 1 while one does; changed only through
        /// Interlocked.
        /// </summary>
        private long intTimer = 0;
        private int pageSize;


        private ICommand _setParamCommand;
        private ICommand _refreshShowInfosComm;
        private RadGridView gridView;
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
    }
}
