/*
 * Provides the order-detail plugin window, exported through MEF as a PluginBase with a new
 * instance per import. The constructor binds a FutuExeOrderInfoViewModel, gives it the grid,
 * mirrors the grid selection into the view model and starts Init on a background task. F5 refresh
 * and UnInit delegate to the view model.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 成交信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuExeOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuExeOrderInfoView : PluginBase 
    {
        FutuExeOrderInfoViewModel viewModel = new FutuExeOrderInfoViewModel();

        public FutuExeOrderInfoView()
        {
            InitializeComponent();
            this.Title = "指令订单明细";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(this.futuOrderDataGrid);
            // The grid's chosen rows cannot be bound (SelectedItems is read-only), so the cancel
            // command gets them here.
            this.futuOrderDataGrid.SelectionChanged += (s, e) =>
            {
                // The list is cleared and refilled on every change so it matches the current
                // selection. Rows that are not OrderInfo are skipped.
                viewModel.SelectOrderInfos.Clear();
                foreach (var item in futuOrderDataGrid.SelectedItems)
                {
                    if (item is OrderInfo order)
                        viewModel.SelectOrderInfos.Add(order);
                }
            };
            // Init runs on a thread-pool task and is not awaited, so the window appears before the
            // view model has finished loading.
            Task.Run(() =>
            {
                viewModel.Init();
            });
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
