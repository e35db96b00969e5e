/*
 * Signs in against the local server, runs the program's start-up loads, and then queries products,
 * workflows, operators and dictionary texts. Batch-number ordering, order-fee sums and position
 * valuation are checked on objects built in memory. Fee data and the current user are static
 * shared state, so the tests that change them restore them in finally.
 */
using System;
using System.Linq;
using System.Threading;
using TelreVik;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Exceptions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The core's look-ups as the screens call them after sign-in (products, workflows, operators,
    /// dictionary texts), the operator's batch numbers and the order fee.
    /// </summary>
    [Collection("Site configuration")]
    public class DataCenterLookupTests : SiteServerTest
    {
        public DataCenterLookupTests()
        {
            OperatorManager.Instance = new OperatorManager();
        }

        [Fact]
        public void AfterSignIn_TheLookUpsAnswerFromTheLoads()
        {
            SignIn();
            // IsLogined is reset so the following assertion shows that initializer.Init set it.
            DcService.Ins.Init();
            AccountDataCenterManager.Instance.IsLogined = false;
            ProgramInitializer initializer = new ProgramInitializer();
            initializer.Init();
            Assert.True(AccountDataCenterManager.Instance.IsLogined);
            initializer.InitAfterLogin();
            // The loads after login finish in the background, so SpinUntil polls for up to 10 s
            // until group 101 has its two operators.
            Assert.True(SpinWait.SpinUntil(() => ExchGroupInfoDatasCenter.Instance.ExchGroupDatas.Single(g => g.exch_group_no == 101).OperatorInfoDatas.Count == 2, 10000));

            Assert.Equal("稳健一号", DataToNoMap.Instance.GetProductInfoByNo(1).pd_name);
            Assert.Equal("深交所", WELVAVEX.Client.DataCenter.DictSubEntryConverter.GetDictByFiled("exch_no", "2"));
            // A PB product (workflow type 1) takes the operators of its node 2, those the signed-in operator sees.
            Assert.Equal(1, DataToNoMap.Instance.GetProductWorkFlowByNo(1).workflow_type);
            // The key "1-2" is product 1 and node 2.
            Assert.Equal(new[] { 8001, 8002 }, DataToNoMap.Instance.GetProductWorkFlowByStr("1-2").opor_noList);
            Assert.False(DataToNoMap.Instance.CanSeeOperatorByOperatorNo(8003));
            Assert.Equal("交易员二", DataToNoMap.Instance.GetOperatorNameByOperatorNo(8002));
            Assert.True(DataToNoMap.Instance.CanSeeOperatorByOperatorNo(8002));
        }

        [Fact]
        public void BatchNumbers_EachNewOneIsAboveTheLast()
        {
            Operator op = new Operator();
            // All three numbers come from the same Operator, and each one taken is higher than the
            // one before.
            int order = op.GetOrderBatchNo();
            int command = op.GetMaxCommandBatchNo();
            Assert.True(command > order);
            Assert.True(op.GetMaxStrategyBatchNo() > command);
        }

        [Fact]
        public void OrderFee_IsTheAmountWithTheKeptFeeAtLeastTheMinimum()
        {
            // Replaces the shared fee table; Clear in finally leaves later tests without this
            // record.
            TradingFeeDC.Ins.Replace(new[] { new TradingFeeData { AssetAccoNo = 11, ExchNo = 1, StockCode = "600000", FeeRatio = 0.001, MinFee = 5 } });
            try
            {
                // 1000 × 10 = 10000, and the fee 10000 × 0.001 = 10 is above the minimum, giving
                // 10010.
                Assert.Equal(10010d, ConfigCenter.GetOrderFee(11, 1, "600000", 1, 1000, 10, 0), 6);
                // 100 × 10 = 1000, and the fee of 1 is raised to the minimum of 5, giving 1005.
                Assert.Equal(1005d, ConfigCenter.NewGetOrderFee(11, 1, "600000", 1, 100, 10d, 1), 6);
                // No fee record matches exchange 2 and "000001", so only the amount 1000 is
                // returned.
                Assert.Equal(1000d, ConfigCenter.GetOrderFee(11, 2, "000001", 1, 100, 10, 0), 6);
            }
            finally
            {
                TradingFeeDC.Ins.Clear();
            }
        }

        [Fact]
        public void Position_IsValuedAtItsLastPrice()
        {
            var position = new StockPositionInfo { Current_qty = 1000, Current_cost_amt = 9000, Last_price = 10.5, Begin_qty = 800, Pre_close_price = 10.0, TodayCostAmt = 1900.0 };
            position.CalculateHoldPandl();
            position.CalcTodayPandl();
            // 1000 × 10.5 = 10500 at the last price; minus the cost of 9000 gives the float of
            // 1500.
            Assert.Equal(10500d, position.Holding_amt, 6);
            Assert.Equal(1500d, position.Float_pandl, 6);
            // Today: 10500 − 800 × 10 − 1900 bought today.
            object today = position.Today_pandl;
            Assert.Equal(600d, (double)today, 6);
        }

        [Fact]
        public void AccountOrder_ListedAccountsGoFirstInTheUsersOrder()
        {
            string savedUser = ConfigDataCenter.CurrentUserName;
            // A user of its own, so the saved account order does not reach other tests; the
            // previous user is restored in finally.
            ConfigDataCenter.CurrentUserName = "test" + Guid.NewGuid().ToString("N");
            try
            {
                var config = new ConfigCenter();
                config.Init();
                // Accounts are separated by '/', and their order in the text gives their index,
                // starting at 1.
                config.SetConfigStr(ConfigType.User, "account_config_str", "1-101-12/1-101-11");
                config.SaveConfig(ConfigType.User);
                // Builds the index from the setting just saved, so it must follow SaveConfig.
                config.SetAccountIndex();
                Assert.Equal(1UL, config.GetAccountIndex(null, 0, "1-101-12"));
                Assert.Equal(2UL, config.GetAccountIndex(null, 0, "1-101-11"));
                // An account not in the list gets MAX_INDEX_VALUE and so sorts after every listed
                // one.
                Assert.Equal(config.MAX_INDEX_VALUE, config.GetAccountIndex(null, 0, "1-101-13"));
            }
            finally
            {
                if (System.IO.Directory.Exists(ConfigDataCenter.UserDir))
                {
                    System.IO.Directory.Delete(ConfigDataCenter.UserDir, true);
                }
                ConfigDataCenter.CurrentUserName = savedUser;
            }
        }
    }
}
