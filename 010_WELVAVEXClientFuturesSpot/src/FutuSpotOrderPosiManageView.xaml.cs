/*
 * Hosts the position-management panel as a plug-in that MEF exports under PluginBase, creating a
 * new instance for every import because of the NonShared policy. It hands its futures and spot
 * grids to its own view model and binds to it.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.MessageManager;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotOrderPosiManageView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotOrderPosiManageView : PluginBase
    {
        private FutuSpotOrderPosiManageViewModel viewModel = new FutuSpotOrderPosiManageViewModel();

        public FutuSpotOrderPosiManageView()
        {
            InitializeComponent();

            // The grids are passed only after InitializeComponent, because the named controls are
            // assigned while the XAML loads.
            viewModel.SetFutuRadGridView(FutuCommandDataGrid);
            viewModel.SetSpotRadGridView(SpotCommandDataGrid);
            DataContext = viewModel;

            Title = "持仓管理";
        }

        public override bool UnInit()
        {
            // The view model is released first, and the base result is then returned unchanged.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
