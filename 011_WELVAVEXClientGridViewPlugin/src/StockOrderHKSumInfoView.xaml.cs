/*
 * MEF-exported plugin view that hosts the Hong Kong order summary grid. Init builds an
 * LDStockOrderHKSumInfoViewModel with the HK-specific operation-way lists and config types. It
 * binds that view model as DataContext, hands it the grid, then initializes it. F5Refresh and
 * UnInit forward to the view model.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "StockOrderHKSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockOrderHKSumInfoView : WELVAVEX.ClientPlugin.PluginBase
    {
        /// <summary>
        /// Assigned only in Init, so F5Refresh and UnInit rely on Init having run first.
        /// </summary>
        private LDStockOrderHKSumInfoViewModel _newViewModel;

        public StockOrderHKSumInfoView()
        {
            InitializeComponent();
            this.Title = "港股通订单汇总";
        }

        public override bool Init()
        {
            // OperWayList chooses which operation ways the grid shows. FilterType restricts the
            // view to current-desk records.
            _newViewModel = new LDStockOrderHKSumInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.StockOrderHKSumInfoView,
                ConfigType = DataCenter.ConfigType.StockOrderHKSumInfoView,
                FatherConfigType = DataCenter.ConfigType.BSOrderHKSumInfoView,
                GridParentName = "StockOrderHKSumInfoView",
                OperWayList = OrderOperKindConstType.MultHKOrderView,
                OperWayNormalList = OrderOperKindConstType.MultHKNormalOrderView,
                FilterType = DataCenter.PubSubAggregator.FilterData.CurrentDeskRecords,
            });

            this.DataContext = _newViewModel;

            // The grid is handed to the view model before its Init runs.
            _newViewModel.SetRadGridView(this.commandDataGrid);
            _newViewModel.Init();

            // Returns true directly rather than the result of base.Init.
            return true;
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
