/*
 * Shows a plugin page whose view model holds Restitutioninfos and keeps SelectedReImpawnInfos in
 * step with the grid's selection. It differs from its sibling pages in one way: Init is started on
 * a background task instead of running inside the constructor. Refresh calls RefreshInfos, and
 * UnInit tears down the view model before the base.
 */
using System.Linq;
using WELVAVEX.Client.BondCommand.ViewModel;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.BondCommand.View
{
    /// <summary>
    /// 可转回债券指令
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ImpawnBondReturnCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ImpawnBondReturnCommandView : PluginBase
    {
        ImpawnBondReturnCommandViewModel vm = new ImpawnBondReturnCommandViewModel();
        public ImpawnBondReturnCommandView()
        {
            this.InitializeComponent();
            this.DataContext = vm;
            // The grid's chosen rows are the rows that the view model acts on.
            commandDataGrid.SelectionChanged += (s, e) =>
            {
                vm.SelectedReImpawnInfos.Clear();
                // Only items present in Restitutioninfos are copied, in that list's order; an
                // empty selection leaves the list empty.
                foreach (var item in vm.Restitutioninfos.Where(o => commandDataGrid.SelectedItems.Contains(o)))
                {
                    vm.SelectedReImpawnInfos.Add(item);
                }
            };
            vm.SetRadGridView(commandDataGrid);
            this.Title = "可转回债券指令";
            // Init runs on a thread-pool thread, so the constructor returns without waiting for
            // it. The page can appear, and F5Refresh or UnInit can be called, before Init has
            // finished.
            Task.Run(() =>
            {
                vm.Init();
            });
        }

        /// <summary>
        /// 刷新接口
        /// </summary>
        public override void F5Refresh()
        {
            vm.RefreshInfos();
        }

        public override bool UnInit()
        {
            vm.UnInit();
            return base.UnInit();
        }
    }
}
