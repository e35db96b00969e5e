/*
 * Shows stock positions from PosiDC in a grid, keeping only rows that pass Filter on asset type,
 * exchange, invest type and account status, and keeps them current. GetInfo rebuilds the whole
 * list on the plugin's work dispatcher. DataChanged merges each batch of changed StockPosiData
 * into matching rows or inserts new rows at the top. Both paths register the row codes with
 * QuotationDC and then recompute SumHoldNavRatioText. When _linkHold is set, only accounts in the
 * last AccountSelectionChangedEventArgs are shown, and a selection or link_hold change triggers a
 * full reload; a ten-second timer refreshes holdings and grid aggregates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.Data;
using System.Reflection;
using WELVAVEX.Client.Commom.EventArgs;
using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data.Key;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter.TimerTick;
using WELVAVEX.Client.DataCenter.Threading;
using Telerik.Windows.Controls;
using System.Windows;
using Telerik.Windows.Data;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Info;
using Microsoft.Practices.Prism.Mvvm;
using ViewModelBase = WELVAVEX.ClientPlugin.ViewModelBase;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export]
    public class HighNavPosiInfoViewModel : BaseGridViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Allowed asset account types; Filter casts each position's account type to int and
        /// rejects it unless it is in this list.
        /// </summary>
        List<int> _assetTypeList;
        /// <summary>
        /// Allowed exchange numbers, compared by Filter with the position code's ExchangeNo.
        /// </summary>
        List<int> _exchangeNoList;
        /// <summary>
        /// Filter passes only positions whose InvestType equals this value, which defaults to 1
        /// through the constructor.
        /// </summary>
        private int _investType;
        /// <summary>
        /// Codes handed to QuotationDC.SubBatchQuotation with this view model as callback; GetInfo
        /// replaces the list and DataChanged appends to it.
        /// </summary>
        List<SubQuotationCode> _subLists = new List<SubQuotationCode>();

        /// <summary>
        /// Latest account selection. Filter, GetInfo and CalcSumHoldNavRatio treat a null selection
        /// or null AccountInfoList as nothing selected; Filter and GetInfo treat an empty list the
        /// same way.
        /// </summary>
        private AccountSelectionChangedEventArgs _selectedAccountInfo = new AccountSelectionChangedEventArgs();
        /// <summary>
        /// When true, rows are limited to the selected accounts; it is read from the "link_hold"
        /// config in Init and DoSetParam.
        /// </summary>
        private bool _linkHold;
        [ImportingConstructor]
        public HighNavPosiInfoViewModel(BaseGridViewModelInitParam param,List<int> assetTypeList,List<int> exchangeNoList,int investType=1)
            : base(param)
        {
            // The lists are stored by reference, so later changes the caller makes to them change
            // what Filter accepts.
            _assetTypeList = assetTypeList;
            _exchangeNoList = exchangeNoList;
            _investType = investType;
        }

        /// <summary>
        /// GetInfo replaces the whole collection through the property setter so the grid gets a
        /// change notification, while DataChanged inserts into the existing collection; both do it
        /// on the UI dispatcher.
        /// </summary>
        ObservableCollectionEx<StockPositionInfo> _positionInfos = new ObservableCollectionEx<StockPositionInfo>();
        public ObservableCollectionEx<StockPositionInfo> PositionInfos
        {
            get { return _positionInfos; }
            set { SetProperty(ref _positionInfos, value, () => PositionInfos); }
        }

        StockPositionInfo _selectedPositionInfo;
        public StockPositionInfo SelectedPositionInfo
        {
            get { return _selectedPositionInfo; }
            set { SetProperty(ref _selectedPositionInfo, value, () => SelectedPositionInfo); }
        }

        /// <summary>
        /// Holds text such as "20%", "0%" when the nav total is not above 1e-8, or empty text when
        /// link_hold is on and no account list is selected.
        /// </summary>
        string _sumHoldNavRatioText = "";
        public string SumHoldNavRatioText
        {
            get { return _sumHoldNavRatioText; }
            set { SetProperty(ref _sumHoldNavRatioText, value, () => SumHoldNavRatioText); }
        }

        public override void GetInfo()
        {
            // The rebuild is queued on the plugin's work dispatcher rather than run on the
            // caller's thread; IsBusy marks the whole rebuild.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                IsBusy = true;
                // Blocks the worker thread, polling every 50 ms, until the position store reports
                // Inited, so the snapshot is not taken from partially loaded data.
                while (!PosiDC.Ins.StockPosi.Inited)
                {
                    System.Threading.Thread.Sleep(50);
                }
                // A fresh list means codes from the previous load are not subscribed again.
                _subLists = new List<SubQuotationCode>();
                // With link_hold on and no account selected, the grid is cleared and the method
                // returns before subscribing or recomputing the ratio text.
                if (_linkHold)
                {
                    if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                    {
                        IsBusy = false;
                        Dispatcher.Invoke(() => PositionInfos.Clear());
                        return;
                    }
                }
                List<StockPositionInfo> infos = new List<StockPositionInfo>();
                var posiList = PosiDC.Ins.StockPosi.FindAll(p => Filter(p));
                // The pinyin display setting is read once per rebuild and passed to every row
                // built below.
                var displayPinYin = ConfigCenter.Instance.GetConfigBool(ConfigType.General, "IsDisplayPinYin", false);
                foreach (var posiData in posiList)
                {
                    StockPositionInfo positionInfo = new StockPositionInfo(posiData, displayPinYin);
                    infos.Add(positionInfo);
                    // An entry is added for every position, so a code held by several accounts
                    // appears more than once here.
                    _subLists.Add(new SubQuotationCode()
                        {
                            Code = positionInfo.StockCode,
                            StockCodeNo = positionInfo.StockCodeNo,
                            ExchangeNo = positionInfo.Exchange_no
                        });
                }

                // Invoke is synchronous, so the new rows are in PositionInfos before
                // CalcSumHoldNavRatio reads the grid below.
                Dispatcher.Invoke(() => PositionInfos = new ObservableCollectionEx<StockPositionInfo>(infos));
                QuotationDC.Instance.SubBatchQuotation(_subLists, this);
                CalcSumHoldNavRatio();
                IsBusy = false;
            });
        }

        /// <summary>
        /// Every check must pass. Code and Account are tested for null before any of their members
        /// are read. The asset account status must be "1", and a status of "2" on the product or
        /// exchange group excludes the row. For example, a position whose StockType is 27 is
        /// rejected whatever its account.
        /// </summary>
        private bool Filter(StockPosiData data)
        {
            if (data.Code == null)
                return false;
            if (!data.IsShow)
                return false;
            if (data.Account == null)
                return false;
            if (!_assetTypeList.Contains((int)data.Account.AssetAccount.Type))
                return false;
            if (data.Code.CodeInfo.StockType == 27)
                return false;
            if (!_exchangeNoList.Contains(data.Code.CodeInfo.ExchangeNo))
                return false;
            if (data.InvestType != (int)_investType)
                return false;
            if (data.Account.AssetAccount.Status != "1")
                return false;
            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                {
                    return false;
                }
                // A row passes only if some selected account matches its asset account, exchange
                // group and product numbers all at once.
                if (
                    _selectedAccountInfo.AccountInfoList.FirstOrDefault(
                        p =>
                            p.AssetAccoNo == data.Account.AssetAccount.No && p.Exch_group_No == data.Account.ExchGroup.No &&
                            p.Product_No == data.Account.Product.No) == null)
                {
                    return false;
                }
            }
            if ((data.Account.Product.Status == "2") || (data.Account.ExchGroup.Status == "2") || (data.Account.AssetAccount.Status == "2"))
                return false;
            return true;
        }

        /// <summary>
        /// Each registration here has a matching removal in UnSubscribe.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();
            // The token is kept so UnSubscribe can remove this handler.
            _subsriToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.ExchangeNo, DataChanged);

            Subscribe<AccountSelectionChangedEventArgs>(DoSelectAccountEvent);
            Subscribe<OnParamChangedEventArgs>(DoSetParam);

            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

        }

        private void DataChanged(DataChangedEventArgs<StockPosiData> datas)
        {
            // Null or empty batches are dropped before any work is queued.
            if (datas == null || datas.Datas == null || datas.Datas.Count == 0)
                return;
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                // Unlike GetInfo, which waits, a batch that arrives before the position store is
                // Inited is dropped.
                while (!PosiDC.Ins.StockPosi.Inited)
                {
                    return;
                }
                List<StockPositionInfo> needInsert = new List<StockPositionInfo>();
                var displayPinYin = ConfigCenter.Instance.GetConfigBool(ConfigType.General, "IsDisplayPinYin", false);

                foreach (var data in datas.Datas)
                {
                    if (Filter(data))
                    {
                        // A row is identified by exchange group, asset account, product and code
                        // number; a change that matches one, shown or new in this batch, updates
                        // that row rather than adding a new one.
                        var oInfo =
                            PositionInfos.Concat(needInsert).FirstOrDefault(
                                p =>
                                    p.Exch_group_No == data.Account.ExchGroup.No &&
                                    p.AssetAccoNo == data.Account.AssetAccount.No &&
                                    p.Product_No == data.Account.Product.No &&
                                    p.StockCodeNo == data.Code.CodeInfo.CodeNo);
                        if (oInfo != null)  //信息存在
                        {
                            // Rows are updated in place, and the grid aggregates are recomputed
                            // once for each matched row.
                            oInfo.Update(data);
                            ViewModelBase.UpdateAggregates(_gridView, this.PluginID, this);
                        }
                        else
                        {
                            StockPositionInfo info = new StockPositionInfo(data, displayPinYin);

                            if (info != null)
                            {
                                // New rows go to the front of the batch list, so later items come
                                // first. For example, new positions A then B give [B, A], and B
                                // ends up as the top row of the grid.
                                needInsert.Insert(0, info);
                                // The code is added only if its StockCodeNo is not already
                                // subscribed.
                                if (_subLists.FirstOrDefault(p => p.StockCodeNo == info.StockCodeNo) == null)
                                {
                                    _subLists.Add(new SubQuotationCode()
                                    {
                                        ExchangeNo = info.Exchange_no,
                                        StockCodeNo = info.StockCodeNo,
                                        Code = info.StockCode
                                    });
                                }
                            }
                        }
                    }
                }
                //execute in gui thread
                if (needInsert.Count > 0)
                {
                    // Only when rows were added are the subscription and ratio redone; a batch of
                    // in-place updates leaves SumHoldNavRatioText as it was.
                    Dispatcher.Invoke(() =>
                    {
                        PositionInfos.InsertRange(0, needInsert);
                    });
                    QuotationDC.Instance.SubBatchQuotation(_subLists, this);
                    CalcSumHoldNavRatio();
                }

            });
        }

        /// <summary>
        /// Divides the sum of Holding_amt_RMB over the rows the grid shows after its own filtering
        /// by the nav_asset total, as a percentage rounded to 2 places. For example, holdings of
        /// 500 and 300 against a nav total of 4000 give 800 / 4000 * 100 = 20, so the text is
        /// "20%".
        /// </summary>
        private void CalcSumHoldNavRatio()
        {
            double totalNav = 0;
            IEnumerable<StockPositionInfo> gridViewPositionInfos = null;
            // The grid items are read on the UI thread; rows hidden by the grid's filter are left
            // out of the numerator.
            Dispatcher.Invoke(() => gridViewPositionInfos = PositionInfos.Where(o => _gridView.Items.Contains(o)).ToList());
            // With link_hold on, the denominator sums one account per selected exchange group,
            // even for groups with no visible rows; otherwise it uses the groups of the visible
            // rows.
            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null)
                {
                    SumHoldNavRatioText = "";
                    return;
                }
                foreach (var accountBaseInfos in _selectedAccountInfo.AccountInfoList.GroupBy(x => x.Exch_group_No))
                {
                    if (accountBaseInfos.FirstOrDefault() != null)
                    {
                        var tempAccount = AccountDC.Ins.FindAccount(accountBaseInfos.FirstOrDefault().Product_No, accountBaseInfos.FirstOrDefault().AssetAccoNo, accountBaseInfos.FirstOrDefault().Exch_group_No);
                        if (tempAccount != null)
                        {
                            totalNav += tempAccount.ExchGroup.Nav.nav_asset;
                        }
                    }
                }
            }
            else
            {
                // The first row in each exchange group supplies the product and asset account used
                // for the lookup.
                foreach (var info in gridViewPositionInfos.GroupBy(p => new { p.Exch_group_No }))
                {
                    var tempAccount = AccountDC.Ins.FindAccount(info.First().Product_No, info.First().AssetAccoNo, info.First().Exch_group_No);
                    if (tempAccount != null)
                    {
                        totalNav += tempAccount.ExchGroup.Nav.nav_asset;
                    }
                }
            }

            if (gridViewPositionInfos != null)
            {
                var total = gridViewPositionInfos.Sum(p => p.Holding_amt_RMB);
                // The threshold keeps a zero or near-zero nav total from being used as a divisor.
                if (totalNav > 1e-8)
                {
                    SumHoldNavRatioText = Math.Round(100 * total / totalNav, 2) + "%";
                }
                else
                {
                    SumHoldNavRatioText = "0%";
                }
            }
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            DataChangedHelper.Unsubscribe<StockPosiData>(_subsriToken);

            Unsubscribe<AccountSelectionChangedEventArgs>(DoSelectAccountEvent);
            Unsubscribe<OnParamChangedEventArgs>(DoSetParam);

            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
        }

        /// <summary>
        /// The selection is always stored, but the grid reloads only when link_hold is on.
        /// </summary>
        private void DoSelectAccountEvent(AccountSelectionChangedEventArgs args)
        {
            _selectedAccountInfo = args;
            if (_linkHold)
            {
                GetInfo();
            }
        }
        /// <summary>
        /// The current _linkHold value is the default when the key is missing, and a reload happens
        /// only when the value actually changes.
        /// </summary>
        private void DoSetParam(OnParamChangedEventArgs args)
        {
            var linkHold = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "link_hold", _linkHold);
            if (linkHold != _linkHold)
            {
                _linkHold = linkHold;
                GetInfo();
            }
        }

        /// <summary>
        /// Objects that are not a StockPositionInfo are ignored. The row's key numbers and
        /// Order_available_qty are published with Dir set to RzrqDir.Current.
        /// </summary>
        protected override void DoubleClickSelected(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (!(obj is StockPositionInfo))
            {
                return;
            }
            var selectInfo = obj as StockPositionInfo;

            var stockPosiClickArgs = new DoubleClickStockPositionEventArgs();
            stockPosiClickArgs.StockCodeNo = selectInfo.StockCodeNo;
            stockPosiClickArgs.ProductNo = selectInfo.Product_No;
            stockPosiClickArgs.AssetAccoNo = selectInfo.AssetAccoNo;
            stockPosiClickArgs.ExchGroupNo = selectInfo.Exch_group_No;
            stockPosiClickArgs.OrderAvaiQty = selectInfo.Order_available_qty;
            stockPosiClickArgs.Dir = RzrqDir.Current;
            stockPosiClickArgs.ClientType = _clientType;
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<DoubleClickStockPositionEventArgs>>().Publish(stockPosiClickArgs);
        }

        /// <summary>
        /// The quotation subscription and the timer task are removed before the base teardown.
        /// </summary>
        public override void UnInit()
        {
            QuotationDC.Instance.RemoveSubQuotation(this);
            LdTimer.Timer.RemoveTimeingTask(_timeingTaskId);
            base.UnInit();
        }

        /// <summary>
        /// Only asks PosiDC to query again; this method does not rebuild any rows itself.
        /// </summary>
        public override void Refresh()
        {
            PosiDC.Ins.StockPosi.QueryData();
        }

        /// <summary>
        /// The id returned by AddTimeingTask, which UnInit needs to remove the task.
        /// </summary>
        private int _timeingTaskId;

        public override void Init()
        {
            //定时器
            TimeingTask task = new TimeingTask(new TimeSpan(0, 0, 10), (sender, e) =>
            {
                // Timer work uses the same work dispatcher call as GetInfo and DataChanged for
                // this PluginID.
                WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
                {
                    foreach (StockPositionInfo info in PositionInfos)
                    {
                        info.NewUpdateHolding();
                    }
                    ViewModelBase.UpdateAggregates(_gridView, this.PluginID, this);
                });
            });
            _timeingTaskId = LdTimer.Timer.AddTimeingTask(task);

            // _linkHold is read before base.Init runs, and the grid handlers are attached after
            // it.
            _linkHold = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "link_hold", _linkHold);

            base.Init();
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Publish(new StockPosiInfoViewModelInitedEventArgs()
            {
                ClientType = this._clientType
            });
            // The ratio counts only the rows the grid shows, so it is recomputed when the grid
            // filters or loads.
            _gridView.Filtered += new EventHandler<GridViewFilteredEventArgs>(_gridView_Filtered);
            _gridView.Loaded += new RoutedEventHandler(_gridView_Loaded);
        }
        void _gridView_Loaded(object sender, RoutedEventArgs e)
        {
            this.CalcSumHoldNavRatio();
        }
        void _gridView_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            this.CalcSumHoldNavRatio();
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            // The configuration is saved when a stop-work event is received.
            this.SaveConfig(null);
        }
        public void OnQuotationRecevied(QuotationData obj)
        {
        }
    }
}
