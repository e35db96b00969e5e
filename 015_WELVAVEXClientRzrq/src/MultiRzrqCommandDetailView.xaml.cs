/*
 * A plugin screen binds a view model and hands it the command grid. The constructor makes no Init
 * call. F5 calls DoRefresh, and UnInit releases the view model before the base teardown.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// MultiRzrqCommandDetailView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqCommandDetailView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqCommandDetailView : PluginBase
    {
        MultiRzrqCommandDetailViewModel viewModel = new MultiRzrqCommandDetailViewModel();
        public MultiRzrqCommandDetailView()
        {
            InitializeComponent();

            this.Title = "指令明细";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(rzrqCommandDataGrid);
        }
        public override void F5Refresh()
        {
            viewModel.DoRefresh();
        }
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
