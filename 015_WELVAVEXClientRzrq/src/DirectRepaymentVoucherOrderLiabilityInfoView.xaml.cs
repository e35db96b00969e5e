/*
 * Hosts the liability detail grid as a plugin window. The constructor loads the XAML, makes a
 * private view model the DataContext and hands it the grid. F5Refresh asks the view model to
 * reload through RefreshInfos. UnInit tears the view model down before the base class.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 负债明细
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherOrderLiabilityInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherOrderLiabilityInfoView : PluginBase
    {
        #region 构造函数
        /// <summary>
        /// The field initializer has already built viewModel before this body runs, so the
        /// DataContext and grid hand-off below never see null.
        /// </summary>
        public DirectRepaymentVoucherOrderLiabilityInfoView()
        {
            InitializeComponent();
            this.Title = "负债明细";
            this.DataContext = this.viewModel;
            this.viewModel.SetRadGridView(this.rzrqCommandDataGrid);
        }
        #endregion

        #region 变量
        /// <summary>
        /// 视图模型
        /// </summary>
        private DirectRepaymentVoucherOrderLiabilityInfoViewModel viewModel = new DirectRepaymentVoucherOrderLiabilityInfoViewModel();

        #endregion

        /// <summary>
        /// F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            this.viewModel.RefreshInfos();
        }

        /// <summary>
        /// The view model's teardown runs first, so it happens even when the base teardown returns
        /// false.
        /// </summary>
        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
