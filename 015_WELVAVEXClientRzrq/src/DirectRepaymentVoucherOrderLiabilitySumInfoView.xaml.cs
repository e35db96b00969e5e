/*
 * Hosts the liability summary grid as a plugin window. The constructor loads the XAML, binds a
 * private view model and passes it the grid. Refresh and teardown are forwarded to that view
 * model, which is torn down before the base class.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 负债汇总
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherOrderLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherOrderLiabilitySumInfoView : PluginBase
    {
        #region 构造函数
        /// <summary>
        /// Each MEF import gets a new instance, because the creation policy is NonShared, so every
        /// open window owns its own view model and grid.
        /// </summary>
        public DirectRepaymentVoucherOrderLiabilitySumInfoView()
        {
            InitializeComponent();
            this.Title = "负债汇总";
            this.DataContext = this.viewModel;
            this.viewModel.SetRadGridView(this.rzrqCommandDataGrid);
        }
        #endregion

        #region 变量
        /// <summary>
        /// 视图模型
        /// </summary>
        private DirectRepaymentVoucherOrderLiabilitySumInfoViewModel viewModel = new DirectRepaymentVoucherOrderLiabilitySumInfoViewModel();

        #endregion

        /// <summary>
        /// F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            // F5 refresh goes through RefreshInfos only; this class holds no data of its own.
            this.viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
