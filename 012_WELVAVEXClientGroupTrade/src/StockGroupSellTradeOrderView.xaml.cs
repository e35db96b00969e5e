/*
 * Hosts an order list as a MEF-exported, non-shared plugin window. The constructor binds the view
 * model, hands it the grid and initialises it, while F5Refresh and UnInit forward to the view
 * model.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// 股票交易订单信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupSellTradeOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupSellTradeOrderView : PluginBase
    {
        StockGroupSellTradeOrderViewModel viewModel = new StockGroupSellTradeOrderViewModel();
        public StockGroupSellTradeOrderView()
        {
            InitializeComponent();
            this.Title = "订单信息";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(stockOrderDataGrid);
            // Called directly rather than through a task, so the constructor waits for Init to
            // return on its own thread.
            viewModel.Init();
        }

        public override void F5Refresh()
        {
            viewModel.DoRefreshCommand();
        }

        public override bool UnInit()
        {
            // The view model is torn down first, then the base result is returned.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
