/*
 * Hosts the order detail grid as a plugin window. The constructor loads the XAML, sets a private
 * view model as DataContext and hands it the grid. It then starts the view model's Init on a
 * background task without waiting for it. F5Refresh and UnInit forward to the view model.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 订单明细
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherOrderDetailInfoView : PluginBase
    {
        #region 构造函数
        public DirectRepaymentVoucherOrderDetailInfoView()
        {
            InitializeComponent();
            this.Title = "订单明细";
            this.DataContext = this.viewModel;
            this.viewModel.SetRadGridView(this.tradingDataGrid);
            // Init runs on the thread pool and the constructor returns at once, so the window can
            // appear, and F5Refresh can be called, before Init finishes.
            Task.Run(() => { this.viewModel.Init(); });

        }
        #endregion

        #region 变量
        /// <summary>
        /// 视图模型
        /// </summary>
        private DirectRepaymentVoucherOrderDetailInfoViewModel viewModel = new DirectRepaymentVoucherOrderDetailInfoViewModel();
        #endregion

        /// <summary>
        /// F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            this.viewModel.DoRefurbish();
        }

        /// <summary>
        /// The view model is torn down before the base teardown, and the base result is what gets
        /// returned.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
