/*
 * Splits one order into price levels and builds the orders for each level. SetStockCode reads the
 * latest quote to set the price decimals and tick. CalcPrice then fills MinPrice and MaxPrice from
 * the first bid or ask and nine ticks beyond it, bounded by the limit-up or limit-down price and
 * by the limit price and direction passed through UpdateLimtPrice and SetDir.
 * GenerationMulitSplitOrder walks the selected accounts and calls GenerationSplitOrder. That
 * method turns the price range and StepPrice into a level count, shares each account's quantity
 * across the levels, and caps each order with GetMaxQty. The ref parameters sendID and
 * totalOrderQty carry running counters across every call.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public class SplitLevelsOrderParamViewModel : LDViewModelBase
    {
        #region 订单分档相关数据
        /// <summary>
        /// Set only by SetStockCode; while it is null, CalcPrice returns at once and leaves the
        /// prices as they are.
        /// </summary>
        private CodeInfo StockCode;
        /// <summary>
        /// 是否显示拆单分档参数控件
        /// </summary>
        bool _isShowSplitLevelsParam;
        public bool IsShowSplitLevelsParam
        {
            get { return _isShowSplitLevelsParam; }
            set
            {
                // Hiding the panel also switches splitting off, so a hidden panel cannot leave
                // splitting switched on.
                if (!value) IsDoSplitLevelsOrder = false;
                SetProperty(ref _isShowSplitLevelsParam, value);
            }
        }
        /// <summary>
        /// 订单是否进行拆分
        /// </summary>
        bool _isDoSplitLevelsOrder;
        public bool IsDoSplitLevelsOrder
        {
            get { return _isDoSplitLevelsOrder; }
            set
            {
                SetProperty(ref _isDoSplitLevelsOrder, value);
            }
        }

        private ObservableCollection<OrderPriceTypeInfo> _SplitPriceTypeList = new ObservableCollection<OrderPriceTypeInfo>();
        /// <summary>
        /// 批量拆单价格类型
        /// </summary>
        public ObservableCollection<OrderPriceTypeInfo> SplitPriceTypeList
        {
            get { return _SplitPriceTypeList; }
            set
            {
                SetProperty(ref _SplitPriceTypeList, value);
            }
        }

        OrderPriceTypeInfo _SplitPriceType;
        public OrderPriceTypeInfo SplitPriceType
        {
            get { return _SplitPriceType; }
            set
            {
                SetProperty(ref _SplitPriceType, value);
                // Each change of price type rebuilds the price range from the latest quote.
                CalcPrice();
            }
        }

        ICommand _upDownCommand;
        public ICommand UpDownCommand
        {
            get
            {
                if (_upDownCommand == null)
                    _upDownCommand = new DelegateCommand(DoUpDownChange);
                return _upDownCommand;
            }
        }

        /// <summary>
        /// Cycles 上 to 下 to 上下 and back to 上; any other value resets the mode to 上.
        /// </summary>
        void DoUpDownChange(object obj)
        {
            if (UpDownStr == "上")
                UpDownStr = "下";
            else if (UpDownStr == "下")
                UpDownStr = "上下";
            else
                UpDownStr = "上";
        }

        private string _upDownStr = "上";
        /// <summary>
        /// 分档模式
        /// </summary>
        public string UpDownStr
        {
            get { return _upDownStr; }
            set
            {
                SetProperty(ref _upDownStr, value);
            }
        }

        private int _levels = 5;
        /// <summary>
        /// 分档档数
        /// </summary>
        public int Levels
        {
            get { return _levels; }
            set
            {
                SetProperty(ref _levels, value);
            }
        }
        /// <summary>
        /// True only while CalcPrice assigns the range, so the setters skip their Min/Max cross
        /// check and the two ends can be set in either order.
        /// </summary>
        bool _isAuto;
        double _maxprice;
        /// <summary>
        /// 最高价
        /// </summary>
        public double MaxPrice
        {
            get { return _maxprice; }
            set
            {
                // A limit price above 1e-6 bounds the value: direction 1 caps it at the limit and
                // direction 2 raises it to the limit. For example, direction 1 with limit 10.00
                // turns 10.05 into 10.00.
                if (_limitPrice > 0.000001)
                {
                    if (_orderDir == 1)
                    {
                        if (value > _limitPrice)
                            value = _limitPrice;
                    }
                    else if (_orderDir == 2)
                    {
                        if (value < _limitPrice)
                            value = _limitPrice;
                    }
                }
                // For manual edits, MaxPrice cannot drop below MinPrice; this check runs after the
                // limit clamp, so it wins if the two disagree.
                if (!_isAuto && value < MinPrice)
                    value = MinPrice;
                SetProperty(ref _maxprice, value);
            }
        }
        double _minprice;
        /// <summary>
        /// 最低价
        /// </summary>
        public double MinPrice
        {
            get { return _minprice; }
            set
            {
                if (_limitPrice > 0.000001)
                {
                    if (_orderDir == 1)
                    {
                        if (value > _limitPrice)
                            value = _limitPrice;
                    }
                    else if (_orderDir == 2)
                    {
                        if (value < _limitPrice)
                            value = _limitPrice;
                    }
                }
                // Mirror of the MaxPrice rule: outside CalcPrice, MinPrice is pulled down to
                // MaxPrice rather than left above it.
                if (!_isAuto && value > MaxPrice)
                    value = MaxPrice;
                SetProperty(ref _minprice, value);
            }
        }
        /// <summary>
        /// Gap between levels, used by GetLevels and by the price stepping in GenerationSplitOrder.
        /// CalcPrice builds its range from PriceStepValue instead, and SetStockCode sets both to
        /// the same tick.
        /// </summary>
        private double _stepPrice = 0.01;
        /// <summary>
        /// 价格梯度
        /// </summary>
        public double StepPrice
        {
            get { return _stepPrice; }
            set
            {
                SetProperty(ref _stepPrice, value);
            }
        }

        private double priceStepValue = 0.01;
        /// <summary>
        /// 最小价格梯度
        /// </summary>
        public double PriceStepValue
        {
            get { return priceStepValue; }
            set
            {
                SetProperty(ref priceStepValue, value);
            }
        }

        private int priceDecimal = 3;
        /// <summary>
        /// 价格小数位数
        /// </summary>
        public int PriceDecimal
        {
            get { return priceDecimal; }
            set
            {
                SetProperty(ref priceDecimal, value);
            }
        }

        public double OrderAmt { get; set; }
        /// <summary>
        /// 总委托数量
        /// </summary>
        public long TotalOrderQty { get; set; }
        /// <summary>
        /// 设置证券
        /// </summary>
        /// <param name="code"></param>
        public void SetStockCode(CodeInfo code)
        {
            // A null code is ignored and the previous security stays in effect.
            if (code == null) return;
            StockCode = code;
            QuotationData data = DC.QuotationDC.Instance.GetLastQuotationData(StockCode.CodeNo, 5000);
            // Without a quote, the method returns before the decimals and tick are updated, and
            // CalcPrice is not run.
            if (data == null) return;
            StockRealTime stockQuot = new StockRealTime();
            stockQuot.UpdateQuotation(data.stockData, StockCode);
            PriceDecimal = stockQuot.PriceDecimal;
            // For exchanges 3 and 4, the tick comes from the row whose [begin_price, end_price)
            // range holds the last price and whose stock_type matches; with no matching row, the
            // tick falls back to 0.001.
            if (StockCode.ExchangeNo == 3 || StockCode.ExchangeNo == 4)
            {
                HKMinimumPriceModel hkmin = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o =>
                    o.begin_price <= stockQuot.LastPrice && stockQuot.LastPrice < o.end_price &&
                    StockCode.StockType == o.stock_type);
                if (hkmin != null)
                {
                    StepPrice = PriceStepValue = hkmin.step_price;
                }
                else
                {
                    StepPrice = PriceStepValue = 0.001;
                }
            }
            else
            {
                // Other exchanges derive the tick from the number of price decimals.
                StepPrice = PriceStepValue = ContractCodeCenter.GetStockStep(PriceDecimal);
            }
            // Rebuilds the range, since the tick may have changed.
            CalcPrice();
        }
        void CalcPrice()
        {
            // Both a security and a price type are needed; otherwise the current range stays
            // untouched.
            if (StockCode == null || SplitPriceType == null) return;
            QuotationData data = DC.QuotationDC.Instance.GetLastQuotationData(StockCode.CodeNo, 5000);
            if (data == null) return;
            // Raised only after the quote is found, so an early return cannot leave it set.
            _isAuto = true;
            StockRealTime stockQuot = new StockRealTime();
            stockQuot.UpdateQuotation(data.stockData, StockCode);
            if (SplitPriceType.Price_type == 1)
            {
                // With no bid, both ends sit at the last price, which gives a single level.
                // Otherwise, with bid 10.00 and tick 0.01, Max is 10.00 and Min is 9.91, raised to
                // the lower limit (for example 9.95) if Min falls below it.
                if (stockQuot.BuyPrice1 < 0.000001)
                    MaxPrice = MinPrice = stockQuot.LastPrice;
                else
                {
                    MaxPrice = stockQuot.BuyPrice1;
                    MinPrice = stockQuot.BuyPrice1 - PriceStepValue * 9;
                    if (stockQuot.LowerLimitPrice > 0.000001)
                    {
                        if (MinPrice < stockQuot.LowerLimitPrice)
                            MinPrice = stockQuot.LowerLimitPrice;
                    }
                }
                #region 限定价格
                // The setters already bound each value on its own. This block applies the limit
                // price bound again to both ends once the range is set.
                if (_orderDir == 1 && _limitPrice > 0.000001)
                {
                    if (MinPrice > _limitPrice)
                        MinPrice = _limitPrice;
                    if (MaxPrice > _limitPrice)
                        MaxPrice = _limitPrice;
                }
                else if (_orderDir == 2 && _limitPrice > 0.000001)
                {
                    if (MaxPrice < _limitPrice)
                        MaxPrice = _limitPrice;
                    if (MinPrice < _limitPrice)
                        MinPrice = _limitPrice;
                }
                #endregion
            }
            else if (SplitPriceType.Price_type == 2)    // 卖
            {
                // For the sell side, the range starts at the first ask and runs up nine ticks. For
                // example, ask 10.00 gives Max 10.09, capped at the upper limit when one is
                // quoted.
                if (stockQuot.SellPrice1 < 0.000001)
                    MaxPrice = MinPrice = stockQuot.LastPrice;
                else
                {
                    MinPrice = stockQuot.SellPrice1;
                    MaxPrice = stockQuot.SellPrice1 + PriceStepValue * 9;
                    if (stockQuot.UpperLimitPrice > 0.000001)
                    {
                        if (MaxPrice > stockQuot.UpperLimitPrice)
                            MaxPrice = stockQuot.UpperLimitPrice;
                    }
                }
            }
            // Cleared so later manual edits get the Min/Max cross check again.
            _isAuto = false;
        }
        /// <summary>
        /// 多账户分档拆单
        /// </summary>
        /// <param name="totalOrderQty"></param>
        /// <param name="sendID"></param>
        /// <param name="batchNo"></param>
        /// <param name="accounts"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public List<OrderInfo> GenerationMulitSplitOrder(ref long totalOrderQty, ref int sendID, int batchNo, List<AccountItem> accounts, CalcParam calcParam)
        {
            List<OrderInfo> lstOrder = new List<OrderInfo>();
            foreach (AccountItem item in accounts)
            {
                // Only selected accounts count; a null CalcOrderQty is treated as 0, so such
                // accounts are skipped.
                if (item.IsSelect && (item.CalcOrderQty ?? 0) > 0)
                {
                    List<OrderInfo> lstAccupute = GenerationSplitOrder(ref totalOrderQty, ref sendID, batchNo, item,
                        calcParam, (item.CalcOrderQty ?? 0), false);
                    lstOrder.AddRange(lstAccupute);
                    // With the special-quantity strategy, direction 2 and a positive OtherExchQty,
                    // a second split is built for the other exchange under a new cross-market
                    // batch number. sendID and totalOrderQty keep counting through both calls.
                    if (calcParam.QtyTypeInfo.Qty_type == (int)OrderQtyTypeEnum.SpecialQuantity && item.Direction == 2 && item.OtherExchQty > 0)
                    {
                        List<OrderInfo> lstAccupute2 = GenerationSplitOrder(ref totalOrderQty, ref sendID, DC.CommomDC.Ins.GetBizBatchNo(BizNoType.Cross_market), item,
                            calcParam, (long)item.OtherExchQty, true);
                        lstOrder.AddRange(lstAccupute2);
                    }
                }
            }
            return lstOrder;
        }
        /// <summary>
        /// 获得分档次数
        /// </summary>
        /// <returns></returns>
        private int GetLevels()
        {
            // Counts the prices from Min to Max inclusive at StepPrice, and the 1e-6 absorbs
            // floating error. For example, Max 10.09, Min 10.00 and step 0.01 give 0.09/0.01 ≈
            // 8.9999999, which truncates to 9 after the offset, so there are 10 levels.
            return 1 + (int)((MaxPrice - MinPrice) / StepPrice + 0.000001);
        }
        /// <summary>
        /// 生成订单
        /// </summary>
        /// <param name="totalOrderQty"></param>
        /// <param name="sendID"></param>
        /// <param name="batchNo"></param>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <param name="calcQty"></param>
        /// <returns></returns>
        public List<OrderInfo> GenerationSplitOrder(ref long totalOrderQty, ref int sendID, int batchNo, AccountItem account,
            CalcParam calcParam, long calcQty, bool isOtherExch)
        {
            List<OrderInfo> lstOrder = new List<OrderInfo>();
            int minUnit = calcParam.Stockcode.MinUnit;
            // The sign of the quantity is dropped; direction comes from the account.
            long calcOrderQty = Math.Abs(calcQty);
            int levels = GetLevels();
            // For price types other than 2, the first level is at the low end and prices climb.
            // Type 2 starts at the high end and descends. For example, 10 levels with Max 10.09
            // and step 0.01 start at 10.00.
            double price = MaxPrice - (levels - 1) * StepPrice;
            if (SplitPriceType.Price_type == 2)
                price = MinPrice + (levels - 1) * StepPrice;
            int maxQty = GetMaxQty(calcParam);
            // A non-positive cap produces an empty list, and sendID and totalOrderQty are left
            // unchanged.
            if (maxQty <= 0)
            {
                //日志
                LogHelper.Logger.Error("证券最大数量有误！最大数量：" + maxQty);
                return new List<OrderInfo>();
            }
            do
            {
                // The remaining quantity is divided by the remaining levels and rounded down to a
                // MinUnit multiple, so any remainder moves to later levels. For example, 1000 over
                // 3 levels with MinUnit 100 gives 300, then 700/2→300, then 400.
                long orderQty = calcOrderQty / levels / minUnit * minUnit;
                // Below MinQty the level gets 0. The inner loop still runs once, so that level
                // yields an order with zero volume.
                if (orderQty < calcParam.Stockcode.MinQty)
                    orderQty = 0;
                // Splits one level into orders no larger than maxQty; the first order takes the
                // remainder. For example, 2500 with maxQty 1000 gives 500, then 1000, then 1000.
                do
                {
                    sendID++;
                    OrderInfo orderInfo = new OrderInfo();
                    orderInfo.SendID = sendID;
                    orderInfo.Product_No = account.AccountInfo.ProductNo;
                    orderInfo.Exch_group_No = account.AccountInfo.ExchGroupNo;
                    orderInfo.Asset_account_No = account.AccountInfo.AssetAccoNo;
                    orderInfo.ComboCode = calcParam.ComboCode != null ? calcParam.ComboCode.ComboCode : "";
                    // The other exchange swaps 3 and 4; any other ExchangeNo becomes 3.
                    if (isOtherExch)
                        orderInfo.Exchange_no = calcParam.Stockcode.ExchangeNo == 3 ? 4 : 3;
                    else
                        orderInfo.Exchange_no = calcParam.Stockcode.ExchangeNo;
                    orderInfo.Order_oper_way = calcParam.OrderOperWay;
                    orderInfo.StockCode = calcParam.Stockcode.Code;
                    orderInfo.StockCodeNo = calcParam.Stockcode.CodeNo;
                    orderInfo.Direction = account.Direction;
                    orderInfo.comm_operator = account.CommandOperator;
                    orderInfo.Command_id = account.CommandID;
                    orderInfo.Batch_no = batchNo;
                    if (orderQty == 0)
                        orderInfo.VolumeTotalOriginal = 0;
                    else
                        orderInfo.VolumeTotalOriginal = orderQty % maxQty == 0 ? maxQty : orderQty % maxQty;
                    // Orders flagged IsHK take DeclareType as their price type; all others use the
                    // selected price type.
                    if (calcParam.IsHK)
                        orderInfo.PriceType = calcParam.DeclareType;
                    else
                        orderInfo.PriceType = calcParam.PriceTypeInfo.Price_type;
                    orderInfo.LimitPrice = price;
                    orderInfo.Execution_amt = price * orderInfo.VolumeTotalOriginal;
                    // Share of today's traded amount; 0 when there is no real-time data.
                    orderInfo.MarketRate = calcParam.RealTimeData == null ? 0 : orderInfo.Execution_amt / calcParam.RealTimeData.TodayAmount;
                    orderInfo.Product_Name = account.AccountInfo.ProductName;
                    orderInfo.Exch_Group_Name = account.AccountInfo.ExchGroupName;
                    orderInfo.Asset_Account_Name = account.AccountInfo.AssetAccoName;
                    orderInfo.StockName = calcParam.Stockcode.Name;
                    orderInfo.Acco_concat_info = calcParam.AccoConcatInfo;
                    orderInfo.OrderMsg = "下单中。。。";
                    // Send ID kept as text alongside the numeric SendID.
                    orderInfo.Str_Temp = sendID.ToString();
                    BaseInfo.StockPosiInfo stockPosition = account.StockPositionInfo;
                    string log = string.Format(
                    "多账户普通交易订单分档拆单，账户：{0}，净值:{1},持仓数量{2},数量策略：{3},数量参数：{4}{5} ,订单数量{6},最新价{7},订单价格{8} ,可用金额{9},分配方式:{10},证券代码：{11},订单方向：{12},申报类型：{13}",
                    account.AccountInfo.ToString(), account.AccountInfo.NAV,
                    stockPosition == null ? 0 : stockPosition.OrderAvailableQty
                    , calcParam.QtyTypeInfo.Name_type, calcParam.Volume, calcParam.VolumeUnit,
                    account.CalcOrderQty,
                    calcParam.LastPrice, orderInfo.LimitPrice, account.AccountInfo.Available,
                    calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type,
                    calcParam.Stockcode.Code, calcParam.DirName, calcParam.PriceTypeInfo == null ? 0 : calcParam.PriceTypeInfo.Price_type);
                    LogHelper.Logger.Debug(log);
                    // Running total shared with the caller through ref, so it spans every account
                    // and exchange.
                    totalOrderQty += orderInfo.VolumeTotalOriginal;
                    lstOrder.Add(orderInfo);
                    // Both counters shrink by the same amount, so the next level's share is
                    // computed from what is still unassigned.
                    calcOrderQty -= orderInfo.VolumeTotalOriginal;
                    orderQty -= orderInfo.VolumeTotalOriginal;
                } while (orderQty > 0);
                levels--;
                // Moves one step toward the other end, rounded to PriceDecimal so repeated
                // additions do not drift.
                if (SplitPriceType.Price_type == 2)
                    price = Math.Round(price - StepPrice, PriceDecimal);
                else
                    price = Math.Round(price + StepPrice, PriceDecimal);
            } while (levels > 0);
            // Sorted highest price first, whatever the order in which the levels were built.
            return lstOrder.OrderByDescending(o => o.LimitPrice).ToList();
        }
        /// <summary>
        /// 获得某证券的最大委托数量
        /// </summary>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        private int GetMaxQty(CalcParam calcParam)
        {
            // With no security, the cap is 1,000,000.
            if (calcParam.Stockcode == null) return 1000000;
            // Exchanges numbered above HKB get no cap, so each level becomes one order.
            if (calcParam.Stockcode.ExchangeNo > (int)ExchangeEumType.HKB)//特殊处理港股通
                return int.MaxValue;
            //港股通的数量检查按最低申报数量*3000与证券表中的最大委托数量二者取小
            if (calcParam.Stockcode.IsHK)
            {
                int _maxQty2 = 3000 * calcParam.Stockcode.MinUnit;
                int _maxQty1 = (int)calcParam.Stockcode.MaxQty;
                return Math.Min(_maxQty2, _maxQty1);
            }
            // With no price type, the cap is the security's MaxQty; each cap is cast from the
            // stored value to int.
            if (calcParam.PriceTypeInfo == null) return (int)calcParam.Stockcode.MaxQty;
            // Price type 12 uses the after-market maximum.
            if (calcParam.PriceTypeInfo.Price_type == 12)
                return (int)calcParam.Stockcode.AfterMarketMaxQty;
            if (calcParam.PriceTypeInfo.Price_type == 2 ||
                calcParam.PriceTypeInfo.Price_type == 3 ||
                calcParam.PriceTypeInfo.Price_type == 4 ||
                calcParam.PriceTypeInfo.Price_type == 5 ||
                calcParam.PriceTypeInfo.Price_type == 6 ||
                calcParam.PriceTypeInfo.Price_type == 7)//5档即成剩撤/5档即成剩转/市价即成剩撤/市价即成剩转/最优五档即成剩撤/最优五档即成剩转
                return (int)calcParam.Stockcode.MarketPriceMaxQty;
            return (int)calcParam.Stockcode.MaxQty;
        }
        public void SplitPriceTypeInit()
        {
            // The list is rebuilt with two choices, 1 and 2. The current selection is kept if its
            // Price_type is still present.
            SplitPriceTypeList = new ObservableCollection<OrderPriceTypeInfo>();
            SplitPriceTypeList.Add(new OrderPriceTypeInfo("买十档", 1));
            SplitPriceTypeList.Add(new OrderPriceTypeInfo("卖十档", 2));
            int tmpid = SplitPriceType == null ? 0 : SplitPriceType.Price_type;
            // On first use there is no selection, so the id is 0, no choice matches, and type 1 is
            // chosen. Each assignment also runs CalcPrice, which returns early until a security is
            // set.
            SplitPriceType = SplitPriceTypeList.FirstOrDefault(o => o.Price_type == tmpid);
            if (SplitPriceType == null)
                SplitPriceType = SplitPriceTypeList.FirstOrDefault(o => o.Price_type == 1);
        }

        /// <summary>
        /// 1 or 2 turns on the direction bound in the setters and CalcPrice; the default 0 applies
        /// no bound.
        /// </summary>
        int _orderDir;
        /// <summary>
        /// Values at or below 1e-6, including the default 0, mean no limit price bound.
        /// </summary>
        double _limitPrice;
        /// <summary>
        /// Recomputes the range so the new direction's bound applies at once.
        /// </summary>
        public void SetDir(int dir)
        {
            _orderDir = dir;
            CalcPrice();
        }
        /// <summary>
        /// 根据限制价格修改订单分档界面上价格上下限
        /// </summary>
        /// <param name="limitPrice"></param>
        /// <param name="code"></param>
        public void UpdateLimtPrice(double limitPrice, CodeInfo code)
        {
            // Stored first, so the CalcPrice run inside SetStockCode already sees the new limit.
            _limitPrice = limitPrice;
            SetStockCode(code);
            // Needed when SetStockCode returns early on a null code or a missing quote: the new
            // limit is still applied to the previous security.
            CalcPrice();
        }
        #endregion
        public SplitLevelsOrderParamViewModel()
        {
            // Taken from SystemConfig; a false value also clears IsDoSplitLevelsOrder through the
            // setter.
            IsShowSplitLevelsParam = SystemConfig.IsShowSplitLevelsParam;
            SplitPriceTypeInit();
        }
    }
}
