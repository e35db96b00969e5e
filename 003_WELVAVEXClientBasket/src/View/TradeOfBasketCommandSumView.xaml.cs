/*
 * Plugin view for basket command summaries. It binds a new view model, passes it the command grid
 * and then starts Init in the background.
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
    [ExportMetadata("PluginName", "TradeOfBasketCommandSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TradeOfBasketCommandSumView : ClientPlugin.PluginBase
    {
        TradeOfBasketCommandSumViewModel viewModel = new TradeOfBasketCommandSumViewModel();

        public TradeOfBasketCommandSumView()
        {
            InitializeComponent();

            this.Title = "篮子指令汇总";
            this.DataContext = viewModel;
            // The grid is set synchronously before Init starts on another thread, so Init never
            // runs without it.
            viewModel.SetRadGridView(commandDataGrid);

            // The constructor does not wait for Init or observe its result.
            System.Threading.Tasks.Task.Run(() =>
            {
                viewModel.Init();
            });
        }
    }
}
