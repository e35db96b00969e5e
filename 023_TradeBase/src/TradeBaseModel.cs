/*
 * Computes per-account order quantities for a command trade, on a stock path and a futures path,
 * and checks each quantity against funds or positions. Both public entry methods skip accounts
 * whose CommandStatus is "7". For each other account they choose one of three sizing routines by
 * QtyTypeInfo.Qty_type, pass the result through an availability check, and write OrderQty and
 * OrderPrice back onto the account. Stock sizes are then adjusted in CommExeQtyCheck for lot size,
 * minimum order value and STAR Market minimums, while futures sizes are only capped at the
 * remaining quantity. When the quantity type is 1, DiffComplete spreads the gap between the
 * requested Volume and the allocated total over the accounts and calls itself until the gap closes
 * or stops shrinking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;

using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom;

using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.DataCenter.DC;


namespace TradeBase
{
    public partial class TradeBaseModel
    {
        /// <summary>
        /// Limit-price state shared with the price-limit checks. Both calculation loops reset the
        /// flags and the two limit prices to false and zero for each account before that account is
        /// checked.
        /// </summary>
        public double RegistLimitMaxPrice = 0.0;
        public double RegistLimitMinPrice = 0.0;
        public double CalcPrice = 0.0;
        public bool IfRegistMaxPriceLimit = false;
        public bool IfRegistMinPriceLimit = false;
        public double RegistCallLimitMaxPrice = 0.0;
        public double RegistCallLimitMinPrice = 0.0;
        /// <summary>
        /// 股票数量计算
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="calcParam"></param>
        public void CommandTradeCalclateQty(IEnumerable<AccountItem> accounts, CalcParam calcParam)
        {
            // Count() enumerates the sequence. With an empty or null input the method returns
            // before any account is touched.
            if (calcParam == null || accounts == null || accounts.Count() == 0)
            {
                return;
            }
            int qtyType = calcParam.QtyTypeInfo.Qty_type;
            int allotType = calcParam.AllotTypeInfo.Qty_type;
            // Accounts with CommandStatus "7" are left out here and in every later sum, so their
            // existing OrderQty is kept.
            foreach (var p in accounts.Where(p => p.CommandStatus != "7"))
            {
                p.CalcRemarkInfo = string.Empty;

                long calcQty = 0;
                // For OrderDir31 the account's own CommandQty is taken as is and no sizing routine
                // runs. A Qty_type other than 1, 2 or 3 leaves the quantity at 0.
                if (calcParam.Dir != OrderDir.OrderDir31)
                {
                    switch (qtyType)
                    {
                        case 1:
                            calcQty = this.CalclateAbsoluteVolume(p, calcParam);
                            break;
                        case 2:
                            calcQty = this.CalclateTotalRatio(p, calcParam);
                            break;
                        case 3:
                            calcQty = this.CalclateRemainRatio(p, calcParam);
                            break;
                    }
                }
                else
                {
                    calcQty = p.CommandQty;
                }
                // The value returned by CheckEnable replaces the sized quantity and is what gets
                // stored as OrderQty.
                calcQty = this.CheckEnable(p, calcParam, calcQty);
                p.OrderQty = calcQty;
                // Every account gets the command price, even when a check above fell back to
                // another price for its sizing.
                p.OrderPrice = calcParam.Price;
                IfRegistMaxPriceLimit = false;
                IfRegistMinPriceLimit = false;
                RegistLimitMaxPrice = 0.0;
                RegistLimitMinPrice = 0.0;
                // The call-auction limit check runs for every account. The continuous-auction
                // check runs only for BUY and SELL directions.
                CheckRegistLimitCallAuction(calcParam.Price, calcParam);

                if (p.Direction == Direction.BUY || p.Direction == Direction.SELL)
                {
                    CheckRegistLimitContinAuction(calcParam.Price, calcParam, p.Direction);
                }

                var msg = string.Format("指令交易订单，" +
                                        "账户：{0}，净值:{1},持仓数量{2},数量策略：{3},数量参数：{4}{5} ,订单数量{6},最新价{7},订单价格{8} ,可用金额{9},分配方式:{10}，" +
                                        "证券代码：{11}，订单方向：{12}。"
                                        , p.AccountInfo, p.AccountInfo.NAV, p.StockPositionInfo == null ? 0 : p.StockPositionInfo.OrderAvailableQty
                                        , calcParam.QtyTypeInfo.Name_type, calcParam.Volume, calcParam.VolumeUnit, p.OrderQty, calcParam.LastPrice, calcParam.Price
                                        , p.AccountInfo.Available, calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type, calcParam.Stockcode.StockCode, calcParam.DirName);
                LogHelper.Logger.Debug(msg);
            }
            // Only absolute-volume sizing has a fixed total to reach, so only that mode fills the
            // shortfall. For example, Volume 1000 split equally over 3 accounts with MinUnit 100
            // gives 300 each, 900 in all, and the 100 left over goes to DiffComplete.
            if (qtyType == 1 && calcParam.Dir != OrderDir.OrderDir31)
            {
                long diffValue;
                double totalQty = calcParam.Volume;
                double? xiadan = accounts.Where(p => p.CommandStatus != "7").Sum(p => p.OrderQty);
                double? dfValue = totalQty - xiadan;
                // Convert.ToInt64 rounds the double difference to the nearest whole number.
                diffValue = Convert.ToInt64(dfValue);
                this.DiffComplete(accounts, calcParam, diffValue);
            }
        }
        /// <summary>
        /// 期货数量计算 
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="calcParam"></param>
        public void FutuCommandTradeCalclateQty(IEnumerable<AccountItem> accounts, CalcParam calcParam)
        {
            // Same flow as the stock method, but it sizes with isStock set to false, checks with
            // CheckFutuEnable and runs no price-limit checks.
            if (calcParam == null || accounts == null || accounts.Count() == 0)
            {
                return;
            }
            int qtyType = calcParam.QtyTypeInfo.Qty_type;
            int allotType = calcParam.AllotTypeInfo.Qty_type;
            foreach (var p in accounts.Where(p => p.CommandStatus != "7"))
            {
                p.CalcRemarkInfo = string.Empty;

                long calcQty = 0;
                if (calcParam.Dir != OrderDir.OrderDir31)
                {
                    switch (qtyType)
                    {
                        case 1:
                            calcQty = this.CalclateAbsoluteVolume(p, calcParam,false);
                            break;
                        case 2:
                            calcQty = this.CalclateTotalRatio(p, calcParam, false);
                            break;
                        case 3:
                            calcQty = this.CalclateRemainRatio(p, calcParam, false);
                            break;
                    }
                }
                else
                {
                    calcQty = p.CommandQty;
                }

                // CheckFutuEnable returns either the quantity unchanged or 0, with a remark on the
                // account explaining the zero.
                calcQty = this.CheckFutuEnable(p, calcParam, calcQty);
                p.OrderQty = calcQty;
                p.OrderPrice = calcParam.Price;
                IfRegistMaxPriceLimit = false;
                IfRegistMinPriceLimit = false;
                RegistLimitMaxPrice = 0.0;
                RegistLimitMinPrice = 0.0;
                var msg = string.Format("指令交易订单，" +
                                       "账户：{0}，净值:{1},持仓数量{2},数量策略：{3},数量参数：{4}{5} ,订单数量{6},最新价{7},订单价格{8} ,可用金额{9},分配方式:{10}，" +
                                       "证券代码：{11}，订单方向：{12}。"
                                       , p.AccountInfo, p.AccountInfo.NAV, p.StockPositionInfo == null ? 0 : p.StockPositionInfo.OrderAvailableQty
                                       , calcParam.QtyTypeInfo.Name_type, calcParam.Volume, calcParam.VolumeUnit, p.OrderQty, calcParam.LastPrice, calcParam.Price
                                       , p.AccountInfo.Available, calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type, calcParam.Stockcode.StockCode, calcParam.DirName);
                LogHelper.Logger.Debug(msg);
            }

            // Unlike the stock path, this runs for absolute-volume sizing even when the direction
            // is OrderDir31.
            if (qtyType == 1)
            {
                long diffValue;
                double totalQty = calcParam.Volume;
                double? xiadan = accounts.Where(p => p.CommandStatus != "7").Sum(p => p.OrderQty);
                double? dfValue = totalQty - xiadan;
                diffValue = Convert.ToInt64(dfValue);
                this.DiffComplete(accounts, calcParam, diffValue);
            }
        }

        /// <summary>
        /// Validates a futures quantity by ContrcDir: 1 checks margin funds, 2 checks closable
        /// position and 3 checks today's closable position. Any other value passes without a check.
        /// Failures return 0, and the quantity itself is never scaled down.
        /// </summary>
        private long CheckFutuEnable(AccountItem account, CalcParam calcParam, long qty)
        {
            if (qty <= 0)
            {
                account.CalcRemarkInfo = "订单计算结果为0";
                return 0;
            }
            account.CalcRemarkInfo = string.Empty;
            //买入可用检查
            if (account.ContrcDir == 1)
            {
                //可用资金
                var dt = AccountDC.Ins.FastFindFirst(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchGroupNo));
                // When the account record is missing, an error is logged and 0 is returned.
                // CalcRemarkInfo stays empty because it was cleared above.
                if (dt == null)
                {
                    MessageLogCenter.Instance.AddErrorMessage(string.Format("无法获取{0}-{1}账户信息", account.ProductName, account.ExchGroupName), 0, 1);
                    return 0;
                }
                var available = dt.Capital.Available;
                //指令委托下单实现
                var price = calcParam.Price; // 订单价格
                // The price falls back from the command price to the last price and then to the
                // previous close. Without real-time data the command price is used even if it is
                // zero.
                if (calcParam.RealTimeData != null)
                {
                    if (price < 0.000001)
                        price = calcParam.RealTimeData.LastPrice;

                    if (price < 0.000001)
                        price = calcParam.RealTimeData.PrevClose;
                }

                // A MinUnit of 0 is treated as 100 contracts per lot. Example: available 100000,
                // MarginRatio 0.1, price 4000 and minUnit 10 give 100000 / (0.1 × 4000 × 10) = 25
                // affordable.
                var minUnit = (calcParam.MinUnit == 0 ? 100 : calcParam.MinUnit);
                var availableqty1 = CalculateHelper.ConvertToInt64(available / (account.MarginRatio * price * minUnit));
                // The shortfall is only reported when ZeroJudge accepts the price. The frozen
                // amount in the message is price × qty and does not apply margin.
                if (qty > availableqty1 && CalculateHelper.ZeroJudge(price))
                {
                    var msg = account.ProductName + "-" + account.ExchGroupName + "买入可用资金不足" + ",账户可用:" + available + ",可买数量:" + availableqty1 + ",订单冻结金额:" + price * qty + ",计算价格:" + price;
                    account.CalcRemarkInfo = msg;
                    MessageLogCenter.Instance.AddErrorMessage(msg, 0, 0);
                    return 0;
                }
            }
            //卖出可用检查
            else if (account.ContrcDir == 2)
            {
                // If the account or a matching hold code for the exchange and hedge type is not
                // found, no position check is made and the quantity passes.
                var tmpAccount = AccountDC.Ins.FindAccount(account.PdNo, account.AssetAccoNo, account.ExchGroupNo);
                if (tmpAccount != null)
                {
                    var holdCode = tmpAccount.AssetAccount.HoldCodeList.FirstOrDefault(o => o.ExchNo == calcParam.Stockcode.ExchangeNo && o.HedgeType == account.HedgeType);
                    if (holdCode != null)
                    {
                        // The position is looked up on the opposite side, so Direction 1 maps to 2
                        // and any other value maps to 1. Closing acts on a position held the other
                        // way.
                        var posi = PosiDC.Ins.FutuPosi.FastFindFirst(new FutuPosiKey(account.PdNo, account.AssetAccoNo
                            , account.ExchGroupNo, calcParam.Stockcode.CodeNo, holdCode.No, account.Direction == 1 ? 2 : 1, account.HedgeType));
                        if (posi == null && qty > 0)
                        {
                            account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足";
                            MessageLogCenter.Instance.AddErrorMessage(account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足"
                                + ",账户持仓数量:" + 0 + ",订单数量:" + qty, 0, 1);
                            return 0;
                        }
                        else
                        {
                            if (posi != null && qty > 0)
                            {
                                // On SHFE only the older closable quantity counts. On other
                                // exchanges older and today's closable quantities are added
                                // together.
                                var canAvalQty = account.ExchangeNo == (int)ExchangeNo.SHFE ? posi.OldCanCloseQty : posi.OldCanCloseQty + posi.TodayCanCloseQty;
                                if (qty > canAvalQty)
                                {
                                    account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足";
                                    MessageLogCenter.Instance.AddErrorMessage(account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足"
                                        + ",账户可用数量:" + posi.OldCanCloseQty + "，订单数量:" + qty, 0, 1);
                                    return 0;
                                }
                            }
                        }
                    }
                }
            }
            //卖(平)今可用检查
            else if (account.ContrcDir == 3)
            {
                var tmpAccount = AccountDC.Ins.FindAccount(account.PdNo, account.AssetAccoNo, account.ExchGroupNo);
                if (tmpAccount != null)
                {
                    var holdCode = tmpAccount.AssetAccount.HoldCodeList.FirstOrDefault(o => o.ExchNo == calcParam.Stockcode.ExchangeNo && o.HedgeType == account.HedgeType);
                    if (holdCode != null)
                    {
                        var posi = PosiDC.Ins.FutuPosi.FastFindFirst(new FutuPosiKey(account.PdNo, account.AssetAccoNo
                            , account.ExchGroupNo, calcParam.Stockcode.CodeNo, holdCode.No, account.Direction == 1 ? 2 : 1, account.HedgeType));
                        if (posi == null && qty > 0)
                        {
                            account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足";
                            MessageLogCenter.Instance.AddErrorMessage(account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足"
                                + ",账户持仓数量:" + 0 + ",订单数量:" + qty, 0, 1);
                            return 0;
                        }
                        else
                        {
                            // Only today's closable quantity is compared here.
                            if (posi != null && qty > 0 && qty > posi.TodayCanCloseQty)
                            {
                                account.CalcRemarkInfo = account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足";
                                MessageLogCenter.Instance.AddErrorMessage(account.ProductName + "-" + account.ExchGroupName + "卖出可用持仓不足"
                                    + ",账户可用数量:" + posi.TodayCanCloseQty + "，订单数量:" + qty, 0, 1);
                                return 0;
                            }
                        }
                    }
                }
            }

            // An account with CommandStatus "7" yields 0 even after passing every check.
            if (account.CommandStatus == "7")
            {
                return 0;
            }
            return qty;
        }

        /// <summary>
        /// Splits Volume by AllotTypeInfo.Qty_type. Type 1 shares it by the account's
        /// RealRemainingQty over RemainQty, type 2 by CommandQty over the command total, and type 3
        /// equally by AccountCount. Each division runs only when ZeroJudge passes on the divisor.
        /// Example for type 1: Volume 1000 with remaining 300 of 1200 gives 250.
        /// </summary>
        private long CalclateAbsoluteVolume(AccountItem account, CalcParam calcParam, bool isStock = true)
        {
            int allotType = calcParam.AllotTypeInfo.Qty_type;
            long calcQty = 0;
            switch (allotType)
            {
                case 1:
                    if (calcParam.RemainQty.ZeroJudge())
                    {
                        calcQty = (long)(calcParam.Volume * account.RealRemainingQty / calcParam.RemainQty);
                    }
                    break;
                case 2:
                    if (calcParam.CommandQty.ZeroJudge())
                    {
                        calcQty = (long)(calcParam.Volume * account.CommandQty / calcParam.CommandQty);
                    }
                    break;
                case 3:
                    if (((double)calcParam.AccountCount).ZeroJudge())
                    {
                        if (isStock)
                        {
                            // Stocks round the equal share down to a lot. For example, 1000 over 3
                            // accounts with MinUnit 100 gives 333 and then 300. Futures keep 333.
                            calcQty = (long)(calcParam.Volume / calcParam.AccountCount) / calcParam.MinUnit * calcParam.MinUnit;
                        }
                        else
                        {
                            calcQty = (long)(calcParam.Volume / calcParam.AccountCount);
                        }
                    }
                    break;
            }
            // Futures are capped at the account's remaining quantity and skip the stock lot and
            // value rules.
            if (!isStock)
            {
                if (calcQty > account.RealRemainingQty)
                {
                    calcQty = (long)account.RealRemainingQty;
                }
                return calcQty;
            }
            return CommExeQtyCheck(account, calcParam, calcQty);

        }

        /// <summary>
        /// Treats Volume as a percentage of the account's CommandQty, so 25 on 1000 gives 250. A
        /// positive stock result below one lot is raised to MinUnit, so 30 becomes 100.
        /// </summary>
        private long CalclateTotalRatio(AccountItem account, CalcParam calcParam, bool isStock = true)
        {
            var calcQty = (long)(account.CommandQty * calcParam.Volume / 100);
            if (calcQty > 0 && isStock && calcQty < calcParam.MinUnit)
            {
                calcQty = calcParam.MinUnit;
            }
            if (!isStock)
            {
                if (calcQty > account.RealRemainingQty)
                {
                    calcQty = (long)account.RealRemainingQty;
                }
                return calcQty;
            }
            return CommExeQtyCheck(account, calcParam, calcQty);
        }
        /// <summary>
        /// Same as CalclateTotalRatio, but the percentage is applied to RealRemainingQty instead of
        /// CommandQty.
        /// </summary>
        private long CalclateRemainRatio(AccountItem account, CalcParam calcParam, bool isStock = true)
        {
            var calcQty = (long)(account.RealRemainingQty * calcParam.Volume / 100);
            if (calcQty > 0 && isStock && calcQty < calcParam.MinUnit)
            {
                calcQty = calcParam.MinUnit;
            }
            if (!isStock)
            {
                if (calcQty > account.RealRemainingQty)
                {
                    calcQty = (long)account.RealRemainingQty;
                }
                return calcQty;
            }
            return CommExeQtyCheck(account, calcParam, calcQty);
        }

        /// <summary>
        /// Adjusts a stock quantity to trading rules. The sell side and OrderDir31 are bounded by
        /// the remaining quantity and STAR position rules. Other directions are raised to the
        /// minimum order value, rounded to lots and capped at the remaining quantity. A result not
        /// equal to the whole remaining quantity ends as a multiple of MinUnit.
        /// </summary>
        private long CommExeQtyCheck(AccountItem account, CalcParam calcParam, long qty)
        {
            if (calcParam.Dir == OrderDir.SELL || calcParam.Dir == OrderDir.OrderDir31)
            {
                if (qty > account.RealRemainingQty)
                {
                    qty = (long)account.RealRemainingQty;
                }
                if (calcParam.Stockcode.ISSTARMarket)
                {
                    // A STAR Market sell with no position record yields 0.
                    var posi = PosiDC.Ins.StockPosi.FastFindFirst(account.PdNo, account.AssetAccoNo, account.ExchGroupNo, calcParam.Stockcode.CodeNo);
                    if (posi == null)
                    {
                        return 0;
                    }
                    // When the sellable position reaches MinQty, any order below MinQty is
                    // dropped. A smaller position can only be sold in full, so any other amount is
                    // dropped.
                    if (posi.OrderAvailableQty >= calcParam.Stockcode.MinQty)
                    {
                        if (qty < calcParam.Stockcode.MinQty)
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        if (qty != posi.OrderAvailableQty)
                        {
                            return 0;
                        }
                    }
                    // If the sale would leave less than MinQty behind, the whole remaining
                    // quantity is taken instead.
                    if (account.RealRemainingQty - qty < calcParam.Stockcode.MinQty)
                    {
                        qty = (long)account.RealRemainingQty;
                    }
                }

            }
            else
            {
                var price = calcParam.Price;
                // 回购操作特殊处理，不检查是否最低价格
                if (calcParam.Dir == OrderDir.AntiRepo
                    || calcParam.Dir == OrderDir.SellRepo)
                {
                    // Repo directions use a fixed price of 100 in the minimum-value test, whatever
                    // the command price is.
                    price = 100;
                }
                else
                    if (price < 0.000001 && calcParam.RealTimeData != null)
                    {
                        // With no price given, the upper limit price is used, so the minimum-value
                        // test uses the highest price the quote allows.
                        price = calcParam.RealTimeData.UpperLimitPrice;
                    }
                // The rate lookup uses CNY unless the client type is HL, in which case the stock's
                // own currency is used.
                string currencyType = "CNY";
                if (calcParam.ClientType == ClientType.HL)
                {
                    currencyType = calcParam.Stockcode.CurrencyType;
                }
                var clientRate = HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchangeNo), calcParam.Stockcode.ExchangeNo, calcParam.Dir, currencyType);
                var minOrderValue = calcParam.GetMinOrderAmtByMarket(calcParam.Dir, clientRate);
                // If the lot-rounded value is below the market minimum, qty is raised to the
                // smallest lot multiple that reaches it. Example: minimum 5000, price 12 and
                // MinUnit 100 give 416.67, which is not a whole lot, so 417 / 100 × 100 + 100 =
                // 500.
                if (((qty / calcParam.MinUnit) * calcParam.MinUnit * price) < minOrderValue && qty > 0)
                {
                    if (0 == (minOrderValue / price) % calcParam.MinUnit)
                    {
                        qty = Convert.ToInt64(minOrderValue / price);
                    }
                    else
                    {
                        qty = (Convert.ToInt64(minOrderValue / price) / calcParam.MinUnit) * calcParam.MinUnit + calcParam.MinUnit;
                    }
                }
                // Integer division rounds down to a whole lot, for example 450 to 400.
                qty = Convert.ToInt64((qty / calcParam.MinUnit) * calcParam.MinUnit);
                if (qty > account.RealRemainingQty)
                {
                    // The cap is also lot-rounded, so remaining 350 becomes 300.
                    qty = (long)account.RealRemainingQty / calcParam.MinUnit * calcParam.MinUnit;
                }
                if (calcParam.Stockcode.ISSTARMarket)
                {
                    // Below the STAR minimum, the quantity is raised to MinQty only when the
                    // config flag is on and the remaining quantity covers it. Otherwise the
                    // account gets 0.
                    if (qty < calcParam.Stockcode.MinQty)
                    {
                        if (account.RealRemainingQty >= calcParam.Stockcode.MinQty && ConfigCenter.Instance.GetConfigBool(ConfigType.TDCommandTrading, "completion_order_num"))
                            qty = Convert.ToInt64(calcParam.Stockcode.MinQty);
                        else
                            return 0;
                    }
                    if (account.RealRemainingQty - qty < calcParam.Stockcode.MinQty)
                    {
                        qty = (long)account.RealRemainingQty;
                    }
                }
            }
            // A quantity equal to the whole remaining amount is kept as is, so an odd-lot
            // remainder can go out complete. Remaining 350 keeps 350, while 250 would become 200.
            if (qty != account.RealRemainingQty)
            {
                qty = (qty / calcParam.MinUnit) * calcParam.MinUnit;
            }
            return qty;
        }

        /// <summary>
        /// Hands out the gap between Volume and the allocated total. The remainingQty argument only
        /// serves as a stop test, because the gap is recomputed from the current OrderQty sum.
        /// </summary>
        private void DiffComplete(IEnumerable<AccountItem> accounts, CalcParam calcParam, long remainingQty)
        {
            var nullQtyAccounts = accounts.Where(p => p.CommandStatus != "7").Where(o => o.CurrRemainingQty > 0);
            if (nullQtyAccounts == null || nullQtyAccounts.Count() == 0 || remainingQty <= 0)
                return;

            int minUnit = calcParam.MinUnit;
            // Futures top up in single contracts.
            if (calcParam.Stockcode != null && calcParam.Stockcode.IsFutu)
                minUnit = 1;

            int count = nullQtyAccounts.Count();

            double totalQty = calcParam.Volume;
            double? xiadan = accounts.Where(p => p.CommandStatus != "7").Sum(p => p.OrderQty);
            double? dfValue = totalQty - xiadan;
            long diffValue = Convert.ToInt64(dfValue);

            // The per-account share is rounded down to a lot, and a zero share becomes one lot.
            // For example, a gap of 100 over 3 accounts with MinUnit 100 gives 33, then 0, then
            // 100, so the first accounts each take a full lot.
            var balQty = Convert.ToInt64(diffValue / count) / minUnit * minUnit;

            if (balQty == 0)
            {
                balQty = minUnit;
            }
            long UnallocatedQty = 0;
            foreach (var p in accounts.Where(p => p.CommandStatus != "7"))
            {
                long currentRemainingQty = 0;

                // On BUY, any account holding less than MinQty adds that amount to UnallocatedQty,
                // and its headroom is rounded down to a lot. Other directions use the raw
                // remaining quantity.
                if (calcParam.Dir == OrderDir.BUY)
                {
                    if (p.CurrRemainingQty < calcParam.Stockcode.MinQty)
                    {
                        UnallocatedQty += p.CurrRemainingQty;
                    }
                    currentRemainingQty = p.CurrRemainingQty / minUnit * minUnit;
                }
                else
                {
                    currentRemainingQty = p.CurrRemainingQty;
                }
                long qty = 0;
                // Each account receives the smaller of the share and its headroom, on top of the
                // quantity it already has.
                if (balQty > currentRemainingQty)
                {
                    p.OrderQty += currentRemainingQty;
                    qty = currentRemainingQty;
                }
                else
                {
                    p.OrderQty += balQty;
                    qty = balQty;
                }
                diffValue -= qty;
                // Stops once the gap is used up or passed. Later accounts in the loop keep what
                // they already had.
                if (diffValue <= 0)
                {
                    balQty = 0;
                    break;
                }
            }

            // UnallocatedQty is counted as already placed, so small leftovers that cannot meet the
            // STAR minimum are not chased again.
            var orderSum = accounts.Where(p => p.CommandStatus != "7").Sum(p => p.OrderQty);
            var xiadanValue = Convert.ToInt64(orderSum + UnallocatedQty);
            diffValue = Convert.ToInt64(calcParam.Volume) - xiadanValue;

            if (xiadanValue < calcParam.Volume)
            {
                // Recursion stops when the gap is under 1 or did not change since this call began.
                // That no-progress test keeps the method from looping forever.
                if (diffValue < 1 || remainingQty == diffValue)
                {
                    return;
                }
                DiffComplete(accounts, calcParam, diffValue);
            }
            else
            {
                // If the total is met or exceeded, each STAR Market account with a nonzero order is
                // pushed back to the board minimum. Below the minimum, an order is raised to MinQty
                // when config allows it and the remaining quantity covers it; otherwise it is set
                // to zero. An order that would leave a leftover below the minimum is widened to
                // take the whole remainder.
                if (calcParam.Stockcode.ISSTARMarket)
                {
                    foreach (var p in accounts.Where(p => p.CommandStatus != "7" && p.OrderQty > 0))
                    {
                        if (p.OrderQty < calcParam.Stockcode.MinQty)
                        {
                            if (p.RealRemainingQty >= calcParam.Stockcode.MinQty && ConfigCenter.Instance.GetConfigBool(ConfigType.TDCommandTrading, "completion_order_num"))
                                p.OrderQty = Convert.ToInt64(calcParam.Stockcode.MinQty);
                            else
                                p.OrderQty = 0;
                        }

                        if (p.RealRemainingQty - p.OrderQty < calcParam.Stockcode.MinQty)
                        {
                            p.OrderQty = (long)p.RealRemainingQty;
                        }
                    }
                }
            }
        }
    }
}
