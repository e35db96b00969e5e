/*
 * Non-shared MEF plugin for plan monitoring (方案监控). The constructor builds the XAML, passes
 * commandDataGrid to the view model, binds the view model as DataContext and sets the title.
 * UnInit cleans up the view model before the base plugin.
 */
using WELVAVEX.Client.Commom;

using WELVAVEX.ClientPlugin;

using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// FutuSpotCommandProjectMonitorView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotCommandProjectMonitorView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotCommandProjectMonitorView : PluginBase
    {
        private FutuSpotCommandProjectMonitorViewModel viewModel = new FutuSpotCommandProjectMonitorViewModel();

        public FutuSpotCommandProjectMonitorView()
        {
            InitializeComponent();

            // The grid reaches the view model before DataContext is set, so the view model already
            // holds it when bindings first read it.
            viewModel.SetRadGridView(commandDataGrid);
            this.DataContext = viewModel;
            this.Title = "方案监控";
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
