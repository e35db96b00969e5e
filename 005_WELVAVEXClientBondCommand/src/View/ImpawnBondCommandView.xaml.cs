/*
 * Shows a plugin page whose view model holds Impawninfos and keeps SelectedImpawnInfos matching
 * the rows chosen in the grid. The page is built, wired to selection changes and given to the view
 * model before Init loads it; F5Refresh calls RefreshInfos and UnInit tears the view model down
 * before the base.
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
    /// 可质押委托指令
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ImpawnBondCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ImpawnBondCommandView : PluginBase
    {
        ImpawnBondCommandViewModel vm = new ImpawnBondCommandViewModel();
        public ImpawnBondCommandView()
        {
            this.InitializeComponent();
            this.DataContext = vm;
            // The grid's chosen rows are the rows that the view model acts on.
            commandDataGrid.SelectionChanged += (s, e) =>
            {
                // Clearing first means the list holds only the current selection: if B was chosen
                // and the user then selects A and C, the list becomes [A, C], ordered as they
                // appear in Impawninfos.
                vm.SelectedImpawnInfos.Clear();
                foreach (var item in vm.Impawninfos.Where(o => commandDataGrid.SelectedItems.Contains(o)))
                {
                    vm.SelectedImpawnInfos.Add(item);
                }
            };
            // The handler is attached before the grid is handed over, so selection changes made
            // during Init are already mirrored.
            vm.SetRadGridView(commandDataGrid);
            this.Title = "可质押债券指令";
            vm.Init();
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
