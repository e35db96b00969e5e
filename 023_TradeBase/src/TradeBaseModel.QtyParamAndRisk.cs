/*
 * Estimates per-account order figures for trading screens and builds the rows sent to risk
 * pre-checks. TradeCalculateParam turns an account's computed order quantity (CalcOrderQty) into
 * QtyParameter, which is a ratio or an amount chosen by the quantity type, scaling prices by a
 * rate read from HKRateDC. TradeHKLGCalculateQty handles Hong Kong odd-lot selling: it takes the
 * part of the available holding below one board lot and writes the quantity, price and amount onto
 * the account. GetMultiRiskInfos walks the selected accounts with a positive CalcOrderQty and
 * calls GetRiskInfo one or more times per account, splitting or remapping directions for margin
 * trading and adding a row for the other exchange's stock source on HK orders.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.TradingInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public partial class TradeBaseModel
    {
        /// <summary>
        /// 常规交易和快速下单预估数量
        /// </summary>
        public void TradeCalculateParam(AccountItem account, CalcParam calcParam)
        {
            // The flag is false while QtyParameter is being rewritten and is set back to true once
            // a value is in place.
            account.m_IsNeedChangeQtyParameter = false;
            if (!account.IsSelect)
            {
                account.QtyParameter = 0;
                account.m_IsNeedChangeQtyParameter = true;
                return;
            }
            // A missing parameter or stock code zeroes the value but returns with the flag still
            // false, unlike the unselected case above.
            if (calcParam == null || null == calcParam.Stockcode)
            {
                account.QtyParameter = 0;
                return;
            }
            // Rate lookups use CNY unless the client type is HKPtongTrade, in which case the
            // stock's own currency is used.
            string currencyType = "CNY";
            //国家类型为港股账户通买卖
            if (calcParam.ClientType == WELVAVEX.Client.Commom.Enums.ClientType.HKPtongTrade && calcParam.Stockcode != null)
            {
                currencyType = calcParam.Stockcode.CurrencyType;
            }
            // rate is the multiplier applied to prices in the formulas below. amt is the per-share
            // figure: the account's actual limit price in command mode, otherwise AllAMT times the
            // rate.
            double rate = DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchangeNo), calcParam.Stockcode.ExchangeNo, calcParam.Dir, currencyType);
            double amt = (calcParam.IsCommand) ? (account.CommActualLimitPrice) : calcParam.AllAMT * rate;
            // In command mode the limit price has no rate applied yet. For HK non-odd-lot orders
            // other than TARGET, the rate is fetched again with the account's own direction and
            // multiplied in. TARGET formulas therefore always use the first rate.
            if (calcParam.IsCommand && calcParam.IsHK && calcParam.IsHKNonLG && calcParam.Dir != Direction.TARGET)
            {
                rate = DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchangeNo), calcParam.Stockcode.ExchangeNo, account.Direction, currencyType);
                amt *= rate;
            }
            // dnDir scales the order part of the TARGET formulas, so its sign decides whether the
            // order adds to or offsets the current holding.
            int dnDir = account.dir;
            int qtyType = calcParam.QtyTypeInfo.Qty_type;
            if (null != calcParam.Stockcode)
            {
                switch (qtyType)
                {       // 相当于单笔金额*汇率     
                    // Order value in units of ten thousand: 500 shares at amt 20 gives 500 * 20 /
                    // 10000 = 1.
                    case 2:
                    case 32:
                        account.QtyParameter = (account.CalcOrderQty * amt) / 10000;
                        break;
                    case 3:
                    case 8:
                    case 10:
                    case 11:
                    case 15:
                    case 16:
                    case 17:
                    case 19:
                    case 21:
                    case 22:
                    case 27:
                        // Percent of a net asset value chosen by the quantity type. Buy and sell
                        // give 100 * qty * amt / NAV, so 1000 shares at amt 10 against a NAV of
                        // 1,000,000 gives 1. Both need a positive amt and a non-zero NAV, else the
                        // value is 0.
                        double dNAV = GetNAVByQtyType(account, qtyType);
                        if (calcParam.Dir == Direction.BUY && amt > 0 && dNAV != 0)
                        {
                            account.QtyParameter = (100 * account.CalcOrderQty) / (dNAV / amt);
                        }
                        else if (calcParam.Dir == Direction.SELL && amt > 0 && dNAV != 0)
                        {
                            account.QtyParameter = (100 * account.CalcOrderQty) / (dNAV / amt);
                        }
                        else if (calcParam.Dir == Direction.TARGET && dNAV != 0)
                        {
                            // TARGET gives the percent of NAV held after the order, valuing both
                            // the order and the current position at last price times rate.
                            double cqty = 0;
                            double holdQty = 0;
                            // For type 21, the holding and the order also count the other
                            // exchange's part. A matching stock position (same asset account,
                            // direction and contract) adds its HoldQty, and OtherExchQty adds to
                            // the order quantity.
                            if (qtyType == 21)
                            {
                                StockPosiData sPosiData = DC.PosiDC.Ins.StockPosi.Find(_sinfo => _sinfo.AssetAccoNo == account.AssetAccoNo
                          && _sinfo.BSPL == account.dir
                          && _sinfo.Contrct == account.AccountInfo.ContractNo);
                                if (sPosiData != null)
                                {
                                    holdQty = sPosiData.HoldQty;
                                }
                                cqty = account.OtherExchQty;
                            }
                            // Example: CalcOrderQty 1000, dnDir 1, current 2000, last price 10,
                            // rate 1, NAV 1,000,000 gives 100 * (10000 + 20000) / 1000000 = 3.
                            account.QtyParameter = 100 * ((account.CalcOrderQty + cqty) * dnDir * calcParam.LastPrice * rate + (account.StockPositionInfo.CurrentQty + holdQty) * calcParam.LastPrice * rate) / dNAV;
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        break;
                    case 9:   //期初总资产
                        // Same percent as above, but against the opening evaluated NAV. Buy and
                        // sell here require it to be positive, while TARGET only requires it to be
                        // non-zero.
                        double dBeginNAV = account.AccountInfo.BeginEvaluNAVAsset;
                        if (calcParam.Dir == Direction.BUY && amt > 0 && dBeginNAV > 0)
                        {
                            account.QtyParameter = 100 * account.CalcOrderQty / (dBeginNAV / amt);
                        }
                        else if (calcParam.Dir == Direction.SELL && amt > 0 && dBeginNAV > 0)
                        {
                            account.QtyParameter = 100 * account.CalcOrderQty / (dBeginNAV / amt);
                        }
                        else if (calcParam.Dir == Direction.TARGET && dBeginNAV != 0)
                        {
                            account.QtyParameter = 100 * (account.CalcOrderQty * dnDir * calcParam.LastPrice * rate + account.StockPositionInfo.CurrentQty * calcParam.LastPrice * rate) / dBeginNAV;
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        break;
                    case 12:
                        if (calcParam.Dir == Direction.SELL && WELVAVEX.Client.Commom.Helper.CalculateHelper.ZeroJudge(account.StockPositionInfo.BeginQty))
                        {
                            // Share of the opening position kept after the sell, in percent:
                            // current 1200, opening 1000, sell 450 gives 75.
                            // A zero BeginQty gives 0.
                            account.QtyParameter = ((account.StockPositionInfo.CurrentQty - account.CalcOrderQty) / account.StockPositionInfo.BeginQty) * 100;
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        break;
                    case 13:
                        // Resulting position value in units of ten thousand. For any direction
                        // other than TARGET, QtyParameter keeps whatever value it had before this
                        // call.
                        if (calcParam.Dir == Direction.TARGET)
                        {
                            account.QtyParameter = ((account.StockPositionInfo.CurrentQty * calcParam.LastPrice * rate + (account.CalcOrderQty) * dnDir * calcParam.LastPrice * rate)) / 10000;
                        }
                        break;
                    case 4: //  份数
                        // Percent of the current holding: 300 of 1200 gives 25. ZeroJudge guards
                        // the division as in case 12.
                        if (WELVAVEX.Client.Commom.Helper.CalculateHelper.ZeroJudge(account.StockPositionInfo.CurrentQty))
                        {
                            account.QtyParameter = (100 * account.CalcOrderQty) / account.StockPositionInfo.CurrentQty;
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }

                        break;
                    case 5:
                        double dNAV_Avaliable = GetAvailable(account, calcParam, 0, 0);
                        // Zero quantity gives 0. Buy compares qty * amt with the available amount.
                        // Sell takes the quantity as a percent of dNAV_Avaliable, so 200 against
                        // 800 gives 25. Other directions, or a non-positive amt or available
                        // value, leave QtyParameter unchanged.
                        if (account.CalcOrderQty == 0)
                        {
                            account.QtyParameter = 0;
                        }
                        else
                        {
                            if (amt > 0 && calcParam.Dir == Direction.BUY)
                            {
                                double dAvailableAmt = GetAvailableAmt(account, calcParam, 0, false);
                                account.QtyParameter = (100 * account.CalcOrderQty) / (dAvailableAmt / amt);
                            }
                            else if (dNAV_Avaliable > 0 && calcParam.Dir == Direction.SELL)
                            {
                                account.QtyParameter = (100 * account.CalcOrderQty) / dNAV_Avaliable;
                            }
                        }
                        break;
                    case 7:
                        // Percent of the opening holding: 250 of 1000 gives 25.
                        if (WELVAVEX.Client.Commom.Helper.CalculateHelper.ZeroJudge(account.StockPositionInfo.BeginQty))
                        {
                            account.QtyParameter = (100 * account.CalcOrderQty) / account.StockPositionInfo.BeginQty;
                        }
                        else
                        {
                            account.QtyParameter = 0;
                        }
                        break;
                    // Other quantity types leave QtyParameter as it was.
                    default:
                        break;
                }
            }
            // Raised on every path that reached the switch, including those that left QtyParameter
            // unchanged.
            account.m_IsNeedChangeQtyParameter = true;
        }
        /// <summary>
        /// 港股零股交易数量试算,试算的结果是实际的数量
        /// </summary>
        /// <param name="account">账户</param>
        /// <param name="calcParam">试算参数</param>
        public long TradeHKLGCalculateQty(AccountItem account, CalcParam calcParam)
        {
            // The figures this method computes reach callers through the account's fields:
            // CalcOrderQty, CommActualLimitPrice, OrderAmt and the others written below.
            long orderQty = 0;
            if (calcParam == null)
            {
                return orderQty;
            }
            if (null == account)
            {
                return orderQty;
            }
            if (null == calcParam.Stockcode)
            {
                // Without a stock code, only CalcOrderQty is cleared.
                account.CalcOrderQty = 0;
                return orderQty;
            }
            // Direction is set to 31 before the selection check, so unselected accounts also leave
            // with it. The log record below describes the order as an odd-lot sell.
            account.Direction = 31;
            if (!account.IsSelect)
            {
                // An unselected account has its quantities and QtyParameter cleared, with the
                // change flag dropped and raised around the reset as in TradeCalculateParam.
                account.CalcOrderQty = 0;
                account.OtherExchQty = 0;
                account.m_IsNeedChangeQtyParameter = false;
                account.QtyParameter = 0;
                account.m_IsNeedChangeQtyParameter = true;
                return 0;
            }
            string currencyType = "CNY";
            //国家类型为港股账户通买卖
            if (calcParam.ClientType == WELVAVEX.Client.Commom.Enums.ClientType.HKPtongTrade && calcParam.Stockcode != null)
            {
                currencyType = calcParam.Stockcode.CurrencyType;
            }
            double rate = DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchangeNo), calcParam.Stockcode.ExchangeNo, calcParam.Dir, currencyType);
            long qty = 0;
            // amt starts as AllAMT times rate, and orderPrice starts as the entered price.
            double amt = calcParam.AllAMT * rate;
            double orderPrice = calcParam.Price;
            // With no limit price in command mode, the price is last price reduced by the
            // account's no-limit ratio. When a lower limit is published, the amount and the price
            // are raised to at least the lower limit.
            if (calcParam.IsCommand && calcParam.Price <= 0)
            {
                amt = (1 - account.CommNoLimitPriceRatio) * calcParam.LastPrice * rate;
                orderPrice = (1 - account.CommNoLimitPriceRatio) * calcParam.LastPrice;
                // Example: ratio 0.02, last price 50, rate 0.9 gives orderPrice 49 and amt 44.1. A
                // lower limit of 48 leaves orderPrice at 49 but raises amt to 48, because the
                // limit is compared without the rate.
                if (calcParam.RealTimeData.LowerLimitPrice != 0)
                {
                    amt = Math.Max(amt, calcParam.RealTimeData.LowerLimitPrice);
                    orderPrice = Math.Max(orderPrice, calcParam.RealTimeData.LowerLimitPrice);
                }
            }
            // Without position data it returns before any order field is written, so the account
            // keeps its earlier price and amount values.
            if (null == account.StockPositionInfo)
            {
                return 0;
            }
            // The odd lot is the remainder of the available quantity after whole board lots: 2350
            // available with MinUnit 500 gives 350. Command mode uses the command-available
            // quantity, and normal trading uses the order-available quantity.
            if (calcParam.IsCommand)
            {
                qty = (long)(account.StockPositionInfo.CommandAvailableQty % calcParam.Stockcode.MinUnit);
            }
            else
            {
                qty = (long)(account.StockPositionInfo.OrderAvailableQty % calcParam.Stockcode.MinUnit);
            }
            // A zero result only records a remark; the fields below are still written with it.
            if (qty <= 0)
            {
                account.CalcRemarkInfo = "订单计算结果为0";
            }

            // CommActualLimitPrice gets the derived price, while OrderPrice keeps the entered one,
            // which may be zero or negative in command mode.
            account.CommActualLimitPrice = orderPrice;
            account.CalcOrderQty = Math.Abs(qty);
            account.OrderPrice = calcParam.Price;
            account.AllAMT = calcParam.AllAMT;
            // With no entered price, OrderAmt is quantity times the derived amt; otherwise it is
            // AllAMT times quantity.
            account.OrderAmt = calcParam.Price <= 0 ? account.CalcOrderQty.Value * amt : calcParam.AllAMT * account.CalcOrderQty.Value;
            account.ExchangeNo = calcParam.Stockcode.ExchangeNo;
            account.OrderOtyMinUnit = calcParam.MinUnit;
            string strRecord = string.Format(calcParam.ClientType + "订单，账户：{0}，净值:{1},持仓数量{2},数量参数：{3}{4} ,订单数量{5},最新价{6},订单价格{7} ,可用金额{8}，证券代码：{9}，订单方向：零股卖出。",
                        account.AccountInfo, account.AccountInfo.NAV, (account.StockPositionInfo == null) ? 0 : account.StockPositionInfo.OrderAvailableQty, calcParam.Volume, calcParam.VolumeUnit, account.OrderQty, calcParam.LastPrice,
                               calcParam.Price, GetAvailableAmt(account, calcParam, 0, false), calcParam.Stockcode.StockCode);
            LogHelper.Logger.Debug(strRecord);
            return orderQty;
        }
        /// <summary>
        /// Builds risk pre-check rows for every selected account with a positive CalcOrderQty; null
        /// accounts give an empty list. buyDir and sellDir decide how margin-trading directions are
        /// split or remapped.
        /// </summary>
        public List<RiskCalcModel> GetMultiRiskInfos(IList<AccountItem> accounts, int batchNo, CalcParam calcParam, int buyDir = 0, int sellDir = 0)
        {
            if (null == accounts)
            {
                return new List<RiskCalcModel>();
            }
            List<RiskCalcModel> lstRet = new List<RiskCalcModel>();
            foreach (var item in accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0))
            {
                bool isSplit = false;
                //查看是否是两融融资融券情况，两融拆分账户做不同的方向。
                if (item.Direction == 1)
                {
                    // With direction 1 and buyDir 3 or 4, the order splits into a NormalQty row
                    // with direction 1 and a MarginQty row with direction 5, each added only when
                    // positive. For example, normal 300 and margin 200 give two rows. The split
                    // replaces the single CalcOrderQty row.
                    if (buyDir == 3 || buyDir == 4)
                    {
                        if (item.NormalQty > 0)
                        {
                            RiskCalcModel tempModel = GetRiskInfo(item, batchNo, calcParam, item.NormalQty, false);
                            tempModel.Direction = 1;
                            lstRet.Add(tempModel);
                        }
                        if (item.MarginQty > 0)
                        {
                            RiskCalcModel tempModel = GetRiskInfo(item, batchNo, calcParam, item.MarginQty, false);
                            tempModel.Direction = 5;
                            lstRet.Add(tempModel);
                        }
                        isSplit = true;
                    }
                }
                if (!isSplit)
                {
                    // Otherwise one row carries the whole CalcOrderQty. Direction 1 becomes 5 when
                    // buyDir is 2 and 8 when buyDir is 5, and direction 2 becomes 7 when sellDir
                    // is 8.
                    RiskCalcModel model = GetRiskInfo(item, batchNo, calcParam, item.CalcOrderQty.Value, false);

                    //买券=卖出开仓 的情况
                    if (item.Direction == 1 && buyDir == 2)
                    {
                        model.Direction = 5;
                    }
                    //买入平仓情况，收到还券直接划账的报单上送时是买入，风控文件里是MARGIN_REPAY，特殊处理下,有股票持仓可平仓
                    else if (item.Direction == 1 && buyDir == 5)
                    {
                        model.Direction = 8;
                    }
                    //卖出平仓情况
                    else if (item.Direction == 2 && sellDir == 8)
                    {
                        model.Direction = 7;
                    }
                    lstRet.Add(model);
                }
                //港股才判断券源
                if (calcParam.IsHK)
                {
                    //信用买入或一键下达卖出，先委托自己的券，有多余的，再委托沪市或深市的券
                    if (calcParam.IsCommand || (calcParam.QtyTypeInfo.Qty_type == 21 && item.Direction == 2))
                    {
                        if (item.OtherExchQty > 0)
                        {
                            RiskCalcModel tempModel2 = GetRiskInfo(item, batchNo, calcParam, (long)item.OtherExchQty, true);
                            lstRet.Add(tempModel2);
                        }
                    }
                }
            }

            return lstRet;
        }
        /// <summary>
        /// Fills one risk row for totalQty shares from the account, the stock and the calculation
        /// parameters.
        /// </summary>
        public RiskCalcModel GetRiskInfo(AccountItem account, int bactchNo, CalcParam calcParam, long totalQty, bool isOther)
        {
            RiskCalcModel model = new RiskCalcModel();
            model.Product_No = account.AccountInfo.ProductNo;
            model.Exch_group_No = account.AccountInfo.ExchGroupNo;
            model.Product_Name = account.AccountInfo.ProductName;
            model.Exch_group_name = account.AccountInfo.ExchGroupName;
            model.StockCode = calcParam.Stockcode.Code;
            model.StockName = calcParam.Stockcode.Name;
            model.ContrcDir = account.ContrcDir;
            model.HedgeType = account.HedgeType;
            if (isOther)
            {                                                                                    //sse  sze    set  hk
                // isOther rows swap the exchange: 3 becomes 4, and any other exchange becomes 3.
                model.Exchange_no = (calcParam.Stockcode.ExchangeNo == 3) ? 4 : 3;               //3    4   
            }
            else
            {
                model.Exchange_no = calcParam.Stockcode.ExchangeNo;
            }
            // PriceType defaults to the price-type info or 1, and is overwritten below by
            // PriceType.ParamTag when that is set.
            model.PriceType = (null != calcParam.PriceTypeInfo) ? calcParam.PriceTypeInfo.Price_type : 1;
            model.StockType = calcParam.Stockcode.StockType;
            model.CurrencyType = calcParam.Stockcode.CurrencyType;
            model.AssetAccoNo = account.AccountInfo.AssetAccoNo;
            // Trigger stage is 1 for command orders, 4 for algorithmic trades, and 2 otherwise.
            model.Trig_Stage_Type = (calcParam.IsCommand) ? 1 : calcParam.IsArithmeticTrade ? 4 : 2;
            model.Direction = account.Direction;
            model.OrderQty = totalQty;
            // The after-order holding ratio from the account is scaled by 100 before it is stored.
            model.After_Hold_nav_ratio = account.getAfterNavRatio(calcParam.QtyTypeInfo.Qty_type, calcParam.LastPrice, 0, calcParam.GetRateByDirction(account, account.Direction)) * 100;
            model.OperatorID = account.CommandOperator;
            model.StockAccount = account.StockAccount;
            if (calcParam != null && null != calcParam.PriceType)
            {
                //通篮，一键下达的试算值与下单值在控制类端的口径不同
                model.PriceType = calcParam.PriceType.ParamTag;    //算法交易类型
            }

            // An algorithmic trade whose strategy price type has Qty_type 1 goes out with limit 0
            // and is valued at last price. An entered or required price uses the account's
            // OrderPrice and values the row at AllAMT per share. Otherwise the limit is 0 and the
            // row is valued at the upper limit price. A missing RealTimeData gives an amount of 0.
            if (null != calcParam.StrategyParamModel && calcParam.IsArithmeticTrade && calcParam.StrategyParamModel.PriceType.Qty_type == 1)
            {
                model.LimitPrice = 0;
                model.OrderAmt = null == calcParam.RealTimeData ? 0 : calcParam.RealTimeData.LastPrice * model.OrderQty;
            }
            else if (calcParam.NeedPrice)
            {
                model.LimitPrice = account.OrderPrice;
                model.OrderAmt = model.OrderQty * account.AllAMT;
            }
            else if (account.OrderPrice != 0)
            {
                model.LimitPrice = account.OrderPrice;
                model.OrderAmt = model.OrderQty * account.AllAMT;
            }
            else
            {
                model.LimitPrice = 0;
                model.OrderAmt = null == calcParam.RealTimeData ? 0 : calcParam.RealTimeData.UpperLimitPrice * model.OrderQty;
            }
            // The CurrencyType set earlier from the stock is replaced here by HKD or CNY,
            // depending only on IsHK.
            model.CurrencyType = calcParam.IsHK ? "HKD" : "CNY";
            model.RiskStatus = "正在试算";
            // Str_Temp joins product, exchange group and asset account with hyphens, for example
            // P1-G2-A3.
            model.Str_Temp = string.Concat(account.AccountInfo.ProductNo, "-", account.AccountInfo.ExchGroupNo, "-", account.AccountInfo.AssetAccoNo);
            return model;
        }
    }
}
