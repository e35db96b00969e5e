/*
 * A MEF-exported plugin window that shows the futures deal grid; because it is NonShared, each
 * resolution creates a new window with its own view model.
 */
using WELVAVEX.Client.Common;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.PanKou;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutoAndStockFutuDealInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutoAndStockFutuDealInfoView : PluginBase
    {
        private FutuAndStockFutuDealInfoViewModel viewModel = new FutuAndStockFutuDealInfoViewModel();
        public FutoAndStockFutuDealInfoView()
        {
            InitializeComponent();
            // The grid is handed over before binding because the column dialog and the export
            // command act on it and would otherwise get null.
            viewModel.SetRadGridView(this.dataGrid);
            this.DataContext = viewModel;
            this.Title = "期货成交信息";
        }
    }
}
