/*
 * Wraps an option position grid for the option account tab as a MEF-exported plugin, with a new
 * instance for each import. Init creates an LDOptionPosiInfoViewModel set up with the account-tab
 * config types, binds it as the data context, attaches the grid and initialises it. Refresh and
 * teardown are delegated to that instance, so Init has to come first.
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
    [ExportMetadata("PluginName", "OptionCommPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionCommPosiInfoView : PluginBase
    {
        /// <summary>
        /// Null until Init runs, and both F5Refresh and UnInit dereference it.
        /// </summary>
        private LDOptionPosiInfoViewModel _viewModel;

        public OptionCommPosiInfoView()
        {
            InitializeComponent();
            this.Title = "持仓信息";
        }

        public override bool Init()
        {
            // The option view model takes only the init parameter, with no integer lists. Rows are
            // filtered by account, and the operation list holds the single code "91".
            _viewModel = new LDOptionPosiInfoViewModel(new Client.GridViewPlugin.BaseGridViewModelInitParam() { ClientType = ClientType.OptionAccountTab,
                ConfigType = ConfigType.OptionAccountTab_PosiList,
                FatherConfigType = ConfigType.OptionAccountTab_PosiList, GridParentName = "OptionCommPosiInfoView",
                OperWayList =new string[] { "91" }, FilterType=FilterData.Account }) ;

            this.DataContext = _viewModel as object;
            _viewModel.SetRadGridView(this.stockHoldDataGrid);
            _viewModel.Init();
            // Base initialisation runs only after the view model is set up, and its result is what
            // this method returns.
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
