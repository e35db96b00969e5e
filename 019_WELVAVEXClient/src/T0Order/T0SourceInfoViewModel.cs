/*
 * Keeps the grid of T0 stock sources for the current operator and opens order dialogs for them. A
 * full load in GetT0SourceInfos and single-row merges in UpDateT0SourceInfo both pass each row
 * through FliterForSource, publish a T0SourceInfosChangeEventArg when rows are kept, added or
 * removed, and republish the summed market value. Quotations arriving through OnQuotationRecevied
 * refresh market value, gains and the margin-buy quantity, which is capped by buy availability and
 * two capital limits; margin-change events recompute the same quantity. Selection methods choose
 * buy or sell, build a T0SourceSelectEventArg with a dialog skin, publish it and open or focus a
 * T0BasicDlgView, which stays in DlgViewModelist until its close event arrives.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.EventArgs;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Resources;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// Implements IQuotaCallBack so that QuotationDataCenter can deliver prices for subscribed
    /// codes to OnQuotationRecevied.
    /// </summary>
    public class T0SourceInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Every config key this class reads or writes is stored under this ConfigType.
        /// </summary>
        private ConfigType configtype = ConfigType.T0Trading;
        readonly object sourceLock = new object();

        public T0PositionInfoViewwModel T0PositionViewModel;

        /// <summary>
        /// Dialog settings that T0BasicParam_Init refreshes from config before each window is
        /// shown; until then they hold these initial values.
        /// </summary>
        bool IsOpMultiplePosition = true;
        bool OffsettingFirst;
        bool ShowDealDetail;
        bool WithTheWindow;

        //是否在 底层专门设置了按升序或者降序进行排序
        public bool? IsSorted = null;
        //记录返回指定最下层信息的时间 
        public double ViewUpdateTime = 0;

        /// <summary>
        /// Lazily created singleton; the private constructor makes Instance the only way to obtain
        /// the view model.
        /// </summary>
        private static T0SourceInfoViewModel instance;
        public static T0SourceInfoViewModel Instance
        {
            get {
                if (instance == null)
                {
                    instance = new T0SourceInfoViewModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// Starting with an empty model keeps T0SourceInfo non-null, so the null checks in
        /// Other_ShowWindow and Close_ShowWindow pass before the user picks a row.
        /// </summary>
        private T0SourceInfoViewModel()
        {
            T0SourceInfo = new T0SourceModel();
        }

        /// <summary>
        /// Guards Init so that event subscriptions are attached only on the first call.
        /// </summary>
        private bool isfirstinit = true;

        /// <summary>
        /// T0SourceSumDataCenter is initialised on every call, but everything after the guard runs
        /// only once, so repeated calls add no duplicate handlers. Assigning FilterOutDeal and
        /// ShowFinishedSource goes through their setters, so each assignment triggers a full reload
        /// through GetT0SourceInfos and writes the value back to the config.
        /// </summary>
        public void Init()
        {
            T0SourceSumDataCenter.Instance.Init();
            if (!isfirstinit)
            {
                return;
            }
            isfirstinit = false;

            InitOneQuictPriceKeySource();

            // Any T0SourceConfigArg, whatever its content, triggers a full reload.
            EventAggregator.GetEvent<PubSubEvent<T0SourceConfigArg>>().Subscribe(GetT0SourceConfigInfos);
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0DlgCloseedEventArg>>().Subscribe(GetDlgCloseEvent);
            FilterOutDeal = ConfigCenter.Instance.GetConfigBool(configtype, "FilterOutDeal", false);
            ShowFinishedSource = ConfigCenter.Instance.GetConfigBool(configtype, "ShowFinishedSource", false);
            
            // Received lists and single updates both end in UpDateT0SourceInfo; exchange-group
            // updates only touch the overnight sums.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoRecevied += InStockTradingDataCenter_OnT0SourceInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoUpdate += InStockTradingDataCenter_OnT0SourceInfoUpdate;
      
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0ExchSourceInfoUpdate += InStockTradingDataCenter_OnT0ExchSourceInfoUpdate;          
            
            RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate += AvailableMarginHelper_AvailableMarginUpdate;
        }

        /// <summary>
        /// Forgets a dialog's view model once it closes, so IsSingleDlg lookups no longer find it.
        /// </summary>
        private void GetDlgCloseEvent(T0DlgCloseedEventArg obj)
        {
            if (obj != null && obj.ViewModel != null)
            {
                if (DlgViewModelist.Remove(obj.ViewModel))
                {
                    Console.WriteLine("移除成功");
                }
            }
        }

        private void GetT0SourceConfigInfos(T0SourceConfigArg args)
        {
            GetT0SourceInfos();
        }

        /// <summary>
        /// Rebuilds the whole list from the trading data center. The loop runs through
        /// myDispatachInvoke; the new collection is swapped in later with Dispatcher.BeginInvoke,
        /// together with the quotation subscription and the summed market value. An exception
        /// anywhere in the loop is only logged and the old collection stays in place.
        /// </summary>
        private void GetT0SourceInfos()
        {
            base.myDispatachInvoke(() =>
            {
                try
                {
                    var type = ChangeType.NoChange;
                    List<int> stockcodenolist = new List<int>();
                    var temp = new List<T0SourceModel>();
                    var its = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetT0SourceInfos();


                    LogHelper.Logger.Debug("券源信息获取共" + its.Count() + "条！");
                    foreach (var item in its)
                    {
                        // A row is kept only when the product filter, FliterForSource and the
                        // current operator number all agree.
                        if (FilterAccountHelper.filterOrderAccountByPdNo(item.pd_no)
                        && FliterForSource(item) && item.op_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            T0SourceModel t0t = new T0SourceModel();
                            // Sets FinaMarginLevel on the incoming item before Copy, so the copy
                            // carries the ratio.
                            GetMarginLevel(item);
                   
                            t0t.Copy(item);
                   
                            temp.Add(t0t);

                            t0t.GetQuotUpdateMarketValue();
                            type = ChangeType.Edit;
                            stockcodenolist.Add(t0t.stock_code_no);
                            // subQuotationCodes is not cleared here and grows across reloads, so
                            // the subscription below covers every code seen so far, not only the
                            // codes of this load.
                            if (subQuotationCodes.FirstOrDefault(o => o.StockCodeNo == item.stock_code_no) == null)
                            {
                                subQuotationCodes.Add(new SubQuotationCode(item.StockInfo));
                            }
                        }
                    }

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Replacing the collection rather than editing it in place gives the grid
                        // a single property change.
                        T0SourceInfos = new ObservableCollection<T0SourceModel>(temp);
                        QuotationDataCenter.Instance.SubQuotation(subQuotationCodes, this);
                        T0SourceSumDataCenter.Instance.PublishSourceMarketValue(T0SourceInfos.Sum(p => p.SourceMarketValue));
                    }));

                    // type becomes Edit only when at least one row passed, so an empty result
                    // publishes nothing. The event lists the stock_code_no of every kept row, with
                    // repeats when several rows share a stock.
                    if (type != ChangeType.NoChange)
                    {
                        EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0SourceInfosChangeEventArg>>()
                                .Publish(new T0SourceInfosChangeEventArg()
                                {
                                    ChangeType = ChangeType.Edit,
                                    StockCodeNoList = stockcodenolist
                                });
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Debug("T0券源初始化失败：" + ex + ";");
                }
            }, "GetT0SourceInfos");
        }

        /// <summary>
        /// recvUpdateSubCodes holds only codes added during the current push handler and is cleared
        /// at its start; subQuotationCodes holds every code subscribed so far.
        /// </summary>
        List<SubQuotationCode> recvUpdateSubCodes = new List<SubQuotationCode>();
        List<SubQuotationCode> subQuotationCodes = new List<SubQuotationCode>();
        /// <summary>
        /// Handles one pushed row; a quotation subscription is requested only when the row was
        /// newly added.
        /// </summary>
        private void InStockTradingDataCenter_OnT0SourceInfoUpdate(T0SourceModel obj)
        {
            base.myDispatachInvoke(() =>
            {
                recvUpdateSubCodes.Clear();
                if(UpDateT0SourceInfo(obj))
                {
                    QuotationDataCenter.Instance.SubQuotation(recvUpdateSubCodes, this);
                }
            }, "InStockTradingDataCenter_OnT0SourceInfoUpdate");
        }

        /// <summary>
        /// Like the single-row handler, but collects new codes across the whole list and subscribes
        /// once at the end.
        /// </summary>
        private void InStockTradingDataCenter_OnT0SourceInfoRecevied(List<T0SourceModel> list)
        {
            base.myDispatachInvoke(() =>
            {
                recvUpdateSubCodes.Clear();
                
                bool needsub = false;

                foreach (var item in list)
                {
                    if (UpDateT0SourceInfo(item))
                    {
                        needsub = true;
                    }
                }

                if (needsub)
                {
                    QuotationDataCenter.Instance.SubQuotation(recvUpdateSubCodes, this);
                }
            }, "InStockTradingDataCenter_OnT0SourceInfoRecevied");
        }

        /// <summary>
        /// Pushes new overnight sell sums to every row of the same exchange group; rows whose two
        /// sums already match are left untouched.
        /// </summary>
        private void InStockTradingDataCenter_OnT0ExchSourceInfoUpdate(T0SourceModel obj)
        {
            if (obj == null)
                return;
            base.myDispatachInvoke(() =>
            {
                var all = T0SourceInfos.Where(p => p.exch_group_no == obj.exch_group_no);

                foreach (var item in all)
                {
                    if (item.over_night_sumtrd_sell_qty != obj.over_night_sumtrd_sell_qty || item.over_night_sumstk_sell_qty != obj.over_night_sumstk_sell_qty)
                    {                        
                        item.UpdateSUMInfo(obj);
                    }
                }
            }, "InStockTradingDataCenter_OnT0ExchSourceInfoUpdate");
        }

        /// <summary>
        /// Recomputes the margin-buy quantity for rows matching product, exchange group and asset
        /// account. Unlike the other handlers, this one runs on the caller's thread, not through
        /// myDispatachInvoke.
        /// </summary>
        private void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {
            foreach (var item in obj)
            {
                foreach (var c in T0SourceInfos)
                {
                    if (item.Product_No == c.pd_no && item.Exch_group_No == c.exch_group_no && item.AssetAccoNo == c.asset_acco_no)
                    {
                        c.margin_buy_avail = item.OrderAvailable;

                        StockCodeInfo code = DataToNoMap.Instance.GetStockCodeByNo(c.stock_code_no);
                        if (code != null)
                        {
                            // Cash divided by margin level and price gives shares, cut down to
                            // whole lots. Example: 100000 available, level 0.5, price 10, lot 100
                            // gives 100000/0.5/10/100 = 200 lots, so 20000 shares. A level of 0
                            // counts as 1 and a lot size of 0 as 100.
                            c.margin_buy_avail_qty = (long)(c.margin_buy_avail / (c.FinaMarginLevel == 0 ? 1 : c.FinaMarginLevel) / c.Last_price / (code.MinUnit == 0 ? 100 : code.MinUnit)) * (code.MinUnit == 0 ? 100 : code.MinUnit);

                            var oper = T0QueryOporTsholdSetDataCenter.Instance.GetT0OperateExchangeCapitalByNo(c.pd_no, c.exch_group_no, c.asset_acco_no);
                            var info = T0SourceSumDataCenter.Instance.InfoData;
                            
                            // A missing summary gives long.MaxValue, which leaves this cap
                            // without effect. Like the formula above, it rounds down to whole
                            // MinUnit lots.
                            double lastqty = info == null ? long.MaxValue : CalculateHelper.ConvertToInt64(info.avail_amt / c.Last_price / code.MinUnit) * code.MinUnit;

                            // The same lot rounding applied to the operator's exchange capital for
                            // this product, exchange group and asset account.
                            double lastqty2 = oper == null ? long.MaxValue : CalculateHelper.ConvertToInt64(oper.avail_amt / c.Last_price / code.MinUnit) * code.MinUnit;

                            // The end result is the smallest of the margin quantity, buy_avail_qty
                            // and the two capital caps; the order of the three checks does not
                            // change it.
                            if (c.margin_buy_avail_qty > c.buy_avail_qty)
                            {
                                c.margin_buy_avail_qty = c.buy_avail_qty;
                            }
                            if (c.margin_buy_avail_qty > lastqty2)
                            {
                                c.margin_buy_avail_qty = lastqty2;
                            }
                            if (c.margin_buy_avail_qty > lastqty)
                            {
                                c.margin_buy_avail_qty = lastqty;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges one row into T0SourceInfos by row_id and returns true only when a new row was
        /// added, the one case in which a code may have been queued in recvUpdateSubCodes.
        /// </summary>
        private bool UpDateT0SourceInfo(T0SourceModel obj)
        {
            bool needsub = false;
            var type = ChangeType.NoChange;
            int scodeno = 0;

            var find = T0SourceInfos.FirstOrDefault(o => o.row_id == obj.row_id);
            if (find != null)
            {
                // An existing row is filtered again but its operator number is not rechecked.
                if (FliterForSource(obj))
                {
                    find.UpdateInfo(obj);
                }
                else
                {
                    // The removal is queued on the dispatcher at Background priority instead of
                    // happening at once.
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                        T0SourceInfos.Remove(find);
                    }));
                    type = ChangeType.Remove;
                    scodeno = find.stock_code_no;
                }
            }
            else if (FliterForSource(obj) && obj.op_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                // A new row must pass the filter and belong to the current operator; the list
                // stores a copy, not the pushed object.
                T0SourceModel module2 = new T0SourceModel();
                module2.Copy(obj);
                T0SourceInfos.Add(module2);
                type = ChangeType.Add;
                scodeno = module2.stock_code_no;

                //先通过stockcodeno获取到股票代码信息
                //通过股票代码信息，获取到行情，计算市值
                if (subQuotationCodes.FirstOrDefault(o => o.StockCodeNo == obj.stock_code_no) == null)
                {
                    subQuotationCodes.Add(new SubQuotationCode(obj.StockInfo));
                }
                // Both code lists skip codes already present, so a stock shared by several rows is
                // subscribed once.
                if (recvUpdateSubCodes.FirstOrDefault(o => o.StockCodeNo == obj.stock_code_no) == null)
                {
                    recvUpdateSubCodes.Add(new SubQuotationCode(obj.StockInfo));
                }
                needsub = true;
            }

            // In-place edits publish nothing; only additions and removals raise the change event,
            // each carrying a single stock code.
            if (type != ChangeType.NoChange)
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0SourceInfosChangeEventArg>>()
                        .Publish(new T0SourceInfosChangeEventArg()
                        {
                            ChangeType = type,
                            StockCodeNo = scodeno
                        });
            }

            // The total is republished on every call, whether or not anything changed.
            T0SourceSumDataCenter.Instance.PublishSourceMarketValue(T0SourceInfos.Sum(p => p.SourceMarketValue));

            return needsub;
        }

        /// <summary>
        /// Open order dialogs; searched for an existing dialog on the same source when IsSingleDlg
        /// is on.
        /// </summary>
        List<T0BasicDlgViewModel> DlgViewModelist = new List<T0BasicDlgViewModel>();

        /// <summary>
        /// Returns false for rows that must not be shown. Checks run in this order: exchange zlgd;
        /// rows marked WithOutDeal when FilterOutDeal is on; source quantity not above 0.0001;
        /// finished sources when ShowFinishedSource is off; deleted rows; rows with is_hide 1; rows
        /// whose account is missing or frozen.
        /// </summary>
        private bool FliterForSource(T0SourceModel item)
        {
            if (item.exch_no == (int)ExchangeKind.zlgd)
            {
                LogHelper.Logger.Debug("过滤非二级市场持仓,rowid:" + item.row_id);
                return false;
            }

            //过滤体外交易
            if (FilterOutDeal
                && item.WithOutDeal == "是")
            {
                LogHelper.Logger.Debug("过滤体外交易券源,rowid:" + item.row_id);
                return false;
            }

            double releaseqty = item.strike_releas_qty;
            double tbuyqty = item.strike_capt_qty;

            
            if (item.source_stock_qty <= 0.0001)
            {
                LogHelper.Logger.Debug("过滤券源数量小于0,rowid:" + item.row_id);
                return false;
            }

            if (ShowFinishedSource == false)
            {
                // A source counts as finished when the strike capture and release quantities both
                // reach the source quantity and both trade quantities are below 0.001. Example:
                // source 1000, strike_capt_qty 1000, strike_releas_qty 1200 and trade quantities 0
                // is hidden; with trade_capt_qty 100 it stays.
                if (tbuyqty >= item.source_stock_qty
                    && item.source_stock_qty <= releaseqty
                    && item.trade_capt_qty < 0.001
                    && item.trade_releas_qty < 0.001)
                {
                    //全部买入券源
                    LogHelper.Logger.Debug("过滤券源,rowid:" + item.row_id);
                    return false;
                }
            }

            if (item.IsDeleted == true)
            {
                LogHelper.Logger.Debug("过滤删除的券源,rowid:" + item.row_id);
                return false;
            }
            if (item.is_hide == 1)
            {
                LogHelper.Logger.Debug("过滤is_hide为1的券源,rowid:" + item.row_id);
                return false;
            }

            // The account is looked up by product, asset account and exchange group.
            var acc = AccountDC.Ins.FastFindFirst(new AccountKey(item.pd_no, item.asset_acco_no, item.exch_group_no));
            if (acc == null || acc.IsFrozen == true)
            {
                return false;
            }

            return true;
        }

        bool _FilterOutDeal;
        /// <summary>
        /// Setting the value reloads the list under the new filter and saves it to config at once.
        /// </summary>
        public bool FilterOutDeal
        {
            get { return _FilterOutDeal; }
            set
            {
                SetProperty(ref _FilterOutDeal, value);
                GetT0SourceInfos();

                ConfigCenter.Instance.SetConfigBool(configtype, "FilterOutDeal", FilterOutDeal);
                ConfigCenter.Instance.SaveConfig(configtype);
            }
        }

        bool _ShowFinishedSource;
        /// <summary>
        /// Follows the same pattern as FilterOutDeal: reload, then save.
        /// </summary>
        public bool ShowFinishedSource
        {
            get { return _ShowFinishedSource; }
            set
            {
                SetProperty(ref _ShowFinishedSource, value);
                GetT0SourceInfos();

                ConfigCenter.Instance.SetConfigBool(configtype, "ShowFinishedSource", ShowFinishedSource);
                ConfigCenter.Instance.SaveConfig(configtype);
            }
        }
        

        ObservableCollection<T0SourceModel> t0sourceInfos = new ObservableCollection<T0SourceModel>();
        /// <summary>
        /// Reloads and re-sorts replace this collection wholesale, so anything still holding an
        /// earlier reference sees no later changes.
        /// </summary>
        public ObservableCollection<T0SourceModel> T0SourceInfos
        {
            get { return t0sourceInfos; }
            set { SetProperty(ref t0sourceInfos, value); }
        }

        T0SourceModel t0sourceInfo;
        /// <summary>
        /// The selected source; the dialog methods read it through the backing field.
        /// </summary>
        public T0SourceModel T0SourceInfo
        {            
            get { return t0sourceInfo; }
            set
            {                
                if (value != t0sourceInfo)
                {                    
                    SetProperty(ref t0sourceInfo, value);
                }
            }
        }

        public List<T0PositionInfo> T0PositionInfos = new List<T0PositionInfo>();
   

        RadGridView gridView;
        /// <summary>
        /// Must be called before DoCustomColumn or ExportData, which both use the stored grid. It
        /// also applies the saved column layout for "T0SourceInfoView".
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("T0SourceInfoView", gridView);
        }

        ICommand customColumnsCommand;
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
        /// Opens the column settings dialog for the same grid name that SetRadGridView registered.
        /// </summary>
        private void DoCustomColumn()
        {
            var gridViewModel = new GridParamDlgViewModel("T0SourceInfoView", gridView, null);
            ShowDialog<GridParamDlgView>(gridViewModel);
        }
        #region 快捷键 相关
        /// <summary>
        /// Keys a source can be bound to through its ShortKey; QuickOrder compares against these
        /// names.
        /// </summary>
        List<ParamNameValue> _orderQuickPriceTypes = new List<ParamNameValue>();

        public List<ParamNameValue> OrderQuickPriceTypes
        {
            get { 
                return _orderQuickPriceTypes;
            }
            set
            {
                SetProperty(ref _orderQuickPriceTypes, value);
            }
        }

        /// <summary>
        /// Clears before filling, so repeated calls leave one set: letters A to Z, then F1 to F12,
        /// 38 entries, each with the same name and value.
        /// </summary>
        private void InitOneQuictPriceKeySource()
        {
            if (OrderQuickPriceTypes == null)
            {
                OrderQuickPriceTypes = new List<ParamNameValue>();
            }
            else
            {
                OrderQuickPriceTypes.Clear();
            }

            ParamNameValue p = null;

            p = new ParamNameValue("A", "A");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("B", "B");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("C", "C");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("D", "D");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("E", "E");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F", "F");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("G", "G");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("H", "H");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("I", "I");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("J", "J");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("K", "K");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("L", "L");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("M", "M");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("N", "N");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("O", "O");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("P", "P");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("Q", "Q");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("R", "R");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("S", "S");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("T", "T");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("U", "U");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("V", "V");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("W", "W");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("X", "X");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("Y", "Y");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("Z", "Z");
            OrderQuickPriceTypes.Add(p);

            p = new ParamNameValue("F1", "F1");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F2", "F2");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F3", "F3");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F4", "F4");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F5", "F5");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F6", "F6");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F7", "F7");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F8", "F8");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F9", "F9");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F10", "F10");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F11", "F11");
            OrderQuickPriceTypes.Add(p);
            p = new ParamNameValue("F12", "F12");
            OrderQuickPriceTypes.Add(p);
        }
        #endregion

        #region 弹窗相关

        /// <summary>
        /// When false, the next ShowWindow publishes the selection without opening a dialog and
        /// then sets this back to true.
        /// </summary>
        private bool isclick = true;

        /// <summary>
        /// 查看
        /// </summary>
        /// <param name="isping">是否平仓</param>
        public void PublishT0Source(bool? isping = null, T0SourceModel t0sourceinfo = null)
        {
            // Publishes a source to listeners without opening a dialog. With an explicit row, a
            // positive openinterest_qty means sell and zero or a negative value means buy; without
            // one, the selected T0SourceInfo is used and IsBuy stays false. IsPing is set only
            // when isping is given and the chosen row's openinterest_qty is non-zero.
            T0BasicParam_Init();
            bool isbuy = false;
            if (t0sourceinfo != null)
            {
                if (t0sourceinfo.openinterest_qty > 0)
                {
                    isbuy = false;
                }
                else
                {
                    isbuy = true;
                }
            }
            var arg = new T0SourceSelectEventArg(t0sourceinfo == null ? T0SourceInfo : t0sourceinfo, null)
            {
                IsBuy = isbuy,
            };
            if (isping != null && (t0sourceinfo == null ? T0SourceInfo.openinterest_qty : t0sourceinfo.openinterest_qty) != 0)
            {
                arg.IsPing = isping.Value;
            }
            PublishT0Source(arg);
        }

        /// <summary>
        /// 发布需要交易的券源
        /// </summary>
        /// <param name="arg"></param>
        private void PublishT0Source(T0SourceSelectEventArg arg)
        {
            // Copies the argument and adds WithTheWindow as last read by T0BasicParam_Init, while
            // ShowDealDetail is read fresh from config here. Whatever the two settings, the
            // published skin is WithOutCollet.
            var t0 = new T0SourceSelectEventArg(arg.T0Source, null)
            {
                IsBuy = arg.IsBuy,
                IsWithTheWindow = WithTheWindow,
                IsPing = arg.IsPing,
            };

            bool showDealDetail = ConfigCenter.Instance.GetConfigBool(ConfigType.T0Trading, "ShowDealDetail", true);

            if (WithTheWindow == true)
            {
                if (showDealDetail == true)
                {
                    t0.PKSkins = T0Uri_Type.WithOutCollet;
                }
                else
                {
                    t0.PKSkins = T0Uri_Type.WithOutCollet;
                }
            }
            else
            {
                if (showDealDetail == true)
                {
                    t0.PKSkins = T0Uri_Type.WithOutCollet;
                }
                else
                {
                    t0.PKSkins = T0Uri_Type.WithOutCollet;
                }
            }

            EventAggregator.GetEvent<PubSubEvent<T0SourceSelectEventArg>>().Publish(t0);
        }

        /// <summary>
        ///  自定义快捷键的弹窗下单
        /// </summary>
        /// <param name="key"></param>
        public void QuickOrder(Key key)
        {
            // Compares the key's name, such as "A" or "F5", with each row's ShortKey; the first
            // match becomes the selection and opens its dialog.
            T0SourceModel source = T0SourceInfos.FirstOrDefault(o => o.ShortKey == key.ToString());
            if (source != null)
            {
                T0SourceInfo = source;
                Other_ShowWindow(source);
            }
            else
            {
                //如果数据中心没有对应的 不处理，将逻辑丢给外面
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0InputWindowHotKeyArg>>().Publish(new T0InputWindowHotKeyArg() { Key = key });
            }
        }

        /// <summary>
        /// 委托参数模式
        /// </summary>
        void T0BasicParam_Init()
        {
            // Re-read on every dialog request, so config changes take effect without a restart. An
            // open_position_type of 1, the default, sets IsOpMultiplePosition; any other value
            // clears it.
            OffsettingFirst = ConfigCenter.Instance.GetConfigBool(configtype, "offsetting_first", true);
            ShowDealDetail = ConfigCenter.Instance.GetConfigBool(configtype, "ShowDealDetail", true);
            WithTheWindow = ConfigCenter.Instance.GetConfigBool(configtype, "WithTheWindow", true);
            IsOpMultiplePosition = ConfigCenter.Instance.GetConfigInt(configtype, "open_position_type", 1) == 1 ? true : false;
        }

        /// <summary>
        /// 其他平台调用的 处理 除了数据列表以外 弹窗
        /// </summary>
        /// <param name="obj"></param>
        public void Other_ShowWindow(object obj, bool isclick = true)
        {
            //由于此方法导致，直接点击券源表的null，导致的异常
            if (this.t0sourceInfo == null)
            {
                return;
            }
            this.isclick = isclick;
            T0BasicParam_Init();
            // Chooses the side. With OffsettingFirst, a positive openinterest_qty sells, a
            // negative one buys, and zero falls back to IsOpMultiplePosition; without
            // OffsettingFirst, IsOpMultiplePosition alone decides, with true meaning buy.
            if (OffsettingFirst == true)
            {
                if (this.t0sourceInfo.openinterest_qty == 0)
                {
                    if (IsOpMultiplePosition == true)
                    {
                        ShowWindow(true);
                    }
                    else
                    {
                        ShowWindow(false);
                    }
                }
                else if (this.t0sourceInfo.openinterest_qty > 0)
                {
                    //平仓
                    ShowWindow(false);
                }
                else
                {
                    //开仓
                    ShowWindow(true);
                }
            }
            else
            {
                if (IsOpMultiplePosition == true)
                {
                    ShowWindow(true);
                }
                else
                {
                    ShowWindow(false);
                }
            }
        }

        /// <summary>
        /// 多类型平仓弹窗按钮
        /// </summary>
        public void Close_ShowWindow()
        {
            // Chooses the side like Other_ShowWindow with OffsettingFirst on, whatever that
            // setting holds. A zero position passes ping false; a non-zero one passes ping true,
            // so the dialog fills a closing quantity.
            if (this.t0sourceInfo == null)
            {
                return;
            }
            T0BasicParam_Init();
            if (this.t0sourceInfo.openinterest_qty == 0)
            {
                if (IsOpMultiplePosition == true)
                {
                    ShowWindow(true, false);
                }
                else
                {
                    ShowWindow(false, false);
                }
            }
            else if (this.t0sourceInfo.openinterest_qty > 0)
            {
                //平仓
                ShowWindow(false, true);
            }
            else
            {
                //开仓
                ShowWindow(true, true);
            }
        }

        /// <summary>
        /// 其他的弹窗为 卖出价买入价
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="isclick"></param>
        public void Sell_ShowWindow(object obj,bool isclick = true)
        {
            // Forces the sell side; unlike Other_ShowWindow, it does not check t0sourceInfo for
            // null first.
            this.isclick = isclick;
            T0BasicParam_Init();
            ShowWindow(false);
        }

        public void Buy_ShowWindow(object obj, bool isclick = true)
        {
            // Forces the buy side, with the same handling of isclick as Sell_ShowWindow.
            this.isclick = isclick;
            T0BasicParam_Init();
            ShowWindow(true);
        }
        
        public void DoShowDialog()
        {
            LogHelper.Logger.Debug("彈窗時間1");
            // pubArg is the argument built by the last ShowWindow call; before any such call
            // nothing happens.
            if (pubArg != null)
            {
                var vm = new T0BasicDlgViewModel();                

                // When SetWindow on a fresh view model returns true, no window is opened.
                if (vm.SetWindow(pubArg))
                {
                    return;
                }
                LogHelper.Logger.Debug("彈窗時間2");
                // With IsSingleDlg, an open dialog for the same stock, asset account, product and
                // exchange group receives the new argument and focus instead of a new window.
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.T0Trading, "IsSingleDlg", false) == true)
                {
                    var model = DlgViewModelist.FirstOrDefault(p => p.Source != null &&
                                             p.Source.stock_code_no == pubArg.T0Source.stock_code_no
                                             && p.Source.asset_acco_no == pubArg.T0Source.asset_acco_no
                                             && p.Source.pd_no == pubArg.T0Source.pd_no
                                             && p.Source.exch_group_no == pubArg.T0Source.exch_group_no);
                    if (model != null)
                    {
                        model.SetWindow(pubArg);
                        model.SetViewFocuse();
                        return;
                    }
                }
                LogHelper.Logger.Debug("彈窗時間3");
                // The new dialog stays tracked until GetDlgCloseEvent removes it.
                base.ShowWindow<T0BasicDlgView>("增强交易", vm, false);
                DlgViewModelist.Add(vm);
            }
        }

        /// <summary>
        /// Last argument built by ShowWindow, reused by DoShowDialog.
        /// </summary>
        T0SourceSelectEventArg pubArg;

        /// <summary>
        /// 公共显示弹窗事件
        /// </summary>
        /// <param name="buy">是否买入 true买入 false卖出</param>
        /// <param name="ping">是否自动填充平仓数量,买入时，只影响数量|卖出下，混合模式为false表示显示可开数量，true表示可平数量，独立模式true和false都表示可卖数量</param>
        void ShowWindow(bool buy,bool ping = false)
        {
            // Builds the selection from the current t0sourceInfo. Skin choice: a merged window
            // uses WithOutCollet with deal detail, otherwise OrderSearchShow; a separate window
            // with ping uses Dialogue_Withsearch_close or Dialogue_withoutsearch_close, and
            // without ping WithOutCollet or OrderBuyOnly.
            pubArg = new T0SourceSelectEventArg(t0sourceInfo, null);
            pubArg.IsBuy = buy;
            pubArg.IsWithTheWindow = WithTheWindow;
            pubArg.IsPing = ping;
            if (WithTheWindow == true)
            {
                //合并窗口下所有的在这里处理Skins
                if (ShowDealDetail == true)
                {
                    pubArg.PKSkins = T0Uri_Type.WithOutCollet;
                }
                else
                {
                    pubArg.PKSkins = T0Uri_Type.OrderSearchShow;
                }
            }
            else
            {
                if (ping == true)
                {
                    if (this.ShowDealDetail == true)
                    {
                        pubArg.PKSkins = T0Uri_Type.Dialogue_Withsearch_close;
                    }
                    else
                    {
                        //合并下单窗口是否显示合并成交明细应该独立开
                        pubArg.PKSkins = T0Uri_Type.Dialogue_withoutsearch_close;
                    }
                }
                else
                {
                    if (ShowDealDetail == true)
                    {
                        pubArg.PKSkins = T0Uri_Type.WithOutCollet;
                    }
                    else
                    {
                        pubArg.PKSkins = T0Uri_Type.OrderBuyOnly;
                    }
                }
            }
            //用于保存当前弹窗选择界面是买还是卖
            T0BasicDlgView.IsBuy = pubArg.IsBuy;
            // The private PublishT0Source publishes a copy whose skin is set to WithOutCollet;
            // pubArg keeps the skin chosen above for the dialog opened below.
            PublishT0Source(pubArg);
            if (isclick)
            {
                // Unlike DoShowDialog, in IsSingleDlg mode an existing dialog for the same source
                // only gets focus and not the new argument.
                var vm = new T0BasicDlgViewModel();

                //+1【单击券源表双击直接显示弹窗只需要卖出或者买入按钮，取消界面省略】
                if (vm.SetWindow(pubArg))
                {
                    return;
                }
                //--增加 itemclick 是否保证同一窗口
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.T0Trading, "IsSingleDlg", false) == true)
                {
                    var model = DlgViewModelist.FirstOrDefault(p => p.Source != null &&
                                             p.Source.stock_code_no == pubArg.T0Source.stock_code_no
                                             && p.Source.asset_acco_no == pubArg.T0Source.asset_acco_no
                                             && p.Source.pd_no == pubArg.T0Source.pd_no
                                             && p.Source.exch_group_no == pubArg.T0Source.exch_group_no);
                    if (model != null)
                    {
                        model.SetViewFocuse();
                        return;
                    }
                }

                base.ShowWindow<T0BasicDlgView>("增强交易", vm, false);
                DlgViewModelist.Add(vm);
            }
            else
            {
                // This assigns the field: it restores the default so the next call opens a dialog
                // again.
                isclick = true;
            }
        }

        #endregion
        /// <summary>
        /// 行情更新
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            // Quotation callback from IQuotaCallBack; null data is ignored.
            if (obj == null)
            {
                return;
            }
            UpdatePositionProfitByQuotation(obj.stockData, obj.Code, obj.ExchangeNo);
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
        /// Applies one quote to every source row of the same stock code. Rows whose exch_no is bjgw
        /// or bjgf accept a quote from any exchange; other rows need the quote's exchange number.
        /// </summary>
        private void UpdatePositionProfitByQuotation(StockLevelRealTimeData obj, string StockCode,int ExchangeNo)
        {
            if(T0SourceInfos == null)
            {
                return;
            }

            base.myDispatachInvoke(() =>
            {
                var stocks = T0SourceInfos.Where(p => p.StockCode == StockCode);
                foreach (T0SourceModel stock in stocks)
                {
                    if (stock.StockCode == StockCode)
                    {                        
                        if (stock.exch_no == ExchangeNo || stock.exch_no == (int)ExchangeKind.bjgw || stock.exch_no == (int)ExchangeKind.bjgf)
                        {
                            // Work happens only when the price moved by more than 0.0001 or when
                            // price or market value is still near zero, so repeated identical
                            // ticks are skipped.
                            if (Math.Abs(stock.Last_price - obj.Get_Last_price()) > 0.0001
                                || stock.Last_price < 0.00001 || stock.SourceMarketValue < 0.000001)
                            {
                                stock.GetSourceMarketValue(obj);
                                stock.Stock_gains = obj.Get_CalcGains();
                                // Combines day of month, hour, minute and second into seconds;
                                // ViewUpdateTime holds that value from the last re-sort, so
                                // re-sorting and publishing the total happen at most once every 3
                                // seconds. Example: last run 10:00:00, a tick at 10:00:02 is
                                // skipped and one at 10:00:04 runs.
                                TimeSpan longts = new TimeSpan(DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                                if ((longts.TotalSeconds - ViewUpdateTime) > 3)
                                {
                                    // IsSorted null keeps the current order; true sorts ascending
                                    // by Stock_gains, false descending, each producing a new
                                    // collection.
                                    if (IsSorted == true)
                                    {
                                        T0SourceInfos = new ObservableCollection<T0SourceModel>(T0SourceInfos.OrderBy(p => p.Stock_gains));
                                    }
                                    else if (IsSorted == false)
                                    {
                                        T0SourceInfos = new ObservableCollection<T0SourceModel>(T0SourceInfos.OrderByDescending(p => p.Stock_gains));
                                    }
                                    ViewUpdateTime = longts.TotalSeconds;
                                    T0SourceSumDataCenter.Instance.PublishSourceMarketValue(T0SourceInfos.Sum(p => p.SourceMarketValue));
                                }

                                StockCodeInfo code = DataToNoMap.Instance.GetStockCodeByNo(stock.stock_code_no);
                                
                                if (code != null)
                                {
                                    //--如果没有当前行情的可用保证金信息，查询融资或者融券的可用保证金信息
                                    if (stock.margin_buy_avail < 0.000001)
                                    {
                                        // Falls back to the helper's latest update for the same
                                        // asset account, exchange group and product; with no match
                                        // the available amount becomes 0.
                                        var find = RzrqAvailableMarginHelper.AvailableMarginHelper.GetUpdateList().FirstOrDefault(o => o.AssetAccoNo == stock.asset_acco_no && o.Exch_group_No == stock.exch_group_no && o.Product_No == stock.pd_no);
                                        stock.margin_buy_avail = find == null ? 0 : find.OrderAvailable;
                                    }

                                    // Uses the same lot formula and the same three caps as
                                    // AvailableMarginHelper_AvailableMarginUpdate.
                                    stock.margin_buy_avail_qty = (long)(stock.margin_buy_avail /
                                        (stock.FinaMarginLevel == 0 ? 1 : stock.FinaMarginLevel) /
                                         stock.Last_price / (code.MinUnit == 0 ? 100 : code.MinUnit)) * (code.MinUnit == 0 ? 100 : code.MinUnit);
                                    var itm = T0QueryOporTsholdSetDataCenter.Instance.GetT0OperateExchangeCapitalByNo(stock.pd_no, stock.exch_group_no, stock.asset_acco_no);
                                    var info = T0SourceSumDataCenter.Instance.InfoData;

                                    double lastqty = info == null ? long.MaxValue : CalculateHelper.ConvertToInt64(info.avail_amt / stock.Last_price / code.MinUnit) * code.MinUnit;

                                    
                                    double lastqty2 = itm == null ? long.MaxValue : CalculateHelper.ConvertToInt64(itm.avail_amt / stock.Last_price / code.MinUnit) * code.MinUnit;

                                    if (stock.margin_buy_avail_qty > stock.buy_avail_qty)
                                    {
                                        stock.margin_buy_avail_qty = stock.buy_avail_qty;
                                    }
                                    if (stock.margin_buy_avail_qty > lastqty2)
                                    {
                                        stock.margin_buy_avail_qty = lastqty2;
                                    }
                                    if (stock.margin_buy_avail_qty > lastqty)
                                    {
                                        stock.margin_buy_avail_qty = lastqty;
                                    }
                                }
                            }
                        }

                    }
                }
            }, "UpdatePositionProfitByQuotation");            
        }

        /// <summary>
        /// Sets FinaMarginLevel only when the asset account has a pass_no entry. It tries seven
        /// lookups in order: company, pass, exchange and stock; pass, exchange and stock; company,
        /// pass and exchange with stock 0; pass and exchange with stock 0; company and exchange
        /// with stock 0; exchange and stock; exchange with stock 0. The first hit wins; if none
        /// match, the value is left unchanged.
        /// </summary>
        private void GetMarginLevel(T0SourceModel item)
        {
            var passno = RzrqAvailableMarginHelper.AvailableMarginHelper.PassNoList.FirstOrDefault(o => o.asset_acco_no == item.asset_acco_no);
            if (passno != null)
            {
                var oper = OperatorManager.Instance.GetOperatorInfo();
                var find4 = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.co_no == oper.CommonDTO.opor_co_no && o.pass_no == passno.pass_no && o.exch_no == item.exch_no && o.stock_code_no == item.stock_code_no);
                if (find4 == null)
                {
                    find4 = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.pass_no == passno.pass_no && o.exch_no == item.exch_no && o.stock_code_no == item.stock_code_no);
                    if (find4 == null)
                    {
                        find4 = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.co_no == oper.CommonDTO.opor_co_no && o.pass_no == passno.pass_no && o.exch_no == item.exch_no && o.stock_code_no == 0);
                        if (find4 == null)
                        {
                            find4 = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.pass_no == passno.pass_no && o.exch_no == item.exch_no && o.stock_code_no == 0);
                            if (find4 == null)
                            {
                                find4 = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.co_no == oper.CommonDTO.opor_co_no && o.exch_no == item.exch_no && o.stock_code_no == 0);
                                if (find4 == null)
                                {
                                    find4 = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.exch_no == item.exch_no && o.stock_code_no == item.stock_code_no);
                                    if (find4 == null)
                                    {
                                        find4 = RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o => o.exch_no == item.exch_no && o.stock_code_no == 0);
                                    }
                                }
                            }
                        }
                    }
                }
                if (find4 != null)
                {
                    item.FinaMarginLevel = find4.fina_marg_ratio;
                }
            }
        }

        #region 导出
        ICommand _exportDataCommand;

        /// <summary>
        /// Exports the grid stored by SetRadGridView.
        /// </summary>
        private void ExportData()
        {
            new WELVAVEX.ClientPlugin.GridViewExportHelper().Export(gridView, this);
        }
        #endregion


        /// <summary>
        /// Writes both filter flags and saves them, so UnInit persists them even if neither setter
        /// ran since the last save.
        /// </summary>
        private void ForceToSave()
        {
            ConfigCenter.Instance.SetConfigBool(configtype, "FilterOutDeal", FilterOutDeal);
            ConfigCenter.Instance.SetConfigBool(configtype, "ShowFinishedSource", ShowFinishedSource);
            ConfigCenter.Instance.SaveConfig(configtype);
        }

        /// <summary>
        /// Stops quotation callbacks first, then saves config, then runs the base teardown.
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            ForceToSave();
            base.UnInit();
        }
    }
}
