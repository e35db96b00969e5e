using WELVAVEX.ClientPlugin;

using System.ComponentModel.Composition;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// FutuExtensionOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuExtensionOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuExtensionOrderInfoView : PluginBase
    {
        /// <summary>
        /// Each plugin instance owns its own view model because the part is NonShared.
        /// </summary>
        private FutuExtensionOrderInfoViewModel viewModel = new FutuExtensionOrderInfoViewModel();

        /// <summary>
        /// The grid is handed to the view model after InitializeComponent, since the named grid
        /// exists only then.
        /// </summary>
        public FutuExtensionOrderInfoView()
        {
            this.InitializeComponent();

            viewModel.SetFutuRadGridView(FutuCommandDataGrid);

            this.DataContext = viewModel;
            this.Title = "订单信息";
        }

        /// <summary>
        /// Releases the view model's resources before the plugin base tears down.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
