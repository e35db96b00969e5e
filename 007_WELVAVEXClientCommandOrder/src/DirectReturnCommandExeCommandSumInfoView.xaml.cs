/*
 * Hosts the command summary grid as a non-shared plugin exported as PluginBase, with its own
 * summary view model as the data context. The constructor hands the grid to the view model before
 * calling Init. F5Refresh calls DoRefurbish, and UnInit releases the view model before the base
 * plugin.
 */
using WELVAVEX.Client.TradingInfo;
using System.ComponentModel.Composition;
namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "DirectReturnCommandExeCommandSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class DirectReturnCommandExeCommandSumInfoView : ClientPlugin.PluginBase
    {
        private DirectReturnCommandExeCommandSumInfoViewModel viewModel = new DirectReturnCommandExeCommandSumInfoViewModel();

        public DirectReturnCommandExeCommandSumInfoView()
        {
            this.InitializeComponent();
            this.Title = "指令汇总";
            this.DataContext = this.viewModel;

            viewModel.SetRadGridView(this.commandDataGrid);

            this.viewModel.Init();
        }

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
