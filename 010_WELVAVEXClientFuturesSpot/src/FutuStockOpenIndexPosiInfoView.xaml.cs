/*
 * Shows index position information as a MEF-exported plug-in bound to its own view model. The view
 * model refreshes its data each time the panel loads and again on F5, after the base refresh.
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
    [ExportMetadata("PluginName", "FutuStockOpenIndexPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuStockOpenIndexPosiInfoView : PluginBase
    {
        private FutuStockOpenIndexPosiInfoViewModel viewModel = new FutuStockOpenIndexPosiInfoViewModel();

        public FutuStockOpenIndexPosiInfoView()
        {
            InitializeComponent();

            // The grid field is set by InitializeComponent, so it is handed over only after that
            // call.
            viewModel.SetRadGridView(gridview);
            DataContext = viewModel;

            // Loaded can fire again when the control is re-added to the visual tree, and each time
            // it reloads the view.
            Loaded += FutuStockOpenFutuPositionInfoView_Loaded;

            Title = "指数持仓信息";
        }

        void FutuStockOpenFutuPositionInfoView_Loaded(object sender, RoutedEventArgs e)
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
