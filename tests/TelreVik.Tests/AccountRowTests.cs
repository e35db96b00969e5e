using System.Collections.Generic;
using System.Threading;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The order and command screens' account list: after the loads that follow sign-in, the
    /// account that a row is built on (AccountItem's AccountInfo; AccountItem itself needs WPF
    /// to load) carries the kept account's names and its loaded capital.
    /// </summary>
    [Collection("Site configuration")]
    public class AccountRowTests : SiteServerTest
    {
        [Fact]
        public void AccountRow_OfAKeptAccount_CarriesItsNamesAndLoadedCapital()
        {
            SignIn();
            DcService.Ins.Init();
            CapitalDC.Secu.Replace(new List<CapitalData>());
            ProgramInitializer initializer = new ProgramInitializer();
            initializer.Init();
            initializer.InitAfterLogin();
            Assert.True(SpinWait.SpinUntil(() => CapitalDC.Secu.GetCapital(1, 11, 101) != null, 10000));

            // As AccountItem builds its account from a command's product, asset account and group.
            AccountInfo account = new AccountInfo(AccountDC.Ins.FastFindFirst(new AccountKey(1, 11, 101)));

            Assert.Equal(11, account.AssetAccoNo);
            Assert.Equal("稳健一号", account.ProductName);
            Assert.Equal("稳健一号证券", account.AssetAccoName);
            Assert.Equal("稳健一号交易组", account.ExchGroupName);
            Assert.Equal(1000000d, account.Available);
            Assert.Equal(1000000d, account.ReferAvailable);

            // An account update, as the account lists take one, reads the account's capital as kept.
            account.UpdateAccount(AccountDC.Ins.FastFindFirst(new AccountKey(1, 11, 101)));
            Assert.Equal(1000000d, account.Available);
        }
    }
}
