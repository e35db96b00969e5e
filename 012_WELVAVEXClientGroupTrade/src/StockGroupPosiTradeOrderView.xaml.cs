/*
 * Hosts an order list as a plugin window. MEF exports it as a PluginBase with NonShared creation,
 * so each import gets its own window and view model. The constructor binds the view model, gives
 * it the grid and starts Init on a thread-pool task; F5Refresh and UnInit forward to the view
 * model.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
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
    [ExportMetadata("PluginName", "StockGroupPosiTradeOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupPosiTradeOrderView : PluginBase
    {
        StockGroupPosiTradeOrderViewModel viewModel = new StockGroupPosiTradeOrderViewModel();
        public StockGroupPosiTradeOrderView()
        {
            InitializeComponent();
            this.Title = "订单信息";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(stockOrderDataGrid);
            // Init runs off the UI thread, so the constructor returns before initialisation
            // completes.
            System.Threading.Tasks.Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        public override void F5Refresh()
        {
            viewModel.DoRefreshCommand();
        }

        /// <summary>
        /// The view model is torn down before the base teardown, whose result is returned.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
