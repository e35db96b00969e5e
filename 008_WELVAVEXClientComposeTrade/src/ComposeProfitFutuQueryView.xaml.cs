/*
 * Exports the window as a shared PluginBase with a plugin name and menu number. It sets its title,
 * binds a ComposeProfitFutuQueryViewModel, and hands that view model its grid. It then forwards
 * refresh and teardown to the view model.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.ComposeTrade
{
    /// <summary>
    /// Interaction logic for ComposeProfitFutuQueryView.xaml
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ComposeProfitFutuQueryView")]
    [ExportMetadata("MenuNo", (int)0)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ComposeProfitFutuQueryView : PluginBase
    {
        private ComposeProfitFutuQueryViewModel viewModel = new ComposeProfitFutuQueryViewModel();

        public ComposeProfitFutuQueryView()
        {
            InitializeComponent();
            Title = "期货持仓信息";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(this.dataGrid);

            // Init runs on a pool thread, so the constructor returns without waiting for it.
            System.Threading.Tasks.Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        public override void F5Refresh()
        {
            base.F5Refresh();
            viewModel.F5RefreshDate();
        }

        public override bool UnInit()
        {
            // The view model is torn down before the base plugin.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
