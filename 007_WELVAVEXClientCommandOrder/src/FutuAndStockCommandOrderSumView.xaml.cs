/*
 * A MEF-exported plugin view that shows summed futures and spot commands in a grid driven by its
 * own view model. The constructor hands the grid and each new selection to the view model, and
 * UnInit tears the view model down before the base plugin cleanup.
 */
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "FutuAndStockCommandOrderSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuAndStockCommandOrderSumView : WELVAVEX.ClientPlugin.PluginBase
    {
        /// <summary>
        /// With NonShared creation each import gets a new view, so each view owns a separate view
        /// model.
        /// </summary>
        FutuAndStockCommandOrderSumViewModel viewModel = new FutuAndStockCommandOrderSumViewModel();

        public FutuAndStockCommandOrderSumView()
        {
            InitializeComponent();
            this.DataContext = viewModel;
            this.Title = "指令汇总";
            // This must follow InitializeComponent, which creates commandDataGrid.
            viewModel.SetRadGridView(commandDataGrid);
            // The chosen rows cannot be bound (SelectedItems is read-only), so they are handed to
            // the view model before its selection command publishes their batches.
            commandDataGrid.SelectionChanged += (s, e) =>
            {
                // OfType drops selected rows that are not FutuSpotCommandSumModel, and a new
                // collection replaces the old one on every change.
                viewModel.SelectedFutuSpotSumCommands = new System.Collections.ObjectModel.ObservableCollection<FutuSpotCommandSumModel>(
                    System.Linq.Enumerable.OfType<FutuSpotCommandSumModel>(commandDataGrid.SelectedItems));
                viewModel.SelectionChangedCommand.Execute(null);
            };
        }

        public override bool UnInit()
        {
            // The view model is released before the base plugin finishes its own teardown.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
