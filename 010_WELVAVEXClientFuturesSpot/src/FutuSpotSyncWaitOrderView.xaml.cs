/*
 * Exports a non-shared MEF plugin view titled 执行中订单. It creates its own view model, binds it as
 * the data context, and passes UnInit to the view model before the base teardown.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 执行中订单
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotSyncWaitOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FutuSpotSyncWaitOrderView : PluginBase
    {
        private FutuSpotSyncWaitOrderViewModel viewModel = new FutuSpotSyncWaitOrderViewModel();

        public FutuSpotSyncWaitOrderView()
        {
            InitializeComponent();

            this.DataContext = viewModel;

            this.Title = "执行中订单";
        }

        public override bool UnInit()
        {
            // The view model is cleaned up first, then the base UnInit result is returned.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
