/*
 * Shows position information as a plugin exported through MEF under the name
 * MultiRzrqCommandPosiView; NonShared means each import creates a new view. The constructor binds
 * its view model, hands it the grid and calls Init at once, not through the dispatcher. F5 refresh
 * and teardown are both passed on to the view model.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqCommandPosiView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// MultiRzrqCommandPosiView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiRzrqCommandPosiView : PluginBase
    {
        private MultiRzrqCommandPosiViewModel viewModel = new MultiRzrqCommandPosiViewModel();
        public MultiRzrqCommandPosiView()
        {
            InitializeComponent();
            this.Title = "持仓信息";
            this.DataContext = viewModel;
            // The grid is given to the view model before Init is called.
            this.viewModel.SetRadGridView(this.rzrqCommandDataGrid);
            this.viewModel.Init();
        }

        public override void F5Refresh()
        {
            this.viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            // View-model cleanup runs first, then the base teardown, whose result is returned.
            this.viewModel.UnInit();

            return base.UnInit();
        }
    }
}
