/*
 * Hosts the group-sell grid as a MEF plugin, with one instance per import. Construction binds a
 * new view model and hooks its grid-change event to aggregate recalculation across all
 * RadGridViews inside multiDataGrid. It then runs Init on a pool thread without waiting. F5Refresh
 * calls RefreshDate, UnInit releases the view model, and the select-all checkbox passes its state
 * to DoChangeAsync.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// Interaction logic for StockGroupSellTradeView.xaml
    /// </summary>
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase)), ExportMetadata("PluginName", "StockGroupSellTradeView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupSellTradeView : WELVAVEX.ClientPlugin.PluginBase
    {
        private StockGroupSellTradeViewModel viewModel = null;

        public StockGroupSellTradeView()
        {
            InitializeComponent();

            this.Title = "组合卖出";
            viewModel = new StockGroupSellTradeViewModel();
            this.DataContext = viewModel;
            // Hooked up before Init is queued, so no grid-change event raised during Init is
            // missed.
            viewModel.OnGridViewDateChange += DoRefreshGridViewDate;
            System.Threading.Tasks.Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        private void DoRefreshGridViewDate()
        {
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
            // Always reports success to the host once the view model has been released.
            viewModel.UnInit();
            return true;
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            viewModel.DoChangeAsync(cb.IsChecked, true);
        }
    }
}
