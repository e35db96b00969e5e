/*
 * Shows order details in two grids as a plugin part exported through MEF, with a new instance per
 * import. The constructor passes both grids to its view model, makes that view model the binding
 * context, and copies each grid's selection into a matching view model collection on every
 * selection change. UnInit calls the view model's UnInit before the base one.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// FutuAndStockDetailOrderView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuAndStockDetailOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuAndStockDetailOrderView : PluginBase
    {
        FutuAndStockDetailOrderViewModel viewModel = new FutuAndStockDetailOrderViewModel();
        public FutuAndStockDetailOrderView()
        {
            InitializeComponent();
            viewModel.SetRadGridView(FutuCommandDataGrid, SpotCommandDataGrid);
            this.DataContext = viewModel;
            this.Title = "订单明细";
            // The chosen rows cannot be bound (SelectedItems is read-only), so the cancel commands
            // get them here.
            FutuCommandDataGrid.SelectionChanged += (s, e) => CopySelected(FutuCommandDataGrid, viewModel.SelectedFutuOrders);
            SpotCommandDataGrid.SelectionChanged += (s, e) => CopySelected(SpotCommandDataGrid, viewModel.SelectedSpotOrders);
        }

        /// <summary>
        /// Rebuilds the target collection from the grid's current selection, so deselected rows
        /// disappear and an empty selection leaves it empty.
        /// </summary>
        private static void CopySelected(Telerik.Windows.Controls.RadGridView grid, System.Collections.ObjectModel.ObservableCollection<WELVAVEX.Client.DataCenter.OrderInfo> selected)
        {
            selected.Clear();
            foreach (var item in grid.SelectedItems)
            {
                // Rows that are not OrderInfo are skipped without error.
                if (item is WELVAVEX.Client.DataCenter.OrderInfo order)
                    selected.Add(order);
            }
        }

        public override bool UnInit()
        {
            ((LDViewModelBase)viewModel).UnInit();
            // The base teardown runs only after the view model has been uninitialised.
            return base.UnInit();
        }
    }
}
