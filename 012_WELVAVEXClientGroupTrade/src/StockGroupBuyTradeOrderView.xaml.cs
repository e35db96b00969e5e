/*
 * Hosts the order-information plugin view, exported through MEF as a non-shared PluginBase, so
 * each request gets a new instance with its own StockGroupBuyTradeOrderViewModel. The constructor
 * makes that view model the data context, hands it the order grid and then initialises it. The F5
 * refresh key and plugin teardown are both forwarded to the same view model.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GroupTrade
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupBuyTradeOrderView")]
    [ExportMetadata("MenuNo", (int)0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// StockGroupBuyTradeOrderView.xaml 的交互逻辑
    /// </summary>
    public partial class StockGroupBuyTradeOrderView: PluginBase
    {
        private StockGroupBuyTradeOrderViewModel viewModel = new StockGroupBuyTradeOrderViewModel();
        public StockGroupBuyTradeOrderView()
        {
            InitializeComponent();
            this.Title = "订单信息";
            this.DataContext = viewModel;
            this.viewModel.SetRadGridView(stockOrderDataGrid);
            this.viewModel.Init();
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
