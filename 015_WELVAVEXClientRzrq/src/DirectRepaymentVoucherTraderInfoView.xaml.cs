/*
 * A plugin screen binds its own view model and hands it the grid. It starts the view model's Init
 * on a thread-pool task, so the constructor does not wait for it. F5 calls DoRefurbish. UnInit
 * releases the view model and returns true without calling the base UnInit.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// DirectRepaymentVoucherTraderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherTraderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [System.ComponentModel.Composition.PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherTraderInfoView : PluginBase
    {
        DirectRepaymentVoucherTraderInfoViewModel viewModel = new DirectRepaymentVoucherTraderInfoViewModel();
        public DirectRepaymentVoucherTraderInfoView()
        {
            InitializeComponent();
            this.Title = "成交信息";
            this.DataContext = viewModel;
            viewModel.SetGridView(gridview);

            Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        public override void F5Refresh()
        {
            viewModel.DoRefurbish();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return true;
        }
    }
}
