/*
 * Shows futures positions in a grid as a non-shared MEF plugin. The view model is given the grid
 * and then set as the data context. It fills its display on Loaded and on each F5 after the base
 * refresh, and it is cleaned up in UnInit before the base teardown.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 期货持仓信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuStockOpenFutuPositionInfoView")]
    [ExportMetadata("MenuNo", 11024033)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FutuStockOpenFutuPositionInfoView : PluginBase
    {
        private FutuStockOpenFutuPositionInfoViewModel viewModel = new FutuStockOpenFutuPositionInfoViewModel();

        public FutuStockOpenFutuPositionInfoView()
        {
            InitializeComponent();
            // The grid reaches the view model before DataContext is set and before any refresh,
            // which only starts on Loaded.
            viewModel.SetRadGridView(gridview);
            this.DataContext = viewModel;

            this.Loaded += FutuStockOpenFutuPositionInfoView_Loaded;
            this.Title = "期货持仓信息";
        }

        void FutuStockOpenFutuPositionInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            // This refresh can run more than once, because WPF raises Loaded each time the view
            // re-enters the visual tree.
            viewModel.RefreshShowInfo();
        }

        public override void F5Refresh()
        {
            base.F5Refresh();
            // base.F5Refresh is called before the view model reloads its rows.
            viewModel.RefreshShowInfo();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
