/*
 * Shows trade positions as a MEF plugin, with a new instance for each import. Init builds an
 * LDStockPosiInfoViewModel with the stock position config and the single-view operation list. It
 * binds the view model both as the page's data context and to the sumHoldNavRatio element, then
 * gives it the grid and initialises it. F5Refresh and UnInit forward to that same view model, so
 * Init has to run first.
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
    [ExportMetadata("PluginName", "StockPositionInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockPositionInfoView : PluginBase
    {
        /// <summary>
        /// Null until Init assigns it, and both F5Refresh and UnInit dereference it.
        /// </summary>
        private LDStockPosiInfoViewModel _newViewModel;


        public StockPositionInfoView()
        {
            InitializeComponent();
            this.Title = "新持仓信息";
        }

        public override bool Init()
        {

            // ConfigType and FatherConfigType both use the same position list config, and rows are
            // filtered by order. The lists { 1, 4, 5 } and { 1, 2, 6 } and the final 1 are passed
            // through unchanged.
            _newViewModel = new LDStockPosiInfoViewModel(new Client.GridViewPlugin.BaseGridViewModelInitParam()
            {
                ClientType = ClientType.TradePosition,
                ConfigType = ConfigType.StockPositionView_PosiList,
                FatherConfigType = ConfigType.StockPositionView_PosiList,
                GridParentName = "StockPositionInfoView",
                OperWayList = OrderOperKindConstType.SingleView,
                FilterType = FilterData.Order
            },
                new List<int>() { 1, 4, 5 }, new List<int>() { 1, 2, 6 }, 1);

            this.DataContext = _newViewModel as object;
            // This reads this.DataContext, so it must follow the assignment above. That way
            // sumHoldNavRatio gets the new view model and not an earlier value.
            this.sumHoldNavRatio.DataContext = this.DataContext; 
            _newViewModel.SetRadGridView(this.stockHoldDataGrid);
            _newViewModel.Init();
            // The base result is returned only after the view model's own Init has run.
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
