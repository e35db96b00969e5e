/*
 * These tests feed trades and positions into the securities trading center and read the results
 * back. The sums test uses the shared instance from TraderDataCenterManager, while the position
 * test builds a fresh center.
 */
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The securities trading center as the screens reach it through
    /// TraderDataCenterManager.InStockTradingDataCenter: trade sums and the position query answer.
    /// </summary>
    public class StockTradingDataCenterTests
    {
        /// <summary>
        /// Every trade shares product 1, group 111, account 11, direction 1 and a fee of 1; only
        /// the trade number, kind, code, quantity and amount vary.
        /// </summary>
        private static TraderInfoModel Trade(string strikeNo, string operKind, int codeNo, double qty, double amt)
        {
            return new TraderInfoModel { Strike_No = strikeNo, OperKind = operKind, Product_No = 1, Exch_group_No = 111, AssetAccoNo = 11, StockCodeNo = codeNo, Direction = 1, Execution_qty = qty, Execution_amt = amt, Strike_fare = 1 };
        }

        [Fact]
        public void TradeSumsAddUpAStocksTradesOfOneOperationKind()
        {
            StockTradingDataCenter center = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            center.ReceiveTraderInfos(new List<TraderInfoModel>
            {
                Trade("t1", "36", 600000, 100, 1000),
                Trade("t2", "36", 600000, 300, 3600),
                Trade("t3", "72", 600000, 50, 500),
                Trade("t4", "36", 600001, 10, 50),
            });

            // For kind "36" on 600000, t1 and t2 add up to quantity 400, amount 4600, price 4600 /
            // 400 = 11.5 and fee 2. t3 has kind 72 and is excluded, and t4 forms the second group.
            List<TraderInfoModel> sums = center.GetTradeSumInfos(TradeSumGroupTypeEnum.账户_证券代码, "36");

            Assert.Equal(2, sums.Count);
            TraderInfoModel sum = sums.Single(s => (int)(object)s.StockCodeNo == 600000);
            Assert.Equal(400, sum.Execution_qty);
            Assert.Equal(4600.0, (double)(object)sum.Execution_amt);
            Assert.Equal(11.5, sum.Execution_price);
            Assert.Equal(2, sum.Strike_fare);
        }

        [Fact]
        public void PositionQueryAnswersWithTheAccountsPositionInTheStock()
        {
            var center = new StockTradingDataCenter();
            center.ReceiveStockPositions("", new List<StockPositionInfoModel>
            {
                new StockPositionInfoModel { Product_No = 1, AssetAccoNo = 11, Exch_group_No = 111, StockCodeNo = 600000, Current_qty = 700 },
                new StockPositionInfoModel { Product_No = 2, AssetAccoNo = 22, Exch_group_No = 222, StockCodeNo = 600000, Current_qty = 900 },
            });
            var answers = new List<StockPositionInfoModel>();
            // Records the position when the center reports it held, and null otherwise.
            center.OnStockPositionForQueryUpdate += (type, p, held, error) => answers.Add(held ? p : null);

            // Account group 222 with product 2 holds 900 of 600000, while the 700 belongs to the
            // other account. No row holds 600001, so the second answer is null.
            center.QueryPositionAndCash(ClientType.StockGroupTrade, 222, 2, new StockCodeInfo { StockCodeNo = 600000 });
            center.QueryPositionAndCash(ClientType.StockGroupTrade, 222, 2, new StockCodeInfo { StockCodeNo = 600001 });

            Assert.Equal(900, answers[0].Current_qty);
            Assert.Null(answers[1]);
        }
    }
}
