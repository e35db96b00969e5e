using System.Linq;
using TelreVik;
using TradeBase.ProductSwitchNewTrade.ViewModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The accounts' records after sign-in: the exchange group, product and asset account that an
    /// account holds carry the names, codes, first assets, no-limit price ratio, business settings,
    /// external trading flag and business limits of their rows (pubL.2.4, pubL.2.2, pubL.2.3), as
    /// the product switch and order screens read them.
    /// </summary>
    [Collection("Site configuration")]
    public class AccountRecordMemberTests : SiteServerTest
    {
        [Fact]
        public void NewSwitchConditions_ListTheAccountsWithTheirGroupAndProductNames_AndTheRecordsCarryTheirCodes()
        {
            SignIn();
            DcService.Ins.Init();
            new ProgramInitializer().Init();

            ProductSwitchNewConditionViewModel conditions = new ProductSwitchNewConditionViewModel();

            AccountInfoViewModel row = conditions.AccountInfos.Single(a => a.Product_No == 1);
            Assert.Equal("稳健一号", row.Product_Name);
            Assert.Equal("稳健一号交易组", (object)row.ExchGroupName);
            Assert.Equal(101, row.Exch_group_No);
            AccountData account = AccountDC.Ins.FindAccount(1, 11, 101);
            Assert.Equal("WJ001", account.Product.Code);
            Assert.Equal("WJ001-01", account.ExchGroup.Code);
            Assert.Equal(10000000d, account.Product.FirstAsset);
            Assert.Equal(10000000d, account.ExchGroup.FirstAsset);
            Assert.Equal(0.01, account.Product.CommNoLimitPriceRatio);
            Assert.Equal(64, account.Product.BusiConfigStr.Length);
            Assert.Equal(1, (object)account.AssetAccount.ExterComm_flag);
            Assert.Equal("0", (object)account.AssetAccount.BusiLimitStr);
        }
    }
}
