/*
 * Provides the home-page plugin view for the information summary ("信息汇总"), exported through MEF
 * with a new instance per import. Init runs on a background task started in the constructor.
 * RefreshData runs on every Loaded event and on every F5 refresh.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.HomePage
{
    /// <summary>
    /// InfoArggregationView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "InfoArggregationView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InfoArggregationView : PluginBase
    {

        private InfoArggregationViewModel vm = new InfoArggregationViewModel();
        public InfoArggregationView()
        {
            InitializeComponent();           

            this.IsLoadMore = false;
            this.Title = "信息汇总";
            this.DataContext = vm;
            this.Loaded += InfoArggregationView_Loaded;

            // The task is not awaited, so the first Loaded and RefreshData can run before Init
            // completes.
            Task.Factory.StartNew(() =>
            {
                vm.Init();
            });
            
        }         

        /// <summary>
        /// Fires on each entry into the visual tree, so the data is reloaded every time the view is
        /// shown again, not only on the first load.
        /// </summary>
        private void InfoArggregationView_Loaded(object sender, RoutedEventArgs e)
        {
            vm.RefreshData();
        }

        public override void F5Refresh()
        {
            base.F5Refresh();
            vm.RefreshData();
        }
    }
}
