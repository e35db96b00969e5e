/*
 * Shows constituent-stock position information as a MEF-exported plug-in bound to its own view
 * model. The data is refreshed each time the panel loads and again on F5, after the base refresh.
 * Teardown releases the view model before the base.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.MessageManager;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.FuturesSpot
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuStockOpenIndexStockPosifoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuStockOpenIndexStockPosifoView : PluginBase
    {
        private FutuStockOpenIndexStockInfoViewModel viewModel = new FutuStockOpenIndexStockInfoViewModel();

        public FutuStockOpenIndexStockPosifoView()
        {
            InitializeComponent();

            // The grid field is set by InitializeComponent, so it is handed over only after that
            // call.
            viewModel.SetRadGridView(gridview);
            DataContext = viewModel;

            // Loaded can fire again when the control re-enters the visual tree, and each time it
            // reloads the data.
            Loaded += FutuStockOpenAStockPositionInfoView_Loaded;

            Title = "成分股持仓信息";
        }

        void FutuStockOpenAStockPositionInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel.RefreshShowInfo();
        }

        public override void F5Refresh()
        {
            // The base refresh runs first, then the view model reloads its own data.
            base.F5Refresh();

            viewModel.RefreshShowInfo();
        }

        public override bool UnInit()
        {
            // The view model is released before the base teardown, and the base result is
            // returned.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
