/*
 * Hosts a position grid as a MEF-exported plugin, and NonShared creation gives each import its own
 * view and view model. The constructor makes the view model the DataContext and hooks its
 * grid-change event to recompute aggregates in every RadGridView under multiDataGrid. It then
 * starts Init on a pool thread so construction does not wait for it. F5Refresh and UnInit forward
 * to the view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// Interaction logic for StockGroupBuyTradePosiView.xaml
    /// </summary>
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase)), ExportMetadata("PluginName", "StockGroupBuyTradePosiView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupBuyTradePosiView : WELVAVEX.ClientPlugin.PluginBase
    {
        private StockGroupBuyTradePosiViewModel viewModel = null;

        public StockGroupBuyTradePosiView()
        {
            InitializeComponent();
            this.Title = "持仓信息";
            viewModel = new StockGroupBuyTradePosiViewModel();
            this.DataContext = viewModel;
            // Subscribed before Init starts, so change events raised while Init runs still reach
            // the handler.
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
            viewModel.DoRefreshCommand();
        }

        public override bool UnInit()
        {
            ((WELVAVEX.ClientPlugin.LDViewModelBase)viewModel).UnInit();
            return true;
        }
    }
}
