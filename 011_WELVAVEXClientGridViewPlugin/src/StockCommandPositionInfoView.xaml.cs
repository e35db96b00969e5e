/*
 * Shows stock positions for the command account tab as a MEF plugin, with a new instance for each
 * import. Init wires an LDStockPosiInfoViewModel into the data context and the grid and then
 * initialises it. Refresh and teardown go to that instance, so Init must already have run.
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
    [ExportMetadata("PluginName", "StockCommandPositionInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockCommandPositionInfoView : PluginBase
    {
        /// <summary>
        /// Set only in Init, and F5Refresh and UnInit assume it is there.
        /// </summary>
        private LDStockPosiInfoViewModel _newViewModel;

        public StockCommandPositionInfoView()
        {
            InitializeComponent();
            this.Title = "新持仓信息";
        }

        public override bool Init()
        {
            // OperWayList is not set here, so it keeps the init parameter's default. The lists {
            // 1, 4, 5 } and { 1, 2, 6 } and the trailing 1 are the same values
            // StockPositionInfoView passes.
            _newViewModel = new LDStockPosiInfoViewModel(new Client.GridViewPlugin.BaseGridViewModelInitParam() { ClientType = ClientType.CommandAccountTab,
                 ConfigType=ConfigType.CommandAccountTab_PosiList,
                FatherConfigType = ConfigType.CommandAccountTab_PosiList, GridParentName = "StockCommandPositionInfoView",FilterType = FilterData.Order},
                new List<int>() {1,4,5 }, new List<int>() {1,2,6 },1);

            // The cast to object is only an upcast, so the view model itself becomes the binding
            // source.
            this.DataContext = _newViewModel as object;
            _newViewModel.SetRadGridView(this.stockHoldDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            this._newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
