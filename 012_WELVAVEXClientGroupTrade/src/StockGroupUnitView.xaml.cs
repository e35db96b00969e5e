/*
 * Hosts the combination-management plugin view as a non-shared PluginBase with load-more turned
 * off, bound to its own StockGroupUnitViewModel.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GroupTrade
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupUnitView")]
    [ExportMetadata("MenuNo", (int)0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// StockGroupUnitview.xaml 的交互逻辑
    /// </summary>
    public partial class StockGroupUnitView: PluginBase
    {

        private StockGroupUnitViewModel viewModel = new StockGroupUnitViewModel();
        public StockGroupUnitView()
        {
            InitializeComponent();
            this.Title = "组合管理";
            this.IsLoadMore = false;
            this.DataContext = viewModel;
            this.viewModel.SetViewGridView(this.clubsGrid);
            // Init runs on a pool thread so the constructor does not wait for the first load. The
            // grid is assigned beforehand because the push handlers that Init subscribes
            // recalculate its aggregates.
            System.Threading.Tasks.Task.Run(() =>
            {
                this.viewModel.Init();
            });
        }
    }
}
