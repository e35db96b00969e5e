/*
 * Plugin view exported through MEF as a PluginBase named FutuAndStockSpotDealInfoView, with a new
 * instance per import. Each instance builds its own view model, hands it the grid and binds it as
 * the data context.
 */
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition.Hosting;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// FutuAndStockSpotDealInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuAndStockSpotDealInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuAndStockSpotDealInfoView : PluginBase
    {
        
        FutuAndStockSpotDealInfoViewModel viewModel = new FutuAndStockSpotDealInfoViewModel();

        public FutuAndStockSpotDealInfoView()
        {
            this.InitializeComponent();

            // InitializeComponent above creates the named gridview, so it must run before this
            // call.
            viewModel.SetRadGridView(gridview);
            this.DataContext = viewModel;
            this.Title = "现货成交信息";
        }

        
       
    }
}
