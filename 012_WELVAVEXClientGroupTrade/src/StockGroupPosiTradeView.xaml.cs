/*
 * Hosts a position-rebalancing trade view as a MEF plugin, with a fresh instance for each request.
 * The constructor binds a new view model as DataContext and starts its initialization on a
 * background thread. When the view model reports grid data changes, every RadGridView inside
 * multiOrderDataGrid recomputes its aggregates. Refresh and teardown from the host are forwarded
 * to the view model.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.ClientPlugin;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
namespace WELVAVEX.Client.GroupTrade
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupPosiTradeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupPosiTradeView : PluginBase
    {
        StockGroupPosiTradeViewModel viewModel;
        public StockGroupPosiTradeView()
        {
            InitializeComponent();

            viewModel = new StockGroupPosiTradeViewModel();
            this.Title = "组合调仓";
            this.DataContext = viewModel;
            // The handler is attached before Init starts, so changes raised during initialization
            // already trigger aggregate recalculation.
            viewModel.OnGridViewDateChange += DoRefreshGridViewDate;
            // The constructor returns without waiting for Init to finish.
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        private void DoRefreshGridViewDate()
        {
            foreach (var item in multiOrderDataGrid.ChildrenOfType<Telerik.Windows.Controls.RadGridView>())
            {
                item.CalculateAggregates();
            }
        }
        public override void F5Refresh()
        {
            viewModel.RefreshDate();
        }
        public override bool UnInit()
        {
            viewModel.UnInit();
            // Reports success to the host once the view model's UnInit returns.
            return true;
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            // Forwards the nullable checked state with a true flag, and the returned task is not
            // awaited.
            viewModel.DoChangeAsync(chk.IsChecked, true);
        }
    }
}
