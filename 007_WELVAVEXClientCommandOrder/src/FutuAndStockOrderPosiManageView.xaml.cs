/*
 * A MEF-exported plugin view, non-shared so each import gets its own instance. Its constructor
 * hands the futures and spot grids to a new view model, then makes that model the DataContext and
 * sets the window title.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.CommandOrder
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("PluginName", "FutuAndStockOrderPosiManageView")]
    [ExportMetadata("MenuNo", 0)]
    [Export(typeof(PluginBase))]
    public partial class FutuAndStockOrderPosiManageView : PluginBase
    {
        FutuAndStockOrderPosiManageViewModel viewModel = new FutuAndStockOrderPosiManageViewModel();

        public FutuAndStockOrderPosiManageView()
        {
            InitializeComponent();

            // InitializeComponent must run before this, because the grid fields are only filled
            // once the XAML is loaded.
            viewModel.SetFutuRadGridView(this.FutuCommandDataGrid);
            viewModel.SetSpotRadGridView(this.SpotCommandDataGrid);

            this.DataContext = viewModel;
            this.Title = "持仓管理";

        }
    }
}
