/*
 * Shows the futures and spot command details in two grids, and reloads them through the view model
 * on refresh. The constructor gives both grids to the view model before setting the DataContext.
 * It then copies each grid's selected rows into view-model collections whenever the selection
 * changes.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;

namespace WELVAVEX.Client.FuturesSpot
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotHedgingDetailCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotHedgingDetailCommandView : PluginBase
    {
        private FutuSpotHedgingDetailCommandViewModel viewModel = new FutuSpotHedgingDetailCommandViewModel();
        public FutuSpotHedgingDetailCommandView()
        {
            InitializeComponent();
            viewModel.SetFutuRadGridView(FutuCommandDataGrid);
            viewModel.SetSpotRadGridView(SpotCommandDataGrid);
            this.DataContext = viewModel;
            // The grids' chosen rows cannot be bound (SelectedItems is read-only), so the
            // cancel command gets them here.
            FutuCommandDataGrid.SelectionChanged += (s, e) => CopySelected(FutuCommandDataGrid, viewModel.SelectedFutuCommands);
            SpotCommandDataGrid.SelectionChanged += (s, e) => CopySelected(SpotCommandDataGrid, viewModel.SelectedSpotCommands);
            this.Title = "指令明细";
        }
        /// <summary>
        /// Empties the collection and refills it in place, adding only items of type T, so bindings
        /// keep the same instance; an empty selection leaves it empty.
        /// </summary>
        private static void CopySelected<T>(Telerik.Windows.Controls.RadGridView grid, System.Collections.ObjectModel.ObservableCollection<T> selected)
        {
            selected.Clear();
            foreach (var item in grid.SelectedItems)
            {
                if (item is T row)
                    selected.Add(row);
            }
        }

        /// <summary>
        /// Delegates the plugin refresh to the view model's reload.
        /// </summary>
        public override void F5Refresh()
        {
            viewModel.DoRefurbish();
        }
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
