/*
 * Non-shared MEF plugin for the order list. The constructor builds the XAML, hands
 * FutuCommandDataGrid to the view model, mirrors the grid's selection into SelectedFutuOrders,
 * then binds the view model and sets the title. UnInit lets the view model clean up before the
 * base plugin does.
 */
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
        private FutuExtensionOrderInfoViewModel viewModel = new FutuExtensionOrderInfoViewModel();

        public FutuExtensionOrderInfoView()
        {
            this.InitializeComponent();

            viewModel.SetFutuRadGridView(FutuCommandDataGrid);
            // The grid's chosen rows cannot be bound (SelectedItems is read-only), so the cancel,
            // resend and cancel-and-resend commands get them here.
            FutuCommandDataGrid.SelectionChanged += (s, e) =>
            {
                // The collection is rebuilt on every change so it always equals the current
                // selection; rows that are not OrderInfo are skipped.
                viewModel.SelectedFutuOrders.Clear();
                foreach (var item in FutuCommandDataGrid.SelectedItems)
                {
                    if (item is WELVAVEX.Client.DataCenter.OrderInfo order)
                        viewModel.SelectedFutuOrders.Add(order);
                }
            };

            this.DataContext = viewModel;
            this.Title = "订单信息";
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
