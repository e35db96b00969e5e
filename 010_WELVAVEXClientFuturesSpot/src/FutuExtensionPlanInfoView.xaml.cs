/*
 * Non-shared MEF plugin for the task list titled 移仓任务. The constructor builds the XAML, gives
 * commandDataGrid to the view model before binding it as DataContext, and sets the title. UnInit
 * runs the view model's cleanup first, then the base plugin's.
 */
using WELVAVEX.Client.SetParamDlg;

using WELVAVEX.ClientPlugin;

using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// FutuExtensionPlanInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuExtensionPlanInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuExtensionPlanInfoView : PluginBase
    {
        /// <summary>
        /// Each window instance gets its own view model, because the part is created non-shared.
        /// </summary>
        private FutuExtensionPlanInfoViewModel viewModel = new FutuExtensionPlanInfoViewModel();

        public FutuExtensionPlanInfoView()
        {
            InitializeComponent();

            viewModel.SetRadGridView(commandDataGrid);

            this.DataContext = viewModel;
            this.Title = "移仓任务";
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
