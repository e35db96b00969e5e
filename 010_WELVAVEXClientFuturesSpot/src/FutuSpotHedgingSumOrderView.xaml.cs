/*
 * Exports a non-shared order-summary plugin view that gives its grid to the view model. On every
 * selection change it replaces the model's SelectedFutuSpotSumOrders with the grid's current rows.
 * It forwards F5 refresh and uninitialisation to the model.
 */
namespace WELVAVEX.Client.FuturesSpot
{
    using Telerik.Windows.Controls;

    using System.ComponentModel.Composition;

    using ClientPlugin;

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotHedgingSumOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotHedgingSumOrderView : PluginBase
    {
        FutuSpotHedgingSumOrderViewModel viewModel = new FutuSpotHedgingSumOrderViewModel();
        public FutuSpotHedgingSumOrderView()
        {
            this.InitializeComponent();
            viewModel.SetRadGridView(this.commandDataGrid);
            this.DataContext = this.viewModel;
            // The chosen rows cannot be bound (SelectedItems is read-only), so they are handed to
            // the view model before its selection command publishes them.
            this.commandDataGrid.SelectionChanged += (s, e) =>
            {
                // A new ObservableCollection is assigned on every change instead of refilling one,
                // so earlier holders keep the old selection. OfType drops items of other types,
                // and an empty selection gives an empty collection.
                viewModel.SelectedFutuSpotSumOrders = new System.Collections.ObjectModel.ObservableCollection<FutuSpotOrderSumModel>(
                    System.Linq.Enumerable.OfType<FutuSpotOrderSumModel>(commandDataGrid.SelectedItems));
                // Runs after the property is set, so the command sees the new collection.
                viewModel.SelectionChangedCommand.Execute(null);
            };
            this.Title = "订单汇总";
        }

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
