/*
 * Holds the bindable state behind order entry: command identity, quantities, amounts, position
 * figures and display strings. Setting OrderQty drives the main chain. The setter records the
 * previous quantity and stores the new one. OnQtyChanged then recomputes OrderAmt, whose setter
 * looks up an exchange rate to fill OrderAmtRMB, and calls the NotfiyQtyChanged hook before
 * recomputing OtherExchOrderAmt. The remaining-quantity properties are worked out on every read
 * from CommandQty and the order, cancel and algorithm quantities rather than stored. SetNavRatio
 * turns HoldingAmt and Nav into PosiNavRatio and its gap from the protected target _aimParam, and
 * MarginRatio keeps MarginLevelStr in step. The account and rate fields read by the rate lookup
 * must be set before OrderQty or OrderAmt.
 */
using WELVAVEX.Client.Common;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace TradeBase
{
    /// <summary>
    /// Members whose setters call SetProperty raise PropertyChanged only when the stored value
    /// actually changes. The auto-properties and public fields here raise no notification at all,
    /// so a bound view sees their changes only after some other refresh.
    /// </summary>
    public class BaseTradeModel : BindableBase
    {
        /// <summary>
        /// 保存点击加减号时交易员目标参数值
        /// </summary>
        protected double _aimParam = 0.0;

        /// <summary>
        /// 价格精度
        /// </summary>
        public int Precision;

        /// <summary>
        /// 下单步长
        /// </summary>
        public float StepPrice;

        string _strTemp;
        /// <summary>
        /// 暂放综指价格
        /// </summary>
        public string StrTemp
        {
            get
            {
                return _strTemp;
            }
            set
            {
                SetProperty<string>(ref _strTemp, value);
            }
        }

        #region 用户下单
        /// <summary>
        /// 用户下单
        /// </summary>
        protected long? _orderQty = 0;
        /// <summary>
        /// 下单数量
        /// </summary>
        public long? CalcOrderQty
        {
            get
            {
                return _orderQty;
            }
            set
            {
                // Writes the same _orderQty field that OrderQty uses, but skips SetProperty and
                // OnQtyChanged. No PropertyChanged is raised, OldOrderQtyValue keeps its value,
                // and OrderAmt, OrderAmtRMB and OtherExchOrderAmt are not recomputed. Unlike
                // OrderQty it accepts null. After a null here, CurrRemainingQty reads 0, and a
                // direct call to OnQtyChanged throws InvalidOperationException on
                // CalcOrderQty.Value.
                _orderQty = value;
            }
        }

        /// <summary>
        /// 资产影响值
        /// </summary>
        double _assetChange = 0;
        /// <summary>
        /// 资产影响值
        /// </summary>
        public double AssetChange
        {
            get
            {
                return _assetChange;
            }
            set
            {
                SetProperty<double>(ref _assetChange, value);
            }
        }
        /// <summary>
        /// 已下单数量
        /// </summary>
        long _CommOrderQty;
        /// <summary>
        /// 已下单数量
        /// </summary>
        public long CommOrderQty
        {
            get
            {
                return _CommOrderQty;
            }
            set
            {
                // Both RealRemainingQty and CurrRemainingQty subtract this quantity, but changing
                // it notifies only CommOrderQty, so views bound to those computed values need a
                // separate refresh.
                SetProperty<long>(ref _CommOrderQty, value);
            }
        }
        #endregion

        #region 	基础属性
        /// <summary>
        /// 集团编号
        /// </summary>
        public int CoNo { get; set; }

        /// <summary>
        /// 产品编号
        /// </summary>
        public int PdNo { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 交易账户组编号
        /// </summary>
        public int ExchGroupNo { get; set; }

        string _exchGroupName;
        /// <summary>
        /// 交易账户组名称
        /// </summary>
        public string ExchGroupName
        {
            get
            {
                return _exchGroupName;
            }
            set
            {
                SetProperty<string>(ref _exchGroupName, value);
            }
        }

        /// <summary>
        /// 资产账户编号
        /// </summary>
        public int AssetAccoNo { get; set; }

        /// <summary>
        /// 资产账户名称
        /// </summary>
        public string AssetAccountName { get; set; }

        /// <summary>
        /// 资产账户类型
        /// </summary>
        public int AssetAccoType { get; set; }

        /// <summary>
        /// 指令编号
        /// </summary>
        public UInt64 CommandID { get; set; }

        /// <summary>
        /// 批次编号
        /// </summary>
        public int BatchNo { get; set; }

        long _CommandQty;
        /// <summary>
        /// 指令数量
        /// </summary>
        public long CommandQty
        {
            get
            {
                return _CommandQty;
            }
            set
            {
                // CommandQty is the starting point of both remaining-quantity formulas; as with
                // CommOrderQty, only CommandQty itself is notified when it changes.
                SetProperty<long>(ref _CommandQty, value);
            }
        }

        /// <summary>
        /// 证券代码编号
        /// </summary>
        public int StockCodeNo;

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode;

        /// <summary>
        /// 证券类型
        /// </summary>
        public int StockType;

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName;

        /// <summary>
        /// 证券代码名称
        /// </summary>
        public string StockCodeName;

        /// <summary>
        /// 指令数量
        /// </summary>
        public double MarginCommandQty { get; set; }
        /// <summary>
        /// 指令数量
        /// </summary>
        public double MarginOrderQty { get; set; }

        /// <summary>
        /// 指令数量
        /// </summary>
        public double MarginCancelQty { get; set; }

        /// <summary>
        /// 指令金额
        /// </summary>
        public double CommandAmt { get; set; }

        /// <summary>
        /// 指令日期
        /// </summary>
        public int CommandDate { get; set; }

        /// <summary>
        /// 指令时间
        /// </summary>
        public int CommandTime { get; set; }

        /// <summary>
        /// 指令完成日期
        /// </summary>
        public int CommandCompleteDate { get; set; }

        /// <summary>
        /// 指令完成时间
        /// </summary>
        public int CommandCompleteTime { get; set; }

        /// <summary>
        /// 指令完成标志
        /// </summary>
        public int CommCompleFlag { get; set; }

        /// <summary>
        /// 交易所类别
        /// </summary>
        public int ExchangeNo { get; set; }

        /// <summary>
        /// 资产类型
        /// </summary>
        public int AssetType { get; set; }

        /// <summary>
        /// 执行均价
        /// </summary>
        public double AvgExecutionAmt { get; set; }

        /// <summary>
        /// 冻结金额
        /// </summary>
        public double FrozenAmt { get; set; }

        /// <summary>
        /// 指令状态
        /// </summary>
        public string CommandStatus { get; set; }

        /// <summary>
        /// 指令批准状态
        /// </summary>
        public string CommApprStatus { get; set; }

        /// <summary>
        /// 汇总状态
        /// </summary>
        public string CommandSumStatus { get; set; }

        /// <summary>
        /// 执行状态
        /// </summary>
        public string ExecutionStatus { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public int Dir { get; set; }

        /// <summary>
        /// 指令操作员
        /// </summary>
        public int CommandOperator { get; set; }

        /// <summary>
        /// 指令操作员名称
        /// </summary>
        public string CommandOperatorName { get; set; }

        /// <summary>
        /// 指令执行员
        /// </summary>
        public int CommandExecutor { get; set; }

        /// <summary>
        /// 指令执行员名称
        /// </summary>
        public string CommandExecutorName { get; set; }

        /// <summary>
        /// 指令有效日期
        /// </summary>
        public int CommandEndDate { get; set; }

        /// <summary>
        /// 指令有效时间
        /// </summary>
        public int CommandEndTime { get; set; }

        /// <summary>
        /// 指令生效日期
        /// </summary>
        public int CommandBeginDate { get; set; }

        /// <summary>
        /// 指令生效时间
        /// </summary>
        public int CommandBeginTime { get; set; }

        /// <summary>
        /// 指令子单结束日期
        /// </summary>
        public int MaxCommCompleDate { get; set; }

        /// <summary>
        /// 指令子单结束时间
        /// </summary>
        public int MaxCommCompleTime { get; set; }

        /// <summary>
        /// 指令审批日期
        /// </summary>
        public int CommApprDate { get; set; }

        /// <summary>
        /// 指令审批时间
        /// </summary>
        public int CommApprTime { get; set; }

        /// <summary>
        /// 汇总审批状态
        /// </summary>
        public string CommSumApproveStatus { get; set; }

        /// <summary>
        /// 执行价
        /// </summary>
        public double ExecutionPrice { get; set; }

        /// <summary>
        /// 人名币执行价
        /// </summary>
        public double ExecutionPriceRMB { get; set; }

        /// <summary>
        /// 买入指令数量
        /// </summary>
        public long BuyOrderQty { get; set; }

        /// <summary>
        /// 卖出指令数量
        /// </summary>
        public long SellOrderQty { get; set; }

        /// <summary>
        /// 买入委托数量
        /// </summary>
        public long BuyCommQty { get; set; }

        /// <summary>
        /// 卖出委托数量
        /// </summary>
        public long SellCommQty { get; set; }

        /// <summary>
        /// 买入成交数量
        /// </summary>
        public long BuyStrikeQty { get; set; }

        /// <summary>
        /// 卖出成交数量
        /// </summary>
        public long SellStrikeQty { get; set; }

        /// <summary>
        /// 买入成交金额
        /// </summary>
        public double BuyStrikeAmt { get; set; }

        /// <summary>
        /// 卖出成交金额
        /// </summary>
        public double SellStrikeAmt { get; set; }

        /// <summary>
        /// 买入成交金额
        /// </summary>
        public double BuyCommAmt { get; set; }

        /// <summary>
        /// 卖出成交金额
        /// </summary>
        public double SellCommAmt { get; set; }

        /// <summary>
        /// 指令操作方式：0PMS终端 1：API接口 2：条件单
        /// </summary>
        public string CommandOperWay { get; set; }

        /// <summary>
        /// 外部指令标志
        /// </summary>
        public int ExterCommFlag { get; set; }

        /// <summary>
        /// Never negative. RealRemainingQty and CurrRemainingQty subtract it, so quantity held by
        /// the algorithm is not counted as still available.
        /// </summary>
        public long SubStrategyQty
        {
            get
            {
                // Convert.ToInt64 on a double rounds to the nearest whole number, with ties going
                // to even, before the subtraction. For example, 150.6 captured and 100.4 declared
                // become 151 and 100, giving 51.
                long val = Convert.ToInt64(StrategyCaptQty) - Convert.ToInt64(StrategyOrderQty);
                // Clamps at zero when the declared quantity exceeds the captured one, e.g.
                // captured 100 and declared 120 give -20, which is returned as 0.
                if (val < 0)
                    val = 0;
                return val;
            }
        }

        /// <summary>
        /// RealRemainingQty
        /// </summary>
        public double RealRemainingQty
        {
            get
            {
                // Every operand is a long, so the conversion changes nothing and the result is a
                // whole number exposed as double. Example: CommandQty 1000, CommOrderQty 300,
                // CancelQty 100 and SubStrategyQty 50 give 550. The value goes below zero when the
                // subtracted quantities add up to more than CommandQty.
                return Convert.ToInt64(CommandQty - CommOrderQty - CancelQty - SubStrategyQty);
            }
        }

        /// <summary>
        /// 当前剩余数量(指令数量-已下单数量-撤单数量)
        /// </summary>
        public long CurrRemainingQty
        {
            get
            {
                // OrderQty is a nullable long, so the whole expression is a nullable long and
                // Convert.ToInt64 receives it boxed; a null OrderQty therefore yields 0 rather
                // than a remaining quantity. The OrderQty setter never stores null, so this arises
                // only after CalcOrderQty is set to null. Example: CommandQty 1000, OrderQty 200,
                // CancelQty 100, SubStrategyQty 50 and CommOrderQty 300 give 350.
                return Convert.ToInt64(CommandQty - (null == OrderQty ? null : OrderQty) - CancelQty - SubStrategyQty - CommOrderQty);
            }
        }

        /// <summary>
        /// 已读标志：0未读1已读
        /// </summary>
        public int ReadFlag { get; set; }

        /// <summary>
        ///已读标志：0未读1已读
        /// </summary>
        public string ReadFlagStr
        {
            get
            {
                // Rebuilt on every read by looking up the data-dictionary entry for field
                // "read_flag", keyed by ReadFlag as a string; ReadFlag is a plain auto-property,
                // so no change notice reaches this value.
                return DataDictionaryCenter.Instance.GetNameByFieldValue("read_flag", ReadFlag.ToString());
            }
        }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string RemarkInfo { get; set; }


        /// <summary>
        /// 账户汇总信息
        /// </summary>
        public string AccoConcatInfo { get; set; }

        /// <summary>
        ///  //占上市公司流通股本 单合约情况下 为占上市公司总容量比例 年
        /// </summary>
        public double SingleParticipationRate { get; set; }

        /// <summary>
        /// 占上市公司流通股本 所有合约情况下 为占上市公司总容量比例  年
        /// </summary>
        public double AllParticipationRate { get; set; }

        /// <summary>
        ///占上市公司流通股本 单合约情况下 为占上市公司总容量比例 周
        /// </summary>
        public double SingleOtherExchParticipationRate { get; set; }

        /// <summary>
        /// 占上市公司流通股本 所有合约情况下 为占上市公司总容量比例  周
        /// </summary>
        public double AllOtherExchParticipationRate { get; set; }

        /// <summary>
        /// 底仓委托占成交量比例
        /// </summary>
        public double TransactionVolumeProportion { get; set; }

        #endregion

        #region 本地下单用到的属性

        long _executionQty;
        /// <summary>
        /// 成交数量
        /// </summary>
        public long ExecutionQty
        {
            get
            {
                return _executionQty;
            }
            set
            {
                SetProperty<long>(ref _executionQty, value);
            }
        }

        double _executionAmt;
        /// <summary>
        /// 成交额
        /// </summary>
        public double ExecutionAmt
        {
            get
            {
                return _executionAmt;
            }
            set
            {
                SetProperty<double>(ref _executionAmt, value);
            }
        }

        bool isAimRatio;
        /// <summary>
        /// 是否被修改了
        /// </summary>
        public bool IsAimRatio
        {
            get
            {
                return isAimRatio;
            }
            set
            {
                SetProperty<bool>(ref isAimRatio, value);
            }
        }

        bool _commandvalidate;
        /// <summary>
        /// 指令有效性
        /// </summary>
        public bool Commandvalidate
        {
            get
            {
                return _commandvalidate;
            }
            set
            {
                SetProperty<bool>(ref _commandvalidate, value);
            }
        }

        /// <summary>
        ///组合名称
        /// </summary>
        string _comboName;
        /// <summary>
        /// 组合名称
        /// </summary>
        public string ComboName
        {
            get
            {
                return _comboName;
            }
            set
            {
                SetProperty<string>(ref _comboName, value);
            }
        }

        public string CommInfo
        {
            // Recomputed on each read from the current configuration and RemarkInfo; nothing is
            // cached between reads.
            get
            {
                // lstConfig stays null unless custom parameters are switched on and non-blank, and
                // JSONHelper then receives that null as is.
                string[] lstConfig = null;
                // Custom mode is read as a boolean from the HideHistoryCols configuration, with
                // false passed as the fallback value.
                bool isCustom = ConfigCenter.Instance.GetConfigBool(ConfigType.HideHistoryCols, "is_custom_comm_param", false);
                if (isCustom)
                {
                    string param = ConfigCenter.Instance.GetConfigStr(ConfigType.HideHistoryCols, "custom_comm_param");
                    // Only the text before the first CONVERTTOHIDE_CHAR is kept. The test is index
                    // > 0, so when that character is the very first one, nothing is cut and the
                    // whole string, marker included, goes on to be split.
                    int index = param.IndexOf(ConfigCenter.CONVERTTOHIDE_CHAR);
                    if (index > 0)
                    {
                        param = param.Substring(0, index);
                    }

                    // A blank remainder leaves lstConfig null instead of producing an array that
                    // holds one blank entry.
                    if (!string.IsNullOrWhiteSpace(param))
                    {
                        lstConfig = param.Split(ConfigCenter.BREAK_CHAR);
                    }
                }

                return JSONHelper.ReadValueFromJSON(isCustom, lstConfig, RemarkInfo);
            }
        }

        /// <summary>
        /// 反算备注信息,下单、批量下单时使用
        /// </summary>
        private string _calcRemarkInfo;
        /// <summary>
        /// 反算备注信息,下单、批量下单时使用
        /// </summary>
        public string CalcRemarkInfo
        {
            get
            {
                return _calcRemarkInfo;
            }
            set
            {
                SetProperty<string>(ref _calcRemarkInfo, value);
            }
        }

        double _limitPrice;
        /// <summary>
        /// 限价
        /// </summary>
        public double LimitPrice
        {
            get
            {
                return _limitPrice;
            }
            set
            {
                SetProperty<double>(ref _limitPrice, value);
            }
        }

        double _strategyCaptQty;
        /// <summary>
        /// 算法已捕获数量
        /// </summary>
        public double StrategyCaptQty
        {
            get
            {
                return _strategyCaptQty;
            }
            set
            {
                // Feeds SubStrategyQty, and through it both remaining-quantity properties. Neither
                // this setter nor StrategyOrderQty's raises a notification for those derived
                // values.
                SetProperty<double>(ref _strategyCaptQty, value);
            }
        }

        double _strategyOrderQty;
        /// <summary>
        /// 算法已申报数量
        /// </summary>
        public double StrategyOrderQty
        {
            get
            {
                return _strategyOrderQty;
            }
            set
            {
                SetProperty<double>(ref _strategyOrderQty, value);
            }
        }

        /// <summary>
        /// 修改的订单数量前一个值
        /// </summary>
        public long? OldOrderQtyValue
        {
            get
            {
                return _oldOrderQtyValue;
            }
        }
        /// <summary>
        /// Set only by the OrderQty setter, just before the new value is stored; CalcOrderQty never
        /// updates it.
        /// </summary>
        long? _oldOrderQtyValue;
        public long? OrderQty
        {
            get
            {
                return _orderQty;
            }
            set
            {

                // Null is coerced to 0, so _orderQty never becomes null through this setter, and
                // CalcOrderQty.Value cannot throw when OnQtyChanged runs from here.
                if (null == value)
                    value = 0L;

                // The old value must be captured before SetProperty overwrites _orderQty. It is
                // recorded even when the new value equals the current one; setting 500 while the
                // quantity is already 500 leaves both OrderQty and OldOrderQtyValue at 500.
                _oldOrderQtyValue = _orderQty;
                SetProperty<long?>(ref _orderQty, value);

                // Runs on every set, changed or not, so the amounts and the exchange-rate lookup
                // are redone even for a repeated value.
                OnQtyChanged();

            }
        }

        double diffAmt;
        /// <summary>
        /// 差额
        /// </summary>
        public double DiffAmt
        {
            get
            {
                return diffAmt;
            }
            set
            {
                SetProperty<double>(ref diffAmt, value);
            }
        }

        double _currQty;
        //当前数量(订单数量-撤单数量)
        public double CurrQty
        {
            get
            {
                return _currQty;
            }
            set
            {
                // Stored as given; this class does not derive it from the order and cancel
                // quantities.
                SetProperty<double>(ref _currQty, value);
            }
        }

        long _cancelQty;
        /// <summary>
        /// 撤单数量
        /// </summary>
        public long CancelQty
        {
            get
            {
                return _cancelQty;
            }
            set
            {
                // Both remaining-quantity properties subtract this value, but they get no change
                // notice from this setter.
                SetProperty<long>(ref _cancelQty, value);
            }
        }

        double _otherExchQty;
        /// <summary>
        /// 另一交易所的下单数量
        /// </summary>
        public double OtherExchQty
        {
            get
            {
                return _otherExchQty;
            }
            set
            {
                // Changing this does not recompute OtherExchOrderAmt; that happens only in
                // OnQtyChanged, i.e. the next time OrderQty is set.
                SetProperty<double>(ref _otherExchQty, value);
            }
        }

        /// <summary>
        /// 指令占比差额或占比限制
        /// </summary>
        double _aimRatioDiff;
        /// <summary>
        /// 指令占比差额或占比限制
        /// </summary>
        public double AimRatioDiff
        {
            get
            {
                return _aimRatioDiff;
            }
            set
            {
                // Written by SetNavRatio as the absolute gap between _aimParam and PosiNavRatio,
                // or set directly by callers.
                SetProperty<double>(ref _aimRatioDiff, value);
            }
        }

        /// <summary>
        /// 持仓资产比
        /// </summary>
        double _posiNavRatio;
        /// <summary>
        /// 持仓资产比
        /// </summary>
        public double PosiNavRatio
        {
            get
            {
                return _posiNavRatio;
            }
            set
            {
                SetProperty<double>(ref _posiNavRatio, value);
            }
        }

        /// <summary>
        /// 期初资产 
        /// </summary>
        double _nav;
        /// <summary>
        /// 期初资产 
        /// </summary>
        public double Nav
        {
            get
            {
                return _nav;
            }
            set
            {
                // SetNavRatio reads Nav and HoldingAmt, but setting either one does not rerun it;
                // SetNavRatio must be called after both hold their current values.
                SetProperty<double>(ref _nav, value);
            }
        }

        /// <summary>
        /// 期初资产        
        /// </summary>
        double _beginEvaluNAVAsset;
        /// <summary>
        /// 期初资产        
        /// </summary>
        public double BeginEvaluNAVAsset
        {
            get
            {
                return _beginEvaluNAVAsset;
            }
            set
            {
                SetProperty<double>(ref _beginEvaluNAVAsset, value);
            }
        }

        /// <summary>
        /// 持仓金额
        /// </summary>
        double _holdingAmt;
        /// <summary>
        /// 持仓金额
        /// </summary>
        public double HoldingAmt
        {
            get
            {
                return _holdingAmt;
            }
            set
            {
                SetProperty<double>(ref _holdingAmt, value);
            }
        }

        /// <summary>
        /// 原始持仓金额
        /// </summary>
        double _originalHoldingAmt;
        /// <summary>
        /// 原始持仓金额
        /// </summary>
        public double OriginalHoldingAmt
        {
            get
            {
                return _originalHoldingAmt;
            }
            set
            {
                SetProperty<double>(ref _originalHoldingAmt, value);
            }
        }

        /// <summary>
        /// 持仓市值
        /// </summary>
        double _normalAmt;
        /// <summary>
        /// 持仓市值
        /// </summary>
        public double NormalAmt
        {
            get
            {
                return _normalAmt;
            }
            set
            {
                SetProperty<double>(ref _normalAmt, value);
            }
        }


        /// <summary>
        /// 持仓保证金
        /// </summary>
        double _marginAmt;
        /// <summary>
        /// 持仓保证金
        /// </summary>
        public double MarginAmt
        {
            get
            {
                return _marginAmt;
            }
            set
            {
                SetProperty<double>(ref _marginAmt, value);
            }
        }


        /// <summary>
        /// 多头持仓数量
        /// </summary>
        long _normalQty;
        /// <summary>
        /// 多头持仓数量
        /// </summary>
        public long NormalQty
        {
            get
            {
                return _normalQty;
            }
            set
            {
                SetProperty<long>(ref _normalQty, value);
            }
        }

        /// <summary>
        /// 空头持仓数量
        /// </summary>
        long _marginQty;
        /// <summary>
        /// 空头持仓数量
        /// </summary>
        public long MarginQty
        {
            get
            {
                return _marginQty;
            }
            set
            {
                SetProperty<long>(ref _marginQty, value);
            }
        }

        /// <summary>
        /// 订单金额
        /// </summary>
        double _orderAmt;
        /// <summary>
        /// 订单金额
        /// </summary>
        public double OrderAmt
        {
            get
            {
                return _orderAmt;
            }
            set
            {
                // The amount is stored first, then OrderAmtRMB is derived on every set, even when
                // the value is unchanged.
                SetProperty<double>(ref _orderAmt, value);
                // The rate is looked up by an account key built from PdNo, AssetAccoNo and
                // ExchGroupNo, together with ExchangeNo, Dir and ExchCrncyType, so those must hold
                // their final values before an amount is set.
                double rateHKD = HKRateDC.Ins.GetRate(new WELVAVEX.Client.DataCenter.Data.AccountKey(PdNo, AssetAccoNo, ExchGroupNo), ExchangeNo, Dir, ExchCrncyType);
                // Example: a rate of 0.9 and an OrderAmt of 10000 give an OrderAmtRMB of 9000;
                // OrderAmt itself keeps the unconverted amount.
                OrderAmtRMB = rateHKD * value;
            }
        }

        /// <summary>
        /// 另一交易所的下单金额
        /// </summary>
        double _otherExchOrderAmt;
        /// <summary>
        /// 另一交易所的下单金额
        /// </summary>
        public double OtherExchOrderAmt
        {
            get
            {
                return _otherExchOrderAmt;
            }
            set
            {
                // Written by OnQtyChanged from OtherExchQty and OrderPrice; no rate conversion is
                // applied to it.
                SetProperty<double>(ref _otherExchOrderAmt, value);
            }
        }

        /// <summary>
        /// 下单金额(人民币，针对【20141124】【添加期货页面账户组对冲合计金额单位修正为RMB】需求，增加的一个人名币字段，仅用于计算下单金额总额，不影响下单时的OrderAmt值)，
        /// </summary>
        double _orderAmtRMB;
        /// <summary>
        /// 下单金额(人民币，针对【20141124】【添加期货页面账户组对冲合计金额单位修正为RMB】需求，增加的一个人名币字段，仅用于计算下单金额总额，不影响下单时的OrderAmt值)，
        /// </summary>
        public double OrderAmtRMB
        {
            get
            {
                return _orderAmtRMB;
            }
            set
            {
                // Within this class, only the OrderAmt setter writes this value, as the
                // rate-converted copy of OrderAmt.
                SetProperty<double>(ref _orderAmtRMB, value);
            }
        }
        /// <summary>
        /// 买入价格
        /// </summary>
        double _orderPrice;
        /// <summary>
        /// 买入价格
        /// </summary>
        public double OrderPrice
        {
            get
            {
                return _orderPrice;
            }
            set
            {
                // Changing the price alone leaves OrderAmt, OrderAmtRMB and OtherExchOrderAmt as
                // they were; the amount formulas read the price only when OrderQty is next set.
                SetProperty<double>(ref _orderPrice, value);
            }
        }

        /// <summary>
        /// The OrderQty setter calls this after storing the new quantity, so _orderQty is already
        /// current when the amounts are computed.
        /// </summary>
        protected void OnQtyChanged()
        {
            // Goes through the OrderAmt setter, so OrderAmtRMB is refreshed too. Example: a
            // quantity of 300 at a price of 12.5 gives 3750.
            OrderAmt = CalcOrderQty.Value * OrderPrice;
            // The hook runs after OrderAmt and OrderAmtRMB are updated but before
            // OtherExchOrderAmt, so an override sees the new order amount alongside the previous
            // other-exchange amount.
            NotfiyQtyChanged();
            // The cast truncates OtherExchQty toward zero before multiplying, so 150.9 at a price
            // of 10 gives 1500.
            OtherExchOrderAmt = (long)OtherExchQty * OrderPrice;
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("修改订单数量:" + CalcOrderQty + "_" + OtherExchQty + "(" + OrderPrice + ")");
        }

        /// <summary>
        /// Empty here. A derived class can override it to react once OrderAmt and OrderAmtRMB are
        /// current.
        /// </summary>
        protected virtual void NotfiyQtyChanged()
        {
        }

        double _dealRatio;
        /// <summary>
        /// 占日成交比
        /// </summary>
        public double DealRatio
        {
            get
            {
                return _dealRatio;
            }
            set
            {
                SetProperty<double>(ref _dealRatio, value);
            }
        }

        double _MarginRatio;
        /// <summary>
        /// 成交保证金比
        /// </summary>
        public double MarginRatio
        {
            get
            {
                return _MarginRatio;
            }
            set
            {
                // After the ratio is stored, the display text is rebuilt, even when the value did
                // not change.
                SetProperty<double>(ref _MarginRatio, value);
                if (value != 0)
                {
                    // The "p0" percent format multiplies by 100 and shows no decimals in the
                    // current culture's percent pattern, so 0.2 shows as 20 percent and 1.5 as 150
                    // percent.
                    MarginLevelStr = MarginRatio.ToString("p0");
                }
                else
                {
                    // A zero ratio shows as an empty string rather than as zero percent.
                    MarginLevelStr = "";
                }
            }
        }

        string _MarginLevelStr;
        /// <summary>
        /// 成交保证金比(字符串标示)，如n倍
        /// </summary>
        public string MarginLevelStr
        {
            get
            {
                return _MarginLevelStr;
            }
            set
            {
                // Written by the MarginRatio setter; a direct set here is overwritten the next
                // time MarginRatio changes.
                SetProperty<string>(ref _MarginLevelStr, value);
            }
        }

        #endregion

        /// <summary>
        /// 钞汇标志
        /// </summary>
        public string ExchCrncyType { get; set; }

        /// <summary>
        /// 组合代码
        /// </summary>
        public string ComboCode { get; set; }

        /// <summary>
        /// 实际限价(去除IBA后的)
        /// </summary>
        public double CommActualLimitPrice;

        /// <summary>
        /// 设置持仓资产比
        /// </summary>
        public void SetNavRatio()
        {
            // The ratio is computed only when Nav is at least 1e-7 and HoldingAmt exceeds 1e-5,
            // which keeps the division away from zero; a negative Nav or holding therefore counts
            // as zero. Example: a HoldingAmt of 2,000,000 over a Nav of 10,000,000 gives 0.2.
            if (Nav >= 0.0000001 && HoldingAmt > 0.00001)
            {
                PosiNavRatio = HoldingAmt / Nav;
                // The gap is refreshed only for a target above 1e-6 and only in this branch;
                // otherwise AimRatioDiff keeps whatever value it had. Example: an _aimParam of
                // 0.25 with a ratio of 0.2 gives 0.05.
                if (_aimParam > 0.000001)
                {
                    AimRatioDiff = Math.Abs(_aimParam - PosiNavRatio);
                }
            }
            else
            {
                // Resets the ratio to zero but leaves AimRatioDiff untouched, so it may still show
                // a gap computed earlier.
                PosiNavRatio = 0;
            }
        }
    }
}
