/*
 * Splits an order quantity or money amount across the accounts of one product for smart allotment,
 * and supplies the per-account figures those splits rest on. DistributeProdQty and
 * DistributeNavType gather the peers in calcParam.accounts that share the account's PdNo and group
 * them by exchange group and asset account. They sum a basis over the groups and hand the account
 * its proportional part; DistributeNavType then divides that part again inside the exchange group.
 * GetAvailable chooses between GetAvailableAmt (money) and GetAvailableQty (shares), and
 * GetNAVByQtyType maps a quantity-type code to an asset figure. The CalcTarget overloads and
 * GetNotExeLimitPrice turn a target balance or difference into a signed quantity and a price,
 * using the HKRateDC rate; one CalcTarget returns its price through a ref parameter and the other
 * writes CalcRemarkInfo on the account.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using WELVAVEX.Client.DataCenter.Data;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Commom.Helper;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.Contract.DataContract;
using WELVAVEX.Client.DataCenter.DC.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.PanKou;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public partial class TradeBaseModel
    {
        /// <summary>
        /// 智能分配产品
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public long DistributeProdQty(AccountItem account, CalcParam calcParam, long orderQty, double calcPrice)
        {
            // A null account gets 0 before calcParam or its account list is read at all.
            if (account == null)
                return 0;

            // tmp starts as the whole order, so an allotment type that matches no case, including
            // 0 when AllotTypeInfo is null, gives this account the full orderQty.
            double tmp = (double)orderQty;
            int Qty_type = calcParam.AllotTypeInfo == null ? 0 : calcParam.AllotTypeInfo.Qty_type;
            // The query is deferred and re-run by each Count or Sum below. Weight, Nav and
            // ProductNAV bases take only the first member of each group, while position,
            // begin-amount and available bases add up every member.
            var GroupBy = calcParam.accounts.Where(p => p.PdNo == account.PdNo).GroupBy(p => new { p.ExchGroupNo, p.AssetAccoNo });

            switch (Qty_type)
            {
                case 1: //平均
                    // Both operands are long, so this is integer division: 100 over 3 groups gives
                    // 33, and the remainder of 1 is not handed to any account here.
                    tmp = orderQty / GroupBy.Count();
                    break;
                case 2: //权重
                    double SumWeightRatio = GroupBy.Sum(p => p.First().WeightRatio);
                    // Example: weights 2 and 3 with an order of 100 give 100 * 2 / 5 = 40 for the
                    // weight-2 account.
                    tmp = orderQty * account.WeightRatio / SumWeightRatio;
                    break;
                case 3: //净值
                    double Nav = GroupBy.Sum(p => p.First().Nav);
                    tmp = orderQty * account.Nav / Nav;
                    break;
                case 4: //当前仓位
                    // Without a position record the account has no share of the current holdings,
                    // so it gets 0 before the total is even built.
                    if (account.StockPositionInfo == null) return 0;
                    double CurrentQty = GroupBy.Sum(p => p.Sum(o => o.StockPositionInfo == null ? 0 : o.StockPositionInfo.CurrentQty));

                    // A total at or below 0.00001 is treated as empty, so the division below never
                    // runs on a zero or near-zero holding total.
                    if (CurrentQty <= 0.00001)
                        return 0;

                    double cq = account.StockPositionInfo == null ? 0 : account.StockPositionInfo.CurrentQty;
                    // Example: 300 held out of 1,000 across the product, with an order of 500,
                    // gives 500 * 300 / 1,000 = 150.
                    tmp = orderQty * cq / CurrentQty;
                    break;
                case 5: //初始仓位
                    // Buying splits by starting cash (BeginAmt), while any other direction splits
                    // by starting holdings (BeginQty), each with its own near-zero guard.
                    if (calcParam.Dir == Direction.BUY)
                    {
                        double BeginAmt1 = GroupBy.Sum(p => p.Sum(o => o.AccountInfo.BeginAmt));

                        if (BeginAmt1 <= 0.00001)
                            return 0;

                        double BeginAmt2 = account.AccountInfo.BeginAmt;
                        tmp = orderQty * BeginAmt2 / BeginAmt1;
                    }
                    else
                    {
                        if (account.StockPositionInfo == null) return 0;
                        double BeginQty = GroupBy.Sum(p => p.Sum(o => o.StockPositionInfo == null ? 0 : o.StockPositionInfo.BeginQty));

                        if (BeginQty <= 0.00001)
                            return 0;

                        double bq = account.StockPositionInfo == null ? 0 : account.StockPositionInfo.BeginQty;
                        tmp = orderQty * bq / BeginQty;
                    }
                    break;
                case 6://可用
                    // GetAvailable returns money for BUY and shares for most other directions. The
                    // sum and this account's own figure use the same calcParam, so the ratio stays
                    // in one unit.
                    double sumAvailable = GroupBy.Sum(p => p.Sum(o => GetAvailable(o, calcParam)));

                    double a = GetAvailable(account, calcParam);


                    // A near-zero total leaves nothing to split by, so the account gets 0.
                    if (sumAvailable <= 0.00001)
                        return 0;
                    tmp = orderQty * a / sumAvailable;
                    break;
                case 7://浮动净值
                    // Each (exchange group, asset account) group adds the ProductNAV of its first
                    // member only.
                    double ProdAsset = GroupBy.Sum(p => p.First().AccountInfo.ProductNAV);

                    tmp = orderQty * account.AccountInfo.ProductNAV / ProdAsset;
                    break;

                case 10://可开数量
                    // This case caps rather than splits. A buy is limited to what the available
                    // cash buys at calcPrice: 10,000 at 25 caps at 400, so an order of 500 becomes
                    // 400 and an order of 300 stays 300. A sell is capped at the current position,
                    // and any other direction keeps orderQty.
                    if (calcParam.Dir == Direction.BUY)
                    {
                        double Available = GetAvailableAmt(account, calcParam, 0);

                        // With calcPrice 0 and positive cash, the double quotient is infinite, so
                        // the comparison fails and orderQty passes uncapped.
                        tmp = orderQty > Available / calcPrice ? (long)(Available / calcPrice) : orderQty;
                    }
                    else if (calcParam.Dir == Direction.SELL)
                    {
                        // An account with no position record has nothing to sell.
                        if (account.StockPositionInfo == null) return 0;
                        tmp = orderQty > account.StockPositionInfo.CurrentQty ? (long)account.StockPositionInfo.CurrentQty : orderQty;
                    }

                    break;
                default:
                    break;
            }
            // The cast truncates toward zero, so a share of 33.9 becomes 33.
            return (long)tmp;
        }
        /// <summary>
        /// 智能分配资金
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public double DistributeNavType(AccountItem account, CalcParam calcParam, double Nav)
        {
            // Fee-based allotment returns the amount unchanged, before the ratio-type check or any
            // grouping.
            if (calcParam.AllotTypeInfo != null && calcParam.AllotTypeInfo.Qty_type == (int)AlocateType.AlocateTypeFee
            ) //按手续费
                return Nav;

            // The nullable result picks the path. Null runs the proportional two-stage split
            // below, true splits evenly across asset accounts in the exchange group, and false
            // falls through to return Nav unchanged.
            var IsRatioType = calcParam.IsRatioQtyType(calcParam.QtyTypeInfo.Qty_type);
            if (IsRatioType == null)
            {
                // The unsplit amount is kept for the case where the account's exchange group is
                // not found among the groups.
                double originalNav = Nav;
                var GroupBy = calcParam.accounts.Where(p => p.PdNo == account.PdNo).GroupBy(p => new { p.ExchGroupNo, p.AssetAccoNo });
                // This first switch reduces Nav to the share of the account's whole exchange group
                // or account; the switch at 254 then divides that share inside the group.
                switch (calcParam.AllotTypeInfo == null ? 0 : calcParam.AllotTypeInfo.Qty_type)
                {
                    case 1: //平均
                        Nav = (Nav / GroupBy.Count());
                        break;
                    case 2: //权重
                        var SumWeightRatio = GroupBy.Sum(p => p.First().WeightRatio);
                        Nav = Nav * account.WeightRatio / SumWeightRatio;
                        break;
                    case 3: //净值
                        var NavAll = GroupBy.Sum(p => p.First().Nav);
                        Nav = Nav * account.Nav / NavAll;
                        break;
                    case 4: //当前仓位
                        if (account.StockPositionInfo == null) return 0;
                        var CurrentQty = GroupBy.Sum(p => p.Sum(o => o.StockPositionInfo == null ? 0 : o.StockPositionInfo.CurrentQty));
                        if (CurrentQty <= 0.00001)
                            return 0;
                        // Only groups whose first member has the account's ExchGroupNo count here.
                        // Example: Nav 1,000,000 with the exchange group holding 400 of 1,000
                        // gives 400,000.
                        var CurrentQty2 = GroupBy.Sum(p =>
                        {
                            if (p.First().ExchGroupNo != account.ExchGroupNo)
                                return 0;
                            return p.Sum(o => o.StockPositionInfo == null ? 0 : o.StockPositionInfo.CurrentQty);
                        });
                        Nav = Nav * CurrentQty2 / CurrentQty;
                        break;
                    case 5: //初始仓位
                        if (calcParam.Dir == Direction.BUY)
                        {
                            var BeginAmt1 = GroupBy.Sum(p => p.Sum(o => o.AccountInfo.BeginAmt));
                            var BeginAmt2 = GroupBy.Sum(p =>
                            {
                                if (p.First().ExchGroupNo != account.ExchGroupNo)
                                    return 0;
                                return p.Sum(o => o.AccountInfo.BeginAmt);
                            });
                            // The exchange group's starting cash over the product's starting cash
                            // scales Nav to the group's share.
                            Nav = Nav * BeginAmt2 / BeginAmt1;
                        }
                        else
                        {
                            if (account.StockPositionInfo == null) return 0;
                            var BeginQty = GroupBy.Sum(p => p.Sum(o => o.StockPositionInfo == null ? 0 : o.StockPositionInfo.BeginQty));

                            if (BeginQty <= 0.00001)
                                return 0;
                            var BeginQty2 = GroupBy.Sum(p =>
                            {
                                if (p.First().ExchGroupNo != account.ExchGroupNo)
                                    return 0;
                                return p.Sum(o => o.StockPositionInfo == null ? 0 : o.StockPositionInfo.BeginQty);
                            });
                            Nav = Nav * BeginQty2 / BeginQty;
                        }
                        break;
                    case 6://可用
                        var sumAvailable = GroupBy.Sum(p => p.Sum(o => GetAvailable(o, calcParam)));

                        var Available = GroupBy.Sum(p =>
                        {
                            if (p.First().ExchGroupNo != account.ExchGroupNo)
                                return 0;
                            return p.Sum(o => GetAvailable(o, calcParam));
                        });
                        // Example: an exchange group with 30,000 available out of 120,000 scales
                        // Nav 800,000 to 200,000.
                        Nav = Nav * Available / sumAvailable;
                        break;
                    case 7://浮动净值
                        var ProdAsset = GroupBy.Sum(p => p.First().AccountInfo.ProductNAV);
                        // ProductNAV comes from the first member of each group, as in the quantity
                        // split.
                        Nav = Nav * account.AccountInfo.ProductNAV / ProdAsset;
                        break;
                    case 10://可开资金
                        string currency = "CNY";
                        if (calcParam.ClientType == ClientType.Hongkong/*= 96*/)
                        {
                            currency = calcParam.Stockcode.CurrencyType;
                        }

                        var rate = DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchangeNo), calcParam.Stockcode.ExchangeNo, calcParam.Dir, currency);
                        var CalcAMT = calcParam.AllAMT * rate;

                        if (calcParam.IsCommand && calcParam.Price <= 0)
                        {
                            CalcAMT = (calcParam.Dir == Direction.TARGET ? calcParam.LastPrice * rate : calcParam.Dir == Direction.BUY ? (1 + account.CommNoLimitPriceRatio) * calcParam.LastPrice * rate :  //多方向，最新价
                                (1 - account.CommNoLimitPriceRatio) * calcParam.LastPrice * rate);
                            if (calcParam.Stockcode == null || !(calcParam.Stockcode.StockType >= 21 && calcParam.Stockcode.StockType <= 49) || calcParam.Stockcode.StockType == 27)
                            {
                                if (calcParam.Dir == Direction.BUY)
                                {
                                    if (calcParam.RealTimeData.UpperLimitPrice != 0)
                                    {
                                        CalcAMT = Math.Min(CalcAMT, calcParam.RealTimeData.UpperLimitPrice);
                                    }
                                }
                                else if (calcParam.Dir == Direction.SELL)
                                {
                                    if (calcParam.RealTimeData.LowerLimitPrice != 0)
                                    {
                                        CalcAMT = Math.Max(CalcAMT, calcParam.RealTimeData.LowerLimitPrice);
                                    }
                                }
                            }
                        }

                        // For the available-funds type, the amount is capped at the asset figure
                        // for the chosen quantity type. Nav 500,000 against a figure of 300,000
                        // gives 300,000, and a quantity type with no mapping gives 0.
                        double QtyTypeNAV = GetNAVByQtyType(account, calcParam.QtyTypeInfo.Qty_type);

                        Nav = Nav > QtyTypeNAV ? QtyTypeNAV : Nav;

                        break;
                    default:
                        break;
                }


                // The match is the first group whose first member shares the account's exchange
                // group. Its Count() is the size of that one (exchange group, asset account)
                // group, not of the whole exchange group.
                var Nav2 = GroupBy.FirstOrDefault(p => p.First().ExchGroupNo == account.ExchGroupNo);
                if (Nav2 != null)
                {
                    switch (calcParam.AllotTypeInfo == null ? 0 : calcParam.AllotTypeInfo.Qty_type)
                    {
                        case 1: //平均
                            // Example: a group share of 600 over a group of 3 accounts gives 200
                            // each.
                            return Nav / Nav2.Count();
                        case 2: //权重
                            // The weight case returns the stage-one amount as is, since that
                            // amount was already scaled by this account's own weight.
                            return Nav;
                        case 3: //净值
                            return Nav / Nav2.Count();
                        case 4: //当前仓位
                            if (account.StockPositionInfo == null) return 0;
                            var CurrentQty2 = GroupBy.Sum(p =>
                            {
                                if (p.First().ExchGroupNo != account.ExchGroupNo)
                                    return 0;
                                return p.Sum(o => o.StockPositionInfo == null ? 0 : o.StockPositionInfo.CurrentQty);
                            });
                            if (CurrentQty2 <= 0.00001)
                                return 0;
                            // Example: the exchange group holds 400 and the account holds 100, so
                            // 400,000 becomes 100,000.
                            return Nav * account.StockPositionInfo.CurrentQty / CurrentQty2;

                        case 5: //初始仓位
                            if (calcParam.Dir == Direction.BUY)
                            {
                                // Only groups in the account's exchange group add their starting
                                // cash, so the account's BeginAmt is measured against its own
                                // exchange group.
                                var BeginAmt1 = GroupBy.Where(p => p.First().ExchGroupNo == account.ExchGroupNo).Sum(p => p.Sum(o => o.AccountInfo.BeginAmt));

                                return Nav * account.AccountInfo.BeginAmt / BeginAmt1;
                            }
                            else
                            {
                                if (account.StockPositionInfo == null) return 0;
                                var BeginQty2 = GroupBy.Sum(p =>
                                {
                                    if (p.First().ExchGroupNo != account.ExchGroupNo)
                                        return 0;
                                    return p.Sum(o => o.StockPositionInfo == null ? 0 : o.StockPositionInfo.BeginQty);
                                });
                                if (BeginQty2 <= 0.00001)
                                    return 0;
                                return Nav * account.StockPositionInfo.BeginQty / BeginQty2;
                            }
                        case 6://可用
                            // The available total is limited to the account's exchange group; a
                            // near-zero total gives 0.
                            var sumAvailable = GroupBy.Where(p => p.First().ExchGroupNo == account.ExchGroupNo).Sum(p => p.Sum(o => GetAvailable(o, calcParam)));
                            if (sumAvailable <= 0.00001)
                                return 0;
                            return Nav * GetAvailable(account, calcParam) / sumAvailable;
                        case 7://浮动净值
                            return Nav / Nav2.Count();
                        case 10://可开资金
                            return Nav / Nav2.Count();
                        default:
                            // Any other type, including 0 when AllotTypeInfo is null, splits
                            // evenly across the matched group.
                            return Nav / Nav2.Count();
                    }
                }
                // This is reached only when no group shares the account's exchange group, and the
                // amount is then not split.
                return originalNav;
            }
            else if (IsRatioType == true)
            {
                // Ratio types group the accounts of the same exchange group by asset account and
                // divide evenly. Example: Nav 900 with 3 asset accounts gives 300.
                var GroupBy = calcParam.accounts.Where(p => p.ExchGroupNo == account.ExchGroupNo).GroupBy(p => p.AssetAccoNo);
                if (GroupBy != null)
                {
                    return Nav / GroupBy.Count();
                }

            }
            // A ratio-type result of false, or a fall-through from the ratio branch, leaves the
            // amount unsplit.
            return Nav;
        }
        //所有智能分配都依赖于这个净值
        public double GetNAVByQtyType(AccountItem account, int QtyType)
        {
            // Each code reads one AccountInfo field or data-center total. Codes without a case
            // return 0, which the cap at 243 then applies.
            switch (QtyType) //取QtyTypeInfo.Qty_type, 目标控制
            {
                case 3://总资产
                    return account.AccountInfo.NAV;
                case 8://前净值
                    return account.AccountInfo.BeginNAV;
                case 9://评估资产
                    return account.AccountInfo.BeginEvaluNAVAsset;
                case 10://产品前评估资产
                    return account.AccountInfo.ProductBeginEvaluNAVAsset;
                case 11:
                case 21://产品总资产
                    return account.AccountInfo.ProductNAV;
                case 15://初始资产
                    return account.AccountInfo.FirstAsset;
                case 16://产品初始资产
                    return account.AccountInfo.ProductFirstAsset;
                case 17://已分配净值
                    return account.AccountInfo.AllAsset;
                case 19://产品已分配净资产
                    return account.AccountInfo.PdAllAsset;
                case 22: // 可用资金变更资产，等于各个账户的股票持仓的市值(人民币市值)
                    // Adds the RMB market value of positions with StockType 1 for this product.
                    // Only positions whose product, asset account and exchange group all have
                    // status "1" count, and PosiDC is searched on every call.
                    return DC.PosiDC.Ins.StockPosi.FindAll(o => o.Code != null && o.Code.CodeInfo.StockType == 1 && o.Account.Product.No == account.PdNo
                        && o.Account.Product.Status == "1" && o.Account.AssetAccount.Status == "1" && o.Account.ExchGroup.Status == "1").Sum(o => o.RMBMarketValue);
                case 27: //规模与净资产变更资产
                    // The value comes from the product asset-change data center, keyed by product
                    // number alone.
                    return DC.ProductAssetChangeDC.Ins.GetChangeValueByProductNo(account.PdNo);
            }
            return 0;
        }
        /// <summary>
        /// 智能计算净资产输入用参数
        /// 是否按照规模与净资产自动更新计算---》根据产品
        /// </summary>
        private bool isHKProductNAV(bool isHK, int QtyType, int pdNo, ConfigType config)
        {
            // Outside HK this is false for every quantity type.
            if (isHK == false)
                return false;
            if (QtyType == 21 || QtyType == 11) //产品总资产
            {
                // For the product-total types, the result follows the IsSellOther setting of the
                // given config type and defaults to true.
                return ConfigCenter.Instance.GetConfigBool(config, "IsSellOther", true); //估算市值计算规模
            }
            if (QtyType == 27) //规模与净资产变更资产
            {
                // With no change record the result is true; ProductChangeItem 1 gives true and any
                // other value gives false.
                var data = DC.ProductAssetChangeDC.Ins.FastFindFirst(pdNo);
                if (data == null) return true;
                if (data.ProductChangeItem == 1) //规模变更
                    return true;
                else
                    return false; //净资产变更
            }
            return false;
        }

        /// <summary>
        /// Returns a signed quantity for a target order and writes the price it used back through
        /// calcPrice. The checks run in order: target-type refusals, then a zero volume that
        /// liquidates, then a price-based quantity.
        /// </summary>
        private long CalcTarget(AccountItem account, CalcParam calcParam,double volume, double balance, bool isPrePrice,ref double calcPrice,double qtyHkOtherExch = 0)
        {
            long targetQty = 0;
            double price = calcPrice;
            string currency = "CNY";
            if (calcParam.ClientType == ClientType.Hongkong/*= 96*/)
            {
                currency = calcParam.Stockcode.CurrencyType;
            }

            var rate = DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchangeNo), calcParam.Stockcode.ExchangeNo, calcParam.Dir, currency);
            // SELLMORE with balance.ZeroJudge() true and BUYLESS with it false both yield 0. The
            // three-argument overload shows the same guards with remarks that these modes do not
            // support buying and selling respectively.
            if (calcParam.TargetType == TargetType.SELLMORE && balance.ZeroJudge())//多卖
            {
                targetQty = 0;
            }

            else if (calcParam.TargetType == TargetType.BUYLESS && !balance.ZeroJudge())//少买
            {
                targetQty = 0;
            }
            else if ((volume > -0.00001 && volume < 0.00001))
            {
                // A near-zero target volume clears the holding. Example: a position of 1,200 plus
                // 300 on another exchange gives -1,500, and StockPositionInfo must be present
                // here.
                targetQty = 0 - (account.StockPositionInfo.CurrentQty + qtyHkOtherExch).ConvertToInt64();
            }
            else if (calcParam.LastPrice * rate != 0 && !isPrePrice)
            {
                price = calcParam.LastPrice * rate;
                // Whenever they differ, the caller's calcPrice replaces the last-price figure, so
                // the quantity is always computed at calcPrice. Example: a balance of 50,000 at 25
                // gives 2,000.
                if(calcPrice != price)
                {
                    price = calcPrice;
                }
                targetQty = (balance / price).ConvertToInt64();
            }
            else if (isPrePrice)
            {
                // The previous close is converted with the same rate as the last price.
                price = calcParam.RealTimeData.PrevClose * rate;
                targetQty = (balance / price).ConvertToInt64();
            }

            // When no branch set a new price, calcPrice comes back unchanged.
            calcPrice = price;
            return targetQty;
        }
        /// <summary>
        /// The incoming calcprice is overwritten at once. Only the sign of balance, the last price,
        /// the rate, the account's CommNoLimitPriceRatio and the limit prices shape the result.
        /// </summary>
        private double GetNotExeLimitPrice(CalcParam calcParam, double balance,double calcprice,AccountItem account)
        {
            string currency = "CNY";
            if (calcParam.ClientType == ClientType.Hongkong/*= 96*/)
            {
                currency = calcParam.Stockcode.CurrencyType;
            }

            var rate = DC.HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchangeNo), calcParam.Stockcode.ExchangeNo, calcParam.Dir, currency);


            // Example: last price 10, rate 1 and ratio 0.02 give 10.2 for a positive balance and
            // 9.8 otherwise. A balance of exactly 0 takes the lower price and is not clamped.
            calcprice = (balance > 0.0 ? (1 + account.CommNoLimitPriceRatio) * calcParam.LastPrice * rate :  //多方向，最新价
                (1 - account.CommNoLimitPriceRatio) * calcParam.LastPrice * rate);
            // Clamping applies only when Stockcode is null, its StockType is outside 21–49, or it
            // equals 27. A limit of 0 means no clamp, so 10.2 against an upper limit of 10.1
            // becomes 10.1.
            if (calcParam.Stockcode == null || !(calcParam.Stockcode.StockType >= 21 && calcParam.Stockcode.StockType <= 49) || calcParam.Stockcode.StockType == 27)
            {
                if (balance > 0.0)
                {
                    if (calcParam.RealTimeData.UpperLimitPrice != 0)
                    {
                        calcprice = Math.Min(calcprice, calcParam.RealTimeData.UpperLimitPrice * rate);
                    }
                }
                else if (balance < 0.0)
                {

                    if (calcParam.RealTimeData.LowerLimitPrice != 0)
                    {
                        calcprice = Math.Max(calcprice, calcParam.RealTimeData.LowerLimitPrice * rate);
                    }
                }
            }
            return calcprice;
        }

            /// <summary>
            /// Uses the same guards as the overload above, but records a remark on the account for
            /// each refusal. Any other difference goes through Convert.ToInt64, which rounds to
            /// nearest with ties to even: 2.5 gives 2 and 3.5 gives 4.
            /// </summary>
            private long CalcTarget(AccountItem account, CalcParam calcParam, double diff)
        {
            if (calcParam.TargetType == TargetType.SELLMORE && diff.ZeroJudge())//多卖
            {
                account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "目标模式为多卖，不支持买入";
                return 0;
            }
            else if (calcParam.TargetType == TargetType.BUYLESS && !diff.ZeroJudge())//少买
            {
                account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "目标模式为少买，不支持多卖";
                return 0;
            }
            else if ((diff > -0.00001 && diff < 0.00001))
            {
                account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "目标模式为多卖少买，当前目标差额为0";
                return 0;
            }

            return Convert.ToInt64(diff);
        }
        /// <summary>
        /// BUY, or TARGET with available-funds allotment, returns money; every other case returns
        /// shares. buyDir is passed on to the money path.
        /// </summary>
        public double GetAvailable(AccountItem account, CalcParam calcParam, int buyDir = 0, int sellDir = 0)
        {
            if ( (Direction.BUY == calcParam.Dir) || (Direction.TARGET == calcParam.Dir && calcParam.AllotTypeInfo != null && calcParam.AllotTypeInfo.Qty_type == (int)AlocateType.AlocateTypeAvailable)) //多方向,目标可用
            {
                return GetAvailableAmt(account, calcParam, buyDir);
            }
            return GetAvailableQty(account, calcParam);
        }
        /// <summary>
        /// 买卖方向可开（资金）
        /// </summary>
        /// <param name="account"></param>
        /// <param name="calcParam"></param>
        /// <param name="marginQty">融资融券卖出带回资金</param>
        /// <param name="buyDir">0买，2融资买，4融券买,3融券卖</param>
        /// <returns></returns>
        public double GetAvailableAmt(AccountItem account, CalcParam calcParam, int buyDir = 0, bool marginQty = false)
        {
            if (calcParam.IsCommand)////指令单
            {
                if (calcParam.IsHK)//港股标识
                {
                    return account.AccountInfo.HKCommandAvailable;
                }
                else if (buyDir == 2)//融资买入
                {
                    return account.FreeMargin;
                }
                else if (buyDir == 4)//融券买入
                {
                    if (marginQty) return account.FreeMargin - account.AccountInfo.CommandAvailable;
                    // Without marginQty, asset accounts whose type is not 1 get FreeMargin, and
                    // type 1 gets the plain available amount.
                    if (account.AssetAccoType != 1) return account.FreeMargin;
                    return account.AccountInfo.CommandAvailable;
                }
                else if (buyDir == 3)//融券卖出
                {
                    return account.FreeMargin + account.AccountInfo.CommandAvailable;
                }
                else
                    return account.AccountInfo.CommandAvailable;
            }
            else//参考单
            {
                if (calcParam.IsHK)//港股标识
                {
                    return account.AccountInfo.ReferHKAvailable;
                }
                else if (buyDir == 2)//融资买入
                {
                    return account.FreeMargin;
                }
                else if (buyDir == 4)//融券买入
                {
                    if (marginQty) return account.FreeMargin - account.AccountInfo.ReferAvailable;
                    if (account.AssetAccoType != 1) return account.FreeMargin;
                    return account.AccountInfo.ReferAvailable;
                }
                else if (buyDir == 3)//融券卖出
                {
                    return account.FreeMargin + account.AccountInfo.ReferAvailable;
                }
                else
                    return account.AccountInfo.ReferAvailable;
            }
        }
        
        /// <summary>
        /// Command figures are returned as stored. Reference figures are divided by 1 +
        /// estimated_rate / 1000 from the View config: a rate of 5 turns 100,500 into 100,000, and
        /// the default of 0 leaves them unchanged.
        /// </summary>
        public double GetAvailableAmt(CapitalData cpitaldata, CalcParam calcParam )
        {
            if (calcParam.IsCommand)////指令单
            {
                if (calcParam.IsHK)//港股标识
                {
                    return cpitaldata.HkAvailableCommand;
                }
                else
                    return cpitaldata.AvailableCommand;
            }
            else//参考单
            {
                if (calcParam.IsHK)//港股标识
                {
                    return cpitaldata.HkAvailable / (1 + ConfigCenter.Instance.GetConfigDouble(ConfigType.View, "estimated_rate", 0) / 1000);
                }
                else
                    return cpitaldata.Available / (1 + ConfigCenter.Instance.GetConfigDouble(ConfigType.View, "estimated_rate", 0) / 1000);
            }
        }
        /// <summary>
        /// StockPositionInfo must be non-null. Command orders read the command-available quantity
        /// and others read the order-available quantity.
        /// </summary>
        public double GetAvailableQty(AccountItem account, CalcParam calcParam)
        {
            if (calcParam.IsCommand)//指令单
            {
                return account.StockPositionInfo.CommandAvailableQty;
            }
            else
            {
                return account.StockPositionInfo.OrderAvailableQty;
            }
        }
    }
}
