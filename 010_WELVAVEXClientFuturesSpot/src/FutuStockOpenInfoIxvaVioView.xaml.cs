/*
 * Shows the customised futures-spot exposure grid as a non-shared MEF plugin. The constructor
 * hands the grid to the view model, binds it, subscribes to Loaded and finally calls Init. Init
 * therefore always runs before the first RefreshShowInfo on Loaded. F5 refreshes through the view
 * model alone, and UnInit tears it down.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 定制期现敞口信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuStockOpenInfoIxvaVioView")]
    [ExportMetadata("MenuNo", 11024032)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FutuStockOpenInfoIxvaVioView : PluginBase
    {
        FutuStockOpenInfoIxvaVioViewModel viewModel = new FutuStockOpenInfoIxvaVioViewModel();

        public FutuStockOpenInfoIxvaVioView()
        {
            InitializeComponent();
            viewModel.SetRadGridView(gridview);
            this.DataContext = viewModel;
            this.Title = "定制期现敞口信息";
            this.Loaded += FutuStockOpenInfoView_Loaded;

            // Init runs in the constructor, after the grid and DataContext are in place, so it
            // comes before any Loaded-driven refresh.
            viewModel.Init();
        }

        void FutuStockOpenInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the view is re-shown, and each time it reloads the data.
            viewModel.RefreshShowInfo();
        }

        public override void F5Refresh()
        {
            // Unlike the position views, base.F5Refresh is not called.
            viewModel.RefreshShowInfo();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
