/*
 * A MEF-exported plugin view (non-shared, so each import creates a new instance) that builds its
 * view model, gives it the position grid, sets up the grid's collection-change handling, and binds
 * the model to the view and the all-select checkbox; UnInit shuts the model down before the base
 * plugin.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using TradeBase.ProductSwitchTrade.ViewModel;

namespace TradeBase.ProductSwitchTrade.View
{
    /// <summary>
    /// ProductSwitchListView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ProductSwitchListView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchListView : PluginBase
    {
        private ProductSwitchListViewModel viewModel;

        public ProductSwitchListView()
        {
            InitializeComponent();
            this.Title = "指令列表";

            viewModel = new ProductSwitchListViewModel();
            viewModel.SetGrid(PositionGridView);
            viewModel.SetGridCollectionChanged();

            this.DataContext = viewModel;
            // The checkbox is explicitly given the same view model instance as the view.
            ALLCheckBox.DataContext = viewModel;
        }

        public override bool UnInit()
        {
            if (viewModel != null)
            {
                // The view model is released before base shutdown runs.
                viewModel.UnInit();
            }

            return base.UnInit();
        }

    }
}
