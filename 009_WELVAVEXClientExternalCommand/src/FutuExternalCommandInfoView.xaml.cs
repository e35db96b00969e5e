/*
 * Second instruction-information plugin view with its own view model, wired like
 * ExternalCommandInfoView but without the header check box binding or filter handling. The grid is
 * passed to the view model before loading starts. F5 triggers a refresh, and UnInit releases the
 * view model before the base cleanup.
 */
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Threading.Tasks;

namespace WELVAVEX.Client.ExternalCommand
{
    /// <summary>
    /// FutuExternalCommandInfoView.xaml 的交互逻辑
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(PluginBase))]
    [System.ComponentModel.Composition.ExportMetadata("PluginName", "FutuExternalCommandInfoView")]
    [System.ComponentModel.Composition.ExportMetadata("MenuNo", 0)]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FutuExternalCommandInfoView : PluginBase
    {
        FutuExternalCommandInfoViewModel viewModel = new FutuExternalCommandInfoViewModel();
        public FutuExternalCommandInfoView()
        {
            InitializeComponent();
            this.Title = "指令信息";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(this.stockCommandDataGrid);
            // Init runs on a thread-pool task after SetRadGridView, so the grid is already
            // attached when loading begins and the constructor returns without waiting for it.
            Task.Run(() =>
            {
                viewModel.Init();
            });

        }

        #region 新增逻辑
        public override void F5Refresh()
        {
            viewModel.RefreshCommandInfo();
        }
        #endregion
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
