/*
 * Shows a liability summary grid as a MEF-exported PluginBase plugin, with a new instance for each
 * import. Unlike its siblings, it wires the view model in the constructor, overrides no Init, and
 * refreshes through RefreshInfos.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqOrderLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqOrderLiabilitySumInfoView
    {
        /// <summary>
        /// Built together with the view, so it is never null when the overrides run.
        /// </summary>
        private MultiRzrqOrderLiabilitySumInfoViewModel viewModel = new MultiRzrqOrderLiabilitySumInfoViewModel();
        public MultiRzrqOrderLiabilitySumInfoView()
        {
            InitializeComponent();
            Title = "负债汇总";//负债汇总   
            DataContext = viewModel;
            // This call follows InitializeComponent, which creates the named grid.
            viewModel.SetRadGridView(rzrqCommandDataGrid);
        }

        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
