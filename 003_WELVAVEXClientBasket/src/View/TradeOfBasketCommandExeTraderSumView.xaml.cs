/*
 * Plugin view exported through MEF, with a new instance, and so a new view model, for each import.
 * It binds the view model as DataContext and then starts Init on a thread-pool task.
 */
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.Basket.View
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "TradeOfBasketCommandExeTraderSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TradeOfBasketCommandExeTraderSumView : ClientPlugin.PluginBase
    {
        TradeOfBasketCommandExeTraderSumViewModel viewModel = new TradeOfBasketCommandExeTraderSumViewModel();

        public TradeOfBasketCommandExeTraderSumView()
        {
            InitializeComponent();

            this.Title = "成交汇总";
            this.DataContext = viewModel;

            // The task is neither stored nor awaited, so the constructor returns before Init
            // completes and never observes its result.
            System.Threading.Tasks.Task.Run(() =>
            {
                viewModel.Init();
            });
        }
    }
    
}
