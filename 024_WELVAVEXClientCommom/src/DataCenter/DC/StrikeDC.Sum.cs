/*
 * Builds the trade summary rows. GetSumStrike filters the trades with the match, asks GroupKey for
 * an object-array key chosen by the group type, and groups the trades by Kept.Key of that array.
 * Only the last trade of each group is kept. The English-named and Chinese-named members of the
 * group type share the same key layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Threading;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The trades grouped as the trade summary screen groups them.</summary>
    public partial class StrikeDC
    {
        /// <summary>
        /// The trades that match, one per group of the grouping (by account, code, direction,
        /// order, command batch…): the latest trade of each group stands for it. Without a
        /// grouping every trade is its own group.
        /// </summary>
        public List<StrikeData> GetSumStrike(TradeSumGroupTypeEnum groupType, Func<StrikeData, bool> match)
        {
            // GroupBy keeps source order within each group, so g.Last() is the group's last trade
            // in FindAll's order. Groups come out in the order in which their first trade
            // appeared.
            return FindAll(match)
                .GroupBy(s => Kept.Key(GroupKey(groupType, s)))
                .Select(g => g.Last())
                .ToList();
        }

        private static object[] GroupKey(TradeSumGroupTypeEnum groupType, StrikeData s)
        {
            // A trade without Code gets a null code number, so all code-less trades share that
            // slot. For example, two code-less buys on one account fall into one
            // AccountStockCodeNo group.
            object codeNo = s.Code == null ? null : (object)s.Code.CodeInfo.CodeNo;
            switch (groupType)
            {
                // These account groupings include OrderDir, so a buy and a sell of one code on one
                // account stay in separate rows.
                case TradeSumGroupTypeEnum.AccountStockCodeNo:
                case TradeSumGroupTypeEnum.账户_证券代码:
                    return new object[] { s.ProductNo, s.AssetAccoNo, s.ExchGroupNo, codeNo, s.OrderDir };
                case TradeSumGroupTypeEnum.AccountAccountStockCodeNo:
                    return new object[] { s.ProductNo, s.AssetAccoNo, s.ExchGroupNo, s.AssetAccoGroupNo, codeNo, s.OrderDir };
                case TradeSumGroupTypeEnum.AccountStockCodeDirectionAndType:
                    return new object[] { s.ProductNo, s.AssetAccoNo, s.ExchGroupNo, codeNo, s.OrderDir, s.OperKind };
                case TradeSumGroupTypeEnum.AccountStockCodeDir:
                    // This key leaves out product and exchange group, so one asset account's
                    // trades merge across them.
                    return new object[] { s.AssetAccoNo, codeNo, s.OrderDir };
                case TradeSumGroupTypeEnum.ProductNoCodeNoDir:
                    return new object[] { s.ProductNo, codeNo, s.OrderDir };
                case TradeSumGroupTypeEnum.StockCodeNo:
                case TradeSumGroupTypeEnum.StockCode:
                case TradeSumGroupTypeEnum.证券代码:
                    return new object[] { codeNo, s.OrderDir };
                case TradeSumGroupTypeEnum.OrderNo:
                case TradeSumGroupTypeEnum.Order_No:
                case TradeSumGroupTypeEnum.IntrOrderNo:
                case TradeSumGroupTypeEnum.内部订单号:
                    // All trades of one order collapse into one row.
                    return new object[] { s.OrderId };
                case TradeSumGroupTypeEnum.CommandBatchNo:
                    return new object[] { s.CommandBatchNo };
                default:
                    // Any other group type keys on the strike id, so each trade stands alone
                    // unless strike ids repeat.
                    return new object[] { s.StrikeId };
            }
        }
    }
}
