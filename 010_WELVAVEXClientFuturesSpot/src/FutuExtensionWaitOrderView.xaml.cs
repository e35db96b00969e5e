/*
 * Non-shared MEF plugin for orders still executing. The constructor builds the XAML, binds its own
 * FutuExtensionWaitOrderViewModel as DataContext and sets the title; no grid is passed to the view
 * model. UnInit cleans up the view model before the base plugin.
 */
using WELVAVEX.ClientPlugin;

using System.ComponentModel.Composition;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// FutuExtensionWaitOrderView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuExtensionWaitOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuExtensionWaitOrderView : PluginBase
    {
        private FutuExtensionWaitOrderViewModel viewModel = new FutuExtensionWaitOrderViewModel();

        public FutuExtensionWaitOrderView()
        {
            InitializeComponent();

            this.DataContext = viewModel;
            this.Title = "执行中订单";
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
