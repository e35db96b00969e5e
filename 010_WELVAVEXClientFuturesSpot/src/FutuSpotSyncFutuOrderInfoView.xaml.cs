/*
 * Shows futures order information as a MEF-exported plug-in that binds to its own view model. Grid
 * selection is copied into the view model's order list on every change. F5 triggers the view
 * model's refresh, and teardown releases the view model before the base.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.MessageManager;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotSyncFutuOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotSyncFutuOrderInfoView : PluginBase
    {
        private FutuSpotSyncFutuOrderInfoViewModel viewModel = new FutuSpotSyncFutuOrderInfoViewModel();

        public FutuSpotSyncFutuOrderInfoView()
        {
            InitializeComponent();

            // The grid field exists only after InitializeComponent, so this call must follow it.
            viewModel.SetFutuRadGridView(FutuCommandDataGrid);
            DataContext = viewModel;
            // The grid's chosen rows cannot be bound (SelectedItems is read-only), so the cancel,
            // resend and cancel-and-resend commands get them here.
            FutuCommandDataGrid.SelectionChanged += (s, e) =>
            {
                // Clearing first makes the list match the current selection instead of piling up
                // earlier picks; an empty selection leaves it empty.
                viewModel.SelectedFutuOrders.Clear();
                foreach (var item in FutuCommandDataGrid.SelectedItems)
                {
                    // Selected items that are not OrderInfo are skipped, so the list can be
                    // shorter than the selection.
                    if (item is WELVAVEX.Client.DataCenter.OrderInfo order)
                        viewModel.SelectedFutuOrders.Add(order);
                }
            };

            Title = "期货订单信息";
        }

        public override void F5Refresh()
        {
            // F5 reloads through the view model's DoRefurbish.
            viewModel.DoRefurbish();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
