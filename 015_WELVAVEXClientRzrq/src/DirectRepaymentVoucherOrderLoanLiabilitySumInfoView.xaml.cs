/*
 * Hosts the securities lending liability summary grid as a plugin window exported to MEF with
 * MenuNo 0. The constructor loads the XAML, binds a private view model as DataContext and hands it
 * the grid. F5Refresh calls RefreshInfos. UnInit tears the view model down before the base
 * teardown.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融券负债汇总
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherOrderLoanLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherOrderLoanLiabilitySumInfoView : PluginBase
    {
        #region 构造函数
        /// <summary>
        /// InitializeComponent runs first so that rzrqCommandDataGrid exists before it is given to
        /// the view model.
        /// </summary>
        public DirectRepaymentVoucherOrderLoanLiabilitySumInfoView()
        {
            InitializeComponent();
            this.Title = "融券负债汇总";
            this.DataContext = this.viewModel;
            this.viewModel.SetRadGridView(this.rzrqCommandDataGrid);
        }
        #endregion

        #region 变量
        /// <summary>
        /// 视图模型
        /// </summary>
        private DirectRepaymentVoucherOrderLoanLiabilitySumInfoViewModel viewModel = new DirectRepaymentVoucherOrderLoanLiabilitySumInfoViewModel();

        #endregion

        /// <summary>
        /// F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            this.viewModel.RefreshInfos();
        }

        /// <summary>
        /// The result is whatever the base teardown reports.
        /// </summary>
        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
