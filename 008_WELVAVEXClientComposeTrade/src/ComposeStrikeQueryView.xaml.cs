/*
 * Hosts the compose trade query screen as a non-shared MEF plugin. It sets the title, binds a new
 * view model as DataContext and starts that view model's Init on a thread-pool task, so the
 * constructor returns without waiting for it.
 */
using System.Threading.Tasks;

namespace WELVAVEX.Client.ComposeTrade
{
    [System.ComponentModel.Composition.Export(typeof(ClientPlugin.PluginBase))]
    [System.ComponentModel.Composition.ExportMetadata("PluginName", "ComposeStrikeQueryView")]
    [System.ComponentModel.Composition.ExportMetadata("MenuNo", 0)]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class ComposeStrikeQueryView : ClientPlugin.PluginBase
    {
        ComposeStrikeQueryViewModel viewModel = new ComposeStrikeQueryViewModel();
        public ComposeStrikeQueryView()
        {
            InitializeComponent();
            Title = "组合成交查询";
            IsLoadMore = false;
            this.DataContext = viewModel;
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }
    }
}
