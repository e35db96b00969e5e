/*
 * Presents repurchase orders in a grid as a MEF-exported plugin, one instance per import. The
 * constructor gives the view model the grid, binds it as DataContext and mirrors the grid
 * selection into SelectOrderInfos. It then sets the title and calls Init. RefreshView serves the
 * host's F5Refresh, and UnInit releases the model before the base.
 */
using System.Linq;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Bond.ViewModel;

namespace WELVAVEX.Client.Bond.View
{   
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RepurchaseOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// RepurchaseOrderInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class RepurchaseOrderInfoView : PluginBase
    {
        private RepurchaseOrderInfoViewModel viewmodel = new RepurchaseOrderInfoViewModel();
        public RepurchaseOrderInfoView()
        {
            InitializeComponent();
            // Here the grid is handed over before DataContext is set.
            viewmodel.SetRadGridView(commandDataGrid);
            this.DataContext = viewmodel;
            // The grid's chosen rows are the rows that the view model acts on.
            commandDataGrid.SelectionChanged += (s, e) =>
            {
                // Cleared and refilled on every selection change, in OrderInfos order. If
                // OrderInfos holds X, Y, Z and Z and X are selected, the list becomes X, Z.
                viewmodel.SelectOrderInfos.Clear();
                foreach (var item in viewmodel.OrderInfos.Where(o => commandDataGrid.SelectedItems.Contains(o)))
                {
                    viewmodel.SelectOrderInfos.Add(item);
                }
            };
            Title = "正回购订单信息";
            viewmodel.Init();
        }
         /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            viewmodel.RefreshView();
        }
        /// <summary>
        /// 反初始化
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            viewmodel.UnInit();
            // The base class's result, not the view model's, is returned to the host.
            return base.UnInit();
        }
    }
}
