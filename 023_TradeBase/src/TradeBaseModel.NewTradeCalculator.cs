/*
 * Works out starting availability for an account and splits one requested order across several
 * accounts, writing each account's share into its CalcOrderQty. GetBeginAvailable picks cash or
 * shares by direction. CalcEnable hands out lots in repeated passes over the accounts and checks
 * each growing share with IsAvailableEnough before keeping it. Shares build up on the account
 * objects, so each pass, and each later call, starts from what CalcOrderQty already holds. A
 * volume is either a share count (Qty_type 1) or an amount in units of ten thousand yuan (Qty_type
 * 2), which is turned into shares at AllAMT times an exchange rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Helper;
using System.Collections.Concurrent;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public partial class TradeBaseModel
    {

        #region 新版交易计算器

        /// <summary>
        /// 取得期初可用额度
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public double GetBeginAvailable(AccountItem account, CalcParam calcParam)
        {
            // A buy is limited by cash; any other direction, sell or target, is limited by shares
            // held at the start.
            if (Direction.BUY == calcParam.Dir)
            {
                return GetBeginAvailableAmt(account, calcParam);
            }
            else
            {
                return GetBeginAvailableQty(account, calcParam);
            }
        }

        /// <summary>
        /// 取得期初可用资金额度
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public double GetBeginAvailableAmt(AccountItem account, CalcParam calcParam)
        {
            return account.AccountInfo.BeginAmt;
        }

        /// <summary>
        /// 取得期初可用资金额度
        /// </summary>
        /// <param name="cpitaldata"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public double GetBeginAvailableAmt(CapitalData cpitaldata, CalcParam calcParam)
        {
            return cpitaldata.BeginAmt;
        }

        /// <summary>
        /// 取得期初可用股票额度
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public double GetBeginAvailableQty(AccountItem account, CalcParam calcParam)
        {
            // Reads BeginQty from the account's StockPositionInfo, the opening share count used
            // for every direction other than buy.
            return account.StockPositionInfo.BeginQty;
        }

        /// <summary>
        /// 计算拆单份数，按手数下单
        /// </summary>
        /// <param name="totalQty"></param>
        /// <param name="accounts"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public bool CalcEnable(double totalQty, IEnumerable<AccountItem> accounts, CalcParam calcParam)
        {
            if (calcParam.Stockcode == null)
            {
                return false;
            }
            if (calcParam.Stockcode == null ||
                accounts == null ||
                accounts.Count() == 0)
            {
                return false;
            }
            
            // Only share counts (1) and amounts (2) can be split, and a TARGET direction never is;
            // each of these cases returns false with no account touched.
            if ((calcParam.QtyTypeInfo.Qty_type != 1 && calcParam.QtyTypeInfo.Qty_type != 2) || calcParam.Dir == Direction.TARGET)
            {
                return false;
            }

            int i = 0;
            long voletemp = 0;
            double tempVolume = 0;
            if (calcParam.QtyTypeInfo.Qty_type == 1)
            {
                if (calcParam.Dir == Direction.BUY)
                {
                    // Buys are cut down to whole lots, so a Volume of 1050 with MinUnit 100 gives
                    // 1000; sells keep an odd remainder because a position may be closed down to
                    // its last share.
                    voletemp = (CalculateHelper.ConvertToInt64(calcParam.Volume) / calcParam.MinUnit) * calcParam.MinUnit;
                }
                else
                {
                    voletemp = (long)calcParam.Volume;
                }
                // What is still to be placed is the rounded volume minus totalQty.
                tempVolume = voletemp - totalQty;
                long singleQty = 0;

                // When the accounts together hold no more than is requested, each account simply
                // takes everything it has left, and tempVolume is set to zero so the even split
                // below is skipped.
                if (calcParam.TotalAvailableQty - voletemp <= 0)//符合短包拆单逻辑资金不够情况销售拆出来额度，优先使用。
                {
                    foreach (var tempAccount in accounts)
                    {
                        singleQty = 0;
                        if (calcParam.Dir == Direction.BUY)
                        {
                            // Cash available divided by the model's CalcPrice gives the shares the
                            // account can buy; taking away shares already assigned and cutting to
                            // whole lots gives what this account can still take.
                            double available = GetAvailableAmt(tempAccount, calcParam, 0) / CalcPrice;

                            double tempCalcAvailable = (double)tempAccount.CalcOrderQty;//已接单部分
                            singleQty = CalculateHelper.ConvertToInt64(available - tempCalcAvailable) / calcParam.MinUnit * calcParam.MinUnit;
                        }
                        else if (calcParam.Dir == Direction.SELL && tempAccount.StockPositionInfo != null)
                        {
                            double available = tempAccount.StockPositionInfo.OrderAvailableQty;

                            double tempCalcAvailable = (double)tempAccount.CalcOrderQty;//已接单部分
                            // For sells the leftover sellable shares are taken as they are, odd
                            // lots included.
                            singleQty = (long)(available - tempCalcAvailable);
                        }
                        tempAccount.CalcOrderQty = tempAccount.CalcOrderQty + singleQty;
                    }
                    
                    tempVolume = 0;
                }

                
                // The even split runs only while at least one lot is left, the total available
                // covers the rounded volume, and the volume goes beyond totalQty.
                if (tempVolume >= calcParam.MinUnit && calcParam.TotalAvailableQty >= voletemp && voletemp > totalQty)//少余多撤为进入定制修改逻辑
                {
                    // Each pass offers every account a share; buys stop once less than a lot is
                    // left, while sells carry on down to the last odd share.
                    while ((calcParam.Dir == Direction.BUY && tempVolume >= calcParam.MinUnit) || (calcParam.Dir == Direction.SELL && tempVolume > 0))
                    {
                        // i counts accounts that took nothing in this pass; it also shrinks the
                        // divisor, so later accounts get a bigger part of what is left.
                        i = 0;
                        foreach (AccountItem tempAccount in accounts)
                        {
                            // Example: with 1000 shares left, 3 accounts, none refused and MinUnit
                            // 100, 1000/3 gives 333 and integer lot division gives 300.
                            singleQty = (CalculateHelper.ConvertToInt64(tempVolume / (accounts.Count() - i)) / calcParam.MinUnit) * calcParam.MinUnit;
                            // An odd remainder of a sell is offered whole.
                            if (calcParam.Dir == Direction.SELL && tempVolume < calcParam.MinUnit)
                            {
                                singleQty = (long)tempVolume;
                            }
                            // A share of zero is raised to one lot while a lot is left, so a
                            // remainder smaller than accounts × MinUnit still gets placed: 200
                            // left over 3 accounts gives 0 each, which is raised to 100.
                            if (singleQty < calcParam.MinUnit && tempVolume >= calcParam.MinUnit)
                            {
                                singleQty = calcParam.MinUnit;
                            }

                            //添加科创板与精确个股的最少余数检查
                            if (calcParam.Stockcode != null && ContractCodeCenter.IsSTARMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode))
                            {
                                // On the STAR market a buy is dropped unless the account's total
                                // share reaches Stockcode.MinQty.
                                if (calcParam.Dir == Direction.BUY)
                                {
                                    if (tempAccount.CalcOrderQty.Value + singleQty < calcParam.Stockcode.MinQty)
                                    {
                                        singleQty = 0;
                                    }
                                }
                                else if (calcParam.Dir == Direction.SELL)
                                {
                                    // A sell from a position of at least MinQty must also bring
                                    // the total to MinQty and is then cut to whole lots; a smaller
                                    // position may only be sold by matching CurrentQty exactly.
                                    if (tempAccount.StockPositionInfo != null && tempAccount.StockPositionInfo.CurrentQty >= calcParam.Stockcode.MinQty)
                                    {
                                        if (tempAccount.CalcOrderQty.Value + singleQty < calcParam.Stockcode.MinQty)
                                        {
                                            singleQty = 0;
                                        }
                                        else
                                        {
                                            singleQty = (singleQty / calcParam.MinUnit) * calcParam.MinUnit;
                                        }
                                    }
                                    else
                                    {
                                        //非整卖(含零股)可持仓全卖
                                        if (tempAccount.StockPositionInfo == null || tempAccount.CalcOrderQty.Value + singleQty != tempAccount.StockPositionInfo.CurrentQty)
                                        {
                                            singleQty = 0;
                                        }
                                        else
                                        {
                                            singleQty = (singleQty / calcParam.MinUnit) * calcParam.MinUnit;
                                        }
                                    }
                                }
                            }

                            //卖出持仓不足整手部分（可能是一零散股或多个零散股）
                            if (calcParam.Dir == Direction.SELL && tempVolume < calcParam.MinUnit)
                            {
                                // An odd-lot sell remainder goes only to an account whose total
                                // would then equal all its sellable shares, so odd shares are sold
                                // only by clearing them.
                                if (tempAccount.StockPositionInfo == null || tempAccount.CalcOrderQty.Value + singleQty != tempAccount.StockPositionInfo.OrderAvailableQty)
                                {
                                    singleQty = 0;
                                }
                            }
                            if (singleQty >= calcParam.MinUnit || (calcParam.Dir == Direction.SELL && singleQty > 0))//得出零散股份或整手股份单开是否够买
                            {
                                // The check uses the account's cumulative share rather than this
                                // piece alone, so earlier passes count against the same cash or
                                // position.
                                if (IsAvailableEnough(
                                    CalcPrice,
                                    tempAccount.CalcOrderQty.Value + singleQty,
                                    tempAccount,
                                    calcParam
                                    ))
                                {


                                    tempAccount.CalcOrderQty = tempAccount.CalcOrderQty + singleQty;
                                    tempVolume = tempVolume - singleQty;

                                }
                                else
                                {
                                    // A refused account keeps its earlier share; counting it here
                                    // ends the loop once every account refuses in the same pass.
                                    i++;
                                }

                            }
                            else
                            {
                                i++;
                            }
                            if (tempVolume <= 0)
                            {
                                break;
                            }
                        }
                        // Every account refused in this pass, so more passes cannot place anything
                        // further, and the split stops with tempVolume possibly still above zero.
                        if (i >= accounts.Count())
                        {
                            break;
                        }
                    }
                }
            }
            else if (calcParam.QtyTypeInfo.Qty_type == 2)
            {
                // Volume is in ten-thousands of yuan, so 5 becomes 50000; the amounts the accounts
                // already carry in OrderAmtRMB are then taken away.
                double yuan = calcParam.Volume * 10000;
                tempVolume = yuan - accounts.Sum(p => p.OrderAmtRMB);
                long singleQty = 0;
                if (tempVolume > 0 || (calcParam.Dir == Direction.BUY && calcParam.TotalAvailableAmt >= yuan))
                {


                    // With no price, lots never use up the amount and the split would not end, so
                    // nothing is split.
                    while (tempVolume > 0 && CalculateHelper.ZeroJudge(calcParam.AllAMT))
                    {
                        i = 0;
                        foreach (var tempAccount in accounts)
                        {
                            // Shares are priced in CNY unless the client type is STAR, which uses
                            // the stock's own currency.
                            string fromCurreny = "CNY";
                            if (calcParam.ClientType == ClientType.STAR)
                            {
                                fromCurreny = calcParam.Stockcode.CurrencyType;
                            }
                            double rate = DC.HKRateDC.Ins.GetRate(new AccountKey(
                                    tempAccount.PdNo,
                                    tempAccount.AssetAccoNo,
                                    tempAccount.ExchangeNo
                                ), calcParam.Stockcode.ExchangeNo, calcParam.Dir, fromCurreny);


                            // Cost per share in the account's currency; for example AllAMT 10 with
                            // rate 1 gives a price of 10.
                            double price = calcParam.AllAMT * rate;

                            // Example: 50000 left over 2 accounts at price 10 with MinUnit 100
                            // gives 25000/10, which is 2500 shares and already whole lots.
                            singleQty = CalculateHelper.ConvertToInt64((tempVolume / (accounts.Count() - i)) / price) / calcParam.MinUnit * calcParam.MinUnit;
                            // A share below one lot is lifted to a full lot only while a whole
                            // lot's worth is left, so the requested amount is not exceeded.
                            if (singleQty < calcParam.MinUnit && tempVolume >= calcParam.MinUnit * price)
                            {
                                singleQty = calcParam.MinUnit;
                            }

                            //添加科创板与精确个股的最少余数检查
                            if (calcParam.Stockcode != null && ContractCodeCenter.IsSTARMarketCode(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.StockCode))
                            {
                                // These are the same STAR minimum checks as in the share-count
                                // branch.
                                if (calcParam.Dir == Direction.BUY)
                                {
                                    if (tempAccount.CalcOrderQty.Value + singleQty < calcParam.Stockcode.MinQty)
                                    {
                                        singleQty = 0;
                                    }
                                }
                                else if (calcParam.Dir == Direction.SELL)
                                {
                                    if (tempAccount.StockPositionInfo != null && tempAccount.StockPositionInfo.CurrentQty >= calcParam.Stockcode.MinQty)
                                    {
                                        if (tempAccount.CalcOrderQty.Value + singleQty < calcParam.Stockcode.MinQty)
                                        {
                                            singleQty = 0;
                                        }
                                        else
                                        {
                                            singleQty = (singleQty / calcParam.MinUnit) * calcParam.MinUnit;
                                        }
                                    }
                                    else
                                    {
                                        //非整卖(含零股)可持仓全卖
                                        if (tempAccount.StockPositionInfo == null || tempAccount.CalcOrderQty.Value + singleQty != tempAccount.StockPositionInfo.CurrentQty)
                                        {
                                            singleQty = 0;
                                        }
                                        else
                                        {
                                            singleQty = (singleQty / calcParam.MinUnit) * calcParam.MinUnit;
                                        }
                                    }
                                }
                            }

                            if (singleQty >= calcParam.MinUnit)
                            {
                                // Checked at this price against the account's cumulative share; on
                                // success the amount spent, shares times price, is taken from
                                // tempVolume.
                                if (IsAvailableEnough(
                                    price,
                                    tempAccount.CalcOrderQty.Value + singleQty,
                                    tempAccount,
                                    calcParam
                                    ))
                                {

                                    tempAccount.CalcOrderQty = tempAccount.CalcOrderQty + singleQty;
                                    tempVolume = tempVolume - singleQty * price;



                                }
                                else
                                {
                                    // When the full share does not fit, the account takes whatever
                                    // cash or sellable shares it has left instead (whole lots for
                                    // buys, odd shares allowed for sells) and is still counted as
                                    // refused, so later accounts divide by fewer.
                                    singleQty = 0;
                                    if (calcParam.Dir == Direction.BUY)
                                    {
                                        double available = GetAvailableAmt(tempAccount, calcParam, 0) / price;

                                        double tempCalcAvailable = (double)tempAccount.CalcOrderQty;//已接单部分
                                        singleQty = CalculateHelper.ConvertToInt64(available - tempCalcAvailable) / calcParam.MinUnit * calcParam.MinUnit;
                                    }
                                    else if (calcParam.Dir == Direction.SELL && tempAccount.StockPositionInfo != null)
                                    {
                                        double available = tempAccount.StockPositionInfo.OrderAvailableQty;

                                        double tempCalcAvailable = (double)tempAccount.CalcOrderQty;//已接单部分
                                        singleQty = (long)(available - tempCalcAvailable);
                                    }
                                    tempAccount.CalcOrderQty = tempAccount.CalcOrderQty + singleQty;
                                    tempVolume = tempVolume - singleQty * price;
                                    i++;
                                }
                            }
                            else
                            {
                                i++;
                            }

                            if (tempVolume <= 0)
                            {
                                break;
                            }
                        }
                        // The loop ends when every account was counted as refused in one pass.
                        if (i >= accounts.Count())
                        {
                            break;
                        }

                    }
                }
            }
            // True only means the split ran; it does not show whether the whole volume was placed.
            return true;
        }

        /// <summary>
        /// 可用金额是否足够
        /// </summary>
        /// <param name="price"></param>
        /// <param name="Qty"></param>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public bool IsAvailableEnough(double price, long Qty, AccountItem account, CalcParam calcParam)
        {
            // An algorithmic trade whose operator fails the strategy position check skips the
            // share limit below; the amount limit is skipped in the same way when
            // CheckValidStrategyAmt fails.
            bool IsQtyLimit = true;
            // This is the cash compared against Qty × price for buys.
            double available = GetAvailableAmt(account, calcParam, 0);
            
            if (
                calcParam.IsArithmeticTrade &&
                !OperatorManager.Instance.GetOperatorInfo().CheckValidStrategyPosi()
                )
            {
                IsQtyLimit = false;
            }
            bool IsAmtLimit = true;
            if (
                calcParam.IsArithmeticTrade &&
                !OperatorManager.Instance.GetOperatorInfo().CheckValidStrategyAmt()
                )
            {
                IsAmtLimit = false;
            }

            if (account == null)
            {
                return false;
            }

            //资金不足
            if (
                IsAmtLimit &&
                calcParam.Dir == Direction.BUY &&
                Qty * price > available)
            {
                // A buy fails when Qty × price is more than the cash, for example 500 shares at 10
                // against 4000 available.
                return false;
            }



            //持仓不足
            if (
                IsQtyLimit &&
                calcParam.Dir == Direction.SELL)
            {
                // A sell fails when there is no position or Qty is more than OrderAvailableQty;
                // other directions, such as TARGET, pass both checks.
                if (account.StockPositionInfo == null || Qty > account.StockPositionInfo.OrderAvailableQty)
                {
                    return false;
                }

            }
            return true;
        }


        /// <summary>
        /// Runs TradeCalculateParam for each account in list order with the same calcParam.
        /// </summary>
        public void MultiTradeCalculateParam(IList<AccountItem> accounts, CalcParam calcParam )
        {
           foreach (var e in accounts)
		   {
			  TradeCalculateParam(e,calcParam);
           };
        } 

        #endregion
    }
}
