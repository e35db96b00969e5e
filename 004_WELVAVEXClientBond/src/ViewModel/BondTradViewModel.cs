/*
 * Drives a bond order-entry panel. It tracks the chosen account, bond code, buy/sell direction,
 * price, and an input that is either a quantity in 张 or an amount in 元. From the price it derives
 * the full price: the net price plus accrued interest unless the bond's flags say the price
 * already is the full one. It also derives the figure in the other unit. Cash, positions, code
 * lists and stock groups arrive through data-center events subscribed in the constructor, and
 * quotes arrive through OnQuotationRecevied; both feed EnableCount and the default price. An order
 * runs DoOrder, then optionally the risk trial DoRiskCalc, then DirectOrder, which splits
 * quantities above MaxQty into batch slices sent by SendOrderInfo under a shared lock. UnInit
 * detaches the data-center handlers and the double-click subscription, then saves the panel
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Practices.Prism.PubSubEvents;
using LDsdkDefineEx;

using System.Linq;
using WELVAVEX.Client.Bond.Model;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.ContractCode;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Bond.ParamDialog.ViewModel;
using WELVAVEX.Client.Bond.ParamDialog.View;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.Data;
using System.Threading.Tasks;
using BondBaseInfo = WELVAVEX.Client.Bond.Model.BondBaseInfo;

namespace WELVAVEX.Client.Bond.ViewModel
{
    /// <summary>
    /// Implements IQuotaCallBack so that QuotationDataCenter can deliver quotes for the code
    /// subscribed in ReqLastQuotation to OnQuotationRecevied.
    /// </summary>
    public class BondTradViewModel: LDViewModelBase, IQuotaCallBack
    {
        /// <summary>
        /// Raised with a control name ("RadAutoCompleteBoxStock") after orders and failed shortcut
        /// checks, so the view can move focus back to the code box. It is invoked directly, so the
        /// view must attach a handler before any order completes.
        /// </summary>
        public  delegate void ControlFocusHandler(string controlName);
        public event ControlFocusHandler ControlFocusEvent;
        /// <summary>
        /// While true, the Price setter sets AllAMT to null instead of recomputing the full price.
        /// AffterOrderInitCode sets this flag around clearing Price.
        /// </summary>
        private bool IsClear = false;
        /// <summary>
        /// Set in the constructor's finally block. SetVolumByCheck ignores shortcut clicks until
        /// then, so property sets made during construction cannot fill Volume, and the flag is set
        /// even if construction throws.
        /// </summary>
        private bool IsInited;

        /// <summary>
        /// The constructor subscribes to the data centers, requests the bond code list, restores
        /// saved settings and shortcut values, and subscribes to position double-clicks. Any
        /// exception is swallowed, so the view model is still created with whatever state was
        /// reached before the failure.
        /// </summary>
        public BondTradViewModel()
        {
            ClearSelectionCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(OnClearSelectionCommandExecuted);
            crossButtonVisibility = Visibility.Hidden;
            try
            {
                // The handler is attached before the query is issued, so a reply raised during or
                // right after QueryBondCodeInfo still reaches Instance_OnBondCodeInfoRecevied.
                ContractCodeCenter.OnBondCodeInfoRecevied += Instance_OnBondCodeInfoRecevied;
                ContractCodeCenter.QueryBondCodeInfo();
                AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InStockAccountDataCenter_OnAccountForQueryUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionForQueryUpdate += InStockTradingDataCenter_OnStockPositionForQueryUpdate;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnPositionsUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate += InStockTradingDataCenter_OnStockGroupUnitUpdate;
                AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;
                // When getBoolUpdateWay is false, positions are taken from the trading data
                // center's local cache at once. Otherwise they come from explicit queries.
                if (!TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                {
                    GetPositions();
                }
                // The template must be loaded before IntSetConfig, which reads the account,
                // direction and order mode from st.
                st = SetupTemplateHelper.LoadFromServer(configtype);
                // A stored show_type of 0 gives 万元, any other value gives 元, and the fallback here
                // is 1 (元). Setting the unit also sets OrderAMTDecimalDigits to 2 or 6.
                OrderAMTUint = ConfigCenter.Instance.GetConfigInt(configtype, "show_type", 1) == 0 ? "万元" : "元";
                IntSetConfig();
                EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
                InitKJParam();
                PriceStepValue = 0.001;
                // IntSetConfig has already chosen the order mode by this point. If st.OrderWay was
                // true, VolumeUnit is 元 and the step becomes 1000; in quantity mode it is 张 and
                // the step becomes 10.
                VolumeSmallChange = VolumeUnit == "张" ? 10 : 1000;
                EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickArg>>().Subscribe(DoUpdateByDoubleClickPosition);
                IsPreOrder = ConfigDataCenter.IsPreOrder ? Visibility.Visible : Visibility.Collapsed;
                // Called once with null to fill ComboInfos at startup. The handler ignores its
                // argument and rebuilds the list from the data center.
                InStockTradingDataCenter_OnStockGroupUnitUpdate(null);
            }
            catch
            {
            }
            finally
            {
                IsInited = true;
            }
        }

        #region 多选按钮绑定恢复
        /// <summary>
        /// Bound to the code box's clear action.
        /// </summary>
        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> ClearSelectionCommand { get; private set; }
        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Setting null hides the cross button, refreshes available figures, resets the quote
            // and Price, and blanks StockName, all through the SelectedContractCode setter.
            SelectedContractCode = null;
        }
        #endregion

        #region WPF绑定
        #region 十字清除按钮的显示隐藏
        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set
            {
                SetProperty(ref crossButtonVisibility, value, () => CrossButtonVisibility);
            }
        }
        #endregion

        /// <summary>
        /// Only toggles the cross button. The order logic reads SelectedContractCode, not this
        /// property.
        /// </summary>
        private StockCodeInfo selectedstockModel;
        public StockCodeInfo SelectedStockModel
        {
            get { return selectedstockModel; }
            set
            {
                if (selectedstockModel != value)
                {
                    SetProperty(ref selectedstockModel, value, () => SelectedStockModel);
                    if (value != null) { CrossButtonVisibility = Visibility.Visible; } else { CrossButtonVisibility = Visibility.Hidden; }
                }
            }
        }
        #endregion

        #region 按组下单

        /// <summary>
        /// Name sent through ControlFocusEvent; it must match the name the view uses for its code
        /// input control.
        /// </summary>
        private string StockCodeBox = "RadAutoCompleteBoxStock";
        private Visibility _IsComboVisiable = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// 控制按组下单多股票池的显示
        /// </summary>

        public Visibility IsComboVisiable
        {
            get { return _IsComboVisiable; }
            set { SetProperty(ref _IsComboVisiable, value, () => IsComboVisiable); }
        }

        private ObservableCollection<StockGroupUnitModel> _ComboInfos = new ObservableCollection<StockGroupUnitModel>();
        /// <summary>
        /// 可选择股票组合集合
        /// </summary>
        public ObservableCollection<StockGroupUnitModel> ComboInfos
        {
            get { return _ComboInfos; }
            set { SetProperty(ref _ComboInfos, value, () => ComboInfos); }
        }

        private StockGroupUnitModel _SelectComboInfo;
        /// <summary>
        /// 选择的股票组合信息
        /// </summary>
        public StockGroupUnitModel SelectComboInfo
        {
            get { return _SelectComboInfo; }
            set
            {
                SetProperty(ref _SelectComboInfo, value, () => SelectComboInfo);
                // Publishes on every assignment, including a repeat of the same value. A null
                // selection is published as a single space, which is the "no combo" code used in
                // every order request here.
                EventAggregator.GetEvent<PubSubEvent<SelectBondComboInfoEventArgs>>().Publish(new SelectBondComboInfoEventArgs() { IsCommand = false, ComboCode = value == null ? " " : value.ComboCode });
            }
        }
        #endregion

        /// <summary>
        /// Data-center callbacks carrying a different ClientType are ignored by the query handlers.
        /// </summary>
        private ClientType clientType = ClientType.Bond;
        /// <summary>
        /// Holds the panel settings loaded from the server. SaveSetConfig writes back into the same
        /// instance before sending it.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// The key for every ConfigCenter lookup and for the template load and save.
        /// </summary>
        private ConfigType configtype = ConfigType.ConfigTypeBondTradFct;

        #region 参数设置

        /// <summary>
        /// Restores panel state from st. It first looks for the account matching all four saved
        /// keys (asset account, company, exchange group, product) and falls back to the first
        /// account. Setting AccountModelInfo triggers UpdateData and resets Volume. Direction is
        /// set before the order mode. When st.OrderWay is false, By_Amt=false does nothing and
        /// By_Qty=true switches on quantity mode. When it is true, By_Amt switches on amount mode
        /// and the later By_Qty=false is a no-op.
        /// </summary>
        private void IntSetConfig()
        {
            if (st != null)
            {
                IsLockAccount = st.IsLockAccount;
                if (AccountHelper.Accounts != null)
                {
                    AccountModelInfo = AccountHelper.Accounts.FirstOrDefault(o => o.AccountInfo.AssetAccoNo == st.AssetAccoNo && o.AccountInfo.CoNo == st.CoNo && o.AccountInfo.Exch_group_No == st.Exch_group_No && o.AccountInfo.Product_No == st.Product_No);
                    if (AccountModelInfo == null) { AccountModelInfo = AccountHelper.Accounts.FirstOrDefault(); }
                }
                IsLockDir = st.IsLockDir;
                IsLockOrderWay = st.IsLockOrderWay;
                SelectDir();
                By_Amt = st.OrderWay;
                By_Qty = !By_Amt;
            }
        }
        /// <summary>
        /// With the direction locked, st.Dir decides: 1 buy, 2 sell, 3 neither, anything else buy.
        /// Unlocked, st.DefOrderDir decides: 2 sell, anything else buy.
        /// </summary>
        private void SelectDir()
        {
            if (IsLockDir)
            {
                switch (st.Dir)
                {
                    case 1:
                        IsSelectBuy = true;
                        IsSelectSell = false;
                        break;

                    case 2:
                        IsSelectBuy = false;
                        IsSelectSell = true;
                        break;

                    // Both setters act only when set to true, so clearing both leaves the styles,
                    // labels and EnableCount from the previous direction in place.
                    case 3:
                        IsSelectBuy = false;
                        IsSelectSell = false;
                        break;

                    default:

                        IsSelectBuy = true;
                        IsSelectSell = false;
                        break;
                }
            }
            else
            {
                switch (st.DefOrderDir)
                {
                    case 1:
                        IsSelectBuy = true;
                        IsSelectSell = false;
                        break;

                    case 2:
                        IsSelectBuy = false;
                        IsSelectSell = true;
                        break;

                    default:
                        IsSelectBuy = true;
                        IsSelectSell = false;
                        break;
                }
            }
        }


        private bool _IsLockAccount = false;
        /// <summary>
        /// 锁定账户
        /// </summary>
        public bool IsLockAccount
        {
            get { return _IsLockAccount; }
            set
            {
                if (_IsLockAccount != value)
                {
                    SetProperty(ref _IsLockAccount, value, () => IsLockAccount);
                }
            }
        }

        private bool _IsLockDir = false;
        /// <summary>
        /// 锁定方向
        /// </summary>
        public bool IsLockDir
        {
            get { return _IsLockDir; }
            set { SetProperty(ref _IsLockDir, value, () => IsLockDir); }
        }

        /// <summary>
        /// Copies the current panel state into st and saves it on the server. It runs on
        /// StopWorkEventArg and from UnInit.
        /// </summary>
        public void SaveSetConfig()
        {

            st.IsLockAccount = IsLockAccount;
            st.IsLockDir = IsLockDir;
            if (AccountModelInfo != null)
            {
                st.AssetAccoNo = AccountModelInfo.AccountInfo.AssetAccoNo;
                st.Product_No = AccountModelInfo.AccountInfo.Product_No;
                st.Exch_group_No = AccountModelInfo.AccountInfo.Exch_group_No;
                st.CoNo = AccountModelInfo.AccountInfo.CoNo;
            }
            st.OrderWay = By_Amt;
            st.IsLockOrderWay = IsLockOrderWay;
            // Only two states are stored. Sell gives Dir and DefOrderDir 2; buy, and also the
            // state with neither direction selected, gives 1. A locked "neither" setting therefore
            // comes back as buy.
            if (IsSelectSell)
            {
                st.Dir = 2;
                st.DefOrderDir = 2;
            }
            else
            {
                st.Dir = 1;
                st.DefOrderDir = 1;
            }
            SetupTemplateHelper.SaveToServer(st, configtype);
        }
        /// <summary>
        /// Subscribed in the constructor to StopWorkEventArg so that settings are saved when work
        /// stops.
        /// </summary>
        private void ForceToSave(WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg obj)
        {
            this.SaveSetConfig();
        }
        #endregion

        private string bondTradView2 = "BondTradView";
        /// <summary>
        /// 切换到盘后固定收益产品tab页标识
        /// </summary>
        public string BondTradView2
        {
            get { return bondTradView2; }
            set { SetProperty(ref bondTradView2, value, () => BondTradView2); }
        }

        /// <summary>
        /// Unit label for EnableCount. The direction setters change it: 元 for buy (cash), 张 for
        /// sell (quantity).
        /// </summary>
        private string _enableCountUnit = "张";
        public string EnableCountUnit
        {
            get { return _enableCountUnit; }
            set { SetProperty(ref _enableCountUnit, value, () => EnableCountUnit); }
        }

        /// <summary>
        /// Unit of the Volume input: 张 in quantity mode, 元 in amount mode. The old and new values
        /// are captured before SetProperty so the queued action can see which way the unit changed.
        /// </summary>
        private string volumeUnit = "张";
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set
            {
                var oldMode = volumeUnit;
                var newMode = value;
                SetProperty(ref volumeUnit, value, () => VolumeUnit);

                // Queued on the dispatcher. When set from the UI thread, it runs after the
                // caller's own synchronous VolumeSmallChange assignment (for example in By_Amt),
                // so the step set here is the one that stays.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (newMode != oldMode)
                    {
                        // Leaving 元 (moving to 张) gives a step of 1000, or 10 for StockType 24.
                        // Leaving 张 (moving to 元) gives 100000, or 1000 for StockType 24.
                        if (oldMode == "元")
                        {
                            isbyother = true;
                            isbyother = false;
                            VolumeSmallChange = 1000;

                            if (SelectedContractCode != null && SelectedContractCode.StockType == 24)
                            {
                                VolumeSmallChange = 10;
                            }
                        }
                        else if (oldMode == "张")
                        {
                            isbyother = true;
                            isbyother = false;
                            VolumeSmallChange = 100000;

                            if (SelectedContractCode != null && SelectedContractCode.StockType == 24)
                            {
                                VolumeSmallChange = 1000;
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Decimal places used to round Volume: 2 in amount mode and 0 in quantity mode.
        /// </summary>
        private int _volumeDecimal = 2;
        public int VolumeDecimal
        {
            get { return _volumeDecimal; }
            set { SetProperty(ref _volumeDecimal, value, () => VolumeDecimal); }
        }

        #region 债券代码自动完成框相关数据和属性
        /// <summary>
        /// Spinner step for the Volume box. It is set from the code's MinUnit and unit mode here,
        /// and again in SelectedContractCode, By_Amt, By_Qty and VolumeUnit.
        /// </summary>
        private double _VolumeSmallChange;
        /// <summary>
        /// 数量或者订单价值增、减量
        /// </summary>
        public double VolumeSmallChange
        {
            get { return _VolumeSmallChange; }
            set
            {
                SetProperty(ref _VolumeSmallChange, value, () => VolumeSmallChange);
            }
        }

        /// <summary>
        /// Replaced as a whole list by Instance_OnBondCodeInfoRecevied. It feeds the code
        /// auto-complete box.
        /// </summary>
        private List<BondCodeInfo> bondInfos;

        public List<BondCodeInfo> BondInfos
        {
            get { return bondInfos; }
            set { SetProperty(ref bondInfos, value, () => BondInfos); }
        }
        #endregion
        #region  账户
        private AccountHelper _accountHelper = new AccountHelper("3");
        public AccountHelper AccountHelper
        {
            get { return _accountHelper; }
            set { SetProperty(ref _accountHelper, value, () => AccountHelper); }
        }

        /// <summary>
        /// The selected trading account. Many methods read it directly, and ValidateControl rejects
        /// orders while it is null.
        /// </summary>
        private AccountExpand _accountModelInfo;
        /// <summary>
        /// 账户信息
        /// </summary>
        public AccountExpand AccountModelInfo
        {
            get { return _accountModelInfo; }
            set
            {
                SetProperty(ref _accountModelInfo, value, () => AccountModelInfo);
                // A non-null account refreshes available cash or positions through UpdateData and
                // clears Volume. Dispatcher.Invoke blocks the caller until both are done;
                // assigning null leaves them untouched.
                if (value != null)
                    Dispatcher.Invoke(new Action(() =>
                    {
                        UpdateData();
                        Volume = 0;
                    }));
            }
        }

        private string codeText;
        /// <summary>
        /// AutoCompleteBox双向绑定属性代码
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set
            {
                SetProperty(ref codeText, value, () => CodeText);
            }
        }

        /// <summary>
        /// Starts as an empty instance, not null. It becomes null only through the clear command,
        /// order clean-up or a cleared selection.
        /// </summary>
        private StockCodeInfo selectedContractCode = new StockCodeInfo();
        /// <summary>
        /// 选中代码
        /// </summary>
        public StockCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            // The setter first sets the spinner step: MinUnit in 张 mode or MinUnit×100 in 元 mode,
            // with a fixed 10 or 1000 for StockType 24. For example, MinUnit 10 in 元 mode gives a
            // step of 1000. It then refreshes availability, resets the quote and Price, sets
            // StockName, and asks the server for the bond's base data.
            set
            {
                SetProperty(ref selectedContractCode, value, () => SelectedContractCode);
                if (value != null)
                {
                    CrossButtonVisibility = Visibility.Visible;
                    if (VolumeUnit == "张")
                    {
                        VolumeSmallChange = value.MinUnit;
                        if (value.StockType == 24)
                        {
                            VolumeSmallChange = 10;
                        }
                    }
                    else
                    {
                        VolumeSmallChange = value.MinUnit * 100;
                        if (value.StockType == 24)
                        {
                            VolumeSmallChange = 1000;
                        }
                    }
                }
                else
                {
                    CrossButtonVisibility = Visibility.Hidden;
                }
                UpdateData();
                // ReqLastQuotation sets Price to 0 and arms autoPrice, so the first quote for the
                // new code fills in the price.
                ReqLastQuotation();
                if (value == null)
                    StockName = "";
                else
                    StockName = value.StockName;
                if (value != null)
                {
                    // Asynchronous base-data query limited to one row. req_OnReceviedCallBack
                    // matches the reply against the code selected at reply time and stores the
                    // result in SelectStockBaseInfo, which drives the accrued-interest part of the
                    // full price.
                    var @operator = OperatorManager.Instance.GetOperatorInfo();
                    var req = new ReqFuncpubL_1_84DTO(@operator.CommonDTO);
                    req.exch_no_str = selectedContractCode.Exchange_no.ToString();
                    req.stock_code = selectedContractCode.StockCode;
                    req.row_count = 1;
                    string address;
                    @operator.TradeLogic.AsyncSend(req, out address, req_OnReceviedCallBack);
                }
            }
        }

        /// <summary>
        /// Base data of the selected bond: its price flags and accrued interest per unit. The
        /// getter creates an empty instance on first read, so readers never receive null; assigning
        /// null only lasts until the next read.
        /// </summary>
        private BondBaseInfo _selectStockBaseInfo = null;
        /// <summary>
        /// 债券全价
        /// </summary>
        public BondBaseInfo SelectStockBaseInfo
        {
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
                SetProperty(ref _selectStockBaseInfo, value, () => SelectStockBaseInfo);
                
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Net-price rule. When net_price_flag is 2, or is 1 with bond_rate_type 3, the
                    // entered price is used as is. In every other case the accrued interest is
                    // added. For example, Price 99.5, accrued 1.234 and PriceDecimal 3 give AllAMT
                    // "100.734".
                    if (SelectStockBaseInfo.net_price_flag != 2 && (SelectStockBaseInfo.net_price_flag != 1 || SelectStockBaseInfo.bond_rate_type != 3))
                    {
                        AllAMT = ((double)_price + SelectStockBaseInfo.bond_accr_intrst).ToString(string.Format("N{0}", PriceDecimal));
                    }
                    else
                        AllAMT = ((double)_price).ToString(string.Format("N{0}", PriceDecimal));
                }));
            }
        }
        /// <summary>
        /// Display name of the selected code. It is blanked when the selection is cleared.
        /// </summary>
        private string stockName;
        public string StockName
        {
            get { return stockName; }
            set
            {
                SetProperty(ref stockName, value, () => StockName);
            }
        }

        /// <summary>
        /// Latest quote for the selected code, rebuilt on each quote. SetDefPrice reads it only
        /// when its StockCode equals CodeText.
        /// </summary>
        private StockRealTime _realTimeData;
        /// <summary>
        /// 代码行情数据
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set
            {
                SetProperty(ref _realTimeData, value, () => RealTimeData);
            }
        }

        /// <summary>
        /// 价格精度
        /// </summary>
        private int _pricedecimal = 3;

        /// <summary>
        /// Digits used in the "N" format of AllAMT. The "N" format also inserts group separators,
        /// so 1234.5 with 3 digits becomes "1,234.500".
        /// </summary>
        public int PriceDecimal
        {
            get { return _pricedecimal; }
            set { SetProperty(ref _pricedecimal, value, () => PriceDecimal); }
        }

        /// <summary>
        /// Entered net price. It is never null after a set, because null becomes 0.
        /// </summary>
        private double? _price = 0.0;
        /// <summary>
        /// 价格
        /// </summary>
        public double? Price
        {
            get { return _price; }
            // Every set recomputes the full price in AllAMT with the same rule as
            // SelectStockBaseInfo, and then the opposite-unit figure through CalcOrderInfo. While
            // IsClear is set, AllAMT becomes null and CalcOrderInfo returns early because the
            // parse fails.
            set
            {
                if (value == null)
                    value = 0;
                SetProperty(ref _price, value, () => Price);
                if (!IsClear)
                {if (SelectStockBaseInfo != null)
                    {
                        if (_selectStockBaseInfo.net_price_flag != 2 && (_selectStockBaseInfo.net_price_flag != 1 || _selectStockBaseInfo.bond_rate_type != 3))
                        {
                            AllAMT = ((double)_price + _selectStockBaseInfo.bond_accr_intrst).ToString(string.Format("N{0}", PriceDecimal));
                        }
                        else
                            AllAMT = ((double)_price).ToString(string.Format("N{0}", PriceDecimal));
                    }
                    else
                        AllAMT = ((double)_price).ToString(string.Format("N{0}", PriceDecimal));
                }
                else
                    AllAMT = null;
                CalcOrderInfo();
            }
        }


        /// <summary>
        /// Price spinner step. The constructor sets it to 0.001 as well.
        /// </summary>
        private double _priceStepValue = 0.001;
        /// <summary>
        /// 价格输入框步进值
        /// </summary>
        public double PriceStepValue
        {
            get { return _priceStepValue; }
            set { SetProperty(ref _priceStepValue, value, () => PriceStepValue); }
        }

        /// <summary>
        /// 转换生成，不需要数据绑定设置
        /// </summary>
        private string _AllAMT;
        /// <summary>
        /// Full price per unit, kept as formatted text, that every amount calculation parses.
        /// Setting it also recomputes OrderAMT.
        /// </summary>
        public string AllAMT
        {
            get { return _AllAMT; }
            set
            {
                SetProperty(ref _AllAMT, value, () => AllAMT);
                double price;
                // If the text does not parse or is 0, the net Price is used instead. In 张 mode the
                // quantity is Volume; in 元 mode Volume is money, so the quantity is
                // CalcOrderQty(Volume / price). OrderAMT receives the full amount in 元. For
                // example, "100.734" × 50 张 gives 5036.7.
                double.TryParse(AllAMT, out price);
                price = price != 0 ? price : (double)Price;

                double tempVolume = VolumeUnit == "张" ? (double)Volume : CalcOrderQty((long)((double)_volume / price));

                OrderAMT = Convert.ToDouble(_AllAMT) * (double)tempVolume;

            }
        }
        #endregion

        #region 左下角快捷键
        #region kj1~kj5
        /// <summary>
        /// Shortcut percentages of EnableCount, loaded by InitKJParam and used by SetVolumByCheck.
        /// </summary>
        public double KJQty1;
        public double KJQty2;
        public double KJQty3;
        public double KJQty4;
        public double KJQty5;

        private string kJQty1_Content;

        public string KJQty1_Content
        {
            get { return kJQty1_Content; }
            set
            {
                SetProperty(ref kJQty1_Content, value, () => KJQty1_Content);
            }
        }
        private string kJQty2_Content;

        public string KJQty2_Content
        {
            get { return kJQty2_Content; }
            set
            {
                SetProperty(ref kJQty2_Content, value, () => KJQty2_Content);
            }
        }
        private string kJQty3_Content;

        public string KJQty3_Content
        {
            get { return kJQty3_Content; }
            set
            {
                SetProperty(ref kJQty3_Content, value, () => KJQty3_Content);
            }
        }
        private string kJQty4_Content;

        public string KJQty4_Content
        {
            get { return kJQty4_Content; }
            set
            {
                SetProperty(ref kJQty4_Content, value, () => KJQty4_Content);
            }
        }
        private string kJQty5_Content;

        public string KJQty5_Content
        {
            get { return kJQty5_Content; }
            set
            {
                SetProperty(ref kJQty5_Content, value, () => KJQty5_Content);
            }
        }
        /// <summary>
        /// Check states of the five shortcut buttons. SetVolumByCheck uses the first checked one
        /// and clears all five when its checks fail.
        /// </summary>
        private bool _isSelectKJQ1;

        public bool IsSelectKJQ1
        {
            get { return _isSelectKJQ1; }
            set { SetProperty(ref _isSelectKJQ1, value, () => IsSelectKJQ1); }
        }

        private bool _isSelectKJQ2;

        public bool IsSelectKJQ2
        {
            get { return _isSelectKJQ2; }
            set { SetProperty(ref _isSelectKJQ2, value, () => IsSelectKJQ2); }
        }

        private bool _isSelectKJQ3;

        public bool IsSelectKJQ3
        {
            get { return _isSelectKJQ3; }
            set { SetProperty(ref _isSelectKJQ3, value, () => IsSelectKJQ3); }
        }

        private bool _isSelectKJQ4;

        public bool IsSelectKJQ4
        {
            get { return _isSelectKJQ4; }
            set { SetProperty(ref _isSelectKJQ4, value, () => IsSelectKJQ4); }
        }

        private bool _isSelectKJQ5;

        public bool IsSelectKJQ5
        {
            get { return _isSelectKJQ5; }
            set { SetProperty(ref _isSelectKJQ5, value, () => IsSelectKJQ5); }
        }
        public bool iskjq = true;

        /// <summary>
        /// Number of decimals kept in the shortcut percentages.
        /// </summary>
        private int KJQtyDec = 1;
        /// <summary>
        /// Reads the five percentages from config, with defaults 20, 25, 33, 50 and 100, rounded to
        /// one decimal. A stored 33.33 becomes 33.3 and is labelled "33.3%". It runs at
        /// construction and again after the parameter dialog is accepted.
        /// </summary>
        private void InitKJParam()
        {
            iskjq = ConfigCenter.Instance.GetConfigBool(configtype, "is_KJQ", true);
            KJQty1 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 20.0), KJQtyDec);
            KJQty2 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 25.0), KJQtyDec);
            KJQty3 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33.0), KJQtyDec);
            KJQty4 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 50.0), KJQtyDec);
            KJQty5 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value5", 100.0), KJQtyDec);
            KJQty1_Content = Math.Round(KJQty1, KJQtyDec) + "%";
            KJQty2_Content = Math.Round(KJQty2, KJQtyDec) + "%";
            KJQty3_Content = Math.Round(KJQty3, KJQtyDec) + "%";
            KJQty4_Content = Math.Round(KJQty4, KJQtyDec) + "%";
            KJQty5_Content = Math.Round(KJQty5, KJQtyDec) + "%";
        }

        #endregion
        #endregion
        #region 订单和参数
        /// <summary>
        /// Direction tag for the view: "buy" or "sell".
        /// </summary>
        private string _bsModelType = string.Empty;

        public string BSModelType
        {
            get { return _bsModelType; }
            set { SetProperty(ref _bsModelType, value, () => BSModelType); }
        }

        private Style _ButtonStyle;

        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty(ref _ButtonStyle, value, () => ButtonStyle); }
        }

        private Style backgroundBrush;

        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value, () => BackgroundBrush); }
        }

        private bool _orderDirBuy = false;

        /// <summary>
        /// 买入
        /// </summary>
        public bool IsSelectBuy
        {
            get { return _orderDirBuy; }
            set
            {
                if (_orderDirBuy != value)
                {
                    SetProperty(ref _orderDirBuy, value, () => IsSelectBuy);
                    if (value)
                    {
                        // Setting the other direction to false does not recurse, because the sell
                        // setter acts only when set to true.
                        IsSelectSell = false;
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = Application.Current.FindResource("BuyButtonStyle") as Style;
                        EnableCountName = "可用资金";
                        EnableCountUnit = "元";
                        BSModelType = "buy";
                        if (TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                        {
                            QueryPositionAndAvailiable();
                        }
                        else
                        {
                            SetEnableCount(value);
                            Volume = 0;
                        }
                        SetDefPrice(ConfigCenter.Instance.GetConfigStr(configtype, "buy_price_type"));
                        OrderWayColor = "buy";
                    }
                }
            }
        }

        private bool _orderDirSale = false;

        /// <summary>
        /// 卖出
        /// </summary>
        public bool IsSelectSell
        {
            get { return _orderDirSale; }
            set
            {
                if (_orderDirSale != value)
                {
                    SetProperty(ref _orderDirSale, value, () => IsSelectSell);
                    if (value)
                    {
                        IsSelectBuy = false;
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = Application.Current.FindResource("SellButtonStyle") as Style;
                        BSModelType = "sell";
                        EnableCountName = "可卖数量";
                        EnableCountUnit = "张";
                        if (TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                        {
                            QueryPositionAndAvailiable();
                        }
                        else
                        {
                            // IsSelectBuy was cleared a few lines above, so this runs the sell
                            // branch and looks up the position's Order_available_qty.
                            SetEnableCount(IsSelectBuy);
                            Volume = 0;
                        }
                        SetDefPrice(ConfigCenter.Instance.GetConfigStr(configtype, "sell_price_type"));
                        OrderWayColor = "sell";

                    }
                }
            }
        }
        /// <summary>
        /// 当前选择执行区分颜色
        /// </summary>
        private string _orderWayColor;
        public string OrderWayColor
        {
            get
            {
                return _orderWayColor;
            }
            set
            {
                SetProperty(ref _orderWayColor, value, () => OrderWayColor);
            }
        }

        /// <summary>
        /// Amount mode. Volume becomes money in 元 with 2 decimals, and the opposite figure is a
        /// quantity in 张 with 0 decimals. VolumeUnit is switched before Volume is cleared. The step
        /// is MinUnit×100, or 0 without a code, though the VolumeUnit setter's queued step replaces
        /// it when the unit actually changes.
        /// </summary>
        private bool _by_Amt;

        public bool By_Amt
        {
            get { return _by_Amt; }
            set
            {
                SetProperty(ref _by_Amt, value, () => By_Amt);
                if (value)
                {
                    By_Qty = false;

                    VolumeUnit = "元";
                    Volume = 0;
                    VolumeDecimal = 2;
                    OrderWayName = "订单金额";
                    OrderVolumeName = "订单数量";
                    OrderVolumeVaule = 0;
                    OrderVolumeUnit = "张";
                    OrderVolumeDecimalDigits = 0;
                    if (SelectedContractCode != null)
                        VolumeSmallChange = SelectedContractCode.MinUnit * 100;
                    else
                        VolumeSmallChange = 0 * 100;
                }
            }
        }

        /// <summary>
        /// Quantity mode. Volume is a count in 张, and the opposite figure is the full amount,
        /// seeded from OrderAMT in the current OrderAMTUint with its decimals. Setting false does
        /// nothing beyond storing the value; By_Amt switches back by setting it false.
        /// </summary>
        private bool _by_Qty;

        public bool By_Qty
        {
            get { return _by_Qty; }
            set
            {
                SetProperty(ref _by_Qty, value, () => By_Qty);
                if (value)
                {
                    By_Amt = false;
                    VolumeUnit = "张";
                    VolumeDecimal = 0;
                    Volume = 0;
                    OrderWayName = "订单数量";
                    OrderVolumeName = "全价金额";
                    OrderVolumeVaule = OrderAMT;
                    OrderVolumeUnit = OrderAMTUint;
                    OrderVolumeDecimalDigits = OrderAMTDecimalDigits;
                    if (SelectedContractCode != null)
                        VolumeSmallChange = SelectedContractCode.MinUnit;
                    else
                        VolumeSmallChange = 0;
                }
            }
        }

        private bool _isLockOrderWay;

        public bool IsLockOrderWay
        {
            get { return _isLockOrderWay; }
            set { SetProperty(ref _isLockOrderWay, value, () => IsLockOrderWay); }
        }

        private string _orderWayName;
        /// <summary>
        /// 订单方式：数量或金额
        /// </summary>
        public string OrderWayName
        {
            get { return _orderWayName; }
            set { SetProperty(ref _orderWayName, value, () => OrderWayName); }
        }

        /// <summary>
        /// Figure shown beside Volume in the other unit: a quantity in amount mode or a full amount
        /// in quantity mode.
        /// </summary>
        private double? _orderVolumeVaule;
        /// <summary>
        /// 与选择的订单方式相反的订单数量或订单金额
        /// </summary>
        public double? OrderVolumeVaule
        {
            get { return _orderVolumeVaule; }
            set
            {
                // With a code selected, a MinUnit of 0 or less is replaced by 1000 on the shared
                // code object. In amount mode the incoming quantity is rounded to a whole number
                // and passed through CalcOrderQty: buying 995.02 with MinUnit 10 becomes 995 and
                // then 990. If neither mode is on, the value is dropped. Without a code it is
                // stored unchanged.
                if (SelectedContractCode != null)
                {
                    if (SelectedContractCode.MinUnit <= 0)
                    {
                        SelectedContractCode.MinUnit = 1000;
                    }
                    if (By_Qty)
                    {
                        SetProperty(ref _orderVolumeVaule, value, () => OrderVolumeVaule);
                    }
                    else if (By_Amt)
                    {
                        value = CalcOrderQty(Convert.ToInt64(value));
                        SetProperty(ref _orderVolumeVaule, value, () => OrderVolumeVaule);
                    }
                }
                else
                    SetProperty(ref _orderVolumeVaule, value, () => OrderVolumeVaule);
            }
        }

        private string _orderVolumeName;
        /// <summary>
        /// 与选择的订单方式相反的描述
        /// </summary>
        public string OrderVolumeName
        {
            get { return _orderVolumeName; }
            set { SetProperty(ref _orderVolumeName, value, () => OrderVolumeName); }
        }

        private string _orderVolumeUnit;
        /// <summary>
        /// 与选择的订单方式相反的单位
        /// </summary>
        public string OrderVolumeUnit
        {
            get { return _orderVolumeUnit; }
            set { SetProperty(ref _orderVolumeUnit, value, () => OrderVolumeUnit); }
        }

        private int _orderVolumeDecimalDigits;
        /// <summary>
        /// 与选择的订单方式相反的小数点位置
        /// </summary>
        public int OrderVolumeDecimalDigits
        {
            get { return _orderVolumeDecimalDigits; }
            set { SetProperty(ref _orderVolumeDecimalDigits, value, () => OrderVolumeDecimalDigits); }
        }





        /// <summary>
        /// Full order amount, always passed in as 元. In 万元 mode the setter stores it divided by
        /// 10000, so 5036.7 is stored as 0.50367.
        /// </summary>
        private double _orderAmt;
        /// <summary>
        /// 订单金额
        /// </summary>
        public double OrderAMT
        {
            get { return _orderAmt; }
            set
            {
                if (OrderAMTUint == "万元")
                {
                    value = value / 10000;
                }
                SetProperty(ref _orderAmt, value, () => OrderAMT);
            }
        }

        private int _OrderAMTDecimalDigits;
        /// <summary>
        /// 订单金额
        /// </summary>
        public int OrderAMTDecimalDigits
        {
            get { return _OrderAMTDecimalDigits; }
            set { SetProperty(ref _OrderAMTDecimalDigits, value, () => OrderAMTDecimalDigits); }
        }

        /// <summary>
        /// Unit of OrderAMT. The decimals are fixed before the unit is stored: 2 for 元, 6
        /// otherwise.
        /// </summary>
        private string _orderAmtUint;
        /// <summary>
        /// 订单金额
        /// </summary>
        public string OrderAMTUint
        {
            get { return _orderAmtUint; }
            set
            {
                var oldUint = _orderAmtUint;
                var newUint = value;
                if (newUint == "元")
                {
                    OrderAMTDecimalDigits = 2;
                }
                else
                {
                    OrderAMTDecimalDigits = 6;
                }
                SetProperty(ref _orderAmtUint, value, () => OrderAMTUint);

                #region 初始化时不触发
                // The stored amount is fed back through OrderAMT so it is rescaled to the new
                // unit. Going from 元 to 万元, 5036.7 is passed as is and divided to 0.50367. Going
                // from 万元 to 元, 0.50367 is multiplied back to 5036.7 and stored undivided. On the
                // first assignment the old unit is null and nothing is rescaled.
                if (oldUint != newUint)
                {
                    if (oldUint == "元")
                    {
                        OrderAMT = _orderAmt;
                    }
                    else if (oldUint == "万元")
                    {
                        OrderAMT = _orderAmt * 10000;
                    }
                }
                #endregion
            }
        }

        private string _orderQtyUint;
        /// <summary>
        /// 订单金额
        /// </summary>
        public string OrderQtyUint
        {
            get { return _orderQtyUint; }
            set { SetProperty(ref _orderQtyUint, value, () => OrderQtyUint); }
        }

        /// <summary>
        /// User input: a count in 张 or money in 元, depending on the order mode.
        /// </summary>
        private double? _volume = 0.0;
        /// <summary>
        /// 输入数量
        /// </summary>
        public double? Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                // Null becomes 0, then the value is rounded to VolumeDecimal. While isbyother is
                // false, 张 mode further rounds to a whole count after adding 0.000001. Program
                // fills set isbyother so that this whole-count step is skipped.
                if (value == null)
                    value = 0.00;

                value = Math.Round((double)value, VolumeDecimal);

                double v = 0;
                if (!isbyother)
                {
                    v = (double)value;
                    value = VolumeUnit == "张" ? Math.Round(v + 0.000001) : v;
                }
                if (SelectedContractCode != null)
                {
                    if (SelectedContractCode.MinUnit <= 0)
                    {
                        SelectedContractCode.MinUnit = 1000;
                    }
                    SelectedContractCode.MinUnit = 1000;
                    if (SelectedContractCode.StockType == 24)
                    {
                        SelectedContractCode.MinUnit = 10;
                    }
                    // Both branches store the value. In 张 mode the decimals are also forced to 0
                    // so the box shows whole counts.
                    if (volumeUnit != "张")
                    {
                        SetProperty(ref _volume, value, () => Volume);

                    }
                    else
                    {
                        SetProperty(ref _volume, value, () => Volume);

                        VolumeDecimal = 0;

                    }

                    // Same calculation as the AllAMT setter, using the stored volume: the full
                    // price times the quantity, where in 元 mode the quantity comes from
                    // CalcOrderQty(amount / price).
                    Double price = 0;
                    double.TryParse(AllAMT, out price);
                    price = price != 0 ? price : (double)Price;

                    double tempVolume = VolumeUnit == "张" ? (double)_volume : CalcOrderQty((long)((double)_volume / price));

                    OrderAMT = Convert.ToDouble(AllAMT) * (double)tempVolume;



                }
                else
                {
                    SetProperty(ref _volume, value, () => Volume);
                }
                // Refreshes the opposite-unit figure for the new input.
                CalcOrderInfo();
            }
        }



        /*********************************筛选最大订单信息*******************************/

        private int suceessCount = 0;
        /// <summary>
        /// Batch-send counters. They are reset in DoOKForMult, TotalSendCount is raised in
        /// SendOrderInfo, and the other two in the reply handler, all under orderLock. They raise
        /// no change notification.
        /// </summary>
        public int SuceessCount
        {
            get { return suceessCount; }
            set { suceessCount = value; }
        }
        private int failCount = 0;
        public int FailCount
        {
            get { return failCount; }
            set { failCount = value; }
        }
        private int totalSendCount = 0;
        public int TotalSendCount
        {
            get { return totalSendCount; }
            set { totalSendCount = value; }
        }

        /// <summary>
        /// The batch slices in shuffled send order. When after_confirm is off, replies are matched
        /// back to them by Str_Temp.
        /// </summary>
        private List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();

        private string _enablecountname;

        /// <summary>
        /// 可用资金标签
        /// </summary>
        public string EnableCountName
        {
            get { return _enablecountname; }
            set { SetProperty(ref _enablecountname, value, () => EnableCountName); }
        }



        private string _volumeName;

        /// <summary>
        /// 数量标签
        /// </summary>
        public string VolumeName
        {
            get { return _volumeName; }
            set { SetProperty(ref _volumeName, value, () => VolumeName); }
        }



        /// <summary>
        /// Buying power in 元 when buying, or sellable quantity in 张 when selling. It is the base
        /// for the shortcut percentages and the sell limit in ValidateControl.
        /// </summary>
        private double _enablecount = 0.0;


        /// <summary>
        /// 最大可买数
        /// </summary>
        public double EnableCount
        {
            get { return _enablecount; }
            set
            {
                SetProperty(ref _enablecount, value, () => EnableCount);

            }
        }
        /// <summary>
        /// Last position reply for the selected code from a QueryPositionAndCash round trip.
        /// CalcEnableDatav reads it.
        /// </summary>
        private StockPositionInfoModel calcPositon;

        private StockPositionInfoModel CalcPositon
        {
            get { return calcPositon; }
            set
            {
                SetProperty(ref calcPositon, value, () => CalcPositon);
            }
        }
        /// <summary>
        /// Last cash reply for the selected account from a QueryCash round trip. CalcEnableDatav
        /// needs it even when selling.
        /// </summary>
        private AccountModel calcAccount;

        private AccountModel CalcAccount
        {
            get { return calcAccount; }
            set
            {
                SetProperty(ref calcAccount, value, () => CalcAccount);
            }
        }
        /// <summary>
        /// Fires two server queries for the selected account: cash, and position plus cash for the
        /// selected code, which may be null. Their replies arrive in the two ...ForQueryUpdate
        /// handlers below. Without an account it does nothing.
        /// </summary>
        private void QueryPositionAndAvailiable()
        {
            if (AccountModelInfo == null)
            {
                return;
            }
            AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clientType, AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, AccountModelInfo.AccountInfo.AssetAccoNo);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryPositionAndCash(clientType, AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, SelectedContractCode);
        }
        /// <summary>
        /// Position query reply. It is kept only if it is for this client type and for the
        /// currently selected code, and then EnableCount is recomputed. A failed reply is logged.
        /// </summary>
        private void InStockTradingDataCenter_OnStockPositionForQueryUpdate(ClientType clientType, StockPositionInfoModel newPosition, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if ((newPosition != null) && (this.clientType == clientType))
                {
                    // Replies are ignored while no code is selected.
                    if (SelectedContractCode != null && newPosition.Stock_code == SelectedContractCode.StockCode)
                    {
                        CalcPositon = newPosition;
                        CalcEnableDatav();
                    }
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo);
            }
        }

        /// <summary>
        /// Cash query reply. It is kept only when the exchange group, product and asset account
        /// match the selected account. It reads AccountModelInfo without a null check, so it relies
        /// on an account being selected whenever a reply for this client type arrives.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (this.clientType != clientType)
            {
                return;
            }
            if (issuccess)
            {
                if (accountModel != null)
                {
                    if (AccountModelInfo.AccountInfo.Exch_group_No == accountModel.Exch_group_No
                        && AccountModelInfo.AccountInfo.Product_No == accountModel.Product_No
                        && AccountModelInfo.AccountInfo.AssetAccoNo == accountModel.AssetAccoNo)
                    {
                        CalcAccount = accountModel;
                        CalcEnableDatav();
                    }
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo);
            }
        }

        /// <summary>
        /// Builds EnableCount from the query replies. It copies NAV, then uses the cash Available
        /// when buying, or the cached position's Order_available_qty, truncated to a whole count,
        /// when selling. When selling without a code the count is 0. When selling without a cached
        /// position the old count stays.
        /// </summary>
        private void CalcEnableDatav()
        {
            if (AccountModelInfo != null && CalcAccount != null)
            {
                AccountModelInfo.AccountInfo.NAV = CalcAccount.NAV;
                if (IsSelectBuy)
                {
                    EnableCount = CalcAccount.Available;
                }
                else if (IsSelectSell)
                {
                    if (SelectedContractCode == null)
                    {
                        EnableCount = 0;
                        return;
                    }
                    if (CalcPositon != null)
                    {
                        EnableCount = (long)CalcPositon.Order_available_qty;
                    }
                }
            }
        }

        /// <summary>
        /// Position rows used for sell limits and odd-lot checks. Only stock types 21–45 other than
        /// 27 are kept (see GetPositions and UpdatePosition).
        /// </summary>
        private ObservableCollection<StockPositionInfo> positionInfos = new ObservableCollection<StockPositionInfo>();
        /// <summary>
        /// 持仓信息用于多账户可卖
        /// </summary>
        public ObservableCollection<StockPositionInfo> PositionInfos
        {
            get { return positionInfos; }
            set { SetProperty(ref positionInfos, value, () => PositionInfos); }
        }
        /// <summary>
        /// Refreshes availability according to the update way: Common queries the server, LocalCalc
        /// computes from local data, and CommonAndCalc does both, local first. Any other value does
        /// nothing.
        /// </summary>
        private void UpdateData()
        {
            var type = TradeUpdateWayDataCenter.Instance.getUpdateWay();
            if (type == ClientUpdateType.Common)
            {
                QueryPositionAndAvailiable();
            }
            else if (ClientUpdateType.LocalCalc == type)
            {
                SetEnableCount(IsSelectBuy);
            }
            else if (ClientUpdateType.CommonAndCalc == type)
            {
                SetEnableCount(IsSelectBuy);
                QueryPositionAndAvailiable();
            }
        }
        /// <summary>
        /// Reply to the base-data request from SelectedContractCode. The handler detaches itself,
        /// then picks the row whose code and exchange match the code selected when the reply
        /// arrives. When no rows come back, or the call failed, an empty BondBaseInfo is stored.
        /// Either way the full price is recomputed on the dispatcher.
        /// </summary>
        private void req_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_1_84Model> bonds = BaseSecuData.GetFuncpubL_1_84Models(req, unpacker);
                if (bonds != null && bonds.Count > 0)
                {
                    FuncpubL_1_84Model temp = bonds.Find(o => o.stock_code == selectedContractCode.StockCode && o.exch_no == selectedContractCode.Exchange_no);
                    SelectStockBaseInfo = new BondBaseInfo(temp);
                }
                else
                {
                    SelectStockBaseInfo = new BondBaseInfo();
                }
            }
            else
            {
                SelectStockBaseInfo = new BondBaseInfo();
            }
        }

        /// <summary>
        /// Looks up the data center's current copy of the selected account by product, exchange
        /// group and asset account. It returns null when no account is selected or none matches.
        /// </summary>
        public WELVAVEX.Client.DataCenter.AccountModel GetAccountData()
        {
            if (AccountModelInfo == null)
            {
                return null;
            }
            AccountModel account = WELVAVEX.Client.DataCenter.AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(p => p.Product_No == AccountModelInfo.AccountInfo.Product_No && p.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No && p.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo);
            return account;
        }

        /// <summary>
        /// Account push from the data center. Accounts whose product fails the order filter, or
        /// whose Exter_Comm_Flag is not 1, are ignored.
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (!FilterAccountHelper.filterOrderAccountByPdNo(obj.Product_No))
            {
                return;
            }
            if (obj.Exter_Comm_Flag != 1)
            {
                return;
            }
            var account = AccountHelper.Accounts.FirstOrDefault(p => p.AccountInfo.Product_No == obj.Product_No && p.AccountInfo.Exch_group_No == obj.Exch_group_No && p.AccountInfo.AssetAccoNo == obj.AssetAccoNo);
            // An unseen account is added on the dispatcher asynchronously. The later lines can
            // therefore run before it is in the list, and account stays null for it in this call.
            if (account == null)
            {
                AccountModel newModel = new AccountModel()
                {
                    OperatorID = obj.OperatorID,
                    Product_Name = obj.Product_Name,
                    AssetAccoName = obj.AssetAccoName,
                    CoNo = obj.CoNo,
                    ExchGroupName = obj.ExchGroupName,
                    Product_No = obj.Product_No,
                    AssetAccoNo = obj.AssetAccoNo,
                    Exch_group_No = obj.Exch_group_No,
                    TradeCodes = obj.TradeCodes
                };
                var newAccount = new AccountExpand(newModel, null);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    AccountHelper.Accounts.Add(newAccount);
                }));
            }
            if (AccountModelInfo == null)
            {
                AccountModelInfo = AccountHelper.Accounts.FirstOrDefault();
            }
            // Recomputes from local data only when the pushed account is the selected one and the
            // local update way is in use.
            if (account == AccountModelInfo && !TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
            {
                CalcEnableData();
            }
        }

        /// <summary>
        /// Handles a double-click on a position row sent to the trading view. It selects the
        /// matching account, puts the code in the box, and switches to sell unless the direction is
        /// locked. The code itself is selected when the code-select model raises OnSelectCode. The
        /// available quantity is then filled in quantity mode, with isbyother skipping the
        /// whole-count rounding.
        /// </summary>
        private void DoUpdateByDoubleClickPosition(PositionDoubleClickArg args)
        {
            if (args.VMType == VMType.TradingView)
            {
                AccountModelInfo = AccountHelper.Accounts.FirstOrDefault(o => o.AccountInfo.AssetAccoNo == args.Asset_account_No && o.AccountInfo.Exch_group_No == args.Exch_group_No && o.AccountInfo.Product_No == args.Product_No);

                CodeText = args.StockCode;
                if (!IsLockDir)
                {
                    IsSelectBuy = false;
                    IsSelectSell = true;
                }
                StockCodeSelectViewModel dlg = new StockCodeSelectViewModel(args.StockCode, StockCodeType.StockTrade);
                dlg.OnSelectCode += Instance_OnSelectCode;
                dlg.Input = args.StockCode;
                isbyother = true;
                // Quantity mode is set before Volume, because By_Qty clears Volume and sets the 张
                // unit.
                By_Qty = true;
                Volume = args.Available_qty;
                isbyother = false;
            }
        }

        /// <summary>
        /// Replaces the code list on the UI thread. Invoke blocks the data-center thread until the
        /// copy is bound; a null list is ignored.
        /// </summary>
        private void Instance_OnBondCodeInfoRecevied(List<BondCodeInfo> StockInfoModels)
        {
            if (StockInfoModels == null)
            {
                return;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                this.BondInfos = StockInfoModels.ToList();
            }));
        }

        /// <summary>
        /// Used once per selection: the handler detaches itself before applying the chosen code.
        /// </summary>
        private void Instance_OnSelectCode(StockCodeSelectViewModel model, StockCodeInfo selectCode)
        {
            model.OnSelectCode -= Instance_OnSelectCode;
            if (selectCode != null)
            {
                CodeText = selectCode.StockCode;
                SelectedContractCode = selectCode;
            }
        }

        /// <summary>
        /// True while the program fills Volume itself (shortcuts, position double-click). It stops
        /// the Volume setter from rounding to a whole count.
        /// </summary>
        private bool isbyother = false;
        #region 行情相关
        /// <summary>
        /// Armed by ReqLastQuotation so that only the first quote after a code change overwrites
        /// Price.
        /// </summary>
        private bool autoPrice = false;

        /// <summary>
        /// Clears the old quote and price, then moves this object's quote subscription to the
        /// selected code. With no code, only the clearing happens.
        /// </summary>
        public void ReqLastQuotation()
        {
            autoPrice = true;
            RealTimeData = null;
            Price = 0;
            if (SelectedContractCode != null)
            {
                QuotationDataCenter.Instance.ResetSubQuotation(SelectedContractCode.StockCodeNo, SelectedContractCode.Exchange_no, SelectedContractCode.StockCode, this);
            }
        }
        /// <summary>
        /// Quote callback. It is ignored when no code is selected.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null || SelectedContractCode == null)
            {
                return;
            }
            UpdateQuotation(obj.stockData);
        }

        /// <summary>
        /// Wraps the raw quote for display. On the first quote after a code change it also converts
        /// the configured raw integer price into a price by dividing by PriceUnit; for example,
        /// 99500 with a PriceUnit of 1000 gives 99.5.
        /// </summary>
        private void UpdateQuotation(StockLevelRealTimeData marketData)
        {
            RealTimeData = new StockRealTime(SelectedContractCode.StockCodeNo,SelectedContractCode.StockName, marketData);
            if (autoPrice)
            {
                double PriceUnit = marketData.PriceUnit;
                int value = 0;
                GetNewPrice(marketData, out value);
                Price = (double)value / (double)PriceUnit;
                autoPrice = false;
            }
        }

        /// <summary>
        /// Applies the configured default price when the direction changes, but only if the stored
        /// quote belongs to the code in the box. "0" is the last price, "1" the average, 11–15 the
        /// bid levels, 21–25 the ask levels, and anything else the last price.
        /// </summary>
        private void SetDefPrice(string defprice)
        {
            if (RealTimeData != null && RealTimeData.StockCode == CodeText)
            {
                switch (defprice)
                {
                    case "0":
                        Price = RealTimeData.LastPrice;
                        break;

                    case "1":

                        Price = RealTimeData.AvgPrice;
                        break;

                    case "11":
                        Price = RealTimeData.BuyPrice1;
                        break;

                    case "12":
                        Price = RealTimeData.BuyPrice2;
                        break;

                    case "13":
                        Price = RealTimeData.BuyPrice3;
                        break;

                    case "14":
                        Price = RealTimeData.BuyPrice4;
                        break;

                    case "15":
                        Price = RealTimeData.BuyPrice5;
                        break;

                    case "21":
                        Price = RealTimeData.SellPrice1;
                        break;

                    case "22":
                        Price = RealTimeData.SellPrice2;
                        break;

                    case "23":
                        Price = RealTimeData.SellPrice3;
                        break;

                    case "24":
                        Price = RealTimeData.SellPrice4;
                        break;

                    case "25":
                        Price = RealTimeData.SellPrice5;
                        break;

                    default:
                        Price = RealTimeData.LastPrice;
                        break;
                }
            }
        }
        /// <summary>
        /// Same mapping as SetDefPrice, but on the raw integer quote and without the "1" case, so
        /// "1" falls back to the newest price. The buy or sell config key is chosen from the
        /// current direction.
        /// </summary>
        private void GetNewPrice(StockLevelRealTimeData info, out int value)
        {
            string configvalue = "11";
            if (IsSelectBuy)
            {
                configvalue = ConfigCenter.Instance.GetConfigStr(configtype, "buy_price_type");
            }
            else
            {
                configvalue = ConfigCenter.Instance.GetConfigStr(configtype, "sell_price_type");
            }
            switch (configvalue)
            {
                case "0":
                    value = info.NewPrice;
                    break;

                case "11":
                    value = info.BuyPrice1;
                    break;

                case "12":
                    value = info.BuyPrice2;
                    break;

                case "13":
                    value = info.BuyPrice3;
                    break;

                case "14":
                    value = info.BuyPrice4;
                    break;

                case "15":
                    value = info.BuyPrice5;
                    break;

                case "21":
                    value = info.SellPrice1;
                    break;

                case "22":
                    value = info.SellPrice2;
                    break;

                case "23":
                    value = info.SellPrice3;
                    break;

                case "24":
                    value = info.SellPrice4;
                    break;

                case "25":
                    value = info.SellPrice5;
                    break;

                default:
                    value = info.NewPrice;
                    break;
            }
        }
        #endregion
        #region 下单
        /// <summary>
        /// Returns true to block the order, after showing the reason. The checks are: an account, a
        /// code, and a non-zero Volume. Buying also needs at least max(MinQty, 10) 张. The quantity
        /// must not exceed the limit: for a buy, ReferAvailable divided by the full price and
        /// rounded down to a MinUnit multiple; for a sell, EnableCount.
        /// </summary>
        private bool ValidateControl()
        {
            if (AccountModelInfo == null)
            {
                Alert("请先选择一个交易账户！");
                return true;
            }
            if (SelectedContractCode == null || SelectedContractCode.StockCode == null || SelectedContractCode.StockCode.Length == 0)
            {
                Alert("请先选择一个证券代码！");
                return true;
            }
            if (Volume == 0)
            {
                Alert("请输入数量参数");
                return true;
            }
           

            double price = 0;
            double.TryParse(AllAMT, out price);
            double vol = VolumeUnit == "张" ? (double)Volume : CalcOrderQty((long)((double)Volume / price));

            // For example, a ReferAvailable of 1,000,000 at a full price of 100.5 gives 9950.2.
            // That truncates to 9950, which is already a multiple of a MinUnit of 10, so up to
            // 9950 张 can be bought.
            long enablevolume = IsSelectBuy ? (long)(AccountModelInfo.AccountInfo.ReferAvailable / price) / SelectedContractCode.MinUnit * SelectedContractCode.MinUnit : (long)EnableCount;

            var minqty = SelectedContractCode.MinQty < 10 ? 10 : SelectedContractCode.MinQty;
            if (vol < minqty && !IsSelectSell)
            {
                Alert("订单买入数量不足");
                return true;
            }
            if (enablevolume < (long)vol)
            {
                if (IsSelectBuy)
                {
                    Alert("订单可用资金不足");
                }
                else
                {
                    Alert("订单数量超过可卖数量");
                }
                return true;
            }


            // Raises a change notification for Price before returning success.
            OnPropertyChanged("Price");

            return false;
        }


        /// <summary>
        /// OKCommand handler. If befor_order_dorisk is on, it only starts the risk trial, which
        /// validates by itself and then orders. Otherwise it validates, shows a confirmation when
        /// befor_confirm is on, and calls DirectOrder.
        /// </summary>
        private void DoOrder()
        {
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.ConfigTypeBondTradFct, "befor_order_dorisk", false))
            {
                this.DoRiskCalc();
            }
            else if (ValidateControl())
            {
                return;
            }
            else
            {

                if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
                {
                    double price = 0;
                    long request_vol = 0;
                    bool b = double.TryParse(AllAMT, out price);
                    // In 张 mode the count is truncated and lot-adjusted. In 元 mode the amount is
                    // divided by the parsed full price; if the text does not parse, the count
                    // stays 0.
                    if (VolumeUnit == "张")
                    {
                        request_vol = CalcOrderQty((long)Volume);
                    }
                    else
                    {
                        if (b)
                        {
                            request_vol = CalcOrderQty((long)(Volume / price));
                        }
                    }
                    // Only orders within MaxQty are confirmed here. Larger ones go straight to
                    // DirectOrder, whose batch path has its own confirmation dialog.
                    if (request_vol <= SelectedContractCode.MaxQty)
                    {
                        string strTips = string.Empty;
                        var amount = (request_vol * price);
                        // The amount shown is count × full price. In 万元 it is divided by 10000 and
                        // shown with 6 decimals; for example, 5036.7 becomes 0.503670万元.
                        var amountstr = OrderAMTUint.Equals("元") ? string.Format("{0:N2}{1}", (amount), (OrderAMTUint)) : string.Format("{0:N6}{1}", (amount) / 10000, (OrderAMTUint));
                        strTips = strTips + AccountModelInfo.ToString() + "\t\n";
                        strTips = strTips + (IsSelectBuy ? "买入" : "卖出") + "：" + SelectedContractCode.StockCode + " " + SelectedContractCode.StockName + "\t\n";
                        strTips = strTips + "价格：" + Price + "\t\n";
                        strTips = strTips + "数量：" + request_vol + "张\t\n";
                        strTips = strTips + "全价金额：" + amountstr + "\t\n";

                        if (Confirm(strTips, "请确定下达订单") != true)
                        {
                            return;
                        }
                    }
                }

                DirectOrder();
            }

        }

        /// <summary>
        /// Adjusts a requested count to the lot size, with a MinUnit of 0 or less treated as 10.
        /// With no code or account it returns 0. Buys are rounded down to a multiple of MinUnit:
        /// 1234 with MinUnit 10 becomes 1230.
        /// </summary>
        private long CalcOrderQty(long volume)
        {
            if (SelectedContractCode == null || AccountModelInfo == null)
            {
                return 0;
            }
            var minUnit = SelectedContractCode.MinUnit;
            if (minUnit <= 0)
            {
                minUnit = 10;
            }
            long orderQty = volume;
            if (IsSelectBuy)
            {
                orderQty = orderQty / minUnit * minUnit;
            }
            else
            {
                // A sell may keep an odd remainder only when it equals the remainder of the
                // position's available quantity. With 1235 available and MinUnit 10, a request of
                // 1235 stays 1235, while 1237 becomes 1230. Without a matching position row, the
                // request is returned unchanged.
                var stockModel = PositionInfos.FirstOrDefault(o => o.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No
                        && o.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo
                        && o.Product_No == AccountModelInfo.AccountInfo.Product_No
                        && o.StockCode == SelectedContractCode.StockCode);
                if (stockModel != null)
                {
                    if (orderQty % minUnit != stockModel.Order_available_qty % minUnit)
                    {
                        orderQty = orderQty / minUnit * minUnit;
                    }
                    orderQty = orderQty < 0 ? 0 : orderQty;
                }
            }
            return orderQty;
        }
        /// <summary>
        /// Reply to a single order from DirectOrder. When after_confirm is on, it shows success
        /// with the order number read from the reply body and clears the panel through
        /// AffterOrderInitCode, or shows the failure text. In every case it then runs ResetParam
        /// and returns focus to the code box.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            string MsgInfo = string.Empty;
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {
                if (req.IsSuccess)
                {
                    MsgInfo = "订单下达成功，订单编号：" + unpacker.GetBizBodyRecord().GetInt64(1462);

                    AffterOrderInitCode();
                }
                else
                {
                    MsgInfo = "订单下达失败：" + req.ErrorMessage;
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert(MsgInfo, "订单下达后反馈", 13);
                }));
            }
            ResetParam();
            Dispatcher.Invoke(new Action(() =>
            {
                ControlFocusEvent(StockCodeBox);
            }));

        }
        /// <summary>
        /// Clears the panel after an order according to config: the code (clean_code), the price
        /// plus the buy-side Volume and EnableCount (clean_price), and Volume (clean_qty). It then
        /// recomputes EnableCount from local data. Clearing the code first makes a sell recompute
        /// give 0.
        /// </summary>
        private void ResetParam()
        {
            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    CodeText = "";
                    RealTimeData = null;
                    SelectedContractCode = null;
                    EnableCount = 0;
                }));
            }

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
            {
                Price = 0;
                Dispatcher.Invoke(new Action(() =>
                {
                    if (IsSelectBuy)
                    {
                        Volume = 0;
                        EnableCount = 0;
                    }
                }));
            }

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Volume = 0;
                }));
            }
            CalcEnableData();
        }

        /// <summary>
        /// Clears the panel after a successful single order, according to config. Setting
        /// SelectStockBaseInfo to null is harmless because its getter recreates an empty object.
        /// </summary>
        private void AffterOrderInitCode()
        {
            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    CodeText = "";
                    RealTimeData = null;
                    SelectedContractCode = null;
                    SelectStockBaseInfo = null;
                }));
            }

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // IsClear brackets the price reset, so the Price setter blanks AllAMT instead
                    // of recomputing it.
                    IsClear = true;
                    Price = 0;
                    OrderVolumeVaule = 0;
                    IsClear = false;
                }));

            }

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Volume = 0;
                    OrderVolumeVaule = 0;
                }));
            }
            // Refreshes availability: by server query when the update way flag is set, otherwise
            // from the local caches.
            if (TradeUpdateWayDataCenter.Instance.getBoolUpdateWay()) { this.QueryPositionAndAvailiable(); } else { this.CalcEnableData(); }

        }
        /// <summary>
        /// Public refresh that requests cash and, with a code selected, all positions for that
        /// code. It reads AccountModelInfo without a check, so an account must be selected before
        /// it is called.
        /// </summary>
        public void QueryAccountAndPositionInfo()
        {
            AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqSecuCash(AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, AccountModelInfo.AccountInfo.AssetAccoNo, (int)clientType);
            if (SelectedContractCode != null)
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition(AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, SelectedContractCode, (int)clientType);
            }

        }

        /// <summary>
        /// Builds EnableCount from the data-center cache (CalcEnableDatav does the same from query
        /// replies). Buying uses the account's Available. Selling uses the matching position's
        /// Order_available_qty truncated to a whole count; without a code it is 0, and without a
        /// matching position the old count stays. NAV is copied in every case where an account is
        /// found.
        /// </summary>
        private void CalcEnableData()
        {
            if (AccountModelInfo != null)
            {
                AccountModel account = GetAccountData();
                if (account != null)
                {
                    if (IsSelectBuy)
                    {
                        EnableCount = account.Available;
                    }
                    else if (IsSelectSell)
                    {
                        if (SelectedContractCode == null)
                        {
                            EnableCount = 0;
                            AccountModelInfo.AccountInfo.NAV = account.NAV;
                            return;
                        }
                        StockPositionInfo info = PositionInfos.FirstOrDefault(o => o.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No
                            && o.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo
                            && o.Product_No == AccountModelInfo.AccountInfo.Product_No
                            && o.StockCode == SelectedContractCode.StockCode);

                        if (info != null)
                        {
                            EnableCount = (long)info.Order_available_qty;
                        }
                    }
                    AccountModelInfo.AccountInfo.NAV = account.NAV;
                }
            }
        }

        /// <summary>
        /// Local availability without the data-center account copy. A buy uses the selected
        /// account's own Available. A sell uses the matching position's Order_available_qty. A
        /// missing account, code or position gives 0.
        /// </summary>
        private void SetEnableCount(bool isbuy)
        {
            if (isbuy)
            {
                if (AccountModelInfo != null)
                {
                    EnableCount = AccountModelInfo.AccountInfo.Available;
                }
                else
                {
                    EnableCount = 0;
                }
                return;
            }
            if (AccountModelInfo != null && SelectedContractCode != null)
            {
                var position = PositionInfos.FirstOrDefault(o => o.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No && o.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo && o.Product_No == AccountModelInfo.AccountInfo.Product_No && o.StockCode == SelectedContractCode.StockCode);
                if (position != null)
                {
                    EnableCount = position.Order_available_qty;
                }
                else
                {
                    EnableCount = 0;
                }
            }
            else
            {
                EnableCount = 0;
            }
        }

        /**************************风险控制*****************************/
        private ICommand riskCalcCommand;
        /// <summary>
        /// Created on first use and reused after that.
        /// </summary>
        public ICommand RiskCalcCommand
        {
            get
            {
                if (this.riskCalcCommand == null)
                {
                    this.riskCalcCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.DoRiskCalc);
                }
                return this.riskCalcCommand;
            }
        }

        /// <summary>
        /// Validates, computes the lot-adjusted count the same way as DoOrder, and sends a risk
        /// trial for this account, code, direction (1 buy, 2 sell), count and net price. The reply
        /// goes to Instance_OnRiskReceviedCallBack, which decides whether the order is placed.
        /// </summary>
        public void DoRiskCalc()
        {
            if (this.ValidateControl())
            {
                return;
            }
            double price = 0;
            long request_vol = 0;
            bool b = double.TryParse(AllAMT, out price);
            if (VolumeUnit != "张")
            {
                if (b)
                {
                    request_vol = CalcOrderQty((long)(Volume / price));
                }
            }
            else
            {
                request_vol = CalcOrderQty((long)Volume);
            }
            var @operator = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFuncrksecuL_4_7DTO(@operator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = req.CommonDTO.opor_co_no;
            req.pd_no = AccountModelInfo.AccountInfo.Product_No;
            req.exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No;
            req.asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo;
            req.exch_no = SelectedContractCode.Exchange_no;
            req.stock_code = SelectedContractCode.StockCode;
            req.order_dir = this.IsSelectBuy ? 1 : 2;
            req.order_qty = request_vol;
            req.order_price = (double)this.Price;
            req.trig_stage_type = 2;
            string address;
            @operator.TradeLogic.AsyncSend(req, out address, this.Instance_OnRiskReceviedCallBack);
        }

        /// <summary>
        /// Risk trial reply. With no rows, or when every row with compli_trig_id 0 has action "0",
        /// it goes on to DirectOrder(true), which asks for one more confirmation. Otherwise it
        /// lists the triggered rules and orders only after the user confirms. Rows with a non-zero
        /// compli_trig_id take no part in the decision. A failed trial is only logged.
        /// </summary>
        private void Instance_OnRiskReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= this.Instance_OnRiskReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncrksecuL_4_7Model> list = RiskSecuRisk.GetFuncrksecuL_4_7Models(req, unpacker);
                int num = list.Count<FuncrksecuL_4_7Model>();
                string strMsgInfo = "";
                if (num <= 0)
                {
                    strMsgInfo = "试算成功，没有触发任何风控";
                    this.DirectOrder(true);
                }
                else if (list.Count((FuncrksecuL_4_7Model p) => p.risk_rule_action == "0" && p.compli_trig_id == 0UL) == list.Count((FuncrksecuL_4_7Model o) => o.compli_trig_id == 0uL))
                {
                    strMsgInfo = "试算成功，没有触发任何风控，是否立即下单？";
                    this.DirectOrder(true);
                }
                else
                {
                    // Each rule with compli_trig_id 0 and an action other than "0" becomes one
                    // block of text. Rules with an empty remark are left out, and a remark of a
                    // single space is shown as 无.
                    foreach (var current in list.Where((FuncrksecuL_4_7Model p) => p.risk_rule_action != "0" && p.compli_trig_id == 0uL))
                    {
                        string risk_rule_action = current.risk_rule_action;
                        string remark_info = current.remark_info;
                        var dictname = DataDictionaryCenter.Instance.GetNameByFieldValue("risk_rule_action", risk_rule_action);
                        if (remark_info != "")
                        {
                            if (remark_info == " ")
                            {
                                remark_info = "无";
                            }
                            if (dictname == "0")
                            {
                                dictname = "无触发任何风险类型";
                            }
                            var rstr = "合规触发类型：" + dictname + "\n合规触发信息：" + remark_info + "\n风险合规序号：" + current.client_risk_rule_id + "\n\n";
                            strMsgInfo += rstr;
                        }
                    }
                    // A focus_type of 1 (the fallback) puts the default button on Yes; any other
                    // value puts it on No.
                    var focus_type = ConfigCenter.Instance.GetConfigInt(configtype, "focus_type", 1);
                    var ButtonFocus = focus_type == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Yes : CreateMessageBoxEventArg.DefaultButtonFocus.No;
                    bool? isConfirm = false;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        var stackPanel = CreateStackPanel("", strMsgInfo);

                        isConfirm = ConfirmObject(stackPanel, "风险试算完毕,是否立即下单", ButtonFocus);
                    }));

                    if (isConfirm != true)
                    {
                        return;
                    }
                    this.DirectOrder();
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
        }

        /// <summary>
        /// Places an order. It computes the lot-adjusted count, and after a risk trial it first
        /// asks for confirmation with the amount as count × (net price + accrued interest). A count
        /// above MaxQty goes to the batch path DoOKForMult. Otherwise one request is sent and its
        /// reply goes to Instance_OnReceviedCallBack.
        /// </summary>
        private void DirectOrder(bool IsAfterRisk = false)
        {
            double price = 0;
            long request_vol = 0;
            bool b = double.TryParse(AllAMT, out price);
            if (VolumeUnit != "张")
            {
                if (b)
                {
                    request_vol = CalcOrderQty((long)(Volume / price));
                }
            }
            else
            {
                request_vol = CalcOrderQty((long)Volume);
            }
            string strTips = string.Empty;
            var amount = request_vol * ((double)Price + SelectStockBaseInfo.bond_accr_intrst);
            var amountstr = OrderAMTUint.Equals("元") ? string.Format("{0:N2}{1}", (amount), (OrderAMTUint)) : string.Format("{0:N6}{1}", (amount) / 10000, (OrderAMTUint));

            strTips = strTips + AccountModelInfo.ToString() + "\t\n";
            strTips = strTips + (IsSelectBuy ? "买入" : "卖出") + "：" + SelectedContractCode.StockCode + " " + SelectedContractCode.StockName + "\t\n";
            strTips = strTips + "价格：" + Price + "\t\n";
            strTips = strTips + "数量：" + request_vol + "张\t\n";
            strTips = strTips + "全价金额：" + amountstr + "\t\n";
            if (IsAfterRisk)
            {
                var focus_type = ConfigCenter.Instance.GetConfigInt(configtype, "focus_type", 1);
                var ButtonFocus = focus_type == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.Yes : CreateMessageBoxEventArg.DefaultButtonFocus.No;
                bool? isConfirm = false;
                Dispatcher.Invoke(new Action(() =>
                {
                    var stackPanel = CreateStackPanel("", strTips);

                    isConfirm = ConfirmObject(stackPanel, "风险试算通过,是否立即下达订单", ButtonFocus);

                }));

                if (isConfirm != true)
                {
                    return;
                }

            }

            if (request_vol > SelectedContractCode.MaxQty)
            {
                DoOKForMult(request_vol, IsSelectBuy ? 1 : 2, IsAfterRisk);
                return;
            }
            var @operator = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();

            var req = new ReqFunctdsecuL_4_138DTO(@operator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.exch_no = SelectedContractCode.Exchange_no;
            req.stock_code = SelectedContractCode.StockCode;
            req.exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No;
            req.asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo;
            // The combo code is sent only while the combo picker is visible; otherwise the "none"
            // code (a single space) is sent.
            req.combo_code = this.IsComboVisiable == System.Windows.Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
            req.order_dir = this.IsSelectBuy ? 1 : 2;
            req.order_qty = request_vol;
            req.order_price = (double)this.Price;
            req.order_oper_way = "17";
            // The product number travels in IntTag rather than in a named field of the request.
            req.IntTag = AccountModelInfo.AccountInfo.Product_No;

            string address;
            @operator.TradeLogic.AsyncSend(req, out address, this.Instance_OnReceviedCallBack);
        }
        #endregion
        #endregion

        /***************************按组下单********************************/
        private void InStockTradingDataCenter_OnStockGroupUnitUpdate(StockGroupUnitModel obj)
        {
            // Rebuilds the stock-group list on every group update; the argument is ignored. The
            // selected code is captured first so the selection can be restored on the new list.
            // Groups are kept when not deleted and either public or owned by the current operator,
            // compared as strings. The combo picker is collapsed on each rebuild.
            var combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;

            ComboInfos = new ObservableCollection<StockGroupUnitModel>(TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos().Where(o => o.IsDelete == false && (o.IsPublic == 1 || o.OporNo.ToString() == WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().OperatorAccount)));

            IsComboVisiable = System.Windows.Visibility.Collapsed;

            StockGroupUnitModel allmodel = new StockGroupUnitModel();
            allmodel.CombName = "无";
            allmodel.ComboCode = " ";
            allmodel.IsAll = true;
            // The "无" entry with code " " is inserted at the top on the UI thread. The previous
            // selection is restored by code, or the first entry is selected. Each set publishes
            // the selection event.
            Dispatcher.Invoke(new Action(() =>
            {
                ComboInfos.Insert(0, allmodel);
                SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
                if (SelectComboInfo == null)
                {
                    SelectComboInfo = ComboInfos.FirstOrDefault();
                }
            }));
        }
        /***************************价格状态检查********************************/
        private void CalcOrderInfo()
        {
            double price = 0;
            if (!double.TryParse(AllAMT, out price))
            {
                return;
            }
            if (Price == 0.0)
            {
                price = 0;
            }

            // In amount mode, Volume in 元 divided by the full price gives the count, which the
            // OrderVolumeVaule setter lot-adjusts. For example, 100000 at 100.5 gives 995.02, and
            // a buy with MinUnit 10 turns that into 990 张. A zero price gives 0.
            if (By_Amt)
            {
                double orderQty = (double)Volume / price;
                if (price == 0)
                {
                    OrderVolumeVaule = 0;
                    return;
                }
                OrderVolumeVaule = orderQty;
            }
            else if (By_Qty)
            {
                // In quantity mode, full price × count gives the amount, divided by 10000 unless
                // the opposite unit is 元. For example, 100.734 × 50 gives 5036.7 元, or 0.50367 万元.
                double amt = 0;
                if (OrderVolumeUnit == "元")
                {
                    amt = price * (double)Volume;
                }
                else
                {
                    amt = price * (double)Volume / 10000;
                }
                OrderVolumeVaule = amt;
            }
        }


        #region 筛选最大订单（非盘后固定收益产品交易界面）

        /// <summary>
        /// 下达订单
        /// </summary>
        /// <param name="orderqty">委托数量</param>
        /// <param name="orderdir">1表示买入，2表示卖出</param>
        private void DoOKForMult(long orderqty, int orderdir, bool isRisk = false)
        {
            // Splits a count above MaxQty into slices under one batch number. If the operator is
            // available but returns batch number 0, it stops with an alert. It then confirms the
            // batch unless a risk trial already ran, shuffles the slices, and sends them either
            // through the feedback dialog (after_confirm) or directly.
            long volumetotal = 0;
            List<OrderInfoRsp> orderInfos = new List<OrderInfoRsp>();
            int sendIndex = 0;
            int batch_no = 0;
            var op = OperatorManager.Instance.GetOperatorInfo();
            if (op != null)
            {
                batch_no = op.GetOrderBatchNo();
                if (batch_no == 0)
                {
                    Alert("获取批号失败");
                    return;
                }
            }
            long curcount = orderqty;
            long maxcount = (long)SelectedContractCode.MaxQty;
            do
            {
                sendIndex++;
                OrderInfoRsp orderInfo = new OrderInfoRsp();
                orderInfo.SendID = sendIndex;
                orderInfo.Product_No = AccountModelInfo.AccountInfo.Product_No;
                orderInfo.Exch_group_No = AccountModelInfo.AccountInfo.Exch_group_No;
                orderInfo.Asset_account_No = AccountModelInfo.AccountInfo.AssetAccoNo;
                orderInfo.ComboCode = this.IsComboVisiable == System.Windows.Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
                orderInfo.Exchange_no = SelectedContractCode.Exchange_no;
                var tc = AccountModelInfo.AccountInfo.TradeCodes.FirstOrDefault(p => p.Exchange_no == SelectedContractCode.Exchange_no);
                if (tc != null)
                {
                    orderInfo.StockAccount = tc.StockAccount;
                }
                orderInfo.StockCode = SelectedContractCode.StockCode;
                orderInfo.Direction = orderdir;
                orderInfo.Batch_no = batch_no;
                // The first slice takes the remainder and the rest take MaxQty; the loop runs
                // while at least MaxQty remains. For 25000 with MaxQty 10000 the slices are 5000,
                // 10000 and 10000. For an exact multiple such as 20000 they are 10000 and 10000.
                orderInfo.VolumeTotalOriginal = curcount % maxcount == 0 ? maxcount : (curcount % maxcount);
                orderInfo.LimitPrice = (double)Price;  //订单价格
                orderInfo.Execution_amt = (double)Price * orderInfo.VolumeTotalOriginal;
                orderInfo.Product_Name = AccountModelInfo.AccountInfo.Product_Name;
                orderInfo.Exch_Group_Name = AccountModelInfo.AccountInfo.ExchGroupName;
                orderInfo.StockName = SelectedContractCode.StockName;
                orderInfo.OperatorID = AccountModelInfo.AccountInfo.OperatorID;
                orderInfo.OrderMsg = "下单中。。。";
                // The original slice index, kept as text. It survives the shuffle and ties each
                // reply back to its slice through the request's StrTag.
                orderInfo.Str_Temp = sendIndex.ToString();
                volumetotal += orderInfo.VolumeTotalOriginal;
                orderInfos.Add(orderInfo);
                curcount -= orderInfo.VolumeTotalOriginal;
            } while (curcount >= maxcount);

            if (!isRisk)
            {
                if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
                {
                    //批量订单确认
                    var vmConfirm = new OrderConfirmViewModel(false);
                    vmConfirm.OrderPrice = Price.ToString();
                    vmConfirm.StockCode = SelectedContractCode.StockCode;
                    vmConfirm.StockName = SelectedContractCode.StockName;
                    vmConfirm.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.Exchange_no.ToString());
                    vmConfirm.OrderQty = volumetotal;
                    var ordernum = (double)Price * volumetotal;
                    vmConfirm.OrderAmt = ordernum;
                    vmConfirm.CallType = configtype;
                    vmConfirm.ShowOrderInfoRsps(orderInfos);
                    if (ShowDialog<OrderConfirmView>(vmConfirm) != true)
                    {
                        return;
                    }
                }
            }
            // Each slice is inserted at a random position among those already placed, so the send
            // order is shuffled.
            var rand = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();
            foreach (var orderInfo in orderInfos)
            {
                sendOrderInfos.Insert(rand.Next(sendOrderInfos.Count + 1), orderInfo);
            }
            // Counters are reset before sending, because the reply handler compares success plus
            // failure against TotalSendCount to detect when the batch is finished.
            TotalSendCount = 0;
            FailCount = 0;
            SuceessCount = 0;

            // 实时效果反馈
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {
                // The feedback dialog raises OnSendOrderInfo to send the slices and receives each
                // reply through the request's HintViewModel. The handler is detached when the
                // dialog closes.
                var stkNewOrderHintViewModel = new NewStockOrderHintViewModel(false);
                stkNewOrderHintViewModel.OnSendOrderInfo += this.SendOrderInfo;
                stkNewOrderHintViewModel.TitilText = "订单下达反馈";
                stkNewOrderHintViewModel.ShowOrderInfoRsps(sendOrderInfos, this.SuceessCount, this.FailCount, stkNewOrderHintViewModel);
                ShowDialog<NewStockOrderHintView>(stkNewOrderHintViewModel);
                stkNewOrderHintViewModel.OnSendOrderInfo -= this.SendOrderInfo;
                stkNewOrderHintViewModel = null;
            }
            else
            {
                this.SendOrderInfo(sendOrderInfos);
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                ControlFocusEvent(StockCodeBox);
            }));
        }

        /// <summary>
        /// Sends one order request per slice with a 5000 timeout argument, counting only sends that
        /// AsyncSend accepted. The exchange and code come from the current selection, not from the
        /// slice. Holding the static orderLock for the whole loop makes reply counting on another
        /// thread wait until TotalSendCount is final.
        /// </summary>
        private void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            lock (orderLock)
            {
            foreach (var orderInfo in sendOrderInfos)
            {
                var op1 = OperatorManager.Instance.GetOperatorInfo();
                var req = new ReqFunctdsecuL_4_138DTO(op1.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_oper_way = "17";
                req.exch_group_no = orderInfo.Exch_group_No;
                req.asset_acco_no = orderInfo.Asset_account_No;
                req.combo_code = orderInfo.ComboCode;
                req.exch_no = SelectedContractCode.Exchange_no;
                req.stock_code = SelectedContractCode.StockCode;
                req.order_dir = orderInfo.Direction;
                req.order_qty = orderInfo.VolumeTotalOriginal;
                req.order_price = (double)orderInfo.LimitPrice;
                req.order_batch_no = orderInfo.Batch_no;
                req.StrTag = orderInfo.Str_Temp;
                req.HintViewModel = HintViewModel;
                string requestAddress;
                if (op1.TradeLogic.AsyncSend(req, out requestAddress, Instance_OnReceviedCallBackForMult, 5000))
                {
                    TotalSendCount++;

                }
            }
            }
        }

        /// <summary>
        /// 下单后成功或失败信息接收
        /// </summary>
        private void Instance_OnReceviedCallBackForMult(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Batch reply handler; it detaches itself first. With after_confirm on, the reply is
            // passed to the feedback dialog attached to the request. Otherwise the matching slice
            // is updated by Str_Temp and failures are logged. Results are counted under orderLock,
            // and once all sent slices are answered the panel is reset a single time.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBackForMult;

            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {
                var sonhpvm = req.HintViewModel as NewStockOrderHintViewModel;
                if (sonhpvm != null)
                {
                    sonhpvm.Instance_OnReceviedCallBack(req, unpacker);
                }
            }
            else
            {
                var orderInfoRsp = sendOrderInfos.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                if (orderInfoRsp != null)
                {
                    orderInfoRsp.ReturnFlag = req.IsSuccess;
                    orderInfoRsp.OrderMsg = req.ErrorMessage;
                    if (req.IsSuccess)
                    {
                        orderInfoRsp.OrderMsg = "订单下达成功";
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
                    }
                }
            }

            bool allAnswered;
            lock (orderLock)
            {
                if (req.IsSuccess)
                {
                    SuceessCount++;
                }
                else
                {
                    FailCount++;
                }
                allAnswered = FailCount + SuceessCount == TotalSendCount;
            }

            if (allAnswered)
            {
                this.ResetParam();
            }
        }


        #endregion
        #region 盘后固定收益产品交易界面
        private ICommand okCommand;
        /// <summary>
        /// Static, so every instance of this view model shares one lock for batch sending and reply
        /// counting.
        /// </summary>
        private static readonly object orderLock = new object();
        /// <summary>
        /// Created on first use; it runs DoOrder.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.DoOrder);
                }
                return this.okCommand;
            }
        }

        #region 参数设置
        private ICommand _setParamCommand;

        /// <summary>
        /// Opens the parameter dialog. When it is accepted, the amount unit is re-read (show_type,
        /// with 0, the fallback here, meaning 万元) and so are the shortcut values. In quantity mode
        /// the opposite figure then takes the new unit and is recomputed; the OrderAMTUint setter
        /// has already rescaled OrderAMT.
        /// </summary>
        public ICommand SetParamCommand
        {
            get
            {
                if (_setParamCommand == null)
                {
                    _setParamCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() =>
                    {
                        DlgBondTradPrarmViewModel vm = new DlgBondTradPrarmViewModel();
                        bool? isSet = this.ShowDialog<DlgBondTradPrarmView>(vm);
                        if (isSet == true)
                        {                        //单位改变
                            OrderAMTUint = ConfigCenter.Instance.GetConfigInt(configtype, "show_type", 0) == 0 ? "万元" : "元";
                            #region 快捷键
                            InitKJParam();
                            #endregion
                            if (By_Qty)
                            {
                                OrderVolumeUnit = OrderAMTUint;
                                OrderVolumeDecimalDigits = OrderAMTDecimalDigits;
                                CalcOrderInfo();
                            }
                        }
                    });
                }
                return _setParamCommand;
            }
        }
        #endregion
        #region 快捷键
        private ICommand _choseCountCmd;
        public ICommand ChoseCountCmd
        {
            get
            {
                if (_choseCountCmd == null)
                {
                    _choseCountCmd = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.SetVolumByCheck);
                }
                return _choseCountCmd;
            }
        }

        /// <summary>
        /// Index and fraction of the last shortcut applied; they are set by each SetVolumByCheck.
        /// </summary>
        private int oldIndex = -1;
        private double CurrentDenominator = 1;

        /// <summary>
        /// Returns true when no account or code is selected. The alert is queued with BeginInvoke,
        /// so the caller can clear the shortcut buttons and move focus right away.
        /// </summary>
        private bool ValidateControl_SetVolumByCheck()
        {
            if (AccountModelInfo == null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert("请先选择一个交易账户！");
                }));
                return true;
            }
            if (SelectedContractCode == null || SelectedContractCode.StockCode == null || SelectedContractCode.StockCode.Length == 0)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert("请先选择一个证券代码！");
                }));
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fills Volume from a shortcut percentage of EnableCount. It stops with the buttons
        /// cleared when the account or code is missing or the price is below 0.00001. The first
        /// checked button wins, and with none checked the first shortcut is used.
        /// </summary>
        public void SetVolumByCheck()
        {
            if (!IsInited)
            {
                return;
            }
            if (ValidateControl_SetVolumByCheck())
            {
                IsSelectKJQ5 = IsSelectKJQ4 = IsSelectKJQ3 = IsSelectKJQ2 = IsSelectKJQ1 = false;
                ControlFocusEvent(StockCodeBox);
                return;
            }
            if (Price != null && (double)Price < 0.00001)
            {
                IsSelectKJQ5 = IsSelectKJQ4 = IsSelectKJQ3 = IsSelectKJQ2 = IsSelectKJQ1 = false;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert("请输入订单价格！");
                }));
                ControlFocusEvent(StockCodeBox);
                return;
            }

            var index = 0;
            var isSelecteds = new bool[] { IsSelectKJQ1, IsSelectKJQ2, IsSelectKJQ3, IsSelectKJQ4, IsSelectKJQ5 };
            for (int i = 0; i <= 4; i++)
            {
                if (isSelecteds[i])
                {
                    index = i;
                    break;
                }
            }
            oldIndex = index;
            var ks = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };
            // The percentage becomes a fraction of EnableCount. For example, 25 with a buy cash of
            // 1,000,000 gives 250,000.
            CurrentDenominator = ks[oldIndex] / 100;
            double qty = EnableCount * CurrentDenominator;

            isbyother = true;
            double price = 0;
            if (!double.TryParse(AllAMT, out price) || AllAMT == "")
            {
                Volume = 0;
                return;
            }

            // A buy's EnableCount is cash: quantity mode divides by the full price (250,000 /
            // 100.5 ≈ 2487.56, rounded by the Volume setter to 2488), and amount mode uses the
            // cash share directly. A sell's EnableCount is a count: quantity mode uses it
            // directly, and amount mode multiplies by the full price. Lot rounding is left to
            // CalcOrderQty when the order is sent.
            if (this.IsSelectBuy)
            {
                if (this.By_Qty)
                {

                    Volume = qty / price;

                }
                else
                {
                    Volume = qty;
                }
            }
            else if (this.IsSelectSell)
            {
                if (this.By_Qty)
                {
                    Volume = qty;
                }
                else
                {
                    Volume = qty * price;
                }
            }
            isbyother = false;

        }

        #endregion
        #region 盘后下单

        private ICommand _okPreOrderCommand;
        /// <summary>
        /// Created on first use; it runs DoPreOrderOK.
        /// </summary>
        public ICommand OKPreOrderCommand
        {
            get
            {
                if (this._okPreOrderCommand == null)
                {
                    _okPreOrderCommand = new DelegateCommand(this.DoPreOrderOK);
                }

                return this._okPreOrderCommand;
            }
        }

        /// <summary>
        /// Set in the constructor from ConfigDataCenter.IsPreOrder; it shows or hides the pre-order
        /// button.
        /// </summary>
        private Visibility _IsPreOrder = Visibility.Collapsed;
        public Visibility IsPreOrder
        {
            get { return _IsPreOrder; }
            set { SetProperty(ref _IsPreOrder, value, () => IsPreOrder); }
        }

        /// <summary>
        /// The open pre-order feedback dialog. Replies are passed to it only while it is set, and
        /// it is cleared when the dialog closes.
        /// </summary>
        private PreOrderHintViewModel prehintView;
        private List<PreOrderInfo> preOrderConfirmInfos = new List<PreOrderInfo>();
        /// <summary>
        /// Places a conditional order. It checks the pre-order permission, validates the panel,
        /// gets a pre-order batch number (0 stops it), and builds one PreOrderInfo with the
        /// lot-adjusted count. The confirmation dialog produces the final requests, and the
        /// feedback dialog sends them through SendPreOrderInfo. Afterwards the panel is cleared per
        /// config and focus returns to the code box.
        /// </summary>
        private void DoPreOrderOK(object obj)
        {
            if (!ConfigDataCenter.IsPreOrder)
            {
                this.Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }
            if (this.ValidateControl())
            {
                return;
            }
            var @operator = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
            var pre_batch_no = @operator.GetPreOrderBatchNo();
            if (pre_batch_no == 0)
            {
                this.Alert("获取条件单批号失败");
                return;
            }

            preOrderConfirmInfos = new List<PreOrderInfo>();

            double price = 0;
            long request_vol = 0;
            bool b = double.TryParse(AllAMT, out price);
            if (VolumeUnit != "张")
            {
                if (b)
                {
                    request_vol = CalcOrderQty((long)(Volume / price));
                }
            }
            else
            {
                request_vol = CalcOrderQty((long)Volume);
            }
            // Two flags computed from the exchange number and the stock type and passed to
            // PreOrderInfo and the confirmation dialog. The IsCredit type range here (21–49 except
            // 27) is wider than the position filter (21–45 except 27).
            var IsSHKC = (SelectedContractCode.Exchange_no == 3 || SelectedContractCode.Exchange_no == 4) ? true : false;
            var IsCredit = SelectedContractCode.StockType >= 21 && SelectedContractCode.StockType <= 49 && SelectedContractCode.StockType != 27 ? true : false;
            int sendIndex = 0;
            sendIndex++;
            var sPreOrderInfo = new PreOrderInfo(IsSHKC, IsCredit);
            sPreOrderInfo.SendId = sendIndex;
            sPreOrderInfo.comm_opor = @operator.CommonDTO.opor_no;
            sPreOrderInfo.pd_no = AccountModelInfo.AccountInfo.Product_No;
            sPreOrderInfo.Product_Name = AccountModelInfo.AccountInfo.Product_Name;
            sPreOrderInfo.exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No;
            sPreOrderInfo.Exch_Group_Name = AccountModelInfo.AccountInfo.ExchGroupName;
            sPreOrderInfo.asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo;
            sPreOrderInfo.AssetAccoName = AccountModelInfo.AccountInfo.AssetAccoName;
            sPreOrderInfo.combo_code = this.IsComboVisiable == System.Windows.Visibility.Visible ? this.SelectComboInfo.ComboCode : " ";
            sPreOrderInfo.StockCode = SelectedContractCode.StockCode;
            sPreOrderInfo.StockName = SelectedContractCode.StockName;
            sPreOrderInfo.exch_no = SelectedContractCode.Exchange_no;
            sPreOrderInfo.Exchange_name = WELVAVEX.Client.DataCenter.DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", SelectedContractCode.Exchange_no.ToString());
            sPreOrderInfo.OrderDirection = IsSelectBuy ? 1 : 2;
            sPreOrderInfo.OrderVolume = request_vol;
            sPreOrderInfo.OrderPrice = (double)Price;
            sPreOrderInfo.price_type = 1;
            if (SelectedContractCode != null)
            {
                // Price and offset steps come from the code's Step_price, and the volume decimals
                // from its Precision.
                sPreOrderInfo.OrderPriceMinUnit = (double)SelectedContractCode.Step_price;
                sPreOrderInfo.OffsetMinUnit = (double)SelectedContractCode.Step_price;
                sPreOrderInfo.VolumeDecimal = SelectedContractCode.Precision;
            }
            sPreOrderInfo.pre_batch_no = pre_batch_no;
            sPreOrderInfo.order_oper_way = "2017";
            sPreOrderInfo.is_strategy_pre = 0;
            preOrderConfirmInfos.Add(sPreOrderInfo);

            if (preOrderConfirmInfos.Count == 0)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("没有可下单的账户！");
                }));
                return;
            }

            // 下单条件确认
            var isOverBuyingPower = true;
            var vmConfirm = new PreOrderConfirmDlgViewModel();
            vmConfirm.LoaderPreOrderInfos(this.preOrderConfirmInfos, st, (double)this.Price,  isOverBuyingPower, IsSHKC, IsCredit);
            if (ShowDialog<PreOrderConfirmDlgView>(vmConfirm) != true)
            {
                return;
            }

            // 实时效果反馈
            this.prehintView = new PreOrderHintViewModel();
            this.prehintView.OnSendOrderInfo += this.SendPreOrderInfo;
            this.prehintView.TitilText = "条件单下达反馈";
            this.prehintView.ShowOrderInfoRsps(preOrderConfirmInfos, vmConfirm.PreOrderList);
            ShowDialog<PreOrderHintView>(prehintView);
            this.prehintView.OnSendOrderInfo -= this.SendPreOrderInfo;
            this.prehintView = null;

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
            {
                CodeText = "";
                RealTimeData = null;
                SelectStockBaseInfo = new BondBaseInfo();
                SelectedContractCode = null;
            }

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
            {
                Price = 0;
            }

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
            {
                Volume = 0;
            }

            Dispatcher.Invoke(new Action(() =>
            {
                ControlFocusEvent(StockCodeBox);
            }));
        }

        /// <summary>
        /// Sends the requests built by the confirmation dialog on a background task with a 5000
        /// timeout argument. When AsyncSend refuses a request, the text returned in requestAddress
        /// is logged.
        /// </summary>
        private void SendPreOrderInfo(List<ReqFunctdsecuL_4_42DTO> sendOrderInfos)
        {
            Task.Factory.StartNew(new Action(() =>
            {
                var op1 = OperatorManager.Instance.GetOperatorInfo();
                foreach (var orderInfo in sendOrderInfos)
                {
                    string requestAddress;
                    if (!op1.TradeLogic.AsyncSend(orderInfo, out requestAddress, Instance_OnPreOrderReceviedCallBack, 5000))
                    {
                        //发送错误，直接返回弹错误框
                        MessageLogCenter.Instance.AddErrorMessage(requestAddress);
                    }
                }
            }));
        }

        /// <summary>
        /// Detaches itself and passes the reply to the feedback dialog if it is still open. Replies
        /// after it closes are dropped.
        /// </summary>
        private void Instance_OnPreOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnPreOrderReceviedCallBack;
            if (prehintView != null)
            {
                this.prehintView.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Removes the quote subscription and the handlers attached in the constructor, except the
        /// StopWorkEventArg subscription. It then saves the settings before the base class
        /// clean-up.
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            ContractCodeCenter.OnBondCodeInfoRecevied -= Instance_OnBondCodeInfoRecevied;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated -= InStockAccountDataCenter_OnAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionForQueryUpdate -= InStockTradingDataCenter_OnStockPositionForQueryUpdate;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= Instance_OnPositionsUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate -= InStockTradingDataCenter_OnStockGroupUnitUpdate;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;
            EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickArg>>().Unsubscribe(DoUpdateByDoubleClickPosition);
            SaveSetConfig();
            base.UnInit();
        }

        /// <summary>
        /// 持仓信息更新
        /// </summary>
        private void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            // Bulk position push. On the UI thread each position is merged into PositionInfos,
            // then EnableCount is recomputed from local data unless positions come from queries.
            // The exchange group argument is not used.
            myDispatachInvoke(() =>
            {
                foreach(var item  in newPositions)
                {
                    UpdatePosition(item);
                }
                if (!TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                {
                    CalcEnableData();
                }
            });
        }
        private void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            // Single position push, handled like the bulk case.
            myDispatachInvoke(() =>
            {
                UpdatePosition(newPosition);
                if (!TradeUpdateWayDataCenter.Instance.getBoolUpdateWay())
                {
                    CalcEnableData();
                }
            });
        }
        /// <summary>
        /// 查询全部持仓，为持仓信息表赋值用
        /// </summary>
        private void GetPositions()
        {
            // Builds the position table from the trading data center's cache, keeping only stock
            // types 21–45 other than 27. The collection is replaced on the UI thread.
            List<StockPositionInfo> templist = new List<StockPositionInfo>();

            foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo())
            {
                if (item.Stock_type >= 21 && item.Stock_type <= 45 && item.Stock_type != 27)
                {
                    var stockmodel = new StockPositionInfo(item);
                    templist.Add(stockmodel);
                }
            }
            myDispatachInvoke(() =>
            {
                PositionInfos = new ObservableCollection<StockPositionInfo>(templist);
            });
        }

        /// <summary>
        /// 持仓信息更新，为持仓信息表更新表格数据用、输入价格时可买数量
        /// </summary>
        /// <param name="newPosition"></param>
        private void UpdatePosition(StockPositionInfoModel newPosition)
        {
            // Merges one pushed position under the same type filter. Rows are matched by exchange
            // group, asset account and StockCodeNo. A match is updated in place and EnableCount is
            // refreshed; a new row is inserted at the top on the UI thread.
            if (newPosition.Stock_type >= 21 && newPosition.Stock_type <= 45 && newPosition.Stock_type != 27)
            {
                var temp = PositionInfos.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.StockCodeNo == newPosition.StockCodeNo);
                if (temp != null)
                {
                    temp.Update(newPosition);
                    SetEnableCount(IsSelectBuy);
                }
                else
                {
                    var stockmodel = new StockPositionInfo(newPosition);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        PositionInfos.Insert(0, stockmodel);
                    }));
                }
            }
        }


    }


}
