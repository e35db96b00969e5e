/*
 * Hosts a stock position grid as a plugin that MEF finds through the PluginBase export, with a new
 * instance for each import because of the NonShared policy. Init builds an
 * LDStockPosiInfoViewModel for the multi-account RZRQ order view, makes it the data context, hands
 * it the grid and initialises it. F5Refresh and UnInit then forward to that same view model, so
 * Init must run before either of them.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqOrderPosiView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqOrderPosiView : PluginBase
    {
        /// <summary>
        /// Stays null until Init assigns it, and F5Refresh and UnInit use it without a null check.
        /// </summary>
        private LDStockPosiInfoViewModel _viewModel;

        public MultiRzrqOrderPosiView()
        {
            InitializeComponent();
            this.Title = "持仓信息";
        }

        public override bool Init()
        {
            // The integer lists { 5 } and { 1, 2 } and the trailing 1 are passed to the view model
            // as given, and OperWayList comes from a shared constant rather than a literal array.
            _viewModel = new LDStockPosiInfoViewModel(new Client.GridViewPlugin.BaseGridViewModelInitParam() { ClientType = ClientType.MultRZRQOrderView,ConfigType=ConfigType.MultRZRQOrderView_PosiList,
                FatherConfigType= ConfigType.MultRZRQOrderView_PosiList, GridParentName = "MultiRzrqOrderPosiView", OperWayList=OrderOperKindConstType.MultRZRQOrderView,FilterType=FilterData.Order }, new List<int>() { 5 }, new List<int>() { 1, 2 }, 1);

            this.DataContext = _viewModel as object;
            _viewModel.SetRadGridView(this.stockHoldDataGrid);
            _viewModel.Init();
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
