/*
 * Hosts a second liability summary grid as an exported, non-shared plugin with its own view model.
 * It binds that view model as the data context and hands it the grid control. Refresh and teardown
 * forward to the view model, and the base teardown runs after it.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqCommandLoanLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// MultiRzrqCommandLoanLiabilitySumInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiRzrqCommandLoanLiabilitySumInfoView : PluginBase
    {
        private MultiRzrqCommandLoanLiabilitySumInfoViewModel viewModel = new MultiRzrqCommandLoanLiabilitySumInfoViewModel();
        public MultiRzrqCommandLoanLiabilitySumInfoView()
        {
            InitializeComponent();
            this.Title = "融券负债汇总";
            this.DataContext = viewModel;
            // This runs after InitializeComponent because the grid field exists only once the XAML
            // has been loaded.
            this.viewModel.SetRadGridView(this.rzrqCommandDataGrid );
        }
        /// <summary>
        /// The refresh request reloads the loan liability data.
        /// </summary>
        public override void F5Refresh()
        {
            this.viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            // The view model is torn down first, and then the base teardown's result is returned.
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
