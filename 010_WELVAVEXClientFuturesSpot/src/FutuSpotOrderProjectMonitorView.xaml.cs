/*
 * Hosts the scheme-monitoring panel as a MEF-exported plug-in with a new instance for each import.
 * It gives its single grid to its own view model, binds to it, and releases it when the plug-in is
 * torn down.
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
    [ExportMetadata("PluginName", "FutuSpotOrderProjectMonitorView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotOrderProjectMonitorView : PluginBase
    {
        private FutuSpotOrderProjectMonitorViewModel viewModel = new FutuSpotOrderProjectMonitorViewModel();

        public FutuSpotOrderProjectMonitorView()
        {
            InitializeComponent();

            // The grid field is set by InitializeComponent, so this call must follow it.
            viewModel.SetRadGridView(commandDataGrid);
            DataContext = viewModel;

            Title = "方案监控";
        }

        public override bool UnInit()
        {
            // The view model is cleaned up before the base teardown, whose result is passed back.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
