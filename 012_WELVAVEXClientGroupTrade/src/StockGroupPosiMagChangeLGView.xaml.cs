/*
 * A plugin view exported like the other views, with a new instance for each import, whose
 * constructor wires a view model to the view's grid and data context. F5Refresh and UnInit pass
 * their calls on to that view model.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// StockGroupPosiMagChangeLGView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupPosiMagChangeLGView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupPosiMagChangeLGView : PluginBase
    {
        public StockGroupPosiMagChangeLGView()
        {
            InitializeComponent();
            viewModel = new StockGroupPosiMagChangeLGViewModel();
            Title = "零股划转";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(multiOrderDataGrid);
            // Init runs on a thread-pool task, so the constructor returns before Init finishes.
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        private StockGroupPosiMagChangeLGViewModel viewModel;

        public override void F5Refresh()
        {
            viewModel.DoRefreshCommand();
        }
        public override bool UnInit()
        {
            viewModel.UnInit();
            // Returns true once the view model's UnInit returns without throwing.
            return true;
        }
    }
}
