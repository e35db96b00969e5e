/*
 * Holds the state behind a two-sided rebalancing window: a sell list and a buy list of per-account
 * order rows, the account selection that drives them, and the price settings applied to them. Rows
 * enter through dialogs (single add, generated list, target holdings, import, stock change), and
 * each builder swaps in a new collection, re-attaches its CollectionChanged handler and calls
 * PositionsChanged, which forwards to PositionsChangedAction. Subscribed and UnSubscribed must be
 * called as a pair; between them, position, margin and combination updates refresh the sell rows,
 * the accounts and the combination list. Price-type and offset changes reprice every row on the
 * work dispatcher. A price edit on one row can spread to rows with the same code and to the shared
 * order data in SwitchSelectedDataCenter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using PubSubAggregator = WELVAVEX.Client.DataCenter.PubSubAggregator;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter.Data.Computing;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.GridViewPlugin;
using DC = WELVAVEX.Client.DataCenter.DC;
using ViewModelBase = WELVAVEX.ClientPlugin.ViewModelBase;

namespace TradeBase
{
    /// <summary>
    /// 交易指令报盘下的切仓调仓计算ViewModel
    /// </summary>
    public class SwitchAccountViewModel : AccountViewModel
    {
        /// <summary>
        /// 表格汇总计算委托
        /// </summary>
        public delegate void GridViewAggregateCaclHandler(bool isbuy);

        /// <summary>
        /// 表格汇总计算事件
        /// </summary>
        public event GridViewAggregateCaclHandler GridViewAggregateCaclEvent;

        /// <summary>
        /// 调仓计算模型
        /// </summary>
        private SwitchTradeBaseModel Model = new SwitchTradeBaseModel();

        /// <summary>
        /// 勾选账户改变事件
        /// </summary>
        public Action AccountSelectedChanged;
        /// <summary>
        /// 持仓变化订阅token
        /// </summary>
        private SubscriptionToken PosiToken;

        /// <summary>
        /// 组合持仓变化订阅token
        /// </summary>
        private SubscriptionToken CombSubscriToken;
        /// <summary>
        /// 当前账户
        /// </summary>
        private AccountItem _currentAccoItem;

        /// <summary>
        /// 当前账户
        /// </summary>
        public AccountItem CurrentAccoItem
        {
            get { return _currentAccoItem; }
            set
            {
                // The setter only stores the item and raises the change notification. CopyAccoData
                // reads this value to find the matching account and does nothing while it is null.
                SetProperty(ref _currentAccoItem, value);
            }
        }

        /// <summary>
        /// 切仓子窗口构造函数
        /// </summary>
        /// <param name="param"></param>
        public SwitchAccountViewModel(AccountViewParam param)
            : base(param)
        {
            // Direction is recorded before any list work. Only the visibility branch below reads
            // it in this class.
            Dir = param.Direction;
            // These handlers are attached to the collections created with the fields. The
            // collection property setters do not move them, so every list builder that assigns a
            // new collection attaches them again itself.
            BuyPositions.CollectionChanged += BuyPositions_CollectionChanged;
            SellPositions.CollectionChanged += SellPositions_CollectionChanged;

            InitAccountGroup();
            // TARGET shows the target, buy and sell areas. SELL shows only the sell area. Every
            // other direction, BUY included, shows only the buy area.
            if (param.Direction == Direction.TARGET)
            {
                TargetVisiable = BuyVisiable = SellVisiable = Visibility.Visible;
            }
            else if (param.Direction == Direction.SELL)
            {
                TargetVisiable = BuyVisiable = Visibility.Collapsed;
                SellVisiable = Visibility.Visible;
            }
            else
            {
                TargetVisiable = SellVisiable = Visibility.Collapsed;
                BuyVisiable = Visibility.Visible;
            }

            // CombPosiChanged ignores its argument, so passing null just loads the combination
            // list and restores or defaults the selection once. After that, subscription updates
            // keep it current.
            CombPosiChanged(null);
            // Assigning the buy and sell price types here runs their setters. Those switch the
            // shared percentage or absolute mode and queue CalcPriceBuyEvery and
            // CalcPriceSellEvery, which return at once because both lists are still empty.
            PriceTypeInit();

            // Both offsets are zeroed through the backing fields, so no further repricing is
            // queued. Both offsets therefore start at 0, whichever price types were restored.
            SetProperty(ref _buyPrice, 0.0);
            SetProperty(ref _sellPrice, 0.0);

            //默认百分比
            OffsetSmallChange = 0.001;
            // Together with the step above, these are the percentage-mode spinner settings (0.001
            // step, 3 digits, "%"). They are applied after PriceTypeInit, so they stand even when
            // the restored price types left absolute mode on.
            OffsetNumberDecimalDigits = 3;
            OffsetUnit = "%";
        }

        /// <summary>
        /// 程序化接口获取账户列表
        /// </summary>
        /// <returns></returns>
        public override void OnSetAccounts(List<AccountItem> templist)
        {
            // A null list leaves Accounts and RealAccounts as they were.
            if (templist == null)
            {
                return;
            }
            // With no order_type setting, or the value 公平交易, accounts keep their incoming order.
            // Any other value gives each account a stored index under AccountLevel.FairTrading and
            // sorts by it.
            string order_type = ConfigCenter.Instance.GetConfigStr(ConfigType.UserConfig, "order_type");
            if (string.IsNullOrEmpty(order_type) || order_type.Equals("公平交易"))
            {
                Accounts = new ObservableCollection<AccountItem>(templist);
            }
            else
            {
                foreach (var o in templist)
                {

                    // The lookup key joins product, exchange group and asset account numbers with
                    // hyphens. For example, product 10, group 3 and account 7 give "10-3-7".
                    var key = o.AccountInfo.ProductNo + "-" + o.AccountInfo.ExchGroupNo + "-" + o.AccountInfo.AssetAccoNo;
                    o.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.FairTrading, 0, key);
                }

                // OrderBy is a stable sort, so accounts that receive the same Index keep their
                // incoming relative order.
                Accounts = new ObservableCollection<AccountItem>(templist.OrderBy(p => p.Index));
            }
            // RealAccounts is a separate list in the incoming order, whether or not Accounts was
            // sorted. StockPosiChanged ignores position updates while it is still null.
            RealAccounts = new List<AccountItem>(templist);
        }

        public override bool AccountSetFilter(AccountData data,List<AccountItem> tempList)
        {
            // An account is kept only if its type is in _accountTypeList (1 or 5). Outside command
            // mode, accounts whose ExterComm_flag is 2 are also dropped, and type 6 is excluded
            // explicitly.
            if (!_accountTypeList.Contains(data.AssetAccount.Type) ||
               (!IsCommand && data.AssetAccount.ExterComm_flag == 2) ||
               data.AssetAccount.Type == 6)//跳过期权账户
                return false;
            return true;
        }

        public override bool GroupSetFilter(AccountGroupData data)
        {
            // Groups of type 2, 4 or 5 are rejected. Every other group type passes.
            if (data.AccountGroupType == 2 || data.AccountGroupType == 4 || data.AccountGroupType == 5)
                return false;
            return true;
        }

        public override void OnAccountChanged()
        {
            // Grid aggregates are recomputed through the shared base helper.
            // OnAccountPosiOrCapitalChanged makes the same call.
            ViewModelBase.UpdateAggregates(gridView, PluginID, this);
        }

        public override void OnAccountGroupChanged(LDAccountGroupInfoModel value, bool isChanged)
        {
            // When value is null, the published args carry only the client type, and GroupID and
            // DetailInfoDatas keep their defaults.
            AccountGroupSelectionChangedEventArgs args = new AccountGroupSelectionChangedEventArgs();
            args.ClientType = _clientType;
            if (value != null)
            {
                args.GroupID = value.GroupID;
                args.DetailInfoDatas = value.DetailInfoDatas;
            }
            // The group change is published first and the current account selection right after
            // it, so listeners receive both, in that order.
            EventAggregator.GetEvent<PubSubEvent<AccountGroupSelectionChangedEventArgs>>().Publish(args);
            PublishSelectedAccounts();
        }

        /// <summary>
        /// Group-list changes need no handling in this view model.
        /// </summary>
        public override void OnAccountGroupsChanged()
        {
        }

        public override void OnAccountPosiOrCapitalChanged()
        {
            // Position or capital changes only refresh the grid aggregates, the same as an account
            // change.
            ViewModelBase.UpdateAggregates(gridView, PluginID, this);
        }
        /// <summary>
        /// 可用账户
        /// </summary>
        private List<int> _accountTypeList = new List<int>() { 1, 5 };

        public override void OnInsertAccount(AccountItem model)
        {
            // Every inserted account gets a selection handler, so each toggle of its IsSelect
            // reaches ItemIsSelectedChanged.
            model.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChanged);
        }

        ///账户选中改变
        ///<param name="sender"></param>
        ///<param name="e"></param> 
        private void ItemIsSelectedChanged(object sender, AccountEventArg e)
        {
            // IsAllSelected is three-state: true when every account is selected, false when none
            // is, and null when some are. With 3 accounts and 2 selected it becomes null. With an
            // empty list the first test compares 0 with 0, so it becomes true.
            if (Accounts.Where(o => o.IsSelect).Count() == Accounts.Count)
            {
                IsAllSelected = true;
            }
            else if (Accounts.Where(o => o.IsSelect).Count() == 0)
            {
                IsAllSelected = false;
            }
            else
                IsAllSelected = null;
            // The selected count is updated before AccountSelectedChanged runs, so handlers of
            // that action see the new total. The selection is then published.
            TotalAccountCount =  Accounts.Where(p => p.IsSelect == true).Count();
            AccountSelectedChanged?.Invoke();
            PublishSelectedAccounts();
        }

        public void PublishSelectedAccounts()
        {
            // The args are tagged with _clientType. When Accounts is null an empty list is
            // published, so subscribers always get a non-null SelectedAccounts.
            AccountsSelectionChangedEventArgs args = new AccountsSelectionChangedEventArgs();
            args.ClientType = _clientType;
            if (Accounts == null)
                args.SelectedAccounts = new List<AccountItem>();
            else
                args.SelectedAccounts =
                    Accounts
                    .Where(o => o.IsSelect)
                    .ToList();

            EventAggregator.GetEvent<PubSubEvent<AccountsSelectionChangedEventArgs>>().Publish(args);
        }

        public override void Subscribed()
        {
            // All three subscriptions are kept until UnSubscribed. The margin event is static, so
            // this instance stays referenced by it until the handler is removed. Position and
            // combination updates use unfiltered subscriptions.
            PosiToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.None, StockPosiChanged);
            AvailableMarginHelper.AvailableMarginUpdate += AvailableMarginHelper_AvailableMarginUpdate;
            CombSubscriToken = PubSubAggregator.DataChangedHelper.Subscribe<CombInfoData>(PubSubAggregator.FilterData.None, CombPosiChanged);
            //订阅持仓改变
        }

        public override void UnSubscribed()
        {
            //取消订阅持仓变化
            DataChangedHelper.Unsubscribe(PosiToken);
            AvailableMarginHelper.AvailableMarginUpdate -= AvailableMarginHelper_AvailableMarginUpdate;
            PubSubAggregator.DataChangedHelper.Unsubscribe(CombSubscriToken);
        }

        private void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {
            if (Accounts != null && Accounts != null)
            {
                foreach (var item in obj)
                {
                    // An update is matched to the first account with the same product, asset
                    // account and exchange group numbers. Updates with no matching account are
                    // skipped.
                    var ck = Accounts.FirstOrDefault(o => o.AccountInfo.ProductNo == item.Product_No && o.AccountInfo.AssetAccoNo == item.AssetAccoNo && o.AccountInfo.ExchGroupNo == item.Exch_group_No);
                    if (ck != null)
                    {
                        // Only the free margin and the maintenance guarantee ratio of the matched
                        // account are overwritten. Other account fields are left as they were.
                        ck.FreeMargin = item.OrderAvailable;
                        ck.MaintainingGuaranteeRatio = item.KeepGuaranteeRatio;
                    }
                }
            }
        }

        /// <summary>
        /// 持仓数据变化处理函数
        /// </summary>
        /// <param name="datas"></param>
        private void StockPosiChanged(DataChangedEventArgs<StockPosiData> datas)
        {
            // Nothing is done for empty notifications, or while RealAccounts is still null because
            // OnSetAccounts has not yet supplied a list.
            if (datas == null || datas.Datas == null || datas.Datas.Count == 0 || RealAccounts == null)
                return;
            // The refresh is queued on the work dispatcher under PluginID, so this handler returns
            // before any row changes.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var data in datas.Datas)
                {
                    //持仓数据处理
                    var pos = SellPositions.FirstOrDefault(p =>
                    {
                        return p.StockCodeNo == data.Code.CodeInfo.CodeNo &&
                            p.Exch_group_No == data.Account.ExchGroup.No &&
                            p.Product_No == data.Account.Product.No &&
                            p.AssetAccoNo == data.Account.AssetAccount.No;
                    });
                    // Each matching row gets the new held quantity, market value and available
                    // quantity. In command mode the available quantity is the command-available
                    // quantity; otherwise it is the order-available quantity.
                    if (pos != null)
                    {
                        //刷新持仓数量
                        pos.Current_qty = data.HoldQty;
                        //指令交易下，刷新指令可用数量
                        pos.Available_qty = IsCommand ? data.CommAvailableQty : data.OrderAvailableQty;
                        //刷新市值
                        pos.Hold_amting = data.MarketValue;
                    }
                }
            });
        }

        /// <summary>
        /// 全选回调
        /// </summary>
        /// <param name="isSelectedAll"></param>
        public override void OnCheckAll(bool? isSelectedAll)
        {
            // This runs the same notifications as a single toggle. It does not recompute
            // IsAllSelected or TotalAccountCount here.
            AccountSelectedChanged?.Invoke();
            PublishSelectedAccounts();
        }

        #region  卖方向

        /// <summary>
        /// 卖出清单数据
        /// </summary>
        private ObservableCollection<SellCommandInfo> sellPositions = new ObservableCollection<SellCommandInfo>();
        /// <summary>
        /// 卖出清单数据
        /// </summary>
        public ObservableCollection<SellCommandInfo> SellPositions
        {
            get
            {
                return sellPositions;
            }
            set
            {
                // Assigning a new collection replaces the binding source only. The caller must
                // attach SellPositions_CollectionChanged to the new instance and call
                // PositionsChanged(false).
                SetProperty(ref sellPositions, value);
            }
        }
        /// <summary>
        /// 买入清单数据
        /// </summary>
        private ObservableCollection<BuyCommandInfo> buyPositions = new ObservableCollection<BuyCommandInfo>();

        /// <summary>
        /// 买入清单数据
        /// </summary>
        public ObservableCollection<BuyCommandInfo> BuyPositions
        {
            get
            {
                return buyPositions;
            }
            set
            {
                // As with the sell list, a new buy collection needs BuyPositions_CollectionChanged
                // attached again and a PositionsChanged(true) call from the caller.
                SetProperty(ref buyPositions, value);
            }
        }

        private Visibility _sellVisiable;
        /// <summary>
        /// 卖的区域显示与隐藏
        /// </summary>
        public Visibility SellVisiable
        {
            get { return _sellVisiable; }
            set
            {
                SetProperty(ref _sellVisiable, value);
            }
        }
        private Visibility _buyVisiable;
        /// <summary>
        /// 买的区域显示与隐藏
        /// </summary>
        public Visibility BuyVisiable
        {
            get { return _buyVisiable; }
            set
            {
                SetProperty(ref _buyVisiable, value);
            }
        }

        private Visibility _targetVisiable;
        /// <summary>
        /// 目标仓位显示隐藏
        /// </summary>
        public Visibility TargetVisiable
        {
            get { return _targetVisiable; }
            set
            {
                SetProperty(ref _targetVisiable, value);
            }
        }
        #endregion

        #region  提交价格类型（买）
        /// <summary>
        /// PriceTypeInit fills this list. The sell list gets the same entries in a separate
        /// collection.
        /// </summary>
        private ObservableCollection<ParamNameValue> _buyPriceTypes = new ObservableCollection<ParamNameValue>();
        /// <summary>
        /// 买入价格类型列表
        /// </summary>
        public ObservableCollection<ParamNameValue> BuyPriceTypes
        {
            get
            {
                return _buyPriceTypes;
            }
            set
            {
                SetProperty(ref _buyPriceTypes, value);
            }
        }
        private ParamNameValue _buyPriceType;
        /// <summary>
        /// 买入价格类型
        /// </summary>
        public ParamNameValue BuyPriceType
        {
            get { return _buyPriceType; }
            set
            {
                // The type is stored first, then the mode is switched. "6" (listed as 限价) and "-1"
                // (market) select absolute mode, with the offset box shown for "6" and hidden for
                // "-1"; every other value selects percentage mode. ByPercentage and
                // ByAbsoluteValue are shared with the sell side, so picking a buy type such as
                // "11" also flips the sell mode and zeros SellPrice, but only the buy rows are
                // repriced.
                SetProperty(ref _buyPriceType, value);
                if (value != null)
                {
                    if (value.ParamValue == "6") //实价
                    {
                        BuyNumShow = Visibility.Visible;
                        ByPercentage = false;
                        ByAbsoluteValue = true;
                        // The zero goes to the backing field, so BuyPrice's own setter and its
                        // extra repricing are skipped. The single CalcPriceBuyEvery call follows.
                        SetProperty(ref _buyPrice, 0.0);
                        CalcPriceBuyEvery();
                    }
                    else if (value.ParamValue == "-1") //市价
                    {
                        BuyNumShow = Visibility.Hidden;
                        ByPercentage = false;
                        ByAbsoluteValue = true;
                        SetProperty(ref _buyPrice, 0.0);
                        CalcPriceBuyEvery();
                    }
                    else
                    {
                        BuyNumShow = Visibility.Visible;
                        ByAbsoluteValue = false;
                        ByPercentage = true;
                        SetProperty(ref _buyPrice, 0.0);
                        CalcPriceBuyEvery();
                    }
                }
            }
        }
        private double _buyPrice;
        /// <summary>
        /// 买入百分比
        /// </summary>
        public double BuyPrice
        {
            get
            {
                return _buyPrice;
            }
            set
            {
                // Every change to the offset reprices all buy rows asynchronously. An offset of 0
                // in percentage mode gives the reference price unchanged.
                SetProperty(ref _buyPrice, value);
                CalcPriceBuyEvery();
            }
        }
        private Visibility _buyNumShow;
        /// <summary>
        /// 百分比显示
        /// </summary>
        public Visibility BuyNumShow
        {
            get
            {
                return _buyNumShow;
            }
            set
            {
                SetProperty(ref _buyNumShow, value);
            }
        }
        #endregion
        #region  提交价格类型（卖）
        private ObservableCollection<ParamNameValue> _sellPriceTypes = new ObservableCollection<ParamNameValue>();
        /// <summary>
        /// 卖出价格类型列表
        /// </summary>
        public ObservableCollection<ParamNameValue> SellPriceTypes
        {
            get
            {
                return _sellPriceTypes;
            }
            set
            {
                SetProperty(ref _sellPriceTypes, value);
            }
        }
        private ParamNameValue _sellPriceType;
        /// <summary>
        /// 卖出价格类型
        /// </summary>
        public ParamNameValue SellPriceType
        {
            get { return _sellPriceType; }
            set
            {
                // This mirrors BuyPriceType. The mode flags are shared, so picking a sell type
                // also flips the buy mode and zeros BuyPrice, but only the sell rows are repriced.
                SetProperty(ref _sellPriceType, value);
                if (value != null)
                {
                    if (value.ParamValue == "6") //实价
                    {
                        SellNumShow = Visibility.Visible;
                        ByPercentage = false;
                        ByAbsoluteValue = true;
                        // The offset is reset through the backing field, so only the following
                        // CalcPriceSellEvery call reprices the rows.
                        SetProperty(ref _sellPrice, 0.0);
                        CalcPriceSellEvery();
                    }
                    else if (value.ParamValue == "-1") //市价
                    {
                        SellNumShow = Visibility.Hidden;
                        ByPercentage = false;
                        ByAbsoluteValue = true;
                        SetProperty(ref _sellPrice, 0.0);
                        CalcPriceSellEvery();
                    }
                    else
                    {
                        SellNumShow = Visibility.Visible;
                        ByAbsoluteValue = false;
                        ByPercentage = true;
                        SetProperty(ref _sellPrice, 0.0);
                        CalcPriceSellEvery();
                    }
                }
            }
        }
        private double _sellPrice;
        /// <summary>
        /// 卖出百分比
        /// </summary>
        public double SellPrice
        {
            get
            {
                return _sellPrice;
            }
            set
            {
                // Each assignment queues a full repricing of the sell rows with the new offset.
                SetProperty(ref _sellPrice, value);
                CalcPriceSellEvery();
            }
        }
        private Visibility _sellNumShow;
        /// <summary>
        /// 百分比显示
        /// </summary>
        public Visibility SellNumShow
        {
            get
            {
                return _sellNumShow;
            }
            set
            {
                SetProperty(ref _sellNumShow, value);
            }
        }
        #endregion
        #region  按绝对值和按百分比
        private bool _byAbsoluteValue;
        /// <summary>
        /// 加减价格按绝对值
        /// </summary>
        public bool ByAbsoluteValue
        {
            get
            {
                return _byAbsoluteValue;
            }
            set
            {
                // When the mode actually changes, both offsets are zeroed. The zeros go to the
                // backing fields, so no repricing is queued from here; the price-type setters
                // queue it after switching modes.
                if (value != _byAbsoluteValue)
                {
                    SetProperty(ref _buyPrice, 0.0);
                    SetProperty(ref _sellPrice, 0.0);
                }

                SetProperty(ref _byAbsoluteValue, value);
                // Only switching this on sets integer spinner settings (step 1, no decimals, no
                // unit). Switching it off leaves the offset settings for ByPercentage to set.
                if (value)
                {
                    OffsetSmallChange = 1;
                    OffsetNumberDecimalDigits = 0;
                    OffsetUnit = "";
                }
            }
        }
        private bool _byPercentage;
        /// <summary>
        /// 加减价格按百分比
        /// </summary>
        public bool ByPercentage
        {
            get
            {
                return _byPercentage;
            }
            set
            {
                // A real change of mode zeros both offsets, so an old percentage is never read as
                // an absolute price, or the reverse.
                if (value != _byPercentage)
                {
                    SetProperty(ref _buyPrice, 0.0);
                    SetProperty(ref _sellPrice, 0.0);
                }

                SetProperty(ref _byPercentage, value);
                // Turning percentage mode on restores the 0.001 step, 3 decimals and "%" unit that
                // the constructor uses.
                if (value)
                {
                    OffsetSmallChange = 0.001;
                    OffsetNumberDecimalDigits = 3;
                    OffsetUnit = "%";
                }
            }
        }
        private double _offsetSmallChange;
        /// <summary>
        /// 输入框点击小三角变化总量
        /// </summary>
        public double OffsetSmallChange
        {
            get
            {
                return _offsetSmallChange;
            }
            set
            {
                // The offset spinners bind to this step. ByAbsoluteValue sets it to 1 and
                // ByPercentage sets it to 0.001.
                SetProperty(ref _offsetSmallChange, value);
            }
        }
        private int _offsetNumberDecimalDigits;
        /// <summary>
        /// 标识点击数字栏小三角时数字的精度
        /// </summary>
        public int OffsetNumberDecimalDigits
        {
            get
            {
                return _offsetNumberDecimalDigits;
            }
            set
            {
                SetProperty(ref _offsetNumberDecimalDigits, value);
            }
        }
        private string _offsetUnit;
        /// <summary>
        /// 界面显示的单位
        /// </summary>
        public string OffsetUnit
        {
            get
            {
                return _offsetUnit;
            }
            set
            {
                SetProperty(ref _offsetUnit, value);
            }
        }
        #endregion

        /// <summary>
        /// The combo box starts hidden until CombPosiChanged runs. That method then sets it to
        /// Visible or Collapsed.
        /// </summary>
        private Visibility _IsComboVisiable = Visibility.Hidden;
        /// <summary>
        /// 组合下拉框是否可见
        /// </summary>
        public Visibility IsComboVisiable
        {
            get { return _IsComboVisiable; }
            set
            {
                SetProperty(ref _IsComboVisiable, value);
            }
        }

        private ObservableCollection<CombInfoData> _ComboInfos = new ObservableCollection<CombInfoData>();
        /// <summary>
        /// 组合下拉
        /// </summary>
        public ObservableCollection<CombInfoData> ComboInfos
        {
            get { return _ComboInfos; }
            set 
            {
                // CombPosiChanged replaces this collection on every combination update, so
                // bindings must follow the property rather than keep the old instance.
                SetProperty(ref _ComboInfos, value);
            }
        }

        private CombInfoData _SelectComboInfo;
        /// <summary>
        /// 当前选择的组合下拉
        /// </summary>
        public CombInfoData SelectComboInfo
        {
            get { return _SelectComboInfo; }
            set 
            {
                // Every assignment, including a repeated one, also pushes the selection to
                // SwitchSelectedDataCenter for this client type and publishes its ComboCode. A
                // null selection is published as a single space.
                SetProperty(ref _SelectComboInfo, value);
                SwitchSelectedDataCenter.GetInstance().SetComboInfoData(_clientType, value);
                EventAggregator.GetEvent<PubSubEvent<SelectSwichComboInfoEventArgs>>().Publish(new SelectSwichComboInfoEventArgs() { ClientType = (int)_clientType,ComboCode = value == null ? " " : value.ComboCode});
            }
        }
        public void CombPosiChanged(DataChangedEventArgs<CombInfoData> combDatas)
        {
            // The current code is remembered so the same combination can be reselected after the
            // list is rebuilt. With nothing selected it is a single space, which matches no entry.
            string combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;
            List<CombInfoData> tempComb = CombInfoDC.Ins.GetCombInfoData();
            // A null result from CombInfoDC gives an empty list rather than a null collection.
            ComboInfos = tempComb != null ? new ObservableCollection<CombInfoData>(tempComb) : new ObservableCollection<CombInfoData>();
            // Visibility is decided before the placeholder is inserted, so Count > 0 means at
            // least one real combination exists and the config switch allows the box.
            IsComboVisiable = ConfigDataCenter.IsComboVisiable && ComboInfos.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            // The placeholder named 无 with IsNull set is inserted first on every rebuild, so the
            // list is never empty and the selection can fall back to it.
            CombInfoData allmodel = new CombInfoData();
            allmodel.CombName = "无";
            allmodel.ComboCode = "无";
            allmodel.IsNull = true;

            // Insertion and reselection run synchronously on the UI dispatcher. If the previous
            // code is gone, for example a removed combination "A01", the first assignment sets
            // null and publishes a space, then the fallback selects the placeholder and publishes
            // again with its code.
            Dispatcher.Invoke(() =>
            {
                ComboInfos.Insert(0, allmodel);
                SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
                if (SelectComboInfo == null)
                    SelectComboInfo = ComboInfos.FirstOrDefault();
            });
        }

        /// <summary>
        /// 设置买卖列表grididview
        /// </summary>
        public void SetRadGridView(string buyGridName, string sellGridName, RadGridView buygrid, RadGridView sellgrid)
        {
            // The grids and names must be set before the custom-column and export commands run,
            // because those commands use these fields. Each grid's saved field layout is applied
            // by its name.
            _buygridView = buygrid;
            _sellgridView = sellgrid;
            _buyGridName = buyGridName;
            _sellGridName = sellGridName;
            GridFieldManager.InitGridField(buyGridName, _buygridView);
            GridFieldManager.InitGridField(sellGridName, _sellgridView);
        }

        private RadGridView _buygridView;
        private RadGridView _sellgridView;
        private string _buyGridName;
        private string _sellGridName;

        /// <summary>
        /// 自定义表头
        /// </summary>
        private ICommand buyCustomColumnsCommand;

        public ICommand BuyCustomColumnsCommand
        {
            get
            {
                // The command is created on first read and cached, so bindings always get the same
                // instance.
                return buyCustomColumnsCommand ?? (buyCustomColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoBuyCustomColumn));
            }
        }

        private void DoBuyCustomColumn()
        {
            // The column dialog is keyed by the fixed name BuySwitchCommandView, not by the buy
            // grid name passed to SetRadGridView.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("BuySwitchCommandView", _buygridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        /// <summary>
        /// 自定义表头
        /// </summary>
        private ICommand sellCustomColumnsCommand;

        public ICommand SellCustomColumnsCommand
        {
            get
            {
                return sellCustomColumnsCommand ?? (sellCustomColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoSellCustomColumn));
            }
        }

        private void DoSellCustomColumn()
        {
            // The sell grid's column dialog uses the fixed key SellSwitchCommandView.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("SellSwitchCommandView", _sellgridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        #region  导出
        /// <summary>
        /// 导出
        /// </summary>
        private ICommand _buyExportDataCommand;

        /// <summary>
        /// 导出
        /// </summary>
        public ICommand BuyExportDataCommand
        {
            get
            {
                return _buyExportDataCommand ?? (_buyExportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(BuyExportData));
            }
        }

        private void BuyExportData()
        {
            // A new export helper is made on each call and is given the buy grid and this view
            // model.
            new GridViewExportHelper().Export(_buygridView, this);
        }

        /// <summary>
        /// 导出
        /// </summary>
        private ICommand _sellExportDataCommand;

        /// <summary>
        /// 导出
        /// </summary>
        public ICommand SellExportDataCommand
        {
            get
            {
                return _sellExportDataCommand ?? (_sellExportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(SellExportData));
            }
        }

        private void SellExportData()
        {
            new GridViewExportHelper().Export(_sellgridView, this);
        }

        /// <summary>
        /// 复制账户数据
        /// </summary>
        public void CopyAccoData()
        {
            // Without a current account there is nothing to copy.
            if (CurrentAccoItem == null)
            {
                return;
            }
            //处理账户匹配
            AccountData acc = AccountDC.Ins.FindAll(o => o.Product.No == CurrentAccoItem.PdNo && o.ExchGroup.No == CurrentAccoItem.ExchGroupNo && o.AssetAccount.No == CurrentAccoItem.AssetAccoNo).FirstOrDefault();
            if (acc == null)
            {
                return;
            }

            // The text is the product code, asset account code and exchange group code joined by
            // "+". For example, codes P1, A2 and G3 give "P1+A2+G3".
            Clipboard.SetText(acc.Product.Code + "+" + acc.AssetAccount.AccoCode + "+" + acc.ExchGroup.Code);
        }
        #endregion

        #region  卖方向操作
        private ICommand sellAddCommand;
        /// <summary>
        /// 单笔位置添加卖出
        /// </summary>
        public ICommand SellAddCommand
        {
            get
            {
                return sellAddCommand ?? (sellAddCommand = new DelegateCommand(AddSell));
            }
        }
        private void AddSell(object obj)
        {
            // The add dialog is built with false here and true in AddBuy. This instance is passed
            // to the dialog as well.
            SwitchListAddBaseViewModel vm = new SwitchListAddBaseViewModel(false, this);

            bool? result = ShowDialog<DlgAddCommandInfoView>(vm);

            // Rows are added only when the dialog returns true. A false or null result discards
            // the dialog's rows.
            if (result == true)
            {
                foreach (var o in vm.SellCommandInfos)
                {
                    // A row counts as a duplicate when an existing row has the dialog's selected
                    // contract code number and the same exchange group, asset account and product.
                    // Duplicates are logged and skipped.
                    var ck = SellPositions.FirstOrDefault(p =>
                   {
                       return p.StockCodeNo == vm.SelectedContractCode.CodeNo && o.Exch_group_No == p.Exch_group_No && o.AssetAccoNo == p.AssetAccoNo && o.Product_No == p.Product_No;
                   });
                    if (ck == null)
                    {
                        var acc = AccountDC.Ins.FastFindFirst(new AccountKey(o.Product_No, o.AssetAccoNo, o.Exch_group_No));
                        // Adding raises CollectionChanged and so PositionsChanged(false) before
                        // the handlers are attached and the ratios below are computed.
                        SellPositions.Add(o);
                        OnInsertSellInfo(o);
                        o.AddEventHandler(OnSellQtyChanged, OnSellParamChanged);
                        // The hold-NAV and cost-share ratios for a new sell row are computed from
                        // the account alone, without a position record.
                        o.CalcHoldNavRatio(acc);
                        o.CalcCostShareRatio(acc);
                        LogHelper.Logger.Debug("调仓计算 增加卖出列表加入列表:"
                                                + o.Product_No + "_" + o.AssetAccoNo + "_" + o.Exch_group_No + ":" + o.Exchange_no + "_" + o.StockCode
                                                + ":" + o.Qty + "_" + o.Price);
                    }
                    else
                    {
                        LogHelper.Logger.Debug("调仓计算 增加卖出列表重复:"
                                                + o.Product_No + "_" + o.AssetAccoNo + "_" + o.Exch_group_No + ":" + o.Exchange_no + "_" + o.StockCode);
                    }
                }
            }
        }

        /// <summary>
        /// This flag makes the method non-reentrant. If writing the linked prices raises the
        /// price-change event again, the nested call returns at once instead of looping.
        /// </summary>
        bool _isSellPriceChanging = false;
        private void SellPriceChange(SellCommandInfo sellinfo)
        {
            if (_isSellPriceChanging)
            {
                return;
            }
            _isSellPriceChanging = true;
            //联动修改，按股票代码
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.TradeOperate, "is_LinkModify", false))
            {
                var sames = SellPositions.Where(x => x.StockCode == sellinfo.StockCode)?.ToList();
                if (sames != null && sames.Count > 0)
                {
                    foreach (var b in sames)
                    {
                        b.Price = sellinfo.Price;
                    }
                }
            }

            //价格改变，持有订单表中对应的价格也要改变
            var lsit = SwitchSelectedDataCenter.GetInstance().GetOrderData(_clientType);
            if (lsit != null && lsit.Count > 0)
            {
                var orderpos = lsit.FirstOrDefault(o => o.Asset_account_No == sellinfo.AssetAccoNo && o.Product_No == sellinfo.Product_No && o.Exch_group_No == sellinfo.Exch_group_No && o.StockCodeNo == sellinfo.StockCodeNo && o.Direction == sellinfo.OrderDir && o.Exchange_no == sellinfo.Exchange_no);
                if (orderpos != null)
                {
                    orderpos.LimitPrice = sellinfo.Price;
                    LogHelper.Logger.Debug("调仓计算 卖出清单价格改变:"
                                                    + orderpos.Product_No + "_" + orderpos.Asset_account_No + "_" + orderpos.Exch_group_No + ":" + orderpos.Exchange_no + "_" + orderpos.StockCode
                                                    + ":" + orderpos.LimitPrice);
                    SwitchSelectedDataCenter.GetInstance().UpdateOrderData(_clientType, 2, orderpos);
                }
            }

            // The guard is cleared only after both the linked rows and the order data are updated.
            _isSellPriceChanging = false;
        }

        private ICommand sellListCommand;
        /// <summary>
        /// 按列表添加
        /// </summary>
        public ICommand SellListCommand
        {
            get
            {
                return sellListCommand ?? (sellListCommand = new DelegateCommand(SellList));
            }
        }
        /// <summary>
        /// 选择列表中的行
        /// </summary>
        /// <param name="obj"></param>
        public void SellList(object obj)
        {
            // CheckVaild requires at least one selected account. Without one the user is alerted
            // and no dialog opens.
            if (!CheckVaild())
            {
                Alert("请选择账户！");
                return;
            }
            // IsAccountGroup is true only when a group is chosen and its GroupID is non-zero. The
            // dialog gets the selected accounts and the sell direction.
            SwtichCreateBaseViewModel vm = new SwtichCreateBaseViewModel(new SwitchInitParam()
            {
                IsAccountGroup = AccountGroupInfo == null ? false : AccountGroupInfo.GroupID != 0,
                Accounts = SelectedAccounts,
                ClientType = _clientType,
                ConfigType = _configType,
                Dir = Direction.SELL, IsCommand = IsCommand
            });
            bool? result = ShowDialog<CreateSellListView>(vm);
            if (result == true)
            {
                // Existing rows need confirmation. Declining keeps the current list. Accepting
                // calls the CleanList hook; the rows themselves are replaced below.
                if (SellPositions.Count > 0)
                {
                    bool? confirm = Confirm("请确定覆盖清单内容");
                    if (confirm != true)
                    {
                        return;
                    }
                    CleanList(false);
                }
                // Generated lists switch the sell side to the "-1" (market) price type. Its setter
                // selects absolute mode and zeros both offsets.
                SellPriceType = SellPriceTypes.FirstOrDefault(o => o.ParamValue == "-1");
                List<CalcPositionInfo> tmpData = vm.GetList();

                var tmpList = new List<SellCommandInfo>();
                foreach (var posi in tmpData)
                {
                    // Rows with a zero or negative computed quantity are only logged. A position
                    // with CalcQty 0 therefore produces no row.
                    if (posi.CalcQty > 0)
                    {
                        // Handlers are attached while the rows are still in a temporary list, so
                        // none of them raises CollectionChanged.
                        SellCommandInfo sellInfo = new SellCommandInfo(posi, IsCommand);
                        sellInfo.AddEventHandler(OnSellQtyChanged, OnSellParamChanged);
                        OnInsertSellInfo(sellInfo);
                        tmpList.Add(sellInfo);
                        LogHelper.Logger.Debug("调仓计算 卖出清单生成列表:"
                                                + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode
                                                + ":" + posi.CalcQty + "_" + posi.Calc_Price);
                    }
                    else
                    {
                        LogHelper.Logger.Debug("调仓计算 卖出清单生成数量<0:"
                                                + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode);
                    }
                }
                // The new collection is assigned on the UI dispatcher. Building it raises no
                // CollectionChanged, so the handler is attached again and PositionsChanged(false)
                // is called explicitly.
                Dispatcher.Invoke(() =>
                {
                    LogHelper.Logger.Debug("调仓计算 卖出清单生成列表" + tmpList.Count);
                    SellPositions = new ObservableCollection<SellCommandInfo>(tmpList);
                    SellPositions.CollectionChanged += SellPositions_CollectionChanged;
                    PositionsChanged(false);
                });

            }
        }
        private ICommand cleanSellCommand;
        /// <summary>
        /// 清单
        /// </summary>
        public ICommand CleanSellCommand
        {
            get
            {
                return cleanSellCommand ?? (cleanSellCommand = new DelegateCommand(CleanSellList));
            }
        }
        private void CleanSellList(object obj)
        {
            LogHelper.Logger.Debug("调仓计算 卖出清单生成列表清除");
            // Clear raises a reset notification, which already calls PositionsChanged(false).
            // CleanList(false) then lets a derived class clear its own sell-side state.
            SellPositions.Clear();
            CleanList(false);
        }

        /// <summary>
        /// The base implementation does nothing. isBuy tells an override which side is being
        /// cleared, and the list builders call it before replacing rows.
        /// </summary>
        public virtual void CleanList(bool isBuy)
        { }
        #endregion

        #region  买方向操作

        private ICommand buyAddCommand;
        /// <summary>
        /// 单笔位置添加买入
        /// </summary>
        public ICommand BuyAddCommand
        {
            get
            {
                return buyAddCommand ?? (buyAddCommand = new DelegateCommand(AddBuy));
            }
        }

        private void AddBuy(object obj)
        {
            // The dialog is built with true for the buy side. Its BuyCommandInfos are read after a
            // true result.
            SwitchListAddBaseViewModel vm = new SwitchListAddBaseViewModel(true, this);

            bool? result = ShowDialog<DlgAddCommandInfoView>(vm);

            if (result == true)
            {
                foreach (var o in vm.BuyCommandInfos)
                {
                    // The duplicate test is the same as for sell rows: the selected contract code
                    // number plus product, asset account and exchange group. Duplicates are only
                    // logged.
                    var ck = BuyPositions.FirstOrDefault(p =>
                    {
                        return p.StockCodeNo == vm.SelectedContractCode.CodeNo && o.Exch_group_No == p.Exch_group_No && o.AssetAccoNo == p.AssetAccoNo && o.Product_No == p.Product_No;
                    });
                    if (ck == null)
                    {
                        // Unlike the sell path, the price hook is attached before the row is
                        // added, so it is in place when CollectionChanged fires.
                        OnInsertBuyInfo(o);
                        BuyPositions.Add(o);
                        o.AddEventHandler(OnBuyQtyChanged, OnBuyParamChanged);
                        var acc = AccountDC.Ins.FastFindFirst(new AccountKey(o.Product_No, o.AssetAccoNo, o.Exch_group_No));
                        // Buy-side ratios also use any existing position in the same code, so an
                        // added buy reflects both the new and the held quantity.
                        var posi = PosiDC.Ins.StockPosi.FastFindFirst(new StockPosiKey(o.Product_No, o.AssetAccoNo, o.Exch_group_No, o.StockCodeNo));
                        o.CalcHoldNavRatio(acc, posi);
                        o.CalcCostShareRatio(acc, posi);
                        LogHelper.Logger.Debug("调仓计算 增加买入列表加入列表:"
                                                + o.Product_No + "_" + o.AssetAccoNo + "_" + o.Exch_group_No + ":" + o.Exchange_no + "_" + o.StockCode
                                                + ":" + o.Qty + "_" + o.Price);
                    }
                    else
                    {
                        LogHelper.Logger.Debug("调仓计算 增加买入列表重复:"
                                           + o.Product_No + "_" + o.AssetAccoNo + "_" + o.Exch_group_No + ":" + o.Exchange_no + "_" + o.StockCode);
                    }
                }
            }
        }
        bool _isBuyPriceChanging = false;
        /// <summary>
        /// This mirrors SellPriceChange over the buy rows. The parameter named sellinfo is the
        /// edited buy row, and the order data update passes 1.
        /// </summary>
        private void BuyPriceChange(BuyCommandInfo sellinfo)
        {
            if (_isBuyPriceChanging)
            {
                return;
            }
            _isBuyPriceChanging = true;
            //联动修改，按股票代码
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.TradeOperate, "is_LinkModify", false))
            {
                // With linked edits on, every buy row sharing the StockCode string takes the
                // edited price, across all accounts.
                var sames = BuyPositions.Where(x => x.StockCode == sellinfo.StockCode)?.ToList();
                if (sames != null && sames.Count > 0)
                {
                    foreach (var b in sames)
                    {
                        b.Price = sellinfo.Price;
                    }
                }
            }

            //价格改变，持有订单表中对应的价格也要改变
            var lsit = SwitchSelectedDataCenter.GetInstance().GetOrderData(_clientType);
            if (lsit != null && lsit.Count > 0)
            {
                var orderpos = lsit.FirstOrDefault(o => o.Asset_account_No == sellinfo.AssetAccoNo && o.Product_No == sellinfo.Product_No && o.Exch_group_No == sellinfo.Exch_group_No && o.StockCodeNo == sellinfo.StockCodeNo && o.Direction == sellinfo.OrderDir && o.Exchange_no == sellinfo.Exchange_no);
                if (orderpos != null)
                {
                    orderpos.LimitPrice = sellinfo.Price;
                    LogHelper.Logger.Debug("调仓计算 买入清单价格改变:"
                                                            + orderpos.Product_No + "_" + orderpos.Asset_account_No + "_" + orderpos.Exch_group_No + ":" + orderpos.Exchange_no + "_" + orderpos.StockCode
                                                            + ":" + orderpos.LimitPrice);
                    SwitchSelectedDataCenter.GetInstance().UpdateOrderData(_clientType, 1, orderpos);
                }
            }
            // The guard is released once the linked buy rows and the matching order entry have
            // been updated.
            _isBuyPriceChanging = false;
        }

        private ICommand buyListCommand;
        /// <summary>
        /// 按列表添加
        /// </summary>
        public ICommand BuyListCommand
        {
            get
            {
                return buyListCommand ?? (buyListCommand = new DelegateCommand(BuyList));
            }
        }
        /// <summary>
        /// 选择列表中的行
        /// </summary>
        /// <param name="obj"></param>
        public void BuyList(object obj)
        {
            if (!CheckVaild())
            {
                Alert("请选择账户！");
                return;
            }
            // The buy-list dialog gets the same setup as the sell list, with the BUY direction and
            // the current command mode.
            SwtichCreateBaseViewModel vm = new SwtichCreateBaseViewModel(new SwitchInitParam()
            {
                IsAccountGroup = AccountGroupInfo == null ? false : AccountGroupInfo.GroupID != 0,
                Accounts = SelectedAccounts,
                ClientType = _clientType,
                ConfigType = _configType,
                Dir = Direction.BUY,
                IsCommand = IsCommand
            });
            bool? result = ShowDialog<CreateBuyListView>(vm);
            if (result == true)
            {
                // As on the sell side, existing buy rows are overwritten only after confirmation,
                // and CleanList(true) runs before the replacement.
                if (BuyPositions.Count > 0)
                {
                    bool? confirm = Confirm("请确定覆盖清单内容");
                    if (confirm != true)
                    {
                        return;
                    }
                    CleanList(true);
                }
                // Generated buy lists default to the "-1" (market) type. Absolute mode and zeroed
                // offsets follow from its setter.
                BuyPriceType = BuyPriceTypes.FirstOrDefault(o => o.ParamValue == "-1");
                List<CalcPositionInfo> tmpData = vm.GetList();

                var tmpList = new List<BuyCommandInfo>();
                foreach (var posi in tmpData)
                {
                    if (posi.CalcQty > 0)
                    {
                        // Buy rows are built from the computed position alone. The sell
                        // constructor also takes the command flag.
                        BuyCommandInfo buyinfo = new BuyCommandInfo(posi);
                        OnInsertBuyInfo(buyinfo);
                        buyinfo.AddEventHandler(OnBuyQtyChanged, OnBuyParamChanged);
                        tmpList.Add(buyinfo);
                        LogHelper.Logger.Debug("调仓计算 买入清单生成列表:"
                                                                + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode
                                                                + ":" + posi.CalcQty + "_" + posi.Calc_Price);
                    }
                    else
                    {
                        LogHelper.Logger.Debug("调仓计算 买入清单生成数量<0:"
                                               + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode);
                    }
                }
                // The buy collection is swapped on the UI dispatcher, its handler is attached
                // again, and PositionsChanged(true) is raised by hand because a new collection
                // raises no change event.
                Dispatcher.Invoke(() =>
                {
                    LogHelper.Logger.Debug("调仓计算 卖出清单生成列表" + tmpList.Count);
                    BuyPositions = new ObservableCollection<BuyCommandInfo>(tmpList);
                    BuyPositions.CollectionChanged += BuyPositions_CollectionChanged;
                    PositionsChanged(true);
                });
            }
        }
        private ICommand cleanBuyCommand;
        /// <summary>
        /// 清单
        /// </summary>
        public ICommand CleanBuyCommand
        {
            get
            {
                return cleanBuyCommand ?? (cleanBuyCommand = new DelegateCommand(CleanBuyList));
            }
        }
        private void CleanBuyList(object obj)
        {
            LogHelper.Logger.Debug("调仓计算 买入清单生成列表清除");
            BuyPositions.Clear();
            CleanList(true);
        }
        #endregion

        #region  买卖方向操作

        private ICommand goalListCommand;
        /// <summary>
        /// 按目标持仓创建
        /// </summary>
        public ICommand GoalListCommand
        {
            get
            {
                return goalListCommand ?? (goalListCommand = new DelegateCommand(AddGoal));
            }
        }

        private void AddGoal(object obj)
        {

            // Building a target list also needs at least one selected account.
            if (!CheckVaild())
            {
                Alert("请选择账户！");
                return;
            }
            SwtichCreateBaseViewModel vm = new SwtichCreateBaseViewModel(new SwitchInitParam()
            {
                IsAccountGroup = AccountGroupInfo == null ? false : AccountGroupInfo.GroupID != 0,
                Accounts = SelectedAccounts,
                ClientType = _clientType,
                ConfigType = _configType,
                Dir = Direction.TARGET,
                IsCommand = IsCommand
            });
            bool? result = ShowDialog<CreateGoalListView>(vm);
            if (result == true)
            {
                // Here both lists are overwritten together, so one confirmation covers both and
                // both CleanList hooks run.
                if (SellPositions.Count > 0 || BuyPositions.Count > 0)
                {
                    bool? confirm = Confirm("请确定覆盖清单内容");
                    if (confirm != true)
                    {
                        return;
                    }
                    CleanList(false);
                    CleanList(true);
                }
                // Both sides switch to the "-1" (market) type. The second assignment runs the
                // shared-mode logic again for the sell side.
                BuyPriceType = BuyPriceTypes.FirstOrDefault(o => o.ParamValue == "-1");
                SellPriceType = SellPriceTypes.FirstOrDefault(o => o.ParamValue == "-1");
                List<CalcPositionInfo> tmpData = vm.GetList();

                var BuytmpList = new List<BuyCommandInfo>();
                var SelltmpList = new List<SellCommandInfo>();
                foreach (var posi in tmpData)
                {
                    // Directions listed in DirectionConst.PositiveDir become buy rows. Every other
                    // direction becomes a sell row.
                    if (DirectionConst.PositiveDir.Contains(posi.Dir))
                    {
                        if (posi.CalcQty > 0)
                        {
                            BuyCommandInfo buyinfo = new BuyCommandInfo(posi);
                            // The clean-other marker is appended only when that option was chosen.
                            // Otherwise an empty string is appended and OtherStr is unchanged.
                            buyinfo.OtherStr += AppendOtherStr(vm);
                            OnInsertBuyInfo(buyinfo);
                            buyinfo.AddEventHandler(OnBuyQtyChanged, OnBuyParamChanged);
                            BuytmpList.Add(buyinfo);
                            LogHelper.Logger.Debug("调仓计算 目标清单生成买入列表:"
                                                                    + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode
                                                                    + ":" + posi.CalcQty + "_" + posi.Calc_Price);
                        }
                        else
                        {
                            LogHelper.Logger.Debug("调仓计算 目标清单生成买入数量<0:"
                                                + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode);
                        }

                    }
                    else
                    {
                        if (posi.CalcQty > 0)
                        {
                            SellCommandInfo sell = new SellCommandInfo(posi, IsCommand);
                            // OnInsertSellInfo attaches the price-change hook, as for the rows
                            // added in the clean-other branch below.
                            sell.OtherStr += AppendOtherStr(vm);
                            sell.AddEventHandler(OnSellQtyChanged, OnSellParamChanged);
                            OnInsertSellInfo(sell);
                            SelltmpList.Add(sell);
                            LogHelper.Logger.Debug("调仓计算 目标清单生成卖出列表:"
                                                                    + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode
                                                                    + ":" + posi.CalcQty + "_" + posi.Calc_Price);
                        }
                        else
                        {
                            LogHelper.Logger.Debug("调仓计算 目标清单生成卖出数量<0:"
                                                + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode);
                        }
                    }
                }

                //处理清除当前篮子的持仓
                if (vm.IsCleanOtherPosi)
                {
                    // The clean-other option adds a sell row for each held position whose code
                    // number appears nowhere in the generated list, in any direction or account,
                    // and that has a positive available quantity. For example, 300 available
                    // shares of a code outside the basket give a sell row of 300.
                    foreach (var posi in vm.PositionInfos)
                    {
                        // In command mode the command-available quantity is used; otherwise the
                        // order-available quantity.
                        double available_qty = IsCommand ? posi.Command_available_qty : posi.Order_available_qty;
                        var isexist = tmpData.FirstOrDefault(o => o.StockCodeNo == posi.StockCodeNo);
                        if (isexist == null && available_qty > 0)
                        {
                            // GetPrice gives the amount's unit price. In command mode it also
                            // writes the floating price back to the position, and that value is
                            // copied into FloatPrice below.
                            double price = GetPrice(posi, IsCommand);
                            var param = vm.GetCalcParam();
                            // The row sells the whole available quantity. Its amount is price
                            // times quantity, for example 10.5 × 300 = 3150. Price is not set
                            // here, and the quantity-type and basket fields come from the dialog's
                            // calculation parameters.
                            SellCommandInfo sell = new SellCommandInfo()
                            {
                                Exch_group_No = posi.Exch_group_No,
                                Product_No = posi.Product_No,
                                AssetAccoNo = posi.AssetAccoNo,
                                Exchange_name = posi.Exch_group_name,
                                Product_Name = posi.Product_Name,
                                AssetAccoName = posi.Asset_account_name,
                                Exchange_no = posi.Exchange_no,
                                Available_qty = available_qty,
                                Current_qty = posi.Current_qty,
                                Hold_amting = posi.Holding_amt,
                                OperatorID = posi.OperatorID,
                                Qty = available_qty,

                                Amt = price * available_qty,
                                StockCode = posi.StockCode,
                                StockCodeNo = posi.StockCodeNo,
                                StockType = posi.Stock_type,
                                StockName = posi.StockName,
                                Last_price = posi.Last_price,
                                Min_Qty = posi.Min_Qty,
                                OrderDir = (int)UserOrderDir.Sell, //因为是按目标卖出 
                                step_price = posi.step_price,
                                FloatPrice = posi.FloatPrice,
                                QtyTypeName = param.QtyTypeName,
                                QtyTypeValue = param.Volume.ToString(),
                                QtyTypeUnit = param.QtyTypeUnit,
                                AllotType = param.AllotType,
                                BasketName = param.BasketName
                            };
                            // Rows added by the clean-other branch always get the marker, since
                            // this branch runs only when IsCleanOtherPosi is true.
                            sell.OtherStr += AppendOtherStr(vm);
                            sell.AddEventHandler(OnSellQtyChanged, OnSellParamChanged);
                            OnInsertSellInfo(sell);
                            SelltmpList.Add(sell);
                            LogHelper.Logger.Debug("调仓计算 目标清单生成清持仓卖出列表:"
                                                + sell.Product_No + "_" + sell.AssetAccoNo + "_" + sell.Exch_group_No + ":" + sell.Exchange_no + "_" + sell.StockCode
                                                + ":" + sell.Qty + "_" + sell.Price);
                        }
                    }
                }


                // Both collections are replaced on the UI dispatcher and their handlers attached
                // again. PositionsChanged runs for buy, then sell.
                Dispatcher.Invoke(() =>
                {
                    LogHelper.Logger.Debug("调仓计算 目标清单生成列表,卖出:" + SelltmpList.Count + ",买入:" + BuytmpList.Count);
                    BuyPositions = new ObservableCollection<BuyCommandInfo>(BuytmpList);
                    SellPositions = new ObservableCollection<SellCommandInfo>(SelltmpList);
                    BuyPositions.CollectionChanged += BuyPositions_CollectionChanged;
                    SellPositions.CollectionChanged += SellPositions_CollectionChanged;
                    PositionsChanged(true);
                    PositionsChanged(false);
                });
            }
        }

        /// <summary>
        /// The marker is returned only when the dialog asked to clear positions outside the basket.
        /// Callers append it with +=, keeping any OtherStr already set.
        /// </summary>
        private string AppendOtherStr(SwtichCreateBaseViewModel vm)
        {
            if (!vm.IsCleanOtherPosi)
                return string.Empty;

            return "清仓非本篮子的股票持仓";
        }

        private ICommand importListCommand;
        /// <summary>
        /// 数据导入
        /// </summary>
        public ICommand ImportListCommand
        {
            get
            {
                return importListCommand ?? (importListCommand = new DelegateCommand(AddImport));
            }
        }

        private void AddImport(object obj)
        {

            // Import does not check the account selection first. The imported rows select their
            // own accounts below.
            SwtichCreateBaseViewModel vm = new SwtichCreateBaseViewModel(new SwitchInitParam() { IsAccountGroup = AccountGroupInfo == null ? false : AccountGroupInfo.GroupID != 0, Accounts = SelectedAccounts, ClientType = _clientType, ConfigType = _configType, Dir = Direction.TARGET, IsCommand = IsCommand });
            bool? result = ShowDialog<CreateImportListView>(vm);
            if (result == true)
            {
                if (SellPositions.Count > 0 || BuyPositions.Count > 0)
                {
                    bool? confirm = Confirm("请确定覆盖清单内容");
                    if (confirm != true)
                    {
                        return;
                    }
                    CleanList(false);
                    CleanList(true);
                }
                // Imported lists switch both sides to "6" (listed as 限价). This selects absolute
                // mode with the offset box shown.
                BuyPriceType = BuyPriceTypes.FirstOrDefault(o => o.ParamValue == "6");
                SellPriceType = SellPriceTypes.FirstOrDefault(o => o.ParamValue == "6");
                List<CalcPositionInfo> tmpData = vm.GetList();

                var BuytmpList = new List<BuyCommandInfo>();
                var SelltmpList = new List<SellCommandInfo>();
                foreach (var posi in tmpData)
                {
                    // The account of each imported row is marked selected if it is in Accounts.
                    // Rows whose account is absent are still imported.
                    var acc = Accounts.FirstOrDefault(o => o.PdNo == posi.Product_No && o.ExchGroupNo == posi.Exch_group_No && o.AssetAccoNo == posi.AssetAccoNo);
                    if (acc != null)
                    {
                        acc.IsSelect = true;
                    }
                    if (DirectionConst.PositiveDir.Contains(posi.Dir))
                    {
                        if (posi.CalcQty > 0)
                        {
                            BuyCommandInfo buyinfo = new BuyCommandInfo(posi);
                            buyinfo.AddEventHandler(OnBuyQtyChanged, OnBuyParamChanged);
                            OnInsertBuyInfo(buyinfo);
                            BuytmpList.Add(buyinfo);
                            LogHelper.Logger.Debug("调仓计算 导入清单生成买入列表:"
                                                        + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode + "_" + posi.Dir
                                                        + ":" + posi.CalcQty + "_" + posi.Calc_Price);
                        }
                        else
                        {
                            LogHelper.Logger.Debug("调仓计算 导入清单生成买入数量<0:"
                                                + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode);
                        }

                    }
                    else
                    {
                        if (posi.CalcQty > 0)
                        {
                            SellCommandInfo sellInfo = new SellCommandInfo(posi, IsCommand);
                            sellInfo.AddEventHandler(OnSellQtyChanged, OnSellParamChanged);
                            OnInsertSellInfo(sellInfo);
                            SelltmpList.Add(sellInfo);
                            LogHelper.Logger.Debug("调仓计算 导入清单生成卖出列表:"
                                                        + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode + "_" + posi.Dir
                                                        + ":" + posi.CalcQty + "_" + posi.Calc_Price);
                        }
                        else
                        {
                            LogHelper.Logger.Debug("调仓计算 导入清单生成卖出数量<0:"
                                                + posi.Product_No + "_" + posi.AssetAccoNo + "_" + posi.Exch_group_No + ":" + posi.Exchange_no + "_" + posi.StockCode);
                        }
                    }
                }


                // The swap follows the same order as the other builders: new collections, handlers
                // attached again, then PositionsChanged for buy and sell.
                Dispatcher.Invoke(() =>
                {
                    LogHelper.Logger.Debug("调仓计算 导入清单生成列表,卖出:" + SelltmpList.Count + ",买入:" + BuytmpList.Count);
                    BuyPositions = new ObservableCollection<BuyCommandInfo>(BuytmpList);
                    SellPositions = new ObservableCollection<SellCommandInfo>(SelltmpList);
                    SellPositions.CollectionChanged += SellPositions_CollectionChanged;
                    BuyPositions.CollectionChanged += BuyPositions_CollectionChanged;
                    PositionsChanged(true);
                    PositionsChanged(false);
                });
            }
        }

        private ICommand changeListCommand;
        /// <summary>
        /// 换票清单
        /// </summary>
        public ICommand ChangeListCommand
        {
            get
            {
                return changeListCommand ?? (changeListCommand = new DelegateCommand(ChangeList));
            }
        }

        /// <summary>
        /// 换票清单
        /// </summary>
        public void ChangeList(object obj)
        {
            // A change list also needs a selected account. Its dialog gets no account-group flag
            // and no direction.
            if (!CheckVaild())
            {
                Alert("请选择账户！");
                return;
            }
            SwitchCreateChangeListViewModel vm = new SwitchCreateChangeListViewModel(new SwitchInitParam()
            {
                Accounts = SelectedAccounts,
                ClientType = _clientType,
                ConfigType = _configType,
                IsCommand = IsCommand
            });
            bool? result = ShowDialog<CreateChangeListView>(vm);
            if (result == true)
            {
                if (SellPositions.Count > 0 || BuyPositions.Count > 0)
                {
                    bool? confirm = Confirm("请确定覆盖清单内容");
                    if (confirm != true)
                    {
                        return;
                    }
                    CleanList(false);
                    CleanList(true);
                }

                // "-6" is not one of the values built in PriceTypeInit, so no entry matches; the
                // current price types are kept and the rows are not re-priced.
                var buyPriceType = BuyPriceTypes.FirstOrDefault(o => o.ParamValue == "-6");
                if (buyPriceType != null)
                    BuyPriceType = buyPriceType;
                var sellPriceType = SellPriceTypes.FirstOrDefault(o => o.ParamValue == "-6");
                if (sellPriceType != null)
                    SellPriceType = sellPriceType;
                // Each entry pairs one position to sell with one or more stocks to buy in the same
                // account.
                List<CalcChangePosiInfo> lstchanges = vm.GetList();

                List<BuyCommandInfo> BuytmpList = new List<BuyCommandInfo>();
                List<SellCommandInfo> SelltmpList = new List<SellCommandInfo>();

                foreach (var changePosi in lstchanges)
                {
                    // An entry yields rows only when both its buy total and its sell quantity
                    // reach 0.000001. Otherwise it is logged and skipped.
                    if (changePosi.BuyQtyTotal < 0.000001 || changePosi.CalcQty < 0.000001)
                    {
                        LogHelper.Logger.Debug("调仓计算 换票清单生成卖出数量<0或买入数量<0:"
                                                + changePosi.Product_No + "_" + changePosi.AssetAccoNo + "_" + changePosi.Exch_group_No + ":" + changePosi.Exchange_no + "_" + changePosi.StockCode);
                        continue;
                    }
                    // The account is looked up once per entry and shared by all its buy rows and
                    // its sell row.
                    var acc = AccountDC.Ins.FastFindFirst(new AccountKey(changePosi.Product_No, changePosi.AssetAccoNo, changePosi.Exch_group_No));
                    if (changePosi.BuyQtyTotal > 0.000001)
                    {
                        // One buy row is made per buy stock. Rows are skipped when the account or
                        // exchange group is missing or its NavAsset is below 0.000001, which also
                        // keeps the NAVRatio division off a zero divisor.
                        foreach (var buyinfo in changePosi.BuyInfos)
                        {
                            // The position lookup uses the buy stock's code number, so Current_qty
                            // and NAVRatio include shares of that stock already held.
                            var posi = PosiDC.Ins.StockPosi.FastFindFirst(new StockPosiKey(changePosi.Product_No, changePosi.AssetAccoNo, changePosi.Exch_group_No, buyinfo.BuyStockCodeInfo.StockCodeNo));
                            if (acc == null || acc.ExchGroup == null || acc.ExchGroup.NavAsset < 0.000001)
                                continue;

                            // NAVRatio is last price × (buy quantity + held quantity) / NavAsset.
                            // For example, 10 × (1000 + 500) / 1,500,000 = 0.01. Amt uses the
                            // floating price, and Price is not set in the initializer.
                            BuyCommandInfo buy = new BuyCommandInfo()
                            {
                                Product_No = changePosi.Product_No,
                                OrderDir = changePosi.Dir,
                                Product_Name = changePosi.Product_Name,
                                AssetAccoNo = changePosi.AssetAccoNo,
                                AssetAccoName = changePosi.Asset_account_name,
                                Exch_group_No = changePosi.Exch_group_No,
                                ExchGroupName = changePosi.Exch_group_name,
                                Exchange_no = buyinfo.BuyStockCodeInfo.Exchange_no,
                                Current_qty = posi == null ? 0 : posi.HoldQty,
                                OperatorID = changePosi.OperatorID,
                                Qty = buyinfo.BuyQty,
                                StockCode = buyinfo.BuyStockCodeInfo.StockCode,
                                StockCodeNo = buyinfo.BuyStockCodeInfo.StockCodeNo,
                                StockType = buyinfo.BuyStockCodeInfo.StockType,
                                StockName = buyinfo.BuyStockCodeInfo.StockName,
                                Last_price = buyinfo.BuyLastPrice,
                                Amt = buyinfo.BuyFloatPrice * buyinfo.BuyQty,
                                Min_Qty = (int)buyinfo.BuyStockCodeInfo.MinQty,
                                step_price = (float)buyinfo.BuyStockCodeInfo.Step_price,
                                FloatPrice = buyinfo.BuyFloatPrice,
                                QtyTypeName = changePosi.QtyTypeName,
                                QtyTypeUnit = changePosi.QtyTypeUnit,
                                QtyTypeValue = changePosi.QtyTypeValue,
                                AllotType = changePosi.AllotType,
                                ProductNAV = changePosi.ProductNAV,
                                PositionQty = changePosi.PositionQty,
                                Availableamt = changePosi.Availableamt,
                                OtherStr = changePosi.OtherStr,
                                BasketName = changePosi.BasketName,
                                NAVRatio = buyinfo.BuyLastPrice * (buyinfo.BuyQty + (posi == null ? 0 : posi.HoldQty)) / acc.ExchGroup.NavAsset,
                            };
                            buy.AddEventHandler(OnBuyQtyChanged, OnBuyParamChanged);
                            // The ratio is computed again from the account and position after the
                            // initializer sets NAVRatio, so the row's own calculation gives the
                            // final value.
                            buy.CalcHoldNavRatio(acc, posi);
                            OnInsertBuyInfo(buy);
                            BuytmpList.Add(buy);
                            LogHelper.Logger.Debug("调仓计算 换票清单生成买入列表:"
                                                        + changePosi.Product_No + "_" + changePosi.AssetAccoNo + "_" + changePosi.Exch_group_No + ":" + changePosi.Exchange_no + "_" + changePosi.StockCode + "_" + buy.OrderDir
                                                        + ":" + changePosi.CalcQty + "_" + changePosi.Calc_Price);
                        }
                    }
                    if (changePosi.CalcQty > 0.000001)
                    {
                        // Each entry gives one sell row for its own stock. Price comes from
                        // LimtPrice, and Amt is the floating price times the quantity, for example
                        // 12.5 × 800 = 10000.
                        SellCommandInfo sell = new SellCommandInfo()
                        {
                            Product_No = changePosi.Product_No,
                            Product_Name = changePosi.Product_Name,
                            AssetAccoNo = changePosi.AssetAccoNo,
                            AssetAccoName = changePosi.Asset_account_name,
                            Exch_group_No = changePosi.Exch_group_No,
                            ExchGroupName = changePosi.Exch_group_name,
                            Exchange_no = changePosi.Exchange_no,
                            Available_qty = IsCommand ? changePosi.Command_available_qty : changePosi.Order_available_qty,
                            Current_qty = changePosi.Current_qty,
                            Hold_amting = changePosi.Holding_amt,
                            OperatorID = changePosi.OperatorID,
                            OrderDir = (int)UserOrderDir.Sell,
                            Price = changePosi.LimtPrice,
                            Qty = changePosi.CalcQty,
                            Amt = changePosi.FloatPrice * changePosi.CalcQty,
                            StockCode = changePosi.StockCode,
                            StockCodeNo = changePosi.StockCodeNo,
                            StockType = changePosi.Stock_type,
                            StockName = changePosi.StockName,
                            Last_price = changePosi.Last_price,
                            Min_Qty = changePosi.Min_Qty,
                            step_price = changePosi.step_price,
                            FloatPrice = changePosi.FloatPrice,
                            QtyTypeName = changePosi.QtyTypeName,
                            QtyTypeUnit = changePosi.QtyTypeUnit,
                            QtyTypeValue = changePosi.QtyTypeValue,
                            AllotType = changePosi.AllotType,
                            ProductNAV = changePosi.ProductNAV,
                            PositionQty = changePosi.PositionQty,
                            Availableamt = changePosi.Availableamt,
                            OtherStr = changePosi.OtherStr,
                            BasketName = changePosi.BasketName
                        };
                        sell.AddEventHandler(OnSellQtyChanged, OnSellParamChanged);
                        // The sell row's hold ratio is computed from the account alone.
                        sell.CalcHoldNavRatio(acc);
                        OnInsertSellInfo(sell);
                        SelltmpList.Add(sell);
                        LogHelper.Logger.Debug("调仓计算 换票清单生成卖出列表:"
                                                        + changePosi.Product_No + "_" + changePosi.AssetAccoNo + "_" + changePosi.Exch_group_No + ":" + changePosi.Exchange_no + "_" + changePosi.StockCode + "_" + sell.OrderDir
                                                        + ":" + changePosi.CalcQty + "_" + changePosi.Calc_Price);
                    }
                }


                // Both lists are replaced together on the UI dispatcher, with handlers attached
                // again and PositionsChanged run for each side.
                Dispatcher.Invoke(() =>
                {
                    LogHelper.Logger.Debug("调仓计算 换票清单生成列表,卖出:" + SelltmpList.Count + ",买入:" + BuytmpList.Count);
                    BuyPositions = new ObservableCollection<BuyCommandInfo>(BuytmpList);
                    SellPositions = new ObservableCollection<SellCommandInfo>(SelltmpList);
                    BuyPositions.CollectionChanged += BuyPositions_CollectionChanged;
                    SellPositions.CollectionChanged += SellPositions_CollectionChanged;
                    PositionsChanged(true);
                    PositionsChanged(false);
                });
            }
        }
        #endregion
        private bool CheckVaild()
        {
            // A null or empty account list counts as no selection.
            if (Accounts == null || Accounts.Count == 0)
            {
                return false;
            }
            // At least one account must have IsSelect set for the list builders to go on.
            if (Accounts.Where(p => p.IsSelect).Count() == 0)
            {
                return false;
            }
            return true;
        }

        protected virtual void OnInsertBuyInfo(BuyCommandInfo Info)
        {
            // An override that does not call this base method leaves the row without price
            // propagation to linked rows and order data.
            Info.OnPriceChangeEvent += BuyPriceChange;
        }

        protected virtual void OnInsertSellInfo(SellCommandInfo Info)
        {
            // Every sell-row builder calls this hook, so every sell row gets price propagation
            // through SellPriceChange.
            Info.OnPriceChangeEvent += SellPriceChange;
        }

        /// <summary>
        /// 持仓改变
        /// </summary>
        /// <param name="IsBuy"></param>
        public virtual void PositionsChanged(bool IsBuy)
        {
            // This forwards which side changed to whoever set PositionsChangedAction. With no
            // action set, nothing happens.
            PositionsChangedAction?.Invoke(IsBuy);
        }
        /// <summary>
        /// This is a plain delegate field, so assigning it replaces any earlier handler instead of
        /// adding one.
        /// </summary>
        public Action<bool> PositionsChangedAction;

        private void SellPositions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the current sell collection, Add and Clear included, is reported as a
            // sell-side change.
            PositionsChanged(false);
        }

        private void BuyPositions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the current buy collection is reported as a buy-side change.
            PositionsChanged(true);
        }

        #region  数量价格由外部改变
        private void OnSellQtyChanged(object sender, double e)
        {
            // The hold-NAV ratio of a sell row is recomputed from its account whenever its
            // quantity changes. The change is then logged and passed to the virtual per-row hook.
            var item = sender as SellCommandInfo;
            if (item != null)
            {
                var account = AccountDC.Ins.FastFindFirst(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No));
                item.CalcHoldNavRatio(account);
            }
            LogHelper.Logger.Debug("调仓计算 卖出数量改变:"
                                                + item.Product_No + "_" + item.AssetAccoNo + "_" + item.Exch_group_No + ":" + item.Exchange_no + "_" + item.StockCode + "_" + item.OrderDir
                                                + ":" + item.Qty + "_" + item.Price);
            OnSellQtyChanged(item);
        }
        private void OnBuyQtyChanged(object sender, double e)
        {
            BuyCommandInfo item = sender as BuyCommandInfo;
            // The account is looked up before the null test. The ratio is recomputed only when
            // both the row and the account exist, and it includes the held position in the same
            // code.
            var account = AccountDC.Ins.FastFindFirst(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No));
            if (item != null && account != null)
            {
                var posi = PosiDC.Ins.StockPosi.FastFindFirst(new StockPosiKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No, item.StockCodeNo));
                item.CalcHoldNavRatio(account, posi);
            }
            LogHelper.Logger.Debug("调仓计算 买入数量改变:"
                                                    + item.Product_No + "_" + item.AssetAccoNo + "_" + item.Exch_group_No + ":" + item.Exchange_no + "_" + item.StockCode + "_" + item.OrderDir
                                                    + ":" + item.Qty + "_" + item.Price);
            // The virtual hook runs after the ratio is updated, so an override reads the new
            // ratio.
            OnBuyQtyChanged(item);
        }
        /// <summary>
        /// 买入数量变化
        /// </summary>
        /// <param name="sender"></param>
        protected virtual void OnBuyQtyChanged(BuyCommandInfo sender)
        {
        }
        /// <summary>
        /// 卖出数量变化
        /// </summary>
        /// <param name="sender"></param>
        protected virtual void OnSellQtyChanged(SellCommandInfo sender)
        {
        }
        private void OnSellParamChanged(object sender, double e)
        {
            SellCommandInfo item = sender as SellCommandInfo;
            if (item != null)
            {
                // A change to a row's parameters makes the shared model recompute that row's
                // quantity from its hold ratio.
                Model.CalcQtyByHoldRatio(item);
            }
        }
        private void OnBuyParamChanged(object sender, double e)
        {
            BuyCommandInfo item = sender as BuyCommandInfo;
            if (item != null)
            {
                // Buy rows go through the same model call as sell rows.
                Model.CalcQtyByHoldRatio(item);
            }
        }
        #endregion
        /// <summary>
        /// 获取价格
        /// </summary>
        public double GetPrice(CalcPositionInfo posi, bool isCommand)
        {
            // The reference price is the latest price divided by PriceUnit, or the previous close
            // when the latest is below 0.000001. For example, NewPrice 0, PrevClose 10500 and
            // PriceUnit 1000 give 10.5. Without a quotation it stays 0.
            double price = 0, combottomprice = 0;
            QuotationData quotation = QuotationDataCenter.Instance.GetLastQuotation(posi.StockCodeNo, posi.Exchange_no, posi.StockCode);

            if (quotation != null)
            {
                combottomprice = (double)quotation.stockData.NewPrice / (double)quotation.stockData.PriceUnit;
                if (combottomprice < 0.000001)
                {
                    combottomprice = (double)quotation.stockData.PrevClose / (double)quotation.stockData.PriceUnit;
                }
            }

            // In command mode the floating price is the reference price × (1 + the product's
            // CommNoLimitPriceRatio), for example 10.5 × 1.02 = 10.71. It is stored on the
            // position and returned. Without a quotation the position's existing FloatPrice is
            // returned. Outside command mode the reference price itself is returned.
            if (isCommand)//client_flag:2554
            {
                var account = AccountDC.Ins.FastFindFirst(new AccountKey(posi.Product_No, posi.AssetAccoNo, posi.Exch_group_No));
                if (quotation != null)//price类型为以浮动百分比计算
                {
                    double floatPrice = combottomprice * (1 + account.Product.CommNoLimitPriceRatio);
                    if (quotation != null)

                    {
                        // For stock types outside 21–45, the floating price is clamped to the
                        // scaled up and down limits, and only when those limits are positive.
                        if (posi.Stock_type < 21 || posi.Stock_type > 45)
                        {
                            if (floatPrice > (double)quotation.stockData.UpPrice / (double)quotation.stockData.PriceUnit && quotation.stockData.UpPrice > 0)
                            {
                                floatPrice = (double)quotation.stockData.UpPrice / (double)quotation.stockData.PriceUnit;
                            }
                            if (floatPrice < (double)quotation.stockData.DownPrice / (double)quotation.stockData.PriceUnit && quotation.stockData.DownPrice > 0)
                            {
                                floatPrice = (double)quotation.stockData.DownPrice / (double)quotation.stockData.PriceUnit;
                            }
                        }
                    }
                    posi.FloatPrice = floatPrice;
                }
                price = posi.FloatPrice;
            }
            else
            {
                price = combottomprice;
            }
            return price;
        }
        /// <summary>
        /// 重算
        /// </summary>
        public override void DoReCalc()
        {
            // Recalculation reuses the selection-changed action, so its handler redoes the work.
            AccountSelectedChanged?.Invoke();
        }

        private void PriceTypeInit()
        {
            // Both the buy and the sell collections are built from these same 17 entries, so the
            // two lists share the ParamNameValue objects.
            List<ParamNameValue> lstpriceType = new List<ParamNameValue>();
            lstpriceType.Add(new ParamNameValue("市价", "-1"));
            lstpriceType.Add(new ParamNameValue("最新价", "0"));
            lstpriceType.Add(new ParamNameValue("均价", "1"));
            lstpriceType.Add(new ParamNameValue("昨收盘", "2"));
            lstpriceType.Add(new ParamNameValue("价格上限", "3"));
            lstpriceType.Add(new ParamNameValue("价格下限", "4"));
            lstpriceType.Add(new ParamNameValue("卖五价", "25"));
            lstpriceType.Add(new ParamNameValue("卖四价", "24"));
            lstpriceType.Add(new ParamNameValue("卖三价", "23"));
            lstpriceType.Add(new ParamNameValue("卖二价", "22"));
            lstpriceType.Add(new ParamNameValue("卖一价", "21"));
            lstpriceType.Add(new ParamNameValue("买一价", "11"));
            lstpriceType.Add(new ParamNameValue("买二价", "12"));
            lstpriceType.Add(new ParamNameValue("买三价", "13"));
            lstpriceType.Add(new ParamNameValue("买四价", "14"));
            lstpriceType.Add(new ParamNameValue("买五价", "15"));
            lstpriceType.Add(new ParamNameValue("限价", "6"));

            BuyPriceTypes = new ObservableCollection<ParamNameValue>(lstpriceType);
            // The buy type saved under _configType is restored when its value is in the list.
            // Otherwise the first entry, "-1" (market), is used.
            var strValue = ConfigCenter.Instance.GetConfigStr(_configType, "buy_price_type");
            if (!string.IsNullOrEmpty(strValue))
            {
                //根据上次调仓计算选择的买入价格寻找对应的下来选项
                var priceType = BuyPriceTypes.FirstOrDefault(p => p.ParamValue == strValue);
                if (priceType != null)
                    BuyPriceType = priceType;
            }
            if (BuyPriceType == null)
            {
                BuyPriceType = BuyPriceTypes.FirstOrDefault();
            }

            // The sell type is restored last, so it decides the final shared mode. For example, a
            // saved buy "11" and sell "6" end in absolute mode.
            SellPriceTypes = new ObservableCollection<ParamNameValue>(lstpriceType);
            var sell_strValue = ConfigCenter.Instance.GetConfigStr(_configType, "sell_price_type");
            if (!string.IsNullOrEmpty(sell_strValue))
            {
                //根据上次调仓计算选择的卖出价格寻找对应的下来选项
                var priceType = SellPriceTypes.FirstOrDefault(p => p.ParamValue == sell_strValue);
                if (priceType != null)
                    SellPriceType = priceType;
            }
            if (SellPriceType == null)
            {
                SellPriceType = SellPriceTypes.FirstOrDefault();
            }
        }

        /// <summary>
        /// 根据百分比自动计算价格(买入)
        /// </summary>
        private void CalcPriceBuyEvery()
        {
            // The work runs later on the work dispatcher and reads BuyPositions at that time, so
            // it prices whatever collection is current then.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (BuyPositions == null)
                {
                    return;
                }
                if (BuyPositions.Count <= 0)
                {
                    return;
                }

                // In percentage mode each row's price is the quoted price for the chosen type × (1
                // + BuyPrice / 100). For example, 10.00 and 1.234 give 10.1234, rounded to the
                // row's Precision (2 gives 10.12). Rows with no quotation keep their price.
                if (ByPercentage)
                {
                    LogHelper.Logger.Info("调仓指令 批量修改买入价格为" + BuyPriceType.ParamName + " " + (BuyPrice / 100));
                    // The offset is read once, so every row in this pass uses the same value even
                    // if BuyPrice changes meanwhile.
                    double rate = BuyPrice;

                    // Rows are processed in parallel on worker threads. Each price is written
                    // through a synchronous Dispatcher.Invoke, so the assignment itself happens on
                    // the UI thread.
                    BuyPositions.AsParallel().ForAll(buyPosition =>
                    {
                        QuotationData q_data = DC.QuotationDC.Instance.GetQuotationData(buyPosition.StockCodeNo);
                        if (q_data != null)
                        {
                            //原始价格
                            double org_price = ContractCodeCenter.GetOrgQutationPriceByPriceType(Int32.Parse(BuyPriceType.ParamValue), q_data.stockData);

                            double price_res = org_price * (1 + (rate / 100));
                            int precision = buyPosition.Precision;

                            Dispatcher.Invoke(() =>
                            {
                                buyPosition.Price = Math.Round(price_res, precision, MidpointRounding.AwayFromZero);
                            });
                        }
                    });
                }
                else
                {
                    // In absolute mode every buy row's price becomes BuyPrice itself, rounded to
                    // its precision. Just after a switch to "6" or "-1" the offset is 0, so rows
                    // are set to 0.
                    LogHelper.Logger.Info("调仓指令 批量修改买入价格为" + BuyPriceType.ParamName + " " + BuyPrice);
                    double bprice = BuyPrice;
                    BuyPositions.AsParallel().ForAll(buyPosition =>
                    {
                        int precision = buyPosition.Precision;
                        Dispatcher.Invoke(() =>
                        {
                            buyPosition.Price = Math.Round(bprice, precision, MidpointRounding.AwayFromZero); ;
                        });
                    });
                }
            });
        }

        /// <summary>
        /// 根据百分比自动计算价格(卖出)
        /// </summary>
        private void CalcPriceSellEvery()
        {
            // Sell repricing runs on the work dispatcher and reads SellPositions when it runs, not
            // when it is queued.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (SellPositions == null)
                {
                    return;
                }
                if (SellPositions.Count <= 0)
                {
                    return;
                }
                // The percentage rule matches the buy side: for example, a sell-one price of 20.00
                // with SellPrice -0.5 gives 19.90, rounded away from zero to the row's precision.
                if (ByPercentage)
                {
                    LogHelper.Logger.Info("调仓指令 批量修改卖出价格为" + SellPriceType.ParamName + " " + (SellPrice / 100));
                    double rate = SellPrice;
                    SellPositions.AsParallel().ForAll(sellPosition =>
                    {
                        //原始价格
                        QuotationData q_data = DC.QuotationDC.Instance.GetQuotationData(sellPosition.StockCodeNo);
                        if (q_data != null)
                        {
                            double org_price = ContractCodeCenter.GetOrgQutationPriceByPriceType(Int32.Parse(SellPriceType.ParamValue), q_data.stockData);
                            double price_res = org_price * (1 + (rate / 100));

                            int precision = sellPosition.Precision;
                            Dispatcher.Invoke(() =>
                            {
                                sellPosition.Price = Math.Round(price_res, precision, MidpointRounding.AwayFromZero);
                            });
                        }
                    });
                }
                else
                {
                    // In absolute mode every sell row gets the same price, SellPrice rounded to
                    // that row's precision. Rows with different precisions can therefore differ.
                    LogHelper.Logger.Info("调仓指令 批量修改卖出价格为" + SellPriceType.ParamName + " " + SellPrice);
                    double sprice = SellPrice;
                    SellPositions.AsParallel().ForAll(sellPosition =>
                    {
                        int precision = sellPosition.Precision;
                        Dispatcher.Invoke(() =>
                        {
                            sellPosition.Price = Math.Round(sprice, precision, MidpointRounding.AwayFromZero);
                        });
                    });
                }
            });
        }
    }
}
