/*
 * Hosts the group-buy grid as a MEF plugin, with one instance per import. Construction binds a new
 * view model and hooks its grid-change event to aggregate recalculation across all RadGridViews
 * inside multiDataGrid. It then runs Init on a pool thread without waiting. F5Refresh calls
 * RefreshDate, UnInit releases the view model, and the select-all checkbox pushes its state to
 * DoChangeAsync.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;

namespace WELVAVEX.Client.GroupTrade
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase)), ExportMetadata("PluginName", "StockGroupBuyTradeView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupBuyTradeView : WELVAVEX.ClientPlugin.PluginBase
    {

        private StockGroupBuyTradeViewModel viewModel = null;

        public StockGroupBuyTradeView()
        {
            InitializeComponent();
            this.Title = "组合买入";
            viewModel = new StockGroupBuyTradeViewModel();
            this.DataContext = viewModel;
            viewModel.OnGridViewDateChange += DoRefreshGridViewDate;
            System.Threading.Tasks.Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        private void DoRefreshGridViewDate()
        {
            // Each nested grid recomputes its own aggregate rows, so totals follow the changed
            // data.
            foreach (RadGridView gridAccount in multiDataGrid.ChildrenOfType<RadGridView>())
            {
                gridAccount.CalculateAggregates();
            }
        }

        public override void F5Refresh()
        {
            viewModel.RefreshDate();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return true;
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate checkbox forwards null.
            CheckBox cb = sender as CheckBox;
            viewModel.DoChangeAsync(cb.IsChecked, true);
        }
    }
}
