/*
 * Wraps an option position grid for the option order tab as a MEF-exported plugin, with a new
 * instance for each import. Init builds an LDOptionPosiInfoViewModel with the order-tab config
 * types, sets it as the data context, gives it the grid and initialises it. Refresh and teardown
 * forward to that view model, so they depend on Init having run.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin.Position;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "OptionOrderPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionOrderPosiInfoView : PluginBase
    {
        /// <summary>
        /// Assigned only in Init, and F5Refresh and UnInit read it unchecked.
        /// </summary>
        private LDOptionPosiInfoViewModel _viewModel;

        public OptionOrderPosiInfoView()
        {
            InitializeComponent();
            this.Title = "持仓信息";
        }

        public override bool Init()
        {
            // Same shape as the account-tab option view, but it uses the order-tab client and
            // config types and the single operation code "97". Filtering stays by account.
            _viewModel = new LDOptionPosiInfoViewModel(new Client.GridViewPlugin.BaseGridViewModelInitParam() { ClientType = ClientType.OptionOrderTab,
                ConfigType = ConfigType.OptionOrderTab_PosiList,
                FatherConfigType = ConfigType.OptionOrderTab_PosiList, GridParentName = "OptionOrderPosiInfoView",
                OperWayList =new string[] { "97" }, FilterType=FilterData.Account }) ;

            this.DataContext = _viewModel as object;
            _viewModel.SetRadGridView(this.stockHoldDataGrid);
            _viewModel.Init();
            // The base result is returned only after the view model has finished its own Init.
            return base.Init();
        }

        public override void F5Refresh()
        {
            this._viewModel.Refresh();
        }

        public override bool UnInit()
        {
            this._viewModel.UnInit();
            return base.UnInit();
        }
    }
}
