/*
 * Exports a non-shared MEF plugin view titled 订单下达. Its only logic is to create its own view
 * model, bind it as the data context, and hand UnInit to the view model before the base teardown.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 订单下达
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotSyncOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FutuSpotSyncOrderView : PluginBase
    {
        private FutuSpotSyncOrderViewModel viewModel = new FutuSpotSyncOrderViewModel();

        public FutuSpotSyncOrderView()
        {
            InitializeComponent();

            this.DataContext = viewModel;

            this.Title = "订单下达";
        }

        public override bool UnInit()
        {
            // The view model is torn down first, and the base result is what this override returns
            // to the caller.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
