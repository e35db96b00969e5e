/*
 * Backs a bond (现券) command-entry window. The user picks an account, a security, a direction, a
 * price and either a quantity in 张 or an amount in 元, and the model sends a command request,
 * optionally after a risk trial calculation. The constructor subscribes to data-center events for
 * bond codes, positions, stock groups and accounts, and to Prism pub-sub events; UnInit removes
 * the same handlers and saves the settings template. Price, AllAMT and Volume setters feed each
 * other, OrderAMT and CaclCommInfo, so the derived amount and quantity follow every edit.
 * EnableCount comes from cached positions and accounts, or, when
 * TradeUpdateWayDataCenter.getBoolUpdateWay() is true, from fresh queries started by
 * QueryPositionAndAvailiable.
 */
namespace WELVAVEX.Client.BondCommand.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.PubSubEvents;
    using WELVAVEX.ClientPlugin;
    using WELVAVEX.Client.BondCommand.Model;
    using WELVAVEX.Client.Commom;
    using WELVAVEX.Client.Commom.EventArgs;
    using ClientType = WELVAVEX.Client.Commom.Enums.ClientType;
    using BondBaseInfo = WELVAVEX.Client.Bond.Model.BondBaseInfo;
    using WELVAVEX.Client.Commom.Extensions;
    using WELVAVEX.Client.Commom.Interface;
    using WELVAVEX.Client.Commom.Model;
    using WELVAVEX.Client.ContractCode;
    using WELVAVEX.Client.BondCommand.ParamDialog.View;
    using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;
    using WELVAVEX.Client.Contract;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.Data;
    using WELVAVEX.Client.DataCenter.Model;
    using WELVAVEX.Client.MessageManager;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using LDsdkDefineEx;

    /// <summary>
    /// 现券指令业务类
    /// </summary>
    public class BondCommandTradViewModel : LDViewModelBase, IQuotaCallBack
    {
        #region 指令录入窗口属性
        /// <summary>
        /// 是否初始化
        /// </summary>
        private bool IsInited = false;
        /// <summary>
        /// 控制窗口“闹钟”提示框
        /// </summary>
        private Visibility crossButtonVisibility;

        /// <summary>
        /// 查询控件获得焦点事件
        /// </summary>
        /// <param name="controlName"></param>
        public delegate void ControlFocusHandler(string controlName);
        /// <summary>
        /// Raised with the StockCodeBox value to move focus back to the code input, after a send
        /// reply and when a proportion shortcut fails validation; it is invoked without a null
        /// check, so a view must subscribe before either happens.
        /// </summary>
        public event ControlFocusHandler ControlFocusEvent;

        /// <summary>
        /// 选择销毁事件
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// 自动complete控件
        /// </summary>
        private string StockCodeBox = "RadAutoCompleteBoxStock";

        /// <summary>
        /// Made Visible when a security is selected and Hidden when the selection is cleared or the
        /// model is built; the SelectedContractCode setter drives it.
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set { SetProperty(ref crossButtonVisibility, value); }
        }

        #endregion

        #region 指令组合属性

        /// <summary>
        /// Starts Collapsed and is reset to Collapsed on each group-unit refresh; while it is not
        /// Visible, DoOrder and DirectOrder send " " as the combo code instead of SelectComboInfo's
        /// code.
        /// </summary>
        private Visibility _IsComboVisiable = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Current combo choice; assigning it through the property publishes a
        /// SelectBondComboInfoEventArgs, so each rebuild of ComboInfos also publishes.
        /// </summary>
        private StockGroupUnitModel _SelectComboInfo;

        /// <summary>
        /// Replaced as a whole by InStockTradingDataCenter_OnStockGroupUnitUpdate, which always
        /// inserts a "无" entry with code " " at index 0.
        /// </summary>
        private ObservableCollection<StockGroupUnitModel> _ComboInfos = new ObservableCollection<StockGroupUnitModel>();



        #endregion

        #region 现券设置窗口属性

        /// <summary>
        /// 历史已交易的时间段
        /// </summary>
        private ObservableCollection<DateTime> blackoutDates;
        /// <summary>
        /// Lock flags are loaded from the settings template in the constructor and written back by
        /// SaveSetConfig.
        /// </summary>
        private bool _IsLockAccount;
        private bool _IsLockDir;
        private bool _IsLockOperator;
        /// <summary>
        /// Settings template; the instance made here is replaced in the constructor by
        /// SetupTemplateHelper.LoadFromServer, and SaveSetConfig copies the current window state
        /// into it before saving.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Key used for loading and saving the template and for reading the shortcut percentages.
        /// </summary>
        private ConfigType configtype = ConfigType.bondCommandConfig;
        /// <summary>
        /// Passed as the client type to the position and cash queries.
        /// </summary>
        private ClientType clientType = ClientType.Bond金融债;
        /// <summary>
        /// Spin step for Volume; it is recalculated when the unit, order way or selected security
        /// changes.
        /// </summary>
        private double _VolumeSmallChange;
        /// <summary>
        /// Fraction of EnableCount picked by a shortcut, e.g. a 25 shortcut gives 0.25.
        /// </summary>
        private double CurrentDenominator = 1.0;
        private string _enableCountUnit = "张";
        private List<BondCodeInfo> bondInfos;
        /// <summary>
        /// Set by ReqLastQuotation and cleared by UpdateQuotation, so only the first quote after a
        /// code change overwrites Price.
        /// </summary>
        private bool autoPrice;
        private AccountExpand _accountModelInfo;
        /// <summary>
        /// Built in the constructor from the operator's init date at 15:00:00; DoOrder and
        /// DirectOrder send its date (unless PB) and its time.
        /// </summary>
        private DateTime commandEndDate;
        private Telerik.Windows.Controls.InputMode timeInputMode;
        /// <summary>
        /// 买入卖出数量单位
        /// </summary>
        private string volumeUnit = "张";
        /// <summary>
        /// 买入卖出数量小数点
        /// </summary>
        private int _volumeDecimal = 2;

        #endregion

        #region  指令日志

        /// <summary>
        /// Holds the selectable accounts; the constructor, account updates and position
        /// double-clicks look accounts up in AccountHelper.Accounts.
        /// </summary>
        private AccountHelper _accountHelper = new AccountHelper("3", true);
        /// <summary>
        /// Starts from ConfigDataCenter.IsCommandNeedTrader; the AccountModelInfo setter may change
        /// it per product workflow on PB systems.
        /// </summary>
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        private OperatorInfoModel _operatorInfo;
        private string codeText;
        private StockCodeInfo selectedContractCode;
        private BondBaseInfo _selectStockBaseInfo;
        private string stockName;
        private StockRealTime _realTimeData;
        private int _pricedecimal = 3;
        private double? _price = 0.0;
        private double _priceStepValue = 0.001;
        /// <summary>
        /// Full price text, i.e. clean price plus accrued interest or the price alone, formatted
        /// with N{PriceDecimal}; several methods parse it back with double.TryParse, whose default
        /// style accepts the group separators that N adds.
        /// </summary>
        private string _AllAMT;
        /// <summary>
        /// Index of the last used shortcut, stored by SetVolumByCheck.
        /// </summary>
        private int oldIndex = -1;
        /// <summary>
        /// Shortcut percentages filled by InitKJParam, defaults 20, 25, 33, 50 and 100, rounded to
        /// KJQtyDec decimals.
        /// </summary>
        public double KJQty1;
        public double KJQty2;
        public double KJQty3;
        public double KJQty4;
        public double KJQty5;
        private string kJQty1_Content;
        private string kJQty2_Content;
        private string kJQty3_Content;
        private string kJQty4_Content;
        private string kJQty5_Content;
        public bool iskjq = true;
        private bool _isSelectKJQ1;
        private bool _isSelectKJQ2;
        private bool _isSelectKJQ3;
        private bool _isSelectKJQ4;
        private bool _isSelectKJQ5;
        /// <summary>
        /// Decimal places used to round the shortcut percentages and their labels.
        /// </summary>
        private int KJQtyDec = 1;
        private Style _ButtonStyle;
        private Style backgroundBrush;
        /// <summary>
        /// "buy" or "sell", set when the direction switches on.
        /// </summary>
        private string _bsModelType = string.Empty;
        private bool isSelectBuy;
        private bool isSelectSell;
        private string _commWayColor;
        private bool _by_Amt;
        private bool _by_Qty;
        private bool _isLockCommWay;
        private string _commWayName;
        /// <summary>
        /// Counterpart of Volume: the quantity in 张 when ordering by amount, the amount in
        /// OrderAMTUint when ordering by quantity; CaclCommInfo fills it.
        /// </summary>
        private double? commVolumeVaule = null;
        private string _commVolumeName;
        private string _commVolumeUnit;
        private int _commVolumeDecimalDigits;
        private double _orderAmt;
        private int _OrderAMTDecimalDigits;
        private string _orderAmtUint;
        /// <summary>
        /// Main input: 张 when ordering by quantity, 元 when ordering by amount.
        /// </summary>
        private double? _volume = 0d;
        /// <summary>
        /// While true, the Volume setter stores the value as given instead of rounding it to whole
        /// 张; programmatic fills set it around their assignment.
        /// </summary>
        private bool isbyother = false;
        private string _enablecountname;
        private string _volumeName;
        private ObservableCollection<StockPositionInfo> positionInfos = new ObservableCollection<StockPositionInfo>();
        private double _enablecount;
        private string _remarkInfo;

        #region 订单风控计算
        /// <summary>
        /// Static, so it is shared by every instance of this view model; it serializes the
        /// SetEnableCountv calls made from the CalcPositon and CalcAccount setters.
        /// </summary>
        private static readonly object orderLock = new object();
        /// <summary>
        /// Static lock shared by all instances that serializes the position event handlers.
        /// </summary>
        private static readonly object posLock = new object();
        private StockPositionInfoModel calcPositon = null;
        /// <summary>
        /// 风控计算的持仓
        /// </summary>
        private StockPositionInfoModel CalcPositon
        {
            get { return calcPositon; }
            set
            {
                // The enable count is recomputed from this position only when the property setter
                // is used; assigning the backing field directly skips it.
                SetProperty(ref calcPositon, value);
                lock (orderLock)
                {
                    SetEnableCountv(IsSelectBuy);
                }
            }
        }

        private AccountModel calcAccount = null;
        /// <summary>
        /// 风控计算用的账户
        /// </summary>
        private AccountModel CalcAccount
        {
            get { return calcAccount; }
            set
            {
                // Same as CalcPositon: the setter recalculates EnableCount and the proportion
                // volume through SetEnableCountv.
                SetProperty(ref calcAccount, value);
                lock (orderLock)
                {
                    SetEnableCountv(IsSelectBuy);
                }
            }
        }
        #endregion
        #endregion  指令日志
        #region 指令录入窗口方法

        #region

        /// <summary>
        /// Order matters here: data-center handlers are attached before the bond code query, the
        /// template is loaded before the order way, locks and direction are applied, and IsInited
        /// is set last so that SetVolumByCheck does nothing while setters fire during construction.
        /// </summary>
        public BondCommandTradViewModel()
        {
            this.ClearSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
            this.crossButtonVisibility = System.Windows.Visibility.Hidden;

            // Attached before QueryBondCodeInfo so that the reply reaches
            // Instance_OnBondCodeInfoRecevied.
            ContractCodeCenter.OnBondCodeInfoRecevied += Instance_OnBondCodeInfoRecevied;
            ContractCodeCenter.QueryBondCodeInfo();

            //交易系统数据中心-持仓
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnPositionsUpdated;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate += InStockTradingDataCenter_OnStockGroupUnitUpdate;
            //账户
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;

            // input_qty_type 0 gives 万元, anything else 张 (default 1); the By_Amt or By_Qty
            // assignment below then sets VolumeUnit to 元 or 张 from the template's order way.
            VolumeUnit = ConfigCenter.Instance.GetConfigInt(ConfigType.bondCommandConfig, "input_qty_type", 1) == 0 ? "万元" : "张";
            // show_type 0 gives 万元, otherwise 元 (default 1 here); the OrderAMTUint setter also
            // sets its decimal digits to 6 or 2.
            OrderAMTUint = ConfigCenter.Instance.GetConfigInt(ConfigType.bondCommandConfig, "show_type", 1) == 0 ? "万元" : "元";

            st = SetupTemplateHelper.LoadFromServer(configtype);
            // Setting By_Amt to true clears By_Qty itself; the next line covers the false case by
            // switching quantity mode on.
            By_Amt = st.OrderWay;
            By_Qty = !By_Amt;


            // Step 10 while the unit is 张 and 1000 otherwise.
            VolumeSmallChange = VolumeUnit == "张" ? 10 : 1000;
            IsLockAccount = st.IsLockAccount;
            IsLockDir = st.IsLockDir;
            IsLockOperator = st.IsLockOperator;
            IsLockCommWay = st.IsLockOrderWay;
            // Setting the direction flags fires their setters, which refresh EnableCount and fill
            // a default price.
            SelectDir();

            if (AccountHelper.Accounts != null)
            {
                // Restores the saved account by all four template keys; when none matches, the
                // first available account is used.
                AccountModelInfo = AccountHelper.Accounts.FirstOrDefault(o => o.AccountInfo.AssetAccoNo == st.AssetAccoNo && o.AccountInfo.CoNo == st.CoNo && o.AccountInfo.Exch_group_No == st.Exch_group_No && o.AccountInfo.Product_No == st.Product_No);
                if (AccountModelInfo == null)
                {
                    AccountModelInfo = AccountHelper.Accounts.FirstOrDefault();
                }
            }

            // PB systems let the user pick a time as well; others pick only a date and keep
            // 15:00:00.
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = Telerik.Windows.Controls.InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = Telerik.Windows.Controls.InputMode.DatePicker;
            }

            string date = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            // InitDate's text is read as yyyyMMdd: characters 0-3 give the year, 4-5 the month,
            // 6-7 the day; Int32.Parse throws on text that is shorter or not numeric.
            CommandEndDate = new DateTime(Int32.Parse(date.Substring(0, 4)), Int32.Parse(date.Substring(4, 2)), Int32.Parse(date.Substring(6, 2)), 15, 00, 00);


            // Double-clicking a position elsewhere fills this window through
            // DoUpdateByDoubleClickPosition.
            EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickArg>>().Subscribe(DoUpdateByDoubleClickPosition);

            // In cache mode (getBoolUpdateWay false) the cached positions are loaded now; in query
            // mode positions arrive through the query replies.
            if (!TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
            {
                GetPositions();
            }
            // Loads the shortcut percentages and builds the combo list.
            Init();

            // A StopWorkEventArg makes the window save its settings template.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            IsInited = true;
        }

        /// <summary>
        /// Clearing the selection goes through the SelectedContractCode setter, which resets the
        /// quote subscription, empties the blackout dates and hides the cross button.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            this.SelectedContractCode = null;
        }

        /// <summary>
        /// 刷新账户及其持仓
        /// </summary>
        public void QueryAccountAndPositionInfo()
        {
            // Requires AccountModelInfo to be set; the position query is only sent once a security
            // is selected.
            AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqSecuCash(AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, AccountModelInfo.AccountInfo.AssetAccoNo, (int)ClientType.Bond金融债);
            if (SelectedContractCode != null)
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition(AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, SelectedContractCode, (int)clientType);
            }
        }

        /// <summary>
        /// 选择控件是否可见
        /// </summary>
        public System.Windows.Visibility IsComboVisiable
        {
            get { return _IsComboVisiable; }
            set { SetProperty(ref _IsComboVisiable, value); }
        }

        /// <summary>
        /// 指令组合
        /// </summary>
        public ObservableCollection<StockGroupUnitModel> ComboInfos
        {
            get { return _ComboInfos; }
            set { SetProperty(ref _ComboInfos, value); }
        }


        /// <summary>
        /// 选中的组合
        /// </summary>
        public StockGroupUnitModel SelectComboInfo
        {
            get { return _SelectComboInfo; }
            set
            {
                SetProperty(ref _SelectComboInfo, value);
                // A null selection is published as combo code " ", the same code the "无" entry
                // uses.
                EventAggregator.GetEvent<PubSubEvent<SelectBondComboInfoEventArgs>>().Publish(new SelectBondComboInfoEventArgs() { IsCommand = true, ComboCode = value == null ? " " : value.ComboCode });
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            InitKJParam();
            // Passing null is enough: the handler rebuilds the list from the data center and
            // ignores its argument.
            InStockTradingDataCenter_OnStockGroupUnitUpdate(null);
        }
        #endregion

        #region 现券设置

        /// <summary>
        /// 历史交易的时间记录
        /// </summary>
        public ObservableCollection<DateTime> BlackoutDates
        {
            get
            {
                // A null backing field yields a new empty collection that is not stored, so each
                // get returns a different instance until a value is set.
                if (this.blackoutDates == null)
                {
                    return new ObservableCollection<DateTime>();
                }
                return this.blackoutDates;
            }
            set
            {
                SetProperty(ref this.blackoutDates, value);
            }
        }

        /// <summary>
        /// With the direction locked the saved Dir is used, otherwise DefOrderDir; 1 selects buy, 2
        /// sell, and any other value falls back to buy.
        /// </summary>
        private void SelectDir()
        {
            if (IsLockDir)
            {
                switch (st.Dir)
                {
                    case 1: IsSelectBuy = true; IsSelectSell = false;
                        break;
                    case 2: IsSelectBuy = false; IsSelectSell = true;
                        break;
                    default: IsSelectBuy = true; IsSelectSell = false;
                        break;
                }
            }
            else
            {
                switch (st.DefOrderDir)
                {
                    case 1: IsSelectBuy = true; IsSelectSell = false;
                        break;
                    case 2: IsSelectBuy = false; IsSelectSell = true;
                        break;
                    default: IsSelectBuy = true; IsSelectSell = false;
                        break;
                }
            }
        }

        public bool IsLockAccount
        {
            get { return _IsLockAccount; }
            set
            {
                if (_IsLockAccount != value)
                {
                    SetProperty(ref _IsLockAccount, value);
                }
            }
        }

        public bool IsLockDir
        {
            get { return _IsLockDir; }
            set { SetProperty(ref _IsLockDir, value); }
        }

        public bool IsLockOperator
        {
            get { return _IsLockOperator; }
            set
            {
                // When the operator is locked, the current operator number is copied into the
                // template at once; SaveSetConfig copies it again on save.
                SetProperty(ref _IsLockOperator, value);
                if (IsLockOperator && OperatorInfo != null)
                {
                    st.OperatorNo = OperatorInfo != null ? OperatorInfo.OperatorNo : default(int);
                }
            }
        }

        /// <summary>
        /// Copies the lock flags, account keys (only when an account is selected), order way,
        /// direction and operator into the template and saves it; ForceToSave and UnInit call it.
        /// </summary>
        public void SaveSetConfig()
        {
            st.IsLockAccount = IsLockAccount;
            st.IsLockDir = IsLockDir;
            st.IsLockOperator = IsLockOperator;
            if (AccountModelInfo != null)
            {
                st.AssetAccoNo = AccountModelInfo.AccountInfo.AssetAccoNo;
                st.Product_No = AccountModelInfo.AccountInfo.Product_No;
                st.Exch_group_No = AccountModelInfo.AccountInfo.Exch_group_No;
                st.CoNo = AccountModelInfo.AccountInfo.CoNo;
            }
            st.OrderWay = By_Amt;
            st.IsLockOrderWay = IsLockCommWay;
            // Dir and DefOrderDir both receive the current direction, so the next load starts with
            // it whether or not the direction is locked.
            if (IsSelectSell)
            {
                st.Dir = (int)Direction.Sell;
                st.DefOrderDir = (int)Direction.Sell;
            }
            else
            {
                st.Dir = (int)Direction.Buy;
                st.DefOrderDir = (int)Direction.Buy;
            }
            // Goal_Qty_type is always saved as 3.
            st.Goal_Qty_type = 3; // 金额默认万元 
            // With no operator chosen, 0 is saved.
            st.OperatorNo = OperatorInfo != null ? OperatorInfo.OperatorNo : default(int);
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// 可用手数单位
        /// </summary>
        public string EnableCountUnit
        {
            get { return _enableCountUnit; }
            set { SetProperty(ref _enableCountUnit, value); }
        }

        /// <summary>
        /// 指令数量单位
        /// </summary>
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set
            {
                // The previous unit is kept because the queued step adjustment below depends on
                // what the unit changed from, not on the new value.
                string old = volumeUnit;
                SetProperty(ref volumeUnit, value);
                // Queued on the dispatcher, so when set on the UI thread it runs after the
                // caller's own VolumeSmallChange assignment (By_Amt or By_Qty) and overrides it.
                Dispatcher.BeginInvoke(new Action(() =>
                {

                    // From 元 the step becomes 1000, or 10 for stock type 24; from 张 it becomes
                    // 100000, or 1000 for type 24; any other previous unit, including null, leaves
                    // the step alone.
                    if (old == "元")
                    {
                        isbyother = true;
                        isbyother = false;
                        VolumeSmallChange = 1000;
                        if (SelectedContractCode != null && SelectedContractCode.StockType == 24) //贴现单位按张计算，最小交易单位为1000
                        {
                            VolumeSmallChange = 10;
                        }
                    }
                    else if (old == "张")
                    {
                        isbyother = true;
                        isbyother = false;
                        VolumeSmallChange = 100000;
                        if (SelectedContractCode != null && SelectedContractCode.StockType == 24) //贴现单位按张计算，最小交易单位为1000
                        {
                            VolumeSmallChange = 1000;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Digits shown for Volume: 2 when ordering by amount, 0 when ordering by quantity.
        /// </summary>
        public int VolumeDecimal
        {
            get { return _volumeDecimal; }
            set { SetProperty(ref _volumeDecimal, value); }
        }

        public double VolumeSmallChange
        {
            get { return _VolumeSmallChange; }
            set
            {
                SetProperty(ref _VolumeSmallChange, value);
            }
        }

        public List<BondCodeInfo> BondInfos
        {
            get { return bondInfos; }
            set { SetProperty(ref bondInfos, value); }
        }
        #endregion

        #region  指令日志
        /// <summary>
        /// 交易账户
        /// </summary>
        public AccountHelper AccountHelper
        {
            get { return _accountHelper; }
            set { SetProperty(ref _accountHelper, value); }
        }

        /// <summary>
        /// 交易员是否显示
        /// </summary>
        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set { SetProperty(ref isOperatorVisiable, value); }
        }

        /// <summary>
        /// 当前交易账户
        /// </summary>
        public AccountExpand AccountModelInfo
        {
            // Rebuilds the operator list for the new account, selects the saved operator or the
            // first one, refreshes the enable count and clears Volume; assigning null only stores
            // the value.
            get { return _accountModelInfo; }
            set
            {
                SetProperty(ref _accountModelInfo, value);
                if (value != null)
                {
                    // Invoke blocks until the list is cleared on the UI thread, because the
                    // collection is bound to the view.
                    this.Dispatcher.Invoke(new Action(() => { OperatorInfos.Clear(); }));
                    List<OperatorInfoModel> operatorInfoDatas = new List<OperatorInfoModel>();
                    // Without trader selection the operator list stays empty.
                    if (ConfigDataCenter.IsCommandNeedTrader)
                    {
                        if (ConfigDataCenter.IsPBSystem)
                        {
                            // The workflow is looked up by product number; when none is found the
                            // list stays empty and IsOperatorVisiable keeps its value.
                            ProductWorkFlowModel workFlowModel = DataToNoMap.Instance.GetProductWorkFlowByNo(AccountModelInfo.AccountInfo.Product_No);
                            if (workFlowModel != null)
                            {
                                // Workflow type 1 lists the operators of the product's PB下达指令
                                // workflow, type 4 hides the operator choice, and any other type
                                // lists the operators of the 指令中台下达指令 workflow.
                                if (workFlowModel.workflow_type == 1)//PB交易流程
                                {
                                    IsOperatorVisiable = Visibility.Visible;
                                    // The workflow key is "<product number>-<workflow type as
                                    // int>".
                                    string workFlowStr = string.Format("{0}-{1}", AccountModelInfo.AccountInfo.Product_No, (int)ProductWorkFlowType.PB下达指令);
                                    workFlowModel = DataToNoMap.Instance.GetProductWorkFlowByStr(workFlowStr);
                                    foreach (int operatorNo in workFlowModel.opor_noList)
                                    {
                                        // Only operators the current user may see are offered.
                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(operatorNo))
                                        {
                                            operatorInfoDatas.Add(new OperatorInfoModel() { OperatorNo = operatorNo, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(operatorNo) });
                                        }
                                    }
                                }
                                else if (workFlowModel.workflow_type == 4)//公募流程
                                {
                                    IsOperatorVisiable = Visibility.Collapsed;
                                }
                                else
                                {
                                    IsOperatorVisiable = Visibility.Visible;
                                    string workFlowStr = string.Format("{0}-{1}", AccountModelInfo.AccountInfo.Product_No, (int)ProductWorkFlowType.指令中台下达指令);
                                    workFlowModel = DataToNoMap.Instance.GetProductWorkFlowByStr(workFlowStr);
                                    foreach (int operatorNo in workFlowModel.opor_noList)
                                    {
                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(operatorNo))
                                        {
                                            operatorInfoDatas.Add(new OperatorInfoModel() { OperatorNo = operatorNo, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(operatorNo) });
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Outside PB, the operators come from the exchange group that matches
                            // the account.
                            foreach (ExchGroupInfoDatasModel itemExchGroup in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
                            {
                                if (itemExchGroup.exch_group_no == value.AccountInfo.Exch_group_No)
                                {
                                    foreach (OperatorInfoDataModel itemOp in itemExchGroup.OperatorInfoDatas)
                                    {
                                        // Where never returns null, so the Count() == 0 test is
                                        // what keeps each operator number once.
                                        IEnumerable<OperatorInfoModel> listop = operatorInfoDatas.Where(o => o.OperatorNo == itemOp.OperatorNo);
                                        if (listop == null || listop.Count() == 0)
                                        {
                                            operatorInfoDatas.Add(new OperatorInfoModel() { OperatorNo = itemOp.OperatorNo, Operator_name = itemOp.Operator_name });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Replaces the whole collection on the UI thread and then picks the operator;
                    // Invoke waits until this is done.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        OperatorInfos = new ObservableCollection<OperatorInfoModel>(operatorInfoDatas);

                        // The template's operator is preferred; otherwise the first in the list,
                        // or null when the list is empty.
                        var op = OperatorInfos.FirstOrDefault(o => o.OperatorNo == st.OperatorNo);
                        if (op != null)
                            OperatorInfo = op;
                        else
                            OperatorInfo = OperatorInfos.FirstOrDefault();
                        // Query mode asks the server for fresh cash and positions; cache mode
                        // recomputes from local data.
                        if (TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                        {
                            QueryPositionAndAvailiable();
                        }
                        else
                        {
                            SetEnableCount(IsSelectBuy);
                        }
                        // A new account resets the entered quantity or amount to 0.
                        Volume = 0d;
                    }));
                }
            }
        }

        /// <summary>
        /// 指令截止日期
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty(ref commandEndDate, value); }
        }

        /// <summary>
        /// 截止时间输入模式
        /// </summary>
        public Telerik.Windows.Controls.InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value); }
        }

        /// <summary>
        /// 交易员
        /// </summary>
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set { SetProperty(ref operatorInfos, value); }
        }

        /// <summary>
        /// 当前交易员
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set { SetProperty(ref _operatorInfo, value); }
        }

        /// <summary>
        /// 证券代码输入框文本
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref codeText, value); }
        }

        /// <summary>
        /// 当前证券代码
        /// </summary>
        public StockCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set
            {
                // Work runs only when the reference changes, so reassigning the same object does
                // nothing.
                if (selectedContractCode != value)
                {
                    SetProperty(ref selectedContractCode, value);
                    // The enable count is refreshed before the quote so the sell side looks up the
                    // position of the new code.
                    if (TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                    {
                        QueryPositionAndAvailiable();
                    }
                    else
                    {
                        SetEnableCount(IsSelectBuy);
                    }

                    // Clears RealTimeData and Price and subscribes to the new code's quotes, or to
                    // nothing when the value is null.
                    ReqLastQuotation();

                    if (value != null)
                    {
                        #region 计算买卖数量的最小箭头精度
                        // Step is MinUnit in 张, or MinUnit × 100 in other units; e.g. MinUnit 10
                        // gives 10 or 1000. Stock type 24 uses 10 or 1000 regardless of MinUnit.
                        if (VolumeUnit == "张")
                        {
                            VolumeSmallChange = value.MinUnit;
                            if (value.StockType == 24) //贴现单位按张计算，最小交易单位为1000
                            {
                                VolumeSmallChange = 10;
                            }
                        }
                        else
                        {
                            VolumeSmallChange = value.MinUnit * 100;
                            if (value.StockType == 24) //贴现单位按张计算，最小交易单位为1000
                            {
                                VolumeSmallChange = 1000;
                            }
                        }
                        #endregion

                        CrossButtonVisibility = System.Windows.Visibility.Visible;
                        StockName = value.StockName;
                        // Requests one row of base information for the code;
                        // req_OnReceviedCallBack sets SelectStockBaseInfo from the reply, which
                        // recalculates the full price.
                        ReqFuncpubL_1_84DTO dto = new ReqFuncpubL_1_84DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                        dto.exch_no_str = selectedContractCode.Exchange_no.ToString();
                        dto.stock_code = selectedContractCode.StockCode;
                        dto.row_count = 1;
                        OperatorManager.Instance.GetOperatorInfo().TradeLogic.AsyncSend(dto, out string MessageID, req_OnReceviedCallBack);
                        #region 交易历史时间
                        // Days the exchange does not trade, shown as blackout dates in the date
                        // picker.
                        BlackoutDates = new ObservableCollection<DateTime>(ConfigCenter.Instance.GetNoTradeDateInfos(value.Exchange_no));
                        #endregion
                        // The early return keeps the cross button visible for a selected code;
                        // only the null path reaches the Hidden assignment.
                        return;
                    }
                    else
                    {
                        BlackoutDates = new ObservableCollection<DateTime>();
                    }
                    CrossButtonVisibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 当前选中证券的基础利率等信息
        /// </summary>
        public BondBaseInfo SelectStockBaseInfo
        {
            // The getter never returns null: a missing value is replaced by an empty BondBaseInfo
            // that is stored.
            get
            {
                if (_selectStockBaseInfo == null)
                {
                    _selectStockBaseInfo = new BondBaseInfo();
                }
                return _selectStockBaseInfo;
            }
            set
            {
                SetProperty(ref _selectStockBaseInfo, value);
                // Recomputes the full price after the new base information arrives, queued on the
                // UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Accrued interest is added unless net_price_flag is 2, or net_price_flag is 1
                    // with bond_rate_type 3; e.g. price 100.5 with interest 1.234 and PriceDecimal
                    // 3 gives "101.734".
                    if (!(_selectStockBaseInfo.net_price_flag == 2 || (_selectStockBaseInfo.net_price_flag == 1 && _selectStockBaseInfo.bond_rate_type == 3)))
                    {
                        AllAMT = ((double)_price + _selectStockBaseInfo.bond_accr_intrst).ToString(string.Format("N{0}", this.PriceDecimal));
                    }
                    else
                    {
                        AllAMT = ((double)_price).ToString(string.Format("N{0}", this.PriceDecimal));
                    }
                }));
            }
        }

        /// <summary>
        /// 当前证券名称
        /// </summary>
        public string StockName
        {
            get { return stockName; }
            set { SetProperty(ref stockName, value); }
        }

        /// <summary>
        /// 当前证券实时数据
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set { SetProperty(ref _realTimeData, value); }
        }

        /// <summary>
        /// 股票报价精度/小数点
        /// </summary>
        public int PriceDecimal
        {
            get { return _pricedecimal; }
            set { SetProperty(ref _pricedecimal, value); }
        }

        /// <summary>
        /// 股票报价
        /// </summary>
        public double? Price
        {
            // Sets AllAMT from the new price using the same accrued-interest rule, which in turn
            // recomputes OrderAMT, and then refreshes the counterpart value through CaclCommInfo;
            // a null price is stored as 0.
            get { return _price; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0.0;
                }
                SetProperty(ref _price, value);
                if (SelectStockBaseInfo != null)
                {
                    if (!(_selectStockBaseInfo.net_price_flag == 2 || (_selectStockBaseInfo.net_price_flag == 1 && _selectStockBaseInfo.bond_rate_type == 3)))
                    {
                        AllAMT = ((double)_price + _selectStockBaseInfo.bond_accr_intrst).ToString(string.Format("N{0}", this.PriceDecimal));
                    }
                    else
                    {
                        AllAMT = ((double)_price).ToString(string.Format("N{0}", this.PriceDecimal));
                    }
                }
                else
                {
                    AllAMT = ((double)_price).ToString(string.Format("N{0}", this.PriceDecimal));
                }
                CaclCommInfo();
            }
        }

        /// <summary>
        /// 股票价格最小箭头精度
        /// </summary>
        public double PriceStepValue
        {
            get { return _priceStepValue; }
            set { SetProperty(ref _priceStepValue, value); }
        }

        /// <summary>
        /// 订单全价价格
        /// </summary>
        public string AllAMT
        {
            // Setting it recomputes OrderAMT: the parsed full price times the quantity in 张. An
            // unparsable or zero full price falls back to Price.
            get { return _AllAMT; }
            set
            {
                SetProperty(ref _AllAMT, value);

                double value1 = 0;
                double.TryParse(AllAMT, out value1);
                value1 = value1 != 0 ? value1 : (double)Price;

                //价格变动，指令余额变动。
                //买入时——将 指令余额除以 价格，得到新的指令数量。
                //卖出时——所有卖出，及：现在卖出数量（指定时） = 可卖数量

                double vol = VolumeUnit == "张" ? (double)Volume : this.CalcCommQty((long)((double)_volume / value1));
                OrderAMT = Convert.ToDouble(_AllAMT) * vol;
            }
        }

        /// <summary>
        /// Button labels such as "20%", built by InitKJParam.
        /// </summary>
        public string KJQty1_Content
        {
            get { return kJQty1_Content; }
            set { SetProperty(ref kJQty1_Content, value); }
        }
        public string KJQty2_Content
        {
            get { return kJQty2_Content; }
            set { SetProperty(ref kJQty2_Content, value); }
        }
        public string KJQty3_Content
        {
            get { return kJQty3_Content; }
            set { SetProperty(ref kJQty3_Content, value); }
        }
        public string KJQty4_Content
        {
            get { return kJQty4_Content; }
            set { SetProperty(ref kJQty4_Content, value); }
        }
        public string KJQty5_Content
        {
            get { return kJQty5_Content; }
            set { SetProperty(ref kJQty5_Content, value); }
        }

        /// <summary>
        /// Toggle state of each shortcut button; SetVolumByCheck uses the first one that is set.
        /// </summary>
        public bool IsSelectKJQ1 { get { return _isSelectKJQ1; } set { SetProperty(ref _isSelectKJQ1, value); } }
        public bool IsSelectKJQ2 { get { return _isSelectKJQ2; } set { SetProperty(ref _isSelectKJQ2, value); } }
        public bool IsSelectKJQ3 { get { return _isSelectKJQ3; } set { SetProperty(ref _isSelectKJQ3, value); } }
        public bool IsSelectKJQ4 { get { return _isSelectKJQ4; } set { SetProperty(ref _isSelectKJQ4, value); } }
        public bool IsSelectKJQ5 { get { return _isSelectKJQ5; } set { SetProperty(ref _isSelectKJQ5, value); } }

        /// <summary>
        /// Reads the five shortcut percentages and the is_KJQ flag; e.g. a stored 33.33 is rounded
        /// to 33.3 and labelled "33.3%".
        /// </summary>
        private void InitKJParam()
        {
            iskjq = ConfigCenter.Instance.GetConfigBool(ConfigType.bondCommandConfig, "is_KJQ", true);
            KJQty1 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 20.00), KJQtyDec);
            KJQty2 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 25.00), KJQtyDec);
            KJQty3 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33.00), KJQtyDec);
            KJQty4 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 50.00), KJQtyDec);
            KJQty5 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value5", 100.00), KJQtyDec);

            KJQty1_Content = Math.Round(KJQty1, KJQtyDec) + "%";
            KJQty2_Content = Math.Round(KJQty2, KJQtyDec) + "%";
            KJQty3_Content = Math.Round(KJQty3, KJQtyDec) + "%";
            KJQty4_Content = Math.Round(KJQty4, KJQtyDec) + "%";
            KJQty5_Content = Math.Round(KJQty5, KJQtyDec) + "%";
        }

        /// <summary>
        /// 买卖方向的按钮样式 - 买
        /// </summary>
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty(ref _ButtonStyle, value); }
        }



        /// <summary>
        /// 输入框边框颜色MarginBorderStockBrush
        /// </summary>
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value); }
        }

        public string BSModelType
        {
            get { return _bsModelType; }
            set { SetProperty(ref _bsModelType, value); }
        }
        private ICommand riskCalcCommand;
        private ICommand okCommand;
        private ICommand _setParamCommand;
        private ICommand _choseCountCmd;
        /// <summary>
        /// 是否选中买单
        /// </summary>
        public bool IsSelectBuy
        {
            // Only switching to true has effects: it clears sell, sets buy styles and labels,
            // refreshes the enable count, fills a default price and sets the colour key. Setting
            // it to false only stores the value.
            get { return isSelectBuy; }
            set
            {
                if (isSelectBuy != value)
                {
                    SetProperty(ref isSelectBuy, value);
                    if (value)
                    {
                        // The nested sell setter stops at its value-false branch, so the two
                        // setters do not recurse.
                        IsSelectSell = false;
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = (System.Windows.Style)Application.Current.FindResource("BuyButtonStyle");
                        EnableCountName = "可用资金";
                        BSModelType = "buy";
                        EnableCountUnit = "元";
                        // In query mode Volume is kept and the query replies update the count; in
                        // cache mode the count is recomputed and Volume reset to 0.
                        if (TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                        {
                            QueryPositionAndAvailiable();
                        }
                        else
                        {
                            SetEnableCount(value);
                            Volume = 0;
                        }
                        #region 买卖方向切换换填充报价
                        // The default price is only applied when a quote for the code in CodeText
                        // is already present.
                        SetDefPrice(ConfigCenter.Instance.GetConfigStr(ConfigType.bondCommandConfig, "buy_price_type"));
                        #endregion
                        CommWayColor = "buy";
                    }
                }
            }
        }
        /// <summary>
        /// 是否选中卖单
        /// </summary>
        public bool IsSelectSell
        {
            get { return isSelectSell; }
            set
            {
                if (isSelectSell != value)
                {
                    SetProperty(ref isSelectSell, value);
                    if (value)
                    {
                        IsSelectBuy = false;
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (System.Windows.Style)Application.Current.FindResource("SellButtonStyle");
                        BSModelType = "sell";
                        EnableCountName = "可卖数量";
                        EnableCountUnit = "张";
                        if (TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                        {
                            QueryPositionAndAvailiable();
                        }
                        else
                        {
                            // IsSelectBuy is false at this point, so this takes the sell branch of
                            // SetEnableCount.
                            SetEnableCount(IsSelectBuy);
                            Volume = 0;
                        }
                        #region 买卖方向切换换填充报价
                        SetDefPrice(ConfigCenter.Instance.GetConfigStr(ConfigType.bondCommandConfig, "sell_price_type"));
                        #endregion
                        CommWayColor = "sell";

                    }
                }
            }
        }
        public string CommWayColor
        {
            get { return _commWayColor; }
            set { SetProperty(ref _commWayColor, value); }
        }

        /// <summary>
        /// 按金额下达
        /// </summary>
        public bool By_Amt
        {
            // Switching to amount mode clears By_Qty, makes Volume an amount in 元 with 2 decimals
            // and makes the counterpart a quantity in 张; with no code selected the step is 0 until
            // a code is chosen.
            get { return _by_Amt; }
            set
            {
                SetProperty(ref _by_Amt, value);
                if (value)
                {
                    By_Qty = false;

                    VolumeUnit = "元";
                    VolumeDecimal = 2;
                    Volume = 0d;
                    CommWayName = "指令金额";
                    CommVolumeName = "指令数量";
                    CommVolumeVaule = 0d;
                    CommVolumeUnit = "张";
                    CommVolumeDecimalDigits = 0;
                    VolumeSmallChange = (SelectedContractCode != null ? SelectedContractCode.MinUnit : 0) * 100;

                }
            }
        }

        /// <summary>
        /// 按数量下达 
        /// </summary>
        public bool By_Qty
        {
            // Switching to quantity mode clears By_Amt, makes Volume a whole-张 quantity and makes
            // the counterpart an amount in OrderAMTUint with its digits.
            get { return _by_Qty; }
            set
            {
                SetProperty(ref _by_Qty, value);
                if (value)
                {
                    By_Amt = false;
                    VolumeUnit = "张";
                    VolumeDecimal = 0;
                    Volume = 0;
                    CommWayName = "指令数量";
                    CommVolumeName = "指令金额";
                    CommVolumeVaule = 0d;
                    CommVolumeUnit = OrderAMTUint;
                    CommVolumeDecimalDigits = OrderAMTDecimalDigits;
                    VolumeSmallChange = SelectedContractCode != null ? SelectedContractCode.MinUnit : 0;
                }
            }
        }

        /// <summary>
        /// 是否锁定指令方式
        /// </summary>
        public bool IsLockCommWay
        {
            get { return _isLockCommWay; }
            set { SetProperty(ref _isLockCommWay, value); }
        }

        /// <summary>
        /// 指令方式
        /// </summary>
        public string CommWayName
        {
            get { return _commWayName; }
            set { SetProperty(ref _commWayName, value); }
        }

        /// <summary>
        /// 指定金额
        /// </summary>
        public double? CommVolumeVaule
        {
            get { return commVolumeVaule; }
            set
            {
                // A MinUnit of 0 or less is overwritten with 1000 on the shared code object before
                // it is used.
                if (SelectedContractCode != null)
                {
                    if (SelectedContractCode.MinUnit <= 0)
                    {
                        SelectedContractCode.MinUnit = 1000;
                    }
                    // In quantity mode the amount is stored as given. In amount mode the quantity
                    // goes through Convert.ToInt64, which maps null to 0 and rounds halves to
                    // even, and then CalcCommQty; e.g. 9829.56 becomes 9830 and stays 9830 for a
                    // buy with MinUnit 10. With neither mode set the value is not stored.
                    if (this.By_Qty)
                    {
                        SetProperty(ref commVolumeVaule, value);
                    }
                    else if (this.By_Amt)
                    {
                        value = this.CalcCommQty(Convert.ToInt64(value));
                        SetProperty(ref commVolumeVaule, value);
                    }
                }
                else
                {
                    SetProperty(ref commVolumeVaule, value);
                }
            }
        }

        /// <summary>
        /// 指令数量名称
        /// </summary>
        public string CommVolumeName
        {
            get { return _commVolumeName; }
            set { SetProperty(ref _commVolumeName, value); }
        }

        /// <summary>
        /// 指令数量单位
        /// </summary>
        public string CommVolumeUnit
        {
            get { return _commVolumeUnit; }
            set { SetProperty(ref _commVolumeUnit, value); }
        }

        /// <summary>
        /// 指令数量小数位
        /// </summary>
        public int CommVolumeDecimalDigits
        {
            get { return _commVolumeDecimalDigits; }
            set { SetProperty(ref _commVolumeDecimalDigits, value); }
        }

        /// <summary>
        /// 指令金额
        /// </summary>
        public double OrderAMT
        {
            // Callers pass 元; when the unit is 万元 the value is divided by 10000, e.g. 999,027.88
            // is stored as 99.902788.
            get { return _orderAmt; }
            set
            {
                if (OrderAMTUint == "万元")
                {
                    value = value / 10000;
                }
                SetProperty(ref _orderAmt, value);
            }
        }

        /// <summary>
        /// 指令金额小数位
        /// </summary>
        public int OrderAMTDecimalDigits
        {
            get { return _OrderAMTDecimalDigits; }
            set { SetProperty(ref _OrderAMTDecimalDigits, value); }
        }

        /// <summary>
        /// 指令金额单位
        /// </summary>
        public string OrderAMTUint
        {
            get { return _orderAmtUint; }
            set
            {
                string old = _orderAmtUint;
                string newUnit = value;
                // Digits are set before the unit: 2 for 元, 6 for anything else.
                if (newUnit == "元")
                {
                    OrderAMTDecimalDigits = 2;
                }
                else
                {
                    OrderAMTDecimalDigits = 6;
                }
                SetProperty(ref _orderAmtUint, value);

                // Converts the stored amount when the unit changes. From 元 it is passed through
                // OrderAMT again, which divides by 10000 if the new unit is 万元; from 万元 it is
                // multiplied back, e.g. 99.902788 becomes 999,027.88 元. The first assignment has a
                // null old unit and converts nothing.
                if (old != newUnit)
                {
                    if (old == "元")
                    {
                        OrderAMT = _orderAmt;
                    }
                    else if (old == "万元")
                    {
                        OrderAMT = _orderAmt * 10000;
                    }
                }
            }
        }

        /// <summary>
        /// 指令数量
        /// </summary>
        public double? Volume
        {
            // A null value becomes 0. Unless isbyother is set, a value in 张 is rounded with
            // Math.Round, which rounds halves to even (2.5 becomes 2).
            get { return _volume; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0.0;
                }
                double values = 0d;
                if (!isbyother)
                {
                    values = (double)value;
                    value = VolumeUnit == "张" ? Math.Round(values) : values;
                }
                if (SelectedContractCode != null)
                {
                    // MinUnit is corrected on the shared code object: 0 or less becomes 1000, and
                    // stock type 24 always becomes 10.
                    if (SelectedContractCode.MinUnit <= 0)
                    {
                        SelectedContractCode.MinUnit = 1000;
                    }
                    if (SelectedContractCode.StockType == 24) //贴现单位按张计算，最小交易单位为1000
                    {
                        SelectedContractCode.MinUnit = 10;
                    }
                    SetProperty(ref _volume, value);

                    // OrderAMT is recomputed here the same way as in the AllAMT setter; without a
                    // selected code only the volume is stored.
                    double value1 = 0d;
                    double.TryParse(AllAMT, out value1);

                    value1 = value1 != 0 ? value1 : (double)Price;
                    double vol = VolumeUnit == "张" ? (double)_volume : this.CalcCommQty((long)((double)_volume / value1));
                    OrderAMT = Convert.ToDouble(AllAMT) * vol;
                }
                else
                {
                    SetProperty(ref _volume, value);
                }
                // Refreshes the counterpart amount or quantity after every change, with or without
                // a code.
                CaclCommInfo();
            }
        }

        /// <summary>
        /// 可下命令数量名称
        /// </summary>
        public string EnableCountName
        {
            get { return _enablecountname; }
            set { SetProperty(ref _enablecountname, value); }
        }

        /// <summary>
        /// 数量名称
        /// </summary>
        public string VolumeName
        {
            get { return _volumeName; }
            set { SetProperty(ref _volumeName, value); }
        }


        /// <summary>
        /// 持仓
        /// </summary>
        public ObservableCollection<StockPositionInfo> PositionInfos
        {
            get { return positionInfos; }
            set { SetProperty(ref positionInfos, value); }
        }


        /// <summary>
        /// 可下命令数量
        /// </summary>
        public double EnableCount
        {
            get { return _enablecount; }
            set { SetProperty(ref _enablecount, value); }
        }

        /// <summary>
        /// 备注内容
        /// </summary>
        public string RemarkInfo
        {
            get { return _remarkInfo; }
            set
            {
                // The warning is logged only when the text actually changes; longer text is still
                // kept.
                if (SetProperty(ref _remarkInfo, value))
                {
                    if (!string.IsNullOrWhiteSpace(value) && value.Length > 50)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意", 0, 0);
                    }
                }
            }
        }
        #endregion

        #region 行情

        /// <summary>
        /// 根据设置填充报价
        /// </summary>
        /// <param name="defprice">设置的填充报价类型</param>
        private void SetDefPrice(string defprice)
        {
            // Only applies when the current quote belongs to the code in CodeText. Type "0" is the
            // last price, "1" the average, "11" to "15" bid levels 1 to 5, "21" to "25" ask levels
            // 1 to 5; anything else gives the last price.
            if (RealTimeData != null && RealTimeData.StockCode == CodeText)
            {
                switch (defprice)
                {
                    case "0": this.Price = RealTimeData.LastPrice; break;
                    case "1": this.Price = RealTimeData.AvgPrice; break;
                    case "11": this.Price = RealTimeData.BuyPrice1; break;
                    case "12": this.Price = RealTimeData.BuyPrice2; break;
                    case "13": this.Price = RealTimeData.BuyPrice3; break;
                    case "14": this.Price = RealTimeData.BuyPrice4; break;
                    case "15": this.Price = RealTimeData.BuyPrice5; break;
                    case "21": this.Price = RealTimeData.SellPrice1; break;
                    case "22": this.Price = RealTimeData.SellPrice2; break;
                    case "23": this.Price = RealTimeData.SellPrice3; break;
                    case "24": this.Price = RealTimeData.SellPrice4; break;
                    case "25": this.Price = RealTimeData.SellPrice5; break;
                    default: this.Price = RealTimeData.LastPrice; break;
                }
            }
        }
        #endregion

        #region 持仓
        /// <summary>
        /// Merges a batch of positions under posLock; in cache mode the enable count is recomputed
        /// once after the batch.
        /// </summary>
        private void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            lock (posLock)
            {
                foreach (StockPositionInfoModel p in newPositions)
                {
                    UpdatePosition(p);
                }
                if (!TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                {
                    CalcEnableData();
                }
            }
        }
        /// <summary>
        /// Single-position variant of the handler above, under the same lock.
        /// </summary>
        private void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            lock (posLock)
            {
                UpdatePosition(newPosition);
                if (!TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                {
                    CalcEnableData();
                }
            }
        }

        /// <summary>
        /// Clears the list on the calling thread but queues each add on the dispatcher, so the list
        /// fills after this method returns.
        /// </summary>
        private void GetPositions()
        {
            PositionInfos.Clear();
            var list = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo();
            foreach (StockPositionInfoModel p in list)
            {
                // Only stock types from 21 up to StockType.证券类型返售回购 are kept, and 证券类型银行间债券借贷 is
                // left out; UpdatePosition uses the same filter.
                if (p.Stock_type >= 21 && p.Stock_type <= ((int)StockType.证券类型返售回购) && p.Stock_type != (int)StockType.证券类型银行间债券借贷)
                {
                    var info = new StockPositionInfo(p);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PositionInfos.Add(info);
                    }));
                }
            }
        }

        private void UpdatePosition(StockPositionInfoModel newPosition)
        {
            if (newPosition.Stock_type >= 21 && newPosition.Stock_type <= ((int)StockType.证券类型返售回购) && newPosition.Stock_type != (int)StockType.证券类型银行间债券借贷)
            {
                // A position is identified by exchange group, asset account and StockCodeNo; a
                // match is updated in place, otherwise the new one is inserted at the top on the
                // UI thread.
                StockPositionInfo p = PositionInfos.FirstOrDefault(o => o.Exch_group_No == newPosition.Exch_group_No
                    && o.AssetAccoNo == newPosition.AssetAccoNo
                    && o.StockCodeNo == newPosition.StockCodeNo);
                if (p != null)
                {
                    p.Update(newPosition);
                }
                else
                {
                    var info = new StockPositionInfo(newPosition);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        PositionInfos.Insert(0, info);
                    }));
                }
                // In cache mode the enable count follows each merged position.
                if (!TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                {
                    SetEnableCount(IsSelectBuy);
                }
            }
        }
        #endregion

        #region 指令组合
        /// <summary>
        /// Rebuilds the combo list and keeps the previous selection by code when it still exists;
        /// otherwise the "无" entry at index 0 is chosen. The argument is not used.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupUnitUpdate(StockGroupUnitModel obj)
        {
            string combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;
            // Keeps combos that are not deleted and are either public or owned by the current
            // operator, compared as text against OperatorAccount.
            ComboInfos = new ObservableCollection<StockGroupUnitModel>(TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos().Where(o => !o.IsDelete
                && (o.IsPublic == 1 || o.OporNo.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount)));
            IsComboVisiable = Visibility.Collapsed;
            //无、所有
            StockGroupUnitModel all = new StockGroupUnitModel();
            all.CombName = "无";
            all.ComboCode = " ";
            all.IsAll = true;
            ComboInfos.Insert(0, all);
            // Each assignment of SelectComboInfo publishes a selection event, so a rebuild may
            // publish twice.
            SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
            if (SelectComboInfo == null)
            {
                SelectComboInfo = ComboInfos.FirstOrDefault();
            }
        }
        #endregion

        #region 账户
        /// <summary>
        /// Finds the fresh account data for the current account by product, exchange group and
        /// asset account, leaving out TA accounts; returns null when no account is selected or none
        /// matches.
        /// </summary>
        public AccountModel GetAccountData()
        {
            if (AccountModelInfo == null) return null;
            return AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(
                p => p.Product_No == AccountModelInfo.AccountInfo.Product_No
                && p.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No
                && p.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo
                && p.AssetAccoType != (int)AccountType.TA);
        }

        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            // Only accounts whose product passes the command filter are handled, and T0 accounts
            // and asset type 6, which AccountHelper leaves out, are ignored.
            if (!FilterAccountHelper.filterCommandAccountByPdNo(obj.Product_No))
                return;
            if (obj.AssetAccoType == (int)AccountType.T0 || obj.AssetAccoType == 6)
            {
                return;
            }
            // Looks the account up among those already offered, by product, exchange group and
            // asset account.
            AccountExpand exitsModel = AccountHelper.Accounts.FirstOrDefault(
                p => p.AccountInfo.Product_No == obj.Product_No
                && p.AccountInfo.Exch_group_No == obj.Exch_group_No
                && p.AccountInfo.AssetAccoNo == obj.AssetAccoNo);

            if (exitsModel == null)
            {
                // Only the listed identifying fields are copied into the new entry.
                AccountModel accountInfo = new AccountModel();
                accountInfo.OperatorID = obj.OperatorID; accountInfo.Product_Name = obj.Product_Name;
                accountInfo.CoNo = obj.CoNo; accountInfo.ExchGroupName = obj.ExchGroupName;
                accountInfo.Product_No = obj.Product_No; accountInfo.AssetAccoNo = obj.AssetAccoNo;
                accountInfo.Exch_group_No = obj.Exch_group_No; accountInfo.AssetAccoName = obj.AssetAccoName;

                AccountExpand NewAccount = new AccountExpand(accountInfo);
                // The account is added on the UI thread because the list is bound to the view. It
                // is looked up again there, so an add already queued for it is not repeated.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!AccountHelper.Accounts.Any(p => p.AccountInfo.Product_No == obj.Product_No && p.AccountInfo.Exch_group_No == obj.Exch_group_No && p.AccountInfo.AssetAccoNo == obj.AssetAccoNo))
                        AccountHelper.Accounts.Add(NewAccount);
                }));
            }

            // An account added just above is queued on the dispatcher, so it may not be in the
            // list yet when this fallback runs.
            if (AccountModelInfo == null)
            {
                AccountModelInfo = AccountHelper.Accounts.FirstOrDefault();
            }

            // Recomputed only when the updated account is the current one and in cache mode; a
            // newly added account leaves exitsModel null and does not trigger it.
            if (exitsModel == AccountModelInfo && !TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
            {
                CalcEnableData();
            }
        }
        /// <summary>
        /// 计算可下单数据
        /// </summary>
        private void CalcEnableData()
        {
            if (AccountModelInfo != null)
            {
                AccountModel currentAccount = GetAccountData();
                if (currentAccount != null)
                {
                    if (IsSelectBuy)
                    {
                        EnableCount = currentAccount.AvailableCommand;
                    }
                    else if (IsSelectSell)
                    {
                        if (SelectedContractCode == null)
                        {
                            EnableCount = 0;
                            AccountModelInfo.AccountInfo.NAV = currentAccount.NAV;
                            return;
                        }
                        #region 可下静态数量
                        StockPositionInfo position = PositionInfos.FirstOrDefault(o => o.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No
                                && o.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo
                                && o.Product_No == AccountModelInfo.AccountInfo.Product_No
                                && o.StockCode == SelectedContractCode.StockCode);
                        if (position != null)
                        {
                            EnableCount = (long)position.Command_available_qty;
                        }
                        #endregion

                    }
                    AccountModelInfo.AccountInfo.NAV = currentAccount.NAV;
                }
            }
        }


        /// <summary>
        /// 设置可用数量
        /// </summary>
        /// <param name="isbuy"></param>
        private void SetEnableCount(bool isbuy)
        {
            if (isbuy)
            {
                if (AccountModelInfo != null)
                {
                    EnableCount = AccountModelInfo.AccountInfo.AvailableCommand;
                }
                else
                {
                    EnableCount = 0;
                }

            }
            else
            {
                if (AccountModelInfo != null && SelectedContractCode != null)
                {
                    #region 可下静态数量
                    // The position must match exchange group, asset account, product and stock
                    // code of the current selection.
                    StockPositionInfo position = PositionInfos.FirstOrDefault(o => o.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No
                           && o.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo
                           && o.Product_No == AccountModelInfo.AccountInfo.Product_No
                           && o.StockCode == SelectedContractCode.StockCode);
                    if (position != null)
                    {
                        // 可卖数量
                        EnableCount = position.Command_available_qty;

                    }
                    else
                    {
                        EnableCount = 0;
                    }
                    #endregion
                }
                else { EnableCount = 0; }
            }
        }

        #endregion

        #region 询价回调

        /// <summary>
        /// Query-mode counterpart of SetEnableCount using CalcAccount and CalcPositon. A buy whose
        /// account keys differ leaves EnableCount unchanged; a sell whose keys differ gives 0.
        /// Afterwards the shortcut volume and counterpart value are recomputed.
        /// </summary>
        private void SetEnableCountv(bool isbuy)
        {
            if (isbuy)
            {
                if (AccountModelInfo != null)
                {
                    if (CalcAccount.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No
                        && CalcAccount.Product_No == AccountModelInfo.AccountInfo.Product_No
                        && CalcAccount.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo)
                    {
                        EnableCount = CalcAccount.AvailableCommand;
                    }
                }
                else
                {
                    EnableCount = 0;
                }
            }
            else
            {
                if (AccountModelInfo != null && SelectedContractCode != null)
                {
                    if (CalcPositon.Product_No == AccountModelInfo.AccountInfo.Product_No && CalcPositon.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo
                    && CalcPositon.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No)
                    {
                        EnableCount = CalcPositon.Command_available_qty;
                    }
                    else
                    {
                        EnableCount = 0;
                    }
                }
                else
                { EnableCount = 0; }
            }
            SetVolumByCheck();
            CaclCommInfo();
        }

        /// <summary>
        /// Sends cash and position queries for the current account and code, then resets the calc
        /// objects through their backing fields, so no enable count is recomputed until the
        /// property setters are used; with no account nothing is sent.
        /// </summary>
        private void QueryPositionAndAvailiable()
        {
            if (AccountModelInfo == null)
                return;

            AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clientType, AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, AccountModelInfo.AccountInfo.AssetAccoNo);

            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryPositionAndCash(clientType, AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, SelectedContractCode);
            calcAccount = new AccountModel();
            calcPositon = new StockPositionInfoModel();

        }
        #endregion

        #region 双击持仓
        /// <summary>
        /// Only double-clicks meant for the bond window are handled. It switches to the clicked
        /// account, switches to sell unless the direction is locked, and fills quantity mode with
        /// the position's available quantity.
        /// </summary>
        private void DoUpdateByDoubleClickPosition(PositionDoubleClickArg args)
        {
            if (args.VMType == VMType.Bond) //现券交易窗口
            {
                // No matching account sets AccountModelInfo to null.
                AccountModelInfo = AccountHelper.Accounts.FirstOrDefault(o => o.AccountInfo.AssetAccoNo == args.Asset_account_No && o.AccountInfo.Exch_group_No == args.Exch_group_No && o.AccountInfo.Product_No == args.Product_No);
                CodeText = args.StockCode;
                if (IsLockDir == false)
                {
                    IsSelectBuy = false;
                    IsSelectSell = true;
                }
                // The code itself is applied only when this selector raises OnSelectCode, handled
                // by Instance_OnSelectCode.
                StockCodeSelectViewModel viewModel = new StockCodeSelectViewModel(args.StockCode, StockCodeType.现券);
                viewModel.OnSelectCode += Instance_OnSelectCode;
                viewModel.Input = args.StockCode;
                // By_Qty resets Volume to 0 first; isbyother then lets the available quantity be
                // stored without rounding.
                isbyother = true;
                By_Qty = true;
                Volume = args.Available_qty;
                isbyother = false;
            }
        }
        #endregion

        #region 现券
        /// <summary>
        /// A null list is ignored; otherwise it is stored on the UI thread and Invoke waits for
        /// that.
        /// </summary>
        private void Instance_OnBondCodeInfoRecevied(List<BondCodeInfo> StockInfoModels)
        {
            if (StockInfoModels == null)
                return;
            Dispatcher.Invoke(new Action(() =>
            {
                BondInfos = StockInfoModels;
            }));
        }
        #endregion

        #region 证券代码选择回掉
        private void Instance_OnSelectCode(StockCodeSelectViewModel model, StockCodeInfo selectCode)
        {
            // Detaching first means each selector's result is handled once.
            model.OnSelectCode -= Instance_OnSelectCode;
            if (selectCode != null)
            {
                // CodeText is set before the code so that quote and default-price checks compare
                // against the new code.
                CodeText = selectCode.StockCode;
                SelectedContractCode = selectCode;
            }
        }
        #endregion

        #region 实时报价
        /// <summary>
        /// 重置价格订阅
        /// </summary>
        public void ReqLastQuotation()
        {
            // Marks the next quote as the one that fills Price, and clears the old quote and price
            // so that a late quote for the previous code cannot set the price for the new one.
            autoPrice = true;
            #region 换券代码时先清空行情，避免行情数据没更新完成导致价格错误
            this.RealTimeData = null;
            #endregion
            this.Price = 0;
            if (SelectedContractCode != null)
            {
                QuotationDataCenter.Instance.ResetSubQuotation(SelectedContractCode.StockCodeNo, SelectedContractCode.Exchange_no, SelectedContractCode.StockCode, this);
            }
        }

        /// <summary>
        /// 实时行情回掉
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            // Quotes arriving with no selected code are dropped.
            if (obj == null || SelectedContractCode == null)
                return;
            UpdateQuotation(obj.stockData);
        }

        /// <summary>
        /// 更新报价
        /// </summary>
        /// <param name="marketData"></param>
        private void UpdateQuotation(StockLevelRealTimeData marketData)
        {
            // Every quote refreshes RealTimeData; only the first one after ReqLastQuotation sets
            // Price.
            RealTimeData = new StockRealTime(SelectedContractCode.StockCodeNo,
                SelectedContractCode.StockName, marketData);
            if (autoPrice)
            {
                double priceUnit = marketData.PriceUnit;
                int value = 0;
                GetNewPrice(marketData, out value);
                // Quote prices are integers scaled by PriceUnit, e.g. 1005000 with a PriceUnit of
                // 10000 gives 100.5.
                Price = value / priceUnit;
                autoPrice = false;
            }
        }

        /// <summary>
        /// Uses the same type codes as SetDefPrice except "1", which is not handled here and falls
        /// to NewPrice; the "11" start value is always replaced by the configured string.
        /// </summary>
        private void GetNewPrice(StockLevelRealTimeData info, out int value)
        {
            string priceType = "11";
            if (IsSelectBuy)
            {
                priceType = ConfigCenter.Instance.GetConfigStr(ConfigType.bondCommandConfig, "buy_price_type");
            }
            else
            {
                priceType = ConfigCenter.Instance.GetConfigStr(ConfigType.bondCommandConfig, "sell_price_type");
            }

            switch (priceType)
            {
                case "0": value = info.NewPrice; break;
                case "11": value = info.BuyPrice1; break;
                case "12": value = info.BuyPrice2; break;
                case "13": value = info.BuyPrice3; break;
                case "14": value = info.BuyPrice4; break;
                case "15": value = info.BuyPrice5; break;
                case "21": value = info.SellPrice1; break;
                case "22": value = info.SellPrice2; break;
                case "23": value = info.SellPrice3; break;
                case "24": value = info.SellPrice4; break;
                case "25": value = info.SellPrice5; break;
                default: value = info.NewPrice; break;
            }
        }
        #endregion

        #region 指令下达
        /// <summary>
        /// Returns true, after an alert, when the order must not go out. It checks account, code,
        /// non-zero volume, buy minimum, funds or sellable quantity, and operator, in that order.
        /// </summary>
        private bool ValidateControl()
        {
            if (AccountModelInfo == null)
            {
                this.Alert("请先选择一个交易账户！");
                return true;
            }
            if (SelectedContractCode == null || SelectedContractCode.StockCode == null || SelectedContractCode.StockCode.Length == 0)
            {
                this.Alert("请先选择一个证券代码！");
                return true;
            }
            if (Volume == null || Volume == 0d)
            {
                this.Alert("请输入指令数量！");
                return true;
            }


            double value = 0d;
            double.TryParse(AllAMT, out value);
            // Quantity in 张: Volume itself, or Volume divided by the full price and rounded by
            // CalcCommQty when ordering by amount.
            double vol = this.VolumeUnit == "张" ? (double)Volume : this.CalcCommQty((long)((double)Volume / value));
            // The minimum is the larger of 10 and the code's MinQty, and it applies to buys only.
            double minqty = Math.Max(10, SelectedContractCode.MinQty);

            // For a buy the limit is the funds divided by the full price, cut down to a multiple
            // of MinUnit, e.g. 1,000,000 at 101.734 gives 9829 and then 9820 with MinUnit 10; for
            // a sell it is EnableCount.
            long CommNum = this.IsSelectBuy ? (long)(AccountModelInfo.AccountInfo.AvailableCommand / value) / this.SelectedContractCode.MinUnit * this.SelectedContractCode.MinUnit : (long)this.EnableCount;

            if ((vol < minqty) && !this.IsSelectSell)
            {
                this.Alert("指令买入数量不足");
                return true;
            }
            if (CommNum < (long)vol)
            {
                if (this.IsSelectBuy)
                    this.Alert("订单可用资金不足");
                else
                    this.Alert("订单数量超过可卖数量");
                return true;
            }
            if (OperatorInfo == null && IsOperatorVisiable == Visibility.Visible)
            {
                this.Alert("请选择交易员！");
                return true;
            }
            // Raises a Price change notification before the order is sent.
            this.OnPropertyChanged("Price");
            return false;
        }

        /// <summary>
        /// With befor_order_dorisk set, the risk trial path (which validates on its own) replaces
        /// this one. Otherwise it validates, computes the quantity, fills the command request, asks
        /// for confirmation and sends it.
        /// </summary>
        private void DoOrder()
        {
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.bondCommandConfig, "befor_order_dorisk", false))
            {
                DoRiskCalc();
                return;
            }

            if (ValidateControl())
                return;

            long qty = 0;
            double value = 0d;
            double.TryParse(AllAMT, out value);
            // In amount mode an unparsable full price leaves qty at 0.
            if (this.VolumeUnit != "张")
            {
                if (double.TryParse(AllAMT, out value))
                {
                    qty = this.CalcCommQty((long)((double)Volume / value));
                }
            }
            else
            {
                qty = this.CalcCommQty(Convert.ToInt64(Volume));
            }

            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_3_70DTO dto = new ReqFunctdsecuL_3_70DTO(operatorInfo.CommonDTO)
            {
                co_no = operatorInfo.CommonDTO.opor_co_no,
                pd_no = AccountModelInfo.AccountInfo.Product_No,
                exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No,
                asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo
            };
            // SelectComboInfo is read only when the combo choice is visible.
            dto.combo_code = this.IsComboVisiable == Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
            dto.exch_no = this.SelectedContractCode.Exchange_no;
            dto.stock_code = this.SelectedContractCode.StockCode;
            dto.comm_batch_no = operatorInfo.GetMaxCommandBatchNo();
            // The executor is 0 when the operator choice is hidden.
            dto.comm_executor = this.IsOperatorVisiable == Visibility.Visible ? this.OperatorInfo.OperatorNo : 0;
            dto.comm_dir = this.IsSelectBuy ? (int)Direction.Buy : (int)Direction.Sell;
            dto.comm_limit_price = (double)Price;
            dto.comm_qty = qty;

            // The amount is always sent in 元: a 万元 value is multiplied back by 10000.
            dto.comm_amt = OrderAMTUint == "元" ? this.OrderAMT : this.OrderAMT * 10000;
            // PB systems send the operator's init date; others send the picker's date as a
            // yyyyMMdd number. The time goes as HHmmss, e.g. 15:00:00 gives 150000.
            dto.comm_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : Convert.ToInt32(this.CommandEndDate.ToString("yyyyMMdd"));
            dto.comm_end_time = Convert.ToInt32(this.CommandEndDate.ToString("HHmmss"));

            dto.comm_oper_way = "17";
            // A non-blank remark is sent as user name, today's date as yyyyMMdd, the remark, ";"
            // and a newline; a blank remark is sent as "".
            string str = string.IsNullOrWhiteSpace(RemarkInfo) ? "" : ConfigDataCenter.CurrentUserName + System.DateTime.Now.ToString("yyyyMMdd") + RemarkInfo + ";" + System.Environment.NewLine;
            dto.remark_info = str;
            //指令前确认
            if (BeforOrderConfirm(qty))
            {
                operatorInfo.TradeLogic.AsyncSend(dto, out string MessageID,
                Instance_OnReceviedCallBack);
            }

        }

        /// <summary>
        /// 计算指令数量
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        private long CalcCommQty(long volume)
        {
            // Returns 0 without a code or account; otherwise the volume is adjusted to MinUnit for
            // the current direction.
            if (SelectedContractCode == null || AccountModelInfo == null)
                return 0;
            int minunit = this.SelectedContractCode.MinUnit;
            long calqty = volume;
            // Buys are cut down to a multiple of MinUnit, e.g. 9829 with MinUnit 10 gives 9820.
            if (this.IsSelectBuy)
            {
                calqty = (calqty / minunit) * minunit;
            }
            else
            {
                StockPositionInfo position = PositionInfos.FirstOrDefault(o => o.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No
                                && o.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo
                                && o.Product_No == AccountModelInfo.AccountInfo.Product_No
                                && o.StockCode == SelectedContractCode.StockCode);
                if (position != null)
                {
                    // A sell keeps an odd remainder only when it matches the remainder of the
                    // available quantity, so the full available quantity can be sold. E.g.
                    // available 9825, MinUnit 10: 9825 stays, 9823 becomes 9820. Without a
                    // matching position the volume is returned unchanged.
                    if (calqty % minunit != position.Command_available_qty % minunit)
                    {
                        calqty = calqty / minunit * minunit;
                    }
                    if (calqty < 0)
                    {
                        calqty = 0;
                    }
                }
            }
            return calqty;
        }
        /// <summary>
        /// 下指令前确认
        /// </summary>
        /// <param name="calcqty"></param>
        /// <returns></returns>
        private bool BeforOrderConfirm(long calcqty)
        {
            //签完是否显示提示窗口
            bool resultcofirm = true;
            bool isbefrocof = ConfigCenter.Instance.GetConfigBool(ConfigType.bondCommandConfig, "befor_confirm", true);
            //下单前提示
            if (isbefrocof)
            {
                double value = 0.0;
                double.TryParse(AllAMT, out value);
                double allamt = calcqty * value;
                string strTips = string.Empty;
                //买入卖出
                string amt = this.OrderAMTUint.Equals("元") ? string.Format("{0:N2}{1}", allamt, this.OrderAMTUint) : string.Format("{0:N6}{1}", allamt / 10000, this.OrderAMTUint);
                strTips = strTips + AccountModelInfo.ToString() + "\t\n";
                strTips = strTips + (this.IsSelectBuy ? "买入" : "卖出") + "：" + this.SelectedContractCode.StockCode + " " + this.SelectedContractCode.StockName + "\t\n";
                strTips = strTips + "价格：" + Price + "\t\n";
                strTips = strTips + "数量：" + calcqty + "\t\n";
                strTips = strTips + "全价金额：" + amt + "\t\n";
                resultcofirm = Confirm(strTips, "请确定下达指令", CreateMessageBoxEventArg.DefaultButtonFocus.Yes) == true;
            }
            return resultcofirm;
        }
        /// <summary>
        /// 下达指令回掉
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // With after_confirm on (default), success reads the first returned command id, resets
            // the form through AffterOrderInitCode and shows feedback; with it off none of this
            // happens. Refocusing the code box and refreshing orders happen in both cases.
            string MsgInfo = string.Empty;
            bool isafterconfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.bondCommandConfig, "after_confirm", true);
            if (isafterconfirm)
            {
                if (req.IsSuccess)
                {
                    List<FunctdsecuL_3_70Model> InfoModels = TrdSecuAppr.GetFunctdsecuL_3_70Models(req, unpacker);
                    MsgInfo = "指令下达成功，指令序号：" + InfoModels[0].comm_id;
                    AffterOrderInitCode();
                }
                else
                {
                    MsgInfo = "指令下达失败：" + req.ErrorMessage;
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert(MsgInfo, "指令下达反馈");
                }));
            }
            Dispatcher.Invoke(new Action(() =>
            {
                ControlFocusEvent(this.StockCodeBox);
            }));

            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

        /// <summary>
        /// 下达指令后，界面数据初始化
        /// </summary>
        private void AffterOrderInitCode()
        {
            // clean_code (default off) clears the code, quote, base information, price,
            // counterpart and full price; clean_qty (default on) clears the volume and
            // counterpart. The enable count is refreshed afterwards.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.bondCommandConfig, "clean_code", false))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    CodeText = "";
                    RealTimeData = null;
                    SelectedContractCode = null;
                    SelectStockBaseInfo = null;
                }));
            }
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.bondCommandConfig, "clean_code", false))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Price = 0d;
                    CommVolumeVaule = 0;
                    AllAMT = null;
                }));
            }
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.bondCommandConfig, "clean_qty", true))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Volume = 0d;
                    CommVolumeVaule = 0;
                }));
            }
            if (TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
            {
                QueryPositionAndAvailiable();
            }
            else
            {
                this.CalcEnableData();
            }

        }
        /// <summary>
        /// 查询债券基础信息回掉
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        void req_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself, then uses only the row for the code and exchange that is selected
            // now, so a reply for a code changed since then does not apply. A failed or unmatched
            // reply installs an empty BondBaseInfo.
            req.OnReceviedCallBack -= req_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_1_84Model> InfoModels = BaseSecuData.GetFuncpubL_1_84Models(req, unpacker);
                if (InfoModels != null && InfoModels.Count > 0)
                {
                    StockCodeInfo code = selectedContractCode;
                    FuncpubL_1_84Model infomodel = code == null ? null : InfoModels.Find(o => o.stock_code == code.StockCode && o.exch_no == code.Exchange_no);
                    if (infomodel != null)
                    {
                        SelectStockBaseInfo = new BondBaseInfo(infomodel);
                        return;
                    }
                }
            }
            SelectStockBaseInfo = new BondBaseInfo();
        }
        /// <summary>
        /// 订单试算
        /// </summary>
        public ICommand RiskCalcCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return riskCalcCommand ?? (riskCalcCommand = new DelegateCommand(DoRiskCalc));
            }
        }
        /// <summary>
        /// 订单试算
        /// </summary>
        public void DoRiskCalc()
        {
            if (ValidateControl())
                return;
            double value = 0d;
            double.TryParse(AllAMT, out value);
            Operator operatorModel = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncrksecuL_4_7DTO dto = new ReqFuncrksecuL_4_7DTO(operatorModel.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
            dto.co_no = dto.CommonDTO.opor_co_no;
            dto.pd_no = AccountModelInfo.AccountInfo.Product_No;
            dto.exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No;
            dto.asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo;
            dto.exch_no = SelectedContractCode.Exchange_no;
            dto.stock_code = SelectedContractCode.StockCode;
            dto.order_dir = IsSelectBuy ? (int)Direction.Buy : (int)Direction.Sell;
            dto.order_qty = this.VolumeUnit != "张" ? (double)this.CalcCommQty((long)((double)Volume / value)) : (double)Volume;
            dto.order_price = (double)Price;
            dto.trig_stage_type = (int)ComplianceTriggerStage.委托申报前;

            operatorModel.TradeLogic.AsyncSend(dto, out string MessageID,Instance_OnRiskReceviedCallBack);
        }
        /// <summary>
        /// 试算后返回回掉
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        void Instance_OnRiskReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself. No rows, or no row at trigger id 0 with an action other than "0",
            // continues to DirectOrder(true), which asks once more. Otherwise the user sees the
            // triggered rules and a confirmation goes straight to DirectOrder(false). A failed
            // trial is only logged.
            req.OnReceviedCallBack -= this.Instance_OnRiskReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncrksecuL_4_7Model> manageAccountModels = RiskSecuRisk.GetFuncrksecuL_4_7Models(req, unpacker);
                int count = manageAccountModels.Count;
                string strMsgInfo = "";
                if (count <= 0)
                {
                    strMsgInfo = "试算成功，没有触发任何风控";
                    DirectOrder(true);
                    return;
                }

                // Compares the rows at trigger id 0 that have action "0" against all rows at
                // trigger id 0; e.g. two such rows, one with another action, give 1 against 2, so
                // the rule list is shown.
                if (manageAccountModels.Count(p => p.risk_rule_action == "0" && p.compli_trig_id == 0) == manageAccountModels.Count(o => o.compli_trig_id == 0))
                {
                    strMsgInfo = "试算成功，没有触发任何风控，是否立即下单？";
                    DirectOrder(true);
                    return;
                }
                foreach (var item in manageAccountModels.Where(p => p.risk_rule_action != "0" && p.compli_trig_id == 0))
                {
                    string risk_rule_action = item.risk_rule_action;
                    string remark_info = item.remark_info;
                    string risk_rule_actionContent = DataDictionaryCenter.Instance.GetNameByFieldValue(
                            "risk_rule_action", risk_rule_action);
                    // Rows with an empty remark are not listed; a single-space remark is shown as
                    // "无".
                    if (remark_info != "")
                    {
                        if (remark_info == " ")
                            remark_info = "无";
                        if (risk_rule_actionContent == "0")
                            risk_rule_actionContent = "无触发任何风险类型";
                        string contStr = string.Format(
                            "合规触发类型：{0}\n合规触发信息：{1}\n风险合规序号：{2}\n\n",
                            risk_rule_actionContent, remark_info, item.client_risk_rule_id);
                        strMsgInfo += contStr;
                    }
                }

                int autoConfirmNonRiskOrders = ConfigCenter.Instance.GetConfigInt(
                    ConfigType.bondCommandConfig, "focus_type", 1);
                // focus_type 1 (default) focuses Yes in the dialog, any other value No.
                CreateMessageBoxEventArg.DefaultButtonFocus ButtonFocus = autoConfirmNonRiskOrders == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Yes : CreateMessageBoxEventArg.DefaultButtonFocus.No;

                bool? isConfirm = false;
                // Invoke blocks this callback until the user closes the dialog, so isConfirm is
                // set when it is read below.
                this.Dispatcher.Invoke(new Action(() =>
                {

                    System.Windows.Controls.StackPanel messageForm = CreateStackPanel("", strMsgInfo);
                    isConfirm = ConfirmObject(messageForm,
                        "风险试算完毕,是否立即下单", ButtonFocus, true);
                }));
                if (isConfirm != true)
                    return;
                DirectOrder(false);
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0);
            }
        }

        /// <summary>
        /// 试算后下单
        /// </summary>
        /// <param name="IsAfterRisk"></param>
        private void DirectOrder(bool IsAfterRisk = false)
        {
            // With IsAfterRisk true a summary dialog is always shown, whatever befor_confirm says;
            // false sends at once because the risk dialog was already confirmed.
            if (IsAfterRisk)
            {
                long calcqty1 = 0;
                double value1 = 0d;
                if (this.VolumeUnit != "张")
                {
                    if (double.TryParse(AllAMT, out value1))
                    {
                        calcqty1 = this.CalcCommQty((long)((double)Volume / value1));
                    }
                }
                else { calcqty1 = this.CalcCommQty((long)Volume); }
                string strTips = string.Empty;
                // allamt is in 元. It is divided by 10000 for a 万元 display, as in
                // BeforOrderConfirm.
                double allamt = calcqty1 * Convert.ToDouble(AllAMT);
                string amt = this.OrderAMTUint.Equals("元") ? string.Format("{0:N2}{1}", allamt, this.OrderAMTUint) : string.Format("{0:N6}{1}", allamt / 10000, this.OrderAMTUint);
                strTips = strTips + AccountModelInfo.ToString() + "\t\n";
                strTips = strTips + (this.IsSelectBuy ? "买入" : "卖出") + "：" + this.SelectedContractCode.StockCode + " " + this.SelectedContractCode.StockName + "\t\n";
                strTips = strTips + "价格：" + Price + "\t\n";
                strTips = strTips + "数量：" + (calcqty1).ToString() + "张\t\n";
                strTips = strTips + "全价金额：" + amt + "\t\n";

                int autoConfirmNonRiskOrders = ConfigCenter.Instance.GetConfigInt(
                    ConfigType.bondCommandConfig, "focus_type", 1);
                CreateMessageBoxEventArg.DefaultButtonFocus ButtonFocus = autoConfirmNonRiskOrders == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Yes : CreateMessageBoxEventArg.DefaultButtonFocus.No;

                bool? isConfirm = false;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.Controls.StackPanel messageForm = CreateStackPanel("", strTips);
                    isConfirm = ConfirmObject(messageForm,
                        "风险试算通过,是否立即下达指令", ButtonFocus, true);

                }));
                if (isConfirm != true)
                    return;

            }
            //计算方式使用交易员-指令下达的方式
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            //定制发送协议
            ReqFunctdsecuL_3_70DTO dto = new ReqFunctdsecuL_3_70DTO(operatorInfo.CommonDTO)
            {
                co_no = AccountModelInfo.AccountInfo.CoNo,
                pd_no = AccountModelInfo.AccountInfo.Product_No,
                exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No,
                asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo
            };
            // Fills the same request as DoOrder, except that co_no comes from the account instead
            // of the operator; the quantity is computed again from the current inputs.
            dto.combo_code = this.IsComboVisiable == Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
            dto.exch_no = this.SelectedContractCode.Exchange_no;
            dto.stock_code = this.SelectedContractCode.StockCode;
            dto.comm_batch_no = operatorInfo.GetMaxCommandBatchNo();
            dto.comm_executor = this.IsOperatorVisiable == Visibility.Visible ? this.OperatorInfo.OperatorNo : 0;
            dto.comm_dir = this.IsSelectBuy ? (int)Direction.Buy : (int)Direction.Sell;
            dto.comm_limit_price = (double)Price;
            if (this.VolumeUnit != "张")
            {
                double value = 0d;
                double.TryParse(AllAMT, out value);
                dto.comm_qty = this.CalcCommQty((long)((double)Volume / value));
            }
            else
            {
                dto.comm_qty = this.CalcCommQty(Convert.ToInt64(Volume));
            }
            dto.comm_amt = OrderAMTUint == "元" ? this.OrderAMT : this.OrderAMT * 10000;
            dto.comm_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : Convert.ToInt32(this.CommandEndDate.ToString("yyyyMMdd"));
            dto.comm_end_time = Convert.ToInt32(this.CommandEndDate.ToString("HHmmss"));
            dto.comm_oper_way = "17";
            dto.remark_info = string.IsNullOrWhiteSpace(RemarkInfo) ? "" : ConfigDataCenter.CurrentUserName + System.DateTime.Now.ToString("yyyyMMdd") + RemarkInfo + ";" + System.Environment.NewLine;

            operatorInfo.TradeLogic.AsyncSend(dto, out string MessageID,
                Instance_OnReceviedCallBack);
        }

        /// <summary>
        /// 下达指令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return okCommand ?? (okCommand = new DelegateCommand(DoOrder));
            }
        }
        #endregion

        #region 键盘输入直接计算
        /// <summary>
        /// 设置参数
        /// </summary>
        public ICommand SetParamCommand
        {
            get
            {
                if (_setParamCommand == null)
                {
                    // After the parameter dialog is confirmed, the amount unit is reloaded
                    // (show_type defaults to 0 here, giving 万元) and the stored amount converted.
                    // In quantity mode the counterpart unit, its digits and value follow, and the
                    // shortcut percentages are reloaded only in that branch.
                    _setParamCommand = new DelegateCommand(() =>
                    {
                        DlgBondCommandPrarmViewModel vm = new DlgBondCommandPrarmViewModel();
                        bool? b = ShowDialog<DlgBondCommandPrarmView>(vm);
                        if (b != null && b == true)
                        {
                            OrderAMTUint = ConfigCenter.Instance.GetConfigInt(ConfigType.bondCommandConfig, "show_type", 0) == 0 ? "万元" : "元";
                            if (By_Qty)
                            {
                                CommVolumeUnit = OrderAMTUint;
                                CommVolumeDecimalDigits = OrderAMTDecimalDigits;
                                CaclCommInfo();
                                InitKJParam();

                            }
                        }
                    });
                }
                return _setParamCommand;
            }
        }

        /// <summary>
        /// 按比例选择数量
        /// </summary>
        public ICommand ChoseCountCmd
        {
            get
            {
                // Created on first access; each shortcut click recomputes Volume from the chosen
                // percentage.
                return _choseCountCmd ?? (_choseCountCmd = new DelegateCommand(SetVolumByCheck));
            }
        }

        /// <summary>
        /// Returns true, after an alert, when no account or no code is selected.
        /// </summary>
        private bool ValidateControl_SetVolumByCheck()
        {
            if (AccountModelInfo == null)
            {
                this.Alert("请先选择一个交易账户！");
                return true;
            }
            if (SelectedContractCode == null || SelectedContractCode.StockCode == null || SelectedContractCode.StockCode.Length == 0)
            {
                this.Alert("请先选择一个证券代码！");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sets Volume to a percentage of EnableCount. Before IsInited it does nothing; a missing
        /// account, code or price clears all shortcut toggles and refocuses the code box.
        /// </summary>
        public void SetVolumByCheck()
        {
            if (!IsInited) //防止初始化将指令数量设置为0
                return;

            if (ValidateControl_SetVolumByCheck())
            {
                IsSelectKJQ5 = IsSelectKJQ4 = IsSelectKJQ3 = IsSelectKJQ2 = IsSelectKJQ1 = false;
                ControlFocusEvent(this.StockCodeBox);
                return;
            }
            if (Price < 0.00001)
            {
                IsSelectKJQ5 = IsSelectKJQ4 = IsSelectKJQ3 = IsSelectKJQ2 = IsSelectKJQ1 = false;
                this.Alert("请输入订单价格！");
                ControlFocusEvent(this.StockCodeBox);
                return;
            }
            int pecentageIndex = 0;
            bool[] pecentageArr = { IsSelectKJQ1, IsSelectKJQ2, IsSelectKJQ3, IsSelectKJQ4, IsSelectKJQ5 };
            // The first set toggle wins; with none set index 0 is used, i.e. the first shortcut.
            for (int i = 0; i <= 4; i++)
            {
                if (pecentageArr[i])
                {
                    pecentageIndex = i;
                    break;
                }
            }
            oldIndex = pecentageIndex;
            double[] pecentage = { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };
            CurrentDenominator = pecentage[oldIndex] / 100;
            double calTmpamt = EnableCount * CurrentDenominator;

            // The proportion result is stored as computed, without rounding to whole 张.
            isbyother = true;
            double allamt = 0.0;
            if (!double.TryParse(AllAMT, out allamt) || AllAMT == "")           //价格已经改成双向绑定
            {
                Volume = 0;
            }
            else
            {
                // Buy by quantity divides the funds share by the full price, e.g. 20% of 1,000,000
                // at 101.734 gives 1965.9 张; buy by amount uses the 200,000 元 directly. Sell by
                // quantity takes the share of the sellable 张; sell by amount multiplies it by the
                // full price.
                if (IsSelectBuy)
                {
                    if (By_Qty)
                    {
                        Volume = calTmpamt / allamt;
                    }
                    else
                    {
                        Volume = calTmpamt;
                    }
                }
                else if (IsSelectSell)
                {
                    if (By_Qty)
                    {
                        Volume = calTmpamt;
                    }
                    else
                    {
                        Volume = calTmpamt * allamt;
                    }
                }
            }
            isbyother = false;
        }
        #endregion

        /// <summary>
        /// Fills the counterpart of Volume from the full price; an unparsable AllAMT leaves it
        /// unchanged, and a zero Price counts as a zero full price.
        /// </summary>
        private void CaclCommInfo()
        {
            double result;
            double value = 0.0;
            if (!double.TryParse(AllAMT, out value))
                return;

            if (Price == 0)
            {
                value = 0d;
            }

            // By amount: Volume / full price, or 0 when that price is 0; e.g. 1,000,000 / 101.734
            // = 9829.56, which the CommVolumeVaule setter rounds to 9830 for a buy with MinUnit
            // 10.
            if (By_Amt)
            {
                result = (double)Volume / value;
                if (value == 0)
                {
                    CommVolumeVaule = 0;
                    return;
                }
                CommVolumeVaule = result;
            }
            else if (By_Qty)
            {
                double mount = 0;
                if (CommVolumeUnit == "元")
                {
                    mount = value * (double)Volume;
                }
                else
                {
                    mount = value * (double)Volume / 10000;
                }
                CommVolumeVaule = mount;
            }

        }


        /// <summary>
        /// Removes the quote subscription and every handler attached in the constructor, then saves
        /// the settings template before the base clean-up runs.
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);

            ContractCodeCenter.OnBondCodeInfoRecevied -= Instance_OnBondCodeInfoRecevied;

            //交易数据更新回掉
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= Instance_OnPositionsUpdated;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate -= InStockTradingDataCenter_OnStockGroupUnitUpdate;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;

            EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickArg>>().Unsubscribe(DoUpdateByDoubleClickPosition);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);

            SaveSetConfig();
            base.UnInit();
        }

        #endregion
    }
}
