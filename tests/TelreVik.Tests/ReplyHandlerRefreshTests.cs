using System.Threading;
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// A center's Refresh that a reply handler starts (on the connection's reader thread) loads the
    /// store at once: the basket dialog's add reply refreshes the baskets, and the new basket is
    /// kept, where the refresh waited for its reply on the thread that was to read it.
    /// </summary>
    [Collection("Site configuration")]
    public class ReplyHandlerRefreshTests : SiteServerTest
    {
        [Fact]
        public void ABasketAddedThroughTheDialog_IsInTheBasketCenterWithinASecond()
        {
            SignIn();
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
            var dialog = new EditBasketDlgViewModel { BasketName = "i54 新篮子" };

            dialog.SaveOrderCommand.Execute(null);

            Assert.True(SpinWait.SpinUntil(() => BasketDC.Ins.Find(b => b.Name == "i54 新篮子") != null, 1000));
        }
    }
}
