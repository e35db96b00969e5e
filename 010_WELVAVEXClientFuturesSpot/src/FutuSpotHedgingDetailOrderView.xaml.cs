using System.Windows;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotHedgingDetailOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotHedgingDetailOrderView : PluginBase
    {
        private FutuSpotHedgingDetailOrderViewModel viewModel = new FutuSpotHedgingDetailOrderViewModel();
        public FutuSpotHedgingDetailOrderView()
        {
            InitializeComponent();
            // The grids are passed in before the DataContext is set, so the view model has both
            // grids before bindings first evaluate.
            viewModel.SetFutuRadGridView(FutuCommandDataGrid);
            viewModel.SetSpotRadGridView(SpotCommandDataGrid);
            this.DataContext = viewModel;
            this.Title = "订单明细";
        }
        public override void F5Refresh()
        {
            // F5 refresh goes to the view model, which reloads both order grids.
            viewModel.DoRefurbish();
        }
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
