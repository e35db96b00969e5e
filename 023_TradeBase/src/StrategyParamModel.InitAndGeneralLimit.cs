/*
 * Sets up the algorithmic strategy parameter view model. The constructor calls Init, which sets a
 * fallback LocalConfig, resets the command flags, builds the time slots and picks the start and
 * end times, then runs a fixed sequence of helpers. Those helpers read SystemFunctionCenter
 * permissions and ConfigCenter ArithmeticParam settings into bindable flags and lists. The general
 * limit price lists depend on the current StrategyExecBroker, so they are built only after the
 * broker step has run. Choosing an offset type sets the unit suffix and the number of decimal
 * places, and that decimal count then controls how GeneralOffsetValue is rounded.
 */
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// 存放策略类型以及它的份额比列  分开是：策略类型^列表框编号;策略类型^列表框编号
        /// </summary>
        private Dictionary<string, double> StrategyTypeRatioDic = new Dictionary<string, double>();

        /// <summary>
        /// 算法策略公用分隔符
        /// </summary>
        private readonly string separator = "{0};{1}^";

        /// <summary>
        /// 设置当前策略类型可视化性
        /// </summary>
        private void SetStrategyType()
        {
            // Each flag is the permission check for one numeric strategy type id. Several flags
            // share an id (4, 7, 12 and 16 each feed two flags), so enabling one of those ids
            // turns on both the plain and the "3" variant.
            TWAPVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(1);
            VWAPVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(2);
            PxInlineVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(3);
            SniperVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(4);
            PercentVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(5);
            DMAVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(6);
            // This flag is true if either id 7 or id 11 is valid, while VWAPPlus3Visiable below
            // checks id 7 only.
            VWAPPlusVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(7) || SystemFunctionCenter.Instance.StrategyTypeIsVaild(11);
            STRICTTWAPVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(8);
            PovVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(9);
            PEGGINGVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(10);
            IcebergVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(12);
            TWAP3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(13);
            VWAP3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(14);
            AutoTradeVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(15);
            TWAPPlusVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(16);
            TWAPPlus3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(16);
            VWAPPlus3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(7);
            VolumeInline3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(17);
            Scaling3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(18);
            SmartTWAP3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(19);
            SmartVWAP3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(20);
            SmartVolumeInline3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(21);
            Dynamic3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(22);
            Iceberg3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(12);
            Sniper3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(4);
            QMOO3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(23);
            QMOC3Visiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(24);
            PegTVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(25);
            GSmartVisiable = SystemFunctionCenter.Instance.StrategyTypeIsVaild(26);
        }
        public void SetFairTradeType()
        {
            // Both minimum participation rates default to 0 when the config key is absent.
            MinParticipationRate = ConfigCenter.Instance.GetConfigDouble(ConfigType.ArithmeticParam, "min_participation_rate", 0);
            MinParticipationStockRate = ConfigCenter.Instance.GetConfigDouble(ConfigType.ArithmeticParam, "min_participation_stock_rate", 0);

            int strategySwitch = ConfigCenter.Instance.GetConfigInt(ConfigType.ArithmeticParam, "fair_trade", 1);
            // fair_trade maps to exactly one of three mutually exclusive flags. 1 (also the
            // default when the key is missing) selects OnceFairTrade, 2 selects FairTrade, and any
            // other value, such as 0 or 3, falls through to NoneFairTrade.
            if (strategySwitch == 1)
            {
                OnceFairTrade = true;
                FairTrade = NoneFairTrade = false;

            }
            else if (strategySwitch == 2)
            {
                FairTrade = true;
                OnceFairTrade = NoneFairTrade = false;
            }
            else
            {
                NoneFairTrade = true;
                OnceFairTrade = FairTrade = false;
            }
            StrategyEffectDate = ConfigCenter.Instance.GetConfigBool(ConfigType.ArithmeticParam, "strategy_effect_date", false);
            // The effect date controls are shown only when strategy_effect_date is true;
            // CanDoArithmeticCommand collapses them again regardless of this setting.
            EffectDateVisi = StrategyEffectDate ? Visibility.Visible : Visibility.Collapsed;
            // Reloads the effect-day labels and the selected date; Init calls InitEffectDay a
            // second time at its end.
            InitEffectDay();
        }
        /// <summary>
        /// 选项算法
        /// </summary>
        public void SetOptionStrategy()
        {
            // Option strategies are enabled only when the config switch is on and the current
            // broker code is one of the two listed values. The flag is first reset to false, so
            // switching to another broker, or having no broker, clears it.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.ArithmeticParam,"is_open_option_strategy",false))
            {
                IsOpenOptionStrategy = false;
                if (StrategyExecBroker != null)
                {
                    if(StrategyExecBroker.strategy_exec_broker == "quanshang01" || StrategyExecBroker.strategy_exec_broker == "quanshang02")
                    {
                        IsOpenOptionStrategy = true;
                    }
                }

            }
            else
            {
                IsOpenOptionStrategy = false;
            }
        }

        private bool _JnStrategyNoVisiablity;
        /// <summary>
        /// 事前监督算法编号可视性 
        /// </summary>
        public bool JnStrategyNoVisiablity
        {
            get { return _JnStrategyNoVisiablity; }
            set
            {
                // The literal name passed to SetProperty is what bindings are told changed, so it
                // must stay equal to the property name if the property is renamed.
                SetProperty(ref _JnStrategyNoVisiablity, value, "JnStrategyNoVisiablity");
            }
        }

        private string _JnStrategyNo;
        /// <summary>
        /// 事前监督算法编号
        /// </summary>
        public string JnStrategyNo
        {
            get { return _JnStrategyNo; }
            set
            {
                SetProperty(ref _JnStrategyNo, value, "JnStrategyNo");
            }
        }


        /// <summary>
        /// When this is false, GeneralLimitPriceInfosInit builds its lists but never publishes
        /// them.
        /// </summary>
        private bool _GeneralRelativePriceLimitVisiablity = false;
        /// <summary>
        ///  通用委托价格下棍可视性
        /// </summary>
        public bool GeneralRelativePriceLimitVisiablity
        {
            get { return _GeneralRelativePriceLimitVisiablity; }
            set
            {
                SetProperty(ref _GeneralRelativePriceLimitVisiablity, value, "GeneralRelativePriceLimitVisiablity");
            }
        }

        /// <summary>
        /// GeneralLimitPriceInfosInit replaces this collection as a whole rather than clearing it,
        /// so the setter's change notification reaches the bindings.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _GeneralLimitPriceInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 通用委托价格类型列表
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> GeneralLimitPriceInfos
        {
            get { return _GeneralLimitPriceInfos; }
            set
            {
                SetProperty(ref _GeneralLimitPriceInfos, value, "GeneralLimitPriceInfos");
            }
        }

        /// <summary>
        /// After the list is rebuilt, the selection is matched by Name_type; it becomes null when
        /// the old name is not in the new list.
        /// </summary>
        private OrderQtyTypeInfo _selectedGeneralLimit;
        /// <summary>
        /// 选中的通用委托价格类型
        /// </summary>
        public OrderQtyTypeInfo SelectedGeneralLimit
        {
            get { return _selectedGeneralLimit; }
            set
            {
                SetProperty(ref _selectedGeneralLimit, value, "SelectedGeneralLimit");
            }
        }

        /// <summary>
        /// Both command flags default to true, and Init sets them back to true on every call.
        /// </summary>
        private bool _IsNormalCommand = true;
        public bool IsNormalCommand
        {
            get { return _IsNormalCommand; }
            set
            {
                SetProperty(ref _IsNormalCommand, value, "IsNormalCommand");
            }

        }
        private bool _IsArithmeticTradeCommand = true;
        public bool IsArithmeticTradeCommand
        {
            get { return _IsArithmeticTradeCommand; }
            set
            {
                SetProperty(ref _IsArithmeticTradeCommand, value, "IsArithmeticTradeCommand");
            }

        }
        private ObservableCollection<OrderQtyTypeInfo> _GeneralLimitPriceOffsetInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 通用委托价格偏移类型列表
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> GeneralLimitPriceOffsetInfos
        {
            get { return _GeneralLimitPriceOffsetInfos; }
            set
            {
                SetProperty(ref _GeneralLimitPriceOffsetInfos, value, "GeneralLimitPriceOffsetInfos");
            }
        }

        private OrderQtyTypeInfo _selectedGeneralLimitOffset;
        /// <summary>
        /// 选中的通用委托价格偏移类型
        /// </summary>
        public OrderQtyTypeInfo SelectedGeneralLimitOffset
        {
            get { return _selectedGeneralLimitOffset; }
            set
            {
                SetProperty(ref _selectedGeneralLimitOffset, value, "SelectedGeneralLimitOffset");
                // Runs after the field is stored, so OffsetUnit and OffsetDecimal follow every new
                // selection, including null.
                OnSelectedGeneralLimitOffsetChanged();
            }
        }

        private double? _GeneralOffsetValue;
        /// <summary>
        /// 偏移数值
        /// </summary>
        public double? GeneralOffsetValue
        {
            get { return _GeneralOffsetValue; }
            set
            {
                // A null assignment is ignored and the previous value is kept. Other values are
                // rounded to OffsetDecimal places; for example, with 2 decimals 1.2345 becomes
                // 1.23, and with 0 decimals 2.6 becomes 3. Assigning 1.231 while 1.23 is stored is
                // a no-op because the rounded values compare equal. Changing OffsetDecimal later
                // does not re-round a value that is already stored.
                if (value.HasValue)
                {
                    value = Math.Round(value.Value, OffsetDecimal);
                    if (value != _GeneralOffsetValue)
                    {
                        SetProperty(ref _GeneralOffsetValue, value, "GeneralOffsetValue");
                    }
                }
            }
        }

        private string offsetUnit;
        /// <summary>
        /// 偏移数值后缀
        /// </summary>
        public string OffsetUnit
        {
            get { return offsetUnit; }
            set
            {
                SetProperty(ref offsetUnit, value, "OffsetUnit");
            }
        }

        /// <summary>
        /// Starts at 0 decimals, the same value used for the null and type-1 offset selections.
        /// </summary>
        private int offsetDecimal;
        /// <summary>
        /// 偏移数值小数位数
        /// </summary>
        public int OffsetDecimal
        {
            get { return offsetDecimal; }
            set
            {
                SetProperty(ref offsetDecimal, value, "OffsetDecimal");
            }
        }
        private Visibility _effectDateVisi = Visibility.Collapsed;
        private bool _isSelectToday = true;
        private bool _IsCanDoArithmeticTrade = true;
        private bool _IsNomalTrade = true;
        private bool _IsInveRemarkInfoIsEnabled = true;
        private ObservableCollection<OrderQtyTypeInfo> _timeTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private int _selectedIndex = -1;
        /// <summary>
        /// Captured when the instance is created and truncated to the minute; for example, creation
        /// at 09:41:37 gives 09:41:00. startTimeSpanEx is computed the same way.
        /// </summary>
        private TimeSpan startTimeSpan = new TimeSpan(DateTime.Now.TimeOfDay.Hours, DateTime.Now.TimeOfDay.Minutes, 0);
        private ObservableCollection<TimeSpan> timeSpanList = new ObservableCollection<TimeSpan>();
        private TimeSpan startTimeSpanEx = new TimeSpan(DateTime.Now.TimeOfDay.Hours, DateTime.Now.TimeOfDay.Minutes, 0);
        private bool _OrdTypeInfoIsEnabled = true;
        private ObservableCollection<FuncpubL_3_305Model> StrategyCodeInfo = new ObservableCollection<FuncpubL_3_305Model>();
        private ObservableCollection<FuncpubL_3_306Model> AlgorithmTypeInfo = new ObservableCollection<FuncpubL_3_306Model>();
        public ObservableCollection<FuncpubL_3_309Model> OrganStrategyAuthInfo = new ObservableCollection<FuncpubL_3_309Model>();
        public ObservableCollection<FuncpubL_3_323Model> StrategyAllowTypeInfos = new ObservableCollection<FuncpubL_3_323Model>();
        private ObservableCollection<StrategyBrokerInfoModel> strategyExecBrokers = new ObservableCollection<StrategyBrokerInfoModel>();
        private ObservableCollection<StrategyBrokerInfoModel> strategyExecOptionBrokers = new ObservableCollection<StrategyBrokerInfoModel>();
        private ObservableCollection<OrderQtyTypeInfo> benchmarks = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// The default participation band is 10 to 20, and the separate participation rate defaults
        /// to 33 out of a maximum of 100.
        /// </summary>
        private double _MaxPartRate = 20;
        private double _MinPartRate = 10;
        private ObservableCollection<OrderQtyTypeInfo> tradingStyleInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private ObservableCollection<OrderQtyTypeInfo> torrorenTradingStyleInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private bool noneFairTrade = true;
        private double _ParticipationRate_Maximum = 100;
        private double _ParticipationRate = 33;
        private int _DepthLevel = 5;
        private double confidence = 50;
        private int _AutoCancelSec = 3;
        private int _MaxOrderCntIn1Minute = 8;
        private ObservableCollection<OrderQtyTypeInfo> relativeLimitPriceInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private ObservableCollection<OrderQtyTypeInfo> changeTypestringInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private int codeMinQty = 100;
        /// <summary>
        /// A price step of 0.001 matches the default of 3 price decimals.
        /// </summary>
        private double priceStepValue = 0.001;
        private int priceDecimal = 3;
        private string priceThresholds = "";
        private ObservableCollection<CommonDataItem> _subOrderPriceTypes = new ObservableCollection<CommonDataItem>();
        /// <summary>
        /// Starting point of the three-state cycle in DoSubOrderPriceSignChange.
        /// </summary>
        private string _subOrderPriceSign = "±";
        private string participateRateThresholds = "";
        private double mooPartRate = 20;
        private double postPartRate = 30;
        private double mocPartRate = 20;
        private double prePartRate = 30;
        /// <summary>
        /// Both amounts start at 0 rather than null; MinAmtInit and MaxAmtInit overwrite them from
        /// LocalConfig.
        /// </summary>
        private double? _minAmt = 0;
        private double? _maxAmt = 0;
        /// <summary>
        /// TimeSpanListInit fills these lists, and Init then copies timeSpanList1 into
        /// TimeSpanList.
        /// </summary>
        private List<TimeSpan> timeSpanList1 = new List<TimeSpan>();
        private List<TimeSpan> timeSpanList2 = new List<TimeSpan>();

        /// <summary>
        /// 设置通用委托价格的初始化
        /// </summary>
        private void GeneralLimitPriceInfosInit()
        {
            // Without a broker, the lists and selections keep whatever they held before.
            if (StrategyExecBroker == null)
            {
                return;
            }

            List<OrderQtyTypeInfo> values = new List<OrderQtyTypeInfo>();
            List<OrderQtyTypeInfo> values1 = new List<OrderQtyTypeInfo>();
            // Broker company 1002 gets a 15-entry price list with code prefixes and two offset
            // types, tick and percent. Every other broker gets 8 price types and three offset
            // types: tick, basis point and amount. Qty_type ids are local to each list, so the
            // same id names a different price in each branch.
            if (StrategyExecBroker.strategy_co_no == 1002)
            {
                values.Add(new OrderQtyTypeInfo("P 最新价", 1));
                values.Add(new OrderQtyTypeInfo("NP1 本方1档", 2));
                values.Add(new OrderQtyTypeInfo("NP2 本方2档", 3));
                values.Add(new OrderQtyTypeInfo("NP3 本方3档", 4));
                values.Add(new OrderQtyTypeInfo("NP4 本方4档", 5));
                values.Add(new OrderQtyTypeInfo("NP5 本方5档", 6));
                values.Add(new OrderQtyTypeInfo("FP1 对方1档", 7));
                values.Add(new OrderQtyTypeInfo("FP2 对方2档", 8));
                values.Add(new OrderQtyTypeInfo("FP3 对方3档", 9));
                values.Add(new OrderQtyTypeInfo("FP4 对方4档", 10));
                values.Add(new OrderQtyTypeInfo("FP5 对方5档", 11));
                values.Add(new OrderQtyTypeInfo("PC 昨收价", 12));
                values.Add(new OrderQtyTypeInfo("AP 下达时价格", 13));
                values.Add(new OrderQtyTypeInfo("VWAP 市场均价", 14));
                values.Add(new OrderQtyTypeInfo("IOPV 基金净值", 15));
                values1.Add(new OrderQtyTypeInfo("价格最小变动单位", 1));
                values1.Add(new OrderQtyTypeInfo("百分比", 2));
            }
            else
            {
                values.Add(new OrderQtyTypeInfo("对手方最优报价", 1));
                values.Add(new OrderQtyTypeInfo("本方最优报价", 2));
                values.Add(new OrderQtyTypeInfo("最新价", 3));
                values.Add(new OrderQtyTypeInfo("昨收价", 4));
                values.Add(new OrderQtyTypeInfo("到达价", 5));
                values.Add(new OrderQtyTypeInfo("市场均价", 6));
                values.Add(new OrderQtyTypeInfo("IOPV", 7));
                values.Add(new OrderQtyTypeInfo("买卖中间价", 8));
                values1.Add(new OrderQtyTypeInfo("最小价格变动单位", 1));
                values1.Add(new OrderQtyTypeInfo("基点", 2));
                values1.Add(new OrderQtyTypeInfo("金额", 3));
            }
            // Selections are carried over by display name, so moving between the two branches
            // usually clears them, since for example "P 最新价" never matches "最新价".
            if (GeneralRelativePriceLimitVisiablity)
            {
                var oldValue = SelectedGeneralLimit == null ? "" : SelectedGeneralLimit.Name_type;
                GeneralLimitPriceInfos = new ObservableCollection<OrderQtyTypeInfo>(values);
                SelectedGeneralLimit = GeneralLimitPriceInfos.FirstOrDefault(o => o.Name_type == oldValue);
                oldValue = SelectedGeneralLimitOffset == null ? "" : SelectedGeneralLimitOffset.Name_type;
                GeneralLimitPriceOffsetInfos = new ObservableCollection<OrderQtyTypeInfo>(values1);
                // Assigning through the property runs OnSelectedGeneralLimitOffsetChanged, so the
                // unit and decimals are recomputed for the restored or null selection.
                SelectedGeneralLimitOffset = GeneralLimitPriceOffsetInfos.FirstOrDefault(o => o.Name_type == oldValue);
            }
        }

        /// <summary>
        /// 通用委托价格——选中类型发生变化
        /// </summary>
        private void OnSelectedGeneralLimitOffsetChanged()
        {
            // Null or type 1 means no suffix and whole numbers. Type 2 shows "%" with 2 decimals,
            // and type 3 shows "元" with 0 decimals. A Qty_type outside 1 to 3 leaves the previous
            // unit and decimals unchanged.
            if (SelectedGeneralLimitOffset == null || SelectedGeneralLimitOffset.Qty_type == 1)
            {
                OffsetUnit = string.Empty;
                OffsetDecimal = 0;
            }
            else if (SelectedGeneralLimitOffset.Qty_type == 2)
            {
                OffsetUnit = "%";
                OffsetDecimal = 2;
            }
            else if (SelectedGeneralLimitOffset.Qty_type == 3)
            {
                OffsetUnit = "元";
                OffsetDecimal = 0;
            }
        }
        private void InitSubOrderPriceTypes()
        {
            // The view works on a copy of the shared CommonData list, not on the list itself.
            SubOrderPriceTypes = new ObservableCollection<CommonDataItem>(CommonData.LDPassivePriceTypes);
            string value = ConfigCenter.Instance.GetConfigStr(ConfigType.ArithmeticParam, "arithmetic_order_price_type");
           // The default is the item whose ParamValue equals the configured
           // arithmetic_order_price_type, falling back to ParamValue "0". If neither exists,
           // SubOrderPriceType is set to null.
           var defalutConfig = SubOrderPriceTypes.FirstOrDefault(p => p.ParamValue == value);
            if (defalutConfig == null)
            {
                defalutConfig = SubOrderPriceTypes.FirstOrDefault(o => o.ParamValue == "0");
            }
            SubOrderPriceType = defalutConfig;
        }
        private void DoSubOrderPriceSignChange(object obj)
        {
            // The sign cycles ± → + → - → ±. Any other current value is left unchanged.
            switch (SubOrderPriceSign)
            {
                case "±":
                    SubOrderPriceSign = "+";
                    break;
                case "+":
                    SubOrderPriceSign = "-";
                    break;
                case "-":
                    SubOrderPriceSign = "±";
                    break;
            }
        }
        private void DoAdvancedSettingsChange(object obj)
        {
            // Current advanced settings are saved before the dialog opens, so the dialog edits the
            // values on screen. Only a true dialog result reloads the view and raises the change;
            // any other result leaves the view as it was.
            SaveAdvancedSettingsConfig();
            StrategyParamAdvancedSettingsViewModel vm = new StrategyParamAdvancedSettingsViewModel(ConfigType.ArithmeticParam);
            vm.SetCheckParam(OrderInterval);
            var result = ShowDialog<StrategyParamAdvancedSettingsView>(vm, null);
            if (result == true)
            {
                ReLoadViewByConfigChange();
                OnAdvancedSettingsChange(ConfigType.ArithmeticParam);
            }
        }
        public StrategyParamModel(SetupTemplateModel localConfig, bool isHK, int ArithmeticMenuNo, ClientType clientType)
        {
            // All setup lives in Init, so the same initialization can be rerun on an existing
            // instance.
            Init(localConfig, isHK, ArithmeticMenuNo, clientType);
        }

        public void Init(SetupTemplateModel localConfig, bool isHK, int ArithmeticMenuNo, ClientType clientType)
        {
            // A null config is replaced with a fresh SetupTemplateModel, so later reads such as
            // LocalConfig.SelectDate need no null checks.
            if(localConfig == null)
            {
                LocalConfig = new SetupTemplateModel();
            }else
            {
                LocalConfig = localConfig;
            }
            IsInveRemarkInfoIsEnabled = true;
            IsInveRemarkInfoVisibility = true;
            CanEdit = true;
            IsNormalCommand = true;
            IsArithmeticTradeCommand = true;
            // This flag is based on whether the menu number exists; CanDoArithmeticCommand can
            // later overwrite it from config.
            IsCanDoArithmeticTrade = SystemFunctionCenter.Instance.IsExistMenuNo(ArithmeticMenuNo);
            MenuNo = ArithmeticMenuNo;
            EndDate = System.DateTime.Now;
            TimeTypeInfosInit();
            TimeSpanListInit(isHK);
            TimeSpanList = new ObservableCollection<System.TimeSpan>(timeSpanList1);
            // The start is the first slot and the end is the first slot whose minute is 57. When
            // no slot matches, FirstOrDefault returns TimeSpan.Zero and the end falls back to the
            // last slot. An empty list makes Last throw InvalidOperationException.
            StartTimeSpan = TimeSpanList.FirstOrDefault();
            EndTimeSpan = TimeSpanList.FirstOrDefault(p => p.Minutes == 57);
            if (EndTimeSpan == System.TimeSpan.Zero)
            {
                EndTimeSpan = TimeSpanList.Last();
            }
            AddNewItemCommand = new Telerik.Windows.Controls.DelegateCommand(AddNewItemCommandExecuted);
            // SelectDate values 1 to 4 choose one of the four date options; any other value,
            // including 0, selects today. InitEffectDay repeats this same mapping.
            switch (LocalConfig.SelectDate)
            {
                case 1:
                    IsSelectToday = true;
                    break;
                case 2:
                    IsSelectFifteen = true;
                    break;
                case 3:
                    IsSelectThirty = true;
                    break;
                case 4:
                    IsSelectFortyfive = true;
                    break;
                default:
                    IsSelectToday = true;
                    break;
            }
            // The helpers run in this order. GeneralLimitPriceInfosInit comes after
            // StrategyExecBrokerInit and ReLoadViewByConfigChange, so it sees whatever broker and
            // visibility flag are current by then, and it returns early when no broker is set.
            ParticipationRateInit();
            RaisingLimitInfosInit();
            BenchmarksInit();
            TradingStyleInfosInit();
            TradingStyleInfosInitEx("TWAP3");
            RelativeLimitPriceInfosInit();
            OrdTypeInfosInit();
            SetStrategyType();
            SetFairTradeType();
            StrategyExecBrokerInit(clientType);
            StrategyParamInit();
            TargetDisplayQtyInit();
            InitSubOrderPriceTypes();
            ReLoadViewByConfigChange();
            GeneralLimitPriceInfosInit();
            // Runs again even though SetFairTradeType already called it, so the labels and date
            // selection are refreshed one more time at the end of Init.
            InitEffectDay();
        }

        private void InitEffectDay()
        {
            // The day counts default to 0, 15, 30 and 45. A zero is shown as "当", so effect_days1
            // of 0 gives "当天", while 15 gives "15天".
            EffectDays1 = ChangeZeroDay(ConfigCenter.Instance.GetConfigInt(ConfigType.ArithmeticParam, "effect_days1", 0)) + "天";
            EffectDays2 = ChangeZeroDay(ConfigCenter.Instance.GetConfigInt(ConfigType.ArithmeticParam, "effect_days2", 15)) + "天";
            EffectDays3 = ChangeZeroDay(ConfigCenter.Instance.GetConfigInt(ConfigType.ArithmeticParam, "effect_days3", 30)) + "天";
            EffectDays4 = ChangeZeroDay(ConfigCenter.Instance.GetConfigInt(ConfigType.ArithmeticParam, "effect_days4", 45)) + "天";
            switch (LocalConfig.SelectDate)
            {
                case 1:
                    IsSelectToday = true;
                    break;
                case 2:
                    IsSelectFifteen = true;
                    break;
                case 3:
                    IsSelectThirty = true;
                    break;
                case 4:
                    IsSelectFortyfive = true;
                    break;
                default:
                    IsSelectToday = true;
                    break;
            }
        }

        string ChangeZeroDay(int days)
        {
            // Only exactly 0 is replaced; every other number, negatives included, is turned into a
            // string as it is, for example -1 gives "-1".
            if (days == 0)
            {
                return "当";
            }
            return days.ToString();
        }

        private void ParticipationRateInit()
        {
            // Only the lock flag is copied from LocalConfig; the participation rate values
            // themselves are not read here.
            IsLockParticipationRate = LocalConfig.IsLockParticipationRate;
        }

        private void MinAmtInit()
        {
            // Copies both the lock state and the amount from LocalConfig, so a null MinAmt there
            // replaces the 0 default. MaxAmtInit does the same for the maximum.
            IsLockMinAmt = LocalConfig.IsLockMinAmt;
            MinAmt = LocalConfig.MinAmt;
        }

        private void MaxAmtInit()
        {
            IsLockMaxAmt = LocalConfig.IsLockMaxAmt;
            MaxAmt = LocalConfig.MaxAmt;
        }

        public void CanDoArithmeticCommand()
        {
            // Replaces the menu-based permission with the is_open_Arithmetic_Command setting,
            // which is false when the key is missing, and always hides the effect date controls.
            IsCanDoArithmeticTrade = ConfigCenter.Instance.GetConfigBool(ConfigType.ArithmeticParam, "is_open_Arithmetic_Command",false);
            EffectDateVisi = Visibility.Collapsed;
        }
    }
}
