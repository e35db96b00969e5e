/*
 * Hosts the 篮子管理 plugin screen, bound to its own ManagementOfBasketViewModel. Each time the grid
 * is filtered, the view model's SelectedItem is cleared, so no selection is kept that may point to
 * a row the filter has hidden.
 */
namespace WELVAVEX.Client.Basket.View
{
    using WELVAVEX.Client.Basket.ViewModel;
    using WELVAVEX.ClientPlugin;
    using System.ComponentModel.Composition;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;


    /// <summary>
    /// ManagementOfBasketView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ManagementOfBasketView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ManagementOfBasketView : PluginBase
    {
        private ManagementOfBasketViewModel viewModel = new ManagementOfBasketViewModel();

        public ManagementOfBasketView()
        {
            InitializeComponent();

            base.Title = "篮子管理";

            base.IsLoadMore = false;

            base.DataContext = viewModel;
        }

        private void clubsGrid_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            viewModel.SelectedItem = null;
        }
    }
}
