/*
 * Hosts a summary grid driven by LDStockDocCommandSumViewModel as a plugin page, exported by MEF
 * with a new instance per import. It is set up like StockDocCommandSumView except for the approval
 * client and config types, which it shares with StockDocApprCommandDetailView. Init wires and
 * starts the view model, and refresh and teardown forward to it.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using TradeBase.DocumentCommand.ViewModel;

namespace TradeBase.DocumentCommand.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockDocApprCommandSumView")]
    [ExportMetadata("MenuNo", 0000)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class StockDocApprCommandSumView : PluginBase
    {
        /// <summary>
        /// Null until Init assigns it, so the overrides below depend on Init having run.
        /// </summary>
        private LDStockDocCommandSumViewModel _newViewModel;
        public StockDocApprCommandSumView()
        {
            InitializeComponent();
            this.Title = "新指令汇总";
        }

        public override bool Init()
        {
            var initParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.NewCommandApprove,
                ConfigType = ConfigType.ApproveNewCommandDetailView,
                FatherConfigType = ConfigType.ApproveNewCommandDetailView,
                GridParentName = "DocumentApprCommandSumView",
                OperWayList = new string[] { "88" },
                FilterType = FilterData.Caption
            };
            _newViewModel = new LDStockDocCommandSumViewModel(initParam);
            this.DataContext = _newViewModel;
            // The grid goes to the view model before its Init, so Init runs with the grid in
            // place.
            _newViewModel.SetRadGridView(stockDocCommandSumDataGrid);
            _newViewModel.Init();
            return base.Init();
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
