/*
 * Shows the futures and spot order details in two grids, and reloads them through the view model
 * on refresh. The constructor gives both grids to the view model and sets the DataContext. Each
 * grid's selected rows are then copied into view-model collections whenever the selection changes.
 */
using System.Windows;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotHedgingDetailOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotHedgingDetailOrderView : PluginBase
    {
        private FutuSpotHedgingDetailOrderViewModel viewModel = new FutuSpotHedgingDetailOrderViewModel();
        public FutuSpotHedgingDetailOrderView()
        {
            InitializeComponent();
            viewModel.SetFutuRadGridView(FutuCommandDataGrid);
            viewModel.SetSpotRadGridView(SpotCommandDataGrid);
            this.DataContext = viewModel;
            // The grids' chosen rows cannot be bound (SelectedItems is read-only), so the
            // cancel, resend and cancel-and-resend commands get them here.
            FutuCommandDataGrid.SelectionChanged += (s, e) => CopySelected(FutuCommandDataGrid, viewModel.SelectedFutuOrders);
            SpotCommandDataGrid.SelectionChanged += (s, e) => CopySelected(SpotCommandDataGrid, viewModel.SelectedSpotOrders);
            this.Title = "订单明细";
        }
        /// <summary>
        /// Rows are cleared and re-added in place, skipping any item that is not a T, so bound
        /// commands see the same collection; no selection yields an empty one.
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
        /// Refreshing the plugin reloads the order data through the view model.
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
