/*
 * A plugin screen binds a view model and gives it the grid to fill. F5 reloads the data through
 * RefreshInfos rather than the base refresh. UnInit releases the view model first and then returns
 * whatever the base UnInit returns.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// MultiRzrqCommandFinaLiabilitySumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqCommandFinaLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqCommandFinaLiabilitySumInfoView : PluginBase
    {
        /// <summary>
        /// UnInit tells this view model to release its subscriptions when the screen is closed.
        /// </summary>
        MultiRzrqCommandFinaLiabilitySumInfoViewModel viewModel = new MultiRzrqCommandFinaLiabilitySumInfoViewModel();
        public MultiRzrqCommandFinaLiabilitySumInfoView()
        {
            InitializeComponent();
            this.Title = "融资负债汇总";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(rzrqCommandDataGrid);
        }
        /// <summary>
        /// F5Refresh does not call base.F5Refresh; refreshing is left entirely to the view model.
        /// </summary>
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
