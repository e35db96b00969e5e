using System.Collections.ObjectModel;
using TradeBase;
using TradeBase.ProductSwitchNewTrade.Model;
using WELVAVEX.Client.DataCenter.Data;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The product switch (023): the funds an account has for one more buy, as the switch
    /// distributes a buy over the product's accounts.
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
            account.SubItems = new ObservableCollection<ProductSwitchDistributeModel>
            {
                Row(data, 1, 30000),
                Row(data, 2, 5000),
            };
            double margin = 0;
            var model = new ProductSwitchNewModel();

            Assert.Equal(70000, model.GetAccountAvailable(new CodeInfo { IsHK = false }, account, false, ref margin));
            Assert.Equal(10000, model.GetAccountAvailable(new CodeInfo { IsHK = true }, account, false, ref margin));
        }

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
