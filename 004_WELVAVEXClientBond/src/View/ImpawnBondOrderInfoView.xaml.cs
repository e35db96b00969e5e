/*
 * Shows order records in a grid as a MEF-exported plugin, with each import getting a fresh
 * instance. The constructor binds the view to its own view model, passes it the grid named
 * DataGrid and starts it. F5Refresh maps to the model's Refresh, and UnInit tears the model down
 * before the base class.
 */
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Bond.ViewModel;

namespace WELVAVEX.Client.Bond.View
{   
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ImpawnBondOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// ImpawnBondOrderInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class ImpawnBondOrderInfoView : PluginBase
    {
        private ImpawnBondOrderInfoViewModel vm = new ImpawnBondOrderInfoViewModel();
        public ImpawnBondOrderInfoView()
        {
            InitializeComponent();
            this.DataContext = vm;
            vm.SetRadGridView(DataGrid);
            Title = "订单查询";
            // Init is called last, once the grid is registered with the model and the title is
            // set.
            vm.Init();
        }
                /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            vm.Refresh();
        }
        /// <summary>
        /// 反初始化
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            vm.UnInit();
            return base.UnInit();
        }
    }
}
