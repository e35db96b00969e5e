/*
 * Hosts the execution-info grid for the futures instruction screen as a MEF-exported plugin,
 * creating a new instance for each import. The view model holds all data and subscriptions, and
 * UnInit detaches it before the base plugin tears down.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;


namespace WELVAVEX.Client.ExternalCommand
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuExternalCommandExecutionView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuExternalCommandExecutionView : PluginBase
    {
        private FutuExternalCommandExecutionViewModel viewModel = new FutuExternalCommandExecutionViewModel();
        public FutuExternalCommandExecutionView()
        {
            // This must come first, because stockTraderDataGrid is only assigned by
            // InitializeComponent and is handed to the view model below.
            this.InitializeComponent();
            

            this.Title = "成交信息";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(this.stockTraderDataGrid);
        }


        /// <summary>
        /// Releases the view model before the base teardown.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
