/*
 * Shows an order-query plugin page whose view model keeps a list of chosen orders in step with the
 * grid's selection. The constructor builds the view, subscribes to selection changes, hands over
 * the grid and then calls Init. F5Refresh and UnInit forward to the view model.
 */
using System.Linq;
using WELVAVEX.Client.BondCommand.ViewModel;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.BondCommand.View
{
    /// <summary>
    /// 指令查询
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ImpawnBondCommandOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ImpawnBondCommandOrderInfoView : PluginBase
    {
        ImpawnBondCommandOrderInfoViewModel vm = new ImpawnBondCommandOrderInfoViewModel();
        public ImpawnBondCommandOrderInfoView()
        {
            this.InitializeComponent();
            this.DataContext = vm;
            // The grid's chosen rows are the rows that the view model acts on.
            DataGrid.SelectionChanged += (s, e) =>
            {
                vm.SelectOrderInfos.Clear();
                // The list is rebuilt in OrderInfos order, not click order, so selecting the third
                // row and then the first yields [first, third]. Selected items not found in
                // OrderInfos are left out, and an empty selection leaves the list empty.
                foreach (var item in vm.OrderInfos.Where(o => DataGrid.SelectedItems.Contains(o)))
                {
                    vm.SelectOrderInfos.Add(item);
                }
            };
            vm.SetRadGridView(DataGrid);
            this.Title = "指令查询";
            vm.Init();
        }

        /// <summary>
        /// 刷新接口
        /// </summary>
        public override void F5Refresh()
        {
            vm.RefreshInfo();
        }

        public override bool UnInit()
        {
            // The view model is torn down before the base class, and the caller receives the base
            // result.
            vm.UnInit();
            return base.UnInit();
        }
    }
}
