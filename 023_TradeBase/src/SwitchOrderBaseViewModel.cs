/*
 * Base view model for a switch-order panel where the user picks buy and sell quote methods,
 * per-exchange market price types, a declare type, and strategy or split parameters, then submits
 * orders that derived classes build. The constructor maps the client type to a direction, a config
 * type, operation-way codes and a strategy menu number. Init then loads the saved template,
 * creates StrategyParamModel and SplitOrderParamModel, fills the selection lists from ConfigCenter
 * and subscribes to system-parameter and stop-work events. Clicking OK runs CheckData and
 * CreateOrderInfoList and drops limit orders without a price. It then sends the orders either
 * through risk pre-calculation and the strategy model, or through the risk model's confirmation,
 * before calling DoAfterOrder. UnInit, which the stop-work event also triggers, writes the
 * selections back to ConfigCenter, saves the template and detaches the handlers attached in Init.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Controls;
using WELVAVEX.ClientPlugin;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// Derived panels override CreateOrderInfoList, CheckData, DoAfterOrder and DoSetParam. In the
    /// base these return null, return true, do nothing and do nothing, so an OK click on an
    /// un-overridden panel always ends in the no-orders warning.
    /// </summary>
    public class SwitchOrderBaseViewModel : WELVAVEX.ClientPlugin.ViewModelBase
    {
        /// <summary>
        /// 1 for SwitchBuy, 2 for SwitchSell, and left at 0 for the two double-direction types. It
        /// is passed as the direction argument to both SwitchOrderConfirm and DoSwitchStrategy.
        /// </summary>
        protected int _dir = 0;
        /// <summary>
        /// Selects the ConfigCenter section and template for every saved setting, so each client
        /// type keeps its own selections.
        /// </summary>
        protected WELVAVEX.Client.DataCenter.ConfigType _configType;
        /// <summary>
        /// Given to StrategyParamModel and compared in OnStrategyParamLockChanged, so lock changes
        /// raised for other menus are ignored.
        /// </summary>
        private int _strategyMenuNo;
        /// <summary>
        /// The four operation-way codes are set per client type in the constructor. This class only
        /// assigns them, and derived classes put them on the orders they build.
        /// </summary>
        protected string _strategyOperWay;
        protected string _orderOperWay;
        protected string _preStrategyOperWay;
        protected string _preOrderOperWay;
        /// <summary>
        /// Created with ConfigType.None. It serves both the risk pre-calculation in the strategy
        /// path and the confirmation in the direct path of DoOrder.
        /// </summary>
        private RiskModel _riskModel = new RiskModel(WELVAVEX.Client.DataCenter.ConfigType.None);
        /// <summary>
        /// Receives the orders built for the conditional-order button in DoPreOrderOK.
        /// </summary>
        private PreOrderViewModel _preOrderViewModel = new PreOrderViewModel();
        /// <summary>
        /// Starts as an empty template. Init replaces it with the server copy, StrategyParamModel's
        /// lock events can replace it again, and UnInit saves whichever one is current.
        /// </summary>
        private SetupTemplateModel _localConfig = new SetupTemplateModel();

        #region 报价方式

        /// <summary>
        /// 买入报价方式
        /// </summary>
        private ObservableCollection<ParamNameValue> _buyPriceTypes = new ObservableCollection<ParamNameValue>();
        /// <summary>
        /// PriceTypeInit replaces the whole collection rather than editing it, so the binding gets
        /// a property change notification.
        /// </summary>
        public ObservableCollection<ParamNameValue> BuyPriceTypes
        {
            get
            {
                return _buyPriceTypes;
            }
            set
            {
                this.SetProperty(ref _buyPriceTypes, value, "BuyPriceTypes");
            }
        }

        /// <summary>
        /// 当前买入报价方式
        /// </summary>
        private ParamNameValue _buyPriceType;
        public ParamNameValue BuyPriceType
        {
            get { return _buyPriceType; }
            set
            {
                // SetProperty runs first, so bindings see the new quote method before the price
                // reset and visibility swap below.
                this.SetProperty<ParamNameValue>(ref _buyPriceType, value, "BuyPriceType");

                if (value != null)
                {
                    // "5" is the entry PriceTypeInit labels as market price. Choosing it resets
                    // any typed price to 0 and shows the IsBuyPriceTypeVisi element instead of the
                    // IsNotBuyPriceTypeVisi one. A null value changes neither flag.
                    if (value.ParamValue == "5")
                    {
                        if (_buyPrice != 0)
                        {
                            BuyPrice = 0;
                        }
                        this.IsBuyPriceTypeVisi = Visibility.Visible;
                        this.IsNotBuyPriceTypeVisi = Visibility.Collapsed;
                    }
                    else
                    {
                        this.IsBuyPriceTypeVisi = Visibility.Collapsed;
                        this.IsNotBuyPriceTypeVisi = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// 当前买入报价方式的价格(只有限价时的价格)
        /// </summary>
        private double _buyPrice = 0;
        /// <summary>
        /// Set to 0 in the constructor, when the market entry is chosen, and whenever the offset
        /// mode flips between absolute and percentage. This keeps a value entered under one offset
        /// mode from being carried into the other.
        /// </summary>
        public double BuyPrice
        {
            get { return _buyPrice; }
            set
            {
                this.SetProperty<double>(ref _buyPrice, value, "BuyPrice");
            }
        }

        /// <summary>
        /// 上海买入报价方式下拉列表
        /// </summary>
        private ObservableCollection<OrderPriceTypeInfo> _shBuyPriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>();
        /// <summary>
        /// PriceInfosInit fills this from the same Shanghai list as SHSellPriceTypeInfos, and the
        /// selection defaults to the first entry, code 2. SZBuyPriceTypeInfos is built the same way
        /// from the Shenzhen list.
        /// </summary>
        public ObservableCollection<OrderPriceTypeInfo> SHBuyPriceTypeInfos
        {
            get
            {
                return _shBuyPriceTypeInfos;
            }
            set
            {
                this.SetProperty(ref _shBuyPriceTypeInfos, value, "SHBuyPriceTypeInfos");
            }
        }

        /// <summary>
        /// 当前上海买入报价方式
        /// </summary>
        private OrderPriceTypeInfo _shBuyPriceTypeInfo;
        public OrderPriceTypeInfo SHBuyPriceTypeInfo
        {
            get
            {
                return _shBuyPriceTypeInfo;
            }
            set
            {
                this.SetProperty(ref _shBuyPriceTypeInfo, value, "SHBuyPriceTypeInfo");
            }
        }


        /// <summary>
        /// 深圳买入报价方式下拉列表
        /// </summary>
        private ObservableCollection<OrderPriceTypeInfo> _szBuyPriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>();
        public ObservableCollection<OrderPriceTypeInfo> SZBuyPriceTypeInfos
        {
            get
            {
                return _szBuyPriceTypeInfos;
            }
            set
            {
                this.SetProperty(ref _szBuyPriceTypeInfos, value, "SZBuyPriceTypeInfos");
            }
        }

        /// <summary>
        /// 当前深圳买入报价方式
        /// </summary>
        private OrderPriceTypeInfo _szBuyPriceTypeInfo;
        public OrderPriceTypeInfo SZBuyPriceTypeInfo
        {
            get
            {
                return _szBuyPriceTypeInfo;
            }
            set
            {
                this.SetProperty(ref _szBuyPriceTypeInfo, value, "SZBuyPriceTypeInfo");
            }
        }


        private Visibility _isBuyPriceTypeVisi;
        /// <summary>
        /// Visible only while the buy quote method is "5". Both flags start at the default
        /// Visibility value, so they are only opposite once a non-null buy type has been chosen.
        /// </summary>
        public Visibility IsBuyPriceTypeVisi
        {
            get
            {
                return _isBuyPriceTypeVisi;
            }
            set
            {
                this.SetProperty(ref _isBuyPriceTypeVisi, value, "IsBuyPriceTypeVisi");
            }
        }


        private Visibility _isNotBuyPriceTypeVisi;
        public Visibility IsNotBuyPriceTypeVisi
        {
            get
            {
                return _isNotBuyPriceTypeVisi;
            }
            set
            {
                this.SetProperty(ref _isNotBuyPriceTypeVisi, value, "IsNotBuyPriceTypeVisi");
            }
        }




        /// <summary>
        /// 卖出报价方式
        /// </summary>
        private ObservableCollection<ParamNameValue> _sellPriceTypes = new ObservableCollection<ParamNameValue>();
        public ObservableCollection<ParamNameValue> SellPriceTypes
        {
            get
            {
                return _sellPriceTypes;
            }
            set
            {
                this.SetProperty(ref _sellPriceTypes, value, "SellPriceTypes");
            }
        }

        /// <summary>
        /// 当前卖出报价方式
        /// </summary>
        private ParamNameValue _sellPriceType;
        public ParamNameValue SellPriceType
        {
            get { return _sellPriceType; }
            set
            {
                // Mirrors BuyPriceType for the sell side. "5" zeroes SellPrice and shows
                // IsSellPriceTypeVisi, any other value shows IsNotSellPriceTypeVisi, and null
                // changes nothing.
                this.SetProperty<ParamNameValue>(ref _sellPriceType, value, "SellPriceType");

                if (value != null)
                {
                    if (value.ParamValue == "5")
                    {
                        if (_sellPrice != 0)
                        {
                            SellPrice = 0;
                        }
                        this.IsSellPriceTypeVisi = Visibility.Visible;
                        this.IsNotSellPriceTypeVisi = Visibility.Collapsed;
                    }
                    else
                    {
                        this.IsSellPriceTypeVisi = Visibility.Collapsed;
                        this.IsNotSellPriceTypeVisi = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// 当前卖出报价方式的价格(只有限价时的价格)
        /// </summary>
        private double _sellPrice = 0;
        public double SellPrice
        {
            get { return _sellPrice; }
            set
            {
                this.SetProperty<double>(ref _sellPrice, value, "SellPrice");
            }
        }

        /// <summary>
        /// 上海卖出报价方式下拉列表
        /// </summary>
        private ObservableCollection<OrderPriceTypeInfo> _shSellPriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>();
        public ObservableCollection<OrderPriceTypeInfo> SHSellPriceTypeInfos
        {
            get
            {
                return _shSellPriceTypeInfos;
            }
            set
            {
                this.SetProperty(ref _shSellPriceTypeInfos, value, "SHSellPriceTypeInfos");
            }
        }

        /// <summary>
        /// 当前上海卖出报价方式
        /// </summary>
        private OrderPriceTypeInfo _shSellPriceTypeInfo;
        public OrderPriceTypeInfo SHSellPriceTypeInfo
        {
            get
            {
                return _shSellPriceTypeInfo;
            }
            set
            {
                this.SetProperty(ref _shSellPriceTypeInfo, value, "SHSellPriceTypeInfo");
            }
        }


        /// <summary>
        /// 深圳卖出报价方式下拉列表
        /// </summary>
        private ObservableCollection<OrderPriceTypeInfo> _szSellPriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>();
        public ObservableCollection<OrderPriceTypeInfo> SZSellPriceTypeInfos
        {
            get
            {
                return _szSellPriceTypeInfos;
            }
            set
            {
                this.SetProperty(ref _szSellPriceTypeInfos, value, "SZSellPriceTypeInfos");
            }
        }

        /// <summary>
        /// 当前深圳卖出报价方式
        /// </summary>
        private OrderPriceTypeInfo _szSellPriceTypeInfo;
        public OrderPriceTypeInfo SZSellPriceTypeInfo
        {
            get
            {
                return _szSellPriceTypeInfo;
            }
            set
            {
                this.SetProperty(ref _szSellPriceTypeInfo, value, "SZSellPriceTypeInfo");
            }
        }


        private Visibility _isSellPriceTypeVisi;
        /// <summary>
        /// Visible only while the sell quote method is "5"; IsNotSellPriceTypeVisi holds the
        /// opposite once a sell type is chosen.
        /// </summary>
        public Visibility IsSellPriceTypeVisi
        {
            get
            {
                return _isSellPriceTypeVisi;
            }
            set
            {
                this.SetProperty(ref _isSellPriceTypeVisi, value, "IsSellPriceTypeVisi");
            }
        }


        private Visibility _isNotSellPriceTypeVisi;
        public Visibility IsNotSellPriceTypeVisi
        {
            get
            {
                return _isNotSellPriceTypeVisi;
            }
            set
            {
                this.SetProperty(ref _isNotSellPriceTypeVisi, value, "IsNotSellPriceTypeVisi");
            }
        }

        private bool _byAbsoluteValue;
        public bool ByAbsoluteValue
        {
            get
            {
                return _byAbsoluteValue;
            }
            set
            {
                // The comparison is made before SetProperty, so both prices are cleared only on a
                // real change of mode.
                if (value != _byAbsoluteValue)
                {
                    //切换下价格
                    SellPrice = 0;
                    BuyPrice = 0;
                }
                this.SetProperty(ref _byAbsoluteValue, value, "ByAbsoluteValue");
                //修改绝对值和相对值的步长
                if (value)
                {
                    OffsetSmallChange = 1;
                    OffsetNumberDecimalDigits = 0;
                    OffsetUnit = "";
                }
            }
        }

        private bool _byPercentage;
        public bool ByPercentage
        {
            get
            {
                return _byPercentage;
            }
            set
            {
                if (value != _byPercentage)
                {
                    //切换下价格
                    SellPrice = 0;
                    BuyPrice = 0;
                }
                this.SetProperty(ref _byPercentage, value, "ByPercentage");
                //修改绝对值和相对值的步长
                if (value)
                {
                    OffsetSmallChange = 0.001;
                    OffsetNumberDecimalDigits = 3;
                    OffsetUnit = "%";
                }
            }
        }

        /// <summary>
        /// Written only by the ByAbsoluteValue and ByPercentage setters, as is
        /// OffsetNumberDecimalDigits and OffsetUnit below.
        /// </summary>
        private double _offsetSmallChange;
        public double OffsetSmallChange
        {
            get
            {
                return _offsetSmallChange;
            }
            set
            {
                this.SetProperty(ref _offsetSmallChange, value, "OffsetSmallChange");
            }
        }

        private int _offsetNumberDecimalDigits;
        public int OffsetNumberDecimalDigits
        {
            get
            {
                return _offsetNumberDecimalDigits;
            }
            set
            {
                this.SetProperty(ref _offsetNumberDecimalDigits, value, "OffsetNumberDecimalDigits");
            }
        }

        private string _offsetUnit;
        public string OffsetUnit
        {
            get
            {
                return _offsetUnit;
            }
            set
            {
                this.SetProperty(ref _offsetUnit, value, "OffsetUnit");
            }
        }
        #endregion

        private bool _isLockDeclareType;
        /// <summary>
        /// Loaded in DeclareTypeInfosInit and saved in UnInit. The equality check skips SetProperty
        /// when the value is unchanged.
        /// </summary>
        public bool IsLockDeclareType
        {
            get
            {
                return _isLockDeclareType;
            }
            set
            {
                if (_isLockDeclareType != value)
                {
                    this.SetProperty(ref _isLockDeclareType, value, "IsLockDeclareType");

                }

            }
        }

        #region 申报类型

        private ObservableCollection<OrderQtyTypeInfo> _declareTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// Holds the two declare types, Qty_type 9 and 10, built in DeclareTypeInfosInit.
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> DeclareTypeInfos
        {
            get
            {
                return _declareTypeInfos;
            }
            set
            {
                this.SetProperty(ref _declareTypeInfos, value, "DeclareTypeInfos");
            }
        }

        private OrderQtyTypeInfo _declareTypeInfo;
        /// <summary>
        /// Null when the saved DeclareType matches neither entry. UnInit reads Qty_type from it, so
        /// it must hold a selection by then.
        /// </summary>
        public OrderQtyTypeInfo DeclareTypeInfo
        {
            get
            {
                return _declareTypeInfo;
            }
            set
            {
                this.SetProperty(ref _declareTypeInfo, value, "DeclareTypeInfo");
            }
        }

        #endregion

        

        #region 算法参数

        private StrategyParamModel _strategyParamModel;
        /// <summary>
        /// Init assigns the backing field directly, so no change notification is raised for the
        /// first model.
        /// </summary>
        public StrategyParamModel StrategyParamModel
        {
            get { return _strategyParamModel; }
            set { this.SetProperty(ref _strategyParamModel, value, "StrategyParamModel"); }
        }

        private SplitOrderParamModel _splitOrderParamModel;
        /// <summary>
        /// Still null while the constructor sets the direction flags, which is why those setters
        /// check it before calling SetButtonStyle.
        /// </summary>
        public SplitOrderParamModel SplitOrderParamModel
        {
            get { return _splitOrderParamModel; }
            set { this.SetProperty(ref _splitOrderParamModel, value, "SplitOrderParamModel"); }
        }




        #endregion

        #region 方向属性
        /// <summary>
        /// 买方向选择项
        /// </summary>
        private bool _isSelectBuy;
        public bool IsSelectBuy
        {
            get
            { return _isSelectBuy; }
            set
            {
                // Only a change to true restyles the panel: direction-specific border style,
                // button style, and the same style pushed to the split-order model. Setting false
                // does nothing further, so the three direction flags are not made mutually
                // exclusive here.
                if (_isSelectBuy != value)
                {
                    this.SetProperty(ref _isSelectBuy, value, "IsSelectBuy");
                    if (value)
                    {
                        this.BackgroundBrush = LDStyle.BuyBorderStock;
                        // FindResource throws if the BuyButtonStyle key is not in the application
                        // resources.
                        this.ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                        if (this.SplitOrderParamModel != null)
                        {
                            this.SplitOrderParamModel.SetButtonStyle(ButtonStyle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 卖方向选择项
        /// </summary>
        private bool _isSelectSell;
        public bool IsSelectSell
        {
            get
            { return _isSelectSell; }
            set
            {
                // Same pattern as IsSelectBuy, using the sell border style and the SellButtonStyle
                // resource.
                if (_isSelectSell != value)
                {
                    this.SetProperty(ref _isSelectSell, value, "IsSelectSell");
                    if (value)
                    {
                        this.BackgroundBrush = LDStyle.SellBorderStock;
                        this.ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                        if (this.SplitOrderParamModel != null)
                        {
                            this.SplitOrderParamModel.SetButtonStyle(ButtonStyle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 双方向选择项
        /// </summary>
        private bool _isSelectDouble;
        public bool IsSelectDouble
        {
            get
            { return _isSelectDouble; }
            set
            {
                // Same pattern, used for SwitchExCancel and SwitchUnion with the target border
                // style and the DoubleButtonStyle resource.
                if (_isSelectDouble != value)
                {
                    this.SetProperty(ref _isSelectDouble, value, "IsSelectDouble");
                    if (value)
                    {
                        this.BackgroundBrush = LDStyle.TargetBorderStock;
                        this.ButtonStyle = (Style)Application.Current.FindResource("DoubleButtonStyle");
                        if (this.SplitOrderParamModel != null)
                        {
                            this.SplitOrderParamModel.SetButtonStyle(ButtonStyle);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 按钮样式属性，通过方向属性更改样式
        /// </summary>
        private Style _buttonStyle;
        /// <summary>
        /// Also passed to the SplitOrderParamModel constructor in Init, so a direction flag must be
        /// set before Init runs.
        /// </summary>
        public Style ButtonStyle
        {
            get
            {
                return _buttonStyle;
            }
            set
            {
                this.SetProperty(ref _buttonStyle, value, "ButtonStyle");
            }
        }

        /// <summary>
        /// 背景颜色笔刷属性,通过样式更改
        /// </summary>
        private Style _backgroundBrush;
        /// <summary>
        /// Holds a Style taken from LDStyle, not a Brush, despite the name.
        /// </summary>
        public Style BackgroundBrush
        {
            get
            {
                return _backgroundBrush;
            }
            set
            {
                this.SetProperty(ref _backgroundBrush, value, "BackgroundBrush");
            }
        }
        #endregion

        /// <summary>
        /// Any client type other than SwitchBuy, SwitchSell or SwitchExCancel falls into the
        /// SwitchUnion settings. The direction flag is set in each branch before Init, so
        /// ButtonStyle already exists when SplitOrderParamModel is created.
        /// </summary>
        public SwitchOrderBaseViewModel(ClientType clientType)
        {
            this._clientType = clientType;
            if (_clientType == ClientType.SwitchBuy)
            {
                this._dir = 1;
                IsSelectBuy = true;
                _configType = WELVAVEX.Client.DataCenter.ConfigType.SwitchBuy;
                _orderOperWay = "75";
                _strategyOperWay = "1075";
                _preOrderOperWay = "2075";
                _preStrategyOperWay = "3075";
                this._strategyMenuNo = 11026020;
            }
            else if (_clientType == ClientType.SwitchSell)
            {
                this._dir = 2;
                IsSelectSell = true;
                _configType = WELVAVEX.Client.DataCenter.ConfigType.SwitchSell;
                _orderOperWay = "76";
                _strategyOperWay = "1076";
                _preOrderOperWay = "2076";
                _preStrategyOperWay = "3076";
                this._strategyMenuNo = 11027020;
            }
            else if (_clientType == ClientType.SwitchExCancel)
            {
                IsSelectDouble = true;
                _configType = WELVAVEX.Client.DataCenter.ConfigType.SwitchExCancel;
                _orderOperWay = "25";
                _strategyOperWay = "1025";
                _preOrderOperWay = "2025";
                _preStrategyOperWay = "3025";
                this._strategyMenuNo = 11013020;
            }
            else
            {
                IsSelectDouble = true;
                _configType = WELVAVEX.Client.DataCenter.ConfigType.SwitchUnion;
                _orderOperWay = "64";
                _strategyOperWay = "1064";
                _preOrderOperWay = "2064";
                _preStrategyOperWay = "3064";
                this._strategyMenuNo = 11022020;
            }

            // Runs before Init. BaseDateInit can zero the prices again through the offset-mode
            // setters if the saved mode differs from the current one.
            BuyPrice = 0;
            SellPrice = 0;
            Init();
            // Fixed at construction from ConfigDataCenter.IsPreOrder. DoPreOrderOK checks the same
            // flag again when clicked.
            IsPreOrder = ConfigDataCenter.IsPreOrder ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Order matters. StrategyParamModel must exist before BaseDateInit because PriceTypeInit
        /// reads IsArithmeticTrade. Subscribe runs last, so system-parameter and stop-work events
        /// are only handled once the lists are built.
        /// </summary>
        protected virtual void Init()
        {
            // The server copy of this client type's template seeds both parameter models and is
            // the template UnInit saves back.
            _localConfig = SetupTemplateHelper.LoadFromServer(_configType);

            _strategyParamModel = new StrategyParamModel(_localConfig, true, this._strategyMenuNo, this._clientType);

            _strategyParamModel.OnOrderTypeChanged += OnOrderTypeChanged;

            _strategyParamModel.OnLockParamChanged += OnStrategyParamLockChanged;

            // When IsLockBANDE is false, the strategy end time is set to 14:57:00 on every Init.
            if (!_strategyParamModel.IsLockBANDE)
            {
                _strategyParamModel.EndTimeSpan = new TimeSpan(14, 57, 0);
            }

            // Splitting is fixed at 100 for maximum, minimum and unit, and the split-order manager
            // and random price options are hidden.
            this.SplitOrderParamModel = new SplitOrderParamModel(_localConfig, ButtonStyle);
            this.SplitOrderParamModel.ShowSplitOrderManage = false;
            this.SplitOrderParamModel.ShowRandomPirce = false;
            this.SplitOrderParamModel.MaxQty = 100;
            this.SplitOrderParamModel.MinQty = 100;
            this.SplitOrderParamModel.MinUnit = 100;
            // Split parameters show only for normal trades, and only when ConfigCenter enables
            // split orders. OnOrderTypeChanged reapplies the same rule whenever the order type
            // changes.
            if (this.StrategyParamModel.IsNomalTrade)
            {
                this.SplitOrderParamModel.IsShowSplitParam = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.IsShowSplitOrder;
            }
            else
            {
                this.SplitOrderParamModel.IsShowSplitParam = false;
            }
            BaseDateInit();

            Subscribe();
        }

        /// <summary>
        /// Besides toggling the split parameters, publishes ChangeTab with IsOrder set to the
        /// opposite of isNomalTrade and this panel's client type cast to int.
        /// </summary>
        private void OnOrderTypeChanged(bool isNomalTrade)
        {
            if (isNomalTrade)
            {
                this.SplitOrderParamModel.IsShowSplitParam = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.IsShowSplitOrder;
            }
            else
            {
                this.SplitOrderParamModel.IsShowSplitParam = false;
            }
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Publish(new ChangeTab() { IsOrder = !isNomalTrade, ClieneType = (int)_clientType });
        }

        /// <summary>
        /// Replaces the template UnInit will save only when the event comes from this panel's
        /// strategy menu.
        /// </summary>
        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
        {
            if (menuNo == _strategyMenuNo)
            {
                _localConfig = strategyConfig;
            }
        }

        /// <summary>
        /// Stop-work handler; it runs the full UnInit so the selections and template are persisted
        /// when work stops.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            UnInit();
        }

        /// <summary>
        /// Saves the buy and sell quote methods, the declare-type lock and the declare type under
        /// this config type, then saves the template. After that it detaches both
        /// StrategyParamModel events and the pub-sub subscriptions before the base cleanup.
        /// BuyPriceType, SellPriceType and DeclareTypeInfo are all dereferenced, so each needs a
        /// value here.
        /// </summary>
        public override void UnInit()
        {
            WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SetConfigStr(_configType, "buy_price_type", BuyPriceType.ParamValue);
            WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SetConfigStr(_configType, "sell_price_type", SellPriceType.ParamValue);

            WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SetConfigBool(_configType, "IsLockDeclareType", IsLockDeclareType);

            WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SetConfigInt(_configType, "DeclareType", DeclareTypeInfo.Qty_type);

            SetupTemplateHelper.SaveSwitchViewDefualtConfig(_localConfig, _configType);
            this.StrategyParamModel.OnOrderTypeChanged -= OnOrderTypeChanged;

            this.StrategyParamModel.OnLockParamChanged -= OnStrategyParamLockChanged;
            Unsubscribe();
            base.UnInit();
        }

        /// <summary>
        /// 初始化基础数据
        /// </summary>
        public void BaseDateInit()
        {
            // offset_way true means absolute offsets and is the default. ByPercentage gets the
            // inverse, so exactly one mode ends up true and its setter fixes the spinner step.
            this.ByAbsoluteValue = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "offset_way", true);
            this.ByPercentage = !this.ByAbsoluteValue;
            // PriceInfosInit needs nothing else, while PriceTypeInit depends on StrategyParamModel
            // already existing.
            PriceInfosInit();
            PriceTypeInit();
            DeclareTypeInfosInit();
        }

        /// <summary>
        /// 申报类型初始化
        /// </summary>
        private void DeclareTypeInfosInit()
        {
            List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();
            // Two choices, Qty_type 9 and 10; 9 is also the fallback read when nothing is saved.
            list.Add(new OrderQtyTypeInfo("增强限价盘", 9));
            list.Add(new OrderQtyTypeInfo("竞价限价盘", 10));
            this.DeclareTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);

            this.IsLockDeclareType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "IsLockDeclareType", false);

            int DeclareType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "DeclareType", 9);

            // FirstOrDefault yields null when the saved number is neither 9 nor 10.
            this.DeclareTypeInfo = DeclareTypeInfos.FirstOrDefault(o => o.Qty_type == DeclareType);
        }

        /// <summary>
        /// 报价方式初始化
        /// </summary>
        private void PriceTypeInit()
        {
            ParamNameValue param = null;
            // This local list shadows the BuyPriceTypes property; the bound collection is built
            // from it at the end.
            List<ParamNameValue> BuyPriceTypes = new List<ParamNameValue>();
            param = new ParamNameValue("最新价", "0");
            BuyPriceTypes.Add(param);
            // "5" is offered only outside arithmetic trade mode. In that mode a saved "5" is not
            // found, and the selection falls back to the first entry, "0".
            if (!this.StrategyParamModel.IsArithmeticTrade)
            {
                BuyPriceTypes.Add(new ParamNameValue("市价", "5"));
            }

            //两融分开和当下成交取消都有限价报价方式
            if (_clientType == ClientType.SwitchUnion || _clientType == ClientType.SwitchExCancel)
            {
                // "6" is added only for SwitchUnion and SwitchExCancel, so the dropdown length
                // differs by client type.
                BuyPriceTypes.Add(new ParamNameValue("限价", "6"));
            }

            // The add order is the dropdown order: after the fixed entries come sell-side levels
            // 25 down to 21, then buy-side levels 11 up to 15, the same codes GetPriceType maps.
            BuyPriceTypes.Add(new ParamNameValue("均价", "1"));
            BuyPriceTypes.Add(new ParamNameValue("昨收盘", "2"));
            BuyPriceTypes.Add(new ParamNameValue("价格上限", "3"));
            BuyPriceTypes.Add(new ParamNameValue("价格下限", "4"));
            BuyPriceTypes.Add(new ParamNameValue("卖五价", "25"));
            BuyPriceTypes.Add(new ParamNameValue("卖四价", "24"));
            BuyPriceTypes.Add(new ParamNameValue("卖三价", "23"));
            BuyPriceTypes.Add(new ParamNameValue("卖二价", "22"));
            BuyPriceTypes.Add(new ParamNameValue("卖一价", "21"));
            BuyPriceTypes.Add(new ParamNameValue("买一价", "11"));
            BuyPriceTypes.Add(new ParamNameValue("买二价", "12"));
            BuyPriceTypes.Add(new ParamNameValue("买三价", "13"));
            BuyPriceTypes.Add(new ParamNameValue("买四价", "14"));
            BuyPriceTypes.Add(new ParamNameValue("买五价", "15"));
            this.BuyPriceTypes = new ObservableCollection<ParamNameValue>(BuyPriceTypes);

            // A saved code missing from the current list is ignored. The fallback below then picks
            // the first entry, "0".
            string value = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigStr(_configType, "buy_price_type");
            if (!string.IsNullOrEmpty(value))
            {
                ParamNameValue paramNameValue2 = this.BuyPriceTypes.FirstOrDefault((ParamNameValue p) => p.ParamValue == value);
                if (paramNameValue2 != null)
                {
                    this.BuyPriceType = paramNameValue2;
                }
            }
            if (this.BuyPriceType == null)
            {
                this.BuyPriceType = this.BuyPriceTypes.FirstOrDefault();
            }

            // Built from the same local list, so buy and sell offer identical codes and share the
            // same ParamNameValue objects.
            this.SellPriceTypes = new ObservableCollection<ParamNameValue>(BuyPriceTypes);

            value = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigStr(_configType, "sell_price_type");
            if (!string.IsNullOrEmpty(value))
            {
                ParamNameValue paramNameValue2 = this.SellPriceTypes.FirstOrDefault((ParamNameValue p) => p.ParamValue == value);
                if (paramNameValue2 != null)
                {
                    this.SellPriceType = paramNameValue2;
                }
            }
            if (this.SellPriceType == null)
            {
                this.SellPriceType = this.SellPriceTypes.FirstOrDefault();
            }
        }

        /// <summary>
        /// 买卖方向的市场价类型初始化
        /// </summary>
        private void PriceInfosInit()
        {
            // The Shenzhen list holds codes 2, 3, 4, 5 and 6, plus 12 only when
            // ConfigDataCenter.IsGemRegistrationSystem is set. The Shanghai list always holds 2,
            // 3, 5, 7 and 12.
            List<OrderPriceTypeInfo> SHPriceInfos = new List<OrderPriceTypeInfo>();
            List<OrderPriceTypeInfo> SZPriceInfos = new List<OrderPriceTypeInfo>();

            SZPriceInfos.Add(new OrderPriceTypeInfo("对方最优价格", 2));
            SZPriceInfos.Add(new OrderPriceTypeInfo("本方最优价格", 3));
            SZPriceInfos.Add(new OrderPriceTypeInfo("即时成交剩余撤销", 4));
            SZPriceInfos.Add(new OrderPriceTypeInfo("五档即成剩撤", 5));
            SZPriceInfos.Add(new OrderPriceTypeInfo("全额成交或撤销", 6));
            if (ConfigDataCenter.IsGemRegistrationSystem)
            {
                SZPriceInfos.Add(new OrderPriceTypeInfo("盘后固定价格", 12));
            }

            SHPriceInfos.Add(new OrderPriceTypeInfo("对方最优价格", 2));
            SHPriceInfos.Add(new OrderPriceTypeInfo("本方最优价格", 3));
            SHPriceInfos.Add(new OrderPriceTypeInfo("五档即成剩撤", 5));
            SHPriceInfos.Add(new OrderPriceTypeInfo("五档即成转限价", 7));
            SHPriceInfos.Add(new OrderPriceTypeInfo("盘后固定价格", 12));

            // Buy and sell collections come from the same per-exchange lists, and each defaults to
            // its first entry, code 2. These selections are not restored from ConfigCenter.
            this.SHBuyPriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>(SHPriceInfos);
            this.SHBuyPriceTypeInfo = this.SHBuyPriceTypeInfos.FirstOrDefault();
            this.SZBuyPriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>(SZPriceInfos);
            this.SZBuyPriceTypeInfo = this.SZBuyPriceTypeInfos.FirstOrDefault();

            this.SHSellPriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>(SHPriceInfos);
            this.SHSellPriceTypeInfo = this.SHSellPriceTypeInfos.FirstOrDefault();
            this.SZSellPriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>(SZPriceInfos);
            this.SZSellPriceTypeInfo = this.SZSellPriceTypeInfos.FirstOrDefault();

        }

        /// <summary>
        /// Virtual so derived panels can add subscriptions. An override has to keep ForceToSave
        /// hooked, and Unsubscribe has to remove whatever the override adds.
        /// </summary>
        protected virtual void Subscribe()
        {
            base.EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(OnSysParamChanged);
            base.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Called from UnInit; removes the same two handlers Subscribe added.
        /// </summary>
        protected virtual void Unsubscribe()
        {
            base.EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(OnSysParamChanged);
            base.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
        }

        /// <summary>
        /// 得到订单的报价方式
        /// </summary>
        /// <param name="oldtype"></param>
        /// <param name="isBuy"></param>
        /// <param name="isHKOrder"></param>
        /// <returns></returns>
        protected int GetPriceType(int oldtype, bool isBuy, bool isHKOrder, bool isBondOrder)
        {
            switch (oldtype)
            {
                case 0: //最新价
                    return 1;
                case 1://均价
                    return 2;
                case 2://昨收盘价
                    return 3;
                case 3://涨停价，港股/债券转限价
                    if (isHKOrder || isBondOrder)
                    {
                        return 1;
                    }
                    else
                    {
                        return 4;
                    }
                case 4: //跌停价，港股/债券转限价
                    if (isHKOrder || isBondOrder)
                    {
                        return 1;
                    }
                    else
                    {
                        return 5;
                    }
                case 6://限价
                    return 1;//这块目前相当于转最新价
                case 25://卖五价，港股转卖一
                    if (isBuy)
                    {
                        if (isHKOrder)
                        {
                            return 21;
                        }
                        return 25;
                    }
                    else
                    {
                        if (isHKOrder)
                        {
                            return 11;
                        }
                        return 15;
                    }
                case 24://卖四价，港股转卖一
                    if (isBuy)
                    {
                        if (isHKOrder)
                        {
                            return 21;
                        }
                        return 24;
                    }
                    else
                    {
                        if (isHKOrder)
                        {
                            return 11;
                        }
                        return 14;
                    }
                case 23://卖三价，港股转卖一
                    if (isBuy)
                    {
                        if (isHKOrder)
                        {
                            return 21;
                        }
                        return 23;
                    }
                    else
                    {
                        if (isHKOrder)
                        {
                            return 11;
                        }
                        return 13;
                    }
                case 22://卖二价，港股转卖一
                    if (isBuy)
                    {
                        if (isHKOrder)
                        {
                            return 21;
                        }
                        return 22;
                    }
                    else
                    {
                        if (isHKOrder)
                        {
                            return 11;
                        }
                        return 12;
                    }
                // Level-one codes need no HK adjustment; only the side swaps for a sell.
                case 21://卖一价，港股/债券不转
                    if (isBuy)
                    {
                        return 21;
                    }
                    else
                    {
                        return 11;
                    }
                case 11://买一价，港股/债券不转
                    if (isBuy)
                    {
                        return 11;
                    }
                    else
                    {
                        return 21;
                    }
                case 12://买二价，港股转买一
                    if (isBuy)
                    {
                        if (isHKOrder)
                        {
                            return 11;
                        }
                        return 12;
                    }
                    else
                    {
                        if (isHKOrder)
                        {
                            return 21;
                        }
                        return 22;
                    }
                case 13://买三价，港股转买一
                    if (isBuy)
                    {
                        if (isHKOrder)
                        {
                            return 11;
                        }
                        return 13;
                    }
                    else
                    {
                        if (isHKOrder)
                        {
                            return 21;
                        }
                        return 23;
                    }
                case 14://买四价，港股转买一
                    if (isBuy)
                    {
                        if (isHKOrder)
                        {
                            return 11;
                        }
                        return 14;
                    }
                    else
                    {
                        if (isHKOrder)
                        {
                            return 21;
                        }
                        return 24;
                    }
                case 15://买五价，港股转买一
                    if (isBuy)
                    {
                        if (isHKOrder)
                        {
                            return 11;
                        }
                        return 15;
                    }
                    else
                    {
                        if (isHKOrder)
                        {
                            return 21;
                        }
                        return 25;
                    }
                // Codes not listed, including "5", return 0, so 0 means no mapping was found.
                default://其余价格都不转
                    return 0;
            }
        }

        /// <summary>
        /// Any system parameter change makes the strategy model recompute its fair trade type; the
        /// argument is not read.
        /// </summary>
        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            this.StrategyParamModel.SetFairTradeType();
        }

        /// <summary>
        /// 简易切换下达算法下单
        /// </summary>
        /// <param name="orderInfos"></param>
        /// <returns></returns>
        protected List<OrderInfo> GenerationOrder(List<OrderInfo> orderInfos)
        {
            // Splits each source order into chunks no larger than GetMaxQty, remainder first and
            // then full chunks. Example: 250 with a limit of 100 gives 50, 100, 100; exactly 100
            // gives one chunk of 100; 30 gives one of 30; 0 gives one chunk of 0. A null or empty
            // input returns an empty list.
            List<OrderInfo> neworders = new List<OrderInfo>();
            if (orderInfos == null || orderInfos.Count <= 0)
            {
                return neworders;
            }

            int orderindex = 0;
            foreach (var item in orderInfos)
            {
                // The code lookup can miss; GetMaxQty then falls back to a limit of 1,000,000.
                CodeData codeinfo = DC.CodeDC.Ins.FastFindFirst(item.StockCodeNo);
                long maxqty = GetMaxQty(item, codeinfo);

                //抽出来,保证同一个订单的指令批号相同,要不然无法被完成
                int batchno = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.HLDBatchNo);
                var residue = item.VolumeTotalOriginal;
                //生成每个最大数量的指令
                while (true)
                {

                    // The quote is fetched again for each chunk. When it or its stockData is
                    // missing, Execution_amt and MarketRate are left unset.
                    QuotationData quotationdata = WELVAVEX.Client.DataCenter.DC.QuotationDC.Instance.GetQuotationData(item.StockCodeNo);
                    OrderInfo data = new OrderInfo(item);
                    // SendID and Str_Temp carry the source order's index, so every chunk of one
                    // source order shares them, along with the batch number.
                    data.SendID = orderindex;
                    data.Product_No = item.Product_No;
                    data.Exch_group_No = item.Exch_group_No;
                    data.Asset_account_No = item.Asset_account_No;
                    data.ComboCode = item.ComboCode;
                    data.Exchange_no = item.Exchange_no;
                    data.Order_oper_way = item.Order_oper_way;
                    data.StockCode = item.StockCode;
                    data.StockCodeNo = item.StockCodeNo;
                    data.Direction = item.Direction;
                    data.comm_operator = item.comm_operator;
                    data.Command_id = item.Command_id;

                    data.Batch_no = batchno;

                    if (residue == 0)
                    {
                        data.VolumeTotalOriginal = 0;
                    }
                    else
                    {
                        // When the residue is an exact multiple of maxqty the modulo is 0, so a
                        // full chunk is taken instead of an empty one.
                        data.VolumeTotalOriginal = residue % maxqty == 0 ? maxqty : residue % maxqty;
                    }
                    data.PriceType = item.PriceType;
                    data.LimitPrice = item.LimitPrice;
                    data.LPrice = item.LPrice;
                    // Skipped for PriceType 6. Otherwise Execution_amt is UpPrice divided by
                    // PriceUnit times the chunk volume, and MarketRate divides it by the quote's
                    // Total. Example: UpPrice 1100, PriceUnit 100 and volume 50 give 550.
                    if (quotationdata != null && quotationdata.stockData != null && data.PriceType != 6)
                    {
                        var upPrice = quotationdata.stockData.UpPrice;
                        var unit = quotationdata.stockData.PriceUnit;
                        data.Execution_amt = (double)upPrice / (double)unit * data.VolumeTotalOriginal;
                        data.MarketRate = data.Execution_amt / quotationdata.stockData.Total;
                    }

                    data.CalcRemarkInfo = item.CalcRemarkInfo;
                    data.Product_Name = item.Product_Name;
                    data.Exch_Group_Name = item.Exch_Group_Name;
                    data.Asset_Account_Name = item.Asset_Account_Name;
                    data.StockName = item.StockName;
                    data.Acco_concat_info = item.Acco_concat_info;
                    data.OrderMsg = "下单中。。。";
                    data.Str_Temp = orderindex.ToString();
                    // Scales the source amount per unit: OrderAmt over the original volume, times
                    // the rate from HKRateDC for this account, exchange and direction, times the
                    // chunk volume. Example: 2000 over 200, rate 1, chunk 50 gives 500.
                    data.OrderAmt = item.OrderAmt / item.VolumeTotalOriginal * DC.HKRateDC.Ins.GetRate(new AccountKey(data.Product_No, data.Asset_account_No, data.Exch_group_No), data.Exchange_no, data.Direction) * data.VolumeTotalOriginal;
                    // Each chunk's MaxQty is its own volume.
                    data.MaxQty = data.VolumeTotalOriginal;
                    data.OffsetPrice = item.OffsetPrice;
                    data.PrePriceType = item.PrePriceType;
                    data.OrderPriceType = item.OrderPriceType;
                    neworders.Add(data);
                    residue -= data.VolumeTotalOriginal;
                    // Because the remainder goes first, the residue afterwards is a multiple of
                    // maxqty, so this exit is reached with the residue at 0.
                    if (residue < maxqty)
                    {
                        break;
                    }
                }
                // Advances once per source order, not per chunk.
                orderindex++;
            }
            return neworders;
        }

        /// <summary>
        /// Checks run in this order. Missing code info gives 1,000,000. ExchangeNo above 6 gives
        /// Int64.MaxValue, so the order is never split. HK codes take the smaller of MaxQty and
        /// 3000 times MinUnit (MinUnit 100 caps at 300,000) and ignore the price type.
        /// OrderPriceType 12 uses AfterMarketMaxQty, types 2 to 7 use MarketPriceMaxQty, and
        /// anything else uses MaxQty.
        /// </summary>
        private long GetMaxQty(OrderInfo item, CodeData codeinfo)
        {
            if (codeinfo == null || codeinfo.CodeInfo == null)
            {
                return 1000000;
            }

            if (codeinfo.CodeInfo.ExchangeNo > 6)
            {
                return Int64.MaxValue;
            }
            if (codeinfo.CodeInfo.IsHK)
            {
                return (long)Math.Min(codeinfo.CodeInfo.MaxQty, 3000 * codeinfo.CodeInfo.MinUnit);
            }

            //对于深市盘后固定价格委托，要以盘后固定价买卖申报上限要求切分
            if (item.OrderPriceType == 12)
            {
                return (long)codeinfo.CodeInfo.AfterMarketMaxQty;
            }

            // Codes 2 to 7 cover every market-price type in PriceInfosInit's lists except 12,
            // which is handled above.
            if (item.OrderPriceType == 2 || item.OrderPriceType == 3 || item.OrderPriceType == 4 ||
                item.OrderPriceType == 5 || item.OrderPriceType == 6 || item.OrderPriceType == 7)
            {
                return (long)codeinfo.CodeInfo.MarketPriceMaxQty;
            }
            return (long)codeinfo.CodeInfo.MaxQty;
        }

        #region 按钮的command

        /// <summary>
        /// 确定按钮点击
        /// </summary>
        private ICommand _okCommand;
        /// <summary>
        /// Created once and reused. The Prism DelegateCommand has no CanExecute, so the button
        /// stays enabled and DoOrder does its own checks.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoOrder);
                }
                return _okCommand;
            }
        }

        /// <summary>
        /// The base returns null, which both DoOrder and DoPreOrderOK treat as nothing to send.
        /// isPreOrder tells the override which button asked.
        /// </summary>
        protected virtual List<OrderInfo> CreateOrderInfoList(bool isPreOrder)
        {
            return null;
        }

        /// <summary>
        /// Returning false stops DoOrder before any order is built; DoPreOrderOK does not call it.
        /// </summary>
        protected virtual bool CheckData()
        {
            return true;
        }

        /// <summary>
        /// Validates, builds and filters the orders, then picks the strategy path for arithmetic
        /// trades or the risk model's confirmation for the rest. DoAfterOrder runs after a
        /// confirmed direct order or an accepted strategy call.
        /// </summary>
        private void DoOrder()
        {
            if (!CheckData())
                return;
            var orderinfolist = CreateOrderInfoList(false);

            if (orderinfolist != null && orderinfolist.Count > 0)
            {
                // Drops PriceType 6 orders whose LPrice plus LimitPrice is below 1e-7, that is,
                // zero-priced. If that empties the list, the user gets the no-orders warning
                // below.
                orderinfolist = orderinfolist.Where(o => !(o.LPrice + o.LimitPrice < .0000001 && o.PriceType == 6)).ToList();
            }

            if (orderinfolist == null || orderinfolist.Count == 0)
            {
                AlertWarning("没有可下达的订单", 13);
                return;
            }

            //策略初步是作用在算法下单方面的,要在风控之后处理
            if (this.StrategyParamModel.IsArithmeticTrade)
            {
                string errorMsg = string.Empty;

                //抽出来,保证同一个订单的指令批号相同,要不然无法被完成
                int batchno = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.HLDBatchNo);
                List<RiskCalcModel> riskCalcModels = new List<RiskCalcModel>();
                //策略不支持零股下达的交易,暂时只能提示
                var temporal = false;
                foreach (var item in orderinfolist)
                {
                    // Orders with Direction 31 are left out of the risk list, and one error
                    // message is logged after the loop however many were skipped.
                    if (item.Direction == 31)
                    {
                        temporal = true;
                        continue;
                    }
                    
                    RiskCalcModel riskcalcinfo = _riskModel.GetRiskInfo(item);
                    // For PriceType 6 the risk price is LPrice plus OffsetPrice. Example: 10.00
                    // plus 0.05 gives 10.05, and OrderAmt becomes OrderQty times 10.05.
                    if (item.PriceType == 6)
                    {
                        riskcalcinfo.LimitPrice = item.LPrice + item.OffsetPrice;
                        riskcalcinfo.OrderAmt = riskcalcinfo.OrderQty * riskcalcinfo.LimitPrice;
                    }
                    //如果是成交取消且是关联账户的话	
                    if (_configType == WELVAVEX.Client.DataCenter.ConfigType.SwitchExCancel && item.Command_id > 0)
                    {
                        // This runs after the PriceType 6 adjustment, so for linked commands the
                        // command's LimitPrice wins, even for limit orders.
                        CommandData commandData = DC.CommandDC.Secu.FastFindFirst(item.Command_id);
                        if (commandData != null)
                        {
                            riskcalcinfo.LimitPrice = commandData.LimitPrice;
                            riskcalcinfo.OrderAmt = riskcalcinfo.OrderQty * riskcalcinfo.LimitPrice;
                        }
                    }
                    riskCalcModels.Add(riskcalcinfo);
                }

                if (temporal)
                {
                    MessageLogCenter.Instance.AddErrorMessage("存在零股卖出方向的指令，无法通过策略下达！");
                }
                

                // The callback gets the risk results. Each result's Context is cast back to
                // OrderInfo and nulls are dropped, so only results carrying an order reach the
                // strategy.
                _riskModel.CalcRiskBeforeRisk(ref riskCalcModels, batchno, (riskreslist) =>
                {
                    List<OrderInfo> canorderinfos = new List<OrderInfo>();
                    canorderinfos = riskreslist.Select(risk => (OrderInfo)risk.Context).Where(o => o != null).ToList();

                    if (canorderinfos != null && canorderinfos.Count > 0)
                    {
                        // Both confirm flags default to true. Only a failed call with a non-blank
                        // errorMsg stops here; any other outcome continues to DoAfterOrder.
                        if (!this.StrategyParamModel.DoSwitchStrategy(canorderinfos, _configType, _dir, ref errorMsg, WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "befor_confirm", true), WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "after_confirm", true))
                            && !String.IsNullOrWhiteSpace(errorMsg))
                        {
                            // Dispatcher.Invoke runs the alert on the view model's dispatcher
                            // thread, whichever thread the risk callback arrives on.
                            Dispatcher.Invoke(() =>
                            {
                                Alert(errorMsg);
                            });
                            return;
                        }
                        DoAfterOrder();
                    }
                });
            }
            else
            {
                // Direct path: SwitchOrderConfirm takes the same two confirm flags, and
                // DoAfterOrder runs only when it returns true.
                if (_riskModel.SwitchOrderConfirm(orderinfolist, _configType, _dir, WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "befor_confirm", true), WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "after_confirm", true)))
                {
                    DoAfterOrder();
                }
            }
        }

        /// <summary>
        /// Hook for derived panels, run after orders are handed off; empty in the base.
        /// </summary>
        protected virtual void DoAfterOrder()
        {
        }


        /// <summary>
        /// 是否展示条件单按钮
        /// </summary>
        private Visibility _IsPreOrder;
        public Visibility IsPreOrder
        {
            get
            { return _IsPreOrder; }
            set
            {
                this.SetProperty(ref _IsPreOrder, value, "IsPreOrder");
            }
        }

        /// <summary>
        /// 确认按钮点击
        /// </summary>
        private ICommand okPreOrderCommand;
        public ICommand OKPreOrderCommand
        {
            get
            {
                if (okPreOrderCommand == null)
                {
                    // A Telerik DelegateCommand taking an object parameter, unlike the two Prism
                    // commands; DoPreOrderOK does not read the parameter.
                    okPreOrderCommand = new Telerik.Windows.Controls.DelegateCommand(new Action<object>(DoPreOrderOK));
                }
                return okPreOrderCommand;
            }
        }

        /// <summary>
        /// 确认按钮处理
        /// </summary>
        private void DoPreOrderOK(Object obj)
        {
            if (!ConfigDataCenter.IsPreOrder)
            {

                Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }

            var orderinfolist = CreateOrderInfoList(true);
            if (orderinfolist != null && orderinfolist.Count > 0)
            {
                orderinfolist = orderinfolist.Where(o => !(o.LPrice + o.LimitPrice < .0000001 && o.PriceType == 6)).ToList();
            }

            if (orderinfolist == null || orderinfolist.Count == 0)
            {
                AlertWarning("没有可下达的预埋单", 13);
                return;
            }
            _preOrderViewModel.DoSwitchPreOrderOK(orderinfolist, this.StrategyParamModel, _localConfig, _configType);
            DoAfterOrder();
        }

        

        /// <summary>
        /// 设置参数
        /// </summary>
        private ICommand setParamCommand;
        /// <summary>
        /// Created once and bound to the virtual DoSetParam, which is empty in the base, so the
        /// button has no effect unless a derived panel overrides it.
        /// </summary>
        public ICommand SetParamCommand
        {
            get
            {
                if (setParamCommand == null)
                {
                    setParamCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoSetParam);
                }
                return setParamCommand;
            }
        }

        protected virtual void DoSetParam()
        { }
        #endregion
    }
}
