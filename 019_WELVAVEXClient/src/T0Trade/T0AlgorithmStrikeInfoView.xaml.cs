/*
 * Plugin view for algorithm fill details, with one instance per import. The grid is handed to the
 * view model first, and Init then starts on a thread-pool task, so the constructor returns before
 * Init finishes. F5 refreshes only through the view model and does not call the base F5Refresh.
 */
using WELVAVEX.Client.T0Trade;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WELVAVEX.Client.T0Trade
{
    [Export(typeof(ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "T0AlgorithmStrikeInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class T0AlgorithmStrikeInfoView : ClientPlugin.PluginBase
    {
        private T0AlgorithmStrikeInfoViewModel viewModel = new T0AlgorithmStrikeInfoViewModel();

        public T0AlgorithmStrikeInfoView()
        {
            InitializeComponent();

            this.Title = "成交明细";

            this.DataContext = viewModel;

            viewModel.SetRadGridView(T0AlgorithmStrike);

            Task.Run(() => { viewModel.Init(); });
        }

        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
        }
    }
}
