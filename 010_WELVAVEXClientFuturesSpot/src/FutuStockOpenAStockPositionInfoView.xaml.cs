/*
 * Shows securities positions in a grid as a non-shared MEF plugin. The view model is handed the
 * grid and then bound as the data context. It fills its display when the view loads and again on
 * each F5, after the base refresh, and it is torn down in UnInit.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 证券持仓信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuStockOpenAStockPositionInfoView")]
    [ExportMetadata("MenuNo", 11024033)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FutuStockOpenAStockPositionInfoView : PluginBase
    {
        private FutuStockOpenAStockPositionInfoViewModel viewModel = new FutuStockOpenAStockPositionInfoViewModel();

        public FutuStockOpenAStockPositionInfoView()
        {
            InitializeComponent();
            // The grid is handed over before DataContext is set and well before the first
            // RefreshShowInfo on Loaded.
            viewModel.SetRadGridView(gridview);
            this.DataContext = viewModel;
            this.Loaded += FutuStockOpenAStockPositionInfoView_Loaded;

            this.Title = "证券持仓信息";
        }

        void FutuStockOpenAStockPositionInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            // The first fill waits for Loaded rather than running in the constructor. WPF raises
            // Loaded again whenever the view is re-added to the visual tree, so a re-shown view
            // fetches its data again.
            viewModel.RefreshShowInfo();
        }

        public override void F5Refresh()
        {
            base.F5Refresh();
            // The base refresh runs first, then the view model reloads the shown positions.
            viewModel.RefreshShowInfo();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
