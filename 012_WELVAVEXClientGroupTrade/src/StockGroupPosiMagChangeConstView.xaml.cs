/*
 * A plugin view that MEF exports as a PluginBase, with a new instance for each import, and that
 * binds its grid and data to a view model. The constructor sets up the view model and then starts
 * the view model's Init on a background task. F5Refresh and UnInit pass their calls on to the view
 * model.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// StockGroupPosiMagChangeConstView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupPosiMagChangeConstView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupPosiMagChangeConstView : PluginBase
    {
        public StockGroupPosiMagChangeConstView()
        {
            InitializeComponent();
            viewModel = new StockGroupPosiMagChangeConstViewModel();
            Title = "成本调整";
            this.DataContext = viewModel;
            // InitializeComponent must run before this line so that multiOrderDataGrid exists when
            // it is passed here.
            viewModel.SetRadGridView(multiOrderDataGrid);
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        private StockGroupPosiMagChangeConstViewModel viewModel;

        public override void F5Refresh()
        {
            viewModel.DoRefreshCommand();
        }
        public override bool UnInit()
        {
            viewModel.UnInit();
            return true;
        }
    }
}
