using System.Threading;
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.ClientPlugin;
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
            // No UI thread here: the dialog's close after the reply runs at once, on the reply's thread
            // (without WPF it fails there, after the refresh), not on the test's context.
            var dialog = new EditBasketDlgViewModel { BasketName = "i54 新篮子", Dispatcher = new UIDispatcher(null) };

            dialog.SaveOrderCommand.Execute(null);

            Assert.True(SpinWait.SpinUntil(() => BasketDC.Ins.Find(b => b.Name == "i54 新篮子") != null, 1000));
        }
    }
}
