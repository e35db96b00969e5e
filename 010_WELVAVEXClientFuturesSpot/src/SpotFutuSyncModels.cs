/*
 * Defines the data carriers and bindable view models that the futures/spot hedging, sync-arbitrage
 * and futures-extension screens hand to one another. The argument classes are plain property bags
 * with no behaviour; a receiver gets exactly what the sender filled in, and unset lists stay null.
 * The bindable models mostly use one pattern: a backing field plus a setter that calls SetProperty
 * only when the value differs. FutuStockOpenIndexStockPosiModel holds the real logic. Its
 * constructor copies the identity fields from a stock position, UpdateByNewPosi refreshes
 * quantities and cost, and UpdateByQuo then derives price, market value, P&L and ratios from the
 * latest quotation, so these calls must run in that order. FutuSpotSyncOrderModel keeps HoldingAmt
 * equal to LastPrice times HoldQty from both setters, and derives PriceRangeStr from PriceRange.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股指对冲 - 指数开仓 - 查询事件参数
    /// </summary>
    public class FutuIndexOpenInfoSelectedChangeArgs
    {
        /// <summary>
        /// 是否查询的当日数据
        /// </summary>
        public bool IsCurrData { get; set; }
        /// <summary>
        /// Queried date, read together with IsCurrData; the class does not check that the two
        /// agree, so the receiver decides which one wins.
        /// </summary>
        public int InitDate { get; set; }
        /// <summary>
        /// Product number that scopes the query; it is zero when the sender leaves it unset.
        /// </summary>
        public int Product_No { get; set; }
    }

    /// <summary>
    /// 股指对冲 - 指数开仓-持仓计算-指数成分股持仓-查询事件参数
    /// </summary>
    public class FutuIndexStockOpenInfoSelectedChangeArgs
    {
        /// <summary>
        /// 是否查询的当日数据
        /// </summary>
        public bool IsCurrData { get; set; }
        public int InitDate { get; set; }
        public int Product_No { get; set; }
        /// <summary>
        /// Adds the index code number to the same date/product key as
        /// FutuIndexOpenInfoSelectedChangeArgs, so the receiver can narrow the query to one index.
        /// </summary>
        public int IndexCodeNo { get; set; }
    }

    /// <summary>
    /// 股期 - 同步套利 - 指令下单 - App获取确认模式参数，set事件参数
    /// </summary>
    public class FutuSpotSyncConfirmEventArg
    {
        /// <summary>
        /// 待下单下单确认模式
        /// </summary>
        public List<ulong> FutuSpotSyncOrderConfirmRowIdList { get; set; }
        /// <summary>
        /// 待下单撤单确认模式
        /// </summary>
        public List<ulong> FutuSpotSyncCancelOrderConfirmRowIdList { get; set; }

        /// <summary>
        /// 期货期转现下单确认模式
        /// </summary>
        public List<ulong> FutuExtensionOrderConfirmRowIdList { get; set; }
        /// <summary>
        /// 期货期转现撤单确认模式
        /// </summary>
        public List<ulong> FutuExtensionCancelOrderConfirmRowIdList { get; set; }
    }

    /// <summary>
    /// 股指对冲 - 股票开仓 - 查询事件参数
    /// </summary>
    public class FutuStockOpenInfoSelectedChangeAStockArgs
    {
        /// <summary>
        /// 是否查询的当日数据
        /// </summary>
        public bool IsCurrData { get; set; }
        public int InitDate { get; set; }
        public int Product_No { get; set; }
        /// <summary>
        /// Flag passed through unchanged; it defaults to false when a sender does not set it.
        /// </summary>
        public bool IsIxvaVio { get; set; }
        /// <summary>
        /// Stock asset account number for the query; zero when unset.
        /// </summary>
        public int StockAssetAccountNo { get; set; }
    }

    /// <summary>
    /// 股指对冲 - 股票开仓 - 持仓计算 - 期现变动对冲股票持仓 - 查询事件参数
    /// </summary>
    public class FutuStockOpenInfoSelectedFutuChangeArgs
    {
        /// <summary>
        /// 是否查询的当日数据
        /// </summary>
        public bool IsCurrData { get; set; }
        public int InitDate { get; set; }
        public int Product_No { get; set; }
        /// <summary>
        /// Futures asset account number; the stock-side query argument carries a stock account
        /// instead.
        /// </summary>
        public int FutuAssetAccountNo { get; set; }
        /// <summary>
        /// Flag carried to the receiver as is; false unless the sender sets it.
        /// </summary>
        public bool IsFromIndex { get; set; }
        /// <summary>
        /// Text filter carried as is; it may be null, because nothing initialises it.
        /// </summary>
        public string IndexSub { get; set; }
    }

    /// <summary>
    /// 股期 - 新建撤单 - 选择产品、账户事件参数
    /// </summary>
    public class ChangedCommandAccountEventArg
    {
        /// <summary>
        /// Futures-side selection: product, exchange group and account numbers, then a flag. The
        /// spot side below repeats the same four fields, so one payload carries both legs.
        /// </summary>
        public int FutuProductNo { get; set; }
        public int FutuExchangeGroupNo { get; set; }
        public int FutuAccountNo { get; set; }
        public bool IsFutuNotLinkHold { get; set; }
        /// <summary>
        /// Spot-side selection, in the same shape as the futures fields above; the two sides are
        /// independent and nothing checks that they match.
        /// </summary>
        public int SpotProductNo { get; set; }
        public int SpotExchangeGroupNo { get; set; }
        public int SpotAccountNo { get; set; }
        public bool IsSpotNotLinkHold { get; set; }
    }
    /// <summary>
    /// 股期 - 新建持仓单 - 选择产品、账户事件参数
    /// </summary>
    public class ChangedOrderAccountEventArg
    {
        /// <summary>
        /// Same eight fields as ChangedCommandAccountEventArg but a separate type, so a subscriber
        /// to one never receives the other.
        /// </summary>
        public int FutuProductNo { get; set; }
        public int FutuExchangeGroupNo { get; set; }
        public int FutuAccountNo { get; set; }
        public bool IsFutuNotLinkHold { get; set; }
        public int SpotProductNo { get; set; }
        public int SpotExchangeGroupNo { get; set; }
        public int SpotAccountNo { get; set; }
        public bool IsSpotNotLinkHold { get; set; }
    }

    /// <summary>
    /// 股期 - 指令下单 - 替代资金计算设置事件参数
    /// </summary>
    public class ChangeCommandReplaceCashEventArg
    {
        /// <summary>
        /// Replace-cash amount as a double; the class applies no range or sign check.
        /// </summary>
        public double ReplaceCash { get; set; }
    }
    /// <summary>
    /// 股期 - 持仓下单 - 替代资金计算设置事件参数
    /// </summary>
    public class ChangeOrderReplaceCashEventArg
    {
        /// <summary>
        /// Same payload as ChangeCommandReplaceCashEventArg, kept as a distinct type for the order
        /// screen.
        /// </summary>
        public double ReplaceCash { get; set; }
    }

    /// <summary>
    /// 股期 - 持仓下单 - 大单监控双击事件参数
    /// </summary>
    public class DoubleClickOrderProjectMonitorEventArg
    {
        /// <summary>
        /// Monitor-row values passed on double-click: a type code, 64-bit combination and basket
        /// identifiers, contract and basket quantities, and two price deviations.
        /// </summary>
        public int MonitorType { get; set; }
        /// <summary>
        /// 64-bit identifier, kept as UInt64, so it must not be narrowed to int by receivers.
        /// </summary>
        public UInt64 HedgingCombination { get; set; }
        public int FuturesContract { get; set; }
        public double ContractNum { get; set; }
        /// <summary>
        /// Basket identifier, also 64-bit unsigned.
        /// </summary>
        public UInt64 SpotBasket { get; set; }
        public double BasketNum { get; set; }
        public double ReplaceCash { get; set; }
        public double SpotPriceDeviation { get; set; }
        public double FutuPriceDeviation { get; set; }
    }

    /// <summary>
    /// 股期 - 指令下单 - 大单监控双击事件参数
    /// </summary>
    public class DoubleClickCommandProjectMonitorEventArg
    {
        /// <summary>
        /// Identical field set to DoubleClickOrderProjectMonitorEventArg, declared separately for
        /// the command screen.
        /// </summary>
        public int MonitorType { get; set; }
        public UInt64 HedgingCombination { get; set; }
        public int FuturesContract { get; set; }
        public double ContractNum { get; set; }
        public UInt64 SpotBasket { get; set; }
        public double BasketNum { get; set; }
        public double ReplaceCash { get; set; }
        public double SpotPriceDeviation { get; set; }
        public double FutuPriceDeviation { get; set; }
    }


    /// <summary>
    /// 股期 - 同步套利 - 预监控 - 双击事件参数
    /// </summary>
    public class DoubleClickFutuSpotSyncProMonitorEventArg
    {
        /// <summary>
        /// Holds a reference to the model, not a copy of it, so edits made through it change that
        /// same object.
        /// </summary>
        public FutuSpotSyncProMonitorModel SelectedItem { get; set; }
    }
    /// <summary>
    /// 股期 - 同步套利 - 预监控 - 单选事件参数
    /// </summary>
    public class SingleClickFutuSpotSyncProMonitorEventArg
    {
        /// <summary>
        /// 选择的所有下单批次号
        /// </summary>
        public List<int> OrderBatchNos { get; set; }
    }


    /// <summary>
    /// 股期 - 同步套利 - 订单监控 - 单击事件参数
    /// </summary>
    public class SingleClickFutuSpotSyncWaitOrderEventArg
    {
        /// <summary>
        /// A single batch number, unlike the list that the pre-monitor single-click argument
        /// carries.
        /// </summary>
        public int OrderBatchNo { get; set; }
    }

    /// <summary>
    /// 股期 - 期转现 - 策略跟踪 - 双击事件参数
    /// </summary>
    public class DoubleClickFutuExtensionPlanEventArg
    {
        /// <summary>
        /// Reference to the selected plan model; changes made through it affect that same instance.
        /// </summary>
        public FutuExtensionPlanInfoModel SelectedItem { get; set; }
    }
    /// <summary>
    /// 股期 - 期转现 - 策略跟踪 - 单选所有事件参数
    /// </summary>
    public class SingleClickFutuExtensionPlanEventArg
    {
        /// <summary>
        /// 选择的所有下单批次号
        /// </summary>
        public List<int> OrderBatchNos { get; set; }
    }

    /// <summary>
    /// 股期 - 持仓下单 - 修改合约代码事件参数
    /// </summary>
    public class FutuSpotOrderChangeContractCodeEventArg
    {
        /// <summary>
        /// Contract code info with two quantities; CodeInfo may be null, because nothing
        /// initialises it.
        /// </summary>
        public ContractCodeInfo CodeInfo { get; set; }
        /// <summary>
        /// Contract quantity as a double; no rounding to whole lots happens here.
        /// </summary>
        public double CodeNum { get; set; }
        public double SpotNum { get; set; }
    }
    /// <summary>
    /// 股期 - 指令下单 - 修改合约代码事件参数
    /// </summary>
    public class FutuSpotCommandChangeContractCodeEventArg
    {
        /// <summary>
        /// Same fields as FutuSpotOrderChangeContractCodeEventArg, kept as a separate type for the
        /// command screen.
        /// </summary>
        public ContractCodeInfo CodeInfo { get; set; }
        public double CodeNum { get; set; }
        public double SpotNum { get; set; }
    }

    /// <summary>
    /// 股期 - 持仓下单 - 双击批次统计事件参数
    /// </summary>
    public class FutuSpotSumOrderClickEventArg
    {
        /// <summary>
        /// Batch numbers from the double-click; null unless the sender assigns a list.
        /// </summary>
        public List<int> BatchNos { get; set; }
    }
    /// <summary>
    /// 股期 - 指令下单 - 双击批次统计事件参数
    /// </summary>
    public class FutuSpotSumCommandClickEventArg
    {
        /// <summary>
        /// Same as FutuSpotSumOrderClickEventArg.BatchNos, for the command screen.
        /// </summary>
        public List<int> BatchNos { get; set; }
    }

    /// <summary>
    /// 选择现货篮子下单
    /// </summary>
    public class SelectedOrderSpotBasketEventArg
    {
        /// <summary>
        /// 选择的结果集合
        /// </summary>
        public ObservableCollection<SpotBasketModel> ChooseSpotBaskets = new ObservableCollection<SpotBasketModel>();
    }

    /// <summary>
    /// 选择现货篮子新建指令
    /// </summary>
    public class SelectedCommandSpotBasketEventArg
    {
        /// <summary>
        /// 选择的结果集合
        /// </summary>
        public ObservableCollection<SpotBasketModel> ChooseSpotBaskets = new ObservableCollection<SpotBasketModel>();
    }

    /// <summary>
    /// 股期 - 期转现 - 策略跟踪界面策略信息模型
    /// </summary>
    public class FutuExtensionPlanInfoModel : Microsoft.Practices.Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// Plain auto-property: unlike most properties below, it raises no change notification, so
        /// a bound view does not refresh if it changes after binding.
        /// </summary>
        public int TaskNo { get; set; }
        /// <summary>
        /// Backing field for the first notifying property. Each such property passes its name to
        /// SetProperty as a string literal, so renaming a property means changing that literal too.
        /// </summary>
        private int _Product_No = 0;
        /// <summary>
        /// 产品编号
        /// </summary>
        public int Product_No
        {
            get { return _Product_No; }
            set
            {
                // Notification is raised only when the value actually differs.
                if (_Product_No != value)
                {
                    SetProperty(ref _Product_No, value, "Product_No");
                }
            }
        }

        private string _Product_Name;
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Product_Name
        {
            get { return _Product_Name; }
            set
            {
                // For strings, != compares contents, so assigning an equal string raises nothing,
                // but a change between null and an empty string does count.
                if (_Product_Name != value)
                {
                    SetProperty(ref _Product_Name, value, "Product_Name");
                }
            }
        }

        private int _Exch_group_No = 0;
        /// <summary>
        /// 交易组编号
        /// </summary>
        public int Exch_group_No
        {
            get { return _Exch_group_No; }
            set
            {
                if (_Exch_group_No != value)
                {
                    SetProperty(ref _Exch_group_No, value, "Exch_group_No");
                }
            }
        }

        private string _Exch_group_Name;
        /// <summary>
        /// 交易组名称
        /// </summary>
        public string Exch_group_Name
        {
            get { return _Exch_group_Name; }
            set
            {
                if (_Exch_group_Name != value)
                {
                    SetProperty(ref _Exch_group_Name, value, "Exch_group_Name");
                }
            }
        }

        private int _AccountNo = 0;
        /// <summary>
        /// 账户编号
        /// </summary>
        public int AccountNo
        {
            get { return _AccountNo; }
            set
            {
                if (_AccountNo != value)
                {
                    SetProperty(ref _AccountNo, value, "AccountNo");
                }
            }
        }

        private string _AccountName;
        /// <summary>
        /// 账户名称
        /// </summary>
        public string AccountName
        {
            get { return _AccountName; }
            set
            {
                if (_AccountName != value)
                {
                    SetProperty(ref _AccountName, value, "AccountName");
                }
            }
        }

        private int _NearContractCodeNo = 0;
        /// <summary>
        /// 近期合约代码编号
        /// </summary>
        public int NearContractCodeNo
        {
            get { return _NearContractCodeNo; }
            set
            {
                if (_NearContractCodeNo != value)
                {
                    SetProperty(ref _NearContractCodeNo, value, "NearContractCodeNo");
                }
            }
        }

        private string _NearContractCode;
        /// <summary>
        /// 近期合约代码
        /// </summary>
        public string NearContractCode
        {
            get { return _NearContractCode; }
            set
            {
                if (_NearContractCode != value)
                {
                    SetProperty(ref _NearContractCode, value, "NearContractCode");
                }
            }
        }

        private int _FarContractCodeNo = 0;
        /// <summary>
        /// 远期合约代码编号
        /// </summary>
        public int FarContractCodeNo
        {
            get { return _FarContractCodeNo; }
            set
            {
                if (_FarContractCodeNo != value)
                {
                    SetProperty(ref _FarContractCodeNo, value, "FarContractCodeNo");
                }
            }
        }

        private string _FarContractCode;
        /// <summary>
        /// 远期合约代码
        /// </summary>
        public string FarContractCode
        {
            get { return _FarContractCode; }
            set
            {
                if (_FarContractCode != value)
                {
                    SetProperty(ref _FarContractCode, value, "FarContractCode");
                }
            }
        }

        /// <summary>
        /// The three spread values are independent; nothing enforces SpreadMinValue &lt;=
        /// SpreadMaxValue, so callers must keep any ordering themselves.
        /// </summary>
        private double _SpreadControlValue = 0;
        /// <summary>
        /// 价差区间
        /// </summary>
        public double SpreadControlValue
        {
            get { return _SpreadControlValue; }
            set
            {
                // Exact double comparison: even a tiny floating difference counts as a change and
                // notifies.
                if (_SpreadControlValue != value)
                {
                    SetProperty(ref _SpreadControlValue, value, "SpreadControlValue");
                }
            }
        }

        private double _SpreadMaxValue = 0;
        /// <summary>
        /// 间距上限值
        /// </summary>
        public double SpreadMaxValue
        {
            get { return _SpreadMaxValue; }
            set
            {
                if (_SpreadMaxValue != value)
                {
                    SetProperty(ref _SpreadMaxValue, value, "SpreadMaxValue");
                }
            }
        }

        private double _SpreadMinValue = 0;
        /// <summary>
        /// 间距下限值
        /// </summary>
        public double SpreadMinValue
        {
            get { return _SpreadMinValue; }
            set
            {
                if (_SpreadMinValue != value)
                {
                    SetProperty(ref _SpreadMinValue, value, "SpreadMinValue");
                }
            }
        }

        /// <summary>
        /// 一手数量
        /// </summary>
        public int OneNum { get; set; }

        /// <summary>
        /// Condition text is stored as given and never parsed here.
        /// </summary>
        private string _MoniTerm;
        /// <summary>
        /// 条件
        /// </summary>
        public string MoniTerm
        {
            get { return _MoniTerm; }
            set
            {
                if (_MoniTerm != value)
                {
                    SetProperty(ref _MoniTerm, value, "MoniTerm");
                }
            }
        }

        /// <summary>
        /// NowBaseDiff and NowBaseDiffY are stored separately; neither is derived from the other,
        /// so both must be updated together.
        /// </summary>
        private double _NowBaseDiff = 0;
        /// <summary>
        /// 当前基差比值
        /// </summary>
        public double NowBaseDiff
        {
            get { return _NowBaseDiff; }
            set
            {
                if (_NowBaseDiff != value)
                {
                    SetProperty(ref _NowBaseDiff, value, "NowBaseDiff");
                }
            }
        }

        private double _NowBaseDiffY = 0;
        /// <summary>
        /// 当前基差值
        /// </summary>
        public double NowBaseDiffY
        {
            get { return _NowBaseDiffY; }
            set
            {
                if (_NowBaseDiffY != value)
                {
                    SetProperty(ref _NowBaseDiffY, value, "NowBaseDiffY");
                }
            }
        }

        /// <summary>
        /// Integer flag rather than bool; any value other than the documented ones is stored
        /// without a check.
        /// </summary>
        private int _IsAutoOrder = 0;
        /// <summary>
        /// 是否自动下单                    0否       1是
        /// </summary>
        public int IsAutoOrder
        {
            get { return _IsAutoOrder; }
            set
            {
                if (_IsAutoOrder != value)
                {
                    SetProperty(ref _IsAutoOrder, value, "IsAutoOrder");
                }
            }
        }

        /// <summary>
        /// Display text for the auto-order flag; setting IsAutoOrder does not update it, so callers
        /// set both together.
        /// </summary>
        private string _AutoOrder;
        /// <summary>
        /// 是否自动下单显示字段
        /// </summary>
        public string AutoOrder
        {
            get { return _AutoOrder; }
            set
            {
                if (_AutoOrder != value)
                {
                    SetProperty(ref _AutoOrder, value, "AutoOrder");
                }
            }
        }
        /// <summary>
        /// Target volume; nothing ties it to the near and far order or strike counts below.
        /// </summary>
        private int _TargetNum = 0;
        /// <summary>
        /// 目标成交量
        /// </summary>
        public int TargetNum
        {
            get { return _TargetNum; }
            set
            {
                if (_TargetNum != value)
                {
                    SetProperty(ref _TargetNum, value, "TargetNum");
                }
            }
        }

        /// <summary>
        /// Near and far legs each keep their own order and strike counts; they are not summed or
        /// checked against each other here.
        /// </summary>
        private int _NearOrderNum = 0;
        /// <summary>
        /// 近期下单量
        /// </summary>
        public int NearOrderNum
        {
            get { return _NearOrderNum; }
            set
            {
                if (_NearOrderNum != value)
                {
                    SetProperty(ref _NearOrderNum, value, "NearOrderNum");
                }
            }
        }

        private int _NearStrikeNum = 0;
        /// <summary>
        /// 近期成交量
        /// </summary>
        public int NearStrikeNum
        {
            get { return _NearStrikeNum; }
            set
            {
                if (_NearStrikeNum != value)
                {
                    SetProperty(ref _NearStrikeNum, value, "NearStrikeNum");
                }
            }
        }

        private int _FarOrderNum = 0;
        /// <summary>
        /// 远期下单量
        /// </summary>
        public int FarOrderNum
        {
            get { return _FarOrderNum; }
            set
            {
                if (_FarOrderNum != value)
                {
                    SetProperty(ref _FarOrderNum, value, "FarOrderNum");
                }
            }
        }

        private int _FarStrikeNum = 0;
        /// <summary>
        /// 远期成交量
        /// </summary>
        public int FarStrikeNum
        {
            get { return _FarStrikeNum; }
            set
            {
                if (_FarStrikeNum != value)
                {
                    SetProperty(ref _FarStrikeNum, value, "FarStrikeNum");
                }
            }
        }

        /// <summary>
        /// TradeCost and AvgTradeCost are both stored values; the average is not computed from the
        /// total, so updating only one leaves them out of step.
        /// </summary>
        private double _TradeCost = 0;
        /// <summary>
        /// 总成交金额
        /// </summary>
        public double TradeCost
        {
            get { return _TradeCost; }
            set
            {
                if (_TradeCost != value)
                {
                    SetProperty(ref _TradeCost, value, "TradeCost");
                }
            }
        }

        private double _AvgTradeCost = 0;
        /// <summary>
        /// 平均成交金额
        /// </summary>
        public double AvgTradeCost
        {
            get { return _AvgTradeCost; }
            set
            {
                if (_AvgTradeCost != value)
                {
                    SetProperty(ref _AvgTradeCost, value, "AvgTradeCost");
                }
            }
        }

        /// <summary>
        /// 是否追单                        0否       1是
        /// </summary>
        private int _IsTrace = 0;
        /// <summary>
        /// 是否追单
        /// </summary>
        public int IsTrace
        {
            // Stored as int like IsAutoOrder; the binding sees whatever number is assigned.
            get { return _IsTrace; }
            set
            {
                if (_IsTrace != value)
                {
                    SetProperty(ref _IsTrace, value, "IsTrace");
                }
            }
        }

        /// <summary>
        /// Interval value stored as given; no unit or lower bound is applied here.
        /// </summary>
        private int _TraceInterval = 0;
        /// <summary>
        /// 追单间隔
        /// </summary>
        public int TraceInterval
        {
            get { return _TraceInterval; }
            set
            {
                if (_TraceInterval != value)
                {
                    SetProperty(ref _TraceInterval, value, "TraceInterval");
                }
            }
        }

        /// <summary>
        /// Price-type code; values outside the documented codes are accepted without a check.
        /// </summary>
        private int _TracePriceType = 0;
        /// <summary>
        /// 追单基准价格类型     0买卖价格      1最新价格       2市价           3排队价
        /// </summary>
        public int TracePriceType
        {
            get { return _TracePriceType; }
            set
            {
                if (_TracePriceType != value)
                {
                    SetProperty(ref _TracePriceType, value, "TracePriceType");
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no notification, separate from the notifying TraceDeviation
        /// below.
        /// </summary>
        public int PriceDeviation { get; set; }


        private double _TraceDeviation = 0;
        /// <summary>
        /// 追单价差偏离值
        /// </summary>
        public double TraceDeviation
        {
            get { return _TraceDeviation; }
            set
            {
                if (_TraceDeviation != value)
                {
                    SetProperty(ref _TraceDeviation, value, "TraceDeviation");
                }
            }
        }

        /// <summary>
        /// Retry count as stored; the model itself never increments it.
        /// </summary>
        private int _TraceTimes = 0;
        /// <summary>
        /// 追单次数
        /// </summary>
        public int TraceTimes
        {
            get { return _TraceTimes; }
            set
            {
                if (_TraceTimes != value)
                {
                    SetProperty(ref _TraceTimes, value, "TraceTimes");
                }
            }
        }

        /// <summary>
        /// 对冲类型
        /// </summary>
        public int HedgeType { get; set; }

        /// <summary>
        /// 期货价格类型
        /// </summary>
        public int FutuPriceType { get; set; }

        /// <summary>
        /// 停止下单
        /// </summary>
        public bool IsOrderStop = false;

        /// <summary>
        /// 对话下单
        /// </summary>
        public bool IsOrderDialog = false;

        /// <summary>
        /// 确认下单
        /// </summary>
        public bool IsOrderConfirm = false;

        /// <summary>
        /// 停止撤单
        /// </summary>
        public bool IsCancelOrderStop = false;

        /// <summary>
        /// 对话撤单
        /// </summary>
        public bool IsCancelOrderDialog = false;

        /// <summary>
        /// 确认撤单
        /// </summary>
        public bool IsCancelOrderConfirm = false;

        /// <summary>
        /// 下单批次号字符串
        /// </summary>
        public string OrderBatchNoStr { get; set; }

        /// <summary>
        /// 近期下单批次号字符串
        /// </summary>
        public string NearOrderBatchNoStr { get; set; }

        /// <summary>
        /// 远期下单批次号字符串
        /// </summary>
        public string FarOrderBatchNoStr { get; set; }
    }

    /// <summary>
    /// 股期 - 期转现 - 订单监控界面模型
    /// </summary>
    public class FutuExtensionWaitOrderModel : Microsoft.Practices.Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// Backing field for RowId, declared ahead of TaskNo; the RowId property below follows the
        /// same compare-then-notify pattern.
        /// </summary>
        private UInt64 _RowId;
        private int _TaskNo;
        /// <summary>
        /// 任务编号
        /// </summary>
        public int TaskNo
        {
            get { return _TaskNo; }

            set
            {
                if (_TaskNo != value)
                {
                    SetProperty(ref _TaskNo, value, "TaskNo");
                }
            }
        }

        /// <summary>
        /// 白皮书标识
        /// </summary>
        public UInt64 RowId
        {
            get { return _RowId; }

            set
            {
                if (_RowId != value)
                {
                    SetProperty(ref _RowId, value, "RowId");
                }
            }
        }

        /// <summary>
        /// OrderQty is long while OrderedQty and the strike counts are int; arithmetic between them
        /// widens the int to long.
        /// </summary>
        private long _OrderQty;
        /// <summary>
        /// 请求数量
        /// </summary>
        public long OrderQty
        {
            get { return _OrderQty; }

            set
            {
                if (_OrderQty != value)
                {
                    SetProperty(ref _OrderQty, value, "OrderQty");
                }
            }
        }

        /// <summary>
        /// Filled quantity; no check keeps it at or below OrderQty.
        /// </summary>
        private int _OrderedQty;
        /// <summary>
        /// 已成交数量
        /// </summary>
        public int OrderedQty
        {
            get { return _OrderedQty; }

            set
            {
                if (_OrderedQty != value)
                {
                    SetProperty(ref _OrderedQty, value, "OrderedQty");
                }
            }
        }

        /// <summary>
        /// Near and far filled counts are stored independently of OrderedQty; nothing here sums
        /// them.
        /// </summary>
        private int _NearStrikeQty;
        /// <summary>
        /// 近期成交量
        /// </summary>
        public int NearStrikeQty
        {
            get { return _NearStrikeQty; }

            set
            {
                if (_NearStrikeQty != value)
                {
                    SetProperty(ref _NearStrikeQty, value, "NearStrikeQty");
                }
            }
        }

        private int _FarStrikeQty;
        /// <summary>
        /// 远期成交量
        /// </summary>
        public int FarStrikeQty
        {
            get { return _FarStrikeQty; }

            set
            {
                if (_FarStrikeQty != value)
                {
                    SetProperty(ref _FarStrikeQty, value, "FarStrikeQty");
                }
            }
        }

        /// <summary>
        /// 下单批次号字符串
        /// </summary>
        public string order_batch_no_str { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string remark_info { get; set; }
    }
    /// <summary>
    /// 股期 - 同步套利 - App获取确认模式界面信息模型
    /// </summary>
    public class FutuSpotSyncConfirmDlgModel : Microsoft.Practices.Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// 64-bit row identifier shown in the confirm dialog.
        /// </summary>
        private UInt64 _RowId;
        /// <summary>
        /// 白皮书标识
        /// </summary>
        public UInt64 RowId
        {
            get { return _RowId; }
            set
            {
                if (_RowId != value)
                {
                    SetProperty(ref _RowId, value, "RowId");
                }
            }
        }

        /// <summary>
        /// Mode code stored as an int; the class does not interpret its values.
        /// </summary>
        private int _WarnType = 0;
        /// <summary>
        /// 下单模式
        /// </summary>
        public int WarnType
        {
            get { return _WarnType; }
            set
            {
                if (_WarnType != value)
                {
                    SetProperty(ref _WarnType, value, "WarnType");
                }
            }
        }


        /// <summary>
        /// Time is kept as display text and never parsed, so any format the sender uses is shown as
        /// is.
        /// </summary>
        private string _WarnTime;
        /// <summary>
        /// 提醒时间
        /// </summary>
        public string WarnTime
        {
            get { return _WarnTime; }
            set
            {
                if (_WarnTime != value)
                {
                    SetProperty(ref _WarnTime, value, "WarnTime");
                }
            }
        }


        /// <summary>
        /// Message text bound to the dialog; it may be null.
        /// </summary>
        private string _WarnInfo;
        /// <summary>
        /// 提醒消息
        /// </summary>
        public string WarnInfo
        {
            get { return _WarnInfo; }
            set
            {
                if (_WarnInfo != value)
                {
                    SetProperty(ref _WarnInfo, value, "WarnInfo");
                }
            }
        }
    }
    /// <summary>
    /// 股期 - 同步套利 - 预监控确认下单结果集合
    /// </summary>
    public class FutuSpotSyncWaitOrderDoOrderModel
    {
        /// <summary>
        /// Carries the model together with three flags that default to false; nothing in this class
        /// stops more than one flag from being true.
        /// </summary>
        public FuncpubL_19_412Model model { get; set; }
        /// <summary>
        /// 停止下单
        /// </summary>
        public bool IsStop = false;
        /// <summary>
        /// 对话下单
        /// </summary>
        public bool IsDialog = false;
        /// <summary>
        /// 确认下单
        /// </summary>
        public bool IsConfirm = false;
    }

    /// <summary>
    /// 股期 - 期转现 - 订单监控确认下单结果集合
    /// </summary>
    public class FutuExtensionWaitOrderDoOrderModel
    {
        /// <summary>
        /// Same shape as FutuSpotSyncWaitOrderDoOrderModel, with a different model type.
        /// </summary>
        public FuncpubL_19_424Model model { get; set; }
        /// <summary>
        /// 停止下单
        /// </summary>
        public bool IsStop = false;
        /// <summary>
        /// 对话下单
        /// </summary>
        public bool IsDialog = false;
        /// <summary>
        /// 确认下单
        /// </summary>
        public bool IsConfirm = false;
    }

    /// <summary>
    /// 指数品种类型模型
    /// </summary>
    public class IndexTypeModel : Microsoft.Practices.Prism.Mvvm.BindableBase
    {

        /// <summary>
        /// Plain property without change notification; it is the text that ToString returns.
        /// </summary>
        public string IndexTypeName { set; get; }

        /// <summary>
        /// Returns the name so controls that show an object through ToString display it; the result
        /// is null if the name was never set.
        /// </summary>
        public override string ToString()
        {
            return this.IndexTypeName;
        }
    }

    /// <summary>
    /// 股期 - 股票开仓 - 持仓计算 - 期现变动对冲股票持仓页面模型
    /// </summary>
    public class FutuStockOpenIndexStockPosiModel : Microsoft.Practices.Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// Leaves every value at its default. UpdateByQuo looks up the quotation by StockCodeNo,
        /// ExchNo and StockCode, so a caller using this constructor must set those first.
        /// </summary>
        public FutuStockOpenIndexStockPosiModel() { }

        /// <summary>
        /// Copies the identity fields from the position, then delegates all changing numbers to
        /// UpdateByNewPosi, so that first-time building and later refreshes share one calculation.
        /// </summary>
        public FutuStockOpenIndexStockPosiModel(StockPositionInfoModel newPosition, double nav = 0.0) {
            // The date comes from the current operator info, not from the position, so every row
            // built here carries the operator's date.
            this.InitDate = OperatorManager.Instance.GetOperatorInfo().InitDate;
            // Exchange display name is looked up in the dictionary under the exch_no field, using
            // the exchange number in text form.
            this.ExchName = DictSubEntryConverter.GetDictByFiled("exch_no", newPosition.Exchange_no.ToString());
            this.ExchNo = newPosition.Exchange_no;
            this.Product_Name = newPosition.Product_Name;
            this.Product_No = newPosition.Product_No;
            this.StockAssetAccountName = newPosition.Asset_account_name;
            this.StockAssetAccountNo = newPosition.AssetAccoNo;
            this.StockCode = newPosition.Stock_code;
            this.StockCodeNo = newPosition.StockCodeNo;
            this.StockName = newPosition.Stock_name;
            this.ExchGroupNo = newPosition.Exch_group_No;
            this.ExchGroupName = newPosition.Exch_group_name;

            // Runs last because it and UpdateByQuo read StockCodeNo, ExchNo and StockCode, which
            // must already be set above.
            this.UpdateByNewPosi(newPosition, nav);
        }
        /// <summary>
        /// Refreshes quantity and cost from a newer position, then re-derives the quote-based
        /// values. A nav of 0.0 means "keep the current ProNAV".
        /// </summary>
        public void UpdateByNewPosi(StockPositionInfoModel newPosition, double nav = 0.0) {
            this.AvailableQty = newPosition.Order_available_qty;
            // Starts from the position's own cost price; it is replaced below when there is a
            // positive holding.
            this.CostPrice = newPosition.Cost_price;
            // Current cost is the sum of four cost components from the position. For example, 6000
            // + 0 + 4500 + 0 gives 10500.
            this.CurrCostAmt = newPosition.Intrst_cost_amt + newPosition.Pre_Intrst_cost_amt + newPosition.Current_cost_amt + newPosition.Pre_cost_amt;
            this.HoldQty = newPosition.Current_qty;
            // Derives the unit cost only for a positive holding, which avoids dividing by zero.
            // For example, 10500 over 1000 shares gives 10.5; with zero shares the position's
            // Cost_price is kept.
            if (HoldQty > 0) {
                this.CostPrice = CurrCostAmt / HoldQty;
            }
            // A zero nav leaves ProNAV untouched, so refreshes that pass no nav do not wipe the
            // earlier value.
            if (nav != 0.0)
            {
                this.ProNAV = nav;
            }

            // Must follow the quantity and cost updates above, because market value and P&L are
            // computed from them.
            this.UpdateByQuo();
        }
        public void UpdateByQuo() {
            // Looks up the latest quotation by code number, exchange and code; if none is
            // returned, the block below is skipped.
            var quotation = QuotationDataCenter.Instance.GetLastQuotation(this.StockCodeNo, this.ExchNo, this.StockCode);
            // With no quotation or no stock data, every derived field keeps its previous value.
            if (quotation != null && quotation.stockData != null) {
                // Raw prices are divided by PriceUnit, and the cast applies to the numerator so
                // the division happens in floating point. For example, 105000 / 10000 gives 10.5.
                this.LastPrice = (double)quotation.stockData.NewPrice / quotation.stockData.PriceUnit;
                var preClose = (double) quotation.stockData.PrevClose / quotation.stockData.PriceUnit;
                // A last price that is zero or near zero is replaced by the previous close, so
                // value and P&L use the close instead of zero.
                if (LastPrice < 0.00001) { 
                    LastPrice= preClose;
                }

                // The price change ratio is set only when both prices are positive; otherwise
                // FloatPriceRadio keeps its old value. For example, last 10.5 and close 10.0 give
                // 0.05.
                if (preClose > 0 && LastPrice > 0) { 
                    this.FloatPriceRadio=(LastPrice - preClose)/preClose;
                }
                // Market value is price times held quantity. For example, 10.5 × 1000 gives 10500.
                this.HoldPosiMarketValue = LastPrice * HoldQty;
                this.StopFlag = quotation.stockData.StopFlag;
                // Flag 0 maps to the normal-status text and any other value to the suspended text.
                this.StopFlagStr = quotation.stockData.StopFlag == 0 ? "正常" : "停牌";

                // Floating P&L is market value minus current cost. For example, 10500 − 10000
                // gives 500.
                this.FloatPandl = HoldPosiMarketValue - CurrCostAmt;
                // Ratio of P&L to cost; 500 / 10000 gives 0.05. This is double division, so a zero
                // CurrCostAmt produces Infinity or NaN instead of an exception.
                this.FloatPandlRadio = FloatPandl / CurrCostAmt;//NOTE 收益比
                // Share of the product's total value. ProNAV stays 0 unless a nonzero nav was ever
                // passed, and double division by zero then gives Infinity or NaN.
                this.HoldNAVRatio = HoldPosiMarketValue / ProNAV;
            }
        }

        /// <summary>
        /// Backing fields for the notifying properties below. Their setters call SetProperty
        /// directly, without a prior comparison, and rely on SetProperty's own equality check to
        /// skip unchanged values.
        /// </summary>
        private double _HoldQty;
        private double _AvailableQty;
        private double _HoldPosiMarketValue;
        private double _CostPrice;
        private double _CurrCostAmt;
        private double _last_price;
        private double _HoldNAVRatio; 
        private double _FloatPandl;
        private double _FloatPandlRadio;
        private int _StopFlag;
        private string _StopFlagStr;
        private double _FloatPriceRadio;

        /// <summary>
        /// (作为主键）
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// (作为主键）
        /// </summary>
        public int Product_No { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string Product_Name { get; set; }

        /// <summary>
        /// (作为主键）
        /// </summary>
        public int StockAssetAccountNo { get; set; }

        /// <summary>
        /// 股票资产账户名称
        /// </summary>
        public string StockAssetAccountName { get; set; }

        /// <summary>
        /// 交易组编号
        /// </summary>
        public int ExchGroupNo { get; set; }

        /// <summary>
        /// 交易组名称
        /// </summary>
        public string ExchGroupName { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get; set; }
        /// <summary>
        /// 证券代码编号
        /// </summary>
        public int StockCodeNo { get; set; }

        /// <summary>
        /// 交易所编号
        /// </summary>
        public int ExchNo { get; set; }

        /// <summary>
        /// 交易所名称
        /// </summary>
        public string ExchName { get; set; }

        /// <summary>
        /// 产品总市值
        /// </summary>
        public double ProNAV { get; set; }

        /// <summary>
        /// 持仓数量
        /// </summary>
        public double HoldQty
        {
            get { return _HoldQty; }
            // Setting HoldQty alone does not recompute market value; that happens only in
            // UpdateByQuo.
            set { SetProperty(ref _HoldQty, value, "HoldQty"); }
        }

        /// <summary>
        /// 可用数量
        /// </summary>
        public double AvailableQty
        {
            get { return _AvailableQty; }
            set { SetProperty(ref _AvailableQty, value, "AvailableQty"); }
        }

        /// <summary>
        /// 最新市值
        /// </summary>
        public double HoldPosiMarketValue
        {
            get { return _HoldPosiMarketValue; }
            set { SetProperty(ref _HoldPosiMarketValue, value, "HoldPosiMarketValue"); }
        }

        /// <summary>
        /// 成本单价
        /// </summary>
        public double CostPrice
        {
            get { return _CostPrice; }
            set { SetProperty(ref _CostPrice, value, "CostPrice"); }
        }

        /// <summary>
        /// 当前成本
        /// </summary>
        public double CurrCostAmt
        {
            get { return _CurrCostAmt; }
            set { SetProperty(ref _CurrCostAmt, value, "CurrCostAmt"); }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice
        {
            get { return _last_price; }
            // Backed by _last_price; UpdateByQuo overwrites it on each refresh that finds a
            // quotation.
            set { SetProperty(ref _last_price, value, "LastPrice"); }
        }

        /// <summary>
        /// 持仓市值占净值比
        /// </summary>
        public double HoldNAVRatio
        {
            get { return _HoldNAVRatio; }
            // Derived in UpdateByQuo; a value set directly is replaced on the next refresh.
            set { SetProperty(ref _HoldNAVRatio, value, "HoldNAVRatio"); }
        }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public double FloatPandl
        {
            get { return _FloatPandl; }
            set { SetProperty(ref _FloatPandl, value, "FloatPandl"); }
        }

        /// <summary>
        /// 盈亏比率
        /// </summary>
        public double FloatPandlRadio
        {
            get { return _FloatPandlRadio; }
            set { SetProperty(ref _FloatPandlRadio, value, "FloatPandlRadio"); }
        }

        /// <summary>
        /// 停牌标记
        /// </summary>
        public int StopFlag
        {
            get { return _StopFlag; }
            // StopFlag and StopFlagStr are set together only in UpdateByQuo; setting one directly
            // does not update the other.
            set { SetProperty(ref _StopFlag, value, "StopFlag"); }
        }


        /// <summary>
        /// 停牌标记
        /// </summary>
        public string StopFlagStr
        {
            get { return _StopFlagStr; }
            set { SetProperty(ref _StopFlagStr, value, "StopFlagStr"); }
        }


        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double FloatPriceRadio
        {
            get { return _FloatPriceRadio; }
            set { SetProperty(ref _FloatPriceRadio, value, "FloatPriceRadio"); }
        }
    }

    /// <summary>
    /// 股期 - 同步套利 - 订单监控界面模型
    /// </summary>
    public class FutuSpotSyncOrderModel : Microsoft.Practices.Prism.Mvvm.BindableBase
    {
        #region 静态资料
        /// <summary>
        /// Fields without an access modifier are private; each one backs the notifying property
        /// that follows it.
        /// </summary>
        int _StockCodeNo = 0;
        /// <summary>
        /// 证券代码编号
        /// </summary>
        public int StockCodeNo
        {
            get { return _StockCodeNo; }
            set
            {
                if (_StockCodeNo != value)
                {
                    SetProperty(ref _StockCodeNo, value, "StockCodeNo");
                }
            }
        }

        string _StockCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return _StockCode; }
            set
            {
                if (_StockCode != value)
                {
                    SetProperty(ref _StockCode, value, "StockCode");
                }
            }
        }

        string _StockName;
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return _StockName; }
            set
            {
                if (_StockName != value)
                {
                    SetProperty(ref _StockName, value, "StockName");
                }
            }
        }

        /// <summary>
        /// Price step stored for display and use by callers; nothing in this model rounds prices to
        /// it.
        /// </summary>
        double _StepPrice = 0;
        /// <summary>
        /// 报价单位
        /// </summary>
        public double StepPrice
        {
            get { return _StepPrice; }
            set
            {
                if (_StepPrice != value)
                {
                    SetProperty(ref _StepPrice, value, "StepPrice");
                }
            }
        }


        int _ExchangeNo = 0;
        /// <summary>
        /// 交易所编号
        /// </summary>
        public int ExchangeNo
        {
            get { return _ExchangeNo; }
            set
            {
                if (_ExchangeNo != value)
                {
                    SetProperty(ref _ExchangeNo, value, "ExchangeNo");
                }
            }
        }

        /// <summary>
        /// 涨跌停
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 涨停
        /// </summary>
        public bool IsUp { get; set; }

        /// <summary>
        /// 跌停
        /// </summary>
        public bool IsDown { get; set; }

        string _StockStatus;
        /// <summary>
        /// 证券状态
        /// </summary>
        public string StockStatus
        {
            get { return _StockStatus; }
            set
            {
                if (_StockStatus != value)
                {
                    SetProperty(ref _StockStatus, value, "StockStatus");
                }
            }
        }

        /// <summary>
        /// Setting LastPrice also recomputes HoldingAmt, but only when the price actually changes.
        /// </summary>
        double _LastPrice = 0;
        /// <summary>
        /// 最新价格
        /// </summary>
        public double LastPrice
        {
            get
            {
                return _LastPrice;
            }
            set
            {
                if (_LastPrice != value)
                {
                    SetProperty(ref _LastPrice, value, "LastPrice");
                    // Keeps HoldingAmt equal to price times held quantity. For example, 10.5 × 200
                    // gives 2100. It reads HoldQty as it is at this moment, so the order in which
                    // the two are set does not matter.
                    HoldingAmt = LastPrice * HoldQty;
                }
            }
        }
        double _PriceRange = 0;
        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double PriceRange
        {
            get { return _PriceRange; }
            set
            {
                if (_PriceRange != value)
                {
                    SetProperty(ref _PriceRange, value, "PriceRange");
                }

                // Runs on every assignment, even an unchanged one, so PriceRangeStr is always
                // rebuilt. For example, 0.01234 becomes "1.23%". Math.Round rounds midpoints to
                // even by default, and the number is formatted with the current culture.
                PriceRangeStr = Math.Round(PriceRange * 100, 2) + "%";
            }
        }

        string _PriceRangeStr;
        /// <summary>
        /// 涨跌幅
        /// </summary>
        public string PriceRangeStr
        {
            get { return _PriceRangeStr; }
            set
            {
                if (_PriceRangeStr != value)
                {
                    SetProperty(ref _PriceRangeStr, value, "PriceRangeStr");
                }
            }
        }

        /// <summary>
        /// Can be set directly, but the next change to LastPrice or HoldQty overwrites it.
        /// </summary>
        double _HoldingAmt = 0;
        /// <summary>
        /// 持仓金额
        /// </summary>
        public double HoldingAmt
        {
            get { return _HoldingAmt; }
            set
            {
                if (_HoldingAmt != value)
                {
                    SetProperty(ref _HoldingAmt, value, "HoldingAmt");
                }
            }
        }

        /// <summary>
        /// Order amount is stored, not derived from OrderTotalQty and price.
        /// </summary>
        double _OrderAmt = 0;
        /// <summary>
        /// 委托金额
        /// </summary>
        public double OrderAmt
        {
            get { return _OrderAmt; }
            set
            {
                if (_OrderAmt != value)
                {
                    SetProperty(ref _OrderAmt, value, "OrderAmt");
                }
            }
        }

        double _OrderTotalQty = 0;
        /// <summary>
        /// 委托数量
        /// </summary>
        public double OrderTotalQty
        {
            get { return _OrderTotalQty; }
            set
            {
                if (_OrderTotalQty != value)
                {
                    SetProperty(ref _OrderTotalQty, value, "OrderTotalQty");
                }
            }
        }

        /// <summary>
        /// Unit quantity as an int; no check that the order quantities are multiples of it.
        /// </summary>
        int _UnitQty = 0;
        /// <summary>
        /// 单位数量
        /// </summary>
        public int UnitQty
        {
            get { return _UnitQty; }
            set
            {
                if (_UnitQty != value)
                {
                    SetProperty(ref _UnitQty, value, "UnitQty");
                }
            }
        }

        /// <summary>
        /// ExchangeAmt and CloseOrderQty are plain auto-properties and raise no change
        /// notification.
        /// </summary>
        public double ExchangeAmt { get; set; }

        public double CloseOrderQty { get; set; }

        #endregion

        #region 实时资料

        double _OrderQty = 0;
        /// <summary>
        /// 下单数量
        /// </summary>
        public double OrderQty
        {
            get { return _OrderQty; }
            set
            {
                if (_OrderQty != value)
                {
                    SetProperty(ref _OrderQty, value, "OrderQty");
                }
            }
        }

        /// <summary>
        /// Temporary price with no notification, so bound views do not refresh when it changes.
        /// </summary>
        public double OrderTmpPrice { get; set; }

        /// <summary>
        /// Opening quantity and amount are stored independently; neither is derived from the other.
        /// </summary>
        double _OpenQty = 0;
        /// <summary>
        /// 开仓数量
        /// </summary>
        public double OpenQty
        {
            get { return _OpenQty; }
            set
            {
                if (_OpenQty != value)
                {
                    SetProperty(ref _OpenQty, value, "OpenQty");
                }
            }
        }

        double _OpenAmt = 0;
        /// <summary>
        /// 开仓金额
        /// </summary>
        public double OpenAmt
        {
            get { return _OpenAmt; }
            set
            {
                if (_OpenAmt != value)
                {
                    SetProperty(ref _OpenAmt, value, "OpenAmt");
                }
            }
        }

        double _HoldQty = 0;
        /// <summary>
        /// 持仓数量
        /// </summary>
        public double HoldQty
        {
            get { return _HoldQty; }
            set
            {
                if (_HoldQty != value)
                {
                    SetProperty(ref _HoldQty, value, "HoldQty");
                    // Same recomputation as in LastPrice, so HoldingAmt follows whichever of the
                    // two changed last.
                    HoldingAmt = LastPrice * HoldQty;
                }
            }
        }

        /// <summary>
        /// HoldWeight and BasketWeight are stored values that callers supply; this class does not
        /// compute them from the amounts.
        /// </summary>
        double _HoldWeight = 0;
        /// <summary>
        /// 持仓权重
        /// </summary>
        public double HoldWeight
        {
            get { return _HoldWeight; }
            set
            {
                if (_HoldWeight != value)
                {
                    SetProperty(ref _HoldWeight, value, "HoldWeight");
                }
            }
        }

        double _BasketWeight = 0;
        /// <summary>
        /// 篮子权重
        /// </summary>
        public double BasketWeight
        {
            get { return _BasketWeight; }
            set
            {
                if (_BasketWeight != value)
                {
                    SetProperty(ref _BasketWeight, value, "BasketWeight");
                }
            }
        }

        /// <summary>
        /// Available quantity; nothing keeps it at or below HoldQty.
        /// </summary>
        double _AvailableQty = 0;
        /// <summary>
        /// 可用数量
        /// </summary>
        public double AvailableQty
        {
            get { return _AvailableQty; }
            set
            {
                if (_AvailableQty != value)
                {
                    SetProperty(ref _AvailableQty, value, "AvailableQty");
                }
            }
        }

        #endregion
    }
}
