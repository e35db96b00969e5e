/*
 * Shows pledgeable bonds in a grid, exported to the plugin host through MEF with a new instance
 * per import. The constructor binds the view to its view model and copies the grid selection into
 * the model's selected list. It then registers the grid and calls Init last. Refresh and teardown
 * are passed to the same model.
 */
using System.Linq;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Bond.ViewModel;

namespace WELVAVEX.Client.Bond.View
{
    [Export(typeof(PluginBase))]
	[ExportMetadata("PluginName", "CanImpawnBondInfoView")]
	[ExportMetadata("MenuNo", 0)]
	[PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// CanImpawnBondInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class CanImpawnBondInfoView : PluginBase
    {
        private CanImpawnBondInfoViewModel vm = new CanImpawnBondInfoViewModel();
        public CanImpawnBondInfoView()
        {
            InitializeComponent();
            this.DataContext = vm;
            // The grid's chosen rows are the rows that the view model acts on.
            commandDataGrid.SelectionChanged += (s, e) =>
            {
                // The list is rebuilt on each selection change in the order of Impawninfos. With
                // rows A, B, C and the user picking C then A, it becomes A, C.
                vm.SelectedImpawnInfos.Clear();
                foreach (var item in vm.Impawninfos.Where(o => commandDataGrid.SelectedItems.Contains(o)))
                {
                    vm.SelectedImpawnInfos.Add(item);
                }
            };
            vm.SetRadGridView(commandDataGrid);
            Title = "可质押债券";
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
            // The view model is torn down before the base class, and the base result is returned
            // to the host.
            return base.UnInit();
        }
    }
}
