/*
 * Hosts the order-detail grid as a plugin exported through MEF, with a new instance for each
 * import, and wires it to its view model. The constructor hands the grid to the view model and
 * mirrors the grid's selection into SelectOrderInfos. Only then does it call Init, so pushed order
 * updates already find the grid set. F5Refresh and UnInit pass straight through to the view model.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls. GridView;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectReturnCommandExeOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectReturnCommandExeOrderDetailInfoView : PluginBase
    {
        DirectReturnCommandExeOrderDetailInfoViewModel viewModel = new DirectReturnCommandExeOrderDetailInfoViewModel();

        public DirectReturnCommandExeOrderDetailInfoView()
        {
            InitializeComponent();
            this.Title = "指令订单明细";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(stockOrderDataGrid);
            // The grid's chosen rows cannot be bound (SelectedItems is read-only), so the cancel
            // commands get them here.
            stockOrderDataGrid.SelectionChanged += (s, e) =>
            {
                // Clearing first keeps SelectOrderInfos equal to the current selection, and rows
                // that are not OrderInfo are skipped.
                viewModel.SelectOrderInfos.Clear();
                foreach (var item in stockOrderDataGrid.SelectedItems)
                {
                    if (item is OrderInfo order)
                        viewModel.SelectOrderInfos.Add(order);
                }
            };

            viewModel.Init();
        }

        public override void F5Refresh()
        {
            viewModel.DoRefreshCommand();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
