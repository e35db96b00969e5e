/*
 * Hosts the financing liability summary grid as a plugin window. The constructor loads the XAML,
 * binds a private view model as DataContext and passes it the grid, and starts no load of its own.
 * F5Refresh calls RefreshInfos. UnInit releases the view model before the base teardown.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资负债汇总
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherOrderFinaLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherOrderFinaLiabilitySumInfoView : PluginBase
    {
        #region 构造函数
        public DirectRepaymentVoucherOrderFinaLiabilitySumInfoView()
        {
            // InitializeComponent must run first, because it creates the named rzrqCommandDataGrid
            // passed to the view model below.
            InitializeComponent();
            this.Title = "融资负债汇总";
            this.DataContext = this.viewModel;
            this.viewModel.SetRadGridView(this.rzrqCommandDataGrid);
        }
        #endregion

        #region 变量
        /// <summary>
        /// 视图模型
        /// </summary>
        private DirectRepaymentVoucherOrderFinaLiabilitySumInfoViewModel viewModel = new DirectRepaymentVoucherOrderFinaLiabilitySumInfoViewModel();

        #endregion

        /// <summary>
        /// F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            this.viewModel.RefreshInfos();
        }

        /// <summary>
        /// The return value comes from the base class alone, after the view model has already been
        /// torn down.
        /// </summary>
        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
