/*
 * Host plugin titled as an order summary window; it binds an order-summary grid to its own
 * FutuAndStockSumOrderViewModel. Because of the NonShared policy, each plugin instance gets a
 * fresh view and view model.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase)), ExportMetadata("PluginName", "FutuAndStockSumOrderView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuAndStockSumOrderView : PluginBase
    {
        FutuAndStockSumOrderViewModel viewModel = new FutuAndStockSumOrderViewModel();

        public FutuAndStockSumOrderView()
        {
            InitializeComponent();
            // The view model keeps this grid for its grid-based commands.
            this.viewModel.SetRadGridView(this.orderSumDataGrid);
            this.DataContext = this.viewModel;

            Title = "订单汇总";
            // The chosen rows cannot be bound (SelectedItems is read-only), so they are handed to
            // the view model before its selection command publishes their batches.
            orderSumDataGrid.SelectionChanged += (s, e) =>
            {
                viewModel.SelectedFutuSpotSumOrders = new System.Collections.ObjectModel.ObservableCollection<FutuAndStockOrderSumModel>(
                    System.Linq.Enumerable.OfType<FutuAndStockOrderSumModel>(orderSumDataGrid.SelectedItems));
                viewModel.SelectionChangedCommand.Execute(null);
            };
        }

        public override bool UnInit()
        {
            // The view model cleans up first, then the plugin base does.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
