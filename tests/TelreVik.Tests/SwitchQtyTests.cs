/*
 * Runs the switch's buy-quantity calculation on one hand-built position and checks cases where the
 * result must be zero. Calc is the shared path for both tests. It registers an account with its
 * opening capital, ties the position to that account's keys, runs CalcQty on a one-item list and
 * then removes the account, so each test leaves the account store as it found it.
 */
using System.Collections.Generic;
using TradeBase;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The switch's quantity calculation (023, SwitchTradeBaseModel.CalcQty): the buy quantity an
    /// account gets for a stock under a quantity policy.
    /// </summary>
    public class SwitchQtyTests
    {
        [Fact]
        public void BeginRatioBuyWithAverageAllotment_OfAStockWithoutAPrice_GivesNoQuantity()
        {
            // With Last_price 0, the 1,000,000 of opening capital must buy 0 shares under the
            // average allotment.
            CalcPositionInfo account = Calc(new SwitchParam { CreatePolicy = CreatePolicy.BeginRatio, AllotTye = (int)AllotType.Average, Volume = 10 },
                new CalcPositionInfo { StockCode = "600977", Last_price = 0, Min_Qty = 100 }, 1000000);

            Assert.Equal(0, account.CalcQty);
        }

        [Fact]
        public void StarBuyRoundedUp_OfAZeroQuantity_StaysZero()
        {
            // ConfigCenter.Instance is shared by every test in the run. The setting is therefore
            // written before Calc and cleared to null in the finally block.
            ConfigCenter.Instance.SetConfigInt(ConfigType.GuangSu, "buy_zero_deal", 2);
            try
            {
                // Current-position ratio for an account that holds none of the stock.
                CalcPositionInfo account = Calc(new SwitchParam { CreatePolicy = CreatePolicy.PositionRatio, Volume = 50 },
                    new CalcPositionInfo { StockCode = "688977", Last_price = 30, KCBMin_Qty = 200, Min_Qty = 1 }, 1000000);

                // KCBMin_Qty 200 and Min_Qty 1 are the lot sizes a round-up could lift the
                // quantity to. A 50% ratio of a position of none is 0, and the test requires it to
                // stay 0.
                Assert.Equal(0, account.CalcQty);
            }
            finally
            {
                ConfigCenter.Instance.SetConfigStr(ConfigType.GuangSu, "buy_zero_deal", null);
            }
        }

        private static CalcPositionInfo Calc(SwitchParam param, CalcPositionInfo account, double beginAmt)
        {
            // The account is keyed by the three numbers that AccountKey later uses to remove it.
            // BeginAmt carries the capital that the quantity is worked from.
            AccountDC.Ins.Update(new AccountData
            {
                Product = new ProductData { No = 9571 },
                AssetAccount = new AssetAccountData { No = 9572, Type = 1 },
                ExchGroup = new ExchGroupData { No = 9573 },
                Capital = new CapitalData { BeginAmt = beginAmt },
            });
            try
            {
                param.Dir = Direction.BUY;
                param.PositiveDir = 1;
                account.Product_No = 9571;
                account.AssetAccoNo = 9572;
                account.Exch_group_No = 9573;
                account.Exchange_no = 1;
                var accounts = new List<CalcPositionInfo> { account };
                new SwitchTradeBaseModel().CalcQty(param, ref accounts);
                return account;
            }
            finally
            {
                AccountDC.Ins.Remove(new[] { new AccountKey(9571, 9572, 9573) });
            }
        }
    }
}
