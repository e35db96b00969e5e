using System.Threading;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The document command export screen (DocumentCommandOutputInfoView) against the
    /// trading-server stand-in: its query lists the document command the server keeps
    /// (data/document_command.txt, 800001).
    /// </summary>
    [Collection("Site configuration")]
    public class DocumentCommandOutputTests : SiteServerTest
    {
        [Fact]
        public void Query_ListsTheDocumentCommandsTheServerKeeps()
        {
            SignIn();
            DcService.Ins.Init();
            DocumentCommandDC.Ins.Clear();
            TraderDataCenterManager.Instance.Init();
            // The screen opens after the loads that follow the sign-in.
            Assert.True(SpinWait.SpinUntil(() => DocumentCommandDC.Ins.FastFindFirst(800001UL) != null, 10000));

            var screen = new DocumentCommandOutputInfoViewModel();
            screen.DoQuery();

            var listed = Assert.Single(screen.InfoList);
            Assert.Equal(800001UL, listed.DocumentCommandId);
            Assert.Equal("600000", listed.StockCode);
        }
    }
}
