/*
 * Plugin view that lists trader and stock fills; because of the NonShared policy, MEF creates a
 * new instance for each import. The constructor binds its own view model, hands it the grid, and
 * then runs Init synchronously on the constructing thread. UnInit tears down the view model before
 * the base plugin does, and F5 refreshes the view model's data before the base handler runs.
 */
using WELVAVEX.Client.Commom;
using LogHelper = WELVAVEX.Client.Commom.LogHelper;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    ///交易员成交，股票成交视图
    /// </summary>
    [Export(typeof(ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "T0StockTraderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class T0StockTraderInfoView : ClientPlugin.PluginBase
    {
        private T0StockTraderInfoViewModel viewModel = new T0StockTraderInfoViewModel();
        public T0StockTraderInfoView()
        {
            InitializeComponent();

            this.Title = "成交信息";
            this.DataContext = viewModel;
            // This call must come after InitializeComponent, because the named grid field is only
            // created there.
            viewModel.SetRadGridView(stockTraderDataGrid);

            LogHelper.Logger.Debug("T0StockTraderInfoView");

            LogHelper.Logger.Debug("viewModel init");

            viewModel.Init();

        }

        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return base.UnInit();
        }

        public override void F5Refresh()
        {
            viewModel.RefreshInfos();

            base.F5Refresh();
        }

    }
}
