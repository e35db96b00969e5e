/*
 * A plugin view exported through MEF as a PluginBase named T0AlgorithmOrderInfoView, with a new
 * instance for each import. The constructor loads the XAML, binds the view to its own view model,
 * passes the grid to that view model and mirrors the grid's selection into SelectOrderInfos. It
 * then starts the view model's Init on a background task, so construction returns before loading
 * ends. F5Refresh and UnInit forward to the view model.
 */
namespace WELVAVEX.Client.T0Trade
{
    using WELVAVEX.Client.Commom;
    using WELVAVEX.Client.Commom.Model;
    using WELVAVEX.Client.Connection;
    using WELVAVEX.Client.Contract;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.MessageManager;
    using WELVAVEX.Client.PanKou;
    using WELVAVEX.Client.TradingInfo;
    using WELVAVEX.Client.Util;
    using WELVAVEX.ClientPlugin;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Win32;
    using System.ComponentModel.Composition;
    using System.IO.IsolatedStorage;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Telerik.Windows.Controls;
    using System.Threading.Tasks;

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0AlgorithmOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class T0AlgorithmOrderInfoView : PluginBase
    {
        private T0AlgorithmOrderInfoViewModel viewModel = new T0AlgorithmOrderInfoViewModel();
        public T0AlgorithmOrderInfoView()
        {
            this.InitializeComponent();
            this.Title = "订单明细";
            this.DataContext = viewModel;

            viewModel.SetRadGridView(this.stockOrderDataGrid);
            // The grid's chosen rows can't be bound; the cancel of the chosen orders reads them from SelectOrderInfos.
            this.stockOrderDataGrid.SelectionChanged += (s, e) =>
            {
                // The list is rebuilt from scratch on every selection change, and selected items
                // that are not OrderInfo are skipped.
                viewModel.SelectOrderInfos.Clear();
                foreach (var item in this.stockOrderDataGrid.SelectedItems)
                {
                    if (item is WELVAVEX.Client.DataCenter.OrderInfo order)
                    {
                        viewModel.SelectOrderInfos.Add(order);
                    }
                }
            };

            // Init runs on the thread pool, so the grid can appear before its data is loaded.
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        public override void F5Refresh()
        {
            this.viewModel.DoRefreshCommand();
        }

        public override bool UnInit()
        {
            // The view model is released first, then the base result is returned.
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
