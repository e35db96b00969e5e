/*
 * Shows the futures-spot exposure grid as a non-shared MEF plugin. The constructor gives the grid
 * to the view model, binds it, subscribes to Loaded and then calls Init. Init is therefore done
 * before the first RefreshShowInfo. F5 reloads through the view model without the base refresh,
 * and UnInit cleans it up.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 期现敞口信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuStockOpenInfoView")]
    [ExportMetadata("MenuNo", 11024031)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FutuStockOpenInfoView : PluginBase
    {
        FutuStockOpenInfoViewModel viewModel = new FutuStockOpenInfoViewModel();

        public FutuStockOpenInfoView()
        {
            InitializeComponent();
            viewModel.SetRadGridView(gridview);
            this.DataContext = viewModel;
            this.Title = "期现敞口信息";
            this.Loaded += FutuStockOpenInfoView_Loaded;

            // Called last in the constructor, so the grid and data context are set when Init runs,
            // and before Loaded triggers a refresh.
            viewModel.Init();
        }

        void FutuStockOpenInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            // A refresh runs on every Loaded, including when the view is shown again.
            viewModel.RefreshShowInfo();
        }

        public override void F5Refresh()
        {
            // Only the view model reloads; the base F5Refresh is bypassed.
            viewModel.RefreshShowInfo();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
