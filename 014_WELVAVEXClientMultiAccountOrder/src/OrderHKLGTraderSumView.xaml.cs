/*
 * Provides a plugin view, exported through MEF as a non-shared PluginBase part, that binds to its
 * own view model and hands that view model its grid. It starts loading on a thread-pool task so
 * the constructor returns before any data arrives. F5 refresh and teardown are passed straight to
 * the view model.
 */
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WELVAVEX.Client.MultiAccountOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "OrderHKLGTraderSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OrderHKLGTraderSumView : PluginBase
    {
        private OrderHKLGTraderSumViewModel viewModel = new OrderHKLGTraderSumViewModel();

        public OrderHKLGTraderSumView()
            : base()
        {
            InitializeComponent();
            Title = "零股成交查询";
            this.DataContext = viewModel;
            viewModel.SetGridView(this.gridview);

            // Init fetches data and subscribes to events off the UI thread, and the view model
            // sends its collection changes back through its dispatcher.
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        public override void F5Refresh()
        {
            viewModel.DoRefurbish();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return true;
        }
    }
}
