/*
 * Hosts the trade-confirmation grid as an exported plugin window, with a new instance created for
 * each import. The constructor binds the view model and hands it the grid, then starts Init on a
 * background task, so subscribing to the trade feed and the first load do not block construction.
 * F5 goes to the view model's refresh, and UnInit detaches the view model's handlers before the
 * base teardown.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WELVAVEX.Client.GroupTrade
{
    using ClientPlugin;
    using System.ComponentModel.Composition;
    /// <summary>
    /// 成交回单窗口
    /// </summary>
    [Export(typeof(PluginBase)), ExportMetadata("PluginName", "StockGroupBuyTradeDoneView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupBuyTradeDoneView : PluginBase
    {
        private StockGroupBuyTradeDoneViewModel viewModel = new StockGroupBuyTradeDoneViewModel();
        public StockGroupBuyTradeDoneView()
        {
            InitializeComponent();
            Title = "成交信息";
            DataContext = viewModel;
            viewModel.SetRadGridView(stockTraderDataGrid);

            LogHelper.Logger.Debug("StockTraderInfoView");
            Task.Run(() =>
            {
                LogHelper.Logger.Debug("viewModel init");
                viewModel.Init();
            });
        }


        public override void F5Refresh()
        {
            viewModel.DoRefreshCommand();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
