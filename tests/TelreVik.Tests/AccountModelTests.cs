/*
 * Checks account and position models that the account lists and ratios are built on. Two tests
 * register a product in the shared AccountDC product store, feed accounts into the in-stock
 * account center, and check which accounts an AccountHelper lists. They remove that product in a
 * finally block. The other tests check the net-asset ratio, an account row copying a pushed
 * account, and a T0 position row updating from a pushed record.
 */
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Bond.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.ClientPlugin;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The account and position models the screens build their account lists and ratios on: the
    /// product filter of the account lists, a position's share of the net assets, and an account
    /// row taking a pushed account.
    /// </summary>
    public class AccountModelTests
    {
        [Fact]
        public void BondAccountList_KeepsOnlyAccountsOfTheOperatorsProducts()
        {
            // Only product 9181 is registered, so the account of product 9182 is expected to be
            // filtered out.
            AccountDC.Ins.Prodc.Update(new ProductData { No = 9181, Name = "Fund 9181", Visiable = true });
            try
            {
                var center = AccountDataCenterManager.Instance.InStockAccountDataCenter;
                center.ReceiveAccounts(new List<AccountModel>
                {
                    Account(9181, 91811),
                    Account(9182, 91821),
                });

                var helper = new AccountHelper("Z");

                // The shared center may hold accounts from other tests, so only the two asset
                // accounts pushed here are counted.
                var mine = helper.Accounts.Where(a => a.AccountInfo.AssetAccoNo == 91811 || a.AccountInfo.AssetAccoNo == 91821).ToList();
                Assert.Single(mine);
                Assert.Equal(9181, mine[0].AccountInfo.Product_No);
            }
            finally
            {
                // Removing the product keeps it out of the shared product store for other tests.
                AccountDC.Ins.Prodc.Remove(new[] { 9181 });
            }
        }

        [Fact]
        public void BondCommandAccountList_LeavesOutAssetType6_AlsoWhenItIsPushed()
        {
            AccountDC.Ins.Prodc.Update(new ProductData { No = 9183, Name = "Fund 9183", Visiable = true });
            try
            {
                // As the bond command screen makes it.
                var helper = new WELVAVEX.Client.BondCommand.Model.AccountHelper("3", true) { Dispatcher = new UIDispatcher(null) };
                // The accounts are pushed after the helper exists, so the result shows how pushed
                // accounts are filtered.
                var center = AccountDataCenterManager.Instance.InStockAccountDataCenter;
                AccountModel type6 = Account(9183, 91831);
                type6.AssetAccoType = 6;
                center.UpdateAccount(type6);
                center.UpdateAccount(Account(9183, 91832));

                var pushed = helper.Accounts.Where(a => a.AccountInfo.Product_No == 9183).ToList();
                // Of the two pushed accounts, only 91832 remains, because its asset type is 1 and
                // the other's is 6.
                Assert.Equal(91832, Assert.Single(pushed).AccountInfo.AssetAccoNo);
            }
            finally
            {
                AccountDC.Ins.Prodc.Remove(new[] { 9183 });
            }
        }

        [Fact]
        public void HoldNavRatio_IsMarketValueInYuanOverNav_AndZeroWithoutNav()
        {
            var position = new StockPositionInfoModel { Holding_amt_RMB = 250000 };

            // 250000 / 1000000 gives 0.25.
            position.Set_Hold_nav_ratio(1000000);
            Assert.Equal(0.25m, position.Hold_nav_ratio);

            // A net asset value of zero gives a ratio of 0.
            position.Set_Hold_nav_ratio(0);
            Assert.Equal(0m, position.Hold_nav_ratio);
        }

        [Fact]
        public void AccountRow_TakesAPushedAccount_AndAnnouncesItsNewNav()
        {
            var row = new AccountModel { Product_No = 1, AssetAccoNo = 11, NAV = 100 };
            double announced = 0;
            row.OnNAVChange = (a, nav) => announced = nav;

            // The copy takes the pushed NAV of 150 and reports it through OnNAVChange.
            // ToAccouString joins the product, group and asset names with hyphens, giving "P-G-A".
            row.copy(new AccountModel { Product_No = 1, AssetAccoNo = 11, NAV = 150, Available = 42, Product_Name = "P", ExchGroupName = "G", AssetAccoName = "A" });

            Assert.Equal(150, announced);
            Assert.Equal(42, row.Available);
            Assert.Equal("P-G-A", row.ToAccouString());
        }

        [Fact]
        public void T0PositionRow_TakesAPushedRecord_AndKeepsItsQuotedPrice()
        {
            var row = new T0PositionInfo { row_id = "r1", Holding_qty = 100, Last_price = 10.5 };

            // The pushed record carries no Last_price, yet the row keeps its 10.5.
            row.Update(new T0PositionInfo { row_id = "r1", Holding_qty = 300, Close_cost_price = 9.8 });

            Assert.Equal(300, row.Holding_qty);
            Assert.Equal(9.8, row.Close_cost_price);
            Assert.Equal(10.5, row.Last_price);
        }

        /// <summary>
        /// One number serves as both the asset account number and the exchange group number. The
        /// busi limit strings are empty, and one trade code is added.
        /// </summary>
        private static AccountModel Account(int productNo, int assetAccoNo)
        {
            var account = new AccountModel
            {
                Product_No = productNo,
                AssetAccoNo = assetAccoNo,
                Exch_group_No = assetAccoNo,
                Exter_Comm_Flag = 1,
                AssetAccoType = 1,
                BusiLimitStr = "",
            };
            account.TradeCodes.Add(new TradeCode { busi_limit_str = "" });
            return account;
        }
    }
}
