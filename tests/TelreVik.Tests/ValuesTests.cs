using System;
using System.IO;
using System.Linq;
using System.Threading;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.HomePage;
using WELVAVEX.Client.T0Trade;
using WELVAVEX.ClientPlugin;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// Values the start and the menus rest on: a code number a screen's row takes from a core enum,
    /// the home page's menu list from the signed-in operator's menu functions, the login window's
    /// check code.
    /// </summary>
    [Collection("Site configuration")]
    public class ValuesTests : SiteServerTest
    {
        [Fact]
        public void T0AlgorithmCloseOfALongPositionSellsWithTheOrderDirNumberOfSell()
        {
            var order = new T0AlgorithmPosiOrderModel(new T0PositionInfo { StockCodeNo = 600000, StockCode = "600000", Holding_qty = 500 });

            // order_dir 2 is sell (1 buy); numbered 0..n the row would say buy.
            Assert.Equal(2, order.Direction);
        }

        [Fact]
        public void HomePageMenusAreTheSignedInOperatorsMenuFunctions()
        {
            SignIn();
            DcService.Ins.Init();
            SystemFunctionCenter.Instance = new SystemFunctionCenter();
            bool loaded = false;
            SystemFunctionCenter.Instance.OnSystemFunctionRecevied += () => loaded = true;

            SystemFunctionCenter.Instance.Init();

            Assert.True(SpinWait.SpinUntil(() => loaded, 10000));
            Assert.Equal(new[] { 10011001, 10011002, 10011003 }, HomePageMenuHelper.MenuInfoList.Select(m => m.MenuNo).ToArray());
            // The home page's rows name their linked menu through it.
            Assert.Equal("证券交易", MenuHelper.Instance.GetMenuName(10011001));
            Assert.Equal("", MenuHelper.Instance.GetMenuName(10019999));
        }

        [Fact]
        public void LoginCheckCodeIsFourLettersOrDigitsDrawnAsAPngAndNewEachTime()
        {
            string first;
            string second;
            MemoryStream image = new ValidCode(4, ValidCode.CodeType.AZ_Medium_Number).CreateCheckCodeImage(out first);
            new ValidCode(4, ValidCode.CodeType.AZ_Medium_Number).CreateCheckCodeImage(out second);

            Assert.Matches("^[A-Z0-9]{4}$", first);
            Assert.Matches("^[A-Z0-9]{4}$", second);
            Assert.NotEqual(first, second);
            byte[] head = new byte[8];
            Assert.Equal(0, image.Position);
            Assert.Equal(8, image.Read(head, 0, 8));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, head);
        }
    }
}
