/*
 * These tests run startup pieces without a window. The constructor writes the market sections
 * before each test: "hq" points at the in-process server's port and "futuhq" at port 1. The
 * login-failure test starts a second server from a copied data folder whose function list lacks
 * the account query. The menu and region tests need no server: they use hand-built exports with
 * metadata and a list-backed region.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Regions;
using WELVAVEX.Client.Commom.Behavior;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.Navigation;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The start of the program without WPF: the market data connection that the login opens,
    /// the server settings, the loads that end the login, the shell's regions filled with the
    /// exported views, and the menu's lookup of the screens of a menu number. (App's auto-lock
    /// timers live in the WPF Application class and can't be loaded under Mono.)
    /// </summary>
    [Collection("Site configuration")]
    public class StartTests : SiteServerTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with these two market
        /// sections loaded.
        /// </summary>
        public StartTests()
        {
            // [futuhq] names a port where nothing listens.
            WriteSite("[hq]\r\nIP=127.0.0.1\r\nport=" + server.Port + "\r\nhqgroup=3\r\n[futuhq]\r\nIP=127.0.0.1\r\nport=1\r\n");
        }

        [Fact]
        public void MarketConnection_AsLoginOpensIt_ConnectsToTheHqServer()
        {
            // The name picks the section of the site configuration that is read for the address
            // and port.
            var market = new MarketConnection("hq");
            Assert.True(market.Init("4711", 3));
            Assert.Equal(ConnectionStatus.Connected, market.Connection.Status);
            Assert.Equal(3, market.GroupId);
            // Closed here because the base class stops the server when the test ends.
            market.Connection.Close();
        }

        [Fact]
        public void MarketConnection_WithoutServer_FailsAndKeepsNoConnection()
        {
            var market = new MarketConnection("futuhq");
            // Nothing listens on port 1, so Init fails and no connection object is kept.
            Assert.False(market.Init("4711", 0));
            Assert.Null(market.Connection);
        }

        [Fact]
        public void ServerSettings_AsLoginOpensThem_ListTheShippedServersAndMarkTheConfiguredOne()
        {
            // ServerConfig.xml and config.ini are both read from the program's folder, which is
            // also the working folder when the login opens them.
            string cwd = Environment.CurrentDirectory;
            // Changing the working folder affects the whole process, so the finally block puts it
            // back for the tests that run after this one.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                var settings = new TelreVik.ClientServerSettingViewModel();
                // The shipped ServerConfig.xml in the output folder lists one trade server, at
                // 127.0.0.1.
                var trade = Assert.Single(settings.TraderServerConfigs);
                Assert.Equal("127.0.0.1", trade.ServerIP);
                // Assert.Same shows that the selected list holds the listed entry itself, not an
                // equal copy.
                Assert.Same(trade, Assert.Single(settings.SelectedTraderInfos));
                Assert.Single(settings.MarketServerConfigs);
                Assert.Single(settings.FutuMarketServerConfigs);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void ServerSettings_OpenedFromAnotherWorkingFolder_ListTheShippedServers()
        {
            // A shortcut or another program may start the client in any folder.
            string cwd = Environment.CurrentDirectory;
            // A folder unrelated to the program's. The same list must still come back, so the
            // settings files cannot be found through the working folder.
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                var settings = new TelreVik.ClientServerSettingViewModel();
                Assert.Equal("127.0.0.1", Assert.Single(settings.TraderServerConfigs).ServerIP);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void ProgramInit_WhenTheAccountsFailToLoad_LeavesTheLoginUndone()
        {
            // The stand-in's data with the account query (pubL.2.5) left out: it answers that with an error.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string data = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            // The trailing space in the prefix drops only the pubL.2.5 line and keeps codes such
            // as pubL.2.50.
            File.WriteAllLines(Path.Combine(folder, "functions.txt"), File.ReadAllLines(Path.Combine(data, "functions.txt")).Where(l => !l.StartsWith("pubL.2.5 ")));
            File.Copy(Path.Combine(data, "operators.txt"), Path.Combine(folder, "operators.txt"));
            foreach (string seed in Directory.GetFiles(Path.Combine(data, "data"), "*.txt"))
            {
                File.Copy(seed, Path.Combine(folder, "data", Path.GetFileName(seed)));
            }
            // This server reads its functions, operators and seed data from the copied folder
            // instead of the program's.
            var failing = new TradeServer.Server(folder);
            failing.Start(0);
            try
            {
                SignIn(failing.Port);
                DcService.Ins.Init();
                // Cleared first, so the assertion shows that Init did not set the flag rather than
                // reflecting an earlier test.
                AccountDataCenterManager.Instance.IsLogined = false;
                string ended = null;
                var initializer = new TelreVik.ProgramInitializer();
                // OnEnded reports the outcome and a message; only the message is kept.
                initializer.OnEnded += (ok, msg) => ended = msg;

                initializer.Init();

                Assert.False(AccountDataCenterManager.Instance.IsLogined);
                // The message names the failed account load; anything after that prefix is not
                // checked.
                Assert.StartsWith("账户信息加载失败", ended);
            }
            finally
            {
                failing.Stop();
                // The folder is removed only after the server that reads it has stopped.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Menu_FindsEveryScreenOfAMenuNumber_AndNoneForZero()
        {
            // Two screens share menu number 11002020, one has 0, and one has a number that no test
            // looks up.
            var screens = new[]
            {
                Screen("ManageStrategyInfoView", 11002020),
                Screen("CentralizedCommandSumInfoView", 0),
                Screen("ManageHisStrategyInfoView", 11002020),
                Screen("SwitchExeOrderSellListView", 999999999),
            };

            var found = PluginExports.FindByMenuNo(screens, 11002020);

            // The comparison is in sequence, so the matches must come back in the order the
            // exports were given.
            Assert.Equal(new[] { "ManageStrategyInfoView", "ManageHisStrategyInfoView" }, found.ConvertAll(s => PluginExports.PluginName(s.Metadata)));
            // Zero finds nothing even though one screen carries MenuNo 0.
            Assert.Empty(PluginExports.FindByMenuNo(screens, 0));
            Assert.Empty(PluginExports.FindByMenuNo(screens, 12001000));
        }

        [Fact]
        public void RegionBehavior_AddsTheViewsExportedForItsRegionOnly()
        {
            // Made and composed as the bootstrapper makes a region's behaviours.
            var container = new CompositionContainer(new TypeCatalog(typeof(MenuRegionView), typeof(WorkRoomRegionView)));
            var behavior = new AutoPopulateExportedViewsBehavior();
            // Fills the behaviour's imports from the container, in the same way the bootstrapper
            // composes it.
            container.SatisfyImportsOnce(behavior);
            var region = new ListRegion(RegionNames.MenuRegion);

            // The region is assigned before Attach, which is where the behaviour adds the views.
            behavior.Region = region;
            behavior.Attach();

            // Only the menu region's export is added; the work-room export is left out.
            Assert.IsType<MenuRegionView>(Assert.Single(region.Views));
        }

        /// <summary>
        /// Exported for the menu region, so the behaviour is expected to add it.
        /// </summary>
        [ViewExport(RegionNames.MenuRegion)]
        public class MenuRegionView
        {
        }

        /// <summary>
        /// Exported for another region, and so expected to be skipped.
        /// </summary>
        [ViewExport(RegionNames.WorkRoomRegion)]
        public class WorkRoomRegionView
        {
        }

        /// <summary>
        /// A minimal region backed by a list, enough for the behaviour to add views to.
        /// </summary>
        private class ListRegion : IRegion
        {
            private readonly List<object> views = new List<object>();

            public ListRegion(string name)
            {
                this.Name = name;
            }

            public string Name { get; private set; }

            public IEnumerable<object> Views
            {
                get { return this.views; }
            }

            public IEnumerable<object> ActiveViews
            {
                // Reports at most one active view: the first one added.
                get { return this.views.Take(1); }
            }

            public void Add(object view)
            {
                this.views.Add(view);
            }

            public void Remove(object view)
            {
                this.views.Remove(view);
            }

            /// <summary>
            /// A no-op, since the test only checks which views were added.
            /// </summary>
            public void Activate(object view)
            {
            }
        }

        /// <summary>
        /// Builds an export as MEF hands it out. PluginName and MenuNo are the metadata keys that
        /// PluginExports reads.
        /// </summary>
        private static ExportFactory<object, IDictionary<string, object>> Screen(string pluginName, int menuNo)
        {
            var metadata = new Dictionary<string, object> { { "PluginName", pluginName }, { "MenuNo", menuNo } };
            // Each created export is a plain object with a no-op release action; only the metadata
            // matters here.
            return new ExportFactory<object, IDictionary<string, object>>(() => Tuple.Create<object, Action>(new object(), () => { }), metadata);
        }
    }
}
