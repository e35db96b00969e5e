/*
 * Hosts the execution-info grid as a MEF-exported plugin, with a new instance created for each
 * import. The view model owns all data and subscriptions, and UnInit lets it detach before the
 * base plugin tears down.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.ExternalCommand
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ExternalCommandExecutionView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ExternalCommandExecutionView : PluginBase
    {
        private ExternalCommandExecutionViewModel viewModel = new ExternalCommandExecutionViewModel();
        public ExternalCommandExecutionView()
        {
            // This must run first, because the stockTraderDataGrid field passed to the view model
            // below only exists after InitializeComponent.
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
