/*
 * Computes per-account order quantities and price bounds for a stock trading model. QtyCheck
 * rounds the requested quantity to lots, raises it to a minimum order amount, then sends it to
 * CheckBuy or CheckSell. Those cap it by funds or holdings, apply the STAR-market minimum, lot
 * rounding and the command minimum (via BuyZeroDeal, SellZeroDeal and MinCommandQtyDeal), and
 * leave a zero quantity with a reason in account.CalcRemarkInfo. DistributeQty splits a total
 * quantity across accounts by the chosen allocation type. CheckRegistLimitCallAuction and
 * IfLimitPrice fill the RegistCallLimit price bounds used during call auctions.
 */
using System;
using System.Linq;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Util;
using System.Windows;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using DC = WELVAVEX.Client.DataCenter.DC;
using PriceType = WELVAVEX.Client.Contract.PriceType;

namespace TradeBase
{
    /// <summary>
    /// 交易计算模型类
    /// </summary>
    public partial class TradeBaseModel
    {
        /// <summary>
        /// 核查集合竞价阶段涨切跌委托限价
        /// </summary>
      private void CheckRegistLimitCallAuction(double calcPrice, CalcParam calcParam)
      {
            // Both bounds start at 0, so every early return below leaves them at 0, meaning no
            // bound.
            RegistCallLimitMaxPrice = 0;
            RegistCallLimitMinPrice = 0;
            //只计算限价
            if (calcParam.PriceTypeInfo == null || calcParam.PriceTypeInfo.Price_type != (int)PriceType.HSA_OPT_LIMITPRICE)
              return;
            // Must stay before IfLimitPrice, which reads Stockcode.ExchangeNo without its own null
            // check.
            if (calcParam.Stockcode == null)
                return;
            //只计算A股股票
            if (calcParam.Stockcode.StockType != (int)StockType.STOCK)
                return;

            // Local wall-clock time truncated to whole seconds, compared below with strict
            // inequalities, so 9:15:00 and 14:57:00 exactly fall outside their windows.
            TimeSpan now = new TimeSpan(DateTime.Now.TimeOfDay.Hours,DateTime.Now.TimeOfDay.Minutes,DateTime.Now.TimeOfDay.Seconds);
            TimeSpan min = new TimeSpan(9, 15, 0);
            TimeSpan max = new TimeSpan(9, 25, 0);
            TimeSpan min1 = new TimeSpan(14, 57, 0);
            TimeSpan max1 = new TimeSpan(15, 0, 0);
            //是涨跌停状态
            if (this.IfLimitPrice(calcParam))
            {
                //集合竞价时间内
                if (now > min && now < max)
                {

                    //委托限价不限制上限及下限
                    if ((calcParam.Stockcode.ExchangeNo == (int)ExgType.SH && !ContractCodeCenter.IsSTARMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode)))
                    {

                        // Shanghai non-STAR stocks: bounds derived from the previous close, e.g.
                        // PrevClose 10 gives a max of 90 and a min of 5. RealTimeData is non-null
                        // here because IfLimitPrice returns true only when it is.
                        RegistCallLimitMaxPrice = (calcParam.RealTimeData.PrevClose) * 9;
                        RegistCallLimitMinPrice = (calcParam.RealTimeData.PrevClose) * 0.5;

                    }
                    //委托限价不限制上限
                    else if ((calcParam.Stockcode.ExchangeNo == (int)ExgType.SZ && !ContractCodeCenter.IsSTARTSZGEMMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode)))
                    {


                        // Shenzhen codes not matched by IsSTARTSZGEMMarketCode get only an upper
                        // bound; the lower bound stays 0.
                        RegistCallLimitMaxPrice = (calcParam.RealTimeData.PrevClose) * 9;
                        RegistCallLimitMinPrice = 0;

                    }
                }
                //收盘集合竞价时间内
                else if (now > min1 && now < max1)
                {

                    // && binds tighter than ||, so this reads as (SH and not STAR) or (SZ and not
                    // matched by IsSTARTSZGEMMarketCode).
                    if (calcParam.Stockcode.ExchangeNo == (int)ExgType.SH && !ContractCodeCenter.IsSTARMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode) ||
                    calcParam.Stockcode.ExchangeNo == (int)ExgType.SZ && !ContractCodeCenter.IsSTARTSZGEMMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode))
                    {
                        // In the closing window the bounds follow the last price instead of the
                        // previous close, e.g. LastPrice 12.34 gives 13.574 and 11.106 before
                        // rounding.
                        RegistCallLimitMaxPrice = (calcParam.RealTimeData.LastPrice ) * 1.1;
                        RegistCallLimitMinPrice = (calcParam.RealTimeData.LastPrice) * 0.9;
                    }
                }
            }

            // Rounded to two decimals with midpoints going away from zero, so 13.574 becomes 13.57
            // and 11.106 becomes 11.11.
            RegistCallLimitMaxPrice = Math.Round(RegistCallLimitMaxPrice, 2, MidpointRounding.AwayFromZero);
            RegistCallLimitMinPrice = Math.Round(RegistCallLimitMinPrice, 2, MidpointRounding.AwayFromZero);

        }
        /// <summary>
        /// 涨跌停
        /// </summary>
        /// <param name="calcParam">计算参数</param>
        /// <returns>是否涨跌停,true:是,false:否</returns>
        private bool IfLimitPrice(CalcParam calcParam)
        {
            // The server lookup runs only when real-time data carries both limits as 0 and the
            // exchange is none of HK, NQ or ACC_NEEQ.
            if (calcParam.RealTimeData != null && calcParam.RealTimeData.UpperLimitPrice == 0
                && calcParam.RealTimeData.LowerLimitPrice == 0 && calcParam.Stockcode.ExchangeNo != (int)ExgType.HK
           && calcParam.Stockcode.ExchangeNo != (int)ExgType.NQ && calcParam.Stockcode.ExchangeNo != (int)ExgType.ACC_NEEQ)
            {
                // Builds the request from the operator's common fields and sets the menu number
                // resolved from the request's own function code.
                RequestpubL_1_78 request = new RequestpubL_1_78(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                request.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(request.CommonDTO.function_code);
                request.stock_code_no = calcParam.Stockcode.CodeNo;
                // Blocking call on the OL channel with a 5000 timeout value; the caller waits for
                // it during the quantity calculation.
                ResponsepubL_1_78 response = CommServiceHelper.Ins[Channel.OL].SyncExecute<ResponsepubL_1_78>(request, 5000);
                if (response.IsSuccess)
                {
                    // The generic call already returns this type, so the cast only yields the same
                    // object or null.
                    ResponsepubL_1_78 modelData = response as ResponsepubL_1_78;
                    if (modelData != null && modelData.DataList.Count > 0)
                    {
                        // Only the first returned row is checked; true when both the down and the
                        // up limit are at or below 0.01 or at or above 999999.99.
                        if ((modelData.DataList[0].down_limit_price <= 0.01 || modelData.DataList[0].down_limit_price >= 999999.99)
                             && (modelData.DataList[0].up_limit_price <= 0.01 || modelData.DataList[0].up_limit_price >= 999999.99))
                        {
                            // Returns true only when both returned limits fall outside that range.
                            return true;
                        }
                    }
                }
            }
            // Also true when today's operator init date equals the stock's delisting-start date or
            // its relisting date, whatever the limit prices are.
            if (calcParam.RealTimeData != null)
            {
                if (calcParam.RealTimeData.BeginDelistinglDate == OperatorManager.Instance.GetOperatorInfo().InitDate
                    || calcParam.RealTimeData.OnPublicAgainDate == OperatorManager.Instance.GetOperatorInfo().InitDate)
                    return true;
            }
            // False when neither check matched, including when RealTimeData is null.
            return false;
        }

        /// <summary>
        /// 数量计算
        /// </summary>
      public long ParamCalculateQty(AccountItem account, CalcParam calcParam)
      {
            // Clears the registered limit flags and prices so this calculation starts from zero
            // values.
            IfRegistMaxPriceLimit = false;
            IfRegistMinPriceLimit = false;
            RegistLimitMaxPrice = 0;
            RegistLimitMinPrice = 0;
            // A per-account quantity parameter, when present, replaces the volume used by the
            // calculation.
            calcParam.Volume = account.QtyParameter == null ? calcParam.Volume : account.QtyParameter.Value;
            long qty = TradeCalculateQty(account, calcParam, 0, null);

            // Applied again after the call, so Volume holds the account's value on return even if
            // TradeCalculateQty changed it.
            calcParam.Volume = account.QtyParameter == null ? calcParam.Volume : account.QtyParameter.Value;
            return qty;
        }

        /// <summary>
        /// 计算港股特色证券行情单位
        /// </summary>
        private double CalcHKSpecStockQuotPrice(CalcParam calcParam, int qtyType, double price,int pdNo)
      {
            // Converts only for HK product NAV setups; otherwise the price comes back unchanged.
            if (isHKProductNAV(calcParam.IsHK, calcParam.QtyTypeInfo.Qty_type, pdNo,calcParam.ConfigType))
            {
                // Takes the first special-quote entry whose code matches the stock; with no match
                // the price is left as is.
                FuncpubL_1_164Model model = SystemFunctionCenter.Instance.SpecStockQuotList.FirstOrDefault(p => p.stock_code == calcParam.Stockcode.Code);
                if (model != null)
                {
                    // E.g. price 20 with quot_calc_unit 10 gives 2.
                    price = price / model.quot_calc_unit;
                }
            }
            return price;
      }

        /// <summary>
        /// 数量检查
        /// </summary>
      public long QtyCheck(AccountItem account, CalcParam calcParam, long unitQty, double calcPrice, int buyDir = 0, int sellDir = 0, bool marginQty = false)
      {
          // Lot size defaults to 100 when the stock reports none.
          double price = calcPrice;
          int minUnit = calcParam.Stockcode.MinUnit > 0 ? calcParam.Stockcode.MinUnit : 100;
          bool isMinAmt = false;
          // Buys and targets with a positive quantity are rounded to lots and checked against the
          // minimum order amount; sells skip both.
          if (unitQty > 0 && calcParam.Dir != Direction.SELL)
          {
              unitQty = BuyZeroDeal(unitQty, minUnit);
              var minAmt = calcParam.MinOrderAmt;
              if (Math.Abs(unitQty * price) < minAmt)
              {
                  // Lifts the quantity to the minimum amount plus one lot, e.g. minAmt 5000 at
                  // price 12 gives ConvertToInt64(416.67) plus 100. The result may not be a lot
                  // multiple; CheckBuy floors it to minUnit later.
                  unitQty = CalculateHelper.ConvertToInt64(minAmt / price) + minUnit;
                  isMinAmt = true;
                  LogHelper.Logger.Debug("存在计算金额小于最小委托金额:" + unitQty + "," + Math.Abs(unitQty * price) + "," + minAmt);

                  // The warning text and visibility are set only while the warning is still
                  // hidden, so repeated accounts do not overwrite it.
                  if (calcParam.MaxUseMinAmtWarn && calcParam.MaxUseMinAmtVisible == Visibility.Collapsed)
                  {
                      calcParam.MaxUseMinAmtClashStr = "存在计算金额小于最小委托金额";
                      calcParam.MaxUseMinAmtVisible = Visibility.Visible;
                  }
              }
          }

          // Kept only for the debug log comparing input and output.
          long oldNumQty = unitQty;
          switch (calcParam.Dir)
          {
              case Direction.BUY:
                  account.Direction = (int)LDsdkDefineEx.LdsdkDefine.DOP_ORDER_BS_BUY;
                  unitQty = CheckBuy(account, calcParam, unitQty, isMinAmt, price, buyDir, marginQty);
                  break;
              case Direction.SELL:
                  account.Direction = (int)LDsdkDefineEx.LdsdkDefine.DOP_ORDER_BS_SELL;
                  unitQty = CheckSell(account, calcParam, unitQty, isMinAmt,sellDir);
                  break;
              // For target orders the sign picks the side: zero or positive buys, negative sells
              // using the absolute value. Any other direction returns the quantity unchanged.
              case Direction.TARGET:
                  if (unitQty >= 0)
                  {
                      unitQty = CheckBuy(account, calcParam, unitQty, isMinAmt, price, buyDir, marginQty);
                      account.Direction = (int)LDsdkDefineEx.LdsdkDefine.DOP_ORDER_BS_BUY;
                  }
                  else
                  {
                      account.Direction = (int)LDsdkDefineEx.LdsdkDefine.DOP_ORDER_BS_SELL;
                      unitQty = Math.Abs(unitQty);
                      unitQty = CheckSell(account, calcParam, unitQty, isMinAmt,sellDir);
                  }
                  break;
          }

          LogHelper.Logger.Debug("零股检查处理:" + oldNumQty + "," + unitQty+","+price);
          return unitQty;
      }

        /// <summary>
        /// 买入数量检查
        /// </summary>
        public long CheckBuy(AccountItem account, CalcParam calcParam, long orderQty, bool isMinAmt, double calcPrice, int buyDir = 0, bool marginQty = false)
        {
            // Order value at the incoming price, taken before the HK branch below replaces
            // calcPrice.
            double ptyNAV = orderQty * calcPrice;
            // Currency stays CNY unless this is a global-trade client, which uses the stock's own
            // currency for the rate lookup.
            string currencyType = "CNY";
            if (calcParam.ClientType == ClientType.GLOBAL_TRADE)
            {
                currencyType = calcParam.Stockcode.CurrencyType;
            }
            var assetAccountInfo = DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchGroupNo), calcParam.Stockcode.ExchangeNo, calcParam.Dir, currencyType);
            // For HK, the price becomes the last price times the account's rate, and the shortfall
            // and buyable quantity below use that converted price.
            if (calcParam.IsHK)
            {
                calcPrice = calcParam.LastPrice * assetAccountInfo;
            }
            // Only a lot size of exactly 0 falls back to 100 here, unlike the > 0 test used in
            // QtyCheck.
            int minUnit = calcParam.Stockcode.MinUnit == 0 ? 100 : calcParam.Stockcode.MinUnit;
            double maxBuyAmt = 0;

            bool enableBuy = true;
            var accountData = DC.AccountDC.Ins.FastFindFirst(new WELVAVEX.Client.DataCenter.Data.AccountKey(account.PdNo, account.AssetAccoNo, account.ExchGroupNo));
            // Command orders are allowed to buy only if the product passes the operator's capital
            // configuration check. With no account data, enableBuy stays true.
            if (accountData != null && calcParam.IsCommand)
            {
                enableBuy = accountData.Product.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
            }

            // GetAvailableAmt receives the buy mode and margin flag along with the account.
            var availableAmt = GetAvailableAmt(account, calcParam, buyDir, marginQty);

            // DiffAmt records how much the order value exceeds available funds, or 0 when it fits.
            if (calcParam.IsHK)
            {
                if (orderQty * calcPrice > availableAmt)
                {
                    account.DiffAmt = orderQty * calcPrice - availableAmt;
                }
                else
                {
                    account.DiffAmt = 0;
                }
            }
            else if (ptyNAV > availableAmt)
            {
                account.DiffAmt = ptyNAV - availableAmt;
            }
            else
            {
                account.DiffAmt = 0;
            }

            // Strategy trades lose buy capping when the operator's strategy amount check fails;
            // with enableBuy false the caps below are skipped and the quantity is left uncapped.
            if (calcParam.IsArithmeticTrade && !OperatorManager.Instance.GetOperatorInfo().CheckValidStrategyAmt())
            {
                enableBuy = false;
            }
            // A zero or negative price leaves maxBuyAmt at 0.
            if (calcPrice > 0)
            {
                // E.g. 10000 available at price 10 gives maxBuyAmt 1000.
                maxBuyAmt = CalculateHelper.ConvertToInt64(availableAmt / calcPrice);
            }
            // First pass: average-value allocation caps at maxBuyAmt; EnableFalseType 1 scales an
            // oversized order to EnableRatio percent of maxBuyAmt, e.g. 1500 against 1000 with
            // ratio 90 gives 900.
            if (calcParam.AllotTypeInfo.Qty_type == (int)AllotType.AVERAGE_PARTICIPATION_VALUE && enableBuy)
            {
                if (orderQty > maxBuyAmt)
                {
                    orderQty = CalculateHelper.ConvertToInt64(maxBuyAmt);
                }
            }
            else
            {
                if (calcParam.EnableFalseType == 1 && enableBuy)
                {
                    if (orderQty > maxBuyAmt)
                    {
                        orderQty = CalculateHelper.ConvertToInt64(maxBuyAmt * calcParam.EnableRatio / 100);
                    }
                }
            }
            // Second pass, reached only when the quantity still exceeds maxBuyAmt: type 1 scales
            // again, type 2 keeps the oversized quantity, and any other type zeroes it with a
            // funds-shortage remark.
            if (orderQty > maxBuyAmt && enableBuy)
            {
                if (calcParam.AllotTypeInfo.Qty_type == (int)AllotType.AVERAGE_PARTICIPATION_VALUE)
                {
                    orderQty = CalculateHelper.ConvertToInt64(maxBuyAmt);
                }
                else
                {
                    if (calcParam.EnableFalseType == 1)
                    {
                        orderQty = CalculateHelper.ConvertToInt64(maxBuyAmt * calcParam.EnableRatio / 100);
                        // The clash note is appended once; the Contains test stops repeats across
                        // accounts.
                        if (calcParam.MaxUseMinAmtWarn && isMinAmt && !calcParam.MaxUseMinAmtClashStr.Contains("，存在可用金额"))
                        {
                            calcParam.MaxUseMinAmtClashStr += "，存在可用金额" + calcParam.EnableRatio + "%小于最小委托金额";
                        }
                    }
                    else if (calcParam.EnableFalseType != 2)
                    {
                        account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "买入可用资金不足" +
                             ",账户可用:" + availableAmt + ",可买数量:" + maxBuyAmt + ",订单冻结金额:" + calcPrice * orderQty + ",计算价格:" + calcPrice;
                        orderQty = 0;
                    }
                }
            }

            //买券还券 最多只能还券债未还完的数量
            if (buyDir == (int)ZDTradeMode.BUYANDRETURN)
            {
                // With no credit debt position found, the cap is 0, so the buy-to-repay quantity
                // becomes 0.
                long orderDebtQty = 0;
                var rzrqPosi = DC.PosiDC.Ins.RzrqPosi.FastFindFirst(new RzrqPosiKey(account.PdNo, account.AssetAccoNo, account.ExchGroupNo, calcParam.Stockcode.CodeNo,
                    (int)DOP_RZRQ_ACCT_TYPE_ENUM.DOP_RZRQ_ACCT_CREDIT, (int)LDsdkDefineEx.LdsdkDefine.DOP_POSI_TYPE_DEBT));
                if (rzrqPosi != null)
                {
                    orderDebtQty = (long)rzrqPosi.OrderDebtQty;
                }
                if (orderQty > orderDebtQty)
                    orderQty = orderDebtQty;

            }
            // STAR-market buys below the stock's minimum quantity are resolved by the
            // buy_zero_deal setting. A zero quantity passes through untouched.
            if (calcParam.Stockcode != null && ContractCodeCenter.IsSTARMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode)
                && orderQty < calcParam.Stockcode.MinQty)
            {
                int buyZeroDeal = ConfigCenter.Instance.GetConfigInt(ConfigType.STOCK_DIRECTLY_YL, "buy_zero_deal", 0);
                int minQty = Convert.ToInt32(calcParam.Stockcode.MinQty);
                if (orderQty != 0)
                {
                    // CONFIRM_BUY raises to minQty only if funds cover it. NON_FRACTIONAL rounds
                    // to a multiple of minQty with Math.Round's default half-to-even, so 150/200
                    // becomes 200 and 100/200 becomes 0.
                    if (buyZeroDeal == (int)ZeroDealType.CONFIRM_BUY && maxBuyAmt >= minQty)
                        orderQty = minQty;
                    else if (buyZeroDeal == (int)ZeroDealType.NON_FRACTIONAL_BROKERAGE)
                        orderQty = (long)Math.Round(orderQty * 1.0 / minQty, 0) * minQty;
                    else
                    {
                        orderQty = 0;
                        account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "买入数量小于科创板最小单位(" + minQty + ")";
                    }
                }
            }

            // Integer division floors to a lot multiple, e.g. 517 with lot 100 becomes 500.
            orderQty = orderQty / minUnit * minUnit;

            //指令下单的最小数量过滤
            orderQty = MinCommandQtyDeal(orderQty, account, calcParam, maxBuyAmt);

            // Any non-positive result is forced to 0 and explained with the lot-size remark,
            // overwriting an earlier remark.
            if (orderQty <= 0)
            {
                orderQty = 0;
                account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "买入数量小于最小单位(" + minUnit + ")";
            }

            return orderQty;
        }

        /// <summary>
        /// 卖出数量检查
        /// </summary>
        public long CheckSell(AccountItem account, CalcParam calcParam, long orderQty, bool isMinAmt, int sellDir = 0)
        {
            // Sell counterpart of CheckBuy: caps by holdings instead of funds and resets DiffAmt
            // to 0 since no shortfall is tracked.
            bool enableSell = true;
            int minUnit = calcParam.Stockcode.MinUnit > 0 ? calcParam.Stockcode.MinUnit : 100;
            double availableQty = GetAvailableQty(account, calcParam);
            account.DiffAmt = 0;

            // For HK product NAV setups, the sellable quantity includes the order-available
            // quantity of the same code listed on the other of HK and NQ.
            if (isHKProductNAV(calcParam.IsHK, calcParam.QtyTypeInfo.Qty_type, account.PdNo,calcParam.ConfigType))
            {
                //港股特色算上在途T0卖出，但是际算数量的时候不算
                var data = DC.PosiDC.Ins.StockPosi.Find(p => p.Account.Product.No == account.PdNo && p.Account.AssetAccount.No == account.AssetAccoNo && p.Account.ExchGroup.No == account.ExchGroupNo && p.Code != null && p.Code.CodeInfo != null && p.Code.CodeInfo.StockCode == account.StockPositionInfo.StockCode && p.Code.CodeInfo.ExchangeNo == (account.StockPositionInfo.Exchange_no == (int)ExgType.HK ? (int)ExgType.NQ : (int)ExgType.HK));

                // Without a matching position on the other exchange, only the account's own
                // availability counts.
                if (data != null)
                {
                    availableQty = availableQty + data.OrderAvailableQty;
                }
            }

            // Sell-to-repay is zeroed unless the asset account is of the simple-credit type.
            if (sellDir == (int)ZDTradeMode.SELLANDRETURN)
            {
                if (account.AssetAccoType != (int)LDsdkDefineEx.LdsdkDefine.DOP_ASSET_ACCOUNT_SIMPLE_CREDIT)
                {
                    orderQty = 0;
                }
            }
            if (calcParam.IsArithmeticTrade && !OperatorManager.Instance.GetOperatorInfo().CheckValidStrategyPosi())
            {
                enableSell = false;
            }

            // Oversized sells: average-value allocation sells all available. Otherwise the order
            // is trimmed to available when EnableFalseType is 1 or the excess is under one lot,
            // e.g. available 950 and order 1000 with MinUnit 100 gives 950. With other types,
            // except 2, it is zeroed with a remark.
            if (orderQty > availableQty && enableSell)
            {
                if (calcParam.AllotTypeInfo.Qty_type == (int)AllotType.AVERAGE_PARTICIPATION_VALUE)
                {
                    orderQty = (long)availableQty;
                }
                else
                {
                    if (calcParam.EnableFalseType == 1 || orderQty - availableQty < calcParam.MinUnit)
                    {
                        orderQty = (long)availableQty;
                        orderQty = MinCommandQtyDeal(orderQty, account, calcParam, availableQty);
                    }
                    else if(calcParam.EnableFalseType != 2)
                    {
                        account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足";
                        orderQty = 0;
                    }
                }
            }

            // STAR-market sells with a nonzero quantity are settled by the sell_zero_deal setting
            // in one of three cases, chosen by how availability and the order compare with MinQty.
            if (calcParam.Stockcode != null && ContractCodeCenter.IsSTARMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode))
            {
                if (orderQty != 0)
                {
                    int sellZeroDeal = ConfigCenter.Instance.GetConfigInt(ConfigType.STOCK_DIRECTLY_YL, "sell_zero_deal", 0);
                    // Holding and order both below MinQty: either setting sells the available
                    // floored to lots, still subject to the command minimum; otherwise the odd lot
                    // is dropped.
                    if (availableQty < calcParam.Stockcode.MinQty && orderQty < calcParam.Stockcode.MinQty)
                    {
                        if (sellZeroDeal == (int)ZeroDealType.NON_FRACTIONAL_BROKERAGE || sellZeroDeal == (int)ZeroDealType.CONFIRM_BUY)
                        {
                            orderQty = (long)availableQty / minUnit * minUnit;
                            //使用比例特殊处理,委托数小于指令下单的最小数量，下单量又小于可用量，需要过滤，不下单
                            if (calcParam.IsCommand && SystemConfig.MinCommandQty > 0 && orderQty != 0 && orderQty < SystemConfig.MinCommandQty)
                            {
                                long oldOrderqty = orderQty;
                                orderQty = 0;
                                account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出数量小于指令下单的最小数量自动舍去";
                                LogHelper.Logger.Debug("指令下单的最小数量过滤处理:" + oldOrderqty + "," + orderQty);
                            }
                        }
                        else
                        {
                            orderQty = 0;
                            account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出零股自动舍去";
                        }
                    }
                    else if (availableQty >= calcParam.Stockcode.MinQty && orderQty < calcParam.Stockcode.MinQty)
                    {
                        int minQty = Convert.ToInt32(calcParam.Stockcode.MinQty);
                        if (sellZeroDeal == (int)ZeroDealType.NON_FRACTIONAL_BROKERAGE)
                            orderQty = (long)Math.Round(orderQty * 1.0 / minQty, 0) * minQty;
                        else if (sellZeroDeal == (int)ZeroDealType.CONFIRM_BUY)
                            orderQty = Convert.ToInt64(calcParam.Stockcode.MinQty);
                        else
                        {
                            orderQty = 0;
                            account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足";
                        }
                        //使用比例特殊处理,委托数小于指令下单的最小数量，下单量又小于可用量，需要过滤，不下单
                        orderQty = MinCommandQtyDeal(orderQty, account, calcParam, availableQty);
                    }
                    else
                    {
                        // Order already at or above MinQty: simply floored to lots.
                        orderQty = orderQty / minUnit * minUnit;
                        //使用比例特殊处理,委托数小于指令下单的最小数量，下单量又小于可用量，需要过滤，不下单
                        orderQty = MinCommandQtyDeal(orderQty, account, calcParam, availableQty);
                    }
                }
            }
            else if (calcParam.Stockcode.ExchangeNo == (int)ExgType.NQ || calcParam.Stockcode.ExchangeNo == (int)ExgType.HK)
            {
                //港股特色账户股票行情单位折算外盘
                if (isHKProductNAV(calcParam.IsHK, calcParam.QtyTypeInfo.Qty_type, account.PdNo,calcParam.ConfigType))
                {
                    // Quantity beyond this listing's order-available amount is moved to
                    // OtherExchQty rounded up to lots, e.g. 1500 against 1200 with lot 100 gives
                    // 300, and the order here keeps 1200.
                    if (orderQty > account.StockPositionInfo.OrderAvailableQty)
                    {
                        account.OtherExchQty = (long)Math.Ceiling(((orderQty - account.StockPositionInfo.OrderAvailableQty) / minUnit)) * minUnit;
                        orderQty = (long)account.StockPositionInfo.OrderAvailableQty;
                    }
                }
                // An HK order equal to the whole holding is only floored to lots; anything else
                // goes through SellZeroDeal in HK mode.
                if (orderQty != availableQty)
                {
                    orderQty = SellZeroDeal(orderQty, minUnit, account, enableSell, availableQty, calcParam, calcParam.Stockcode.IsHK);
                }
                else
                {
                    orderQty = orderQty / minUnit * minUnit;
                }

            }
            else if (orderQty != availableQty)
            {
                orderQty = SellZeroDeal(orderQty, minUnit, account, enableSell, availableQty, calcParam);
            }

            // The command minimum is checked again for every branch, so quantities that already
            // passed it are re-tested with no change.
            orderQty = MinCommandQtyDeal(orderQty, account, calcParam, availableQty);

            // Any non-positive result becomes 0 with a zero-result remark, replacing earlier
            // remarks.
            if (orderQty <= 0)
            {
                account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "计算结果为0";
                orderQty = 0;
            }

            return orderQty;
        }

        /// <summary>
        /// 数量检查中的零股处理
        /// </summary>
        public long BuyZeroDeal(long orderQty, int minUnit)
        {
            long oldOrderQty = orderQty;
            // Setting 0 is the default when buy_zero_deal is not configured, and it lands in the
            // floor branch unless it equals one of the enum values.
            int buyZeroDeal = ConfigCenter.Instance.GetConfigInt(ConfigType.STOCK_DIRECTLY_YL, "buy_zero_deal", 0);
            // E.g. 250 with lot 100: NON_FRACTIONAL gives 200 (half-to-even on 2.5), CONFIRM_BUY
            // gives 300, the default floors to 200; 350 rounds to 400.
            if (buyZeroDeal == (int)ZeroDealType.NON_FRACTIONAL_BROKERAGE)
                orderQty = (long)Math.Round(orderQty * 1.0 / minUnit, 0) * minUnit;
            else if (buyZeroDeal == (int)ZeroDealType.CONFIRM_BUY)
                orderQty = (long)Math.Ceiling(orderQty * 1.0 / minUnit) * minUnit;
            else
            {
                orderQty = orderQty / minUnit * minUnit;
            }

            LogHelper.Logger.Debug("零股处理:" + oldOrderQty + "," + orderQty);
            return orderQty;
        }

        /// <summary>
        /// checkPosi is the caller's enableSell; when false, rounding may leave a quantity above or
        /// below the holding.
        /// </summary>
        private long SellZeroDeal(long orderQty, int minUnit, AccountItem account, bool checkPosi, double availableQty, CalcParam calcParam, bool isHK = false)
        {
            // Uses the sell_zero_deal setting, separate from the buy setting.
            int sellZeroDeal = ConfigCenter.Instance.GetConfigInt(ConfigType.STOCK_DIRECTLY_YL, "sell_zero_deal", 0);
            if (sellZeroDeal == (int)ZeroDealType.NON_FRACTIONAL_BROKERAGE || sellZeroDeal == (int)ZeroDealType.CONFIRM_BUY)
            {
                //轻证券处理,沪深A股,港股只处理四舍五入,向上舍入
                orderQty = sellZeroDeal == (int)ZeroDealType.NON_FRACTIONAL_BROKERAGE
                    ? (long)Math.Round(orderQty * 1.0 / minUnit, 0) * minUnit : (long)Math.Ceiling(orderQty * 1.0 / minUnit) * minUnit;
                // If the rounded quantity lands within one lot of the holding, it snaps to it,
                // e.g. available 1050 and rounded 1000: A-shares sell 1050, HK sells 1000.
                if ((CalculateHelper.ZeroJudge(orderQty - availableQty) || Math.Abs(orderQty - availableQty) < minUnit) && checkPosi)
                {
                    if (!isHK)
                        orderQty = (long)availableQty;
                    else
                        orderQty = (long)availableQty / minUnit * minUnit;
                    //港股卖出持仓要按整手的倍数,因为可能有T0部分卖出数量不是整手,使用比例没有计算T0的比例所以是错的.
                    //应该是可用数(包含T0Qty)除以最小单位向下取整.
                }
            }
            else
            {
                // Default setting floors to lots and applies the command minimum; the rounding
                // branch above does not call it, but CheckSell applies it afterwards.
                orderQty = orderQty / minUnit * minUnit;
                //使用比例特殊处理,委托数小于指令下单的最小数量，下单量又小于可用量，需要过滤，不下单
                orderQty = MinCommandQtyDeal(orderQty, account, calcParam, availableQty);
            }
            return orderQty;
        }

        /// <summary>
        /// 指令下单的最小数量过滤
        /// </summary>
        private long MinCommandQtyDeal(long orderQty, AccountItem account, CalcParam calcParam, double availableQty)
        {
            //港股情况，如果是China Connect，不用按1000股下单，按实际买卖量下单
            if (calcParam.IsCommand && calcParam.IsHK && calcParam.IsHKNonLG || (calcParam.IsCommand && !calcParam.IsHK))
            {
                //委托数小于指令下单的最小数量，下单量又小于可用量，需要过滤，不下单
                if (SystemConfig.MinCommandQty > 0 && orderQty != 0 && orderQty < SystemConfig.MinCommandQty
                      && availableQty < SystemConfig.MinCommandQty)
                {
                    long oldorderqty = orderQty;
                    orderQty = 0;
                    account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出数量小于指令下单的最小数量自动舍去";
                    LogHelper.Logger.Debug("指令下单的最小数量过滤处理:" + oldorderqty + "," + orderQty);
                }
                else if (SystemConfig.MinCommandQty > 0 && orderQty != 0 && orderQty < SystemConfig.MinCommandQty)
                {
                    long oldorderqty = orderQty;
                    orderQty = 0;
                    LogHelper.Logger.Debug("指令下单的最小数量过滤处理:" + oldorderqty + "," + orderQty);
                }
            }
            return orderQty;
        }


        /// <summary>
        /// 分配数处理
        /// </summary>
        public long DistributeQty(AccountItem account, CalcParam calcParam, long orderQty, double calcPrice, int buyDir = 0)
        {
            // A null account yields 0 before any allocation rule is read.
            if (account == null)
                return 0;
            long qty = orderQty;
            // A null AllotTypeInfo is switched on as 0; whenever no case assigns qty, the full
            // orderQty is returned.
            switch (calcParam.AllotTypeInfo == null ? 0 : calcParam.AllotTypeInfo.Qty_type)

            {
                case (int)AllotType.AVERAGE_PARTICIPATION://平均分配
                    if (calcParam.TotalAccountCount > 0)
                    {
                        // Integer division truncates, e.g. 1000 shares over 3 accounts gives 333
                        // each.
                        qty = orderQty / calcParam.TotalAccountCount;
                    }
                    else
                    {
                        qty = 0;
                    }
                    break;
                case (int)AllotType.WEIGHT_ALLOCATION://权重分配
                    if (calcParam.TotalWeightRatio != 0)
                    {
                        // The account's weight share of the total, e.g. weight 2 of 5 with 1000
                        // shares gives 400.
                        qty = CalculateHelper.ConvertToInt64(account.WeightRatio / calcParam.TotalWeightRatio * orderQty);
                    }
                    else
                    {
                        account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "账户权重为0";
                        qty = 0;
                    }
                    break;
                case (int)AllotType.NAV_ALLOCATION://总资产分配
                    // The NAV, position and product-NAV shares compute only when ZeroJudge passes;
                    // otherwise qty keeps the full orderQty.
                    if (CalculateHelper.ZeroJudge(calcParam.TotalNAV))
                    {
                        qty = CalculateHelper.ConvertToInt64(account.AccountInfo.NAV / calcParam.TotalNAV * orderQty);
                    }
                    break;
                case (int)AllotType.POSI_QTY_ALLOCATION://持仓数分配
                    if (CalculateHelper.ZeroJudge(calcParam.TotalPosiQty))
                    {
                        qty = CalculateHelper.ConvertToInt64(account.StockPositionInfo.CurrentQty / calcParam.TotalPosiQty * orderQty);
                    }
                    break;
                case (int)AllotType.PORTFOLIO_POSI_QTY_ALLOCATION://组合期初持仓数分配
                    //账单查询可能会将持仓数量过滤掉,导致calcParam.TotalBeginPosiQty = 0
                    // 这样导致卖出的下单金额比例的计算结果就会为0. 
                    if (calcParam.Dir == Direction.SELL && calcParam.TotalBeginPosiQty > 0)
                    {
                        qty = CalculateHelper.ConvertToInt64(account.StockPositionInfo.BeginQty / calcParam.TotalBeginPosiQty * orderQty);
                    }
                    else if (calcParam.Dir == Direction.BUY && calcParam.TotalBeginAmt > 0)
                    {
                        qty = CalculateHelper.ConvertToInt64(account.AccountInfo.BeginAmt / calcParam.TotalBeginAmt * orderQty);
                    }
                    else
                    {
                        qty = CalculateHelper.ConvertToInt64(account.StockPositionInfo.BeginQty / calcParam.TotalBeginPosiQty * orderQty);
                    }

                    break;
                case (int)AllotType.PORTFOLIO_AVAILABLE_QTY_ALLOCATION://组合可用量分配
                    // Sells split by order-available quantity; buys and targets by available
                    // funds; anything else falls back to current position share.
                    if (calcParam.Dir == Direction.SELL && calcParam.TotalAvailableQty > 0)
                    {
                        qty = CalculateHelper.ConvertToInt64(account.StockPositionInfo.OrderAvailableQty / calcParam.TotalAvailableQty * orderQty);
                    }
                    else if (calcParam.Dir == Direction.BUY && calcParam.TotalAvailableAmt > 0)
                    {
                        var availableAmt = GetAvailableAmt(account, calcParam, buyDir);
                        var totalAmt = calcParam.TotalAvailableAmt;
                        // HK command orders convert funds to buyable quantity and divide by the
                        // buyable-quantity total instead of funds.
                        if (calcParam.IsCommand && calcParam.IsHK)
                        {
                            //指令港股非LG的按计算金额算指令分配数
                            availableAmt = calcParam.GetAvailableBuyQmt(availableAmt, calcPrice, calcParam.MinUnit);
                            totalAmt = calcParam.AvailableBuyQtyTotal;
                        }
                        qty = CalculateHelper.ConvertToInt64(availableAmt / totalAmt * orderQty);
                    }
                    else if (calcParam.Dir == Direction.TARGET && calcParam.TotalAvailableAmt > 0)
                    {
                        var availableAmt = GetAvailableAmt(account, calcParam, buyDir);
                        var totalAmt = calcParam.TotalAvailableAmt;
                        if (calcParam.IsCommand && calcParam.IsHK)
                        {
                            //指令港股非LG的按计算金额算指令分配数
                            availableAmt = calcParam.GetAvailableBuyQmt(availableAmt, calcPrice, calcParam.MinUnit);
                            totalAmt = calcParam.AvailableBuyQtyTotal;
                        }
                        qty = CalculateHelper.ConvertToInt64(availableAmt / totalAmt * orderQty);
                    }
                    else
                    {
                        qty = CalculateHelper.ConvertToInt64(account.StockPositionInfo.CurrentQty / calcParam.TotalPosiQty * orderQty);
                    }

                    break;
                case (int)AllotType.FINANCE_ALLOCATION://产品净值分配
                    if (CalculateHelper.ZeroJudge(calcParam.TotalProductNAV))
                    {
                        qty = CalculateHelper.ConvertToInt64(account.AccountInfo.ProductNAV / calcParam.TotalProductNAV * orderQty);
                    }
                    break;
                case (int)AllotType.AVERAGE_PARTICIPATION_VALUE://均价最相近
                    if (calcParam.Dir == Direction.BUY)
                    {
                        var availableAmt = GetAvailableAmt(account, calcParam, 0);
                        // Buys are capped by available funds over price, truncated, e.g. 10000 at
                        // price 30 against 500 gives 333. Sells are capped at the current
                        // position; other directions keep orderQty.
                        qty = (orderQty > (availableAmt / calcPrice)) ? (long)(availableAmt / calcPrice) : orderQty;
                        
                    }
                    else if (calcParam.Dir == Direction.SELL)
                    {
                        qty = (orderQty > account.StockPositionInfo.CurrentQty) ? (long)account.StockPositionInfo.CurrentQty : orderQty;
                    }
                    break;
            }
            return qty;
        }

    }
}
