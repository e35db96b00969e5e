/*
 * Hosts the liability summary grid as an exported, non-shared plugin. Each instance builds its own
 * view model, binds it as the data context and hands it the grid control, while refresh and
 * teardown forward to that view model before the base teardown runs.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqCommandLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// 负债汇总
    /// </summary>
    public partial class MultiRzrqCommandLiabilitySumInfoView : PluginBase
    {
        private MultiRzrqCommandLiabilitySumInfoViewModel viewModel = new MultiRzrqCommandLiabilitySumInfoViewModel();
        public MultiRzrqCommandLiabilitySumInfoView()
        {
            InitializeComponent();
            this.Title = "负债汇总";
            this.DataContext = viewModel;
            // This has to come after InitializeComponent, because the grid field only exists once
            // the XAML has been loaded.
            this.viewModel.SetRadGridView(this.rzrqCommandDataGrid );
        }
        public override void F5Refresh()
        {
            this.viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
