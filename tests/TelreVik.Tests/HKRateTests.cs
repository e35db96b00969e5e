/*
 * Checks that a buy row's Amt_RMB converts its Amt at the reference rates held by the shared
 * HKExchangeRateDataCenter singleton for exchange 3, and passes the amount through for exchange 1.
 */
using TradeBase;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data.Request;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// HKRateDC: a Hong Kong connect amount turned into the account's currency at the reference
    /// rates the server sent after sign-in (HKExchangeRateDataCenter).
    /// </summary>
    public class HKRateTests
    {
        [Fact]
        public void ABuyRowsAmountOnTheShanghaiConnectIsTakenAtTheLoadedBuyRate()
        {
            // The singleton's rates are saved here and put back in the finally block, so other
            // tests reading the same instance never see these rates.
            FuncpubL_1_3Model kept = HKExchangeRateDataCenter.Instance.HKExchangeRate;
            HKExchangeRateDataCenter.Instance.HKExchangeRate = new FuncpubL_1_3Model
            {
                sh_hk_buy_ref_rate = 0.9012, sh_hk_sell_ref_rate = 0.9508, sz_hk_buy_ref_rate = 0.9011, sz_hk_sell_ref_rate = 0.9509,
            };
            try
            {
                var row = new BuyCommandInfo { Product_No = 1, AssetAccoNo = 11, Exch_group_No = 101, Exchange_no = 3 };
                row.Amt = 10000;
                // 10000 × 0.9012 = 9012: the Shanghai buy rate is used, not the sell rate (0.9508)
                // or a Shenzhen one. The comparison is to six decimals.
                Assert.Equal(9012, row.Amt_RMB, 6);

                row.Exchange_no = 1;
                row.Amt = 20000;
                // On exchange 1 no rate applies, so 20000 stays 20000.
                Assert.Equal(20000, row.Amt_RMB, 6);
            }
            finally
            {
                HKExchangeRateDataCenter.Instance.HKExchangeRate = kept;
            }
        }
    }
}
