/*
 * Lists bonds that can be returned in a grid and plugs into the host as a MEF export, with one new
 * instance per import. It binds the view to its view model and keeps the model's selected list in
 * step with the grid selection. It then gives the model the grid and calls Init. Refresh and
 * teardown go to the same model.
 */
using System.Linq;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Bond.ViewModel;

namespace WELVAVEX.Client.Bond.View
{
    [Export(typeof(PluginBase))]
	[ExportMetadata("PluginName", "CanRestitutionBondInfoView")]
	[ExportMetadata("MenuNo", 0)]
	[PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// CanRestitutionBondInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class CanRestitutionBondInfoView : PluginBase
    {
        private CanRestitutionBondInfoViewModel vm = new CanRestitutionBondInfoViewModel();
        public CanRestitutionBondInfoView()
        {
            InitializeComponent();
            this.DataContext = vm;
            // The grid's chosen rows are the rows that the view model acts on.
            commandDataGrid.SelectionChanged += (s, e) =>
            {
                // Only Restitutioninfos is scanned, so a selected grid row that is not in that
                // collection is left out. The kept rows follow that collection's order.
                vm.SelectedReImpawnInfos.Clear();
                foreach (var item in vm.Restitutioninfos.Where(o => commandDataGrid.SelectedItems.Contains(o)))
                {
                    vm.SelectedReImpawnInfos.Add(item);
                }
            };
            vm.SetRadGridView(commandDataGrid);
            Title = "可转回债券";
            vm.Init();
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            this.vm.RefreshInfos();
        }
        /// <summary>
        /// 反初始化
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            this.vm.UnInit();
            // The view model's UnInit runs before the base class's, whose result goes back to the
            // host.
            return base.UnInit();
        }
    }
}
