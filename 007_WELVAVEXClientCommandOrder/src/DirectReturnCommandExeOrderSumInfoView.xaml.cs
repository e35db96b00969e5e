/*
 * Hosts the command-order summary grid as a MEF-exported plugin, with a new instance for each
 * import, and binds it to its view model. The grid is handed over before Init. F5Refresh runs
 * DoRefurbish, and UnInit releases the view model before the base class.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectReturnCommandExeOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectReturnCommandExeOrderSumInfoView : PluginBase
    {
        DirectReturnCommandExeOrderSumInfoViewModel viewModel = new DirectReturnCommandExeOrderSumInfoViewModel();

        public DirectReturnCommandExeOrderSumInfoView()
        {
            InitializeComponent();
            this.Title = "指令订单";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(commandDataGrid);

            viewModel.Init();
        }

        public override void F5Refresh()
        {
            viewModel.DoRefurbish();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
