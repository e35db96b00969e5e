/*
 * Plugin view for the order grid: it binds StandardBasketOrderInfoViewModel, gives it the grid,
 * mirrors the grid's selected OrderInfo rows into SelectOrderInfos on each selection change, and
 * then initialises the view model. F5 runs the view model's refresh command, and UnInit tears the
 * view model down before the base.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    /// <summary>
    /// StandardBasketOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StandardBasketOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StandardBasketOrderInfoView : PluginBase
    {
        StandardBasketOrderInfoViewModel viewModel = new StandardBasketOrderInfoViewModel();
        public StandardBasketOrderInfoView()
        {
            InitializeComponent();
            Title = "订单信息";

            this.DataContext = viewModel;
            viewModel.SetRadGridView(stockOrderDataGrid);
            // The grid's chosen rows can't be bound; the batch cancel and modify read them from SelectOrderInfos.
            stockOrderDataGrid.SelectionChanged += (s, e) =>
            {
                // The list is refilled from scratch each time; selected items that are not
                // OrderInfo are skipped.
                viewModel.SelectOrderInfos.Clear();
                foreach (var item in stockOrderDataGrid.SelectedItems)
                {
                    if (item is WELVAVEX.Client.DataCenter.OrderInfo order)
                    {
                        viewModel.SelectOrderInfos.Add(order);
                    }
                }
            };

            // Init runs only after the grid and the selection handler are in place.
            viewModel.Init();
        }

        public override void F5Refresh()
        {
            viewModel.DoRefreshCommand();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
