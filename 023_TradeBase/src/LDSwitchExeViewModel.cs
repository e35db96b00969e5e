/*
 * Turns the command ids held in SwitchSelectedDataCenter into OrderInfo lists, as a Prism view
 * model built on SwitchOrderBaseViewModel. Volume is a percentage of each command's total or
 * remaining quantity. The resulting quantity is adjusted for lot size and sellable position,
 * priced from the latest quote plus an offset, and split into items no larger than the per-order
 * maximum. Shortcut values and the ratio and offset modes are read from ConfigCenter under
 * _configType at construction and again after the parameter dialog closes with true; UnInit writes
 * two of them back. Selection-change events for this client type reset the strategy start time.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public class LDSwitchExeViewModel : SwitchOrderBaseViewModel
    {
        /// <summary>
        /// Label text for the first of four shortcut buttons, such as "100%", set by LoadConfig
        /// from the same key that SetKJCommand reads for argument "1".
        /// </summary>
        private string _quantityButtonInfo_1;
        public string QuantityButtonInfo_1
        {
            get { return _quantityButtonInfo_1; }
            set { SetProperty(ref _quantityButtonInfo_1, value); }
        }

        private string _quantityButtonInfo_2;
        public string QuantityButtonInfo_2
        {
            get { return _quantityButtonInfo_2; }
            set { SetProperty(ref _quantityButtonInfo_2, value); }
        }

        private string _quantityButtonInfo_3;
        public string QuantityButtonInfo_3
        {
            get { return _quantityButtonInfo_3; }
            set { SetProperty(ref _quantityButtonInfo_3, value); }
        }

        private string _quantityButtonInfo_4;
        public string QuantityButtonInfo_4
        {
            get { return _quantityButtonInfo_4; }
            set { SetProperty(ref _quantityButtonInfo_4, value); }
        }

        /// <summary>
        /// Percentage applied to each command's quantity; CreateOrderInfoList divides it by 100, so
        /// 50 means half.
        /// </summary>
        private double _volume;
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }

        /// <summary>
        /// LoadConfig sets this and By_RemainRatio to opposite values. The total ratio is applied
        /// to CommandQty and capped at the remaining quantity.
        /// </summary>
        private bool _byTotalRatio;
        public bool By_TotalRatio
        {
            get { return _byTotalRatio; }
            set { SetProperty(ref _byTotalRatio, value); }
        }

        /// <summary>
        /// When true, the percentage is applied to the computed remaining quantity instead of the
        /// command total; it takes precedence over By_TotalRatio in CreateOrderInfoList.
        /// </summary>
        private bool _byRemainRatio;
        public bool By_RemainRatio
        {
            get { return _byRemainRatio; }
            set { SetProperty(ref _byRemainRatio, value); }
        }

        /// <summary>
        /// Only loaded from and saved to the "isLockorderway" config key here; nothing else in this
        /// class reads it.
        /// </summary>
        private bool _isLockOrderWay;
        public bool IsLockOrderWay
        {
            get { return _isLockOrderWay; }
            set { SetProperty(ref _isLockOrderWay, value); }
        }

        public LDSwitchExeViewModel(ClientType clientType)
            : base(clientType)
        {
            // Runs after the base constructor so that _configType is already set before the config
            // keys are read.
            LoadConfig();
        }

        private void LoadConfig()
        {
            // The double is concatenated with "%", so a stored 33 yields the label "33%"; 100, 50,
            // 33 and 25 are used when a key is absent.
            QuantityButtonInfo_1 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value1", 100) + "%";
            QuantityButtonInfo_2 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value2", 50) + "%";
            QuantityButtonInfo_3 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value3", 33) + "%";
            QuantityButtonInfo_4 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value4", 25) + "%";
            // The two offset modes are kept mutually exclusive: percentage mode is simply the
            // inverse of the stored absolute flag.
            ByAbsoluteValue = ConfigCenter.Instance.GetConfigBool(_configType, "offset_way", true);
            ByPercentage = !ByAbsoluteValue;
            By_TotalRatio = ConfigCenter.Instance.GetConfigBool(_configType, "IsSelectAll", true);
            By_RemainRatio = !By_TotalRatio;
            IsLockOrderWay = ConfigCenter.Instance.GetConfigBool(_configType, "isLockorderway", false);
        }

        /// <summary>
        /// Persists only the ratio choice and the lock flag. The shortcut values and offset mode
        /// are not written here; they are read from config, which the parameter dialog updates.
        /// </summary>
        public override void UnInit()
        {
            ConfigCenter.Instance.SetConfigBool(_configType, "IsSelectAll", By_TotalRatio);
            ConfigCenter.Instance.SetConfigBool(_configType, "isLockorderway", IsLockOrderWay);
            base.UnInit();
        }

        /// <summary>
        /// The base subscriptions run first, then this view model also listens for selection
        /// changes of the command summary.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Subscribe(DoUpdateBySelected);
        }

        /// <summary>
        /// Mirrors Subscribe so the handler is detached together with the base handlers.
        /// </summary>
        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Unsubscribe(DoUpdateBySelected);
        }

        /// <summary>
        /// Ignores events raised for another client type. Otherwise it clamps the current time of
        /// day into fixed windows and stores it as the strategy start time.
        /// </summary>
        private void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            if (args.ClientType != _clientType)
            {
                return;
            }
            DateTime nowTime = DateTime.Now;
            // The time of day is built with milliseconds and zero days, so it compares directly
            // against the hour-minute spans below.
            TimeSpan nowTimeSpan = new TimeSpan(0, nowTime.Hour, nowTime.Minute, nowTime.Second, nowTime.Millisecond);
            // Example: at 16:10 the start becomes 15:57, at 08:45 it becomes 9:30, and at 12:05 it
            // becomes 13:00. At 10:15:42 the else branch gives 10:15, with seconds dropped.
            if (nowTimeSpan > new TimeSpan(15, 57, 0))
            {
                StrategyParamModel.StartTimeSpan = new TimeSpan(15, 57, 0);
            }
            else if (nowTimeSpan < new TimeSpan(9, 30, 0))
            {
                StrategyParamModel.StartTimeSpan = new TimeSpan(9, 30, 0);
            }
            else if (nowTimeSpan > new TimeSpan(11, 30, 0) && nowTimeSpan < new TimeSpan(13, 0, 0))
            {
                StrategyParamModel.StartTimeSpan = new TimeSpan(13, 0, 0);
            }
            else
            {
                StrategyParamModel.StartTimeSpan = new TimeSpan(nowTime.Hour, nowTime.Minute, 0);
            }
        }

        /// <summary>
        /// A Volume below 0.000001, including zero and negatives, stops with an alert before the
        /// base checks run.
        /// </summary>
        protected override bool CheckData()
        {
            if (Volume < 0.000001)
            {
                Alert("请输入数量参数！");
                return false;
            }
            return base.CheckData();
        }

        /// <summary>
        /// For each selected command id, this skips commands the current operator does not execute,
        /// status "7" commands, commands without code info, and commands against the chosen buy or
        /// sell filter. It then computes a quantity and prices, and appends one or more OrderInfo
        /// items.
        /// </summary>
        protected override List<OrderInfo> CreateOrderInfoList(bool isPreOrder)
        {
            List<OrderInfo> retOrderInfoList = new List<OrderInfo>();
            List<ulong> commandList = SwitchSelectedDataCenter.GetInstance().GetCommandData(_clientType);
            LogHelper.Logger.Debug("调仓指令交易计算 " + commandList.Count + "_" + StrategyParamModel.IsArithmeticTrade.ToString() + "_" + isPreOrder.ToString());
            // The operation-way string is picked from four base fields by two flags: arithmetic
            // trade versus plain order, and pre-order versus real order. The same value goes on
            // every item.
            string itemOper_way = "";
            if (StrategyParamModel.IsArithmeticTrade)
            {
                if (isPreOrder)
                {
                    itemOper_way = _preStrategyOperWay;
                }
                else
                {
                    itemOper_way = _strategyOperWay;
                }
            }
            else
            {
                if (isPreOrder)
                {
                    itemOper_way = _preOrderOperWay;
                }
                else
                {
                    itemOper_way = _orderOperWay;
                }
            }
            // An empty selection is only logged; the loop below then produces an empty list.
            if (commandList.Count() == 0)
            {
                LogHelper.Logger.Error("commandList列表数量为0。");
            }
            foreach (var commId in commandList)
            {
                //根据Id匹配列表中的指令
                var commData = DC.CommandDC.Secu.FastFindFirst(commId);
                if (commData.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    LogHelper.Logger.Error("commId为" + commId + ",非指令执行人操作");
                    continue;
                }
                if (commData.CommandStatus == "7")
                {
                    LogHelper.Logger.Error("commId为" + commId + ",暂停的指令不下达");
                    continue;
                }
                if (commData.Code == null || commData.Code.CodeInfo == null)
                {
                    LogHelper.Logger.Error("commId为" + commId + "，commData.Code为空");
                    continue;
                }
                bool isBuy = true;
                // Directions 2, 6, 7 and 31 are treated as sells; every other direction counts as
                // a buy.
                if (commData.CommDir == 2 || commData.CommDir == 6 || commData.CommDir == 7 || commData.CommDir == 31)
                {
                    isBuy = false;
                }
                if (IsSelectBuy && isBuy == false)
                {
                    LogHelper.Logger.Error("commId为" + commId + "，选择了买入方向，但指令方向为卖出。");
                    continue;
                }
                if (IsSelectSell && isBuy == true)
                {
                    LogHelper.Logger.Error("commId为" + commId + "，选择了卖出方向，但指令方向为买入。");
                    continue;
                }
                // The pending orders attached to this command adjust the remaining quantity.
                // Quantities of orders in statuses "1" to "4" are subtracted, and cancelled
                // quantities outside the excluded statuses are added back.
                var itemOrder = ExecPendOrder.Ins.GetAllPendOrderInfos().Where(o => o.CommId == commId);
                long itemOrder_qty = 0;
                long itemCancel_qty = 0;
                long strategy_capt_qty = (long)commData.StrategyCaptQty;
                if (itemOrder != null)
                {
                    itemOrder_qty = (long)itemOrder.Where(p => "1" == p.PendOrderStatus || "2" == p.PendOrderStatus || "3" == p.PendOrderStatus || "4" == p.PendOrderStatus).Sum(p => p.OrderQty);
                    itemCancel_qty = (long)itemOrder.Where(p => "2" != p.PendOrderStatus && "5" != p.PendOrderStatus && "8" != p.ExeOrderStatus).Sum(p => p.CancelQty);
                }
                double dispatch_qty = 0;
                // Two views of what is left are computed, and the smaller one is used. Example:
                // CommandQty 10000, no cancels or strategy capture, and 2000 in live pending
                // orders give remainQty 8000. CommandRemainQty with OrderQty 2000 is also 8000.
                double remainQty = commData.CommandQty - commData.CancelQty - strategy_capt_qty - itemOrder_qty + itemCancel_qty;
                double CommandRemainQty = commData.CommandQty - commData.CancelQty - commData.OrderQty - commData.StrategyCaptQty + commData.StrategyOrderQty;
                remainQty = Math.Min(CommandRemainQty, remainQty);
                // Continuing the example with Volume 50: the remain ratio gives 4000, while the
                // total ratio gives 5000, which stays under the 8000 cap. A non-positive remainder
                // yields 0 in remain mode.
                if (By_RemainRatio)
                {
                    dispatch_qty = remainQty > 0 ? ((double)Volume / 100) * remainQty : 0;
                }
                else if (By_TotalRatio)
                {
                    dispatch_qty = ((double)Volume / 100) * commData.CommandQty;
                    if (dispatch_qty > remainQty)
                    {
                        dispatch_qty = remainQty;
                    }
                }

                //判断最小保留数量  
                int min_unit = commData.Code.CodeInfo.MinUnit;
                // If less than one lot would be left over, the whole remainder is dispatched.
                // Example: remain 8050, dispatch 8000 and MinUnit 100 leave 50, so dispatch
                // becomes 8050.
                if (remainQty - dispatch_qty < min_unit && remainQty > dispatch_qty)
                {
                    dispatch_qty = remainQty;
                }
                //判断卖出数量
                if (!isBuy)
                {
                    var position = DC.PosiDC.Ins.StockPosi.FastFindFirst(commData.ProductNo, commData.AssetAccoNo,
                        commData.ExchGroupNo, commData.Code.CodeInfo.CodeNo);
                    if (position != null)
                    {
                        if (Math.Abs(dispatch_qty % min_unit) != Math.Abs(position.OrderAvailableQty % min_unit))
                        {
                            dispatch_qty = (long)(dispatch_qty / min_unit) * min_unit;
                        }
                    }
                    else
                    {
                        dispatch_qty = (long)(dispatch_qty / min_unit) * min_unit;
                    }
                }
                else
                {
                    // Buys are always floored to a whole multiple of MinUnit, so 8050 becomes
                    // 8000.
                    dispatch_qty = (long)(dispatch_qty / min_unit) * min_unit;
                }
                LogHelper.Logger.Error("调仓指令交易计算 " + "commId为" + commId + "，OrderQty ：" + dispatch_qty + ",RemainQty:" + remainQty + "，CommandRemainQty:" + CommandRemainQty
                    + ",itemOrder_qty:" + itemOrder_qty + ",itemCancel_qty:" + itemCancel_qty + ",commData.StrategyCaptQty:" + commData.StrategyCaptQty
                    + ",commData.CommandQty:" + commData.CommandQty + ",commData.CancelQty:" + commData.CancelQty + ",commData.StrategyOrderQty:" + commData.StrategyOrderQty
                    + ",commData.OrderQty:" + commData.OrderQty + ",Volume:" + Volume + ",By_RemainRatio:" + By_RemainRatio.ToString() + ",By_TotalRatio:" + By_TotalRatio.ToString() + ",MinUnit:" + min_unit);
                // Quantities that floor to zero produce no order for this command.
                if (dispatch_qty < 0.000001)
                {
                    continue;
                }

                //价格价格类型
                int outPriceType = int.Parse(BuyPriceType.ParamValue);
                // The buy or sell price parameter is either a tick count or a percentage,
                // depending on ByAbsoluteValue; the price type comes from the matching side's
                // parameter value.
                double LPrice = (double)BuyPrice;
                if (!isBuy)
                {
                    outPriceType = int.Parse(SellPriceType.ParamValue);
                    LPrice = SellPrice;
                }
                //港股    
                bool isHK = commData.Code.CodeInfo.ExchangeNo == 3 || commData.Code.CodeInfo.ExchangeNo == 4;
                //可转债    
                bool isBond = commData.Code.CodeInfo.StockType >= 21 && commData.Code.CodeInfo.StockType <= 49 && commData.Code.CodeInfo.StockType != 27;
                double amt = 0, LastPrice = 0, offset_price = 0, limitPrice = 0;
                //最新价格
                var quoteData = DC.QuotationDC.Instance.GetLastQuotationData(commData.Code.CodeInfo.ExchangeNo, commData.Code.CodeInfo.StockCode, 5000);
                if (quoteData != null)
                {
                    LastPrice = ContractCodeCenter.GetQutationPriceByPriceType(0, quoteData.stockData, commData.Code.CodeInfo.ExchangeNo);
                    if (isHK)
                    {
                        // The HK tick size is the step of the table row whose price band contains
                        // the last price and whose stock type matches. If no row matches, 0.001 is
                        // used.
                        var currStep = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= LastPrice && LastPrice < o.end_price && commData.Code.CodeInfo.StockType == o.stock_type);
                        amt = 0;
                        if (currStep != null)
                        {
                            amt = (float)currStep.step_price;
                        }
                        else
                        {
                            amt = 0.001F;
                        }
                        // In absolute mode the offset is ticks times tick size, so 3 ticks at 0.05
                        // give 0.15. In percentage mode it is the quote for the chosen price type
                        // times the parameter over 100. The result is then snapped by GetHKPrice.
                        if (ByAbsoluteValue)
                        {
                            offset_price = LPrice * amt;
                        }
                        else
                        {
                            offset_price = ContractCodeCenter.GetQutationPriceByPriceType(outPriceType, quoteData.stockData, commData.Code.CodeInfo.ExchangeNo) * LPrice / 100;
                        }
                        offset_price = CalculateHelper.GetHKPrice(offset_price, amt, commData.Code.CodeInfo.Precision);
                    }
                    else
                    {
                        if (ByAbsoluteValue)
                        {
                            offset_price = LPrice * commData.Code.CodeInfo.StepPrice;
                        }
                        else
                        {
                            offset_price = ContractCodeCenter.GetQutationPriceByPriceType(outPriceType, quoteData.stockData, commData.Code.CodeInfo.ExchangeNo) * LPrice / 100;
                        }
                        // Non-HK offsets are rounded to the code's price precision.
                        offset_price = Math.Round(offset_price, commData.Code.CodeInfo.Precision);
                    }
                    // Pre-orders use the quote for the chosen price type as the limit. Plain
                    // orders use offset_price itself. Arithmetic orders add the offset to that
                    // quote only when the strategy price type's Qty_type is 2; otherwise the limit
                    // stays 0.
                    if (isPreOrder)
                    {
                        limitPrice = ContractCodeCenter.GetQutationPriceByPriceType(outPriceType, quoteData.stockData, commData.Code.CodeInfo.ExchangeNo);
                    }
                    else
                    {
                        if (this.StrategyParamModel == null || !this.StrategyParamModel.IsArithmeticTrade)
                        {
                            limitPrice = offset_price;
                        }
                        else
                        {
                            if (this.StrategyParamModel.PriceType.Qty_type == 2)
                            {
                                limitPrice = ContractCodeCenter.GetQutationPriceByPriceType(outPriceType, quoteData.stockData, commData.Code.CodeInfo.ExchangeNo) + offset_price;
                            }
                        }
                    }
                }
                else
                {
                    LogHelper.Logger.Error("commId为" + commId + "，无法获取代码行情");
                    continue;
                }
                //订单类型
                int priceType = 0;
                // The order price type comes from the HK declare type, which falls back to the
                // first available one when none is selected. For price type 5 it comes from the SH
                // or SZ info for the side, keyed on exchange 1. Otherwise it is 1.
                if (isHK)
                {
                    if (DeclareTypeInfo == null)
                    {
                        DeclareTypeInfo = DeclareTypeInfos.FirstOrDefault();
                    }
                    priceType = DeclareTypeInfo.Qty_type;
                }
                else if (outPriceType == 5)
                {
                    priceType = isBuy ? (commData.Code.CodeInfo.ExchangeNo == 1 ? SHBuyPriceTypeInfo.Price_type : SZBuyPriceTypeInfo.Price_type) : (commData.Code.CodeInfo.ExchangeNo == 1 ? SHSellPriceTypeInfo.Price_type : SZSellPriceTypeInfo.Price_type);
                }
                else
                {
                    priceType = 1;
                }
                //最大切分时限制
                double qtyLeft = Math.Abs(dispatch_qty);
                double MaxQty = commData.Code.CodeInfo.MaxQty;
                if (commData.Code.CodeInfo.ExchangeNo == 1)
                {
                    // Exchanges 1 and 2 take the per-order maximum from GetMaxQty for the side's
                    // price-type info. HK takes the smaller of MaxQty and 3000 lots.
                    MaxQty = GetMaxQty(commData.Code.CodeInfo, isBuy ? SHBuyPriceTypeInfo : SHSellPriceTypeInfo, priceType);
                }
                else if (commData.Code.CodeInfo.ExchangeNo == 2)
                {
                    MaxQty = GetMaxQty(commData.Code.CodeInfo, isBuy ? SZBuyPriceTypeInfo : SZSellPriceTypeInfo, priceType);
                }
                else if (commData.Code.CodeInfo.ExchangeNo == 3 || commData.Code.CodeInfo.ExchangeNo == 4)
                {
                    MaxQty = Math.Min(commData.Code.CodeInfo.MaxQty, commData.Code.CodeInfo.MinUnit * 3000);
                }
                // A zero maximum falls back to 1000000. Arithmetic trades remove the cap, so each
                // command becomes a single item.
                if (MaxQty == 0)
                {
                    MaxQty = 1000000;
                }
                if (StrategyParamModel.IsArithmeticTrade == true)
                {
                    MaxQty = double.MaxValue;
                }

                int priceType2 = GetPriceType(outPriceType, isBuy, isHK, isBond);
                // The rate is looked up per account and exchange, with 1 for directions in
                // PositiveDir and 2 otherwise. It scales OrderAmt below.
                double rate = DC.HKRateDC.Ins.GetRate(new AccountKey(commData.ProductNo, commData.AssetAccoNo, commData.ExchGroupNo), commData.Code.CodeInfo.ExchangeNo, DirectionConst.PositiveDir.Contains(commData.CommDir) ? 1 : 2);
                // The first pass emits the remainder that is not a full multiple of MaxQty, and
                // each later pass emits MaxQty. Example: 2500000 with MaxQty 1000000 yields
                // 500000, 1000000 and 1000000, after which qtyLeft reaches 0 and the loop ends.
                do
                {
                    var item = new OrderInfo();
                    //账号信息
                    item.Product_No = commData.ProductNo;
                    item.Product_Name = commData.ProductName;
                    item.Asset_account_No = commData.AssetAccoNo;
                    item.Asset_Account_Name = commData.AssetAccountName;
                    item.Exch_group_No = commData.ExchGroupNo;
                    item.Exch_Group_Name = commData.ExchGroupName;
                    //代码指令信息
                    item.StockCode = commData.Code.CodeInfo.StockCode;
                    item.StockCodeNo = commData.Code.CodeInfo.CodeNo;
                    item.Exchange_no = commData.Code.CodeInfo.ExchangeNo;
                    item.Exchange_name = commData.Code.CodeInfo.ExchangeName;
                    item.StockName = commData.Code.CodeInfo.Name;
                    item.StockType = commData.Code.CodeInfo.StockType;
                    item.Command_Batch_no = commData.BatchNo;
                    item.Command_id = commData.CommandId;
                    item.Direction = commData.CommDir;
                    // With price type 6 and a non-positive command limit price, the order limit is
                    // sent as 0 instead of the computed price.
                    item.LimitPrice = commData.LimitPrice <= 0 && outPriceType == 6 ? 0 : limitPrice;
                    item.LPrice = commData.LimitPrice;
                    item.OffsetPrice = offset_price;
                    item.LPrice = commData.LimitPrice;
                    item.PriceType = outPriceType;
                    item.PrePriceType = priceType2;
                    item.OrderPriceType = priceType;
                    item.MinUnit = min_unit;
                    item.ComboCode = commData.ComboCode;
                    //策略参数
                    if (qtyLeft % MaxQty == 0)//下单量是最大限制的倍数，则最后剩余数量为最大限制量
                        item.VolumeTotalOriginal = (long)MaxQty;//剩余量
                    else
                        item.VolumeTotalOriginal = (long)(qtyLeft % MaxQty);
                    // MaxQty on the item holds this piece's own quantity, not the exchange cap.
                    item.MaxQty = item.VolumeTotalOriginal;
                    item.Order_oper_way = itemOper_way;
                    // The amount uses the command's limit price for price type 6 and the last
                    // quote otherwise, multiplied by the piece quantity and the rate.
                    item.OrderAmt = outPriceType == 6 ? item.LPrice * item.VolumeTotalOriginal * rate : LastPrice * item.VolumeTotalOriginal * rate;
                    retOrderInfoList.Add(item);
                    qtyLeft = qtyLeft - item.VolumeTotalOriginal;
                } while (qtyLeft >= MaxQty);
            }
            LogHelper.Logger.Debug("调仓指令交易计算 切分后" + retOrderInfoList.Count());
            return retOrderInfoList;
        }

        /// <summary>
        /// Picks the per-order cap by order price type: 12 uses the after-market maximum, 2 through
        /// 7 use the market-price maximum, and anything else uses the plain maximum. A null code
        /// returns 1000000, and null price info returns the plain maximum.
        /// </summary>
        private long GetMaxQty(CodeInfo SelectedContractCode, OrderPriceTypeInfo PriceTypeInfo, int orderPriceType)
        {
            if (SelectedContractCode == null)
            {
                return 1000000;
            }
            if (PriceTypeInfo == null)
            {
                return (long)SelectedContractCode.MaxQty;
            }
            if (orderPriceType == 12)
            {
                return (long)SelectedContractCode.AfterMarketMaxQty;
            }
            else if (orderPriceType == 2
                || orderPriceType == 3
                || orderPriceType == 4
                || orderPriceType == 5
                || orderPriceType == 6
                || orderPriceType == 7)
            {
                return (long)SelectedContractCode.MarketPriceMaxQty;
            }
            return (long)SelectedContractCode.MaxQty;
        }

        /// <summary>
        /// Opens the parameter dialog on the same config type and reloads the labels and modes only
        /// when it returns true, so cancelling leaves the current state untouched.
        /// </summary>
        protected override void DoSetParam()
        {
            base.DoSetParam();
            DlgSwitchExeParamViewModel vm = new DlgSwitchExeParamViewModel(_configType);
            var ret = ShowDialog<DlgSwitchExeParamView>(vm);
            if (ret == true)
            {
                LoadConfig();
            }
        }

        /// <summary>
        /// Created lazily on first read and then reused, so bindings always see the same command
        /// instance.
        /// </summary>
        ICommand choseCountCmd;
        public ICommand ChoseCountCmd
        {
            get
            {
                if (choseCountCmd == null)
                {
                    choseCountCmd = new DelegateCommand<string>(SetKJCommand);
                }
                return choseCountCmd;
            }
        }

        /// <summary>
        /// Arguments "1" to "4" read the same keys and defaults as the button labels, so Volume
        /// matches the clicked label. Any other string leaves Volume unchanged.
        /// </summary>
        private void SetKJCommand(string arg)
        {
            //突袭参数
            if (arg.CompareTo("1") == 0)
            {
                Volume = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value1", 100);
            }
            else if (arg.CompareTo("2") == 0)
            {
                Volume = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value2", 50);
            }
            else if (arg.CompareTo("3") == 0)
            {
                Volume = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value3", 33);
            }
            else if (arg.CompareTo("4") == 0)
            {
                Volume = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value4", 25);
            }
        }

    }
}
