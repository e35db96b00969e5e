/*
 * Hosts the spot order information grid as a non-shared MEF plugin. The view model receives the
 * grid control itself before it becomes the data context. On every selection change the view
 * copies the grid's chosen rows into the view model's SelectedSpotOrders list. F5 refresh and
 * UnInit are passed to the view model.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 现货订单信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotSyncSpotOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FutuSpotSyncSpotOrderInfoView : PluginBase
    {
        private FutuSpotSyncSpotOrderInfoViewModel viewModel = new FutuSpotSyncSpotOrderInfoViewModel();

        public FutuSpotSyncSpotOrderInfoView()
        {
            InitializeComponent();
            viewModel.SetSpotRadGridView(SpotCommandDataGrid);

            this.DataContext = viewModel;
            // The grid's chosen rows cannot be bound (SelectedItems is read-only), so the cancel,
            // resend and cancel-and-resend commands get them here.
            SpotCommandDataGrid.SelectionChanged += (s, e) =>
            {
                // The list is rebuilt from scratch on each change, so it matches the grid's
                // current selection and is empty when nothing is selected.
                viewModel.SelectedSpotOrders.Clear();
                foreach (var item in SpotCommandDataGrid.SelectedItems)
                {
                    // Rows that are not OrderInfo are skipped, so the list can hold fewer items
                    // than SelectedItems.
                    if (item is WELVAVEX.Client.DataCenter.OrderInfo order)
                        viewModel.SelectedSpotOrders.Add(order);
                }
            };
            this.Title = "现货订单信息";
        }

        public override void F5Refresh()
        {
            // F5 reloads through DoRefurbish only; base.F5Refresh is not called here.
            viewModel.DoRefurbish();
        }


        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }


}
