/*
 * Holds the inputs a trade calculation works from: the instrument, its real-time quote, direction,
 * quantity and price settings, account totals, and the split and algorithm parameter models. The
 * methods derive results from that shared state. MinUnit falls back to a 100-unit lot, and
 * GetAvailableBuyQmt turns the funds reported by Model into a lot-rounded quantity. SortOrderIndex
 * orders outgoing orders by the configured account sequence and sets SyncSend. SetSqrAccountsInfo
 * and CheckUnSqrAccountsInfo parse the broker-split account config, and only the first of them
 * writes SqrAcco. Stockcode, Dir, Price, LastPrice, RealTimeData, Model and TargetType must be
 * assigned before the methods that read them are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom;
using TradeBase.BaseInfo;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using System.Windows;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// 交易计算所用参数
    /// </summary>
    public class CalcParam
    {

        /// <summary>
        /// 是否是指令交易
        /// </summary>
        public bool IsCommandTrade
        {
            get;
            set;
        }

        /// <summary>
        /// 检查是否是按照比例类型,该比例
        /// </summary>
        /// <param name="qtyType">交易类型</param>
        /// <returns>可用值：
        /// priceMode = false 数量
        /// 比例类型优选【1，较小证券市值，2，中间证券市值，4，较大证券市值，6账户权益，7可用金额？，39账户总权益，16组合总市值】
        /// 市值百分比类型【5】-End
        /// 比例类型90【36】和市值百分比类型【37】-Progress
        /// </returns>
        public bool? IsRatioQtyType(int qtyType)
        {
            // Gives a three-way answer. It returns true for the five codes in the first group and
            // null for the seven codes in the second group. Any other code returns false,
            // including values no case lists. Callers must test for null separately, because a
            // plain boolean check would treat null as neither true nor false.
            switch (qtyType)
            {
                case QtyType.RISK_RATIO/*3*/:
                case QtyType.RATIO_INDEX/*8*/:
                case QtyType.SMALL_RATIO/*9*/:
                case QtyType.ACCONTNAV_RATIO/*15*/:
                case QtyType.X_RATIO_IP/*17*/:
                    return true;
                case QtyType.MS/*10*/:
                case QtyType.LS/*11*/:
                case QtyType.PLACE_RATIO/*16*/:
                case QtyType.Place_withdrawal_ratio /*19*/:
                case QtyType.X_RATIO/*21*/:
                case QtyType.X_RATIO_EX /*22*/:
                case QtyType.ACCOUNT_OCCUPY_RATIO /*27*/:
                    return null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 指定调用者,只用来查看后台日志
        /// </summary>
        public ClientType ClientType
        {
            get;
            set;
        }

        /// <summary>
        ///账户类型
        /// </summary>
        public ConfigType ConfigType
        {
            get;
            set;
        }

        /// <summary>
        /// 是否均分
        /// </summary>
        public bool EqualDistribution
        {
            get;
            set;
        }

        /// <summary>
        ///指令备注
        /// </summary>
        public string RemarkInfo { get; set; }

        /// <summary>
        ///是否按价格金额下单
        /// </summary>
        private bool priceMode = false;

        public bool PriceMode
        {
            get { return priceMode; }
            set { priceMode = value; }
        }

        /// <summary>
        /// 在交易界面输入的浮动占比
        /// </summary>
        private double? floatRatio = 0;

        /// <summary>
        /// Starts at 0 rather than null, so a read before the trading screen assigns it yields 0;
        /// null can still be set explicitly.
        /// </summary>
        public double? FloatRatio
        {
            get { return floatRatio; }
            set { floatRatio = value; }
        }

        /// <summary>
        /// 交易价类型包括A0，A1，A2，A3
        /// </summary>
        private ParamNameValue priceType;

        public ParamNameValue PriceType
        {
            get { return priceType; }
            set { priceType = value; }
        }

        /// <summary>
        /// 是否择时
        /// </summary>
        private CommonDataItem _ldPassivePriceType;

        public CommonDataItem LDPassivePriceType
        {
            get { return _ldPassivePriceType; }
            set { _ldPassivePriceType = value; }
        }


        private bool _ldPassivePriceMode = false;

        public bool LDPassivePriceMode
        {
            get
            {
                return _ldPassivePriceMode;
            }
            set
            {
                _ldPassivePriceMode = value;
            }
        }

        /// <summary>
        /// 是否择时
        /// </summary>
        private double? _ldPassivePriceRate;

        public double? LDPassivePriceRate
        {
            get { return _ldPassivePriceRate; }
            set { _ldPassivePriceRate = value; }
        }

        /// <summary>
        /// 个股
        /// </summary>
        private CodeInfo _Stockcode;

        public CodeInfo Stockcode
        {
            get { return _Stockcode; }
            set { _Stockcode = value; }
        }

        /// <summary>
        /// 债券
        /// </summary>
        private BondBaseInfo bondBaseCode;

        public BondBaseInfo BondBaseCode
        {
            // Never returns null while unset. Each such read builds a new empty BondBaseInfo,
            // though, so changes made to that returned object are not kept; assign the property to
            // keep an instance.
            get { return bondBaseCode ?? new BondBaseInfo(); }
            set { bondBaseCode = value; }
        }

        /// <summary>
        /// 组合
        /// </summary>
        public StockGroupUnitModel ComboCode { get; set; }

        /// <summary>
        /// 最小交易单位
        /// </summary>
        public int MinUnit
        {
            get
            {
                // Uses the instrument's lot size only when it is positive. For example, MinUnit
                // 500 gives 500, while 0 or a negative value gives 100. With no Stockcode the
                // result is also 100.
                if (Stockcode != null)
                    return Stockcode.MinUnit <= 0 ? 100 : Stockcode.MinUnit;
                else
                    return 100;
            }
        }

        /// <summary>
        /// 实时行情数据
        /// </summary>
        public StockRealTime RealTimeData { get; set; }

        /// <summary>
        /// 交易方向
        /// </summary>
        public int Dir { get; set; }

        /// <summary>
        /// 交易方向名称
        /// </summary>
        public string DirName
        {
            get 
            {
                // The target direction is labelled by TargetType: BUYLESS gives the target-buy
                // label, SELLMORE gives the target-sell label, and any other value gives the plain
                // target label.
                if (Dir == Direction.TARGET)
                    return TargetType == TargetType.BUYLESS ? "目标买入" : TargetType == TargetType.SELLMORE ? "目标卖出" : "目标";
                if (Dir == Direction.BUY)
                    return "买入";
                if (Dir == Direction.SELL)
                    return "卖出";
                if (Dir == Direction.RZRQBUY)
                    return "融资买入";
                if (Dir == Direction.RZRQSELL)
                    return "融券卖出";
                if (Dir == Direction.RZRQSELL_ZX)
                    return "融券卖出-专项";
                if (Dir == Direction.HKHQSELL)
                    return "卖券还款";
                if (Dir == Direction.HKHQBUY)
                    return "买券还券";
                if (Dir == Direction.HKHQBUY_ZX)
                    return "买券还券-专项";
                if (Dir == Direction.HKLGSELL)
                    return "零股卖出";
                // Any direction code not matched above yields null, so callers displaying this
                // must handle a missing label.
                return null;
            }
        }

        /// <summary>
        /// 交易数量
        /// </summary>
        public double Volume { get; set; }

        /// <summary>
        /// 操盘手信息
        /// </summary>
        public OperatorInfoModel Command_executor { get; set; }

        /// <summary>
        /// 指令结束时间
        /// </summary>
        public DateTime CommandEndDate { get; set; }

        /// <summary>
        /// 账户组名称
        /// </summary>
        public string AccountGroupName { get; set; }

        /// <summary>
        /// 交易数量单位
        /// </summary>
        public string VolumeUnit { get; set; }

        /// <summary>
        /// 股票最新价
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// 交易类型 包括 %, 手数，市值百分比等类型
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo { get; set; }

        /// <summary>
        /// 范围指令类型
        /// </summary>
        public int DeclareType { get; set; }

        /// <summary>
        /// 内部参数，交易占可用比例类型
        /// </summary>
        public OrderQtyTypeInfo AllotTypeInfo { get; set; }

        /// <summary>
        ///是否是批量交易
        /// </summary>
        public bool IsCommand { get; set; }

        /// <summary>
        /// 是否执行算法交易
        /// </summary>
        public bool IsArithmeticTrade
        {
            // Derived from StrategyParamModel and false while that model is null; values assigned
            // through the setter are discarded.
            get { return StrategyParamModel == null ? false : StrategyParamModel.IsArithmeticTrade; }
            set { }
        }

        /// <summary>
        /// 是否执行拆单交易
        /// </summary>
        public bool IsSplitOrder
        {
            // Reads IsDoSplitOrder from SplitOrderParamModel, false when that model is null;
            // assignments have no effect.
            get { return SplitOrderParamModel == null ? false : SplitOrderParamModel.IsDoSplitOrder; }
            set { }
        }

        /// <summary>
        /// 是否执行区间成交拆单交易
        /// </summary>
        public bool IsSplitLevelsOrder
        {
            // Reads IsDoSplitLevelsOrder from SplitLevelsOrderParamModel, false when that model is
            // null; assignments have no effect.
            get { return SplitLevelsOrderParamModel == null ? false : SplitLevelsOrderParamModel.IsDoSplitLevelsOrder; }
            set { }
        }

        /// <summary>
        /// 员工股操作参数模型
        /// </summary>
        public RiskModel RiskModel;

        /// <summary>
        /// 交易关键业务信息模型
        /// </summary>
        public TradeBaseModel Model;

        /// <summary>
        /// 是否是香港交易
        /// </summary>
        public bool IsHK { get; set; }

        /// <summary>
        /// 是否是港股非零股交易
        /// </summary>
        public bool IsHKNonLG { get; set; }

        /// <summary>
        ///  是否为深股通或沪股通交易
        /// </summary>
        public bool IsSHSFMarket { get; set; }

        /// <summary>
        /// 是否允许执行算法交易
        /// </summary>
        public bool IsEnableRatioDistribute { get; set; }

        /// <summary>
        ///    目标类型
        /// </summary>
        public TargetType TargetType { get; set; }

        /// <summary>
        /// 拆单交易参数模型
        /// </summary>
        public SplitOrderParamModel SplitOrderParamModel;

        /// <summary>
        /// 区间成交交易参数模型
        /// </summary>
        public SplitLevelsOrderParamViewModel SplitLevelsOrderParamModel;

        /// <summary>
        /// 算法交易参数模型
        /// </summary>
        public StrategyParamModel StrategyParamModel;

        /// <summary>
        /// 同比下单
        /// </summary>
        public bool SyncSend { get; set; }

        /// <summary>
        /// 价格类型表示当前下单价格类型，默认为限价委托
        /// </summary>
        private OrderPriceTypeInfo _priceTypeInfo = new OrderPriceTypeInfo("",0);
        /// <summary>
        /// Backed by a field created at construction, so reads before any assignment get an
        /// instance instead of null.
        /// </summary>
        public OrderPriceTypeInfo PriceTypeInfo {
            get { return _priceTypeInfo; }

            set { _priceTypeInfo = value; }
        }

        /// <summary>
        /// 交易价格
        /// </summary>
        public double Price { get; set; }

        public double SmallChange { get; set; }

        public int NumberDecimalDigits { get; set; }

        /// <summary>
        /// 下单账户所对应的下单总金额
        /// </summary>
        public double AllAMT { get; set; }

        /// <summary>
        /// 价格精度
        /// </summary>
        public int PriceDecimal { get; set; }

        /// <summary>
        /// 客户端配置
        /// </summary>
        public SetupTemplateModel LocalConfig;

        /// <summary>
        /// 账户总数
        /// </summary>
        public int TotalAccountCount { get; set; }

        public int AccountCount;

        public double RemainQty;

        public double CommandQty;

        public bool AutoSaveQty;

        public int GroupID;

        public string AccountsString;

        public List<AccountItem> accounts;

        /// <summary>
        /// 总占比
        /// </summary>
        public double TotalWeightRatio { get; set; }

        /// <summary>
        ///总权益
        /// </summary>
        public double TotalNAV { get; set; }

        /// <summary>
        ///总产品权益
        /// </summary>
        public double TotalProductNAV { get; set; }

        /// <summary>
        /// 总持仓数量
        /// </summary>
        public double TotalPosiQty { get; set; }

        /// <summary>
        /// 总期初持仓数量
        /// </summary>
        public double TotalBeginPosiQty { get; set; }
        public double TotalBeginAmt { get; set; }

        /// <summary>
        /// 总可用数量
        /// </summary>
        public double TotalAvailableQty { get; set; }
        public double TotalAvailableAmt { get; set; }
        /// <summary>
        /// 当前证券可买入的总数
        /// </summary>
        public double AvailableBuyQtyTotal { get; set; }

        /// <summary>
        /// 直接下单方式
        /// </summary>
        public string OrderOperWay { get; set; }

        /// <summary>
        /// 批量下单方式
        /// </summary>
        public string CommandOperWay { get; set; }

        /// <summary>
        /// 算法交易拆子单方式
        /// </summary>
        public string StrategyOperWay { get; set; }
        /// <summary>
        /// 预埋直接下单方式
        /// </summary>
        public string PreOrderOperWay { get; set; }

        /// <summary>
        /// 预埋算法交易拆子单方式
        /// </summary>
        public string PreStrategyOperWay { get; set; }

        /// <summary>
        /// 资金不足标识
        /// </summary>
        public int EnableFalseType { get; set; }

        /// <summary>
        ///     权益比调整比例
        /// </summary>
        public double EnableRatio { get; set; }

        #region 单账户最大数量/最小金额阀值

        /// <summary>
        /// 拆单后有未满足最小交易金额的子单数量
        /// </summary>
        public bool MaxUseMinAmtWarn { get; set; }

        /// <summary>
        /// 可见性
        /// </summary>
        public Visibility MaxUseMinAmtVisible { get; set; }

        /// <summary>
        /// 超出数量
        /// </summary>
        public string MaxUseMinAmtClashStr { get; set; }

        /// <summary>
        /// 最低交易金额
        /// </summary>
        public double MinOrderAmt { get; set; }

        #endregion

        /// <summary>
        /// 折合净买DRA提示文本
        /// </summary>
        public string PriceText { get; set; }


        /// <summary>
        /// 当前交易的账户信息
        /// </summary>
        public string AccoConcatInfo { get; set; }

        /// <summary>
        ///  分券商账户信息键值对
        /// </summary>
        public Dictionary<string, AccountItem[]> SqrAcco { get; set; }

        /// <summary>
        /// 硬性限制数量
        /// </summary>
        public double SliceQuantity { get; set; }

        /// <summary>
        /// 操作用户名称
        /// </summary>
        public AccountItem BaseAcco { get; set; }

        /// <summary>
        /// 是否需要填写价格的操作(除汇总操作)
        /// </summary>
        public bool NeedPrice { get; set; } = true;

        /// <summary>
        /// Builds a key string from the selected accounts only. Each one contributes
        /// ProductNo-ExchGroupNo-AssetAccoNo followed by "+", so two selected accounts give
        /// "1-2-3+4-5-6+", with the trailing plus kept. A null or empty sequence, or one with
        /// nothing selected, gives an empty string.
        /// </summary>
        public string GetAccountsInfo(IEnumerable<AccountItem> accounts)
        {
            if (accounts == null || accounts.Count() == 0)
                return string.Empty;

            string accountsString = string.Empty;
            foreach (AccountItem account in accounts)
            {
                if (account.IsSelect)
                {
                    accountsString +=
                        account.AccountInfo.ProductNo + "-" + account.AccountInfo.ExchGroupNo + "-" + account.AccountInfo.AssetAccoNo + "+";
                }
            }
            return accountsString;
        }

        /// <summary>
        /// Defers to object's implementation, which returns the type's full name rather than any of
        /// the parameter values.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// 获得最小单笔下单金额
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="rate"></param>
        /// <returns></returns>
        public double GetMinOrderAmtByMarket(int dir, double rate)
        {
            // With an instrument set, the configured minimum amount is divided by the given rate.
            // For example, MinOrderAmt 10000 with rate 0.5 gives 20000. Without Stockcode the
            // amount is returned unchanged and the rate is not applied.
            if (Stockcode != null)
            {
                return this.MinOrderAmt / rate;
            }
            else
                return this.MinOrderAmt;
        }

        /// <summary>
        /// 排序委托序号
        /// </summary>
        public void SortOrderIndex(ref IEnumerable<OrderInfo> orderInfoRsps)
        {
            // Nothing to order for a null or empty sequence; the ref argument is left as it was.
            if (orderInfoRsps == null || orderInfoRsps.Count() == 0)
                return;

            //先排到最后
            var maxv = ConfigCenter.Instance.MAX_INDEX_VALUE;
            // Every order first gets the maximum index. Orders that receive no account position
            // below therefore sort after the ones that do.
            System.Threading.Tasks.Parallel.ForEach(orderInfoRsps, order =>
                    {
                        order.OrderId = maxv;
                    });

            // The user's "order_type" setting decides whether and how orders are sequenced by
            // account.
            string sortOrderType = ConfigCenter.Instance.GetConfigStr(ConfigType.User, "order_type");
            //没有设置发送账户顺序或者账户顺序为不同步下单发送
            if ((string.IsNullOrEmpty(sortOrderType)) ||
                sortOrderType.Equals("公平交易"))
            {
                // An empty setting or the fair-trading value returns here. It leaves every OrderId
                // at the maximum, SyncSend unchanged and the sequence unreordered, because the
                // sort at the end is skipped.
                return;
            }

            // Both specified-order settings turn on synchronous sending before anything else is
            // checked. SyncSend is therefore true even when the account order config below is
            // missing.
            if (sortOrderType.Equals("指定顺序") || sortOrderType.Equals("账户下单-指定顺序"))
            {
                SyncSend = true;
                //没有配置账户登陆的账户顺序
                if (string.IsNullOrEmpty(ConfigCenter.Instance.GetAccountConfigStr()))
                    return;
                //否则使用配置账户登陆的账户顺序
                   System.Threading.Tasks.Parallel.ForEach(orderInfoRsps, order =>
                    {
                        // Looks up each order's position from its product, exchange group and
                        // asset account numbers joined with "-", the same key layout
                        // GetAccountsInfo builds.
                        order.OrderId = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Product, 0,
                                                                              order.Product_No + "-" +
                                                                              order.Exch_group_No + "-" +
                                                                              order.Asset_account_No);
                    }
                        );
            }
            else
            {
                // Any other non-empty setting turns synchronous sending off but still falls
                // through to the sort, where all orders share the maximum index.
                SyncSend = false;
            }
            // The second OrderBy becomes the primary key. LINQ's sort is stable, so the descending
            // volume order survives as the tie-break. For example, (id 2, vol 100), (1, 300), (1,
            // 500) become (1, 500), (1, 300), (2, 100). The result is a deferred query, so it is
            // re-evaluated on each enumeration.
            orderInfoRsps = orderInfoRsps.OrderByDescending(o => o.VolumeTotalOriginal).OrderBy(p => p.OrderId);
        }

        /// <summary>
        /// 当前证券可买入的总数
        /// </summary>
        /// <param name="account">账户</param>
        /// <returns></returns>
        public double GetAvailableBuyQmt(AccountItem account)
        {
            // Without an instrument no quantity can be priced, so zero is returned before any rate
            // or funds lookup.
            if (Stockcode == null)
                return 0;
            // The conversion rate is looked up per account, exchange and direction and later
            // multiplies the price. A rate of 1 leaves the price as is.
            double stockQmtRate =
                DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchGroupNo),
                                        Stockcode.ExchangeNo, Dir);
            // Available funds come from Model, so Model must be assigned before calling; the
            // calculation passes this parameter object along.
            double availableAmt = Model.GetAvailableAmt(account, this);
            double? calcPrice = Price; 
            
            // Only batch trades with no positive price estimate one from LastPrice. For example,
            // LastPrice 10 with CommNoLimitPriceRatio 0.02 gives 10.2 for BUY and 10 for TARGET.
            // Any other direction uses the lower formula, giving 9.8.
            if (this.IsCommand && Price <= 0)
            {
                //计算时候的价格
                calcPrice = Dir == Direction.TARGET
                                ? LastPrice
                                : Dir == Direction.BUY
                                      ? (1 + account.CommNoLimitPriceRatio) * LastPrice
                                      : (1 - account.CommNoLimitPriceRatio) * LastPrice;
                // Instrument types 21 to 49 skip the limit clamp, except type 27, which is
                // clamped. Clamping reads RealTimeData, so it must be set in that case.
                if (this.Stockcode == null ||
                    !(this.Stockcode.StockType >= 21 && this.Stockcode.StockType <= 49 && Stockcode.StockType != 27))
                {
                    if (this.Dir == Direction.BUY)
                    {
                        // Caps a buy estimate at the upper limit, so 10.2 against an upper limit
                        // of 10.1 becomes 10.1. A zero limit is treated as absent and leaves the
                        // estimate alone.
                        if (this.RealTimeData.UpperLimitPrice != 0)
                            calcPrice = Math.Min(calcPrice.Value, RealTimeData.UpperLimitPrice);
                    }

                    else if (this.Dir == Direction.SELL)
                    {
                        // Floors a sell estimate at the lower limit, so 9.8 against a lower limit
                        // of 9.9 becomes 9.9. A zero limit is skipped.
                        if (this.RealTimeData.LowerLimitPrice != 0)
                            calcPrice = Math.Max(calcPrice.Value, RealTimeData.LowerLimitPrice);
                    }
                }
            }
            // The price is scaled by the account's rate before dividing. For example, 100000
            // available at 10.2 with rate 1 and lot 100 gives 9803.9 shares, rounded down to 9800.
            return GetAvailableBuyQmt(availableAmt, calcPrice.Value * stockQmtRate, MinUnit);
        }

        /// <summary>
        /// 当前证券可买入的总数
        /// </summary>
        /// <param name="available">可用资金</param>
        /// <param name="calcPrice">交易价格</param>
        /// <param name="qtyMinUnit">最小交易单位（计算时用该值）</param>
        /// <returns 当前证券可买入总数></returns>
        public double GetAvailableBuyQmt(double available, double calcPrice, double qtyMinUnit)
        {
            // Divides funds by price and rounds down to a whole number of lots, so the result
            // never exceeds what the funds cover at that price.
            double availableAmt = 0;
            double price = calcPrice;
            //可买数量计算不依赖通道（被动合并交易）
            if (price != 0 && qtyMinUnit != 0)
            {
                availableAmt = available / price;
                availableAmt = Math.Floor(availableAmt / qtyMinUnit) * qtyMinUnit;
            }
            else if (price != 0 && qtyMinUnit == 0)
            {
                // A zero lot size falls back to 100. For example, 5000 at price 3 gives 1666.7,
                // rounded down to 1600.
                qtyMinUnit = 100;
                availableAmt = available / price;
                availableAmt = Math.Floor(availableAmt / qtyMinUnit) * qtyMinUnit;
            }
            else
            {
                // A zero price yields zero and only writes a debug log, rather than dividing by
                // zero.
                availableAmt = 0;
                LogHelper.Logger.Debug("价格：" + price + ",qtyMinUnit:" + qtyMinUnit);
            }

            return availableAmt;
        }

        /// <summary>
        /// 香港股权折算比例
        /// </summary>
        public double GetRateByDirction(AccountItem account, int direction)
        {
            // Non-Hong Kong trades always use rate 1. When IsHK is set, Stockcode must be non-null
            // because its exchange is part of the lookup.
            double stockQmtRate = 1;
            if (this.IsHK)
            {
                stockQmtRate =
                    DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchGroupNo),
                                            Stockcode.ExchangeNo, direction);
            }
            return stockQmtRate;
        }

        /// <summary>
        /// 设置指定券商账户
        /// </summary>
        /// <param name="accounts">默认账户</param>
        /// <returns>分拆弹窗名称数组</returns>
        public string[] SetSqrAccountsInfo(IEnumerable<AccountItem> accounts, int dir)
        {
            #region EH40109 拆单分券商
            // The general broker-split config is the default. With the index-split option on, BUY,
            // SELL and TARGET swap in their own config strings, and TARGET picks one by
            // TargetType. Any other direction keeps the general string.
            string configAccountStr = ConfigCenter.Instance.GetAccountDiviConfigStr();
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.User, "IsIndexSplit"))
            {
                switch (dir)
                {
                    case Direction.BUY:
                        configAccountStr = ConfigCenter.Instance.GetAccountBuyDiviConfigStr();
                        break;
                    case Direction.SELL:
                        configAccountStr = ConfigCenter.Instance.GetAccountSellDiviConfigStr();
                        break;
                    case Direction.TARGET:
                        if(this.TargetType == TargetType.BUYLESS)
                            configAccountStr = ConfigCenter.Instance.GetAccountTargetBuyDiviConfigStr();
                        else if (this.TargetType == TargetType.SELLMORE)
                            configAccountStr = ConfigCenter.Instance.GetAccountTargetSellDiviConfigStr();
                        else
                            configAccountStr = ConfigCenter.Instance.GetAccountTargetDiviConfigStr();
                        break;
                }
            }
            #endregion
            // Groups accounts by product number string, each paired with its split sequence
            // number.
            Dictionary<string, List<Tuple<AccountItem, int>>> dic = new Dictionary<string, List<Tuple<AccountItem, int>>>();

            if (configAccountStr != null && !string.IsNullOrEmpty(configAccountStr))
            {
                // Entries are separated by "/", and each has at least five "-" separated fields:
                // product, exchange group, asset account, broker and sequence. Entries with fewer
                // fields are skipped.
                string[] groupAccountInfo = configAccountStr.Split('/');
                if (groupAccountInfo.Length > 0)
                {
                    foreach (var groupString in groupAccountInfo)
                    {
                        var accountInfo = groupString.Split('-').ToArray();
                        if (accountInfo != null && accountInfo.Length >= 5)
                        {
                            string pd_no = accountInfo[0]; string broker_no = accountInfo[3];
                            string exch_group_no = accountInfo[1]; string acco_no = accountInfo[2];
                            string order = accountInfo[4];
                            // A blank sequence becomes 99999, the "no order" marker used below. A
                            // non-numeric sequence makes int.Parse throw, and the exception leaves
                            // this method.
                            int sqr = string.IsNullOrWhiteSpace(order) ? 99999 : (int.Parse(order));
                            // Matches all three numbers as strings against the passed accounts.
                            // Config entries for accounts not passed in are dropped, and repeated
                            // entries for one account are each added.
                            var account = accounts.FirstOrDefault(o => (o.PdNo.ToString() != pd_no) ? false : (o.ExchGroupNo.ToString() != exch_group_no) ? false : (o.AssetAccoNo.ToString() == acco_no));
                            if (account != null)
                            {
                                if (!dic.ContainsKey(pd_no))
                                {
                                    dic.Add(pd_no, new List<Tuple<AccountItem, int>>());
                                }
                                dic[pd_no].Add(new Tuple<AccountItem, int>(account, sqr));
                            }
                        }
                    }
                }
            }

            // Every passed account missing from its product's list, selected or not, is appended
            // with 99999. After this loop each account appears at least once.
            if (accounts != null && accounts.Count() > 0)
            {
                foreach (var account in accounts)
                {
                    if (!dic.ContainsKey(account.PdNo.ToString()))
                    {
                        dic.Add(account.PdNo.ToString(), new List<Tuple<AccountItem, int>>());
                    }
                    if (dic.ContainsKey(account.PdNo.ToString()))
                    {
                        // Skips accounts already placed from the config, so their configured
                        // sequence is kept instead of being overwritten.
                        if (dic[account.PdNo.ToString()].Exists(o => o.Item1.AssetAccoNo == account.AssetAccoNo && o.Item1.ExchGroupNo == account.ExchGroupNo))
                        {
                            continue;
                        }

                    }

                    var sqr = 99999;
                    dic[account.PdNo.ToString()].Add(new Tuple<AccountItem, int>(account, sqr));
                }
            }

            List<string> res = new List<string>();
            Dictionary<string, AccountItem[]> sqrAcco = new Dictionary<string, AccountItem[]>();

            if (dic != null && dic.Count > 0)
            {
                foreach (var item in dic)
                {
                    // Sorts each product's accounts by ascending sequence, so 1 comes before 2 and
                    // the 99999 entries come last.
                    var orderdAccounts = item.Value.OrderBy(o => o.Item2);
                    if (orderdAccounts != null && orderdAccounts.Count() > 0)
                    {
                        // Selected accounts with a real sequence form the split list for the
                        // product; both 99999 and 9999 count as "no order". For example, config
                        // "1-2-3-B-2/1-2-4-C-1" with selected asset accounts 3, 4 and 5 of product
                        // 1 gives SqrAcco["1"] = [4, 3].
                        var arr = (from o in orderdAccounts where o.Item1.IsSelect where o.Item2 != 99999 && o.Item2 != 9999 select o.Item1).ToArray();
                        if (arr != null && arr.Length > 0)
                        {
                            sqrAcco.Add(item.Key, arr);
                        }
                        // Selected accounts without a sequence are reported by display name. In
                        // the example above only account 5's name is returned.
                        var unSplitAccounts = (from o in orderdAccounts where o.Item1.IsSelect where (o.Item2 == 99999 || o.Item2 == 9999) select o.Item1).ToArray();
                        if (unSplitAccounts != null && unSplitAccounts.Length > 0)
                        {
                            foreach (var account in unSplitAccounts)
                            {
                                res.Add(account.ProductName + "-" + account.ExchGroupName + "-" + account.AssetAccountName);
                            }
                        }
                    }
                }
            }

            // SqrAcco is replaced on every call. Products with no sequenced selected account are
            // absent from it, not present with an empty array.
            this.SqrAcco = sqrAcco;
            dic = null;
            // Distinct removes repeated names, for example when an account appears more than once
            // in the config.
            return res.Distinct().ToArray();
        }

        /// <summary>
        /// 获取未分拆的账户信息
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        public List<AccountItem> CheckUnSqrAccountsInfo(IEnumerable<AccountItem> accounts, int dir)
        {
            //按产品分类
            #region EH39242 算法交易弹窗增加 拆单分券商
            string configAccountStr = ConfigCenter.Instance.GetConfigBool(ConfigType.User, "IsIndexSplit") ? string.Empty : ConfigCenter.Instance.GetAccountDiviConfigStr();
            // With the index-split option on, the string starts empty and is replaced for BUY,
            // SELL and TARGET. For any other direction it stays empty, so nothing is parsed and
            // every selected account is returned as unsplit.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.User, "IsIndexSplit"))
            {
                switch (dir)
                {
                    case Direction.BUY:
                        configAccountStr = ConfigCenter.Instance.GetAccountBuyDiviConfigStr();
                        break;
                    case Direction.SELL:
                        configAccountStr = ConfigCenter.Instance.GetAccountSellDiviConfigStr();
                        break;
                    case Direction.TARGET:
                        if (this.TargetType == TargetType.BUYLESS)
                            configAccountStr = ConfigCenter.Instance.GetAccountTargetBuyDiviConfigStr();
                        else if (this.TargetType == TargetType.SELLMORE)
                            configAccountStr = ConfigCenter.Instance.GetAccountTargetSellDiviConfigStr();
                        else
                            configAccountStr = ConfigCenter.Instance.GetAccountTargetDiviConfigStr();
                        break;
                }
            }
            #endregion
            // Parses the config exactly as SetSqrAccountsInfo does, but leaves SqrAcco untouched
            // and returns account objects rather than names.
            Dictionary<string, List<Tuple<AccountItem, int>>> dic = new Dictionary<string, List<Tuple<AccountItem, int>>>();

            if (!string.IsNullOrEmpty(configAccountStr))
            {
                string[] groupAccountInfo = configAccountStr.Split('/');
                if (groupAccountInfo.Length > 0)
                {
                    foreach (var groupString in groupAccountInfo)
                    {
                        var accountInfo = groupString.Split('-').ToArray();
                        if (accountInfo != null && accountInfo.Length >= 5)
                        {
                            string pd_no = accountInfo[0]; string broker_no = accountInfo[3];
                            string exch_group_no = accountInfo[1]; string acco_no = accountInfo[2];
                            string order = accountInfo[4];
                            // A blank sequence becomes 99999. A non-numeric one makes int.Parse
                            // throw out of the method.
                            int sqr = string.IsNullOrWhiteSpace(order) ? 99999 : (int.Parse(order));
                            var account = accounts.FirstOrDefault(o => (o.PdNo.ToString() != pd_no) ? false : (o.ExchGroupNo.ToString() != exch_group_no) ? false : (o.AssetAccoNo.ToString() == acco_no));
                            if (account != null)
                            {
                                if (!dic.ContainsKey(pd_no))
                                {
                                    dic.Add(pd_no, new List<Tuple<AccountItem, int>>());
                                }
                                dic[pd_no].Add(new Tuple<AccountItem, int>(account, sqr));
                            }
                        }
                    }
                }
            }

            List<AccountItem> res = new List<AccountItem>();
            // Only selected accounts are classified; unselected ones never appear in the result.
            var selectedAccount = accounts.Where(o => o.IsSelect == true);
            if (selectedAccount != null && selectedAccount.Count() > 0)
            {
                foreach (var account in selectedAccount)
                {
                    // A product with no config entry means all of its selected accounts are
                    // unsplit.
                    if (!dic.ContainsKey(account.PdNo.ToString()))
                    {
                        res.Add(account);
                        continue;
                    }
                    // An account absent from its product's config list is unsplit.
                    if (!dic[account.PdNo.ToString()].Exists(o => o.Item1.AssetAccoNo == account.AssetAccoNo && o.Item1.ExchGroupNo == account.ExchGroupNo))
                    {
                        res.Add(account);
                        continue;
                    }
                    else
                    {
                        // A listed account is unsplit only when its sequence is 99999. Here 9999
                        // counts as a real sequence, so such an account is not returned. With
                        // repeated entries, the first one's sequence decides.
                        var acco = dic[account.PdNo.ToString()].FirstOrDefault(o => o.Item1.AssetAccoNo == account.AssetAccoNo && o.Item1.ExchGroupNo == account.ExchGroupNo);
                        if (acco != null && acco.Item2 == 99999)
                        {
                            res.Add(account);
                            continue;
                        }
                    }
                }
            }
            return res;
        }
    }
}
