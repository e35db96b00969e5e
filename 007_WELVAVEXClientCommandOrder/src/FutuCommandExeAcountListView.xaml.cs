/*
 * Hosts the command account detail list as a non-shared plugin whose content is bound to a
 * FutuCommandExeAccountListViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// FutuCommandExeAcountListView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase)),
     ExportMetadata("PluginName", "FutuCommandExeAccountListView"),
     ExportMetadata("MenuNo", 0),
     PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuCommandExeAccountListView : PluginBase
    {
        /// <summary>
        /// Created with the view and set as its DataContext in the constructor; UnInit passes
        /// teardown to it before the base plugin's own UnInit.
        /// </summary>
        private FutuCommandExeAccountListViewModel viewModel = new FutuCommandExeAccountListViewModel();

        public FutuCommandExeAccountListView()
        {
            InitializeComponent();
            Title = "指令账户明细";
            DataContext = viewModel;
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
