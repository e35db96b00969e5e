/*
 * Tests two calculations of the product switch model: the funds one account row has left for a
 * further buy, taken from its capital less the buy amounts of its sub-rows, and the batching of
 * distributed lines into command requests, where thirty lines sharing product, accounts and code
 * must give exactly one request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TradeBase;
using TradeBase.ProductSwitchNewTrade.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Model;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The product switch (023): the funds an account has for one more buy, as the switch
    /// distributes a buy over the product's accounts, and the instructions built from its lines.
    /// </summary>
    public class TradeBaseSwitchTests
    {
        [Fact]
        public void AnAccountsFundsForASwitchBuyAreItsCommandFundsLessTheBuysAlreadyGivenIt()
        {
            var data = new AccountData
            {
                Capital = new CapitalData { AvailableCommand = 100000, HkAvailableCommand = 40000 },
                AssetAccount = new AssetAccountData { Type = 1 },
            };
            var account = new ProductSwitchDistributeModel(data, 3);
            // Sub-rows stand for the buys and sells already distributed to this account; only the
            // direction-1 row's 30000 shows up in the expected results.
            account.SubItems = new ObservableCollection<ProductSwitchDistributeModel>
            {
                Row(data, 1, 30000),
                Row(data, 2, 5000),
            };
            double margin = 0;
            var model = new ProductSwitchNewModel();

            // Non-HK code: AvailableCommand 100000 less the 30000 buy gives 70000; the 5000
            // direction-2 row is not taken off.
            Assert.Equal(70000, model.GetAccountAvailable(new CodeInfo { IsHK = false }, account, false, ref margin));
            // HK code: HkAvailableCommand 40000 less the same 30000 buy gives 10000.
            Assert.Equal(10000, model.GetAccountAvailable(new CodeInfo { IsHK = true }, account, false, ref margin));
        }

        /// <summary>
        /// Instructions are cut every 30 lines of a product and code; a group of exactly 30 lines
        /// goes out as one request, with no blank one after it.
        /// </summary>
        [Fact]
        public void ThirtyLinesOfOneProductAndCodeGiveOneInstruction_NotAFullOneAndABlankOne()
        {
            var data = new AccountData
            {
                Product = new ProductData { No = 7 },
                AssetAccount = new AssetAccountData { No = 701 },
                ExchGroup = new ExchGroupData { No = 702 },
            };
            var lines = new List<ProductSwitchDistributeModel>();
            // All thirty lines share product 7, asset account 701, exchange group 702, exchange 1
            // and code 600000, so they fall in one group.
            for (int i = 0; i < 30; i++)
            {
                var line = new ProductSwitchDistributeModel(data, 3);
                line.AccountInfo = new AccountInfoViewModel { Product_No = 7, AssetAccoNo = 701, Exch_group_No = 702 };
                line.Exchange_No = 1;
                line.Stock_Code = "600000";
                line.Stock_Code_No = 5;
                line.Command_Dir = 1;
                line.Command_Qty = 100;
                line.CommandOperator = new OperatorInfoModel { OperatorNo = 8001 };
                lines.Add(line);
            }

            var requests = new ProductSwitchNewModel().GetProductSwitchCommand(lines, lines, false);

            Assert.Single(requests);
            // comm_qty_str carries one ';'-separated entry per line; empty entries are dropped, so
            // a trailing separator is not counted.
            Assert.Equal(30, requests[0].comm_qty_str.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        /// <summary>
        /// Builds a sub-row on the same account data with exchange 1 and the given direction and
        /// amount.
        /// </summary>
        private static ProductSwitchDistributeModel Row(AccountData data, int dir, double amount)
        {
            var row = new ProductSwitchDistributeModel(data, 3);
            row.Exchange_No = 1;
            row.Command_Dir = dir;
            row.Command_Amt = amount;
            return row;
        }
    }
}
