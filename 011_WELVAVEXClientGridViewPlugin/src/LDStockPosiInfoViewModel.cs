/*
 * Shows stock positions from the position store in a Telerik grid, either one row per position or
 * summed rows merged by code and account keys, or by code alone. GetInfo rebuilds everything. It
 * waits for the store to finish loading, keeps records that pass Filter and the odd-lot option,
 * groups them by the active merge options, swaps in a new PositionInfos collection on the UI
 * dispatcher, and subscribes quotes for the codes. DataChanged then patches the same state in
 * place from pushed store changes, using _realPositionInfos (the ungrouped rows) to recompute
 * group sums through UpdateSumPosiInfo. Account selection, the link_hold parameter, the merge
 * command and a 10-second holding refresh feed back into GetInfo or the in-place refresh, and the
 * merge options are written to LocalConfig on stop-work and teardown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.TimerTick;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter.Data;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// View model for the position grid that also acts as the quote callback handed to
    /// SubBatchQuotation and removed again in UnInit.
    /// </summary>
    public class LDStockPosiInfoViewModel : BaseGridViewModel, IQuotaCallBack
    {
        #region -- 成员变量 --
        /// <summary>
        /// Asset account types that may be shown. Filter tests each record's asset account type
        /// with Contains, so the list must be set, and an empty list hides every row.
        /// </summary>
        private List<int> _assetTypeList;
        /// <summary>
        /// Exchange numbers that may be shown, tested with Contains in Filter the same way as the
        /// asset types.
        /// </summary>
        private List<int> _exchangeNoList;
        //是否联动持仓
        private bool _linkHold = false;
        //投资属性
        private int _investType;
        private bool _IsOnlyShowLGCheck = false;
        private bool _isCheckByCode = false;
        /// <summary>
        /// Backs the only-odd-lot option. Setting it only raises the change notice; rows are
        /// re-filtered on the next GetInfo, or per record as DataChanged sees it.
        /// </summary>
        public bool IsOnlyShowLGCheck
        {
            get { return _IsOnlyShowLGCheck; }
            set
            {
                SetProperty(ref _IsOnlyShowLGCheck, value, "IsOnlyShowLGCheck");
            }
        }
        private bool _isCheckByExch = false;
        /// <summary>
        /// When set, GetInfo replaces the position rows with one summed row per code. IsCheckByExch
        /// decides whether the key is the code text or the code number. The setter does not reload,
        /// so a change takes effect on the next GetInfo.
        /// </summary>
        public bool IsCheckByCode
        {
            get { return _isCheckByCode; }
            set
            {
                SetProperty(ref _isCheckByCode, value, "IsCheckByCode");
            }
        }

        /// <summary>
        /// On its own it merges rows per code text, product, asset account and exchange group.
        /// Combined with IsCheckByCode, it switches the per-code merge to the code text key, so one
        /// row spans exchanges.
        /// </summary>
        public bool IsCheckByExch
        {
            get { return _isCheckByExch; }
            set
            {
                SetProperty(ref _isCheckByExch, value, "IsCheckByExch");
            }
        }

        /// <summary>
        /// Latest account selection, stored by DoSelectAccountEvent. GetInfo and Filter treat a
        /// null selection, or a null or empty AccountInfoList, as nothing selected, which under
        /// link hold leaves the grid empty.
        /// </summary>
        private AccountSelectionChangedEventArgs _selectedAccountInfo = new AccountSelectionChangedEventArgs();
        /// <summary>
        /// Ungrouped rows: one StockPositionInfo per store record that passed Filter and the
        /// odd-lot option. In plain mode the grid holds these same objects. In merged modes the
        /// grid holds separate sum rows computed from them.
        /// </summary>
        private List<StockPositionInfo> _realPositionInfos = new List<StockPositionInfo>();
        /// <summary>
        /// Codes to subscribe quotes for. GetInfo rebuilds the list and DataChanged extends it, and
        /// it is always sent as a whole batch.
        /// </summary>
        private List<SubQuotationCode> _subLists = new List<SubQuotationCode>();
        /// <summary>
        /// Rows bound to the grid. GetInfo replaces the whole collection through the property,
        /// which raises its change notice, while DataChanged inserts or removes items in place.
        /// Both go through Dispatcher.Invoke.
        /// </summary>
        private ObservableCollectionEx<StockPositionInfo> _positionInfos = new ObservableCollectionEx<StockPositionInfo>();
        private StockPositionInfo _selectedPositionInfo;
        public ObservableCollectionEx<StockPositionInfo> PositionInfos
        {
            get { return _positionInfos; }
            set
            {
                SetProperty(ref _positionInfos, value, "PositionInfos");
            }
        }
        public StockPositionInfo SelectedPositionInfo
        {
            get { return _selectedPositionInfo; }
            set
            {
                SetProperty(ref _selectedPositionInfo, value, "SelectedPositionInfo");
            }
        }

        public StockPositionInfo SumHold_nav_ratio_str
        {
            get { return _sumHold_nav_ratio_str; }
            set
            {
                SetProperty(ref _sumHold_nav_ratio_str, value, "SumHold_nav_ratio_str");
            }
        }

        /// <summary>
        /// Holding-to-NAV percentage for the rows the grid currently lists, written only by
        /// CalcSumHoldNavRatio.
        /// </summary>
        public string SumHoldNavRatioText
        {
            get { return _sumHoldNavRatioText; }
            set
            {
                SetProperty(ref _sumHoldNavRatioText, value, "SumHoldNavRatioText");
            }
        }
        private StockPositionInfo _sumHold_nav_ratio_str;
        private string _sumHoldNavRatioText = "";
        #endregion
        #region -- 构造函数 --
        /// <summary>
        /// investType defaults to 1 and must equal a record's InvestType exactly in Filter. Link
        /// hold and the merge options are not set here; Init reads them from configuration.
        /// </summary>
        public LDStockPosiInfoViewModel(BaseGridViewModelInitParam param,List<int> assetTypeList,List<int> exchangeNoList,int investType = 1)
            : base(param)
        {
            _assetTypeList = assetTypeList;
            _exchangeNoList = exchangeNoList;
            _investType = investType;
        }
        #endregion
        #region --IViewModel--
        /// <summary>
        /// Full rebuild, queued on the work dispatcher for PluginID, so the caller returns before
        /// the grid changes. IsBusy stays true from the start of the work item until its end or the
        /// early empty-selection exit.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                IsBusy = true;
                // Blocks this work item, polling every 50 ms, until the position store reports it
                // is loaded, so FindAll below sees the full set.
                while (!DataCenter.DC.PosiDC.Ins.StockPosi.Inited)
                {
                    System.Threading.Thread.Sleep(50);
                }

                // Replaced rather than cleared, so the list DataChanged appends to starts over
                // from this rebuild.
                _subLists = new List<SubQuotationCode>();
                // Under link hold with nothing selected, the grid is emptied and the work item
                // stops. _realPositionInfos and the existing quote subscription are left as they
                // were.
                if (_linkHold)
                {
                    if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                    {
                        IsBusy = false;

                        Dispatcher.Invoke(() =>
                        {
                            PositionInfos.Clear();

                        });
                        return;
                    }
                }
                var tmpList = new List<StockPositionInfo>();
                // FindAll applies Filter to each store record. The odd-lot check follows per
                // record because it depends on IsOnlyShowLGCheck at the moment of the rebuild.
                var tmpStockPosiData = DataCenter.DC.PosiDC.Ins.StockPosi.FindAll(p => Filter(p));
                // Read once per rebuild and passed to every row constructor.
                bool IsDisplayPinYin = ConfigCenter.Instance.GetConfigBool(ConfigType.SysConfig, "IsDisplayPinYin");
                foreach (var info in tmpStockPosiData)
                {
                    if (HiddenByOddLotFilter(info))
                    {
                        continue;
                    }

                    var model = new StockPositionInfo(info, IsDisplayPinYin);
                    tmpList.Add(model);

                    // One subscription entry per row, so a code held in several accounts appears
                    // several times.
                    _subLists.Add(new SubQuotationCode()
                    {
                        Code = model.StockCode,
                        StockCodeNo = model.StockCodeNo,
                        ExchangeNo = model.Exchange_no
                    });
                }
                // Exchange merge. Rows sharing code text, product, asset account and exchange
                // group become one. The key leaves out StockCodeNo and Exchange_no, so the same
                // code text held on two exchanges in one account (say code numbers 101 and 202,
                // both "ABC") becomes one row that carries the first member's code number and
                // exchange.
                if (IsCheckByExch)//合并
                {
                    var tmpSource = new List<StockPositionInfo>();
                    foreach (var tmp in tmpList.GroupBy(p => new { p.StockCode, p.Product_No, p.AssetAccoNo, p.Exch_group_No }))
                    {
                        StockPositionInfo model = new StockPositionInfo();
                        model.StockCodeNo = tmp.FirstOrDefault().StockCodeNo;
                        model.StockCode = tmp.FirstOrDefault().StockCode;
                        model.StockName = tmp.FirstOrDefault().StockName;
                        model.Product_Name = tmp.FirstOrDefault().Product_Name;
                        model.Exch_group_name = tmp.FirstOrDefault().Exch_group_name;
                        model.Asset_account_name = tmp.FirstOrDefault().Asset_account_name;
                        // Merged rows always report the HEDGE invest type, whatever their members
                        // carry.
                        model.Invest_type = (int)OptionInvestType.HEDGE;
                        model.Stock_type = tmp.FirstOrDefault().Stock_type;

                        model.Product_No = tmp.FirstOrDefault().Product_No;
                        model.AssetAccoNo = tmp.FirstOrDefault().AssetAccoNo;
                        model.Exch_group_No = tmp.FirstOrDefault().Exch_group_No;

                        model.IsSumByExch = true;

                        model.Exchange_no = tmp.FirstOrDefault().Exchange_no;
                        // Quantities and amounts are summed over the group and prices come from
                        // its first member; CalcTodayPandl then runs on those summed values.
                        UpdateSumPosiInfo(tmp.AsEnumerable(), model);

                        model.CalcTodayPandl();
                        tmpSource.Add(model);
                    }

                    // Invoke blocks until the UI thread has run the assignment, so the later steps
                    // of this work item run only after the grid's collection is in place.
                    Dispatcher.Invoke(() =>
                    {
                        PositionInfos = new ObservableCollectionEx<StockPositionInfo>(tmpSource.ToList());
                    });
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        PositionInfos = new ObservableCollectionEx<StockPositionInfo>(tmpList.ToList());
                    });
                }


                // The code merge runs after the exchange merge and replaces whatever PositionInfos
                // was just set to, so with both options on, the grid ends up with per-code rows.
                // It groups the ungrouped tmpList, not the exchange sums.
                if (IsCheckByCode)
                {
                    
                    if (IsCheckByExch)//hknb个股期权需要被投标的和个股期权分开展示
                    {
                        var tmpSource = new List<StockPositionInfo>();
                        // With exchange merge also on, the key is the code text, so one row spans
                        // every exchange and account holding that text. The account names become
                        // "/" because the row mixes accounts.
                        foreach (var tmp in tmpList.GroupBy(p => p.StockCode))
                        {
                            StockPositionInfo model = new StockPositionInfo();
                            model.IsCheckByCode = true;
                            model.StockCodeNo = tmp.FirstOrDefault().StockCodeNo;
                            model.StockCode = tmp.FirstOrDefault().StockCode;
                            model.StockName = tmp.FirstOrDefault().StockName;
                            model.Invest_type = (int)OptionInvestType.HEDGE;
                            model.Product_Name = "/";
                            model.Exch_group_name = "/";
                            model.Asset_account_name = "/";
                            model.Exchange_no = tmp.FirstOrDefault().Exchange_no;
                            model.Stock_type = tmp.FirstOrDefault().Stock_type;

                            UpdateSumPosiInfo(tmp.AsEnumerable(), model);
                            // The flags are set after UpdateSumPosiInfo here, so that call reads
                            // the new row's initial IsSumByExch when deciding whether to total
                            // Today_pandl.
                            model.IsSumByExch = true;
                            model.IsSumByCode = true;
                            model.CalcTodayPandl();
                            tmpSource.Add(model);
                        }

                        Dispatcher.Invoke(() =>
                        {
                            PositionInfos = new ObservableCollectionEx<StockPositionInfo>(tmpSource.ToList());
                        });
                    }
                    else
                    {
                        var tmpSource = new List<StockPositionInfo>();
                        // Without exchange merge the key is the code number, so the same code text
                        // on two exchanges stays as two rows, each summed across all accounts.
                        foreach (var tmp in tmpList.GroupBy(p => p.StockCodeNo))
                        {
                            StockPositionInfo model = new StockPositionInfo();
                            model.IsCheckByCode = true;
                            model.StockCodeNo = tmp.FirstOrDefault().StockCodeNo;
                            model.StockCode = tmp.FirstOrDefault().StockCode;
                            model.StockName = tmp.FirstOrDefault().StockName;
                            model.Invest_type = (int)OptionInvestType.HEDGE;
                            model.Product_Name = "/";
                            model.Exch_group_name = "/";
                            model.Asset_account_name = "/";
                            model.Exchange_no = tmp.FirstOrDefault().Exchange_no;
                            model.Stock_type = tmp.FirstOrDefault().Stock_type;

                            UpdateSumPosiInfo(tmp.AsEnumerable(), model);
                            model.IsSumByExch = false;
                            model.IsSumByCode = true;
                            model.CalcTodayPandl();
                            tmpSource.Add(model);
                        }

                        Dispatcher.Invoke(() =>
                        {
                            PositionInfos = new ObservableCollectionEx<StockPositionInfo>(tmpSource.ToList());
                        });
                    }
                }

                // Sends every collected code in one batch, with this view model as the callback.
                QuotationDC.Instance.SubBatchQuotation(_subLists, this);

                // The ratio counts only rows also present in _gridView.Items, so it reflects what
                // the grid lists at this point. The Loaded and Filtered handlers run it again.
                CalcSumHoldNavRatio();
                // The ungrouped rows are stored last. DataChanged and the holding timer work from
                // this list.
                _realPositionInfos = new List<StockPositionInfo>(tmpList);
                IsBusy = false;
            });
        }

        /// <summary>
        /// Decides whether a store record belongs in this grid, and the first failing check rejects
        /// it. The record needs a code and IsShow, must not be a B-share type, and must have its
        /// exchange in _exchangeNoList and its invest type equal to _investType. Its account must
        /// be present with an allowed asset type and Normal status.
        /// </summary>
        private bool Filter(StockPosiData data)
        {
            if (data.Code == null)
            {
                return false;
            }
            if (!data.IsShow)
            {
                return false;
            }
            // The B-share type is rejected outright. The exchange and invest type must match the
            // values this grid was constructed with.
            if (data.Code.CodeInfo.StockType == (int)StockClassType.BStock || !_exchangeNoList.Contains(data.Code.CodeInfo.ExchangeNo) || data.InvestType != _investType)
            {
                return false;
            }
            if (data.Account == null)
            {
                return false;
            }
            if (!_assetTypeList.Contains(data.Account.AssetAccount.Type))
            {
                return false;
            }
            // Statuses are compared as text against the integer value of the enum, so "Normal"
            // here means the string form of AccountStatus.Normal.
            if (data.Account.AssetAccount.Status != ((int)AccountStatus.Normal).ToString())
            {
                return false;
            }

            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                {
                    return false;
                }
                // A record passes only if one selected account has the same asset account,
                // exchange group and product numbers. All three must match.
                if (_selectedAccountInfo.AccountInfoList.FirstOrDefault(p => p.AssetAccoNo == data.Account.AssetAccount.No && p.Exch_group_No == data.Account.ExchGroup.No && p.Product_No == data.Account.Product.No) == null)
                {
                    return false;
                }
            }
            //产品，交易组，资产账户状态有一个为2，则持仓记录不展示
            if (((int)AccountStatus.Delete).ToString() == data.Account.Product.Status ||
                ((int)AccountStatus.Delete).ToString() == data.Account.ExchGroup.Status ||
                ((int)AccountStatus.Delete).ToString() == data.Account.AssetAccount.Status)
            {
                return false;
            }

            //展示权限未开放则持仓记录不展示
            if (_clientType == ClientType.HK)
            {
                // For each client type, a record on exchange 3 or exchange 4 is rejected unless
                // the user has that exchange's menu number. Other exchanges and other client types
                // are not checked here.
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10011010) && data.Code.CodeInfo.ExchangeNo == 3)
                {
                    return false;
                }
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10011020) && data.Code.CodeInfo.ExchangeNo == 4)
                {
                    return false;
                }
            }
            if (_clientType == ClientType.HKNB)
            {
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10012011) && data.Code.CodeInfo.ExchangeNo == 3)
                {
                    return false;
                }
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10012012) && data.Code.CodeInfo.ExchangeNo == 4)
                {
                    return false;
                }
            }
            if (_clientType == ClientType.HKHASTOCKS)
            {
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(11015031) && data.Code.CodeInfo.ExchangeNo == 3)
                {
                    return false;
                }
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(11015032) && data.Code.CodeInfo.ExchangeNo == 4)
                {
                    return false;
                }
            }
            if (_clientType == ClientType.US)
            {
                // The US client accepts either of two menu numbers per exchange; the record is
                // rejected only when both are missing.
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(11015011) && !SystemFunctionCenter.Instance.IsExistMenuNo(11015021) && data.Code.CodeInfo.ExchangeNo == 3)
                {
                    return false;
                }
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(11015012) && !SystemFunctionCenter.Instance.IsExistMenuNo(11015022) && data.Code.CodeInfo.ExchangeNo == 4)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The only-odd-lot option (IsOnlyShowLGCheck): a row is hidden when its available
        /// quantity is an exact multiple of the stock's minimum quantity, zero included. With a
        /// minimum of 100, 250 stays visible and 300 or 0 is hidden. GetInfo and both DataChanged
        /// branches use this, so all paths hide the same rows.
        /// </summary>
        private bool HiddenByOddLotFilter(StockPosiData data)
        {
            if (!IsOnlyShowLGCheck)
            {
                return false;
            }
            double avaibleQty  = data.CommAvailableQty;//可用数量
            if (ClientType.HKHASTOCKS == _clientType)//港股以下单可用数量为准
            {
                avaibleQty  = data.OrderAvailableQty;
            }

            double minQty = data.Code.CodeInfo.MinQty;
            return avaibleQty % minQty == 0;//可用数量为0或者能整除最小数量，则不显示
        }

        #endregion

        #region -- 消息订阅 --
        /// <summary>
        /// Adds this view model's handlers on top of the base subscriptions. UnSubscribe removes
        /// the same four, using the stored token for the data-change one, so the two methods must
        /// stay in step.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();
            _subsriToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.StockPosi, DataChanged);
            Subscribe<AccountSelectionChangedEventArgs>(DoSelectAccountEvent);
            Subscribe<OnParamChangedEventArgs>(DoSetParam);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }
        /// <summary>
        /// Applies a batch of pushed store changes in place instead of rebuilding. A null or empty
        /// batch is ignored before any work is queued.
        /// </summary>
        private void DataChanged(DataChangedEventArgs<StockPosiData> datas)//持仓数据
        {
            if (datas == null || datas.Datas == null || datas.Datas.Count == 0)
            {
                return;
            }
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Works as a single check: the loop body returns at once, so a batch that arrives
                // before the store is loaded is dropped rather than waited for.
                while (!DataCenter.DC.PosiDC.Ins.StockPosi.Inited)
                {
                    return;
                }
                var needInsert = new List<StockPositionInfo>();
                bool IsDisplayPinYin = ConfigCenter.Instance.GetConfigBool(ConfigType.SysConfig, "IsDisplayPinYin");
                foreach (var data in datas.Datas)
                {
                    // A record that fails Filter is skipped, so a row already shown for it stays
                    // as it is until the next GetInfo.
                    if (Filter(data))
                    {
                        // The existing raw row is found by exchange group, asset account, product
                        // and code number, which together identify one ungrouped position.
                        var model = _realPositionInfos.FirstOrDefault(p => p.Exch_group_No == data.Account.ExchGroup.No && p.AssetAccoNo == data.Account.AssetAccount.No && p.Product_No == data.Account.Product.No && p.StockCodeNo == data.Code.CodeInfo.CodeNo);
                        if (model != null)
                        {
                            // The raw row is updated in place. In plain mode it is the same object
                            // the grid shows, so no collection change follows.
                            model.Update(data);
                            // Same rule as in GetInfo. A row that is now hidden is removed from
                            // both the raw list and the grid, and the sums are not recalculated
                            // for it.
                            if (HiddenByOddLotFilter(data))
                            {
                                this._realPositionInfos.Remove(model);
                                Dispatcher.Invoke(() => PositionInfos.Remove(model));
                                continue;
                            }

                            // Exchange merge: the sum row is found in the grid by code text plus
                            // the three account numbers and recomputed from every raw row with
                            // that key, the same key GetInfo grouped on.
                            if (IsCheckByExch)
                            {
                                var sumInfo = PositionInfos.FirstOrDefault(p => p.StockCode == data.Code.CodeInfo.Code && p.Product_No == data.Account.Product.No && p.AssetAccoNo == data.Account.AssetAccount.No && p.Exch_group_No == data.Account.ExchGroup.No);
                                if (sumInfo != null)
                                {
                                    var tmpdata = _realPositionInfos.Where(p => p.StockCode == data.Code.CodeInfo.Code && p.Product_No == data.Account.Product.No && p.AssetAccoNo == data.Account.AssetAccount.No && p.Exch_group_No == data.Account.ExchGroup.No);
                                    UpdateSumPosiInfo(tmpdata, sumInfo);
                                    sumInfo.IsSumByExch = true;
                                    sumInfo.CalcTodayPandl();
                                }
                            }

                            // Code merge recomputes the per-code row, keyed on code text or code
                            // number as in GetInfo. Only rows actually found in PositionInfos are
                            // recomputed.
                            if (IsCheckByCode)
                            {
                                if (IsCheckByExch)
                                {
                                    var sumInfo = PositionInfos.FirstOrDefault(p => p.StockCode == data.Code.CodeInfo.Code);
                                    if (sumInfo != null)
                                    {
                                        var tmpdata = _realPositionInfos.Where(p => p.StockCode == data.Code.CodeInfo.Code);
                                        UpdateSumPosiInfo(tmpdata, sumInfo);
                                        sumInfo.IsCheckByCode = true;
                                        sumInfo.IsSumByExch = true;
                                        sumInfo.CalcTodayPandl();
                                    }
                                }
                                else
                                {
                                    var sumInfo = PositionInfos.FirstOrDefault(p => p.StockCodeNo == data.Code.CodeInfo.CodeNo);
                                    if (sumInfo != null)
                                    {
                                        var tmpdata = _realPositionInfos.Where(p => p.StockCodeNo == data.Code.CodeInfo.CodeNo);
                                        UpdateSumPosiInfo(tmpdata, sumInfo);
                                        sumInfo.IsCheckByCode = true;
                                        sumInfo.IsSumByExch = false;
                                        sumInfo.CalcTodayPandl();
                                    }
                                }
                            }
                            // Grid aggregates are refreshed after each updated record.
                            UpdateAggregates(_gridView, PluginID, this);
                        }
                        else
                        {
                            // New position. The raw row is built first and dropped if the odd-lot
                            // option hides it; otherwise it goes to the front of
                            // _realPositionInfos before any group is recomputed.
                            var info = new StockPositionInfo(data, IsDisplayPinYin);
                            if (info != null)
                            {

                                if (HiddenByOddLotFilter(data))
                                {
                                    continue;
                                }
                                _realPositionInfos.Insert(0, info);
                                // Exchange merge only. If the matching sum row exists it is
                                // recomputed, and that includes the new raw row inserted just
                                // above. Otherwise a separate row is shown. It carries the same
                                // key, so the next change for this position finds it as the sum
                                // row and overwrites it with sums.
                                if (IsCheckByExch && !IsCheckByCode)
                                {
                                    var sumInfo = PositionInfos.FirstOrDefault(p => p.StockCode == data.Code.CodeInfo.Code && p.Product_No == data.Account.Product.No && p.AssetAccoNo == data.Account.AssetAccount.No && p.Exch_group_No == data.Account.ExchGroup.No);
                                    if (sumInfo != null)
                                    {
                                        var tmpdata = _realPositionInfos.Where(p => p.StockCode == data.Code.CodeInfo.Code && p.Product_No == data.Account.Product.No && p.AssetAccoNo == data.Account.AssetAccount.No && p.Exch_group_No == data.Account.ExchGroup.No);
                                        UpdateSumPosiInfo(tmpdata, sumInfo);
                                        sumInfo.IsSumByExch = true;
                                        sumInfo.IsSumByCode = false;
                                        sumInfo.CalcTodayPandl();
                                    }
                                    else
                                    {
                                        //聚合中没有这个持仓 特殊处理下
                                        var eachInfo = new StockPositionInfo(data, IsDisplayPinYin);
                                        needInsert.Insert(0, eachInfo);
                                    }
                                }
                                else if (IsCheckByCode)
                                {
                                    if (IsCheckByExch)
                                    {
                                        // The lookup and the sums both match on code text, the
                                        // key GetInfo used in this mode.
                                        var sumInfo = PositionInfos.FirstOrDefault(p => p.StockCode == data.Code.CodeInfo.Code);
                                        if (sumInfo != null)
                                        {
                                            var tmpdata = _realPositionInfos.Where(p => p.StockCode == data.Code.CodeInfo.Code);
                                            UpdateSumPosiInfo(tmpdata, sumInfo);
                                            sumInfo.IsSumByExch = true;
                                            sumInfo.IsSumByCode = true;
                                            sumInfo.CalcTodayPandl();
                                        }
                                        else
                                        {
                                            var eachInfo = new StockPositionInfo(data, IsDisplayPinYin);
                                            eachInfo.Product_Name = "/";
                                            eachInfo.Exch_group_name = "/";
                                            eachInfo.Asset_account_name = "/";
                                            eachInfo.IsSumByExch = true;
                                            eachInfo.IsSumByCode = true;
                                            eachInfo.CalcTodayPandl();
                                            needInsert.Insert(0, eachInfo);
                                        }
                                    }
                                    else
                                    {
                                        // Code merge without exchange merge keys on the code
                                        // number, as GetInfo does. A missing group gets a new row
                                        // with "/" names, so it looks like the other per-code
                                        // rows.
                                        var sumInfo = PositionInfos.FirstOrDefault(p => p.StockCodeNo == data.Code.CodeInfo.CodeNo);
                                        if (sumInfo != null)
                                        {
                                            var tmpdata = _realPositionInfos.Where(p => p.StockCodeNo == data.Code.CodeInfo.CodeNo);
                                            UpdateSumPosiInfo(tmpdata, sumInfo);
                                            sumInfo.IsSumByExch = false;
                                            sumInfo.IsSumByCode = true;
                                            sumInfo.CalcTodayPandl();
                                        }
                                        else
                                        {
                                            var eachInfo = new StockPositionInfo(data, IsDisplayPinYin);
                                            eachInfo.Product_Name = "/";
                                            eachInfo.Exch_group_name = "/";
                                            eachInfo.Asset_account_name = "/";
                                            eachInfo.IsSumByExch = false;
                                            eachInfo.IsSumByCode = true;
                                            eachInfo.CalcTodayPandl();
                                            needInsert.Insert(0, eachInfo);
                                        }


                                    }

                                }
                                else
                                {
                                    // Plain mode: the raw row itself is shown, so later updates to
                                    // it appear without another insert.
                                    needInsert.Insert(0, info);
                                }
                                // Here a code is added once per code number, unlike GetInfo, which
                                // adds one entry per row. The list grows even when no row is
                                // inserted, but the batch subscription below is sent only when
                                // needInsert is not empty.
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

                // New rows go to the top in one InsertRange. Each was inserted at index 0, so
                // their arrival order is reversed: a batch of A then B shows B above A.
                if (needInsert.Count > 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        PositionInfos.InsertRange(0, needInsert);
                    });
                    QuotationDC.Instance.SubBatchQuotation(_subLists, this);

                    // The ratio is recomputed only when rows were added; updates to existing rows
                    // leave SumHoldNavRatioText as it was.
                    CalcSumHoldNavRatio();
                }
            });
        }
        /// <summary>
        /// Sets SumHoldNavRatioText to the summed RMB holding amount of the listed rows, as a
        /// percentage of a NAV total whose source depends on link hold and the code merge.
        /// </summary>
        private void CalcSumHoldNavRatio()
        {
            double totalNav = 0;

            // A lazy query that counts a row only while the grid's Items contain it, so column
            // filters in the grid change the result.
            IEnumerable<StockPositionInfo> models = PositionInfos.Where(o => _gridView.Items.Contains(o));
            // Link hold: NAV is summed over the selected accounts' exchange groups, using the
            // first account listed for each group to look up the account record. A null selection
            // clears the text.
            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null)
                {
                    SumHoldNavRatioText = "";
                    return;
                }

                foreach (var group in _selectedAccountInfo.AccountInfoList.GroupBy(x => x.Exch_group_No))
                {
                    if (group.FirstOrDefault() == null) continue;

                    var account = DataCenter.DC.AccountDC.Ins.FindAccount(
                        group.FirstOrDefault().Product_No, group.FirstOrDefault().AssetAccoNo,
                        group.FirstOrDefault().Exch_group_No);
                    if (account != null)
                    {
                        totalNav += account.ExchGroup.Nav.nav_asset;
                    }
                }
            }
            else
            {
                if (!IsCheckByCode)
                {
                    // Without code merge, NAV is summed once per exchange group among the listed
                    // rows, looked up through the first row of each group.
                    foreach (var group in models.GroupBy(p => new {p.Exch_group_No}))
                    {
                        var account = DataCenter.DC.AccountDC.Ins.FindAccount(
                            group.First().Product_No, group.First().AssetAccoNo, group.First().Exch_group_No);
                        if (account != null)
                        {
                            totalNav += account.ExchGroup.Nav.nav_asset;
                        }
                    }
                }
                else
                {
                    // With code merge the rows mix accounts, so NAV is the sum over every exchange
                    // group in Normal status that the account store holds.
                    if (DataCenter.DC.AccountDC.Ins.ExchGroupDatas != null &&
                        DataCenter.DC.AccountDC.Ins.ExchGroupDatas.Count() != 0)
                    {
                        totalNav = DataCenter.DC.AccountDC.Ins.ExchGroupDatas.Where(p => p.Status == ((int)AccountStatus.Normal).ToString()).Sum(o => o.NavAsset);
                    }
                }
            }

            if (models != null)
            {
                var iHoldingAmtRmb = models.Sum(p => p.Holding_amt_RMB);

                // The ratio is computed only when NAV exceeds 1e-08; otherwise the text is "0%".
                // Example: 12,345 RMB held against 1,000,000 NAV gives 100 × 12,345 / 1,000,000 =
                // 1.2345, rounded to 1.23 and shown as "1.23%", while a whole result such as 5
                // shows as "5%".
                if (totalNav > 1e-08)
                {
                    SumHoldNavRatioText =
                        Math.Round((100 * iHoldingAmtRmb / totalNav) , 2) + "%";
                }
                else
                {
                    SumHoldNavRatioText = "0%";
                }
            }
        }
        //聚合模式下 暂时认为行权和自动行权都是算的今日的行使数量
        private void UpdateSumPosiInfo(IEnumerable<StockPositionInfo> posiList, StockPositionInfo oldPosiInfo)
        {

            // Fills a sum row from its members. Quantities, amounts and P&L are totals, while last
            // price, previous close and change ratio are copied from the first member. posiList is
            // often a lazy Where over _realPositionInfos and is enumerated again by each Sum.
            oldPosiInfo.Begin_qty = posiList.Sum(p => p.Begin_qty);
            oldPosiInfo.Current_qty = posiList.Sum(p => p.Current_qty);
            oldPosiInfo.BeginHoldQty = posiList.Sum(p => p.BeginHoldQty);
            oldPosiInfo.Execution_release_qty = posiList.Sum(p => p.Execution_release_qty);
            oldPosiInfo.Cur_execution_capture_qty = posiList.Sum(p => p.Cur_execution_capture_qty);
            oldPosiInfo.Order_available_qty = posiList.Sum(p => p.Order_available_qty);
            oldPosiInfo.Holding_amt = posiList.Sum(p => p.Holding_amt);
            oldPosiInfo.TodayCostAmt = posiList.Sum(p => p.TodayCostAmt);
            oldPosiInfo.PreQty = posiList.Sum(p => p.PreQty);
            oldPosiInfo.Holding_amt_RMB = posiList.Sum(p => p.Holding_amt_RMB);
            oldPosiInfo.Last_price = posiList.FirstOrDefault().Last_price;
            oldPosiInfo.Pre_close_price = posiList.FirstOrDefault().Pre_close_price;
            oldPosiInfo.Increase_ratio = posiList.FirstOrDefault().Increase_ratio;
            oldPosiInfo.Increase_ratio_str = posiList.FirstOrDefault().Increase_ratio_str;
            oldPosiInfo.Current_cost_amt = posiList.Sum(p => p.Current_cost_amt);
            oldPosiInfo.RealizePandl = posiList.Sum(p => p.RealizePandl);
            // Hold P&L is recomputed from the summed values before the ratio below.
            oldPosiInfo.NewCalculateHoldPandl();

            double totalNav = 0;
            // NAV for this row comes from two sources. Under link hold with code merge, it is the
            // selected accounts' exchange groups. Otherwise it is each distinct exchange group
            // among the members, where a missing group or missing NAV adds 0.
            if (_linkHold && IsCheckByCode)
            {
                if (_selectedAccountInfo != null && _selectedAccountInfo.AccountInfoList != null &&
                    _selectedAccountInfo.AccountInfoList.Count > 0)
                {
                    foreach (var group in _selectedAccountInfo.AccountInfoList.GroupBy(x => x.Exch_group_No))
                    {
                        if (group.FirstOrDefault() == null) continue;

                        var account = DataCenter.DC.AccountDC.Ins.FindAccount(
                            group.FirstOrDefault().Product_No, group.FirstOrDefault().AssetAccoNo,
                            group.FirstOrDefault().Exch_group_No);
                        if (account != null)
                        {
                            totalNav += account.ExchGroup.Nav.nav_asset;
                        }
                    }
                }
            }
            else
            {
                foreach (var exchGroupNo in posiList.Select(o => o.Exch_group_No).Distinct())
                {
                    var account = DataCenter.DC.AccountDC.Ins.FindExchGroup(exchGroupNo);
                    totalNav += account == null ? 0 : account.Nav == null ? 0 : account.Nav.nav_asset;
                }
            }

            // Example: a row holding 50,000 RMB whose members sit in two exchange groups with NAV
            // 600,000 and 400,000 gets 50,000 / 1,000,000 = 0.05, which P2 formats as 5.00% in the
            // current culture's percent style. A zero or negative total gives 0.
            if (totalNav > 0)
            {
                oldPosiInfo.Hold_nav_ratio = oldPosiInfo.Holding_amt_RMB / totalNav;
            }
            else
            {
                oldPosiInfo.Hold_nav_ratio = 0;
            }
            oldPosiInfo.CollectByCode = true;
            oldPosiInfo.StrHold_nav_ratio = string.Format("{0:P2}", oldPosiInfo.Hold_nav_ratio);

            // Average cost is the total cost over the total current quantity, for example 10,500 /
            // 1,000 = 10.5.
            oldPosiInfo.Cost_price = oldPosiInfo.Current_cost_amt / oldPosiInfo.Current_qty;
            //为了展示行权盈亏
            if (oldPosiInfo.Exchange_no == 0 && oldPosiInfo.IsSumByExch)
            {
                // Today's P&L is totalled from the members only for sum rows with exchange number
                // 0 that are flagged IsSumByExch. Other rows get it from CalcTodayPandl, which
                // callers run after this method.
                oldPosiInfo.Today_pandl = posiList.Sum(x=>x.Today_pandl);
            }

        }
        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            DataChangedHelper.Unsubscribe<StockPosiData>(_subsriToken);
            Unsubscribe<AccountSelectionChangedEventArgs>(DoSelectAccountEvent);
            Unsubscribe<OnParamChangedEventArgs>(DoSetParam);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
        }
        /// <summary>
        /// The selection is always stored, but the grid reloads only under link hold. A selection
        /// made while unlinked is used once link hold is turned on.
        /// </summary>
        private void DoSelectAccountEvent(AccountSelectionChangedEventArgs args)//交易账户和风险账户
        {
            _selectedAccountInfo = args;
            if (_linkHold)
            {
                this.GetInfo();
            }
        }
        /// <summary>
        /// Re-reads link_hold on any parameter change, with the current value as the default so a
        /// missing key changes nothing, and reloads only when the value actually flips.
        /// </summary>
        private void DoSetParam(OnParamChangedEventArgs args)
        {
            bool tmpLinkHold = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "link_hold", _linkHold);
            if (tmpLinkHold != _linkHold)
            {
                _linkHold = tmpLinkHold;
                this.GetInfo();
            }
        }
        #endregion
        /// <summary>
        /// Publishes the double-clicked row's keys and orderable quantity for other modules. For
        /// merged rows these are the sum row's values; IsCheckByCode passes the current merge
        /// option, and the direction is always BothWay.
        /// </summary>
        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null)
                return;

            var model = obj as StockPositionInfo;
            if (model == null)
                return;

            DoubleClickStockPositionEventArgs args = new DoubleClickStockPositionEventArgs();
            args.StockCodeNo = model.StockCodeNo;
            args.ProductNo = model.Product_No;
            args.AssetAccoNo = model.AssetAccoNo;
            args.ExchGroupNo = model.Exch_group_No;
            args.OrderAvaiQty = model.Order_available_qty;
            args.IsCheckByCode = IsCheckByCode;
            args.Dir = RzrqDir.BothWay;
            args.ClientType = _clientType;
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>()
                           .Publish(args);
        }

        //IQuotationCallback
        public void OnQuotationRecevied(QuotationData obj)
        {
        }

        public override void UnInit()
        {
            // Quote subscriptions and the refresh task are removed and the merge options saved
            // before the base teardown.
            QuotationDC.Instance.RemoveSubQuotation(this);
            LdTimer.Timer.RemoveTimeingTask(_refreshTaskId);
            LocalConfig.IsCheckByCode = IsCheckByCode;
            LocalConfig.IsCheckByExch = IsCheckByExch;//hkNb个股期权要求按交易所合并
            base.UnInit();
        }

        #region ICommand
        /// <summary>
        /// Asks the store to query positions again. GetInfo is not called here; the grid is left to
        /// the store's change notices handled by DataChanged.
        /// </summary>
        public override void Refresh()
        {
            DataCenter.DC.PosiDC.Ins.StockPosi.QueryData();
        }

        private ICommand _collectCmd;
        /// <summary>
        /// Created on first use. Running it rebuilds the grid with the current merge and odd-lot
        /// options.
        /// </summary>
        public ICommand CollectCmd
        {
            get
            {
                if (_collectCmd == null)
                {
                    _collectCmd = new DelegateCommand(CollectStockCodeCmd);
                }
                return _collectCmd;
            }
        }

        private void CollectStockCodeCmd()
        {
            this.GetInfo();
        }

        /// <summary>
        /// On the stop-work event, the merge options are copied to LocalConfig before SaveConfig
        /// writes the configuration, the same copy UnInit makes.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            LocalConfig.IsCheckByCode = IsCheckByCode;
            LocalConfig.IsCheckByExch = IsCheckByExch;//hkNb个股期权要求按交易所合并
            this.SaveConfig(null);
        }
        #endregion

        private int _refreshTaskId;

        /// <summary>
        /// The refresh task is registered first and its id kept, so UnInit can remove it.
        /// </summary>
        public override void Init()
        {
            var refreshTask = new TimeingTask(new TimeSpan(0, 0, 10), (sender, e) =>
            {
                WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
                {
                    // Every 10 seconds, holdings are recomputed on the work dispatcher. Merged
                    // modes update the grid's sum rows and leave the member raw rows untouched.
                    // Plain mode updates the raw rows, which are the rows the grid shows.
                    if (IsCheckByCode || IsCheckByExch)
                    {
                        foreach (var pItem in PositionInfos)
                        {
                            pItem.NewUpdateHolding();
                        }
                    }
                    else
                    {
                        foreach (var pItem in _realPositionInfos)
                        {
                            pItem.NewUpdateHolding();
                        }
                    }
                    UpdateAggregates(_gridView, PluginID, this);
                });
            });

            _refreshTaskId = LdTimer.Timer.AddTimeingTask(refreshTask);

            // Link hold is read before base.Init runs, and the merge options are restored from
            // LocalConfig after it.
            _linkHold = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "link_hold", _linkHold);
            base.Init();
            IsCheckByCode = LocalConfig.IsCheckByCode;
            IsCheckByExch = LocalConfig.IsCheckByExch;//hkNb个股期权要求按交易所合并

            //通知质押股超仓预警信息模块 持仓模块挂载完毕 该模块开始输出预警信息
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Publish(
                new StockPosiInfoViewModelInitedEventArgs()
                {
                    ClientType = _clientType
                });


            // The ratio counts only rows present in the grid, so it is recomputed when the grid
            // loads and after each column filter.
            _gridView.Filtered += _gridView_Filtered;
            _gridView.Loaded += _gridView_Loaded;
        }

        private void _gridView_Loaded(object sender, RoutedEventArgs e)
        {
            CalcSumHoldNavRatio();
        }

        private void _gridView_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            CalcSumHoldNavRatio();
        }

        /// <summary>
        /// Created on first use. The command parameter is ignored and it just rebuilds through
        /// GetInfo.
        /// </summary>
        public ICommand ShowPositionCommand
        {
            get
            {
                if (showPositionCommand == null)
                    showPositionCommand = new DelegateCommand<object>(DoShowPositionCommand);
                return showPositionCommand;
            }
        }

        private ICommand showPositionCommand;

        private void DoShowPositionCommand(object obj)
        {
            GetInfo();
        }

        /// <summary>
        /// Created on first use. It wraps Refresh, which re-queries the store rather than
        /// rebuilding the grid.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                    refreshCommand = new DelegateCommand(Refresh);
                return refreshCommand;
            }
        }

        private ICommand refreshCommand;
    }
}
