/*
 * Hosts the order summary grid as a plugin window. The constructor binds a private view model to
 * the grid and then runs two startup steps in order: Init on a background task, then DoInit once
 * that task ends. F5Refresh calls DoRefurbish, and UnInit releases the view model first.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 订单汇总
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherOrderSumInfoView : PluginBase
    {
        #region 构造函数
        public DirectRepaymentVoucherOrderSumInfoView()
        {
            InitializeComponent();
            this.Title = "订单汇总";
            this.DataContext = this.viewModel;
            this.viewModel.SetRadGridView(this.commandDataGrid);
            // OnCompleted queues DoInit for when the Init task ends, on the synchronization
            // context current here, if any. DoInit therefore always follows Init, and it runs even
            // if Init threw. The constructor waits for neither step.
            Task.Run(() => { this.viewModel.Init(); }).GetAwaiter().OnCompleted(()=>this.viewModel.DoInit());
        }
        #endregion

        #region 变量
        /// <summary>
        /// 视图模型
        /// </summary>
        private DirectRepaymentVoucherOrderSumInfoViewModel viewModel = new DirectRepaymentVoucherOrderSumInfoViewModel();
        #endregion

        /// <summary>
        /// F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            this.viewModel.DoRefurbish();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
